using System.Collections.Generic;

/// <summary>
/// The generator that serves every cell once the level turns it on: plain jellies of the shared
/// colours, each as likely.
/// </summary>
public class CommonItemGenerator
{
    private List<ElementColor> _colors;

    public CommonItemGenerator(List<ElementColor> colors)
    {
        _colors = new List<ElementColor>();
        for (int i = 0; i < colors.Count; i++)
        {
            if (colors[i] > ElementColor.None && colors[i] < ElementColor.Random && !_colors.Contains(colors[i]))
            {
                _colors.Add(colors[i]);
            }
        }
    }

    public ElementModel GenerateElementModel()
    {
        ElementColor color = _colors.Count > 0 ? _colors[UnityEngine.Random.Range(0, _colors.Count)] : ElementColor.Red;
        return new ElementModel(ElementType.Jelly, 0, color);
    }
}
