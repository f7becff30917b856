/*
 * Controls the puck's look, sound and speed. Every collision restarts the hit sound and switches
 * to the highlighted sprite. Update returns to the normal sprite once highlightInternal seconds
 * have passed, and keeps the rigidbody's speed between 16 and 300.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeTra;
public class HockeyPuckController : MonoBehaviour
{
    public float MaxSpeed = 40.0f;
    public float speedAspect = 1.0f;
    Rigidbody2D rigidbody2D;
    Vector2 dir;
    Vector2 finalVec;

    public Sprite normalPuck;
    public Sprite highPuck;
    Image puckImage;

    public float highlightInternal=0.5f;
    float highToNormalTime;
    public HockeyController hockeyController;

    Vector2 dirSpeed;
    public AudioSource audioSource;
    // Use this for initialization
    void Start()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        puckImage = GetComponent<Image>();
        highToNormalTime = 0;
        
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        audioSource.time = 0;
        audioSource.Play();

        ChangePuckState(true);
    }


    /// <summary>
    /// 改变钢球外壳为高亮
    /// </summary>
    public void ChangePuckState(bool high)
    {
        if (high)
        {
            highToNormalTime = Time.time;
            puckImage.sprite = highPuck;
        }
    }

    public void ClampAspect(float value)
    {
        // Keeps the factor within 1 to 3; for example, 5 becomes 3 and 0.5 becomes 1.
        speedAspect = Mathf.Clamp(value, 1, 3);
    }

    // Update is called once per frame
    void Update()
    {
        if (puckImage.sprite != normalPuck) {
			if (Time.time - highToNormalTime >= highlightInternal) {
				puckImage.sprite = normalPuck;
			}
			
		}

		if (rigidbody2D) {
			if (rigidbody2D.velocity.magnitude <= 16f) {
				// A speed at or below 16 is raised to 16 in the same direction. A zero velocity
				// normalizes to zero, so a puck at rest stays at rest.
				rigidbody2D.velocity = (rigidbody2D.velocity).normalized * 16f;
			} else if (rigidbody2D.velocity.magnitude > 300) {
				rigidbody2D.velocity = (rigidbody2D.velocity).normalized * 300;
			}
		}

    }
}
