/*
 * The window-message hook of the main camera. AppContainerControl enables it while the dock is in
 * edit mode (an outside app may be added) and disables it again on leaving that mode. On the
 * table's Windows host it hooks the player window's messages; that API is not on this machine, so
 * only the enabled state is kept.
 */
using UnityEngine;

public class UnityHookMsg : MonoBehaviour
{
}
