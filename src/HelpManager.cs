/*
 * Runs a step-by-step help overlay. After a delay it collects every HelpItem under a page, sorts
 * them, and shows them one at a time with a Next or Done button and an optional counter.
 * NextHelpItem advances or finishes the sequence, and the overlay image and the game's state
 * overlay are switched opposite to each other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpManager : SingletonMonoBehaviour<HelpManager>
{
	[SerializeField] private List<HelpItem>	_helpList;
	
	private int _step;
	private HelpItem _currentItem;	
	private string _buttonText;	
	public float holdBeforeHelp = 0.0f;
	
	public void ShowHelp (Transform page, bool withCount = true)
	{
		StartCoroutine(WaitAndShowHelp(page, withCount));
	}
	
	private IEnumerator WaitAndShowHelp(Transform page, bool withCount)
	{
		yield return new WaitForSeconds(holdBeforeHelp);
		
		// Passing true includes inactive children, so hidden items still count.
		HelpItem[] helpItems = page.GetComponentsInChildren<HelpItem>(true);
		
		if (helpItems != null && helpItems.Length > 0)
		{	
			GetComponent<Image>().enabled = true;
			
			var items = new List<HelpItem>();
			
			items.AddRange(helpItems);
			
			// The order comes from HelpItem's own comparison.
			items.Sort();
			
	        foreach (var item in items)
			{
			    _helpList.Add(item);			
			}

			_step = 0;

			if(_helpList.Count > 1)
			{
				_buttonText = I2.Loc.ScriptLocalization.Get("Help/NextButton");
			}
			else
			{		
				_buttonText = I2.Loc.ScriptLocalization.Get("Help/DoneButton");
			}
			
			ShowHelpItem(withCount);
		}
	}
	
	public void UseIndex (int index, bool withCount = true)
	{	
		_currentItem.CleanupItem();
		
		// NextHelpItem then advances from this index, so the item shown is the one after it.
		_step = index;
		
		NextHelpItem(true, withCount);
	}
	
	public void NextHelpItem (bool showNow, bool withCount = true)
	{			
		_currentItem.CleanupItem();
		
		if (!showNow)
		{
			GetComponent<Image>().enabled = false;
			
			SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay(true);
		}
		else
		{
			_currentItem = null;
			
			GetComponent<Image>().enabled = true;
			
			// With 3 items, step 0 goes to 1; step 1 falls to the last branch, goes to 2 and
			// switches the button to Done; step 2 matches the middle branch and ends help.
			if (_step < _helpList.Count - 2)
			{
				_step++;
				
				ShowHelpItem(withCount);
			}
			else if (_step == _helpList.Count - 1)
			{
				GetComponent<Image>().enabled = false;
				
				SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay(true);
				
				_helpList.Clear();
			}
			else
			{
				_step++;
				
				_buttonText = I2.Loc.ScriptLocalization.Get("Help/DoneButton");
				
				ShowHelpItem(withCount);
			}
		}
	}
	
	private void ShowHelpItem (bool withCount)
	{
		SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay(false);		
		
		_currentItem = _helpList[_step];
		
		string counter = string.Empty;		
		
		if (withCount)
		{
			// For example, step 0 of 3 shows 1 / 3, while a single item shows no counter.
			counter = _helpList.Count > 1 ? string.Format ("{0} / {1}", _step + 1, _helpList.Count) : string.Empty;
		}
		
		_currentItem.ShowItem (_buttonText, counter, 0f);
	}
}
