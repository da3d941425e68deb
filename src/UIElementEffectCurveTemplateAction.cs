using System;
using UnityEngine;

/// <summary>
/// One animation of a UI element: the curve template "templateName" played with info on a
/// target. StartAction ends with finish(false) when the curve runs to its end, finish(true) when
/// it is stopped or loops. It returns the run's length (delay and duration), 0 when there is no curve.
/// </summary>
public class UIElementEffectCurveTemplateAction : MonoBehaviour
{
    public string templateName;
    public CurveTemplateInfo info = new CurveTemplateInfo();

    private CurveTemplate _curve;

    public float StartAction(Transform target, Action<bool> finish)
    {
        StopAction();
        CurveTemplate curve = AssetUtility.CreateCurveTemplate(templateName);
        if (curve == null)
        {
            if (finish != null)
            {
                finish(false);
            }
            return 0f;
        }
        _curve = curve;
        curve.info.SetInfo(info);
        curve.target = target;
        curve.endCallBack = () =>
        {
            _curve = null;
            if (finish != null)
            {
                finish(false);
            }
        };
        curve.interruptCallBack = () =>
        {
            _curve = null;
            if (finish != null)
            {
                finish(true);
            }
        };
        curve.isExecute = true;
        return curve.Length;
    }

    public void StopAction()
    {
        if (_curve != null)
        {
            CurveTemplate curve = _curve;
            _curve = null;
            curve.isExecute = false;
        }
    }
}
