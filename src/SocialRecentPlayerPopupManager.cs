/*
 * Popup for a finished game with a recent opponent. After the base setup it shows the match score
 * and sets up the friend buttons. It also starts a rematch and sends add or remove friend requests
 * through ChatManager. Each friend request subscribes friendsUpdated to the static
 * friendListUpdated event and disables the pressed button. friendsUpdated then unsubscribes
 * itself, re-enables both buttons and chooses which to show from the current friend list.
 */
using UnityEngine;
using UnityEngine.UI;
using SIS;

public class SocialRecentPlayerPopupManager : SocialPopupBaseManager 
{
	/// The score text.
	public Text Score;
	
	public RectTransform GameModesPrefab;	

	public GameObject AddFriendButton;
	public GameObject RemoveFriendButton;
	
	/// <summary>
	/// Configuring the popup finished opponent.
	/// </summary>
	public override void ConfigurePopup(TurnsDetails details, OpponentProfileDetails opponent)
	{
        base.ConfigurePopup(details, opponent);

		Score.text = string.Format("{0} - {1}", opponent.Scores.player, opponent.Scores.opponent);

		// Called directly to set the initial button state; the unsubscribe inside it does nothing
		// when no handler was added.
		friendsUpdated();
	}
	
	#region Button Methods	
	/// <summary>
	/// Button method to start a new game with this opponent.
	/// </summary>
	public void Rematch_OnClick()
	{
		ClosePopup();
		
		// A blank TurnsDetails starts a fresh game; only the ranked flag carries over from the
		// finished one.
		GameModeManager.Instance.CurrentTurnDetails = new TurnsDetails();
		GameModeManager.Instance.IsRanked = _details.ranked;
		GameModeManager.Instance.IsRematch = true;
		GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(_opponent);	
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
		
		SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(GameModesPrefab, true, true);
	}
	
	public void AddFriend_OnClick()
	{
		ChatManager.friendListUpdated += friendsUpdated;
		ChatManager.Instance.AddFriend(_opponent.User.uuid);

		AddFriendButton.GetComponent<Button>().interactable = false;
	}

	public void RemoveFriend_OnClick()
	{
		ChatManager.friendListUpdated += friendsUpdated;
		ChatManager.Instance.RemoveFriend(_opponent.User.uuid);
    
		RemoveFriendButton.GetComponent<Button>().interactable = false;
	}

	private void friendsUpdated()
	{
		// Unsubscribing means the handler reacts only to the list update that follows a button
		// press; pressing again subscribes it again.
		ChatManager.friendListUpdated -= friendsUpdated;

		AddFriendButton.GetComponent<Button>().interactable = true;
		RemoveFriendButton.GetComponent<Button>().interactable = true;

		// switch the buttons based on if they are already a friend or not.
		if(ChatManager.Instance.AlreadyFriends(_opponent.User.uuid))
		{
			RemoveFriendButton.SetActive(false);
			AddFriendButton.SetActive(false);
		}
		else
		{
			RemoveFriendButton.SetActive(false);
			AddFriendButton.SetActive(true);
		}
	}
	#endregion
}
