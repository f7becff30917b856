using LordeTra.Phone;
using UnityEngine;
using UnityEngine.UI;

public class FlowTheUIShip : MonoBehaviour
{
    public RectTransform uiShipTrans;
    public Camera _camera;
    private Vector2 uiShipPos;
    void Update()
    {
        if (uiShipTrans)
        {
            float cur_wh = 1f;
#if UNITY_EDITOR
            cur_wh = 1920.0f / Screen.width;
#else
            cur_wh = 3840.0f / Screen.width;
#endif
            uiShipPos = uiShipTrans.anchoredPosition / cur_wh;
            transform.position = _camera.ScreenToWorldPoint(uiShipPos);
        }
    }
}
