/*
 * Displays one chat phrase as a localized label and passes edits and taps back to its
 * ChatItemDetail. Config must run before any other member, since every one of them reads the
 * stored item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

public class ChatItem: MonoBehaviour
{
    public Text NameText;
    public Toggle ShownToggle;
    
    private ChatItemDetail _chatItem;
    private GameUIManagerBase _manager;

    public void Config(ChatItemDetail item, GameUIManagerBase manager = null)
    {
        _chatItem = item;
        _manager = manager;

        NameText.text = ScriptLocalization.Get("ChatItem/" + _chatItem.name);

        if (ShownToggle != null)
        {
            ShownToggle.isOn = _chatItem.hidden;
        }
    }

    public void UpdateIndex(int index)
    {
        _chatItem.index = index;
    }

    #region Events

    public void ToggleHide_OnValueChanged(bool toggle)
    {
        _chatItem.hidden = toggle;
    }

    public void ChatItem_OnClick()
    {
        if (_manager != null)
        {
            // When Config got no manager, a click does nothing.
            _manager.SpeechPick(_chatItem.name);
        }
    }

    #endregion
}
