/*
 * Animates a leaderboard place change between the user and one opponent. GoUp or GoDown is called
 * first. It records both final places, makes the two rows show the places before the change, and
 * sets the texts, the visible button and a direction flag. PageActive then captures both rows'
 * anchored positions and starts HoldAnimation. After a 0.4-second wait, HoldAnimation swaps the
 * rows with tweens and, halfway through, rewrites each row's place to its final value. The share
 * buttons and the live-page button are separate from this flow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TablePositionManager : BasicPopupManager 
{
	public RectTransform LivePage;

    public Text Title;
    public Text PageMessage;
    public Text ButtonHeaderText;

    public GameObject[] buttons;

    public LeaderboardContents TopPlayerContents;
    public LeaderboardContents BottomPlayerContents;	
    
    /// <summary>
    /// Direction flags set by GoUp or GoDown. If neither was called, HoldAnimation does nothing
    /// after its delay.
    /// </summary>
    bool                   _moveUp;
    bool                   _moveDown;
    RectTransform          _topPositionRect;
    RectTransform          _bottomPositionRect;
    Vector2                _topPos;
    Vector2                _bottomPos;

    /// <summary>
    /// Final places recorded by GoUp or GoDown and applied by HoldAnimation's delayed call.
    /// </summary>
    int                    _upPlace;
    int                    _downPlace;
    
    string                 _oppName;

    /// <summary>
    /// Method called when the popup is ready to fully display.
    /// </summary>
	public override void PageActive()
	{
        _topPositionRect =  TopPlayerContents.GetComponent<RectTransform>();
        _bottomPositionRect  = BottomPlayerContents.GetComponent<RectTransform>();

        // Starting positions are read before any tween runs, so each row can move to the other's
        // exact spot.
        _topPos = _topPositionRect.anchoredPosition;
        _bottomPos = _bottomPositionRect.anchoredPosition;
		
        StartCoroutine(HoldAnimation());
	}

    /// <summary>
    /// Delayer, setting the new position of the 2 rows of user data.
    /// </summary>
    IEnumerator HoldAnimation()
    {
        yield return new WaitForSeconds(0.4f);

        if(_moveUp)
            {
                AudioController.Play("MoveUp");

                // Moves the bottom row to the start of the sibling order so it is drawn first,
                // leaving the growing top row drawn over it.
                _bottomPositionRect.SetAsFirstSibling();
                
                LeanTween.move(_topPositionRect, _bottomPos, 0.8f).setEase(LeanTweenType.easeInOutQuad);
                // Grows to 1.2 in 0.4 s and ping-pongs back once, filling the whole 0.8 s of the
                // move.
                LeanTween.scale(_topPositionRect, new Vector3(1.2f,1.2f, 1.2f), 0.4f ).setLoopPingPong().setLoopCount(2);

                LeanTween.move(_bottomPositionRect, _topPos, 0.8f).setEase(LeanTweenType.easeInOutQuad);
                // At the midpoint of the 0.8 s swap, both rows switch to their final places.
                LeanTween.delayedCall(0.4f, () => {
                    TopPlayerContents.SetPosition(_upPlace);
                    BottomPlayerContents.SetPosition(_downPlace);
                });
            }
            else if(_moveDown)
            {

                LeanTween.move(_topPositionRect, _bottomPos, 0.8f).setEase(LeanTweenType.easeInOutQuad);
                LeanTween.scale(_bottomPositionRect, new Vector3(1.2f,1.2f, 1.2f), 0.4f ).setLoopPingPong().setLoopCount(2);

                // The move-down sound plays when the swap finishes rather than when it starts.
                LeanTween.move(_bottomPositionRect, _topPos, 0.8f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
                    AudioController.Play("MoveDown");
                    });
                

                LeanTween.delayedCall(0.4f, () => {
                    TopPlayerContents.SetPosition(_downPlace);
                    BottomPlayerContents.SetPosition(_upPlace);
                    });
            }
        }
	
	
	
	/// <summary>
	/// Upping the user's position.
	/// </summary>
	/// <param name="userEntry">User entry.</param>
	/// <param name="opponentEntry">Opponent entry.</param>
	public void GoUp(LeaderboardEntry userEntry, LeaderboardEntry opponentEntry)
	{
		_oppName = opponentEntry.username;

		// Example: the user went from 5 to 4 and the opponent from 4 to 5, giving _downPlace 4 and
		// _upPlace 5. The entries are reset to 5 and 4, so the rows first show the old order with
		// the opponent on top. HoldAnimation later sets the top row (opponent) to 5 and the bottom
		// row (user) to 4 as they swap.
		_downPlace = userEntry.position;
        _upPlace   = opponentEntry.position;

		userEntry.position     = userEntry.old_position;
		opponentEntry.position = opponentEntry.old_position;

		TopPlayerContents.Configure(opponentEntry, false);
		BottomPlayerContents.Configure(userEntry, true);
		
		_moveUp = true;

        // The two entries of buttons are swapped between the directions, so the array needs at
        // least two.
        buttons[0].SetActive(false);
        buttons[1].SetActive(true);
        
        PageMessage.text = string.Format(I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_YouOvertookFriend"), _oppName);
        ButtonHeaderText.text = I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_UpButtonTitle");
        Title.text = I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_UpTitle");
	}
	
	/// <summary>
	/// Downing the user's position.
	/// </summary>
	public void GoDown(LeaderboardEntry userEntry, LeaderboardEntry opponentEntry)
	{
		_oppName = opponentEntry.username;

		_downPlace = userEntry.position;
		_upPlace = opponentEntry.position;
		
		// old_position is not read here; the new places are swapped instead. Example: user new 5
		// and opponent new 4 give _downPlace 5 and _upPlace 4. The user's row on top first shows 4
		// and the opponent's row shows 5. HoldAnimation then sets the top row to 5 and the bottom
		// row to 4.
		userEntry.position = _upPlace;
		opponentEntry.position = _downPlace;
		
		BottomPlayerContents.Configure(opponentEntry, false);
		TopPlayerContents.Configure(userEntry, true);
		
		_moveDown = true;

        buttons[0].SetActive(true);
        buttons[1].SetActive(false);

        PageMessage.text = string.Format(I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_FriendOvertookYou"), _oppName);
        ButtonHeaderText.text = I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_DownButtonTitle");
        Title.text = I2.Loc.ScriptLocalization.Get("TablePosition/TablePosition_DownTitle");
	}
	
	
	#region Button Methods
	#region Sharing
	/// <summary>
	/// Sharing the up text posted to Twitter.
	/// </summary>
	public void TwitterShare_OnClick()
	{			
        SocialShare.TwitterShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_TableChangeShareTwitter"), PlayerPrefs.GetString("ShareLink")));
	}

	/// <summary>
	/// Sharing the up text posted to Facebook.
	/// </summary>
	public void FacebookShare_OnClick()
	{	
        SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_Loading"));
        // The "table" sharing URL is shortened first; the handler shares whichever URL is
        // available.
        StartCoroutine(NetworkEngine.Instance.ShortenURL(Utils.GetSharingURL("table"), ShareResponseHandler));		
    }
    private void ShareResponseHandler(Response response)
    {
        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
        // On a network error the long, unshortened URL is shared; otherwise the response body is
        // used as the short link.
        if (response.Error)
        {
            SocialShare.FBShareBrag (I2.Loc.ScriptLocalization.Get("Sharing/Sharing_TableChangeShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_TableChangeShareFBDescription"), Utils.GetSharingURL("table"));
        }
        else
        {
            SocialShare.FBShareBrag (I2.Loc.ScriptLocalization.Get("Sharing/Sharing_TableChangeShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_TableChangeShareFBDescription"), response.Body);

        }
    }
	#endregion	
	
	/// <summary>
	/// Method call when the user wants to go to a live game to win games.
	/// </summary>
	public void WinGames_OnClick()
	{
		ClosePopup();
		
        SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(LivePage, true, true);
	}
    
    #endregion
}
