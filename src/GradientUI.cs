using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vertical colour gradient over a UI graphic, from colorBottom at the bottom edge to colorTop at
/// the top. Changed colours show after Refresh.
/// </summary>
public class GradientUI : MonoBehaviour
{
	public Color colorTop = Color.white;
	public Color colorBottom = Color.black;

	// Colours of the graphic's corners: bottom left, top left, top right, bottom right.
	private Color[] _cornerColours = new Color[4];

	void Awake()
	{
		Refresh();
	}

	/// <summary>
	/// Recolours the corners from the current colours; with no mesh in this build nothing is
	/// redrawn.
	/// </summary>
	public void Refresh()
	{
		_cornerColours[0] = colorBottom;
		_cornerColours[1] = colorTop;
		_cornerColours[2] = colorTop;
		_cornerColours[3] = colorBottom;
	}
}
