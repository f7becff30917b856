// Stand-in for UnityEngine's CanvasRenderer (part of the engine stand-in, see README).
namespace UnityEngine
{
    // Keeps the colour a UI graphic is drawn with (Graphic.CrossFade* change it over frames).
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }

        public float GetAlpha()
        {
            return m_Color.a;
        }
    }
}
