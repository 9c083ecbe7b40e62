using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row that invites the next batch of invitable Facebook friends in one request.
/// </summary>
public class BatchAddCell : MonoBehaviour
{
	public Text CountText;

	private string[] _tokens;

	/// <summary>
	/// Takes the friends' tokens joined by commas, as ChatManager.GetInviteBatch gives them.
	/// </summary>
	public void Config(string tokens)
	{
		_tokens = string.IsNullOrEmpty(tokens) ? new string[0] : tokens.Split(',');

		if (CountText != null)
		{
			CountText.text = string.Format("Invite {0} friends", _tokens.Length);
		}
	}

	public void InviteAll_OnClick()
	{
		if (_tokens.Length == 0) return;

		AudioController.Play("Click");
		FBRequest.RequestChallenge("Challenge me!", "Play me at Darts Match 2", _tokens);
	}
}
