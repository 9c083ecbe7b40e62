/*
 * Plays the transition between menu and game. Reset parks the board off screen at x 1390, clears
 * the vignette and shrinks the logo. SetGameLoading(true) slides the board in while spinning it;
 * when the logo tween ends, it either launches the game or plays the exit and restores the menu.
 * SetGameLoading(false) plays only the exit animation and hides the loading screen. Each exit ends
 * in Reset, so the next entry starts from the same positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingOverlay : MonoBehaviour
{
    public GameObject LoadingScreen;
    public GameObject Board;
    public Image Vinigette;
    public Image DMLogo;

    void Start()
    {
        Reset();
    }

    #region public

    /// <summary>
    /// show picks enter or exit. showGame decides what follows the entry. refresh makes the return
    /// to the menu reload the current page instead of navigating.
    /// </summary>
    public void SetGameLoading(bool show, bool showGame, bool refresh)
    {
        if (show)
        {
            AudioController.StopMusic(1f); // stop menu music

            Board.SetActive(true);
            DMLogo.transform.gameObject.SetActive(true);
            Vinigette.transform.gameObject.SetActive(true);

            LeanTween.alpha(Vinigette.rectTransform, 1f, 0.3f).setEase(LeanTweenType.easeOutCirc);

            LeanTween.moveLocal(Board, new Vector3(0f, 0f, 110f), 0.5f).setEase(LeanTweenType.easeOutCirc);
            LeanTween.rotateAroundLocal(Board, Vector3.forward, 180f, 0.5f).setEase(LeanTweenType.easeOutCirc);
            // The logo tween lasts 0.7 s, longer than the 0.5 s board move and spin, so this
            // callback runs after the board has settled at the centre.
            LeanTween.scale(DMLogo.rectTransform, Vector3.one, 0.7f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
            {
                if (showGame)
                {
                    NotificationManager.Instance.CloseAllNotifications();
                    MenuManager.Instance.CloseAllPopups();
                    MenuManager.Instance.CloseAllOverlays();

                    LoadingScreen.SetActive(true);

					MenuManager.Instance.InGame = true;

                    GameManager.Instance.LaunchGame();
                }
                else
                {
                    // A second 180 degree spin and a slide to x -1390 send the board out to the
                    // left. Reset then jumps it back to +1390 while it is hidden.
                    LeanTween.rotateAroundLocal(Board, Vector3.forward, 180f, 0.5f).setEase(LeanTweenType.easeInCirc);
                    LeanTween.alpha(Vinigette.rectTransform, 0f, 0.3f).setEase(LeanTweenType.easeInCirc);

                    LeanTween.moveLocal(Board, new Vector3(-1390f, 0f, 110f), 0.5f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
                    {
                        Reset();
                    });

                    LeanTween.scale(DMLogo.rectTransform, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInQuad);

                    // Running camera tweens are cancelled first so they cannot overwrite the fixed
                    // menu camera pose set next.
                    LeanTween.cancel(Camera.main.gameObject);

                    Camera.main.transform.eulerAngles = Vector3.zero;
                    Camera.main.transform.position = new Vector3(0f, 16.65f, -24f);
                    Camera.main.orthographic = false;
                    Camera.main.transform.SetParent(null);

                    MenuManager.Instance.SetMenuVisibility(true);

                    GameModeManager.Instance.Teardown();

                    MenuManager.Instance.CloseAllPopups();
                    MenuManager.Instance.CloseAllOverlays();

					// Return target: refresh reloads the current page; otherwise turn-based play
					// goes to the social home and everything else to the main home.
					if(refresh == true)
					{
						MenuManager.Instance.RefreshPage(false);
					} else if(GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased)
					{
						// Show the Turnbased Games Page
						MenuManager.Instance.GoSocialHome(false, false); 
					}else{
					    MenuManager.Instance.GoHome(false, false); 
					}

					MenuManager.Instance.InGame = false;

                }
            });
        }
        else
        {
            LeanTween.rotateAroundLocal(Board, Vector3.forward, 180f, 0.5f).setEase(LeanTweenType.easeInCirc);
            LeanTween.alpha(Vinigette.rectTransform, 0f, 0.3f).setEase(LeanTweenType.easeInCirc);

            LeanTween.scale(DMLogo.rectTransform, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInQuad);

            LeanTween.moveLocal(Board, new Vector3(-1390f, 0f, 110f), 0.5f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
             {
                 LoadingScreen.SetActive(false);
                 Reset();
             });
        }
    }

    #endregion

    #region private

    private void Reset()
    {
        Board.transform.localPosition = new Vector3(1390f, 0f, 110f);
        Vinigette.color = new Color(1f, 1f, 1f, 0f);
        DMLogo.transform.localScale = Vector3.zero;

        Board.SetActive(false);
        DMLogo.transform.gameObject.SetActive(false);
        Vinigette.transform.gameObject.SetActive(false);
    }
    #endregion
}
