/*
 * Base view for the energy counter. EnergyStruct carries an amount and a time as the delayed
 * value. This class wires PropertyView delay events to virtual hooks that subclasses override, and
 * it keeps the plus button and its effect's selectable state in step.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public struct EnergyStruct
{
    public int num;
    public int time;

    public EnergyStruct(int num, int time)
    {
        this.num = num;
        this.time = time;
    }
}

public class EnergyPropertyBaseView : PropertyView<EnergyStruct>
{
    public UIElementEffect effectView;
    public GameObject plusView;
    public Transform icon;

    /// <summary>
    /// A change in visibility plays the show or hide animation. When the view stays shown,
    /// selectability follows the plus button at once. After a show animation,
    /// ButtonActionFinishCallback applies the same rule, but only if the animation completes
    /// uninterrupted.
    /// </summary>
    public void OnPramasChanged(bool currShowHeartPlus, bool currShowHeart, bool lastShowHeart)
    {
        plusView.SetActive(currShowHeartPlus);
        if (lastShowHeart != currShowHeart)
        {
            if (currShowHeart)
            {
                effectView.ShowAnim();
            }
            else
            {
                effectView.HideAnim();
            }
        }
        else
        {
            if (currShowHeart)
            {
                effectView.SetSelectable(currShowHeartPlus);
            }
        }
    }

    public virtual void OnClick ()
    {

    }

    public virtual void PlayArrivedAni()
    {

    }

    public virtual void UpdateView()
    {

    }

    /// <summary>
    /// Handlers are attached before base.Awake runs. effectView must be assigned in the inspector,
    /// since it is dereferenced here.
    /// </summary>
    protected override void Awake()
    {
        onDelayComplete += PlayArrivedAni;
        onDelayInfoChanged += UpdateView;
        effectView.actionFinishCallback += ButtonActionFinishCallback;

        base.Awake();
    }

    protected override void OnDestroy()
    {
        onDelayComplete -= PlayArrivedAni;
        onDelayInfoChanged -= UpdateView;
        effectView.actionFinishCallback -= ButtonActionFinishCallback;
        base.OnDestroy();
    }

    private void ButtonActionFinishCallback(bool interrupt)
    {
        if (!interrupt && effectView.IsShowAction)
        {
            effectView.SetSelectable(plusView.activeSelf);
        }
    }
}
