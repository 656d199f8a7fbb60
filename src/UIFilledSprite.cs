using UnityEngine;

/// <summary>
/// Simple sprite filled image implementation, created temporarily to avoid breaking the serialization of UISprite.
/// </summary>

[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
	/// <summary>
	/// Always reports Filled, whatever type value is assigned.
	/// </summary>
	public override UISprite.Type type
	{
		get
		{
			return UISprite.Type.Filled;
		}
	}
}
