/*
 * Drives one customer of the ice-cream truck as a four-state machine. Freeze means hidden in the
 * pool, and Wait means standing at WaitPoint. ChangeWaitPoint walks to the next point toward the
 * front, and Gohome walks off with the ice cream and ends back in Freeze. Every transition keeps
 * the truck's WaitCustomers table in step through IcecreamCar.instance, so that instance must
 * exist before any state change. Two skeletons, under SpineZheng and SpineBei, share the
 * animations, and PlayAnimation shows one of them at a time.
 */
using System;
using UnityEngine;
using QuabeRex.Actions;
using Spine.Unity;
using QuabeRex;

public class IcecreamCarCustomer : MonoBehaviour
{
    public enum ECustomerState{
        Freeze,
        Wait,
        ChangeWaitPoint,
        Gohome
    }
    // states
    ECustomerState state;
    /// <summary>
    /// WaitPoint is the point this customer holds in the truck's table; NextWaitPoint is the one
    /// below it, or null at the front.
    /// </summary>
    Transform WaitPoint;
    Transform NextWaitPoint;

    public float speed = 26f;
    [Space]
    public string idleAnim = "dengdai";
    public string deliverAnim = "na";
    public string walkAnim = "zou_1";
    public string walkWithIceAnim = "zou_2";
    
    SkeletonAnimation dataAsset;
    SkeletonAnimation dataBeiAsset;

    SkeletonAnimation spine;

    void Awake(){
        state = ECustomerState.Freeze;

        dataAsset = this.transform.Find("SpineZheng").GetComponent<SkeletonAnimation>();
        dataBeiAsset = this.transform.Find("SpineBei").GetComponent<SkeletonAnimation>();
        dataAsset.CheckEnable(false);
        dataBeiAsset.CheckEnable(false);
    }

	void Start () {
        // Deliver plays on the SpineBei skeleton and doesn't loop, so its completion there sends
        // the customer home.
        dataBeiAsset.AnimationState.Complete += delegate(Spine.TrackEntry trackEntry)
        {
            if (trackEntry.animation.Name == deliverAnim)
            {
                SetState(ECustomerState.Gohome);
            }
        };
	}
	
	void Update () {
	}

    public void Init(Transform _WaitPoint)
    {
        IcecreamCarCustomer cust = IcecreamCar.instance.CheckWaitPointCustomer(_WaitPoint);
        // If the point already has a customer, only an error is logged and this customer's state
        // is not changed.
        if (cust == null)
        {
            WaitPoint = _WaitPoint;
            // The customer is placed straight onto the point, with no walk-in.
            this.transform.position = WaitPoint.position;
            NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);
            IcecreamCar.instance.ComeToWaitPoint(this, WaitPoint);

            SetState(ECustomerState.Wait);
        }
        else
        {
            MTDebug.LogError("此处已有顾客在等候" + _WaitPoint.name);
        }
        gameObject.IsRunning();
    }

    public void DeliverIceCream()
    {
        PlayAnimation(deliverAnim, true, true);
    }

    public ECustomerState GetState(){
        return this.state;
    }

    public void SetState(ECustomerState newState)
    {
        // Repeating the current state does nothing, so Reset on a frozen customer only stops its
        // actions.
        if (state == newState) {
            return;
        }
        // Set before the switch, so a state that a case moves on to in turn (Wait stepping
        // straight to ChangeWaitPoint) is the one kept.
        state = newState;
        switch (newState)
        {
            case (ECustomerState.Freeze):
                {
                    PlayAnimation(null, false, true);
                    // The point is released before hiding; after Gohome, WaitPoint is null and
                    // LeaveWaitPoint ignores it.
                    IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                    IcecreamCar.instance.AddFreezeCustomer(this);
                    break;
                }
            case (ECustomerState.Wait):
                {
                    NextWaitPoint = IcecreamCar.instance.GetNextWaitPoint(WaitPoint);

                    if (NextWaitPoint == null)
                    {
                        // At the front, the idle clip plays on SpineBei; further back it plays on
                        // SpineZheng and the customer tries to step forward.
                        PlayAnimation(idleAnim, true, true);
                    }
                    else
                    {
                        PlayAnimation(idleAnim, false, true);

                        CheckNextWaitPoint();
                    }
                       
                    break;
                }
            case (ECustomerState.ChangeWaitPoint):
                {
                    // The next point is claimed before the walk starts, so no other customer can
                    // take it and the one behind can step into the point just freed. Claiming the
                    // front point also starts the truck's make animation before the customer
                    // arrives.
                    IcecreamCar.instance.LeaveWaitPoint(WaitPoint);
                    IcecreamCar.instance.ComeToWaitPoint(this, NextWaitPoint);

                    WaitPoint = NextWaitPoint;

                    float moveT = UnityEngine.Vector3.Distance(NextWaitPoint.position, this.transform.position);
                    // On arrival, the Wait case runs again and looks one point further.
                    this.gameObject.RunActions(new MTMoveTo(moveT, NextWaitPoint.position, true), new MTCallFunc(delegate{
                        SetState(ECustomerState.Wait);
                    }));

                    PlayAnimation(walkAnim, false, true);

                    break;
                }
            case (ECustomerState.Gohome):
                {
                    
                    IcecreamCar.instance.LeaveWaitPoint(WaitPoint);

                    // Range(0, 100) gives 0 to 99, so 50 of the 100 values pick EndPoint2.
                    bool bei  = UnityEngine.Random.Range(0, 100) < 50;
                    Vector3 Point1 = WaitPoint.position + new Vector3(-1, 0, 0);

                    Vector3 OutPoint = IcecreamCar.instance.EndPoint1.position;
                    if (bei) {
                        OutPoint = IcecreamCar.instance.EndPoint2.position;
                    }
                    // The exit keeps the x one unit left of the wait point, so the customer steps
                    // one unit left and then moves only in y and z to the end point.
                    OutPoint.x = Point1.x;

                    float moveT1 = UnityEngine.Vector3.Distance(Point1, WaitPoint.position);
                    float moveT2 = UnityEngine.Vector3.Distance(OutPoint, Point1);
                    this.gameObject.RunActions(new MTCallFunc(delegate(){
                        PlayAnimation(walkWithIceAnim, false, false);
                    }),new MTMoveTo(moveT1, Point1, true), new MTCallFunc(delegate{
                        PlayAnimation(walkWithIceAnim, bei, true);
                    }), new MTMoveTo(moveT2, OutPoint, true), new MTCallFunc(delegate{
                        SetState(ECustomerState.Freeze);
                    }));

                    // This is cleared after the moves are scheduled, since the positions are
                    // already computed and the point may now belong to another customer.
                    WaitPoint = null;

                    break;
                }
        }
    }

    void CheckNextWaitPoint()
    {
        if (state != ECustomerState.Wait && NextWaitPoint == null)
        {
            return;
        }
        IcecreamCarCustomer cust = IcecreamCar.instance.CheckWaitPointCustomer(NextWaitPoint);
        if (cust == null)
        {
            SetState(ECustomerState.ChangeWaitPoint);
        }
        else
        {
            // While the next point is taken, the check runs again after a random 0.3 to 1.5 second
            // delay until the point is free.
            this.gameObject.RunActions(new MTDelayTime(UnityEngine.Random.Range(0.3f, 1.5f)), new MTCallFunc(CheckNextWaitPoint));
        }
    }

    void PlayAnimation(string clipName, bool bei, bool dir) {
        // A null or empty clip only stops the skeleton last played, if there is one.
        if (string.IsNullOrEmpty(clipName)) {
            if (spine != null) {
                spine.loop = false;
                spine.AnimationName = null;
            }
            return;
        }
        // bei picks SpineBei and hides SpineZheng, otherwise the reverse; deliver and idle are
        // mirrored on x on either skeleton.
        if (bei) {
            spine = dataBeiAsset;
            spine.gameObject.SetActive(true);
            dataAsset.gameObject.SetActive(false);
            if (clipName == deliverAnim || clipName == idleAnim) {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }
            else {
                spine.transform.localScale = Vector3.one;
            }
        }
        else {
            spine = dataAsset;
            spine.gameObject.SetActive(true);
            dataBeiAsset.gameObject.SetActive(false);
            if (clipName == deliverAnim || clipName == idleAnim) {
                spine.transform.localScale = new Vector3(-1, 1, 1);
            }
            // On SpineZheng, the walk-with-ice clip is mirrored only when dir is true.
            if (!dir) {
                if (clipName == walkWithIceAnim) {
                    spine.transform.localScale = Vector3.one;
                }
            } else {
                if (clipName == walkWithIceAnim) {
                    spine.transform.localScale = new Vector3(-1, 1, 1);
                }
            }
        }
        // Only deliver plays once, so its Complete event can fire; clearing the name first
        // restarts a clip equal to the current one.
        spine.loop = clipName != deliverAnim;
        spine.AnimationName = string.Empty;
        spine.AnimationName = clipName;
    }

    public void Pause(){
        // Pauses this object's scheduled moves and callbacks, then disables the skeleton in use.
        Singleton<MTActionManager>.Instance.PauseTarget(this.gameObject);

        if(spine != null)
            spine.enabled = false;
    }

    public void Resume(){
        Singleton<MTActionManager>.Instance.ResumeTarget(this.gameObject);
        if(spine != null)
             spine.enabled = true;
    }

    public void Reset()
    {
        // Actions stop first, so a pending move or callback can't change the state after the
        // reset.
        gameObject.StopAllActions();
        SetState(ECustomerState.Freeze);
        
    }
}
