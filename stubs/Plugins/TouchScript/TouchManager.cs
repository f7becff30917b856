// Stand-in for the TouchScript plug-in's TouchManager, ITouchManager and PointerEventArgs (see stubs/Plugins).
using System;
using System.Collections.Generic;
using TouchScript.Core;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript
{
    /// <summary>
    /// Entry point of TouchScript. Instance is the single TouchManagerInstance, made on first access.
    /// </summary>
    public sealed class TouchManager : MonoBehaviour
    {
        public static ITouchManager Instance
        {
            get { return TouchManagerInstance.Instance; }
        }
    }

    public interface ITouchManager
    {
        event EventHandler<PointerEventArgs> PointersAdded;
        event EventHandler<PointerEventArgs> PointersUpdated;
        event EventHandler<PointerEventArgs> PointersRemoved;
        event EventHandler<PointerEventArgs> PointersCancelled;
    }

    public class PointerEventArgs : EventArgs
    {
        public IList<Pointer> Pointers { get; private set; }

        public PointerEventArgs(IList<Pointer> pointers)
        {
            Pointers = pointers;
        }
    }
}
