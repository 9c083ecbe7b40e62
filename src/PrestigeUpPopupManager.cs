/*
 * Declares a popup manager that adds nothing to BasicPopupManager.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PrestigeUpPopupManager : BasicPopupManager
{

}
