/*
 * Searches for players by a typed term through NetworkEngine.FindFriends and lists the results as
 * FriendCell rows. Search_OnClick ignores an empty term or the same term repeated. The response
 * handler clears the old rows and builds new ones. While the page is active, friendListUpdated
 * makes friendsUpdated switch each row between normal and add state, depending on whether its uuid
 * is in the friend list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SearchFriendsMenuManager : BasicOverlayManager
{

	public GameObject FriendItemPrefab;

	public Transform Container;

	public InputField SearchTerm;

	public GameObject SearchHelp;

	private List<FriendCell> _friendCells;

	/// <summary>
	/// Blocks resending a search for the term that was searched last.
	/// </summary>
	private string _prevSearchTerm;

	public override void PageActive ()
	{
		base.PageActive ();
		ChatManager.friendListUpdated += friendsUpdated;
	}

	public override void PageInactive ()
	{
		base.PageInactive ();
		ChatManager.friendListUpdated -= friendsUpdated;
	}

	public void Search_OnClick ()
	{
		if (!string.IsNullOrEmpty (SearchTerm.text) && SearchTerm.text != _prevSearchTerm) {
			_prevSearchTerm = SearchTerm.text;
			// Each search starts a new cell list, which the response handler fills.
			_friendCells = new List<FriendCell> ();
			StartCoroutine (NetworkEngine.Instance.FindFriends (SearchTerm.text, FindFriendResponseHandler));
		}
	}

	private void friendsUpdated ()
	{
		List<FriendDetails> friendsList = ChatManager.Instance.GetFriendsList (false);
		foreach (FriendCell friend in _friendCells) {
			// Rows are matched to friends by uuid, so a result accepted as a friend in the
			// meantime loses its add option.
			FriendDetails details = friendsList.Find (c => c.User.uuid == friend.GetFriendUuid ());
			if (details != null) {
				friend.ConfigForNormal ();
			} else {
				friend.ConfigForAdd ();
			}
		}
	}

	private void FindFriendResponseHandler (Response response)
	{
		bool error = false;

		if (response.Error) {
			error = true;
		} else {
			GetFriendsResponse r = JsonConvert.DeserializeObject<GetFriendsResponse> (response.Body);
			switch (r.error.code) {
			case 0:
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

				GameObject next = null;

				//Add new cells
				SearchHelp.SetActive (r.response.friends != null && r.response.friends.Count > 0);

				if (r.response.friends != null) {
					foreach (FriendDetails friend in r.response.friends) {
						next = Instantiate (FriendItemPrefab) as GameObject;
						next.transform.SetParent (Container, false);
						FriendCell cell = next.GetComponent<FriendCell> ();
						// Cells get no owner here, unlike the manage-friends screen, which passes
						// itself.
						cell.Config (friend, null);
						_friendCells.Add (cell);
					}
				}
				break;
			default:
				error = true;
				break;
			}
		}

		if (error) {
			SearchHelp.SetActive (true);
		}
	}

}
