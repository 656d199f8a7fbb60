// Stand-in for NGUI (the UI store asset): widgets keep the state the game writes (text, sprite, colour,
// alpha, value, enabled); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color { get; set; } = Color.white;
	/// <summary>
	/// Kept apart from color here, unlike NGUI, where alpha is color's alpha.
	/// </summary>
	public float alpha { get; set; } = 1f;
	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public string spriteName { get; set; } = "";
	public virtual Type type { get; set; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled { get; set; } = true;
}

public class UIGrid : MonoBehaviour
{
	public bool sorted { get; set; }
	public bool repositionNow { get; set; }
	public void Reposition() { repositionNow = false; }
}

public class UIInput : MonoBehaviour
{
	public string value { get; set; } = "";
}

public class UIPanel : MonoBehaviour { }
public class UIScrollView : MonoBehaviour { }

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// Not clamped here; NGUI clamps it to 0..1.
	/// </summary>
	public float value { get; set; }
}

public class UISlider : UIProgressBar { }

public class UIToggle : MonoBehaviour
{
	public bool value { get; set; }
}

public class UITweener : MonoBehaviour
{
	public float factor { get; private set; }
	public void Sample(float factor, bool isFinished) { this.factor = factor; }
}

public class TweenAlpha : UITweener
{
	public float to;
	/// <summary>Jumps to the target alpha at once: there is no rendering to animate.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		tween.to = alpha;
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) widget.alpha = alpha;
		return tween;
	}
}

public class TweenScale : UITweener { }

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var child = Object.Instantiate(prefab);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
