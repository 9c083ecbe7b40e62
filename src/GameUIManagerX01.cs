/*
 * Drives the two-player X01 darts HUD: score holders, turn-score panels, the checkout (outshot)
 * strip, time bars, the per-dart dots and a 180 celebration. Awake stores the designed positions
 * of the score holders and turn containers and then parks them off-screen (x at -120/120, y at
 * -300). The show and hide methods tween between those stored and parked positions, so Awake must
 * run before any of them. A player index of 0 selects the local user's widgets and any other value
 * selects the opponent's. Tweens on a target are often cancelled before a new one starts, so an
 * unfinished hide cannot undo a show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameUIManagerX01: GameUIManagerBase
{
	#region player 1
	
	public RectTransform PlayerScoreHolder1;
	public Text PlayerScore1, PlayerLegs1, PlayerSets1;
	public ImageLoader PlayerRoundImage1;

	public GameObject LeftDot1, MiddleDot1, RightDot1;
	public Text LeftScoreText1, MiddleScoreText1, RightScoreText1;

	public GameObject[] Overlay1;

	public RectTransform[] oneeighty;
	public Image oneeightyFlare;
	public GameObject oneeightyHolder;
	public GameObject oneeightyParticles;
	#endregion

	#region player 2
	
	[Header("Player 2")]
	public GameObject PlayerHolder2;
	public Image TimeBar2;
	
	public Text Name2, Level2;	
	
	public ImageLoader Profile2;

	public RectTransform TurnScoreContainer2;	
	public Text TurnScoreText2;
	public ImageLoader TurnScoreImage2;
	public Text TurnScore2;
	
	public RectTransform PlayerScoreHolder2;
	public Text PlayerScore2, PlayerLegs2, PlayerSets2;
	public ImageLoader PlayerRoundImage2;

	public GameObject LeftDot2, MiddleDot2, RightDot2;
	public Text LeftScoreText2, MiddleScoreText2, RightScoreText2;

	public GameObject[] Overlay2;
	
	#endregion
	
	[Header("X01 General")]
	public RectTransform Outshot;
	public Text[] OutshotTexts; // 0 = first, 1 = second, 2 = third
	public Image OutNow;

	/// <summary>
	/// Concatenation of the last three dart strings passed to SetOutshot; it decides whether the
	/// strip animates or just snaps to size.
	/// </summary>
	private string _outshotOld;

	public RectTransform OutshotFail;
	
	/// <summary>
	/// Designed on-screen positions captured in Awake; ShowGameHud and ShowTurnPanel tween back to
	/// them.
	/// </summary>
	private float _playerScoreHolderX1, _playerScoreHolderX2;
	private float _turnScoreHolderY1, _turnScoreHolderY2;
	
	protected override void Awake()
	{
		base.Awake();
		
		_playerScoreHolderX1 = PlayerScoreHolder1.anchoredPosition.x;
		_playerScoreHolderX2 = PlayerScoreHolder2.anchoredPosition.x;
		
		PlayerScoreHolder1.anchoredPosition = new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y);
		PlayerScoreHolder2.anchoredPosition = new Vector2(120, PlayerScoreHolder2.anchoredPosition.y);
		
		_turnScoreHolderY1 = TurnScoreContainer1.anchoredPosition.y;
		_turnScoreHolderY2 = TurnScoreContainer2.anchoredPosition.y;
		
		TurnScoreContainer1.anchoredPosition = new Vector2(TurnScoreContainer1.anchoredPosition.x, -300);
		TurnScoreContainer2.anchoredPosition = new Vector2(TurnScoreContainer2.anchoredPosition.x, -300);
		
		// The outshot strip starts hidden at y -300; SetGameInfo slides it to 0 or back to -300.
		Outshot.anchoredPosition = new Vector2(Outshot.anchoredPosition.x, -300);
		
		for (int i = 0; i < oneeighty.Length; i++)
		{
			oneeighty[i].gameObject.SetActive(false);
		}

		oneeightyFlare.fillAmount = 0;

		oneeightyParticles.SetActive(false);
	}

	public override void SetupUI()
	{
		base.SetupUI();

		Name1.text = UserProfile.Instance.Username;
		Profile1.ImageURL = _userProfilePicture;
		
		Level1.text = UserProfile.Instance.GeneralStats.Level.ToString();
		
		OpponentProfile oppProfile = GameModeManager.Instance.SelectedOpponent;
		Name2.text = oppProfile.Username;
		Profile2.ImageURL = _opponentProfilePicture;

		Level2.text = oppProfile.GeneralStats.Level.ToString();

		PlayerRoundImage1.ImageURL = _userProfilePicture;
		PlayerRoundImage2.ImageURL = _opponentProfilePicture;
	}
	
	public override void SetGameInfo (string info)
	{
		LeanTween.cancel(Outshot.gameObject);
		
		// Empty info shows the fail marker and slides the strip away after 0.5s. Any text slides
		// it in and hides the marker; the text itself is not displayed here.
		if(string.IsNullOrEmpty(info))
		{
			OutshotFail.gameObject.SetActive(true);	
			LeanTween.move(Outshot, new Vector2(Outshot.anchoredPosition.x, -300), 1.0f).setEase(LeanTweenType.easeOutElastic).setDelay(0.5f);
		}
		else
		{
			OutshotFail.gameObject.SetActive(false);
			LeanTween.move(Outshot, new Vector2(Outshot.anchoredPosition.x, 0), 1.0f).setEase(LeanTweenType.easeOutElastic);
		}
	}

	/// <summary>
	/// Fills the three dart texts and sizes the strip: 170 wide for one dart, 236 for two, 301 for
	/// three, always 40 high.
	/// </summary>
	public void SetOutshot(string dart1, string dart2, string dart3)
	{
		//if dart1 + dart2 + dart3 == _outshotOld no need to animate
		string newOutshot = dart1 + dart2 + dart3;

		float newWidth = Outshot.sizeDelta.x;

		bool grow = false;

		OutshotTexts[2].text = dart3;
		OutshotTexts[1].text = dart2;
		OutshotTexts[0].text = dart1;

		string[] arrOut1 = new string[] {string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "2"), string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Treble"), "4"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Treble"), "10"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "5"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Treble"), "16"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "9"), OutshotTexts[1].text};
		
		string[] arrOut2 = new string[] {string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Single"), "6"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Treble"), "19"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "8"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "15"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "3"),string.Format(I2.Loc.ScriptLocalization.Get("X01Game/Double"), "11"),OutshotTexts[0].text};

		// The animated path runs only when the outshot changed, a previous one exists and there
		// are at most two darts. Before the first call _outshotOld is null, which passes the
		// string.Empty test.
		if (_outshotOld != newOutshot && _outshotOld != string.Empty && dart3 == string.Empty)
		{

			if(dart2 != string.Empty)
			{
				// A strip narrower than 236 is growing. The second text is blanked and only rolls
				// in from the width tween's onComplete, once the strip has reached its new width.
				if(newWidth < 236f)
				{
					grow = true;

					OutshotTexts[1].text = string.Empty;
				}

				newWidth = 236f;

				// Tweens 0 to 6 over 0.3s; (int)val truncates, so index 6, the real text, appears
				// only at the final value.
				LeanTween.value(gameObject, 0, arrOut1.Length - 1, 0.3f).setOnUpdate ((float val) => {
					if(!grow)
					{
						OutshotTexts[1].text = arrOut1[(int)val].ToString();
					}
					
					OutshotTexts[0].text =	arrOut2[(int)val].ToString();
				});
			}
			else
			{
				newWidth = 170f;
				
				LeanTween.value(gameObject, 0, arrOut1.Length - 1, 0.3f).setOnUpdate ((float val) => {
					OutshotTexts[0].text =	arrOut2[(int)val].ToString();
				});
			}
			
			// The width tween (0.2s) starts from the current width and keeps the height at 40.
			LeanTween.value(gameObject, Outshot.sizeDelta.x, newWidth, 0.2f).setOnUpdate ((float value) => {
				Outshot.sizeDelta = new Vector2(value, 40f);
			}).setOnComplete(()=>{
				if(grow)
				{
					LeanTween.value(gameObject, 0, arrOut1.Length - 1, 0.3f).setOnUpdate ((float val) => {
						OutshotTexts[1].text = arrOut1[(int)val].ToString();
					});
				}
			});
			
			_outshotOld = newOutshot;
		}
		else
		{
			// For a repeat, three darts or no previous outshot, the width snaps with no animation.
			if(dart3 != string.Empty)
			{
				Outshot.sizeDelta = new Vector2(301f, 40f);				
			}
			else if(dart2 != string.Empty)
			{
				Outshot.sizeDelta = new Vector2(236f, 40f);
			}
			else
			{
				Outshot.sizeDelta = new Vector2(170f, 40f);
			}

			_outshotOld = newOutshot;
		}
	}

	/// <summary>
	/// Same panel as ShowTurnPanel, but it hides itself 2s after sliding in and brings back the
	/// HUD. The activeSelf check skips this if HideTurnPanels already deactivated the panel.
	/// </summary>
	public void ShowRequiredScore(int currentPlayer, string message, object score)
	{
		if(currentPlayer == 0)
		{
			// Cancelling tweens on the container stops a running hide, whose onComplete would
			// otherwise deactivate the panel after this show.
			LeanTween.cancel(TurnScoreContainer1.gameObject);
			
			TurnScoreContainer1.gameObject.SetActive(true);
			LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x, _turnScoreHolderY1), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
				LeanTween.delayedCall(2.0f, ()=>{
					if(TurnScoreContainer1.gameObject.activeSelf)
					{
						HideTurnPanels();
						ShowGameHud();
					}
				});
			});
			
			TurnScoreText1.text = message;
			TurnScore1.text = score.ToString();
			TurnScoreImage1.ImageURL = _userProfilePicture;
		}
		else
		{
			LeanTween.cancel(TurnScoreContainer2.gameObject);
			
			TurnScoreContainer2.gameObject.SetActive(true);
			LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, _turnScoreHolderY2), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
				LeanTween.delayedCall(2.0f, ()=>{
					if(TurnScoreContainer2.gameObject.activeSelf)
					{
						HideTurnPanels();
						ShowGameHud();
					}
				});
			});
			
			TurnScoreText2.text = message;
			TurnScore2.text = score.ToString();
			TurnScoreImage2.ImageURL = _opponentProfilePicture;
		}
	}
	
	/// <summary>
	/// The panel stays up until HideTurnPanels is called.
	/// </summary>
	public override void ShowTurnPanel(int currentPlayer, string message, object score)
	{
		if(currentPlayer == 0)
		{	
			LeanTween.cancel(TurnScoreContainer1.gameObject);

			TurnScoreContainer1.gameObject.SetActive(true);			
			LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x, _turnScoreHolderY1), 0.5f).setEase(LeanTweenType.easeInOutQuad);

			TurnScoreText1.text = message;
			TurnScore1.text = score.ToString();
			TurnScoreImage1.ImageURL = _userProfilePicture;
		}
		else
		{
			LeanTween.cancel(TurnScoreContainer2.gameObject);

			TurnScoreContainer2.gameObject.SetActive(true);

			LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, _turnScoreHolderY2), 0.5f).setEase(LeanTweenType.easeInOutQuad);
			
			TurnScoreText2.text = message;
			TurnScore2.text = score.ToString();
			TurnScoreImage2.ImageURL = _opponentProfilePicture;
		}
	}

	public override void HideTurnPanels()
	{
		base.HideTurnPanels();
		
		// Both containers slide to the parked y whichever one is showing, and each is deactivated
		// only once its slide finishes.
		LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x, -300), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(()=>{
			TurnScoreContainer1.gameObject.SetActive(false);
		});
		
		LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, -300), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(()=>{
			TurnScoreContainer2.gameObject.SetActive(false);
		});

	}

	/// <summary>
	/// Unlike HideGameHud, nothing is cancelled first. The 180 visuals are reset here, so showing
	/// the HUD also ends any celebration that is still visible.
	/// </summary>
	public override void ShowGameHud()
	{
		LeanTween.move(PlayerScoreHolder1, new Vector2(_playerScoreHolderX1, PlayerScoreHolder1.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);	
		LeanTween.move(PlayerScoreHolder2, new Vector2(_playerScoreHolderX2, PlayerScoreHolder2.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);

		for (int i = 0; i < oneeighty.Length; i++)
		{
			oneeighty[i].gameObject.SetActive(false);
		}

		oneeightyFlare.fillAmount = 0;

		oneeightyParticles.SetActive(false);
	}
	
	public override void HideGameHud()
	{
		// Cancels a pending show tween so it does not pull the holder back on-screen during the
		// hide.
		LeanTween.cancel(PlayerScoreHolder1.gameObject);
		LeanTween.cancel(PlayerScoreHolder2.gameObject);

		LeanTween.move(PlayerScoreHolder1, new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);	
		LeanTween.move(PlayerScoreHolder2, new Vector2(120, PlayerScoreHolder2.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);	
	}
	
	public override void SetScore (int currentPlayer, object score)
	{
		if(currentPlayer == 0)
		{
			PlayerScore1.text = score.ToString();
		}
		else
		{
			PlayerScore2.text = score.ToString();
		}
	}
	
	public override void UpdateTimer (int currentPlayer, float time)
	{
		Image timeBar = null;
		
		if (currentPlayer == 0)
		{
			timeBar = TimeBar1;
		}
		else
		{
			timeBar = TimeBar2;
		}
		
		// Fill is time divided by the stored timeout, default 30: for example, time 15 with the
		// default gives 0.5. Float division, so a stored 0 gives infinity rather than an
		// exception.
		timeBar.fillAmount = time / PlayerPrefs.GetInt("TimeoutTimePref", 30);
	}
	
	public override void UpdateSetsLegsPanel(int currentPlayer, int sets, int legs)
	{
		// Profile images are reassigned on every call, whichever player is updated.
		PlayerRoundImage1.ImageURL = _userProfilePicture;
		PlayerRoundImage2.ImageURL = _opponentProfilePicture;
		  
		if (currentPlayer == 0)
		{
			// The localized strings are format patterns that take the count as their {0} argument.
			PlayerLegs1.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Legs"), legs.ToString());
			PlayerSets1.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Sets"), sets.ToString());
		}
		else
		{
			PlayerLegs2.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Legs"), legs.ToString());
			PlayerSets2.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Sets"), sets.ToString());
		}
	}

	/// <summary>
	/// The active player's bar fills and the other's empties. Only the active player's dots and
	/// dart scores are reset. Overlays are hidden on the active side and shown on the other.
	/// </summary>
	public override void SetActivePlayer(int currentPlayer)
	{
		if(currentPlayer == 0)
		{
			TimeBar1.fillAmount = 1.0f;
			TimeBar2.fillAmount = 0.0f;
						
			LeftDot1.SetActive(true);
			MiddleDot1.SetActive(true);
			RightDot1.SetActive(true);

			LeftScoreText1.text = string.Empty;
			MiddleScoreText1.text = string.Empty;
			RightScoreText1.text = string.Empty;

			foreach (GameObject overlayObj in Overlay1)
			{
				overlayObj.SetActive(false);
			}
			
			foreach (GameObject overlayObj in Overlay2)
			{
				overlayObj.SetActive(true);
			}

		}
		else
		{
			TimeBar1.fillAmount = 0;
			TimeBar2.fillAmount = 1;
						
			LeftDot2.SetActive(true);
			MiddleDot2.SetActive(true);
			RightDot2.SetActive(true);


			LeftScoreText2.text = string.Empty;
			MiddleScoreText2.text = string.Empty;
			RightScoreText2.text = string.Empty;

			foreach (GameObject overlayObj in Overlay1)
			{
				overlayObj.SetActive(true);
			}
			
			foreach (GameObject overlayObj in Overlay2)
			{
				overlayObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Timeline: at 0s the letters are set to scale 0 and activated. At 2s they grow one every
	/// 0.3s, each with a hit sound. At 3s the holder pulses to 1.2 and back twice, with sounds and
	/// particles. At 4s the letters shrink 0.1s apart. With three entries, for example, the last
	/// letter finishes growing at 2.9s.
	/// </summary>
	public void OneEightyShow()
	{
		// Only the flare's tweens are cancelled; tweens on the letters and the holder from an
		// earlier call keep running.
		LeanTween.cancel(oneeightyFlare.gameObject);
		oneeightyFlare.transform.localEulerAngles = Vector3.zero;

		oneeightyParticles.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

		for (int i = 0; i < oneeighty.Length; i++)
		{
			oneeighty[i].transform.localScale = Vector3.zero;
			oneeighty[i].gameObject.SetActive(true);
		}

		LeanTween.delayedCall(2.0f, () =>
		{
			for (int i = 0; i < oneeighty.Length; i++)
			{
				LeanTween.scale(oneeighty[i].gameObject, Vector3.one, 0.3f).setDelay(i * 0.3f).setEase(LeanTweenType.easeOutBounce).setOnStart(()=>{
					AudioController.Play("trailer-hit-1");
				});
			}
		});
		
		

		LeanTween.scale(oneeightyHolder, new Vector3(1.2f, 1.2f, 1.2f), 0.1f).setLoopPingPong().setLoopCount(2).setDelay(3f).setOnStart(()=>{
			AudioController.Play("explosion_1");
			AudioController.Play("theThunder");
			oneeightyParticles.SetActive(true);
		});

		LeanTween.delayedCall(4.0f, () =>
		{
			for (int i = 0; i < oneeighty.Length; i++)
			{
				LeanTween.scale(oneeighty[i].gameObject, Vector3.zero, 0.3f).setDelay(i * 0.1f).setEase(LeanTweenType.easeInBounce);
			}
		});
	}

	/// <summary>
	/// dartNum 0 to 2 hides the dots up to and including that dart and writes its score into the
	/// matching slot. Any other value changes nothing.
	/// </summary>
	public override void UpdateScorePanel(int currentPlayer, int dartNum, object dartScore)
	{
		if (currentPlayer == 0)
		{
			switch (dartNum)
			{
			// Case 0 also re-shows the later dots, so a new turn starts with two dots left.
			case 0:
				LeftDot1.SetActive(false);
				MiddleDot1.SetActive(true);
				RightDot1.SetActive(true);
				LeftScoreText1.text = dartScore.ToString();
				break;
				
			case 1:
				LeftDot1.SetActive(false);
				MiddleDot1.SetActive(false);
				RightDot1.SetActive(true);
				MiddleScoreText1.text = dartScore.ToString();
				break;
				
			case 2:
				LeftDot1.SetActive(false);
				MiddleDot1.SetActive(false);
				RightDot1.SetActive(false);
				RightScoreText1.text = dartScore.ToString();
				break;

			default:
				break;
			}
		}
		else
		{
			switch (dartNum)
			{
			case 0:
				LeftDot2.SetActive(false);
				MiddleDot2.SetActive(true);
				RightDot2.SetActive(true);
				LeftScoreText2.text = dartScore.ToString();
				break;
				
			case 1:
				LeftDot2.SetActive(false);
				MiddleDot2.SetActive(false);
				RightDot2.SetActive(true);
				MiddleScoreText2.text = dartScore.ToString();
				break;
				
			case 2:
				LeftDot2.SetActive(false);
				MiddleDot2.SetActive(false);
				RightDot2.SetActive(false);
				RightScoreText2.text = dartScore.ToString();
				break;
			default:
				break;
			}
		}
	}
}
