/*
 * Paints single pixels with the mouse onto a texture that Start fills with the background colour
 * and places on the shared material.
 */
using UnityEngine;

public class PQWriter : MonoBehaviour
{
	private Material m_MaterialObj;
	public int width;
	public int height;


	public Color m_WriteColor = new Color(.5f, 0.0f, .5f, 1.0f);

	public Color m_Back = new Color(1f, 1f, 1f, 1.0f);

	private Texture2D tex;

	#region system

	private void Start()
	{
		// sharedMaterial changes the material for every renderer that uses it.
		m_MaterialObj = GetComponent<Renderer>().sharedMaterial;

		tex = new Texture2D(width, height);
		m_MaterialObj.mainTexture = tex;
	
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				tex.SetPixel(i, j, m_Back);
			}
		}
		tex.Apply();
	}

	private void Update()
	{
		if (Input.GetMouseButton(0))
		{
			var pos = Input.mousePosition;
		
			// Screen coordinates are used directly as texel coordinates, and Apply uploads the
			// whole texture on each frame that is painted.
			tex.SetPixel((int)pos.x, (int)pos.y, m_WriteColor);
			tex.Apply();
		}
	}
	#endregion
}
