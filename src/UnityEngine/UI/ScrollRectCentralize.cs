/*
 * A ScrollRect variant that keeps moving its content until a child sits at the view's local
 * origin. The drag handlers record the pointer's start and end in view space and move content
 * straight with the pointer. LateUpdate, which replaces the base one and uses reflection to reach
 * ScrollRect's private fields and methods, asks CalculateAutoCenterItemOffset for the offset to
 * the chosen child and then either springs toward it or applies inertia. The recorded drag
 * direction restricts which child may be chosen, and scrollbars and onValueChanged are updated
 * only when bounds or position change.
 */
using System;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRectCentralize : ScrollRect
    {
        /// <summary>
        /// These are looked up once per instance by name; GetField and GetMethod return null when a
        /// name is missing, and LateUpdate then throws when it uses them.
        /// </summary>
        private FieldInfo m_PrevPositionFieldInfo;
        private FieldInfo m_ViewBoundsFieldInfo;
        private FieldInfo m_PrevViewBoundsFieldInfo;
        private FieldInfo m_PrevContentBoundsFieldInfo;

        private Vector2 m_PointerStartLocalCursor;
        private Vector2 m_PointerEndLocalCursor;

        /// <summary>
        /// This class's own drag flag, set by the overridden drag handlers and read by LateUpdate.
        /// </summary>
        private bool m_Dragging;

        MethodInfo ensureLayoutHasRebuiltMethodInfo;
        MethodInfo updateScrollbarVisibilityMethodInfo;

        protected ScrollRectCentralize()
        {
            Type type = typeof(ScrollRect);
            m_PrevPositionFieldInfo = type.GetField("m_PrevPosition", BindingFlags.Instance | BindingFlags.NonPublic);
            m_ViewBoundsFieldInfo = type.GetField("m_ViewBounds", BindingFlags.Instance | BindingFlags.NonPublic);
            m_PrevViewBoundsFieldInfo = type.GetField("m_PrevViewBounds", BindingFlags.Instance | BindingFlags.NonPublic);
            m_PrevContentBoundsFieldInfo = type.GetField("m_PrevContentBounds", BindingFlags.Instance | BindingFlags.NonPublic);
            ensureLayoutHasRebuiltMethodInfo = type.GetMethod("EnsureLayoutHasRebuilt", BindingFlags.Instance | BindingFlags.NonPublic);
            updateScrollbarVisibilityMethodInfo = type.GetMethod("UpdateScrollbarVisibility", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        protected override void OnEnable()
        {
            // Clearing both cursors means no drag direction applies until the next drag ends.
            m_PointerStartLocalCursor = Vector2.zero;
            m_PointerEndLocalCursor = Vector2.zero;
            base.OnEnable();
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!IsActive())
                return;

            UpdateBounds();

            m_PointerStartLocalCursor = Vector2.zero;
            m_PointerEndLocalCursor = Vector2.zero;
            // The return value is ignored; if the conversion fails, the start cursor stays zero.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }


        /// <summary>
        /// Records where the drag ended; the start and end cursors together set the direction used
        /// to choose a child.
        /// </summary>
        public override void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            m_PointerEndLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerEndLocalCursor);
            m_Dragging = false;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (!IsActive())
                return;

            Vector2 localCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
                return;

            UpdateBounds();

            // The content follows the pointer one to one, with no rubber-band damping past the
            // content bounds.
            var pointerDelta = localCursor - m_PointerStartLocalCursor;

            Vector2 contentPos = m_ContentStartPosition + pointerDelta;
            SetContentAnchoredPosition(contentPos);
        }

        //Calculate offset after elementLayout being rebuilt
        protected override void LateUpdate()
        {
            RectTransform content = this.content;
            if (!content)
                return;

            Vector2 velocity = this.velocity;
            float elasticity = this.elasticity;
            MovementType movementType = this.movementType;
            bool inertia = this.inertia;
            float decelerationRate = this.decelerationRate;

            // Field values come back as boxed copies, so changes to these locals do not write back
            // to the base.
            Vector2 m_PrevPosition = (Vector2)m_PrevPositionFieldInfo.GetValue(this);
            Bounds m_ViewBounds = (Bounds)m_ViewBoundsFieldInfo.GetValue(this);
            Bounds m_PrevViewBounds = (Bounds)m_PrevViewBoundsFieldInfo.GetValue(this);
            Bounds m_PrevContentBounds = (Bounds)m_PrevContentBoundsFieldInfo.GetValue(this);
            ScrollRectEvent onValueChanged = this.onValueChanged;

            // The layout is rebuilt and scrollbar visibility updated before UpdateBounds, so the
            // bounds reflect the current layout.
            ensureLayoutHasRebuiltMethodInfo.Invoke(this, null);
            updateScrollbarVisibilityMethodInfo.Invoke(this, null);
            UpdateBounds();

            float deltaTime = Time.unscaledDeltaTime;
            // The offset is what would have to be added to the content position to bring the
            // chosen child to the view origin.
            Vector2 offset = CalculateAutoCenterItemOffset();

            if (!m_Dragging && (offset != Vector2.zero || velocity != Vector2.zero))
            {
                Vector2 position = content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    // Apply spring physics if movement is elastic and content has an offset from the view.
                    if (movementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        float speed = velocity[axis];
                        position[axis] = Mathf.SmoothDamp(content.anchoredPosition[axis], content.anchoredPosition[axis] + offset[axis], ref speed, elasticity, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1)
                            speed = 0;
                        velocity[axis] = speed;
                        this.velocity = velocity;
                    }
                    // Else move content according to velocity with deceleration applied.
                    else if (inertia)
                    {
                        // Inertia runs on axes without an elastic offset, e.g. decelerationRate
                        // 0.135 over one second leaves 13.5% of the speed.
                        velocity[axis] *= Mathf.Pow(decelerationRate, deltaTime);
                        if (Mathf.Abs(velocity[axis]) < 1)
                            velocity[axis] = 0;
                        this.velocity = velocity;
                        position[axis] += velocity[axis] * deltaTime;
                    }
                    // If we have neither elaticity or friction, there shouldn't be any velocity.
                    else
                    {
                        velocity[axis] = 0;
                        this.velocity = velocity;
                    }
                }

                // The new position is applied only while some velocity remains; if both axes
                // reached zero speed this frame, the computed position is dropped.
                if (velocity != Vector2.zero)
                {
                    SetContentAnchoredPosition(position);
                }
            }

            if (m_Dragging && inertia)
            {
                // While dragging, velocity is the movement since the previous frame blended in by
                // deltaTime * 10, about 0.17 at 60 frames per second.
                Vector3 newVelocity = (content.anchoredPosition - m_PrevPosition) / deltaTime;
                velocity = Vector3.Lerp(velocity, newVelocity, deltaTime * 10);
                this.velocity = velocity;
            }

            // UpdatePrevData stores the current bounds and position so that the next frame
            // compares against them.
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || content.anchoredPosition != m_PrevPosition)
            {
                UpdateScrollbars(offset);
                onValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        private void UpdateScrollbars(Vector2 offset)
        {
            Scrollbar horizontalScrollbar = this.horizontalScrollbar;
            Scrollbar verticalScrollbar = this.verticalScrollbar;
            Bounds m_ViewBounds = (Bounds)m_ViewBoundsFieldInfo.GetValue(this);

            if (horizontalScrollbar)
            {
                // The handle size is reduced by the pending snap, e.g. view 400, offset 50 and
                // content 1000 give 0.35.
                if (m_ContentBounds.size.x > 0)
                    horizontalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.x - Mathf.Abs(offset.x)) / m_ContentBounds.size.x);
                else
                    horizontalScrollbar.size = 1;

                horizontalScrollbar.value = horizontalNormalizedPosition;
            }

            if (verticalScrollbar)
            {
                if (m_ContentBounds.size.y > 0)
                    verticalScrollbar.size = Mathf.Clamp01((m_ViewBounds.size.y - Mathf.Abs(offset.y)) / m_ContentBounds.size.y);
                else
                    verticalScrollbar.size = 1;

                verticalScrollbar.value = verticalNormalizedPosition;
            }
        }

        //Calculate offset based on input delta
        private Vector2 CalculateOffset(Vector2 delta)
        {
            // The delta argument is ignored, so the result is the same as
            // CalculateAutoCenterItemOffset.
            return CalculateAutoCenterItemOffset();
        }

        private Vector2 CalculateAutoCenterItemOffset()
        {
            var childCount = content.childCount;
            var closetChildValid = false;

            // closet inner distance
            var closetDistance = float.MaxValue;
            var closetChildPos = Vector2.zero;

            // closet distance
            var closetDistance2 = float.MaxValue;
            var closetChildPos2 = Vector2.zero;
            for (int i = 0; i < childCount; i++)
            {
                // Children must be RectTransforms; any other child makes the cast null and the
                // next line throws.
                var item = content.GetChild(i) as RectTransform;

                if (!item.gameObject.activeSelf)
                {
                    continue;
                }

                // Each child's rect centre is converted into the view's local space, whose origin
                // is the view's pivot.
                var posInViewCanvas = viewRect.InverseTransformPoint(item.TransformPoint(item.rect.center));

                // Squared distance to the view origin, used to track the nearest child of all as a
                // fallback.
                var dis2 = posInViewCanvas.sqrMagnitude;
                if (dis2 < closetDistance2)
                {
                    closetDistance2 = dis2;
                    closetChildPos2 = posInViewCanvas;
                }

                // Only the horizontal axis is checked when both axes scroll.
                if (horizontal)
                {
                    // A drag to the right excludes children right of the origin, a drag to the
                    // left excludes those left of it, and no horizontal movement excludes none.
                    if ((m_PointerEndLocalCursor.x > m_PointerStartLocalCursor.x && posInViewCanvas.x > 0)
                        || (m_PointerEndLocalCursor.x < m_PointerStartLocalCursor.x && posInViewCanvas.x < 0))
                    {
                        continue;
                    }
                }
                else if (vertical)
                {
                    if ((m_PointerEndLocalCursor.y > m_PointerStartLocalCursor.y && posInViewCanvas.y > 0)
                        || (m_PointerEndLocalCursor.y < m_PointerStartLocalCursor.y && posInViewCanvas.y < 0))
                    {
                        continue;
                    }
                }

                if (dis2 < closetDistance)
                {
                    closetDistance = dis2;
                    closetChildPos = posInViewCanvas;
                    closetChildValid = true;
                }
            }

            // Example: children at x -120, 30 and 200 with a drag to the right leave only -120,
            // giving +120; a drag to the left gives -30, and with no active children the result is
            // zero.
            return closetChildValid ? -closetChildPos : -closetChildPos2;
        }
    }
}
