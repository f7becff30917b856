// Stand-in for the TouchScript plug-in's Pointer (one finger or the mouse, as TouchScript tracks it).
using System;
using TouchScript.Core;
using TouchScript.Hit;
using TouchScript.InputSources;
using UnityEngine;

namespace TouchScript.Pointers
{
    public class Pointer : IPointer
    {
        public enum PointerType
        {
            Touch = 1,
            Mouse = 2
        }

        [Flags]
        public enum PointerButtonState
        {
            Nothing = 0,
            FirstButtonPressed = 1 << 0,
            FirstButtonDown = 1 << 11,
            FirstButtonUp = 1 << 12
        }

        private Vector2 position;
        private bool overDataIsDirty = true;
        private HitData overData;

        public int Id { get; private set; }
        public PointerType Type { get; private set; }
        public PointerButtonState Buttons { get; internal set; }
        public IInputSource InputSource { get; private set; }
        public Vector2 PreviousPosition { get; private set; }
        /// <summary>
        /// Nothing in this stub assigns Flags, so it stays 0 for every pointer. TouchScript's input
        /// sources set flags on their pointers, for example on a pointer that is returned after a
        /// cancel.
        /// </summary>
        public uint Flags { get; private set; }

        /// <summary>
        /// Setting it keeps the old value as PreviousPosition.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set
            {
                PreviousPosition = position;
                position = value;
                overDataIsDirty = true;
            }
        }

        public Pointer(IInputSource input, PointerType type)
        {
            InputSource = input;
            Type = type;
            Id = -1;
        }

        /// <summary>
        /// What the pointer is over, from TouchManager's layers; kept until the pointer moves.
        /// </summary>
        public HitData GetOverData(bool forceRecalculate = false)
        {
            if (overDataIsDirty || forceRecalculate)
            {
                overData = TouchManagerInstance.Instance.INTERNAL_GetHitData(this);
                overDataIsDirty = false;
            }
            return overData;
        }

        internal void INTERNAL_Init(int id)
        {
            Id = id;
            PreviousPosition = position;
        }

        public override string ToString()
        {
            return string.Format("(Pointer type: {0}, id: {1}, position: {2})", Type, Id, Position);
        }
    }
}
