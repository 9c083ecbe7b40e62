/*
 * Two list cells for friends. FacebookFriendCell shows an invitable friend's name and avatar and
 * sends that friend a challenge request. FriendCell shows a FriendDetails entry's name, winnings,
 * level and rank, and chooses which action buttons appear from the friend's status and the Config
 * flags. It sends button clicks on to ChatManager or the ManageFriendsManager. Config must run
 * first, and the ConfigFor methods then switch the same cell between modes.
 */
using UnityEngine;
using UnityEngine.UI;


public class FacebookFriendCell : MonoBehaviour
{
	public Text Name;
	public ImageLoader Profile;

	private InvitableFriends _friend;

	public void Config(InvitableFriends friend)
	{
		_friend = friend;
		Name.text = friend.name;
		// Setting ImageURL on the ImageLoader starts loading the avatar.
		Profile.ImageURL = friend.avatar;
	}

	public void Invite_OnClick()
	{
		// The request goes to the friend's token, not to a user id.
		FBRequest.RequestChallenge("Challenge me!","Play me at Darts Match 2",new string[]{_friend.token});
	}
}

public class FriendCell: MonoBehaviour
{
    public Text Username;
    public Text WinningsText;
    public Text Level;
    public Text Rank;
    public ImageLoader ProfilePicture;

    public GameObject RemoveButtonOff;
    public GameObject RemoveButton;
    public GameObject ChallengeButton;
    public GameObject AddButton;
    public GameObject AddRemoveButton;
    public GameObject CancelButton;

    public GameObject[] Winnings;

    private ManageFriendsManager _manager;
    private FriendDetails _friend;
    private bool _gameChallenge;

    public void Config(FriendDetails friend, ManageFriendsManager manager = null, bool addFriend = false, bool gameChallenge = false)
    {
        _friend = friend;
        _manager = manager;
        _gameChallenge = gameChallenge;

        // The full name is used only for status 1 with a non-empty full name; every other case
        // shows the username.
        Username.text = friend.status == 1 && !string.IsNullOrEmpty(friend.User.fullname) ? friend.User.fullname : friend.User.username;
        WinningsText.text = _friend.status == 3 ? string.Empty : Utils.IntToFormattedString(friend.GeneralStats.winnings, true);
        int level = AwardsManager.Instance.GetLevel(friend.GeneralStats.xp);
        Level.text = level.ToString();
        Rank.text = AwardsManager.Instance.GetRankByLevel(level);
        ProfilePicture.ImageURL = friend.User.avatar_small;

        // These buttons are all hidden first so that a reused cell keeps nothing from an earlier
        // Config; AddButton is left to the branches below.
        RemoveButtonOff.SetActive(false);
        RemoveButton.SetActive(false);
        AddRemoveButton.SetActive(false);
        CancelButton.SetActive(false);
        ChallengeButton.SetActive(false);

        if (addFriend)
        {
            AddButton.SetActive(addFriend);
        }
        else if (_friend.status <= 2)
        {
            // Statuses up to 2 show the winnings and no action button.
            foreach (GameObject obj in Winnings)
            {

                obj.SetActive(true);
            }

            ChallengeButton.SetActive(false);
        }
        else if (_friend.status == 3)
        {
            foreach (GameObject obj in Winnings)
            {
                obj.SetActive(false);
            }

            // For status 3 the winnings are hidden, and the requester flag chooses between
            // CancelButton and AddRemoveButton.
            if (_friend.requester)
            {
                CancelButton.SetActive(true);
            }
            else
            {
                AddRemoveButton.SetActive(true);
            }
        }
        else
        {
            // In this branch addFriend is false, so this hides AddButton.
            AddButton.SetActive(addFriend);
        }
    }

    public void ConfigForEdit()
    {
        ChallengeButton.SetActive(false);

        // Status 1 shows RemoveButtonOff and status 2 shows RemoveButton; other statuses get no
        // remove button.
        if (_friend.status == 1)
        {
            RemoveButtonOff.SetActive(true);
        }
        else if (_friend.status == 2)
        {
            RemoveButton.SetActive(true);
        }

        foreach (GameObject obj in Winnings)
        {
            obj.SetActive(false);
        }
    }

    public void ConfigForNormal()
    {
        RemoveButtonOff.SetActive(false);
        RemoveButton.SetActive(false);

        if (_friend.status <= 2)
        {
            ChallengeButton.SetActive(false);
        }
        AddButton.SetActive(false);

        foreach (GameObject obj in Winnings)
        {
            obj.SetActive(true);
        }
    }

    public void ConfigForAdd()
    {
        RemoveButtonOff.SetActive(true);
        RemoveButton.SetActive(false);
        ChallengeButton.SetActive(false);
        AddButton.SetActive(true);
    }

    public void AddFriend_OnClick()
    {
        ChatManager.Instance.AddFriend(_friend.User.uuid);
    }

    public void RemoveFriend_OnClick()
    {
        ChatManager.Instance.RemoveFriend(_friend.User.uuid);
    }

    public void AcceptFriend_OnClick()
    {
        ChatManager.Instance.AcceptFriend(_friend.User.uuid);
    }

    public void ChallengeFriend_OnClick()
    {
        Button challengeButton = ChallengeButton.GetComponent<Button>();
        // Disabling the button stops repeated taps from sending duplicate challenges; _manager
        // must have been passed to Config.
        challengeButton.interactable = false;

        _manager.ChallengePlayer(_friend.User.uuid);
    }

    public string GetFriendUuid()
    {
        if (_friend != null)
        {
            return _friend.User.uuid;
        }

        // Returns empty when Config has not run yet.
        return string.Empty;
    }

    public void Profile_OnClick()
    {
        // In game-challenge mode, a tap on the profile challenges the player instead of opening
        // their profile.
        if (_gameChallenge)
        {
            _manager.ChallengePlayer(_friend.User.uuid);
        }
        else
        {
            _manager.Profile_OnClick(_friend.User.uuid);
        }
    }
}
