using UnityEngine;

/// <summary>
/// Bends the world (the curved-track shader): the offset eases towards its target each frame, or
/// jumps there at once.
/// </summary>
public class CurveShaderManager : MonoBehaviour
{
	public Material curveMaterial;
	public float easeSpeed = 1f;
	public Vector2 offset;
	Vector2 target;

	void Update()
	{
		offset.x = Mathf.Lerp(offset.x, target.x, Time.deltaTime * easeSpeed);
		offset.y = Mathf.Lerp(offset.y, target.y, Time.deltaTime * easeSpeed);
		Apply();
	}

	public void SetShaderOffset(Vector2 value)
	{
		target = value;
	}

	public void SetShaderOffsetOnce(Vector2 value)
	{
		target = offset = value;
		Apply();
	}

	void Apply()
	{
		curveMaterial.SetFloat("_SideCurve", offset.x);
		curveMaterial.SetFloat("_UpDownCurve", offset.y);
	}
}
