/*
 * Moves a fill image along one axis so that a mask shows a share of it matching progress; Awake
 * records the image's length and cross-axis offset, which UpdateFillView then uses.
 */
using UnityEngine;

public class MaskedProgressBar : ProgressBar
{

    public enum Direction
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public Direction direction;

    private float _size;
    private float _anchored;

    protected override void Awake()
    {
        if (FillImage != null)
        {
            if (direction == Direction.Horizontal)
            {
                // Length along the moving axis is recorded; the other axis keeps its starting
                // offset.
                _size = FillImage.rectTransform.sizeDelta.x;
                _anchored = FillImage.rectTransform.anchoredPosition.y;
            }
            else
            {
                _size = FillImage.rectTransform.sizeDelta.y;
                _anchored = FillImage.rectTransform.anchoredPosition.x;
            }
        }
        base.Awake();
    }

    protected override void UpdateFillView()
    {
        if (FillImage != null)
        {
            if (direction == Direction.Horizontal)
            {
                // Offset runs from -_size at progress 0 to 0 at progress 1; with size 200 and
                // progress 0.25, x is -150.
                FillImage.rectTransform.anchoredPosition =
                    new Vector2(-_size + _size * progress, _anchored);
            }
            else
            {
                FillImage.rectTransform.anchoredPosition =
                    new Vector2(_anchored, -_size + _size * progress);                
            }
        }
    }
}
