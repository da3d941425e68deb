/*
 * Shows and hides a hint panel tied to one activity id, and reports each open and close to
 * Tracker. SetActId must first be given a positive id. Until then the click, auto-show and finish
 * entry points log an error and do nothing. Clicks and auto-show both go through ControlObj, which
 * toggles the panel and records which entry point opened it. ExecuteOverAction only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 右边框用来提示相关新信息要活动的小提示的显示管理脚本
/// </summary>
public class HintNotify : MonoBehaviour
{
    //撑开显示提示框的按钮
    public Button infoBtn;
    //忘记命名为这个了。。听着像是提示图标之后又需要显示大框什么的，其实 这个就是大框--.--
    public GameObject notifyObj;
    /// <summary>
    /// Set to "1" by a click and "0" by auto-show, and sent to the tracker only when the panel
    /// opens.
    /// </summary>
    private string _source;
    //依赖的活动的id
    int _actId = -1;
	// Use this for initialization
	void Awake ()
	{
	    // The panel starts hidden, so the first ControlObj call opens it.
	    notifyObj.SetActive(false);
	}

    /// <summary>
    /// 设置依赖活动的id
    /// </summary>
    /// <param name="actIdValue">活动id</param>
    public void SetActId(int actIdValue)
    {
        // A rejected id leaves the previous value, which is -1 if no valid id was ever set.
        if (actIdValue <= 0)
        {
            MTDebug.LogError("设置HintNotify的时候活动id小于等于0");
            return ;
        }
        _actId = actIdValue;
    }

    /// <summary>
    /// 按键点击接口
    /// </summary>
    public void OnBtnClick()
    {
        _source = "1";
        ControlObj();
    }

    /// <summary>
    /// 自动弹出函数
    /// </summary>
    public void AutoShowObj()
    {
        _source = "0";
        ControlObj();
    }

    /// <summary>
    /// 执行依赖活动的函数
    /// </summary>
    public void ExecuteOverAction()
    {
        if (_actId <= 0)
        {
            MTDebug.LogError("actId小于等于0，无法设置HintNotify的依赖活动");
            return;
        }
        //按键管理，设置消失，这个肯定变为false啦
        notifyObj.SetActive(false);
        //做个数据统计，数据统计一定要有上报啊
        Tracker.Instance.TrackUpdateTips("1", "-1", _actId.ToString());

    }

    /// <summary>
    /// 按键接口及自动弹出接口的统一执行函数，负责管理加载函数
    /// </summary>
    private void ControlObj()
    {
        if (_actId <= 0)
        {
            MTDebug.LogError("actId小于等于0，无法设置HintNotify的依赖活动");
            return;
        }
        //如果已经显示了激活了，就给刷新掉，隐藏好曾经的东西
        if (notifyObj.activeSelf)
        {
            //刷下tips数据赋值上传
            Tracker.Instance.TrackUpdateTips("1", "-1", _actId.ToString());
            //设置隐藏
            notifyObj.SetActive(false);
        }
        else
        {
            notifyObj.SetActive(false);
            notifyObj.SetActive(true);
            //刷下tips数据赋值上传
            Tracker.Instance.TrackUpdateTips("0", _source, _actId.ToString());
        }

    }
}
