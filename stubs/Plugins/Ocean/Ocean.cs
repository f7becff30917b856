// Stand-in for the Ocean water asset's Ocean component: a water surface computed from position and time.
using UnityEngine;

/// <summary>
/// The surface is a sum of four sine waves over x/z that move with Time.time: height is scale
/// times the sum (plus the ocean's own y), and the choppy sideways shift along x is choppy_scale
/// times the matching cosine sum. Singleton is the live ocean; canCheckBuoyancyNow[0] is 1 while
/// it is enabled, since the surface can always be sampled.
/// </summary>
public class Ocean : MonoBehaviour
{
    public static Ocean Singleton;

    public Material material;
    public Transform sun;
    public Transform player;
    public float scale = 1f;
    public float speed = 0.7f;
    public float choppy_scale = 2f;
    public int[] canCheckBuoyancyNow = new int[1];

    // Direction x, direction z, wavelength, relative amplitude of each wave.
    private static readonly float[,] waves =
    {
        { 1f, 0f, 60f, 0.5f },
        { 0.8f, 0.6f, 31f, 0.25f },
        { -0.3f, 0.95f, 17f, 0.15f },
        { 0.6f, -0.8f, 9f, 0.1f }
    };

    private void Awake()
    {
        Singleton = this;
    }

    private void OnEnable()
    {
        canCheckBuoyancyNow[0] = 1;
    }

    private void OnDisable()
    {
        canCheckBuoyancyNow[0] = 0;
    }

    private void OnDestroy()
    {
        if (Singleton == this)
        {
            Singleton = null;
        }
    }

    public float GetWaterHeightAtLocation2(float x, float z)
    {
        float sum = 0f;
        for (int i = 0; i < waves.GetLength(0); i++)
        {
            sum += waves[i, 3] * Mathf.Sin(phase(i, x, z));
        }
        return transform.position.y + scale * sum;
    }

    public float GetChoppyAtLocation2(float x, float z)
    {
        float sum = 0f;
        for (int i = 0; i < waves.GetLength(0); i++)
        {
            sum += waves[i, 3] * waves[i, 0] * Mathf.Cos(phase(i, x, z));
        }
        return choppy_scale * scale * sum;
    }

    private float phase(int i, float x, float z)
    {
        float k = 2f * Mathf.PI / waves[i, 2];
        // Deep-water waves: longer waves travel faster.
        float omega = Mathf.Sqrt(9.81f * k);
        return k * (waves[i, 0] * x + waves[i, 1] * z) - omega * speed * Time.time;
    }
}
