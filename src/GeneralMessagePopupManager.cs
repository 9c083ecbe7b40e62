/*
 * Reusable message popup with a title, an optional upper message, a lower message and either one
 * or two buttons. ShowMessage fills the texts, stores the click callbacks and picks the layout.
 * Each button handler runs its stored callback, or closes the popup when no callback was given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GeneralMessagePopupManager : BasicPopupManager
{
    [Header("General")]
    public Text Title;

    public Text UpperMessage;
    public Text LowerMessage;

    /// <summary>
    /// Overwritten on every ShowMessage call, so passing null clears a callback left by an earlier
    /// message.
    /// </summary>
    private Action Button1Action;
    private Action Button2Action;

    [Header("SingleButton")]
    public GameObject SingleButtonItem;

    public Text SingleButtonMessage;

    [Header("DoubleButton")]
    public GameObject DoubleButtonItem;

    public Text Button1Message;
    public Text Button2Message;

    public void ShowMessage(string title, string lowerMessage, string button1Message, Action button1Click = null, string upperMessage = "", string button2Message = "", Action button2Click = null)
    {
        Title.text = title;
        LowerMessage.text = lowerMessage;

        UpperMessage.text = upperMessage;
        // The upper line is hidden when empty, so with the default argument no upper line shows.
        UpperMessage.gameObject.SetActive(!string.IsNullOrEmpty(upperMessage));

        Button1Action = button1Click;
        Button2Action = button2Click;

        // Only the second button's text picks the layout: ShowMessage("Error", "...", "OK") shows
        // a single OK button, while adding button2Message shows two buttons.
        if (string.IsNullOrEmpty(button2Message))
        {
            SingleButtonItem.SetActive(true);
            DoubleButtonItem.SetActive(false);
            SingleButtonMessage.text = button1Message;
        }
        else
        {
            SingleButtonItem.SetActive(false);
            DoubleButtonItem.SetActive(true);
            Button1Message.text = button1Message;
            Button2Message.text = button2Message;
        }
    }

    public void Button1_OnClick()
    {
        if (Button1Action != null)
        {
            // A given callback replaces the default close, so closing is then up to the callback.
            Button1Action();
        }
        else
        {
            ClosePopup();
        }
    }

    public void Button2_OnClick()
    {
        if (Button2Action != null)
        {
            Button2Action();
        }
        else
        {
            ClosePopup();
        }
    }
}
