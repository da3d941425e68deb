/*
 * Slot for one start-of-level prop. It draws locked, unlimited, used, empty and counted states
 * from a StartPropModel and ticks an unlimited-time countdown label each frame. Clicks go to one
 * registered handler. Tutorial begin and end events toggle a flag, which SetModel copies into the
 * model's hideUnlimited.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Prop : MonoBehaviour {
	[HideInInspector]
	public int uiIndex;

	[SerializeField]
	private Material grayScaleMat;

	[SerializeField]
	private GameObject bgGray;

	[SerializeField]
	private GameObject bgNormal;

    [SerializeField]
    private GameObject bgUnlimited;

    [SerializeField]
    private GameObject lockImg;

    [SerializeField]
	private Image propIcon;

	[SerializeField]
	private Text numLabel;

	[SerializeField]
	private GameObject numView;

	[SerializeField]
	private GameObject addView;

	[SerializeField]
	private GameObject selectedView;   

    [SerializeField]
    private GameObject unlimitedObj;

    [SerializeField]
    private Text unlimitedRemainTime;

	public StartPropDes description;

	private Action<Prop> touchHander;

	[HideInInspector]
	public StartPropModel model;

    [SerializeField]
    private TutorialedObj totor;

    /// <summary>
    /// totor must be assigned; both events are subscribed here and removed in OnDestroy.
    /// </summary>
    void Awake()
    {
        totor.onBegin += OnTutorialBegin;
        totor.onEnd += OnTutorialEnd;
    }

    void OnDestroy()
    {
        totor.onBegin -= OnTutorialBegin;
        totor.onEnd -= OnTutorialEnd;
    }

	private void GrayImage(Image image)
	{
		if(grayScaleMat != null)
		{
			image.material = grayScaleMat;
		}
	}

	private void UnGrayImage(Image image)
	{
		// defaultMaterial restores the image's normal look after GrayImage swapped in the
		// grayscale material.
		image.material = image.defaultMaterial;
	}

    private bool _isInTutorial = false;
    void OnTutorialBegin()
    {
        _isInTutorial = true;
        // Re-applying the current model copies the new tutorial flag into hideUnlimited; slots
        // with no prop type are skipped.
        if(model.type != StartPropType.none)
        {
            SetModel(model);
        }
    }

    void OnTutorialEnd()
    {
        _isInTutorial = false;
    }

    void Update()
    {
        if(model.type == StartPropType.none)
        {
            return;
        }
        // The label is refreshed every frame while time remains; the remaining time itself is not
        // decremented here.
        if (model.unlimitedRemainTime > 0)
        {
            unlimitedRemainTime.text = UserInfo.FormatUnlimitedTime((int)model.unlimitedRemainTime);
        }
        else
        {
            // When time runs out while the unlimited label is still on, one UpdateView switches
            // layouts. Every branch with no time left turns unlimitedObj off, so this runs only
            // once.
            if(unlimitedObj.activeSelf)
            {
                UpdateView();
            }
        }
    }

	/// <summary>
	/// States are resolved in order: locked, then unlimited, then used, then count. Locked uses the
	/// gray background and never shows the selected mark. A locked prop with unlimited time or
	/// stock still shows its gray icon; with neither, only the lock shows. An unlocked prop with
	/// unlimited time gets the unlimited background. Otherwise a used prop shows the selected mark,
	/// a count of zero or less shows the add button, and a positive count shows the number.
	/// </summary>
	public void UpdateView()
	{
		description.Hide();
		if(model.locked)
		{
			GrayImage(propIcon);
            bgGray.SetActive(true);
            bgNormal.SetActive(false);
            bgUnlimited.SetActive(false);
            selectedView.SetActive(false);
            if(model.unlimitedRemainTime > 0)
            {
                lockImg.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false); 
                unlimitedObj.SetActive(true);

                propIcon.gameObject.SetActive(true);
            }
            else if(model.num > 0)
            {
                lockImg.SetActive(false);
                unlimitedObj.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(true);

                propIcon.gameObject.SetActive(true);
            }
            else
            {
                lockImg.SetActive(true);
                propIcon.gameObject.SetActive(false);
                unlimitedObj.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false); 
            }
		}
		else
		{
			UnGrayImage(propIcon);
            lockImg.SetActive(false);
            bgGray.SetActive(false);
            bgNormal.SetActive(false);
            propIcon.gameObject.SetActive(true);
            if (model.unlimitedRemainTime > 0)
            {
                unlimitedObj.SetActive(true);
                bgUnlimited.SetActive(true);
                bgNormal.SetActive(false);
                selectedView.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false);

                propIcon.gameObject.SetActive(true);
            }
            else
            {
                unlimitedObj.SetActive(false);
                bgNormal.SetActive(true);
                bgUnlimited.SetActive(false);

                if (model.isUsed)
                {
                    selectedView.SetActive(true);
                    addView.SetActive(false);
                    numView.SetActive(false);
                }
                else
                {
                    selectedView.SetActive(false);
                    if (model.num <= 0)
                    {
                        addView.SetActive(true);
                        numView.SetActive(false);
                    }
                    else
                    {
                        numView.SetActive(true);
                        addView.SetActive(false);
                    }
                }
            }
        }
	}

    public void SetModel(StartPropModel model)
	{
		this.model = model;
        this.model.hideUnlimited = _isInTutorial;
        // The count label is written before UpdateView, so it holds the latest number even while
        // the count view is hidden.
        numView.GetComponentInChildren<Text>().text = model.num.ToString();
        UpdateView();
	}

	public void RegistTouchHander(Action<Prop> onTouch)
	{
		// Assigning replaces any earlier handler rather than adding one.
		touchHander = onTouch;
	}

	public void OnClick()
	{
		if(touchHander != null)
		{
			// The handler receives this slot, so one handler can serve several slots.
			touchHander(this);
		}
    }
}
