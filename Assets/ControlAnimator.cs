/*
 * Caches the required Animator on Start and sets the loop direction to Forward; Update reads the
 * controller's first animation clip each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ControlAnimator : MonoBehaviour 
{
    //Animator 组件
    private Animator m_animatorComp;


    public int m_ControlLayer;

    public enum AnimationLoopDirect
    { 
        Forward,
        Back
    } 

    private AnimationLoopDirect m_playDirect;
     
    void Start () 
	{
        m_playDirect = AnimationLoopDirect.Forward;

        m_animatorComp = this.GetComponent<Animator>();
    }

	void Update () {
        AnimationClip clips=m_animatorComp.runtimeAnimatorController.animationClips[0];
    }
}
