/*
 * Waits one second, then projects every vertex of the attached mesh through the main camera into
 * screen space and logs the horizontal and vertical spread as width and height in pixels. ResID is
 * a serializable trio of private ints that prints as "x,y,z"; the measuring code never reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestTransformWidth : MonoBehaviour
{
    private Mesh mesh;
    private float width;
    private float height;

    [SerializeField]
    public ResID resID;

    [System.Serializable]
    public struct ResID
    {
        [SerializeField]
        private int x;
        [SerializeField]
        private int y;
        [SerializeField]
        private int z;

        public override string ToString()
        {
            return string.Format("{0},{1},{2}", x, y, z);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CheckMeshWidthInCameraView());
    }
    IEnumerator CheckMeshWidthInCameraView()
    {
        yield return new WaitForSeconds(1f);
        // Without a MeshFilter nothing is measured or logged.
        MeshFilter mf = this.GetComponent<MeshFilter>();
        if (mf)
        {
            // Reading mesh rather than sharedMesh gives this object its own mesh instance.
            mesh = mf.mesh;
            Vector3[] vertices = mesh.vertices;
            float max_x = 0;
            float min_x = 0;
            float min_y = 0;
            float max_y = 0;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 localPoint = vertices[i];
                Vector3 worldPoint = this.transform.TransformPoint(localPoint);
                // Needs a camera tagged MainCamera.
                Vector2 cameraViewPoint = Camera.main.WorldToScreenPoint(worldPoint);
                // The first vertex seeds the range and later vertices widen it. For screen x values
                // of 100, 500 and 300, the width is 500 - 100 = 400.
                if (i == 0)
                {
                    //记录初始值
                    min_x = cameraViewPoint.x;
                    min_y = cameraViewPoint.y;
                    max_x = cameraViewPoint.x;
                    max_y = cameraViewPoint.y;
                }
                else
                {
                    if (cameraViewPoint.x < min_x)
                    {
                        min_x = cameraViewPoint.x;
                    }
                    else if (cameraViewPoint.x > max_x)
                    {
                        max_x = cameraViewPoint.x;
                    }

                    if (cameraViewPoint.y < min_y)
                    {
                        min_y = cameraViewPoint.y;
                    }
                    else if(cameraViewPoint.y > max_y)
                    {
                        max_y = cameraViewPoint.y;
                    }
                }
            }
            width = max_x - min_x;
            height = max_y - min_y;
            Debug.Log("宽度：" + width + "  高度： " + height);
        }
    }
}
