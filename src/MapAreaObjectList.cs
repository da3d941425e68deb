/*
 * Tints a set of scene objects and all their descendants, graying them out while a task is
 * unfinished. InitRenderList walks ObjectList recursively and records one SkeletonAnimation,
 * SpriteRenderer or Renderer per object, together with its starting color. SetColor, SetLock and
 * ReSetColor then write colors back through a setter that handles each component type. In Start,
 * if TaskId names an unfinished task, the objects are blended fully to the lock gray and a
 * finish-event listener is registered. When that task finishes, the listener unregisters itself
 * and restores the recorded colors, and OnDestroy unregisters only while the object is still
 * locked.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;


    public class MapAreaObjectList : MonoBehaviour
    {
        /// <summary>
        /// Keys are the recorded components and values are the colors captured by InitRenderList,
        /// which serve as the base for every lerp and reset.
        /// </summary>
        private Dictionary<UnityEngine.Object,Color> RenderList;
        public GameObject[] ObjectList = new GameObject[0];
        public string TaskId;
        /// <summary>
        /// True only between registering and unregistering the finish listener, so OnDestroy never
        /// unregisters a listener that was not added.
        /// </summary>
        private bool isLock = false;
        /// <summary>
        /// A gray of 159/255 (about 0.62) on each channel, with alpha left at its default of 1.
        /// </summary>
        private Color LockColor = new Color(159/255f,159/255f,159/255f);

        void Awake()
        {
        }

        // Use this for initialization
        void Start ()
        {
            InitRenderList();
            if (!string.IsNullOrEmpty(TaskId))
            {
                var taskInfo = GameManager.Instance.User.GetTaskInfo(TaskId);
                if (taskInfo.Status != TaskStatus.Finish)
                {
                    isLock = true;
                    // A Range of 1 makes Lerp return LockColor, so every recorded component shows
                    // the full gray.
                    SetLock(1);
                    EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
                }
            }

        }

        void OnDestroy()
        {
            if (isLock)
            {
                EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
            }
        }

        private void HandleTaskFinished(string taskId)
        {
            // The event is raised for any finished task, so only the id this component watches
            // unlocks it.
            if (taskId == TaskId && isLock)
            {
                isLock = false;
                EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
                // Lerp with 0 returns the stored colors, which undoes the gray.
                SetLock(0);
            }
        }

        /// <summary>
        /// The first match wins: SkeletonAnimation, then SpriteRenderer, then any Renderer. A
        /// SkeletonAnimation whose skeleton is null ends the lookup, so no other component on that
        /// object is recorded.
        /// </summary>
        private void AddToList(GameObject actor)
        {
            SkeletonAnimation animation;
            animation = actor.GetComponent<SkeletonAnimation>();
            if (animation != null && !RenderList.ContainsKey(animation))
            {
                var skeleton = animation.skeleton;
                if (skeleton == null) return;
                
                Color color = new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
                RenderList.Add(animation, color);
                return;
            }
            SpriteRenderer spriteRenderer;
            spriteRenderer = actor.GetComponent<SpriteRenderer>();
            if(spriteRenderer!=null && !RenderList.ContainsKey(spriteRenderer))
            {
                RenderList.Add(spriteRenderer, spriteRenderer.color);
                return;
            }
            Renderer renderder;
            renderder = actor.GetComponent<Renderer>();
            // Reading Renderer.material gives this renderer its own material instance, so tinting
            // it does not touch a shared material.
            if(renderder!=null && renderder.material!=null && !RenderList.ContainsKey(renderder))
            {
                RenderList.Add(renderder, renderder.material.color);
                return;
            }
        }

        /// <summary>
        /// This is a depth-first walk over the whole hierarchy, and the ContainsKey checks in
        /// AddToList drop objects reached from more than one root.
        /// </summary>
        private void AddToListWithChildren(GameObject actor)
        {
            if (actor == null) return;
            AddToList(actor);
            
            var num = actor.transform.childCount;
            for (int i = 0; i < num; i++)
            {
                AddToListWithChildren(actor.transform.GetChild(i).gameObject);
            }
        }

        private void SetColor(UnityEngine.Object actor, Color _color)
        {
            if (actor == null) return;
            // SpriteRenderer derives from Renderer, so it is tested before the generic Renderer
            // branch.
            if (actor is SpriteRenderer)
            {
                var renderer = actor as SpriteRenderer;
                renderer.color = _color;
            }
            else if (actor is SkeletonAnimation)
            {
                var renderer = actor as SkeletonAnimation;
                renderer.Skeleton.R = _color.r;
                renderer.Skeleton.G = _color.g;
                renderer.Skeleton.B = _color.b;
                renderer.Skeleton.A = _color.a;
            }
            else if (actor is Renderer)
            {
                var renderer = actor as Renderer;
                renderer.material.color = _color;
            }
        }

        public void InitRenderList()
        {
            // Calling this again while tinted captures the tinted colors as the new originals.
            if (RenderList == null) RenderList = new Dictionary<UnityEngine.Object, Color>();
            else 
            {
                RenderList.Clear();
            }

            for (int i = 0; i < ObjectList.Length; i++)
            {
                AddToListWithChildren(ObjectList[i]);
            }
        }

        public void SetColor(Color _color)
        {
            if(RenderList==null)return;
            foreach (UnityEngine.Object obj in RenderList.Keys)
            {
                SetColor(obj, _color);
            }

        }

        public void SetLock(float Range)
        {
            if(RenderList==null)return;
            foreach (UnityEngine.Object obj in RenderList.Keys)
            {
                // For example, with Range 0.5 a white original (1,1,1,1) becomes about
                // (0.81,0.81,0.81,1).
                SetColor(obj, Color.Lerp(RenderList[obj],LockColor,Range));

            }
        }
         

        /// <summary>
        /// This restores each component to its captured color, which gives the same result as
        /// SetLock(0).
        /// </summary>
        public void ReSetColor()
        {
            foreach (UnityEngine.Object obj in RenderList.Keys)
            {
                SetColor(obj, RenderList[obj]);

            }

        }
    }
