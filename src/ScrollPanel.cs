/*
 * Menu panel that opens another page when clicked and can swap its stripe and background gradients
 * to highlight colours and back. Awake saves the original colours that Unhighlight restores.
 * Highlight also sends PopupMessage to whatever listens on the shared static delegate.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ScrollPanel : BasicControl
{
    public string PopupMessage = "This is the message that appears in the red area";

    public GradientUI Stripes;
    public GradientUI Background;

    public bool CanHighlight = true;

    [ShowInInspectorIfBool("CanHighlight",true)]
    public Color HighlightTop;
    [ShowInInspectorIfBool("CanHighlight",true)]
    public Color HighlightBottom;
    [ShowInInspectorIfBool("CanHighlight",true)]
    public Color StripeHighlightTop;
    [ShowInInspectorIfBool("CanHighlight",true)]
    public Color StripeHighlightBottom;

    private Color _normalTop;
    private Color _normalBottom;

    private Color _stripeTop;
    private Color _stripeBottom;

    public static UpdatePopupMessage updatePopupMessage;

    #region Custom Code

	void Awake()
	{
		// The colours are saved only when CanHighlight is set at Awake; Highlight and Unhighlight
		// check the same flag.
		if (CanHighlight)
		{
			_stripeTop = Stripes.colorTop;
			_stripeBottom = Stripes.colorBottom;
			_normalTop = Background.colorTop;
			_normalBottom = Background.colorBottom;
		}
    }

    public void Panel_OnClick(RectTransform nextPage)
    {
        MenuManager.Instance.GoToPage(nextPage, true, true);
    }

    public void Highlight()
    {
		if (CanHighlight)
		{
			Stripes.colorTop = StripeHighlightTop;
			Stripes.colorBottom = StripeHighlightBottom;
			Background.colorBottom = HighlightBottom;
			Background.colorTop = HighlightTop;
			// Refresh runs after all four colours are assigned, so each gradient redraws with its
			// new pair.
			Background.Refresh();
			Stripes.Refresh();
		}

        // The delegate is static, so one listener gets messages from every panel, and it fires
        // even when CanHighlight is off.
        if(updatePopupMessage!=null)
        {
            updatePopupMessage(PopupMessage);
        }
    }

    public void Unhighlight()
    {
		if (CanHighlight)
		{
			Stripes.colorTop = _stripeTop;
			Stripes.colorBottom = _stripeBottom;
			Background.colorBottom = _normalBottom;
			Background.colorTop = _normalTop;
			Background.Refresh();
			Stripes.Refresh();
		}
	}

    #endregion

    public delegate void UpdatePopupMessage(string popupMessage);
}
