// Stand-in for the Daikon Forge GUI controls (global namespace): plain MonoBehaviours that hold what the game sets.
// Nothing is drawn; the host's `screen` command prints the visible ones.
using UnityEngine;

public class dfControl : MonoBehaviour
{
	public bool IsVisible { get; set; } = true;
	public float Width { get; set; }
	public float Height { get; set; }
}

public class dfPanel : dfControl { }

public class dfLabel : dfControl
{
	public string Text { get; set; }
}

public class dfInteractiveBase : dfControl
{
	public string BackgroundSprite { get; set; }
}

public class dfButton : dfInteractiveBase
{
	public string Text { get; set; }
}

public class dfListbox : dfInteractiveBase
{
	public float ScrollPosition { get; set; }
}

public class dfProgressBar : dfControl
{
	public float Value { get; set; }
}

public class dfTextureSprite : dfControl
{
	public Texture Texture { get; set; }
}

// A tween of a control's value to EndValue; the animation itself is not played.
public class dfTweenFloat : MonoBehaviour
{
	public float EndValue { get; set; }

	public void Play() { }
}
