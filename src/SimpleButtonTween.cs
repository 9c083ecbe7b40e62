/*
 * A concrete button with empty tween hooks: the base class still tracks pointer down and hover
 * state, but nothing is animated.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleButtonTween: BaseButtonTween
{
    #region Abstract functions

    protected override void ButtonDownTween()
    { }

    protected override void ButtonUpTween()
    { }

    protected override void ButtonEnterTween()
    { }

    protected override void ButtonExitTween()
    { }

    public override void AnimateButton(bool active)
    { }
    #endregion
}
