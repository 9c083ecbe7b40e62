/*
 * Shows a badge with the number of pending games. Configure shows or hides it and starts a looping
 * bob. Update spins the flare and the optional spinner only while _notificationShowing is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PendingGameNotification : MonoBehaviour
{
    public GameObject Holder;
    public GameObject Flare;
    public GameObject Spinner;

    public Text PendingGamesText;

    private bool _notificationShowing = false;

    #region private

    void Start()
    {
        Holder.SetActive(false);
        Flare.SetActive(false);
    }

    #endregion

    #region public

    public void Configure(int count)
    {
        if(count == 0) // hide notification
        {
            Holder.SetActive(false);
            Flare.SetActive(false);

            _notificationShowing = true;

            // Stops the bobbing tween started in the show branch.
            LeanTween.cancel(gameObject);
        }
        else // show notification
        {
            Holder.SetActive(true);
            Flare.SetActive(true);

            _notificationShowing = true;

            PendingGamesText.text = count.ToString();

            // The target is 20 units above the current position; the ping-pong moves between the
            // two heights with one-second legs.
            float ypos = transform.localPosition.y + 20.0f;

            LeanTween.moveLocalY(gameObject, ypos, 1).setLoopPingPong().setEase(LeanTweenType.easeInElastic);     
        }
    }

    #endregion

    void Update()
    {
        if(!_notificationShowing)
        {
            return;
        }
        
        Flare.transform.Rotate(Vector3.forward, 30.0f * Time.deltaTime);
        
        if(Spinner != null)
        {
            // Spins opposite to the flare and ten times faster, at -300 degrees per second.
            Spinner.transform.Rotate(Vector3.forward, -30.0f*10.0f * Time.deltaTime);
        }
    }
}
