/*
 * Tracks pointer state for a UI button and turns the event system's pointer callbacks into tween
 * hooks that subclasses implement. The down/up pair and the enter/exit pair each keep their own
 * flag, so pressing and hovering are tracked independently of each other.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public abstract class BaseButtonTween : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    protected bool _buttonDown;
    protected bool _buttonEnter;

    #region Abstract functions

    protected abstract void ButtonUpTween();
    protected abstract void ButtonExitTween();
    protected abstract void ButtonDownTween();
    protected abstract void ButtonEnterTween();

    public abstract void AnimateButton(bool active);

    #endregion

    public void OnPointerDown(PointerEventData eventData)
    {
        // The flag makes each hook fire once per transition, so a repeated down with no up in
        // between is ignored.
        if (!_buttonDown)
        {
            _buttonDown = true;
            ButtonDownTween();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_buttonEnter)
        {
            _buttonEnter = true;
            ButtonEnterTween();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_buttonEnter)
        {
            _buttonEnter = false;
            ButtonExitTween();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_buttonDown)
        {
            _buttonDown = false;
            ButtonUpTween();
        }
    }
}
