/*
 * The terms view keeps vertical scrolling off during its opening animation and lays out its text
 * group twice: after a 0.1 second delay and when the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GDPRServiceUI : GDPRUIBase
{
    public GDPRLabelGroup gdprTextGroup;
    public ScrollRect scrollRect;

    public override bool CanEscape()
    {
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        scrollRect.vertical = false;
        // The delay gives the text components a moment before their heights are read.
        StartCoroutine(RefreshLayout());
    }

    IEnumerator RefreshLayout()
    {
        yield return new WaitForSeconds(0.1f);
        gdprTextGroup.RefreshLayout();
    }

    protected override void OnShowEffectEnd()
    {
        base.OnShowEffectEnd();
        scrollRect.vertical = true;
        gdprTextGroup.RefreshLayout();
    }

    protected override void OnHideEffectEnd()
    {
        base.OnHideEffectEnd();
    }
}
