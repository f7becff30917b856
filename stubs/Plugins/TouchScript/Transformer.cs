// Stand-in for the TouchScript plug-in's Transformer behaviour.
using System;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;

namespace TouchScript.Behaviors
{
    /// <summary>
    /// While enabled, applies every Transformed frame of the transform gestures on its object to
    /// the object's transform: moves by DeltaPosition, turns by DeltaRotation about RotationAxis
    /// and multiplies the local scale by DeltaScale, each only if the gesture's TransformMask has it.
    /// </summary>
    public class Transformer : MonoBehaviour
    {
        private TransformGesture[] gestures = new TransformGesture[0];

        private void OnEnable()
        {
            gestures = GetComponents<TransformGesture>();
            for (int i = 0; i < gestures.Length; i++)
            {
                gestures[i].Transformed += transformedHandler;
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < gestures.Length; i++)
            {
                gestures[i].Transformed -= transformedHandler;
            }
        }

        private void transformedHandler(object sender, EventArgs e)
        {
            ITransformGesture gesture = (ITransformGesture)sender;
            TransformGesture.TransformType mask = gesture.TransformMask;
            if ((mask & TransformGesture.TransformType.Scaling) != 0 && gesture.DeltaScale != 1f)
            {
                transform.localScale *= gesture.DeltaScale;
            }
            if ((mask & TransformGesture.TransformType.Rotation) != 0 && gesture.DeltaRotation != 0f)
            {
                double half = gesture.DeltaRotation * Math.PI / 360.0;
                float s = (float)Math.Sin(half);
                Vector3 n = gesture.RotationAxis.normalized;
                transform.rotation = new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half)) * transform.rotation;
            }
            if ((mask & TransformGesture.TransformType.Translation) != 0)
            {
                transform.position += gesture.DeltaPosition;
            }
        }
    }
}
