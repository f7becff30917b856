/*
 * Start runs as a coroutine that waits Delay seconds, or skips the wait when Delay is zero, then
 * destroys the whole GameObject.
 */
using System.Collections;
using UnityEngine;

namespace TouchScript.Examples
{
    /// <summary>
    /// Small script which destroys itself after a specified delay.
    /// </summary>
    public class KillMe : MonoBehaviour
    {
        public float Delay = 1f;

        private IEnumerator Start()
        {
            if (Delay != 0) yield return new WaitForSeconds(Delay);
            Destroy(gameObject);
        }
    }
}
