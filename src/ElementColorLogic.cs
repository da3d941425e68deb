/// <summary>Bounds of the element colours: the plain colours are the ones above None and below MAX.</summary>
public enum ElementColorLogic
{
    MAX = ElementColor.MagicMirror,
}
