/*
 * Holds the display parts of a reward box, a still image or a Spine animation, and the curve used
 * to move it. Awake fills in the curve from the same GameObject when none is assigned and stores
 * the animation's starting material for UseDefaultMat.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

/// <summary>
///  奖励宝箱和3D展示相关配置
/// </summary>
public class RewardBoxConfig : MonoBehaviour
{
    /// <summary>
    /// 展示图片
    /// </summary>
    public Image image;

    /// <summary>
    /// 展示动画
    /// </summary>
    public SkeletonGraphic anim;

    /// <summary>
    /// 奖励飞行起始点
    /// </summary>
    public Transform rewardItemMoveBeginPos;

    /// <summary>
    /// 移动曲线模板参考
    /// </summary>
    public CurveTemplate curve;

    /// <summary>
    /// 来自统计
    /// </summary>
    public RewardBoxSourceType sourceType;

    /// <summary>
    /// 是否显示默认动画,当有些面板需要写死在开始动画上就设置为true
    /// </summary>
    [SerializeField]
    bool _notShowDefaultStillAni;
    
    Material defaultMat;

    /// <summary>
    /// 展示动画静止
    /// </summary>
    public void ShowStillAnim()
    {
        // When the flag is set, the skeleton is left as it is. Otherwise "still1" is set once on
        // track 0 and the skeleton is posed at its time 0; a missing clip changes nothing.
        if(!this._notShowDefaultStillAni)
        {
            Spine.Animation ani = this.anim.SkeletonData.FindAnimation("still1");
            if(ani != null)
            {
                this.anim.AnimationState.SetAnimation(0,ani,false);
                this.anim.Skeleton.PoseWithAnimation(ani, 0);
            }
        }
    }

    /// <summary>
    /// 宝箱展示图片
    /// </summary>
    public void ShowImage()
    {
        // Both toggles act only when an image is assigned, so a box without one keeps its current
        // view.
        if(this.image!=null)
        {
            this.image.gameObject.SetActive(true);
            this.anim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 宝箱展示动画
    /// </summary>
    public void ShowAnimation()
    {
        if(this.image != null)
        {
            this.image.gameObject.SetActive(false);
            this.anim.gameObject.SetActive(true);
        }
    }

    void Awake()
    {
        if(this.curve == null)
        {
            this.curve = this.GetComponent<CurveTemplate>();
        }
        if(this.anim != null)
        {
            this.defaultMat = this.anim.material;
        }
    }

    /// <summary>
    /// 使用3D的默认材质
    /// </summary>
    public void UseDefaultMat()
    {
        if(this.defaultMat != null && this.anim != null)
        {
            this.anim.material = this.defaultMat;
        }
    }


    /// <summary>
    /// 设置移动的曲线然后播放
    /// </summary>
    public void SetupCurveAndExcude()
    {
        this.curve.info.autoDestroy = false;
        // Negating the local position makes the curve travel back to the parent's origin, e.g. a
        // box at (120, -40) gets distances (-120, 40).
        this.curve.info.distanceX = -this.transform.localPosition.x;
        this.curve.info.distanceY = -this.transform.localPosition.y;
        this.curve.isExecute = true;
    }
}
