/*
 * Cycles a text label through a fixed list of numbers on each click, and lets code read or preset
 * the current choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberToggleButton : MonoBehaviour
{
    public int[] NumberOptions;
    public Text NumberText;

    private int _currentIndex;

    #region public

    public void Toggle_OnClick()
    {
        _currentIndex++;
        // Wraps to the first option, so with options {1, 3, 5} clicks show 3, 5, then 1.
        if (_currentIndex >= NumberOptions.Length)
        {
            _currentIndex = 0;
        }

        NumberText.text = NumberOptions[_currentIndex].ToString();
    }

    public int GetCurrentValue()
    {
        return NumberOptions[_currentIndex];
    }

    public void SetCurrentValue(int value)
    {
        // A value not in the list leaves the index unchanged; the text is still refreshed to the
        // current option.
        for(int i = 0; i < NumberOptions.Length; i++)
        {
            if(NumberOptions[i] == value)
            {
                _currentIndex = i;
                break;
            }
        }

        NumberText.text = NumberOptions[_currentIndex].ToString();
    }

    #endregion
}
