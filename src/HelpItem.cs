using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One help overlay under a page. HelpManager collects them, sorts them by Order and shows them one
/// at a time with the Next/Done text and an "x / n" counter.
/// </summary>
public class HelpItem : MonoBehaviour, IComparable<HelpItem>
{
	public int Order;

	public Text ButtonText;
	public Text CounterText;

	private bool _shown;

	public int CompareTo(HelpItem other)
	{
		return Order.CompareTo(other.Order);
	}

	public void ShowItem(string buttonText, string counter, float delay)
	{
		if (ButtonText != null) ButtonText.text = buttonText;
		if (CounterText != null) CounterText.text = counter;

		_shown = true;
		if (delay <= 0f)
		{
			gameObject.SetActive(true);
			return;
		}

		// Items wait inactive, so the delay runs on LeanTween rather than on a coroutine here.
		LeanTween.delayedCall(delay, () =>
		{
			if (_shown) gameObject.SetActive(true);
		});
	}

	public void CleanupItem()
	{
		_shown = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The item's button: on to the next item, or closed after the last.
	/// </summary>
	public void Next_OnClick()
	{
		AudioController.Play("Click");
		SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true);
	}

	/// <summary>
	/// The close button of an item that asks for a throw (the tutorial's): hides it and gives the
	/// board back; the mode shows the next item once the throw is made.
	/// </summary>
	public void Close_OnClick()
	{
		AudioController.Play("Click");
		SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(false);
	}
}
