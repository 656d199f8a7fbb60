using UnityEngine;

/// <summary>
/// Simple sprite image implementation, created temporarily to avoid breaking the serialization of UISprite.
/// </summary>

[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
	/// <summary>
	/// Always reports Sliced, whatever type value is assigned.
	/// </summary>
	public override UISprite.Type type
	{
		get
		{
			return UISprite.Type.Sliced;
		}
	}
}
