/*
 * A Dictionary that Unity fills from two serialized parallel lists, rebuilding itself from keys
 * and values after each deserialize. OnBeforeSerialize is empty, so entries added at runtime are
 * not written back to the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LordeTra.Phone
{
    [System.Serializable]
    public class PQSerializeDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        protected List<TKey> keys;
        [SerializeField]
        protected List<TValue> values;
        public void OnBeforeSerialize()
        {
        }

        public virtual void OnAfterDeserialize()
        {
            this.Clear();
            // Entries pair up by position, and surplus items in the longer list are dropped. A
            // duplicate key makes Add throw, and null lists throw as well.
            var count = Math.Min(keys.Count, values.Count);
            for (var i = 0; i < count; ++i)
            {
                this.Add(keys[i], values[i]);
            }
        }
    }

    [System.Serializable]
    public class PQIntTex2DDictionary : PQSerializeDictionary<int, Texture2D>
    {
        /// <summary>
        /// When useIndex is set, keys are ignored and each texture is stored under its list
        /// position. For example, 3 textures get keys 0, 1 and 2.
        /// </summary>
        public bool useIndex = false;
        public override void OnAfterDeserialize()
        {
            this.Clear();
            // In index mode the count follows values alone, so a short or empty keys list does not
            // matter.
            var count = useIndex ? values.Count : Math.Min(keys.Count, values.Count);
            if (useIndex) {
                for (var i = 0; i < count; ++i)
                {
                    this.Add(i, values[i]);
                }
            }
            else {
                for (var i = 0; i < count; ++i)
                {
                    this.Add(keys[i], values[i]);
                }
            }
            

        }
    }
}
