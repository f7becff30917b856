/*
 * Sets the 2D collider's size to the RectTransform's size once at Start, so both cover the same
 * rectangle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContentPage : MonoBehaviour
{
    private RectTransform rectTransform;
    private BoxCollider2D boxCollider2D;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        boxCollider2D = GetComponent<BoxCollider2D>();

        boxCollider2D.size = rectTransform.sizeDelta;
    }
}
