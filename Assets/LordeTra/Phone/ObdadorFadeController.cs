/*
 * Plays the assigned closing animation on request, and does nothing when none is assigned.
 */
using UnityEngine;

namespace LordeTra.Phone
{
	public class ObdadorFadeController : MonoBehaviour {

		public Animation endAnimation;
		public void AwakePlayEnd(){
			if(endAnimation){
				Debug.Log("播放黑色背景");
				endAnimation.Play();
			}
		}
	}
}
