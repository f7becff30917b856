/*
 * TouchScript contracts. A gesture delegate filters pointers and begin and simultaneity decisions,
 * and a display device reports DPI and native resolution. Transform gestures expose per-frame
 * deltas through events, and raycast hits carry UI sorting data. Input sources are updated each
 * frame and can cancel pointers. Pointers expose id, type, buttons, positions and cached hit data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TouchScript
{
    public interface IDebuggable
    {
        bool DebugMode { get; set; }
    }

    public interface IGestureDelegate
    {
        /// <summary>
        /// Returning false from a method vetoes it: the pointer is not given to the gesture, the
        /// gesture does not begin, or the two gestures do not run together.
        /// </summary>
        bool ShouldReceivePointer(TouchScript.Gestures.Gesture gesture, TouchScript.Pointers.Pointer pointer);
        bool ShouldBegin(TouchScript.Gestures.Gesture gesture);
        bool ShouldRecognizeSimultaneously(TouchScript.Gestures.Gesture first, TouchScript.Gestures.Gesture second);
    }

    public interface IGestureManager
    {
        IGestureDelegate GlobalGestureDelegate { get; set; }
    }
}

namespace TouchScript.Devices.Display
{
    public interface IDisplayDevice
    {
        string Name { get; }
        float DPI { get; }
        float NativeDPI { get; }
        Vector2 NativeResolution { get; }
        void UpdateDPI();
    }
}

namespace TouchScript.Gestures.TransformGestures
{
    public interface ITransformGesture
    {
        event EventHandler<EventArgs> TransformStarted;
        event EventHandler<EventArgs> Transformed;
        event EventHandler<EventArgs> TransformCompleted;
        /// <summary>
        /// Only the transform kinds in this mask produce deltas.
        /// </summary>
        TransformGesture.TransformType TransformMask { get; }
        Vector3 DeltaPosition { get; }
        float DeltaRotation { get; }
        float DeltaScale { get; }
        Vector3 RotationAxis { get; }
    }
}

namespace TouchScript.Hit
{
    /// <summary>
    /// Discard is separate from Miss; the value is 3.
    /// </summary>
    public enum HitResult : int
    {
        Hit = 1,
        Miss = 2,
        Discard = 3
    }

    /// <summary>
    /// Depth and sorting layer and order are kept with the hit so that several UI hits can be
    /// ranked.
    /// </summary>
    public struct RaycastHitUI
    {
        public Transform Target;
        public BaseRaycaster Raycaster;
        public int GraphicIndex;
        public int Depth;
        public int SortingLayer;
        public int SortingOrder;
        public Graphic Graphic;
        public Vector3 WorldPosition;
        public Vector3 WorldNormal;
        public float Distance;
    }
}

namespace TouchScript.InputSources
{
    public interface ICoordinatesRemapper
    {
        /// <summary>
        /// Converts raw input coordinates before they become pointer positions.
        /// </summary>
        Vector2 Remap(Vector2 input);
    }

    /// <summary>
    /// UpdateInput returns a bool each frame. CancelPointer's shouldReturn flag selects whether the
    /// cancelled pointer is returned to the source.
    /// </summary>
    public interface IInputSource : INTERNAL_IInputSource
    {
        ICoordinatesRemapper CoordinatesRemapper { get; set; }
        bool UpdateInput();
        void UpdateResolution();
        bool CancelPointer(TouchScript.Pointers.Pointer pointer, bool shouldReturn);
    }

    /// <summary>
    /// The internal discard hook is split into its own interface, so it is reachable only through
    /// an explicit cast.
    /// </summary>
    public interface INTERNAL_IInputSource
    {
        void INTERNAL_DiscardPointer(TouchScript.Pointers.Pointer pointer);
    }

    public delegate void PointerDelegate(TouchScript.Pointers.Pointer pointer);
}

namespace TouchScript.Layers
{
    public interface ILayerDelegate
    {
        bool ShouldReceivePointer(TouchLayer layer, TouchScript.Pointers.IPointer pointer);
    }
}

namespace TouchScript.Pointers
{
    /// <summary>
    /// Position is settable, while PreviousPosition is read-only and tracks the prior value.
    /// </summary>
    public interface IPointer
    {
        int Id { get; }
        Pointer.PointerType Type { get; }
        Pointer.PointerButtonState Buttons { get; }
        TouchScript.InputSources.IInputSource InputSource { get; }
        Vector2 Position { get; set; }
        Vector2 PreviousPosition { get; }
        uint Flags { get; }
        /// <summary>
        /// Hit data is cached, and passing true forces it to be calculated again.
        /// </summary>
        TouchScript.Hit.HitData GetOverData(bool forceRecalculate = false);
    }
}
