/*
 * Keeps elements alongside the time each was added and returns the ones added after a given time,
 * oldest first. Add stamps with Time.unscaledTime unless a time is given. The lookups scan
 * backwards from the newest entry and stop at the first stamp that is not later than the limit, so
 * they rely on entries being added in non-decreasing time order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Utils
{
    internal sealed class TimedSequence<T>
    {
        /// <summary>
        /// points[i] and timestamps[i] describe one entry; Add and Clear always change both lists
        /// together to keep the indexes aligned.
        /// </summary>
        private List<T> points = new List<T>();
        private List<float> timestamps = new List<float>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimedSequence()
        {
        }

        /// <summary>
        /// 添加一个元素
        /// </summary>
        /// <param name="element">元素</param>
        public void Add(T element)
        {
            Add(element, Time.unscaledTime);
        }

        /// <summary>
        /// 添加一个带有时间标志的元素
        /// </summary>
        /// <param name="element">元素</param>
        /// <param name="time">The time the element was added.</param>
        public void Add(T element, float time)
        {
            points.Add(element);
            timestamps.Add(time);
        }

        /// <summary>
        /// 清除元素的同时，清除时间戳
        /// </summary>
        public void Clear()
        {
            points.Clear();
            timestamps.Clear();
        }

        /// <summary>
        /// 找到在指定时间点之后的所有元素
        /// </summary>
        /// <param name="time">时间点</param>
        /// <returns>IList(IList)</returns>
        public IList<T> FindElementsLaterThan(float time)
        {
            // Example: with stamps 1, 2, 3, 4 and time 2.5, the scan takes 4 and 3, stops at 2,
            // and Reverse returns [3, 4]; an equal stamp does not count as later.
            List<T> result = new List<T>();
            for (int i = points.Count - 1; i >= 0; i--)
            {
                if (timestamps[i] > time)
                {
                    result.Add(points[i]);
                }
                else
                {
                    break;
                }
            }

            result.Reverse();

            return result;
        }

        /// <summary>
        /// Finds all the elements added after specific time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="lastTime">The last time of a found element added into result.</param>
        /// <returns></returns>
        public IList<T> FindElementsLaterThan(float time, out float lastTime)
        {
            List<T> result = new List<T>();
            int i = points.Count - 1;
            for (; i >= 0; i--)
            {
                if (timestamps[i] > time)
                {
                    result.Add(points[i]);
                }
                else
                {
                    break;
                }
            }

            result.Reverse();

            // After the scan, i is the index of the first stamp not later than time, or -1, so
            // timestamps[i + 1] is the oldest returned stamp (3 in that example); when nothing is
            // found, lastTime equals time.
            if (i < points.Count - 1)
            {
                lastTime = timestamps[i + 1];
            }
            else
            {
                lastTime = time;
            }

            return result;
        }

        /// <summary>
        /// Finds the elements later that a time and satisfying a predicate.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="predicate">if set to <c>true</c> [predicate].</param>
        /// <returns></returns>
        public IList<T> FindElementsLaterThan(float time, Predicate<T> predicate)
        {
            List<T> result = new List<T>();
            for (int i = points.Count - 1; i >= 0; i--)
            {
                if (timestamps[i] > time)
                {
                    // The predicate only filters; an element that fails it does not end the scan,
                    // only an old stamp does.
                    if (predicate(points[i]))
                    {
                        result.Add(points[i]);
                    }
                }
                else
                {
                    break;
                }
            }

            result.Reverse();

            return result;
        }
    }
}
