/*
 * Runs an ice-cream truck on the map with a queue of customers drawn from a fixed pool of child
 * objects. WaitPoints form the queue, with index 0 at the front. WaitCustomers records who holds
 * each point, and IcecreamCarCustomer updates it through the static instance as customers arrive,
 * step forward and leave. Whenever a customer holds the front point and the truck is idle, the
 * truck's skeleton plays the make animation; its deliver event serves that customer and its
 * completion checks the queue again. Update pauses the truck and every customer while a box, a
 * loading screen or another scene is up, and a repeating action makes the idle truck speak now and
 * then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;

public class IcecreamCar : ActivityMapBaseController
{
    /// <summary>
    /// This is set in Awake and cleared in OnDestroy; customers make every wait-point call through
    /// it.
    /// </summary>
    public static IcecreamCar instance;
    [Space]
    public string SpineName_MakeIceCream = "enter";
    public string SpineName_StillSpineName = "stillC";

    List<IcecreamCarCustomer> CustomerPool;
    [Space]
    public Transform[] WaitPoints;
    /// <summary>
    /// Maps each wait point to the customer holding it. A freed point keeps its key with a null
    /// value, and CheckWaitPointCustomer treats a missing key and a null value alike as free.
    /// </summary>
    public Dictionary<Transform, IcecreamCarCustomer> WaitCustomers;
    [HideInInspector]
    public Transform EndPoint1;
    [HideInInspector]
    public Transform EndPoint2;

    /// <summary>
    /// True while the make animation plays for the front customer; CheckWaitCustom starts nothing
    /// new while it is set, and the animation's Complete handler clears it.
    /// </summary>
    bool IceCreamDoing;
    public SkeletonAnimation spine;
    public bool ShowCustomers = true;
    SpeechBubble _bubble;
    /// <summary>
    /// Looks up the speakPoint child on each access until it is found once; while it is missing,
    /// every access logs and returns null.
    /// </summary>
    private SpeechBubble bubble
    {
        get
        {
            if (_bubble == null)
            {
                if (transform.Find("speakPoint") == null) {
                    Tracker.Instance.TrackTechLog("IceCreamCar : speakPoint cannot found!");
                    return null;
                }
                _bubble = transform.Find("speakPoint").gameObject.Bubble<SpeechBubble>();
            }
            return _bubble;
        }
    }

    public string[] sBubbleContex;

    protected override void Awake()
    {
        base.Awake();

        instance = this;

        WaitCustomers = new Dictionary<Transform, IcecreamCarCustomer>();

        EndPoint1 = this.transform.Find("endPoint1");
        EndPoint2 = this.transform.Find("endPoint2");

        // Only customers found under the CustomPool child join the pool, and all of them start
        // hidden until RefreshCustomer or ComeACustomer shows them.
        IcecreamCarCustomer[] customers = this.transform.Find("CustomPool").GetComponentsInChildren<IcecreamCarCustomer>();
        CustomerPool = new List<IcecreamCarCustomer>();
        for (int i = 0; i < customers.Length; i++)
        {
            CustomerPool.Add(customers[i]);
        }

        foreach (IcecreamCarCustomer cust in CustomerPool)
        {
            cust.gameObject.SetActive(false);
        }

        spine.CheckEnable(false);

        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnEnterMap);
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, ResetCustomer);
        // These are called directly as well as registered, so the customers are cleared on
        // creation and not only after a map change.
        OnEnterMap(true);
        ResetCustomer();
    }

    private void OnEnterMap(bool changeScene)
    {
    }

    private void ResetCustomer()
    {
        RefreshCustomer(0);
    }

    void Start()
    {
        if (spine == null || spine.AnimationState == null)
        {
            if (spine == null)
            {
                Tracker.Instance.TrackTechLog("IceCreamCar : spine == null");
            }
            else
            {
                Tracker.Instance.TrackTechLog("IceCreamCar : spine.AnimationState == null");
            }
            return;
        }
        spine.AnimationState.Event += HandleEvent;
        // The make animation doesn't loop, so its completion marks the truck free and serves
        // whoever is now at the front.
        spine.AnimationState.Complete += delegate (Spine.TrackEntry trackEntry)
        {
            if (trackEntry.animation.Name == this.SpineName_MakeIceCream)
            {
                IceCreamDoing = false;
                CheckWaitCustom();
            }
        };

        CheckWaitCustom();

        if (gameObject == null)
        {
            Tracker.Instance.TrackTechLog("IceCreamCar : gameObject == null");
            return;
        }
        // The delay is drawn once here, a whole number from 10 to 19 seconds, and reused for every
        // repeat.
        gameObject.RepeatForever(new MTDelayTime(UnityEngine.Random.Range(10, 20)), new MTCallFunc(delegate
        {
            if (!Singleton<GameManager>.Instance.IsActiveMapScene())
            {
                return;
            }

             if (!Playing)
                return;

            if (gameObject == null) {
                Tracker.Instance.TrackTechLog("IceCreamCar : gameObject == null when repeat ");
                return;
            }

            if (!gameObject.activeSelf)
                return;
            if (CutsceneManager.Current == null || CutsceneManager.Current.Has(CutsceneStartType.Block))
                return;


            // The truck speaks only while the idle clip is set, never during the make animation.
            if (spine == null || spine.AnimationName != SpineName_StillSpineName)
                return;

            string context = sBubbleContex[UnityEngine.Random.Range(0, sBubbleContex.Length)];
            if (bubble != null)
            {
                bubble.Speak(0, context);
            } else {
                Tracker.Instance.TrackTechLog("IceCreamCar : bubble == null");
            }


        }));
    }

    void Update()
    {
        // Playing starts false, so the first frame with no overlay box, no loading and the map
        // scene active calls Resume; after that, Pause and Resume run only when this result
        // changes.
        bool isplay = true;
        if (UIBoxOverlay.HasBox())
        {
            isplay = false;
        }
        else if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            isplay = false;
        }
        else if (GameManager.Instance.CurrSceneType != SceneType.MapScene)
        {
            isplay = false;
        }

        if(isplay != Playing ){
            Playing = isplay;
            if(Playing)
                Resume();
            else
                Pause();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnEnterMap);
        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, ResetCustomer);
        gameObject.StopAllActions();
    }

    /*! \brief --------补充顾客--------- */
    public void RefreshCustomer(int _count)
    {
        // A count of zero always clears the queue, even with ShowCustomers off; only requests that
        // would add customers are refused.
        if (!ShowCustomers && _count > 0)
        {
            return;
        }
        IceCreamDoing = false;
        spine.AnimationName = SpineName_StillSpineName;

        // 清空所有顾客
        for (int i = CustomerPool.Count - 1; i >= 0; --i)
        {
            // Each Reset stops the customer's actions and moves it to Freeze, which hides it and
            // nulls its wait-point entry.
            CustomerPool[i].Reset();
        }

        // 按照数量给顾客
        for (int i = 0; i < WaitPoints.Length; i++)
        {
            // Points fill from index 0, the front. With five points, a count of 2 fills
            // WaitPoints[0] and WaitPoints[1], and a count above the number of points stops at the
            // last point.
            if (_count <= 0)
                break;
            List<IcecreamCarCustomer> freezeCusts = GetFreezeCuststoms();
            int ri = UnityEngine.Random.Range(0, freezeCusts.Count);
            IcecreamCarCustomer cust = freezeCusts[ri];
            cust.gameObject.SetActive(true);

            // Init registers the customer through ComeToWaitPoint, which starts the make animation
            // when the customer lands on the front point.
            cust.Init(WaitPoints[i]);
            _count--;
        }
    }

    /*! \brief --------来一个顾客--------- */
    public void ComeACustomer()
    {
        // Places one random hidden customer at the lowest-index free point; when every point is
        // occupied, nothing happens.
        for (int i = 0; i < WaitPoints.Length; i++)
        {
            if (CheckWaitPointCustomer(WaitPoints[i]))
                continue;

            List<IcecreamCarCustomer> freezeCusts = GetFreezeCuststoms();
            int ri = UnityEngine.Random.Range(0, freezeCusts.Count);
            IcecreamCarCustomer cust = freezeCusts[ri];
            cust.gameObject.SetActive(true);

            cust.Init(WaitPoints[i]);
            break;
        }
    }

    public Transform GetNextWaitPoint(Transform _waitP)
    {
        // Customers move toward index 0, so the next point is the one just below. With points A,
        // B, C: C gives B, B gives A, and A or a transform not in the array gives null.
        int wantIndex = -1;
        for (int i = WaitPoints.Length - 1; i >= 0; i--)
        {
            if (_waitP == WaitPoints[i])
            {
                wantIndex = i - 1;
            }
        }
        if (wantIndex >= 0 && wantIndex < WaitPoints.Length)
        {
            return WaitPoints[wantIndex];
        }

        return null;
    }

    public void LeaveWaitPoint(Transform waitPoint)
    {
        if (waitPoint != null && WaitCustomers.ContainsKey(waitPoint) && WaitCustomers[waitPoint] != null)
        {
            // The key is kept with a null value rather than removed.
            WaitCustomers[waitPoint] = null;
        }
    }

    public void ComeToWaitPoint(IcecreamCarCustomer customer, Transform waitPoint)
    {
        if (waitPoint != null)
        {
            if (WaitCustomers.ContainsKey(waitPoint))
            {
                WaitCustomers[waitPoint] = customer;
            }
            else
            {
                WaitCustomers.Add(waitPoint, customer);
            }
            // A customer reaching the front is served at once when the truck isn't busy.
            CheckWaitCustom();
        }
    }

    public void RecoverCheckCustom()
    {
        // Clears the busy flag whatever the animation is doing, so the check below can start
        // serving again.
        IceCreamDoing = false;
        CheckWaitCustom();
    }

    public void CheckWaitCustom()
    {
        if (!IceCreamDoing)
        {
            IcecreamCarCustomer cust = GetWaitCuststom();
            if (cust != null)
            {
                spine.loop = false;
                // Setting the name to null first makes the next assignment restart the clip, even
                // when it matches the current one.
                spine.AnimationName = null;
                spine.AnimationName = SpineName_MakeIceCream;

                IceCreamDoing = true;
            }
            else
            {
                spine.loop = true;
                spine.AnimationName = null;
                spine.AnimationName = SpineName_StillSpineName;
            }
        }
    }

    public void AddFreezeCustomer(IcecreamCarCustomer customer)
    {
        customer.gameObject.StopAllActions();
        customer.gameObject.SetActive(false);
    }

    public IcecreamCarCustomer CheckWaitPointCustomer(Transform waitPoint)
    {
        IcecreamCarCustomer retCust = null;
        WaitCustomers.TryGetValue(waitPoint, out retCust);

        return retCust;
    }

    public bool IsCanClick()
    {
        return MapManager.Current.IsPause() == false;
    }

    IcecreamCarCustomer GetWaitCuststom()
    {
        // Only the front point is served; an empty WaitPoints array gives null instead of an index
        // error.
        if (WaitPoints.Length == 0)
            return null;
        else
            return CheckWaitPointCustomer(WaitPoints[0]);
    }

    List<IcecreamCarCustomer> GetFreezeCuststoms()
    {
        List<IcecreamCarCustomer> retList = new List<IcecreamCarCustomer>();
        foreach (IcecreamCarCustomer cust in CustomerPool)
        {
            // Frozen customers are the ones free to be placed, and the list is rebuilt on each
            // call.
            if (cust.GetState() == IcecreamCarCustomer.ECustomerState.Freeze)
            {
                retList.Add(cust);
            }
        }
        return retList;
    }

    private bool Playing = false;
    void Pause(){
         Playing = false;

        // Disabling the skeleton component stops its animation in place until Resume re-enables
        // it.
        spine.enabled = false;
        for (var n = 0; n < CustomerPool.Count; n++)
        {
            CustomerPool[n].Pause();
        }
    }

    void Resume(){

        Playing = true;

        spine.enabled = true;
        for (var n = 0; n < CustomerPool.Count; n++)
        {
            CustomerPool[n].Resume();
        }
    }

    private void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        // The deliver event inside the make animation hands the ice cream to the front customer,
        // whose deliver animation then sends it home and frees the front point.
        if (e.Data.Name == "deliver")
        {
            IcecreamCarCustomer cust = GetWaitCuststom();
            if (cust)
            {
                cust.DeliverIceCream();
            }
        }
    }
}
