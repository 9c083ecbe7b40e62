/*
 * Lists the player's friends and invitable contacts. PageActive subscribes FriendsUpdated to
 * ChatManager.friendListUpdated and requests the list; PageInactive unsubscribes. Each refresh or
 * search goes through ConfigureFriends, which destroys the old cells. It then starts the
 * BatchAddFriends coroutine and adds the first page of invitable contacts. LoadMore_ValueChanged
 * adds later pages as the scroll view nears its bottom. With MakeGame set, the screen becomes an
 * opponent picker: editing, search and invites are hidden, and ChallengePlayer fetches the chosen
 * player for SocialCreateManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ManageFriendsManager : BasicOverlayManager
{
	public RectTransform ProfilePopupPrefab;

	[Header ("Manage Friends Items")]
	public GameObject FriendPrefab;

	public GameObject BatchAddPrefab;

	public GameObject FacebookFriendPrefab;

	public RectTransform Container;

	public RectTransform RequestContainer;

	public RectTransform PendingContainer;

	public RectTransform FriendsContainer;

	public RectTransform InvitableContainer;

	public GameObject Footer;

	public GameObject EditButton;

	public GameObject LoadMoreButton;

	public Text EditButtonText;

	/// <summary>
	/// True while friend cells are being built. Together with _addingInvitables, it stops
	/// LoadMore_ValueChanged from adding rows during a rebuild.
	/// </summary>
	private bool _addingFriends = true;

	private List<FriendCell> _friendCells;

	private bool _editing;

	public GameObject SearchBox;

	public GameObject Billy;

	public bool MakeGame = false;

	public SocialCreateGameMenuManager SocialCreateManager;

	private bool _addingInvitables;

	/// <summary>
	/// Index of the next invitable contact to add. ConfigureFriends resets it to 0, and each batch
	/// advances it by the number of rows it added.
	/// </summary>
	private int _invitable_offset;

	/// <summary>
	/// _searching and _searchText let LoadMore_ValueChanged page through filtered contacts instead
	/// of the full list.
	/// </summary>
	private bool _searching;

	private string _searchText;

	public override void PageActive ()
	{
		base.PageActive ();
		ChatManager.friendListUpdated += FriendsUpdated;

		// The returned list is not used here. Cells are built by FriendsUpdated, which was
		// subscribed to friendListUpdated just above.
		ChatManager.Instance.GetFriendsList (true);

		// _friendCells is created here, so the edit toggle and ConfigureFriends rely on PageActive
		// having run.
		_friendCells = new List<FriendCell> ();

		EditButtonText.text = ScriptLocalization.Get ("ManageFriends/ManageFriends_Edit");

		EditButton.SetActive (!MakeGame);
		SearchBox.SetActive (!MakeGame);
		Footer.SetActive (!MakeGame);

		Billy.SetActive (false);
	}

	public override void PageInactive ()
	{
		base.PageInactive ();
		ChatManager.friendListUpdated -= FriendsUpdated;
	}

	public void FindFriends_OnClick (RectTransform findFriendsPrefab)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowOverlay (findFriendsPrefab);
	}

	public void EditToggleFriends_OnClick ()
	{
		_editing = !_editing;
		// Only cells that already exist are switched here; cells added later read _editing in
		// BatchAddFriends.
		foreach (FriendCell friend in _friendCells) {
			if (_editing) {
				friend.ConfigForEdit ();
			} else {
				friend.ConfigForNormal ();
			}
		}
		EditButtonText.text = _editing ? ScriptLocalization.Get ("ManageFriends/ManageFriends_Done") : ScriptLocalization.Get ("ManageFriends/ManageFriends_Edit");
	}

	public void Profile_OnClick (string uuid)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading (ScriptLocalization.Get ("Leaderboard/Leaderboard_GettingPlayer"));
		StartCoroutine (NetworkEngine.Instance.GetPlayerById (uuid, GetPlayerResponseHandler));
	}

	public void SearchText_OnChange (string text)
	{
		_searchText = text;
		// An emptied search box rebuilds from the full lists. Otherwise ChatManager filters both
		// the friends and the invitable contacts by the text.
		if (string.IsNullOrEmpty (_searchText)) {
			_searching = true;
			FriendsUpdated ();
		} else {
			_searching = true;
			List<FriendDetails> friends = ChatManager.Instance.FindInFriendsList (_searchText);
			List<InvitableFriends> invitable_friends = ChatManager.Instance.FindInInvitableFriends (_searchText);
			ConfigureFriends (friends, invitable_friends);
		}

	}

	public void ChallengePlayer (string uuid)
	{
		// Nothing happens when no SocialCreateManager is assigned.
		if (SocialCreateManager != null) {
			StartCoroutine (NetworkEngine.Instance.GetPlayerById (uuid, GetPlayerbyIdResponseHandler));
		}
	}

	private void FriendsUpdated ()
	{
		List<FriendDetails> friends = ChatManager.Instance.GetFriendsList (false);
		List<InvitableFriends> invitable_friends = ChatManager.Instance.GetInvitableFriends ();
		ConfigureFriends (friends, invitable_friends, false);
	}

	public void LoadMore_ValueChanged (Vector2 pos)
	{
		if (_addingFriends || _addingInvitables) {
			return;
		}

		// pos is the scroll view's normalized position, where y = 0 is the bottom. A value below
		// 0.2 means the view is within the last fifth of its content.
		if (pos.y < 0.2) {
			List<InvitableFriends> invitable_friends = null;
			if (_searching) {
				invitable_friends = ChatManager.Instance.FindInInvitableFriends (_searchText);
			} else {
				invitable_friends = ChatManager.Instance.GetInvitableFriends ();
			}
			// A page is added only while contacts remain past the current offset.
			if (invitable_friends.Count > _invitable_offset) {
				BatchAddInvitableFriends (invitable_friends, false);
			}
		}
	}

	private void ConfigureFriends (List<FriendDetails> friends, List<InvitableFriends> invitable_friends, bool searching = false)
	{
		if (!searching) {
			// The loading indicator is hidden again either in the no-friends branch below or when
			// BatchAddFriends finishes.
			SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading (String.Empty);
		}

		//delete the old cells
		Transform[] allChildren = Container.GetComponentsInChildren<Transform> ();
		foreach (Transform child in allChildren) {
			FriendCell friend = child.GetComponent<FriendCell> ();
			if (friend != null) {
				Destroy (child.gameObject);
			}

			BatchAddCell batchAdd = child.GetComponent<BatchAddCell> ();
			if (batchAdd != null) {
				Destroy (child.gameObject);
			}

			FacebookFriendCell facebook = child.GetComponent<FacebookFriendCell> ();
			if (facebook != null) {
				Destroy (child.gameObject);
			}
		}
		_friendCells.Clear ();

		bool noFriends = false;
		bool noInvites = false;

		// BatchAddFriends reactivates each of these containers only when it places a cell in it.
		PendingContainer.gameObject.SetActive (false);
		RequestContainer.gameObject.SetActive (false);
		FriendsContainer.gameObject.SetActive (false);

		if (friends != null && friends.Count > 0) {
			SearchBox.SetActive (true);
			EditButton.SetActive (!MakeGame);
			Billy.SetActive (false);
			// Stops the bobbing tween started when the lists were empty.
			LeanTween.cancel (Billy);

			StartCoroutine (BatchAddFriends (friends, searching));
		} else {
			_addingFriends = false;
			noFriends = true;
			SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading ();
		}

		if (!MakeGame && invitable_friends != null && invitable_friends.Count > 0) {
			_invitable_offset = 0;
			BatchAddInvitableFriends (invitable_friends, searching);
		} else {
			//update the variables
			_addingInvitables = false;
			noInvites = true;
		}

		// With both lists empty, Billy replaces the search box and edit button. It bobs 10 units
		// up and down in a 0.6 s ping-pong loop.
		if (noFriends && noInvites && !searching) {
			Billy.SetActive (true);
			SearchBox.SetActive (false);
			EditButton.SetActive (false);
			LeanTween.moveLocalY (Billy, Billy.transform.localPosition.y + 10, 0.6f).setEase (LeanTweenType.easeOutQuad).setLoopPingPong ();
		}
	}

	/// <summary>
	/// Adds friend cells 20 at a time, waiting 0.1 s between batches. For example, with 45 friends
	/// the batches cover 0–19 and 20–39; batchSize then becomes 45 − 40 = 5 for rows 40–44, index
	/// reaches 45 and the loop ends. Entries with status 3 go under PendingContainer when requester
	/// is true and under RequestContainer otherwise. In MakeGame mode they are skipped.
	/// </summary>
	private IEnumerator BatchAddFriends (List<FriendDetails> friends, bool searching)
	{
		GameObject next = null;
		int offset = 0;
		int batchSize = 20;
		int index = 0;
		_addingFriends = true;

		if (offset + batchSize >= friends.Count) {
			batchSize = friends.Count;
		}

		while (index <= friends.Count - 1) {
			for (int i = offset; i < offset + batchSize; i++) {
				FriendDetails friend = friends [i];

				if (friend.status == 3) {
					//skip adding to manage friends & challenge screen
					if (MakeGame) {
						index++;
						continue;
					}

					if (friend.requester) {
						next = Instantiate (FriendPrefab) as GameObject;
						next.transform.SetParent (PendingContainer, false);
						PendingContainer.gameObject.SetActive (true);
					} else {
						next = Instantiate (FriendPrefab) as GameObject;
						next.transform.SetParent (RequestContainer, false);
						RequestContainer.gameObject.SetActive (true);
					}
				} else {
					next = Instantiate (FriendPrefab) as GameObject;
					next.transform.SetParent (FriendsContainer, false);
					FriendsContainer.gameObject.SetActive (true);
				}
				FriendCell cell = next.GetComponent<FriendCell> ();
				cell.Config (friend, this, false, MakeGame);

				// New cells follow the edit state the user has currently toggled.
				if (_editing) {
					cell.ConfigForEdit ();
				} else {
					cell.ConfigForNormal ();
				}
				_friendCells.Add (cell);

				index++;
			}
			yield return new WaitForSeconds (0.1f);
			offset = offset + batchSize;

			if (offset + batchSize >= friends.Count) {
				batchSize = friends.Count - offset;
			}
		}

		_addingFriends = false;
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading ();
	}

	/// <summary>
	/// Adds up to 20 invitable contacts in one call, starting at _invitable_offset. Outside search,
	/// a BatchAddCell goes before every contact whose index is a multiple of 50, such as 0, 50 and
	/// 100. That cell holds ChatManager's batch string for the 50 contacts starting there.
	/// </summary>
	private void BatchAddInvitableFriends (List<InvitableFriends> invitable_friends, bool searching)
	{
		GameObject next = null;
		int batchSize = 20;
		int index = _invitable_offset;

		// Example: with 45 contacts and offset 40, batchSize is 5. Rows 40–44 are added and the
		// offset becomes 45, after which LoadMore adds nothing.
		if (_invitable_offset + batchSize >= invitable_friends.Count) {
			batchSize = invitable_friends.Count - _invitable_offset;
		}
		_addingInvitables = true;

		for (int i = _invitable_offset; i < (_invitable_offset + batchSize); i++) {
			if ((index % 50 == 0) && !searching) {
				string nextBatch = ChatManager.Instance.GetInviteBatch (i, 50);
				next = Instantiate (BatchAddPrefab) as GameObject;
				next.transform.SetParent (InvitableContainer, false);
				BatchAddCell cell = next.GetComponent<BatchAddCell> ();
				cell.Config (nextBatch);
			}	
			next = Instantiate (FacebookFriendPrefab) as GameObject;
			InvitableContainer.gameObject.SetActive (true);
			next.transform.SetParent (InvitableContainer, false);
			FacebookFriendCell cell1 = next.GetComponent<FacebookFriendCell> ();
			cell1.Config (invitable_friends [i]);
			index++;
		}
		// The flag is set and cleared within this single synchronous call.
		_invitable_offset += batchSize;
		_addingInvitables = false;
	}

	/// <summary>
	/// On success, stores the fetched user as SelectedOpponent, tells SocialCreateManager and
	/// closes this overlay. A transport error or a nonzero error code shows a popup with the code
	/// and message instead.
	/// </summary>
	private void GetPlayerbyIdResponseHandler (Response response)
	{
		bool error = false;
		string message = string.Empty;
		string errorCode = string.Empty;

		if (response.Error) {
			error = true;
			message = ScriptLocalization.Get ("General/NetworkFailure");
			errorCode = ScriptLocalization.Get ("General/NetworkFailure_Code");
		} else {
			GetPlayerDetailsResponse r = JsonConvert.DeserializeObject<GetPlayerDetailsResponse> (response.Body);
			switch (r.error.code) {
			case 0:
				GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent (r.response.User);

				SocialCreateManager.GotFriend ();
				CloseOverlay ();

				break;
			default:
				error = true;
				message = r.error.message;
				errorCode = r.error.code.ToString ();
				break;
			}
		}

		if (error) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (ScriptLocalization.Get ("General/Error"), string.Format (ScriptLocalization.Get ("General/ErrorCode"), errorCode), ScriptLocalization.Get ("General/OK"), null, message, string.Empty);
		}
	}

	/// <summary>
	/// Parses the response the same way as the handler above, but hides the loading indicator
	/// first. On success it opens the profile popup for the opponent just stored.
	/// </summary>
	private void GetPlayerResponseHandler (Response response)
	{
		bool error = false;
		string message = string.Empty;
		string errorCode = string.Empty;

		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading ();

		if (response.Error) {
			error = true;
			message = ScriptLocalization.Get ("General/NetworkFailure");
			errorCode = ScriptLocalization.Get ("General/NetworkFailure_Code");
		} else {
			GetPlayerDetailsResponse r = JsonConvert.DeserializeObject<GetPlayerDetailsResponse> (response.Body);
			switch (r.error.code) {
			case 0:
				GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent (r.response.User);
				AudioController.Play ("woosh");
				SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup (ProfilePopupPrefab);
				// The popup just shown is read back from MenuManager and must be a
				// ProfilePopupManager for SetupForOpponent to run.
				ProfilePopupManager manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup () as ProfilePopupManager;
				manager.SetupForOpponent ();
				break;
			default:
				error = true;
				message = r.error.message;
				errorCode = r.error.code.ToString ();
				break;
			}
		}

		if (error) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (ScriptLocalization.Get ("General/Error"), string.Format (ScriptLocalization.Get ("General/ErrorCode"), errorCode), ScriptLocalization.Get ("General/OK"), null, message, string.Empty);
		}
	}

}
