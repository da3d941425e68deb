/*
 * Shows a queue of prop tips one at a time in a popup. Each UsePropTipParam supplies pages of
 * text, optional open and close callbacks, an optional obstacle type that sets the dialog's
 * vertical position, and an optional prop whose bottom-bar item is moved into a highlight layer.
 * When the panel starts showing, PopUpOneTip takes and removes the head of the list. Update then
 * fades the spine, text and background in over AnimLength, waits for OnClick, and fades them out.
 * After each fade-out, WhenHideDone shows the next page; once the pages run out it restores the
 * prop, runs the close callback and pops the next tip, closing the panel when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UseNewPropTipsBox : PopupPanel
{
    /// <summary>
    /// Update acts only in the two effect states. Init, Showing and Closeing leave everything as it
    /// is.
    /// </summary>
    private enum Status
    {
        Init,
        PlayShowEffect,
        Showing,
        PlayHideEffect,
        Closeing
    }


    /// <summary>
    /// This is the list object passed in through the panel data, and PopUpOneTip removes entries
    /// from it, so the caller's list is used up as tips are shown.
    /// </summary>
    List<UsePropTipParam> _tipsParam;

    [SerializeField]
    private Transform _dialogContent;
    [SerializeField]
    private Text _content;
    [SerializeField]
    private Transform _propActiveLayer;
    [SerializeField]
    private CharacterUISpine _spine;
    [SerializeField]
    private Image _dialogBg;
    [SerializeField]
    private Transform _topTrans;
    [SerializeField]
    private Transform _topDialogTrans;
    [SerializeField]
    private Transform _bottomTrans;
    [SerializeField]
    private Transform _bottomDialogTrans;

    /// <summary>
    /// PopUpOneTip fills these three fields so that ResetDisplay can put the bottom-bar item back
    /// where it was.
    /// </summary>
    private Transform _propTrans;
    private Transform _originParent;
    private Vector3 _originLocalPos;
    private Action _closeCallback;
    private Action _openCallback;

    /// <summary>
    /// This is the current tip's own content list, and UpdateContentDisplay removes each page from
    /// it as the page is shown.
    /// </summary>
    List<string> _contents;

    /// <summary>
    /// This holds the raw page text with its [ ] markers; SetTransparent rebuilds the label text
    /// from it on every fade frame.
    /// </summary>
    private string _currentContent;

    private const float AnimLength = 0.2f;

    /// <summary>
    /// This is true during a fade so OnClick is ignored, and it starts true so clicks before the
    /// first fade-in finishes do nothing.
    /// </summary>
    private bool _isPlayShowEffect = true;

    private float _lastTime;

    private bool _isClosing = false;


    private Status _currentStaus;

    // Update is called once per frame
    void Update()
    {
        // During robot simulation each tip is dismissed as soon as it is fully shown.
        if (LevelRobot.IsSimulating()) 
        {
            if (!_isPlayShowEffect) 
            {
                OnClick();
            }
        }
        _lastTime -= Time.deltaTime;
        switch (_currentStaus)
        {
            case Status.PlayShowEffect:
                if (_lastTime <= 0)
                {
                    SetTransparent(1);
                    SetStaus(Status.Showing);
                }
                else 
                {
                    // For example, with 0.15 seconds left the alpha is 1 - 0.15/0.2 = 0.25.
                    SetTransparent(1-_lastTime/AnimLength);
                }
                break;
            case Status.Showing:
                break;
            case Status.PlayHideEffect:
                if (_lastTime <= 0) 
                {
                    SetTransparent(0);
                    // WhenHideDone can reach OnClose through PopUpOneTip, which sets _isClosing,
                    // so this check must come after the call.
                    WhenHideDone();
                    if (!_isClosing)
                    {
                        SetStaus(Status.PlayShowEffect);
                    }
                    else 
                    {
                        SetStaus(Status.Closeing);
                    }
                }
                else
                {
                    SetTransparent(_lastTime/AnimLength);
                }
                break;
        }
    }

    private void SetTransparent(float transparent)
	{
        transparent = Mathf.Clamp(transparent, 0, 1);

        if (_spine != null && _spine.GetSpine() != null)
        {
            _spine.GetSpine().color = new Color (1f, 1f, 1f, transparent);
        }

        if (_content != null)
        {
            string tempContent = _content.text;
            // The alpha is written as two hex digits for the colour tag: 0.5 becomes 127, which is
            // "7f", and 10 becomes "a", which is padded to "0a". This gives for example
            // <color=#00b52d7f>.
            int transparentColo = (int)(255 * transparent);
            transparentColo = Mathf.Clamp(transparentColo, 0, 255);
            string hex = Convert.ToString(transparentColo, 16);
            if (hex.Length == 1) 
            {
                hex = "0" + hex;
            }

            // For Arabic the bracket markers are removed and no colour tag is added.
            if (LangConfig.Current.CurLangCode == LangConfig.langDict[SystemLanguage.Arabic])
            {
                tempContent = _currentContent.Replace("[", string.Empty);
                tempContent = tempContent.Replace("]", string.Empty);
                _content.text = tempContent;
            }
            else
            {
                tempContent = _currentContent.Replace("[", "<color=#00b52d"+hex+">");
                tempContent = tempContent.Replace("]", "</color>");
                _content.text = tempContent;
            }
			_content.color = new Color (_content.color.r, _content.color.g, _content.color.b, transparent);
        }

        if (_dialogBg != null)
        {
            _dialogBg.color = new Color (_dialogBg.color.r, _dialogBg.color.g, _dialogBg.color.b, transparent);
        }        
	}

    private void SetStaus(Status status)
    {
        // Setting the same status again returns early and does not restart the timer.
        if (_currentStaus == status)
        {
            return;
        }
        _currentStaus = status;
        switch (_currentStaus)
        {
            case Status.PlayShowEffect:
                _lastTime = AnimLength;
                _isPlayShowEffect = true;
                break;
            case Status.Showing:
                _isPlayShowEffect = false;
                break;
            case Status.PlayHideEffect:
                _lastTime = AnimLength;
                _isPlayShowEffect = true;
                break;
        }
    }



    #region PopupPanel


    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The cast yields null for any other data type, and PopUpOneTip then closes the panel at
        // once.
        _tipsParam = _popupPanelAnimInfo.data as List<UsePropTipParam>;
        PopUpOneTip();

        if (_spine != null)
        {
            _spine.ResetMat();
        }

        SetStaus(Status.PlayShowEffect);
    }

    /// <summary>
    /// 显示效果播放后
    /// </summary>
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }
    #endregion

    private void ResetDisplay()
    {
        if (_propTrans != null)
        {
            _propTrans.transform.SetParent(_originParent, true);
            _propTrans.transform.localPosition = _originLocalPos;
        }
        if (_closeCallback != null)
        {
            _closeCallback();
        }
        
    }

    private void PopUpOneTip()
    {
        // An empty or missing queue closes the panel instead of showing a tip.
        if (_tipsParam == null || _tipsParam.Count == 0)
        {
            OnClose();
            return;
        }

        _contents = _tipsParam[0].content;
        _closeCallback = _tipsParam[0].closeCallBack;
        _openCallback = _tipsParam[0].openCallBack;

        UpdateContentDisplay();

        if (_openCallback != null)
        {
            _openCallback();
        }
        if (_dialogContent != null)
        {
            float posY = 0;
            if (string.IsNullOrEmpty(_tipsParam[0].obstacleType))
            {
                // With no obstacle type, the dialog is centred between the top and bottom anchors.
                posY = (_topTrans.position.y + _bottomTrans.position.y)/2;
            }
            else
            {
                // The manager is given the two fit functions below, which test and compute a
                // dialog position for a given row.
                posY = ElementSoftGuideManager.Instance.GetSoftGuidePosY(_tipsParam[0].obstacleType, FuncIsBestfitPos, GetBestfitPosFunc);
            }
            _dialogContent.position = new Vector3(_dialogContent.position.x, posY, _dialogContent.position.z);
        }

        if (_tipsParam[0].propsType != PropsType.None)
        {
            // The item returned here is dereferenced without a check, so it must exist for any
            // propsType other than None.
            GameObject prop = LevelBottomBar.Current.GetItem (_tipsParam [0].propsType);
            _propTrans = prop.transform;
            _originParent = prop.transform.parent;

            _originLocalPos = prop.transform.localPosition;
            // Passing true keeps the item's world position while it moves into the highlight
            // layer.
            prop.transform.SetParent (_propActiveLayer, true);
        }
        // The head is removed only after every read of index 0 is done.
        _tipsParam.RemoveAt(0);
    }

    private void UpdateContentDisplay()
    {
        if (_contents == null || _contents.Count <= 0)
        {
            return;
        }
        _content.text = _contents[0];
        _currentContent = _contents[0];

        _contents.RemoveAt(0);
    }

    public override bool CanEscape()
    {
        return false;
    }

    public void OnClick()
    {
        if (_isPlayShowEffect)
        {
            return;
        }
        SetStaus(Status.PlayHideEffect);
	}

    private void WhenHideDone()
    {
        // When the current tip has no pages left, this moves on to the next tip; otherwise it
        // shows the next page of the same tip.
        if (_contents == null || _contents.Count == 0)
        {
            ResetDisplay();
            PopUpOneTip();
        }
        else
        {
            UpdateContentDisplay();
        }
    }

    private void OnClose()
    {
        _isClosing = true;
        PopupPanelManager.Current.HideUseNewPropTipsBox(this);
    }

    /// <summary>
    /// The dialog height is the distance between the top and bottom dialog anchors. For example,
    /// with boardScale 1, posY 5, a bottom anchor at 0 and a dialog height of 3, the top case gives
    /// 5 - 0 - 3 = 2, which is more than 1, so the position fits.
    /// </summary>
    private bool FuncIsBestfitPos(float posY, bool isTop)
    {
        float ElemScale = LevelController.Current.boardScale;
        if (isTop)
        {
            return (posY * ElemScale -_bottomTrans.position.y - (_topDialogTrans.position.y - _bottomDialogTrans.position.y) > ElemScale);
        }
        else
        {
            return (_topTrans.position.y - posY * ElemScale - (_topDialogTrans.position.y - _bottomDialogTrans.position.y) > ElemScale);
        }
    }

    /// <summary>
    /// This returns the dialog centre half a dialog height below the scaled row when placed on top,
    /// and above it otherwise. With boardScale 1, posY 5 and a height of 3, the top case gives 3.5.
    /// </summary>
    private float GetBestfitPosFunc(float posY, bool isTop)
    {
        float ElemScale = LevelController.Current.boardScale;
        if (isTop)
        {
            return posY * ElemScale -  (_topDialogTrans.position.y - _bottomDialogTrans.position.y)/2;
        }
        else
        {
            return posY * ElemScale +  (_topDialogTrans.position.y - _bottomDialogTrans.position.y)/2;
        }
    }
}

public class UsePropTipParam
{
    public List<string> content;

    public PropsType propsType;

    public string obstacleType;

    public Action closeCallBack;

    public Action openCallBack;

    /// <summary>
    /// An empty obstacleType leads to the centred placement in PopUpOneTip.
    /// </summary>
    public UsePropTipParam(PropsType type, List<string> tips, string obstacleType = "", Action closeCB = null, Action openCB = null)
    {
        content = tips;
        propsType = type;
        closeCallBack = closeCB;
        this.obstacleType = obstacleType;
        openCallBack = openCB;
    }

    /// <summary>
    /// This builds a tip with a single page and no open callback.
    /// </summary>
    public UsePropTipParam(PropsType type, string tip, Action callBack)
    {
        content = new List<string>();
        content.Add(tip);
        propsType = type;
        closeCallBack = callBack;
        obstacleType = string.Empty;
        openCallBack = null;
    }
}
