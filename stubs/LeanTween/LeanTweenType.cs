// Stand-in for LeanTween (Dented Pixel tween library): the easing curves the game picks.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCirc,
    easeOutCirc,
    easeOutExpo,
    easeOutBack,
    easeInBounce,
    easeOutBounce,
    easeInElastic,
    easeOutElastic,
    easeInOutElastic
}
