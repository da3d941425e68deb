using System;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Turns the pointer (mouse or first touch) over this object's BoxCollider2D into touch
    /// callbacks with the point in this object's local space: began when it goes down on the
    /// collider, moved while it moves, ended when it goes up, and long-pressed once when it stays
    /// still for longPressTime seconds.
    /// </summary>
    public class TouchSimulator : MonoBehaviour
    {
        public float longPressTime = 0.5f;
        /// <summary>Local distance the pointer may move and still count as still.</summary>
        public float longPressTolerance = 0.2f;

        private Action<Vector2> _onBegan;
        private Action<Vector2> _onMoved;
        private Action<Vector2> _onEnded;
        private Action<Vector2> _onLongPressed;

        private bool _touching;
        private bool _longPressSent;
        private float _downTime;
        private Vector2 _downPoint;
        private Vector2 _lastPoint;

        public void RegisterEventHandler(Action<Vector2> onBegan, Action<Vector2> onMoved, Action<Vector2> onEnded, Action<Vector2> onLongPressed)
        {
            _onBegan = onBegan;
            _onMoved = onMoved;
            _onEnded = onEnded;
            _onLongPressed = onLongPressed;
        }

        /// <summary>Drops the touch in progress; sendEnded first reports it as ended.</summary>
        public void CancelTouch(bool sendEnded)
        {
            if (_touching && sendEnded && _onEnded != null)
            {
                _onEnded(_lastPoint);
            }
            _touching = false;
        }

        void Update()
        {
            bool down;
            bool held;
            bool up;
            Vector3 screen;
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                down = touch.phase == TouchPhase.Began;
                up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                held = !down && !up;
                screen = touch.position;
            }
            else
            {
                down = Input.GetMouseButtonDown(0);
                up = Input.GetMouseButtonUp(0);
                held = Input.GetMouseButton(0);
                screen = Input.mousePosition;
            }
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            Vector2 point = transform.InverseTransformPoint(cam.ScreenToWorldPoint(screen));
            if (down)
            {
                if (!OnCollider(point))
                {
                    return;
                }
                _touching = true;
                _longPressSent = false;
                _downTime = Time.time;
                _downPoint = point;
                _lastPoint = point;
                if (_onBegan != null)
                {
                    _onBegan(point);
                }
                return;
            }
            if (!_touching)
            {
                return;
            }
            if (up)
            {
                _touching = false;
                _lastPoint = point;
                if (_onEnded != null)
                {
                    _onEnded(point);
                }
                return;
            }
            if (!held)
            {
                return;
            }
            if (point != _lastPoint)
            {
                _lastPoint = point;
                if (_onMoved != null)
                {
                    _onMoved(point);
                }
            }
            if (!_longPressSent && Time.time - _downTime >= longPressTime && (point - _downPoint).magnitude <= longPressTolerance)
            {
                _longPressSent = true;
                if (_onLongPressed != null)
                {
                    _onLongPressed(point);
                }
            }
        }

        private bool OnCollider(Vector2 localPoint)
        {
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            if (box == null)
            {
                return true;
            }
            Vector2 d = localPoint - box.offset;
            return Mathf.Abs(d.x) <= box.size.x * 0.5f && Mathf.Abs(d.y) <= box.size.y * 0.5f;
        }
    }
}
