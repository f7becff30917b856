// Stand-in for the TouchScript plug-in's TransformGesture (drag, pinch and twist with one or two pointers).
using System;
using System.Collections.Generic;
using TouchScript.Core;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.Gestures.TransformGestures
{
    /// <summary>
    /// One pointer drags; two pointers also pinch (scale) and twist (rotate about the axis facing
    /// the camera). Screen points are projected onto the plane of the object (its RectTransform,
    /// or the plane at its depth in front of the main camera), so DeltaPosition is in world space
    /// and keeps the point under the fingers fixed on the object. The gesture begins when the
    /// pointers have moved more than 0.1 cm; it then raises TransformStarted (and OnTransformStart),
    /// Transformed for each frame with movement, and TransformCompleted when the last pointer lifts.
    /// </summary>
    public class TransformGesture : Gesture, ITransformGesture
    {
        [Flags]
        public enum TransformType
        {
            Translation = 0x1,
            Rotation = 0x2,
            Scaling = 0x4
        }

        public event EventHandler<EventArgs> TransformStarted;
        public event EventHandler<EventArgs> Transformed;
        public event EventHandler<EventArgs> TransformCompleted;

        /// <summary>
        /// Only the start UnityEvent exists here; TouchScript also offers OnTransform and
        /// OnTransformComplete, which this stub neither declares nor invokes.
        /// </summary>
        public GestureEvent OnTransformStart = new GestureEvent();

        /// <summary>
        /// Fixed at 0.1 cm in this stub; TouchScript uses the same default but exposes it as the
        /// settable ScreenTransformThreshold.
        /// </summary>
        private const float screenTransformThreshold = 0.1f;

        private TransformType transformMask = TransformType.Translation | TransformType.Rotation | TransformType.Scaling;
        private Vector3 deltaPosition;
        private float deltaRotation;
        private float deltaScale = 1f;
        private float movedBeforeStart;

        public TransformType TransformMask
        {
            get { return transformMask; }
        }

        public Vector3 DeltaPosition
        {
            get { return deltaPosition; }
        }

        public float DeltaRotation
        {
            get { return deltaRotation; }
        }

        public float DeltaScale
        {
            get { return deltaScale; }
        }

        public Vector3 RotationAxis
        {
            get
            {
                Camera camera = projectionCamera();
                return camera == null ? Vector3.forward : camera.transform.forward;
            }
        }

        protected override void pointersUpdated(IList<Pointer> pointers)
        {
            Vector2 oldA = activePointers[0].PreviousPosition;
            Vector2 newA = activePointers[0].Position;
            Vector2 oldB = oldA;
            Vector2 newB = newA;
            bool two = activePointers.Count > 1;
            if (two)
            {
                oldB = activePointers[1].PreviousPosition;
                newB = activePointers[1].Position;
                // A pointer that did not move this frame keeps its position as the previous one.
                if (!pointers.Contains(activePointers[0]))
                {
                    oldA = newA;
                }
                if (!pointers.Contains(activePointers[1]))
                {
                    oldB = newB;
                }
            }

            Vector2 oldCenter = (oldA + oldB) * 0.5f;
            Vector2 newCenter = (newA + newB) * 0.5f;
            float angle = 0f;
            float scale = 1f;
            if (two)
            {
                Vector2 oldVector = oldB - oldA;
                Vector2 newVector = newB - newA;
                // Here two points more than 0.0001 pixels apart can rotate and scale; TouchScript
                // ignores rotation and scaling while the points are closer than
                // MinScreenPointsDistance, 0.5 cm by default.
                if (oldVector.magnitude > 0.0001f && newVector.magnitude > 0.0001f)
                {
                    angle = (float)(Math.Atan2(newVector.y, newVector.x) - Math.Atan2(oldVector.y, oldVector.x)) * Mathf.Rad2Deg;
                    if (angle > 180f)
                    {
                        angle -= 360f;
                    }
                    else if (angle < -180f)
                    {
                        angle += 360f;
                    }
                    scale = newVector.magnitude / oldVector.magnitude;
                }
            }
            if ((transformMask & TransformType.Rotation) == 0)
            {
                angle = 0f;
            }
            if ((transformMask & TransformType.Scaling) == 0)
            {
                scale = 1f;
            }

            if (State == GestureState.Possible)
            {
                float spread = two ? (newB - newA).magnitude : 0f;
                movedBeforeStart += (newCenter - oldCenter).magnitude + Math.Abs(spread - spread / scale) + Math.Abs(angle) * Mathf.Deg2Rad * spread * 0.5f;
                if (movedBeforeStart < screenTransformThreshold * TouchManagerInstance.Instance.DotsPerCentimeter)
                {
                    return;
                }
                setState(GestureState.Began);
                if (State != GestureState.Began)
                {
                    return;
                }
            }

            Vector3 oldWorld = project(oldCenter);
            Vector3 newWorld = project(newCenter);
            Quaternion rotation = axisAngle(RotationAxis, angle);
            Vector3 position = transform.position;
            Vector3 moved = newWorld + rotation * ((position - oldWorld) * scale);

            deltaPosition = (transformMask & TransformType.Translation) != 0 ? moved - position : Vector3.zero;
            deltaRotation = angle;
            deltaScale = scale;
            if (State == GestureState.Began || State == GestureState.Changed)
            {
                setState(GestureState.Changed);
                if (Transformed != null)
                {
                    Transformed(this, EventArgs.Empty);
                }
            }
        }

        protected override void pointersReleased(IList<Pointer> pointers)
        {
            if (NumPointers > 0)
            {
                return;
            }
            if (State == GestureState.Began || State == GestureState.Changed)
            {
                setState(GestureState.Ended);
            }
            else
            {
                setState(GestureState.Failed);
            }
        }

        protected override void onStateChanged(GestureState newState, GestureState previousState)
        {
            if (newState == GestureState.Began)
            {
                if (TransformStarted != null)
                {
                    TransformStarted(this, EventArgs.Empty);
                }
                OnTransformStart.Invoke(this);
            }
            else if (newState == GestureState.Ended || newState == GestureState.Cancelled)
            {
                if (TransformCompleted != null)
                {
                    TransformCompleted(this, EventArgs.Empty);
                }
            }
        }

        protected override void reset()
        {
            deltaPosition = Vector3.zero;
            deltaRotation = 0f;
            deltaScale = 1f;
            movedBeforeStart = 0f;
        }

        private Camera projectionCamera()
        {
            if (transform is RectTransform)
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    return null;
                }
                return canvas.worldCamera;
            }
            return Camera.main;
        }

        private Vector3 project(Vector2 screenPoint)
        {
            RectTransform rect = transform as RectTransform;
            Camera camera = projectionCamera();
            if (rect != null)
            {
                Vector2 local;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, camera, out local);
                return rect.TransformPoint(new Vector3(local.x, local.y, 0f));
            }
            if (camera == null)
            {
                return new Vector3(screenPoint.x, screenPoint.y, transform.position.z);
            }
            float depth = camera.WorldToScreenPoint(transform.position).z;
            return camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
        }

        private static Quaternion axisAngle(Vector3 axis, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            Vector3 n = axis.normalized;
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }
    }
}
