/*
 * Drives an Animator from the keyboard for testing: Z replays the ShoesEffect state on layer 0
 * from its start, and X evaluates the animator with a zero time step.
 */
using UnityEngine;

public class test : MonoBehaviour
{
    public Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Z))
        {
            Debug.Log("Z");
            anim.Play("ShoesEffect", 0, 0);
        }
        else if(Input.GetKeyDown(KeyCode.X))
        {
            Debug.Log("X");
            anim.Update(0);
        }
    }
}
