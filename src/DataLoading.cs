/*
 * Shows a loading overlay with a message that gains animated trailing dots and a spinning icon.
 * Show and Hide switch the overlay's objects and the component itself together, so Update runs
 * only while the overlay is visible.
 */
using UnityEngine;
using UnityEngine.UI;


public class DataLoading : MonoBehaviour
{
    public Text DataText;
    public Image Background;
    public GameObject TextBack;
    public GameObject Spinner;


    private string _message;

    private void Start()
    {
        Hide();
    }

    public void Show(string message)
    {
        Background.gameObject.SetActive(true);
        DataText.gameObject.SetActive(true);
        TextBack.gameObject.SetActive(true);
        Spinner.gameObject.SetActive(true);
        enabled = true;

        _message = message;
    }

    public void Hide()
    {
        Background.gameObject.SetActive(false);
        DataText.gameObject.SetActive(false);
        TextBack.gameObject.SetActive(false);
        Spinner.gameObject.SetActive(false);
        enabled = false;
    }

    private void Update()
    {
        DataText.text = string.Format("{0}{1}", _message, GetAnimatedDots());

        Vector3 rotation = Spinner.transform.localEulerAngles;

        // 360/10 is integer division giving 36, so the spinner turns 36 degrees per second, with
        // negative z turning it clockwise.
        rotation.z -= 360/10 * Time.deltaTime;
        
        Spinner.transform.localEulerAngles = rotation;
    }

    private string GetAnimatedDots()
    {
        // The count steps twice per second through 0 to 3 dots; at 1.7 seconds, 3.4 truncates to
        // 3, giving three dots.
        int dotCount = (int)(Time.realtimeSinceStartup * 2) % 4;
        string result = string.Empty;

        for (int i = 0; i < dotCount; i++)
        {
            result += ".";
        }
        return result;
    }
}
