/*
 * Sets a label to the localized on or off text for the sibling Toggle's state, once on Start and
 * again whenever StateOfToggle is called. Keys get a "Settings/" prefix.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ToggleOnOff : MonoBehaviour
{
    public Text TogState;
    public string OnKey = "Settings_On";
    public string OffKey = "Settings_Off";

    void Start()
    {
        StateOfToggle();
    }

    public void StateOfToggle()
    {
        if (GetComponent<Toggle>().isOn)
        {
            TogState.text = ScriptLocalization.Get("Settings/" + OnKey);
        }
        else
        {
            TogState.text = ScriptLocalization.Get("Settings/" + OffKey);
        }
    }
}
