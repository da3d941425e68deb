/*
 * Drives the on-grid view of a toy train from its ToyTrainModel. Init collects the carriage views
 * in model order, links each one to the next, and finds the level's station. BeginRoll then steps
 * the model forward one cell at a time until it stops. Each step is recorded as a timed node in
 * every carriage's move path, and then the carriages start moving. While rolling, Update waits
 * until every carriage reports its move is over, and Over then releases the model's locked cells
 * and calls the stored callback. Init must run before any other member, because every loop and
 * Head depend on the carriage list it fills.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridToyTrain : MonoBehaviour
{
    /// <summary>
    /// Update only acts on Rolling. Still is the default value and is the state Over returns to.
    /// </summary>
    private enum State
    {
        Still,
        Rolling
    }

    public static float ROLLING_TIME_ONE_CELL = 0.5f;

    /// <summary>
    /// Set by BeginRoll and called by Over once every carriage has finished its path.
    /// </summary>
    System.Action _rollOver;

    public AudioSource audioSource;

    public ElementTrainStation station;

    public ToyTrainModel model;

    private State _state;
    private float _stateTime;

    /// <summary>
    /// Head carriage first, in model order. sortZCarriages holds the same views but is reordered
    /// every LateUpdate.
    /// </summary>
    private LinkedList<ElementTrainCarriage> carriages = new LinkedList<ElementTrainCarriage>();
    private List<ElementTrainCarriage> sortZCarriages = new List<ElementTrainCarriage>();

    public ElementTrainCarriage Head
    {
        get
        {
            // carriages.First is null before Init has added a carriage, so reading Head then
            // throws.
            return carriages.First.Value;
        }
    }

    public void SetMovingSoundVolume(float volume)
    {
        // Maps the input to a volume from 0.3 to 1.0. For example, 0.5 gives 0.3 + 0.35 = 0.65,
        // and -2 is clamped to 0, giving 0.3.
        volume = Mathf.Clamp01(volume);
        audioSource.volume = 0.3f + volume * 0.7f;
    }

    public void Init(ToyTrainModel model)
    {
        // Each Init adds another looping AudioSource holding the forward clip. Nothing here starts
        // it playing.
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.loop = true;
        audioSource.clip = SoundManager.Instance.GetCatchedAudioClip(SoundManager.Instance.toyTrainForwardName);

        this.model = model;

        // Each model carriage's view is found through the element in its cell and linked to the
        // view at the next node's cell. The last carriage gets null.
        for (var r = model.trainCarriages.First; r != null; r = r.Next)
        {
            var child = LevelController.Current.currGridView.GetElement(LevelController.Current.currGridView.model.GetCellAt(r.Value.position).element) as ElementTrainCarriage;
            this.carriages.AddLast(child);
            this.sortZCarriages.Add(child);
            if (r.Next != null)
            {
                var e = LevelController.Current.currGridView.GetElement(LevelController.Current.currGridView.model.GetCellAt(r.Next.Value.position).element);
                child.SetNextCarriage(e as ElementTrainCarriage);
            }
            else
            {
                child.SetNextCarriage(null);
            }
        }

        // find station
        GridModel m = LevelController.Current.currGridView.model;
        // Scans the grid for a TrainStation element and keeps its view.
        foreach (List<CellModel> row in m.cells)
        {
            foreach (CellModel cell in row)
            {
                if (cell != null && cell.HasElement())
                {
                    if (cell.element.type == ElementType.TrainStation)
                    {
                        this.station = LevelController.Current.currGridView.GetElement(cell.element) as ElementTrainStation;
                        break;
                    }
                }
            }
        }
    }

    public void BeginRoll(System.Action rollOver)
    {
        this._rollOver = rollOver;
        // Clearing first keeps a later roll from appending to old paths.
        for (var r = carriages.First; r != null; r = r.Next)
        {
            r.Value.movePath.Clear();
        }

        int t = 0;

        // The do-while records positions at t=0 before the first move and again after each
        // successful move. For example, two successful moves followed by false give every carriage
        // three nodes, at t=0, 1 and 2.
        do
        {
            for (var r = carriages.First; r != null; r = r.Next)
            {
                r.Value.movePath.Add(
                    new ElementTrainCarriage.MoveController.Node(
                        LevelController.Current.currGridView.model.GetCellAt(r.Value.element.position),
                        t
                    )
                );
            }
            t++;
        } while (this.model.MoveTrainFordwardOneCell());

        // A head path of fewer than 3 nodes means the train moved at most one cell. The static max
        // speed, shared by all move controllers, is then 1.5 instead of 2.
        bool singleCarriage = carriages.First.Value.movePath.Count < 3;

        ElementTrainCarriage.MoveController.maxSpeed = singleCarriage ? 1.5f : 2f;

        // Move controllers are built only after every path is complete.
        for (var r = carriages.First; r != null; r = r.Next)
        {
            r.Value.InitMoveController();
        }

        SetState(State.Rolling);
    }

    void SetState(State s)
    {
        // Setting the same state again returns early, so _stateTime is not reset.
        if (_state == s)
            return;
        _state = s;
        _stateTime = 0;
    }

    /// <summary>
    /// Marks the model collected and puts every carriage into its Collect state.
    /// </summary>
    public void UseSpoon()
    {
        model.collected = true;
        foreach (CellModel cell in this.model.trainCarriagesCells)
        {
            for (var r = carriages.First; r != null; r = r.Next)
            {
                r.Value.SetState(ElementTrainCarriage.State.Collect);
            }
        }
    }

    private void Update()
    {
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            // Over sets Still, so it runs once, on the first frame when all carriages are done.
            case State.Rolling:
                bool over = true;
                for (var r = carriages.First; r != null; r = r.Next)
                {
                    if (!r.Value.IsMoveOver())
                    {
                        over = false;
                        break;
                    }
                }
                if (over)
                {
                    Over();
                }
                break;
        }
    }

    private void LateUpdate()
    {
        // Sort uses ElementTrainCarriage's own ordering. The sorted position then becomes an index
        // from 0 to n-1, given first to each carriage body and then, in a second pass, to each
        // joint.
        sortZCarriages.Sort();

        int i = 0;
        foreach (ElementTrainCarriage carriage in sortZCarriages)
        {
            carriage.UpdateCarriageSortingZ(i);
            ++i;
        }

        i = 0;
        foreach (ElementTrainCarriage carriage in sortZCarriages)
        {
            carriage.UpdateJointSortingZ(i);
            ++i;
        }
    }

    public void OnTicketCollect()
    {
        for (var r = carriages.First; r != null; r = r.Next)
        {
            r.Value.OnCollectTicket();
        }
    }

    public void OnClick()
    {
        for (var r = carriages.First; r != null; r = r.Next)
        {
            r.Value.OnClick();
        }
    }

    void Over()
    {
        // Locked cells are freed before the callback runs, so the callback sees the grid already
        // released.
        model.ClearLockedCells();
        if (_rollOver != null)
        {
            _rollOver();
        }
        SetState(State.Still);
    }
}
