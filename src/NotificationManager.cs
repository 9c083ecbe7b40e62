/*
 * Queues incoming push notifications and shows them one at a time, and turns a tapped notification
 * into a loaded turn-based game. QueueNotification adds entries and skips duplicate guids. Once
 * the user has logged in and no game is running, Update takes the front entry every two seconds
 * and instantiates a prefab chosen by its type. A tap, or a game notification's buttons, requests
 * the game by guid; the response handler either configures the game managers and opens a page, or
 * shows an error popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class NotificationManager : SingletonMonoBehaviour<NotificationManager>
{
	public RectTransform SocialSummaryMenuPrefab;
	public GameObject PlainNotificationPrefab;
	public GameObject InviteNotificationPrefab;
	public GameObject TurnNotificationPrefab;
	public Transform NotificationHolder;
	
	/// <summary>
	/// First in, first out: Update shows index 0 and removes it only when it is actually shown.
	/// </summary>
	private List<GameNotificationData> _notifications = new List<GameNotificationData>();
	
	private BasicNotification _currentNotification;
	
	private bool _initialised = false;
	
	private float _timer;
	private float _holdTime;
	
	/// <summary>
	/// Holds the game being opened from a tap; it is set in UseNotification and cleared in
	/// ConfigureGame.
	/// </summary>
	GameNotificationData _useData;
	
	private void Start()
	{
		// Nothing is shown or fetched until this login event fires.
		UserProfile.userLoggedIn += () => { _initialised = true; };
		
		_holdTime = 2.0f;
	}
	
	public void QueueNotification (UTNotifications.ReceivedNotification notification)
	{				
		GameNotificationData data = null;
		
	    if (notification.userData != null)
		{
			// Requires a gamedata key holding JSON. An entry whose guid matches the game being
			// opened, or one already queued, is dropped, while plain notifications without
			// userData are always queued.
			data = JsonConvert.DeserializeObject<GameNotificationData>(notification.userData["gamedata"]);
			
			if (_useData != null && _useData.guid == data.guid)
			{
				return;
			}
			
			var _dup = _notifications.FirstOrDefault(n => n.guid == data.guid);
			
			if (_dup == null)
			{
				_notifications.Add(data);
			}
		}
		else
		{
			data = new GameNotificationData() { message = notification.text };
			data.type = "plain";
			_notifications.Add(data);
		}
	}
	
	public void UseNotification (UTNotifications.ReceivedNotification notification)
	{	
		if (notification.userData != null)
		{
			_useData = JsonConvert.DeserializeObject<GameNotificationData>(notification.userData["gamedata"]);
			
			var _notify = _notifications.FirstOrDefault(n => n.guid == _useData.guid);
			
			if (_notify != null)
			{
				_notifications.Remove(_notify);
			}
			
			// Stops an earlier WaitForLogin so only the latest tap proceeds, together with any
			// other coroutine this component started, such as a game request begun by
			// GetGameDetails.
			StopAllCoroutines();
			
			StartCoroutine(WaitForLogin(_useData));					
		}
	}
	
	void Update()
	{		
		_timer += Time.deltaTime;
		
		// With the two-second hold, a display attempt happens roughly every two seconds, and the
		// timer is reset even before login.
		if (_timer <= _holdTime) return;
		
		_timer = 0.0f;
		
		if (_initialised == false) return;
			
		GameNotificationData gameData = null;
		
		if (_notifications.Count > 0)
		{
			gameData = _notifications[0];
		}
		else
		{
			return;
		}
		
		GameObject newNotification = null;
		
		bool autoHide = true;
		
		// While in game, the entry stays at the front and the method returns, so the queue waits;
		// types other than new and turn use the plain prefab.
		switch(gameData.type)
		{
			case "new":
				if (!SingletonMonoBehaviour<MenuManager>.Instance.InGame)
				{
					_notifications.RemoveAt(0);
					
					newNotification = Instantiate(InviteNotificationPrefab);
				}
				else
				{
					return;
				}
				
				break;
			case "turn":
				if (!SingletonMonoBehaviour<MenuManager>.Instance.InGame)
				{
					_notifications.RemoveAt(0);
					
					newNotification = Instantiate(TurnNotificationPrefab);
				}
				else
				{
					return;
				}
				
				break;
			default:
				if (!SingletonMonoBehaviour<MenuManager>.Instance.InGame)
				{
					_notifications.RemoveAt(0);
					
					newNotification = Instantiate(PlainNotificationPrefab);
				}
				else
				{
					return;
				}
				
				break;
		}
		
		// Each prefab needs a BasicNotification component; parenting with worldPositionStays false
		// keeps its local layout inside the holder.
		_currentNotification = newNotification.GetComponent<BasicNotification>();
		
		_currentNotification.transform.SetParent (NotificationHolder, false);
		
		_currentNotification.Config(gameData);
		
		_currentNotification.Animate(autoHide);
	}
	
	public void CloseAllNotifications()
	{
		// Only the most recently shown notification is tracked; earlier ones hide on their own
		// timers.
		if (_currentNotification != null)
		{
			_currentNotification.Hide();
		}
	}
	
	public void GetGameDetails(GameNotificationData gameData)
	{		
		StartCoroutine(NetworkEngine.Instance.GetSocialGameByGuid(gameData.guid, GetSocialGameByGuidResponseHandler));
	}
	
	private void ConfigureGame (GetGamesResponseDetail responseDetail)
	{	
		// Expects at least one turn and one profile, and uses the first of each.
		var turnDetail = responseDetail.your_turns[0];
		var profile = responseDetail.user_profiles[0];
		
		// An unknown game_type leaves the selected mode unchanged; the X01 cases set the start
		// score on the mode they have just selected.
		switch (turnDetail.game_type)
		{
			case "501" :
			
			    GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
				((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 501;
			
				break;
						
			case "301" :
			
			    GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
				((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 301;
			
				break;
						
			case "atc" :
			
			    GameModeManager.Instance.SelectedGameMode = GameMode.GameModeClock;
			
				break;
						
			case "cricket" :
			
			    GameModeManager.Instance.SelectedGameMode = GameMode.GameModeCricket;
			
				break;
		}
		
		EnvironmentManager.Instance.SelectedEnvironment = (EnvironmentType)turnDetail.environment;
		GameModeManager.Instance.WonXP = turnDetail.won_xp;
		GameModeManager.Instance.LossXP = turnDetail.loss_xp;
		GameModeManager.Instance.Prize = turnDetail.prize;		
		GameModeManager.Instance.IAPNameForRematch = turnDetail.iap_name_for_rematch;
		AwardsManager.Instance.WinBaseXP = turnDetail.won_xp;
		AwardsManager.Instance.LossBaseXP = turnDetail.loss_xp;		
		GameModeManager.Instance.IsRanked = turnDetail.ranked;	
		GameModeManager.Instance.LegsRequired = 1;
		GameModeManager.Instance.SetsRequired = 1;			
				
		AwardsManager.Instance.ChosenSets = 1;
		AwardsManager.Instance.ChosenLegs = 1;	
		
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Turnbased;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
		GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(profile);
		GameModeManager.Instance.CurrentTurnDetails = turnDetail;
		
		// The starting player is 0 when the turn has no turn_data, and 1 otherwise.
		SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = turnDetail.turn_data == null ? 0 : 1;
		
		SocialTurnManager.Instance.NewGame(turnDetail.game_token, turnDetail.sequence_number);
		
		// Accepted games, or ones without turn data, load straight into play; others show the
		// summary page, refreshed in place if it is already open.
		if (turnDetail.game_accepted || turnDetail.turn_data == null)
		{		
			SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading(true, false);
		}
		else
		{
			if (SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPage().GetType() == typeof(SocialGameSummaryMenuManager))
			{
				SingletonMonoBehaviour<MenuManager>.Instance.RefreshPage(false);
			}
			else
			{			
				SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(SocialSummaryMenuPrefab, true, true);
			}
		}
		
		// Clearing this lets a later notification for the same guid be queued again.
		_useData = null;
		
		if (_currentNotification != null)
		{
			_currentNotification.Hide();
		}
	}
	
	void GetSocialGameByGuidResponseHandler (Response response)
	{	
		bool hasError = false;
		
		string modalError = string.Empty;
		string networkCode = string.Empty;
		
		// The loading message is hidden on every reply, whether it succeeds or fails.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
		
	    if (response.Error)
	    {
			hasError = true;
		    modalError = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
		    networkCode = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
	    }
		else
		{
			var data = JsonConvert.DeserializeObject<GetGamesResponse>(response.Body);

			// Code 0 means success; any other code shows the server's message along with its code.
			switch (data.error.code)
			{
			    case 0 :			
				    ConfigureGame (data.response);			
				    break;    
				
			    default :
				    hasError = true;
				    modalError = data.error.message;
				    networkCode = data.error.code.ToString();
				    break;
			}
		}
		
		if (hasError)
    	{
    	    SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"),
				                                                      string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), networkCode),
				                                                      I2.Loc.ScriptLocalization.Get("General/OK"), null,
				                                                      modalError, string.Empty, null);
	    }   	
	}
	
	IEnumerator WaitForLogin(GameNotificationData data)
	{
		// Polls every 0.1 seconds until login has fired.
		while (_initialised == false)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		GetGameDetails(data);
	}
}
