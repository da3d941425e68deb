// Stands in for Cinema Director's Cutscene, with the game's own additions (path, trackable,
// Replay, ClearCloseupCacheCharactorID, ResetMapCameraOrthographicByMoveAction,
// ResetCharactorAnim): a player that, on the frame loop, fires the timeline items it holds (the
// item components among its children) in fire-time order, runs each action from its fire time to
// its end, and raises CutsceneFinished when its running time reaches its end (Duration, or the end
// of its last item when that is later), or at once when it is stopped, skipped or replayed. Skip and
// Replay run every item left to its end in one go (a skip stops at an item that may not be skipped). Play starts it; its Update moves it from the next
// frame on.
using System;
using System.Collections.Generic;
using CinemaDirector.Helpers;
using UnityEngine;

namespace CinemaDirector
{
    public class CutsceneEventArgs : EventArgs
    {
    }

    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public class Cutscene : MonoBehaviour
    {
        public enum CutsceneState
        {
            Inactive,
            Playing,
            PreviewPlaying,
            PreviewRunning,
            Scrubbing,
            Paused,
            Skipping,
            Replaying
        }

        [SerializeField]
        float duration;

        public string path = "";
        public bool trackable;
        public bool ClearCloseupCacheCharactorID;
        public bool ResetMapCameraOrthographicByMoveAction;
        public bool ResetCharactorAnim;

        float _runningTime;
        float _end;
        CutsceneState _state = CutsceneState.Inactive;
        readonly List<TimelineItem> _items = new List<TimelineItem>();
        readonly HashSet<TimelineItem> _fired = new HashSet<TimelineItem>();
        readonly HashSet<TimelineItem> _ended = new HashSet<TimelineItem>();
        readonly List<RevertInfo> _reverts = new List<RevertInfo>();

        public event CutsceneHandler CutsceneStarted;
        public event CutsceneHandler CutsceneFinished;
        public event CutsceneHandler CutscenePaused;

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public float RunningTime
        {
            get { return _runningTime; }
            set { _runningTime = value; }
        }

        public CutsceneState State
        {
            get { return _state; }
        }

        // the object that its items' paths (TransformItem.itemName) start under: none unless set, so the paths
        // are scene paths (a cutscene from the pool hangs under the pool's object, which no path names)
        public Transform Root { get; set; }

        public CharacterTrackGroup[] CharacterTrackGroups
        {
            get { return GetComponentsInChildren<CharacterTrackGroup>(); }
        }

        public void Play()
        {
            if (_state == CutsceneState.Paused)
            {
                Resume();
                return;
            }
            if (_state != CutsceneState.Inactive)
            {
                return;
            }
            Begin();
            _state = CutsceneState.Playing;
            Raise(CutsceneStarted);
        }

        public void Pause()
        {
            if (_state != CutsceneState.Playing)
            {
                return;
            }
            _state = CutsceneState.Paused;
            foreach (TimelineItem item in Running())
            {
                item.Hold(true);
            }
            Raise(CutscenePaused);
        }

        public void Resume()
        {
            if (_state != CutsceneState.Paused)
            {
                return;
            }
            _state = CutsceneState.Playing;
            foreach (TimelineItem item in Running())
            {
                item.Hold(false);
            }
        }

        // Stops where it is: running items are stopped, changes the items mark to be reverted are
        // put back, and CutsceneFinished is raised.
        public void Stop()
        {
            if (_state == CutsceneState.Inactive)
            {
                return;
            }
            foreach (TimelineItem item in _items)
            {
                if (item != null && _fired.Contains(item))
                {
                    item.Halt();
                }
            }
            for (int i = _reverts.Count - 1; i >= 0; i--)
            {
                _reverts[i].Revert();
            }
            End();
        }

        // Runs to the end at once, or, when an item not yet fired may not be skipped, runs the items
        // before it and plays on from it.
        public void Skip()
        {
            if (_state == CutsceneState.Inactive)
            {
                Begin();
            }
            TimelineItem stop = _items.Find(i => i != null && !i.skippable && !_fired.Contains(i));
            if (stop == null)
            {
                RunToEnd(CutsceneState.Skipping);
                return;
            }
            _state = CutsceneState.Skipping;
            _runningTime = stop.Firetime;
            foreach (TimelineItem item in _items.ToArray())
            {
                if (item == stop || _state != CutsceneState.Skipping)
                {
                    break;
                }
                if (item != null)
                {
                    Step(item, 0f);
                }
            }
            if (_state == CutsceneState.Skipping)
            {
                _state = CutsceneState.Playing;
            }
        }

        // Plays the cutscene through to its end at once, as a replay of its changes.
        public void Replay()
        {
            RunToEnd(CutsceneState.Replaying);
        }

        void Update()
        {
            if (_state == CutsceneState.Playing)
            {
                Advance(Time.deltaTime);
            }
        }

        void Begin()
        {
            _items.Clear();
            _fired.Clear();
            _ended.Clear();
            _reverts.Clear();
            _runningTime = 0f;
            _items.AddRange(GetComponentsInChildren<TimelineItem>());
            // A stable sort: items at one time keep their order in the hierarchy.
            var order = new Dictionary<TimelineItem, int>();
            for (int i = 0; i < _items.Count; i++)
            {
                order[_items[i]] = i;
            }
            _items.Sort((a, b) => a.Firetime != b.Firetime ? a.Firetime.CompareTo(b.Firetime) : order[a].CompareTo(order[b]));
            _end = duration;
            foreach (TimelineItem item in _items)
            {
                var timed = item as TimelineAction;
                _end = Mathf.Max(_end, timed != null ? timed.EndTime : item.Firetime);
                item.Initialize();
                var revertable = item as IRevertable;
                if (revertable != null && revertable.RuntimeRevertMode == RevertMode.Revert)
                {
                    _reverts.AddRange(revertable.CacheState());
                }
            }
        }

        // Moves the running time on and fires, ticks and ends the items it passes, in order; an item
        // may pause or stop the cutscene, which holds back the rest.
        void Advance(float deltaTime)
        {
            _runningTime = Mathf.Min(_runningTime + deltaTime, _end);
            foreach (TimelineItem item in _items.ToArray())
            {
                if (_state != CutsceneState.Playing && _state != CutsceneState.Skipping && _state != CutsceneState.Replaying)
                {
                    return;
                }
                if (item == null || item.Firetime > _runningTime)
                {
                    continue;
                }
                Step(item, deltaTime);
            }
            if (_state == CutsceneState.Playing && _runningTime >= _end)
            {
                End();
            }
        }

        void Step(TimelineItem item, float deltaTime)
        {
            if (!_fired.Contains(item))
            {
                _fired.Add(item);
                item.Fire();
            }
            else if (_state == CutsceneState.Skipping || _state == CutsceneState.Replaying)
            {
                item.SkipFired();
            }
            var action = item as TimelineAction;
            if (action == null || _ended.Contains(item))
            {
                return;
            }
            if (_runningTime >= action.EndTime)
            {
                _ended.Add(item);
                item.Tick(action.Duration, deltaTime);
                item.Finish();
            }
            else
            {
                item.Tick(_runningTime - action.Firetime, deltaTime);
            }
        }

        void RunToEnd(CutsceneState state)
        {
            if (_state == CutsceneState.Inactive)
            {
                Begin();
            }
            _state = state;
            _runningTime = _end;
            foreach (TimelineItem item in _items.ToArray())
            {
                if (_state != state)
                {
                    return;
                }
                if (item != null)
                {
                    Step(item, 0f);
                }
            }
            if (_state == state)
            {
                End();
            }
        }

        IEnumerable<TimelineItem> Running()
        {
            foreach (TimelineItem item in _items)
            {
                if (item != null && item is TimelineAction && _fired.Contains(item) && !_ended.Contains(item))
                {
                    yield return item;
                }
            }
        }

        void End()
        {
            _state = CutsceneState.Inactive;
            _runningTime = 0f;
            Raise(CutsceneFinished);
        }

        void Raise(CutsceneHandler handler)
        {
            if (handler != null)
            {
                handler(this, new CutsceneEventArgs());
            }
        }
    }
}
