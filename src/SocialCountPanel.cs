/*
 * Panel showing a count that opens another page through MenuManager when clicked.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SocialCountPanel : BasicControl
{
     public Text CountText;

    #region Custom Code

    public void CountPanel_OnClick(RectTransform nextPage)
    {
        MenuManager.Instance.GoToPage(nextPage, true, true);
    }

    #endregion
}
