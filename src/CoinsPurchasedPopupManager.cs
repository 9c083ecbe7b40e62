/*
 * Popup shown after a coin purchase: Start plays a coin sound and turns on the Particles object
 * half a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsPurchasedPopupManager : BasicPopupManager
{
    public Text PackName;
    public Text Description;
    public Image Icon;
    public GameObject Particles;

    public override void Start()
    {
        base.Start();
        AudioController.Play("Coin award9");
        LeanTween.delayedCall(0.5f, () =>
        {
            Particles.SetActive(true);
        });
    }
}
