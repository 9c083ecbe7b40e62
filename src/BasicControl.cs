using UnityEngine;

/// <summary>
/// Base for the menu controls and in-game HUDs, holding the display helpers they share.
/// </summary>
public class BasicControl : MonoBehaviour
{
	/// <summary>
	/// Around-the-clock targets 21 and 22 are the outer bull and the bull and are shown as text;
	/// every other target is shown as its number.
	/// </summary>
	public string ScoreForClock(int score)
	{
		if (score == 21)
		{
			return I2.Loc.ScriptLocalization.Get("ClockGame/OuterBull");
		}
		else if (score == 22)
		{
			return I2.Loc.ScriptLocalization.Get("ClockGame/Bull");
		}
		return score.ToString();
	}
}
