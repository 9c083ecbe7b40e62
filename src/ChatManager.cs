/*
 * Keeps one persistent ChatManager that caches the player's friend list, the invitable friends and
 * a short queue of message keys. Friend actions start NetworkEngine coroutines. Their response
 * handlers reload the list on success, and on a transport error or a nonzero error code they also
 * load the list again. A successful load replaces both cached lists and raises friendListUpdated.
 * Readers get the cached lists, which change only when a load response arrives, so a list read
 * right after a request can still be the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using SIS;

public class ChatManager : MonoBehaviour 
{
	public delegate void ChatFriendDelegate ();
	public static ChatFriendDelegate friendListUpdated;
	
	private Queue<string> _messages = new Queue<string>();
	private List<FriendDetails> _friendsList = new List<FriendDetails>();
	private List<InvitableFriends> _invitableFriends = new List<InvitableFriends>();

	public static ChatManager Instance;

	/// <summary>
	/// The first instance survives scene loads and becomes Instance. Any later copy destroys its
	/// own game object, so only one manager keeps handling responses.
	/// </summary>
	void Awake ()
	{
		if (Instance == null)
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
			
			Application.runInBackground = true;

		} else {
			Destroy(gameObject);
		}
	}

	public void StartFriends ()
	{
		if (_friendsList == null) {
			_friendsList = new List<FriendDetails>();
		}

		LoadFriendList();
	}

	/// <summary>
	/// Returns null rather than throwing when no message key is queued.
	/// </summary>
	public string GetLastMessage ()
	{
		if (_messages.Count > 0) {
			return _messages.Dequeue();
		} else {
			return null;
		}
	}

	/// <summary>
	/// With withUpdate the load is only started. The list returned here is still the cached one
	/// until GetFriendsResponseHandler replaces it.
	/// </summary>
	public List<FriendDetails> GetFriendsList (bool withUpdate = false)
	{
		if (withUpdate == true) {
			LoadFriendList();
		}
		return _friendsList;
	}

	public List<InvitableFriends> GetInvitableFriends ()
	{
		return _invitableFriends;
	}

	/// <summary>
	/// Matches case-insensitively on username, and on fullname only when fullname is non-empty. For
	/// example, "an" matches username "Dan". When nothing matches, the result is an empty list.
	/// </summary>
	public List<FriendDetails> FindInFriendsList (string text)
	{
		IEnumerable<FriendDetails> FindFriend =  _friendsList.Where(f => f.User.username.ToLower().Contains(text.ToLower()) || (!string.IsNullOrEmpty(f.User.fullname) && f.User.fullname.ToLower().Contains(text.ToLower())));
		if(FindFriend !=null)
		return FindFriend.ToList();

		return null;
	}

	public List<InvitableFriends> FindInInvitableFriends (string text)
	{
		IEnumerable<InvitableFriends> FindFriend =  _invitableFriends.Where(f => f.name.ToLower().Contains(text.ToLower()));
		if(FindFriend != null)
		return FindFriend.ToList();

		return null;
	}

	/// <summary>
	/// Joins the tokens of up to count invitable friends, starting at offset, with commas between
	/// them. For example, offset 50 and count 50 with 70 friends gives the tokens of entries 50 to
	/// 69. An offset past the end gives an empty string.
	/// </summary>
	public string GetInviteBatch (int offset, int count = 50)
	{
		string batch = string.Empty;
		for (int i=offset; i<offset+count && i<_invitableFriends.Count; i++) {
			batch += _invitableFriends[i].token + ",";
		}
		// Removes the trailing comma left by the loop.
		batch = batch.Trim(new char[] {','});
		
		return batch;
	}

	public void AddFriend (string uuid)
	{
		StartCoroutine(NetworkEngine.Instance.AddFriend(uuid, ManageFriendResponseHandler));
	}

	public void RemoveFriend (string uuid)
	{
		StartCoroutine(NetworkEngine.Instance.ManageFriend(uuid, Constants.FriendStatus.Remove, ManageFriendResponseHandler));
	}

	public void AcceptFriend (string uuid)
	{
		StartCoroutine(NetworkEngine.Instance.ManageFriend(uuid, Constants.FriendStatus.Accept, ManageFriendResponseHandler));
	}

	public bool AlreadyFriends (string uuid)
	{
		return _friendsList.Find(f => f.User.uuid == uuid) != null;
	}

	public bool FacebookFriends (string uuid)
	{
		return _friendsList.Find(f => f.User.uuid == uuid && f.status == 1) != null;
	}

	/// <summary>
	/// Counts entries with status 3 that this player did not request.
	/// </summary>
	public int GetNewFriendsCount ()
	{
		return _friendsList.FindAll(f => (f.status == 3) && (!f.requester)).ToList().Count;
	}
	
	private void LoadFriendList ()
	{
		StartCoroutine(NetworkEngine.Instance.GetFriends(GetFriendsResponseHandler));
	}
	
	/// <summary>
	/// A transport error or any nonzero error code starts another load at once.
	/// </summary>
	private void GetFriendsResponseHandler (Response response)
	{
		bool retry = false;
		
		if (response.Error == true) {
			retry = true;
		} else {
			GetFriendsResponse friendsResponse = JsonConvert.DeserializeObject<GetFriendsResponse>(response.Body);
			
			switch (friendsResponse.error.code) {
			case 0:
				// Both lists are replaced, not merged, so lists handed out earlier keep their old
				// contents.
				_friendsList = friendsResponse.response.friends;
				_invitableFriends = friendsResponse.response.invitable_friends;

				if (friendListUpdated != null)
					friendListUpdated();
				break;
			default:
				retry = true;
				break;
			}
		}
		
		if (retry == true) {
			LoadFriendList();
		}
	}
	
	/// <summary>
	/// Success reloads the friend list. Failure also reloads the list; it does not repeat the
	/// friend action.
	/// </summary>
	private void ManageFriendResponseHandler (Response response)
	{
		bool retry = false;
		
		if (response.Error == true) {
			retry = true;
		} else {
			EmptyResponse friendsResponse = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);
			
			switch (friendsResponse.error.code) {
			case 0:
				GetFriendsList(true);
				break;
			default:
				retry = true;
				break;
			}
		}
		
		if (retry == true) {
			LoadFriendList();
		}
	}

	/// <summary>
	/// Keeps only the 10 newest keys. When an 11th key is queued, the oldest is dropped.
	/// </summary>
	public void QueueMessage (string key) 
	{
		_messages.Enqueue(key);
		
		while (_messages.Count > 10) {
			_messages.Dequeue();
		}
	}
}
