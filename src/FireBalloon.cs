/*
 * Runs a map balloon character whose Spine animation plays only while the map is idle and visible,
 * and which shows a random speech bubble from time to time. Update checks the UI state and
 * switches the skeleton on or off through Resume and Pause. The repeating action from Start speaks
 * only while Playing is true. The completion callback chains the animations: victory goes to
 * ready, ready and leisure go back to looping still, and still may turn into leisure.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using QuabeRex.Actions;
using Object = UnityEngine.Object;

public class FireBalloon : ActivityMapBaseController {

	public static FireBalloon instance;

	public SkeletonAnimation spine;
	public GameObject speakPoint;

	[Space]
	public string SpineName_StillSpineName = "still";
	public string SpineName_LeisureName = "leisure";
	public string SpineName_VictoryName = "victory";
	public string SpineName_ReadyName = "ready";

	private bool Playing = false;
	private SpeechBubble _bubble;
	public string[] sBubbleContex;
	/// <summary>
	/// Index of the last line spoken from sBubbleContex; -1 means nothing has been spoken yet, so
	/// the first pick is never rejected as a repeat.
	/// </summary>
	private int _lastBundleIndex = -1;

	private void AnimationState_OnComplete (Spine.TrackEntry obj) {

	}

	/// <summary>
	/// Creates the bubble on speakPoint on first access and reuses it afterwards.
	/// </summary>
	SpeechBubble bubble
	{
		get
		{
			if(_bubble == null)
			{
				_bubble = speakPoint.Bubble<SpeechBubble>();
			}

			return _bubble;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		FireBalloon.instance = this;
		spine.CheckEnable(false);
	}

	void Start()
	{
		spine.AnimationState.Complete += OnSpineAnimComplete;

		// The 5 to 10 delay is drawn once, when Start runs. Each cycle then waits, speaks if every
		// guard passes, and hides the bubble two seconds later.
		this.gameObject.RepeatForever(
			new MTDelayTime(MTRandom.GetRandomInt(5, 10)),
			new MTCallFunc(() =>
			{
				if(!QuabeRex.Singleton<GameManager>.Instance.IsActiveMapScene())
				{
					return;
				}

				if (this.Playing == false)
				{
					return;
				}

				if (this.gameObject.activeSelf == false)
				{
					return;
				}

				if (CutsceneManager.Current == null || CutsceneManager.Current.Has(CutsceneStartType.Block))
				{
					return;
				}

				this.RandomSpeak();
			}),
			new MTDelayTime(2.0f),
			new MTCallFunc(() =>
			{
				this.HideSpeak();
			})
		);
	}

	void Update()
	{
		// The skeleton should run only when no overlay box is open, no loading screen is active
		// and the current scene is the map.
		bool isStill = true;

		if(UIBoxOverlay.HasBox())
		{
			isStill = false;
		}
		else if(LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
		{
			isStill = false;
		}
		else if(QuabeRex.Singleton<GameManager>.Instance.CurrSceneType != SceneType.MapScene)
		{
			isStill = false;
		}

		// Resume or Pause runs only when the state changes, not on every frame.
		if(isStill != this.Playing)
		{
			this.Playing = isStill;

			if(this.Playing)
			{
				this.Resume();
			}
			else
			{
				this.Pause();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		QuabeRex.Actions.MTActionExtension.StopAllActions(this.gameObject);
		FireBalloon.instance = null;
	}

	public bool IsCanClick(){
		return !MapManager.Current.IsPause ();
	}

	private void Pause()
	{
		this.Playing = false;
		this.spine.enabled = false;
	}

	public void PlayVictoryAnim()
	{
		if(null == this.spine)
		{
			MTDebug.LogError("The spine is null!");
			return;
		}

		this.spine.loop = false;
		this.spine.AnimationName = null;
		this.spine.AnimationName = this.SpineName_VictoryName;
	}

	public void SetSpineSkin(string skinName)
	{
		if(null == this.spine)
		{
			MTDebug.LogError("The spine is null!");
			return;
		}

		this.spine.Skeleton.SetSkin(skinName);
	}

	#region Spine Animation callback
	private void OnSpineAnimComplete(TrackEntry trackEntry)
	{
		if (trackEntry.animation.Name == this.SpineName_VictoryName)
		{
			this.spine.loop = false;
			this.spine.AnimationName = null;
			this.spine.AnimationName = this.SpineName_ReadyName;
		}
		else if (trackEntry.animation.Name == this.SpineName_StillSpineName)
		{
			// Leisure starts only when the roll returns 1; otherwise nothing is set here.
			int randIntForLeisure = MTRandom.GetRandomInt(0, 1);
			if (randIntForLeisure == 1)
			{
				this.spine.loop = false;
				this.spine.AnimationName = null;
				this.spine.AnimationName = this.SpineName_LeisureName;
			}
		}
		else if (trackEntry.animation.Name == this.SpineName_ReadyName ||
				 trackEntry.animation.Name == this.SpineName_LeisureName)
			{
					this.spine.loop = true;
					this.spine.AnimationName = null;
					this.spine.AnimationName = this.SpineName_StillSpineName;
			}
	}
	#endregion

	private void RandomSpeak() {
		int randomContexIndex = _lastBundleIndex;
		// Rerolls until the index differs from the last one, so the same line never plays twice in
		// a row. With a single entry the loop is skipped, and the clamp below turns the initial -1
		// into 0.
		while (randomContexIndex == _lastBundleIndex && sBubbleContex.Length > 1)
		{
			randomContexIndex = MTRandom.GetRandomInt(0, sBubbleContex.Length - 1);
		}
		if (randomContexIndex < 0)
		{
			randomContexIndex = 0;
		}
		_lastBundleIndex = randomContexIndex;

		this.bubble.Speak(0f,sBubbleContex[_lastBundleIndex], false, false);
	}

	void HideSpeak() {
		if(this.bubble != null)
			this.bubble.Stop();
	}

	private void Resume()
	{
		this.Playing = true;
		this.spine.enabled = true;
	}
}
