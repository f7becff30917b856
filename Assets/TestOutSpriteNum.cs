/*
 * Logs the name of this object's current sprite every frame, if it has a SpriteRenderer.
 */
using UnityEngine;

public class TestOutSpriteNum : MonoBehaviour {

    private SpriteRenderer spriteRenderer;
	// Use this for initialization
	void Start ()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (spriteRenderer)
        {
            Debug.Log("sprite 名字：" + spriteRenderer.sprite.name);
        }
    }
}
