/*
 * Forwards animation events to the assigned HockeyController, and does nothing when none is set.
 */
using UnityEngine;

public class HockeyEvents : MonoBehaviour {

	public HockeyController hockeyController;

	public void HockeyCenterFinished() {

		if (hockeyController) {
			hockeyController.OnHockeyCenterFinshied();
		}
	}

	public void HockeyGoalFinished() {
		if (hockeyController) {
			hockeyController.OnHockeyGoalFinished();
		}
	}
}
