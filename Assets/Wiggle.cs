/*
 * Rocks a magic cup tile gently about its z axis while enabled, m_Angle degrees to each side,
 * m_Speed swings (radians) per second. PQMagicCup switches it off while the tile is dragged or
 * shown full screen; disabling puts the tile back to the rotation it had when the rocking began.
 */
using UnityEngine;

public class Wiggle : MonoBehaviour
{
    public float m_Angle = 3f;
    public float m_Speed = 6f;

    private Quaternion m_originRotation;
    private float m_startTime;

    void OnEnable()
    {
        m_originRotation = transform.localRotation;
        m_startTime = Time.time;
    }

    void Update()
    {
        float angle = Mathf.Sin((Time.time - m_startTime) * m_Speed) * m_Angle;
        transform.localRotation = m_originRotation * Quaternion.Euler(0, 0, angle);
    }

    void OnDisable()
    {
        transform.localRotation = m_originRotation;
    }
}
