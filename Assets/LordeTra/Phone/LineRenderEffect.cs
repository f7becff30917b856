/*
 * Draws a chain of cubic Bezier curves through a LineRenderer and animates a "_MoveTime" shader
 * value. The value runs from 0 to just over 1 at a random speed, and each time it wraps the rect
 * gets a short scale pulse. InitPhase must run first, because it fetches the LineRenderer,
 * RectTransform and RawImage that the other methods use. Callers fill controlPoints and call
 * UpdateLineRender, which rebuilds the vertices and advances the animation by one frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LordeTra.Phone
{
	public class LineRenderEffect : MonoBehaviour
	{

		/// <summary>
		/// Each Bezier curve is sampled into this many vertices.
		/// </summary>
		private int SEGMENT_COUNT = 50;
		public int cursorCount = 1;
		private float moveSpeed = 1f;
		LineRenderer lineRenderer;
		[HideInInspector]
		public RawImage image;
		[HideInInspector]
		public RectTransform rectTransform;
		public Vector3[] controlPoints;
		private int curveCount = 0;
		private int layerOrder;
		private float curTime = 0;
		/// <summary>
		/// A value of -1 means no origin is recorded yet. The first TweenScale call stores its
		/// target as the scale to return to.
		/// </summary>
		private float originScale=-1;

		public void InitPhase()
		{
			lineRenderer = GetComponent<LineRenderer>();
			rectTransform = GetComponent<RectTransform>();
			image = GetComponent<RawImage>();
			// layerOrder keeps its default of 0, so the line uses the sorting layer whose ID is 0.
			lineRenderer.sortingLayerID = layerOrder;
			
			// A speed of 0.3 to 0.5 per second means one sweep of _MoveTime from 0 to 1 takes
			// about 2 to 3.3 seconds.
			moveSpeed = Random.Range(0.3f,0.5f);
		}

		public void SetColor(Color color)
		{
			// The null check lets SetColor run before InitPhase without effect. SetWidth has no
			// such check.
			if (lineRenderer)
			{
				lineRenderer.SetColors(color, color);
			}

		}

		public void SetWidth(float width)
		{
			lineRenderer.startWidth = width;
			lineRenderer.endWidth = width;
		}

		public void TweenScale(float scale, float t,bool needBack=false)
		{

			// Only the first call fixes originScale, and later calls with other scales leave it
			// unchanged.
			if (originScale < 0)
			{
				originScale = scale;
			}
			Tweener tweener = rectTransform.DOScale(scale, t);
			if (needBack)
			{
				// With needBack set, the scale returns to originScale over 0.2 s once this tween
				// ends.
				tweener.OnComplete(TweenOrigin);
			}

		}
		void TweenOrigin()
		{
			rectTransform.DOScale(originScale, 0.2f);
		}
		
		void TweenPos()
		{

		}


		public void UpdateLineRender()
		{
			// Curve j uses points 3j to 3j+3, so neighbouring curves share an endpoint. For
			// example, 4 points make 1 curve and 7 points make 2.
			curveCount = controlPoints.Length / 3;
			DrawCurve();
		}

		void DrawCurve()
		{
			for (int j = 0; j < curveCount; j++)
			{
				// Sampling starts at i = 1, so t never equals 0. With 50 segments the first vertex
				// sits at t = 0.02 rather than exactly on the start point.
				for (int i = 1; i <= SEGMENT_COUNT; i++)
				{
					float t = i / (float)SEGMENT_COUNT;
					int nodeIndex = j * 3;
					Vector3 pixel = CalculateCubicBezierPoint(t, controlPoints[nodeIndex], controlPoints[nodeIndex + 1], controlPoints[nodeIndex + 2], controlPoints[nodeIndex + 3]);
					// The vertex count grows by one before each SetPosition, so the index written
					// is always the last slot. After the loops the count is curveCount × 50.
					lineRenderer.SetVertexCount(j * SEGMENT_COUNT + i);
					lineRenderer.SetPosition((j * SEGMENT_COUNT + (i - 1)), pixel);
				}
			}

			UpdateCursor();
		}

		private void UpdateCursor()
		{
			// Past 1 the timer wraps to 0, the rect briefly grows 0.01 to 0.05 above originScale
			// for 0.1 s before easing back, and a new speed is chosen.
			if (curTime > 1)
			{
				curTime = 0;

				float tween = Random.Range(0.01f,0.05f);
				TweenScale(originScale + tween, 0.1f, true);

				moveSpeed = Random.Range(0.3f,0.5f);
			}

			lineRenderer.material.SetFloat("_MoveTime", curTime);
			// At moveSpeed 0.4 and 60 fps each frame adds about 0.0067, so the timer passes 1
			// after roughly 2.5 s.
			curTime += Time.deltaTime * moveSpeed;
		}



		/// <summary>
		/// This is the Bernstein form (1−t)³p0 + 3(1−t)²t·p1 + 3(1−t)t²·p2 + t³p3. At t = 0.5 the
		/// weights are 0.125, 0.375, 0.375 and 0.125.
		/// </summary>
		Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			float u = 1 - t;
			float tt = t * t;
			float uu = u * u;
			float uuu = uu * u;
			float ttt = tt * t;

			Vector3 p = uuu * p0; //first term
			p += 3 * uu * t * p1; //second term
			p += 3 * u * tt * p2; //third term
			p += ttt * p3; //fourth term

			return p;
		}
	}
}
