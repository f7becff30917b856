/*
 * Starts hidden; ShowHide toggles the object and resets Content's local position to zero, so the
 * list reopens at its start.
 */
using UnityEngine;
using UnityEngine.UI;



    public class ExamplesList : MonoBehaviour {

        public RectTransform Content;

        private void Start() {
            gameObject.SetActive(false);
        }

        public void ShowHide() {
            gameObject.SetActive(!gameObject.activeSelf);
            Content.localPosition = Vector3.zero;
        }
    }
