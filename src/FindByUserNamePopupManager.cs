/*
 * Popup that takes a username and passes it to the SocialCreateGameMenuManager stored by Config,
 * so Config must run before the find button is used.
 */
using UnityEngine.UI;

public class FindByUsernamePopupManager : BasicPopupManager
{
    public InputField Username;

    private SocialCreateGameMenuManager _manager;

    public void Config(SocialCreateGameMenuManager manager)
    {
        _manager = manager;
    }

    public void FindUser_OnClick()
    {
        // An empty or null name shows a missing-fields error popup, and no search is made.
        if (string.IsNullOrEmpty(Username.text))
        {
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Empty, I2.Loc.ScriptLocalization.Get("General/OK"), null, I2.Loc.ScriptLocalization.Get("Social_Create/SocialCreate_MissingFields"));
            return;
        }
        _manager.FindByUsername(Username.text);
    }
}
