// The host's input (for host/Program.cs and the tests): a click on a named object, a drag across the screen
// and typing into an InputField, delivered to the UI's pointer handlers as a player's finger would; Input
// sees the pointer frame by frame during a drag.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EngineHost
{
    public static class InputFeed
    {
        /// <summary>Moves a drag makes between pressing and lifting, a frame each.</summary>
        private const int DragMoves = 5;

        /// <summary>Screen pixels the pointer must travel before a drag begins.</summary>
        private const float DragThreshold = 10f;

        /// <summary>
        /// Presses and lifts on the active object of that name or path (one on the screen, if the first found is off it): pointer enter, down, up, click and exit
        /// go to the object or its nearest parent that handles each (a Button's onClick, a Toggle's flip).
        /// Without an active object of that name, the button (toggle ...) whose label shows that text, as a
        /// player picks it among its copies. False if no such active object or nothing handled the press or click.
        /// </summary>
        public static bool Click(string nameOrPath)
        {
            GameObject target = GameObject.Find(nameOrPath);
            if (target != null && Objects.OutOfView(target.transform)) target = InView(nameOrPath);
            target = target ?? Labelled(nameOrPath);
            if (target == null) return false;
            PointerEventData data = NewPointer(ScreenPointOf(target));
            data.pointerPressRaycast = data.pointerCurrentRaycast = new RaycastResult
            {
                gameObject = target,
                eventCamera = EventCameraOf(target)
            };
            ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            GameObject pressed = Press(data, target);
            GameObject clicked = Release(data, target);
            ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(target, h => h.OnPointerExit(data));
            return pressed != null || clicked != null;
        }

        /// <summary>
        /// Presses at (x1, y1), moves to (x2, y2) in a few steps and lifts, running a frame at each step, with
        /// Input's mouse and touch following. The UI object under the pointer gets pointer down and up and its
        /// nearest drag handler gets initialize, begin, drag and end; a drag that goes to another object than
        /// the press takes the press away (no click). False if nothing under the pointer handled anything.
        /// </summary>
        public static bool Drag(float x1, float y1, float x2, float y2)
        {
            Vector2 from = new Vector2(x1, y1);
            Vector2 to = new Vector2(x2, y2);
            PointerEventData data = NewPointer(from);
            RaycastResult hit = TopmostAt(from);
            data.pointerPressRaycast = data.pointerCurrentRaycast = hit;
            GameObject over = hit.gameObject;
            bool handled = false;

            Input.SetPointer(from, TouchPhase.Began, Vector2.zero);
            if (over != null)
            {
                ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(over, h => h.OnPointerEnter(data));
                handled = Press(data, over) != null;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (data.pointerDrag != null)
                    ExecuteEvents.Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
            }
            Frames.Run(1);

            Vector2 last = from;
            for (int i = 1; i <= DragMoves; i++)
            {
                Vector2 point = Vector2.Lerp(from, to, (float)i / DragMoves);
                data.delta = point - last;
                data.position = point;
                last = point;
                data.pointerCurrentRaycast = TopmostAt(point);
                Input.SetPointer(point, TouchPhase.Moved, data.delta);
                if (data.pointerDrag != null && !data.dragging && (point - data.pressPosition).magnitude >= DragThreshold)
                {
                    ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    data.dragging = true;
                    handled = true;
                    if (data.pointerPress != null && data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                    }
                }
                if (data.dragging)
                    ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                Frames.Run(1);
            }

            Input.SetPointer(to, TouchPhase.Ended, Vector2.zero);
            data.delta = Vector2.zero;
            GameObject under = data.pointerCurrentRaycast.gameObject;
            handled |= Release(data, under) != null;
            if (data.dragging)
            {
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                data.dragging = false;
            }
            if (over != null)
                ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(over, h => h.OnPointerExit(data));
            Frames.Run(1);
            Input.ClearPointer();
            return handled;
        }

        /// <summary>
        /// Types the text into the InputField of the active object of that name or path, as a player who
        /// taps the field (which selects its text), types and leaves it: onValueChanged on each change,
        /// onEndEdit at the end. False if there is no such active, interactable field.
        /// </summary>
        public static bool Type(string nameOrPath, string text)
        {
            GameObject target = GameObject.Find(nameOrPath);
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null || !field.IsActive()) return false;
            return field.TypeText(text);
        }

        // The first active Text showing the label whose object or a parent takes clicks.
        /// <summary>The active object of that name or path that lies on the screen, as a player picks it among its copies.</summary>
        private static GameObject InView(string nameOrPath)
        {
            string[] parts = nameOrPath.Split(new[] { '/' }, 2);
            foreach (GameObject go in Objects.Active())
            {
                Transform t = go.name != parts[0] ? null : parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy && !Objects.OutOfView(t)) return t.gameObject;
            }
            return null;
        }

        private static GameObject Labelled(string label)
        {
            foreach (GameObject go in Objects.Active())
            {
                Text text = go.GetComponent<Text>();
                if (text != null && text.text == label && ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) != null) return go;
            }
            return null;
        }

        private static PointerEventData NewPointer(Vector2 position)
        {
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = position,
                pressPosition = position
            };
        }

        /// <summary>Pointer down on the object's nearest press handler (or click handler, if none handles the press).</summary>
        private static GameObject Press(PointerEventData data, GameObject over)
        {
            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            data.pointerPress = pressed;
            data.eligibleForClick = true;
            return pressed;
        }

        /// <summary>Pointer up on the pressed object, then a click if the object under the pointer leads to the
        /// same click handler; returns the object that got the click.</summary>
        private static GameObject Release(PointerEventData data, GameObject under)
        {
            GameObject pressed = data.pointerPress;
            if (pressed == null) return null;
            ExecuteEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
            GameObject clicked = null;
            if (data.eligibleForClick && ExecuteEvents.GetEventHandler<IPointerClickHandler>(under) == pressed
                && ExecuteEvents.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data)))
                clicked = pressed;
            data.pointerPress = null;
            data.eligibleForClick = false;
            return clicked;
        }

        private static RaycastResult TopmostAt(Vector2 point)
        {
            List<RaycastResult> hits = UIHitTest.RaycastEverything(point);
            return hits.Count > 0 ? hits[0] : new RaycastResult();
        }

        private static Camera EventCameraOf(GameObject target)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>();
            return canvas == null ? null : canvas.eventCamera;
        }

        /// <summary>The screen point at the centre of the object's rect (of its position, if it has no rect).</summary>
        private static Vector2 ScreenPointOf(GameObject target)
        {
            RectTransform rect = target.transform as RectTransform;
            Vector3 world = rect != null ? rect.TransformPoint(rect.rect.center) : target.transform.position;
            Canvas canvas = target.GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                canvas.rootCanvas.FitToScreen();
                Camera camera = canvas.eventCamera;
                return camera == null ? new Vector2(world.x, world.y) : (Vector2)camera.WorldToScreenPoint(world);
            }
            Camera main = Camera.main;
            return main == null ? new Vector2(world.x, world.y) : (Vector2)main.WorldToScreenPoint(world);
        }
    }
}
