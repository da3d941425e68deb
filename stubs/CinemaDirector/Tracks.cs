// Stands in for Cinema Director's track groups and tracks: a cutscene's children are track groups,
// their children tracks, and the tracks' children the items. An actor track group names the actor
// its items act on: its actor field, or else the object that the game's TransformItem on the same
// object finds by path (TransformItem is the game's own class, in the game's assembly, so it is
// reached by name: Init(Cutscene), then Item).
using System.Reflection;
using UnityEngine;

namespace CinemaDirector
{
    public class TrackGroup : MonoBehaviour
    {
        public Cutscene Cutscene
        {
            get { return GetComponentInParent<Cutscene>(); }
        }
    }

    public class ActorTrackGroup : TrackGroup
    {
        [SerializeField]
        Transform actor;

        public Transform Actor
        {
            get
            {
                if (actor == null)
                {
                    actor = FromTransformItem();
                }
                return actor;
            }
            set { actor = value; }
        }

        Transform FromTransformItem()
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                System.Type type = behaviour.GetType();
                if (type.Name != "TransformItem")
                {
                    continue;
                }
                MethodInfo init = type.GetMethod("Init", new[] { typeof(Cutscene) });
                if (init != null && Cutscene != null)
                {
                    init.Invoke(behaviour, new object[] { Cutscene });
                }
                PropertyInfo item = type.GetProperty("Item");
                return item == null ? null : item.GetValue(behaviour, null) as Transform;
            }
            return null;
        }
    }

    public class CharacterTrackGroup : ActorTrackGroup
    {
    }

    public class TimelineTrack : MonoBehaviour
    {
        public TrackGroup TrackGroup
        {
            get { return transform.parent == null ? null : transform.parent.GetComponent<TrackGroup>(); }
        }
    }
}
