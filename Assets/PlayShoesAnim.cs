/*
 * Shows a shoe animation overlay by copying sprites from SpriteRenderers onto two UI Images every
 * frame. A caller sets the shoe type, side and glow position. StartRendering then shows this
 * object, pauses ocean updates and hides the other canvas. StopRendering restores the default
 * sprites, clears type and side, hides this object and resumes the ocean. Update runs only while
 * the object is active, so the copying stops with StopRendering.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayShoesAnim : MonoBehaviour
{
    public Sprite spriteDefault;
    
    public SpriteRenderer shoseGlow;
    public SpriteRenderer shoesClimacoLeft_SpriteRenderer;
    public SpriteRenderer shoesClimacoRight_SpriteRenderer;
    public SpriteRenderer shoesRosheLeft_SpriteRenderer;
    public SpriteRenderer shoesRosheRight_SpriteRenderer;

    public RectTransform shoesGlow_RectTransform;
    public RectTransform shoesAnim_RectTransform;
    public Animator animatorShoesGlow;
    public Animator animatorShoesCL;
    public Animator animatorShoesCR;
    public Animator animatorShoesRL;
    public Animator animatorShoesRR;

    public Image imgShoesGlow;
    public Image imgShoesAnim;
    public GameObject canvas;
    public Transform imageGlowrTransform;
    public Transform imageAnimTransform;

    public ObjectType shoesType = ObjectType.UNKNOWN;
    /// <summary>
    /// -1 means no side is set. Update treats 0 as left and 1 as right, and leaves the animation
    /// image unchanged for any other value.
    /// </summary>
    public int left_right = -1;
    /// <summary>
    /// NonSerialized keeps these offsets, ±463 on x, fixed in code so scene data cannot override
    /// them.
    /// </summary>
    [System.NonSerialized]
    public Vector2 pointL = new Vector2(-463, 0);
    [System.NonSerialized]
    public Vector2 pointR = new Vector2(463, 0);


    void Start()
    {

    }

    public void StartRendering()
    {
        if (!gameObject.activeSelf)
        {
            // Activates the object with this component's enabled state. m_UpdateOcean is set false
            // only on the change from inactive to active, so repeated calls do nothing more.
            gameObject.SetActive(enabled);
            ResourceMgr._Instance.m_UpdateOcean = false;
        }
        if (canvas.activeSelf)
        {
            canvas.SetActive(false);
        }
    }

    public void StopRendering()
    {
        // Sprites are reset only when a type or side was set, so a second call skips the reset.
        if (shoesType != ObjectType.UNKNOWN || left_right != -1)
        {
            shoseGlow.sprite = spriteDefault;
            shoesClimacoLeft_SpriteRenderer.sprite = spriteDefault;
            shoesClimacoRight_SpriteRenderer.sprite = spriteDefault;
            shoesRosheLeft_SpriteRenderer.sprite = spriteDefault;
            shoesRosheRight_SpriteRenderer.sprite = spriteDefault;
            imgShoesGlow.sprite = spriteDefault;
            imgShoesAnim.sprite = spriteDefault;
            shoesType = ObjectType.UNKNOWN;
            left_right = -1;
        }

        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            ResourceMgr._Instance.m_UpdateOcean = true;
        }
        if (!canvas.activeSelf)
        {
            canvas.SetActive(true);
        }

    }

    public void setType(ObjectType type)
    {
        shoesType = type;
    }

    public void setLeftOrRight(int lr)
    {
        left_right = lr;
    }

    public void setPosition(Vector2 v1)
    {
        shoesGlow_RectTransform.anchoredPosition = v1;
    }

    void Update()
    {
        // SHOE_IXROVEL reads the Roshe renderers and SHOE_1 reads the Climaco ones. Any other
        // type copies nothing, so the Images keep their last sprites.
        if (shoesType == ObjectType.SHOE_IXROVEL)
        {
            imgShoesGlow.sprite = shoseGlow.sprite;
            if (left_right == 0)
            {
                imgShoesAnim.sprite = shoesRosheLeft_SpriteRenderer.sprite;
                shoesAnim_RectTransform.anchoredPosition = pointL;
            }
            else if (left_right == 1)
            {
                imgShoesAnim.sprite = shoesRosheRight_SpriteRenderer.sprite;
                shoesAnim_RectTransform.anchoredPosition = pointR;
            }
        }
        else if (shoesType == ObjectType.SHOE_1)
        {
            imgShoesGlow.sprite = shoseGlow.sprite;
            if (left_right == 0)
            {
                imgShoesAnim.sprite = shoesClimacoLeft_SpriteRenderer.sprite;
                shoesAnim_RectTransform.anchoredPosition = pointL;
            }
            else if (left_right == 1)
            {
                imgShoesAnim.sprite = shoesClimacoRight_SpriteRenderer.sprite;
                shoesAnim_RectTransform.anchoredPosition = pointR;
            }
        }
    }
}
