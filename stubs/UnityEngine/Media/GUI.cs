// Stand-in for UnityEngine's immediate-mode GUI (part of the engine stand-in, see README): GUI state is kept, nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        private static Matrix4x4 s_Matrix = Matrix4x4.identity;

        static GUI()
        {
            color = Color.white;
            contentColor = Color.white;
        }

        public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }
        public static Color color { get; set; }
        public static Color contentColor { get; set; }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public static class GUIUtility
    {
        // GUI.matrix becomes (translate to pivot * scale * translate back) * GUI.matrix.
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            Matrix4x4 m = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
            GUI.matrix = m * GUI.matrix;
        }

        // GUI.matrix becomes (translate to pivot * rotate about z * translate back) * GUI.matrix.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            Matrix4x4 m = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one)
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
            GUI.matrix = m * GUI.matrix;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    // Layout calls place nothing; a button is never clicked because no GUI events are dispatched.
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }
    }

    public sealed class Event
    {
        // The mouse in GUI space: origin top-left, y down.
        public static Event current
        {
            get
            {
                Event e = new Event();
                e.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                return e;
            }
        }

        public Vector2 mousePosition { get; set; }
    }

    // The legacy GUIText component (removed from Unity in 2019.3).
    public class GUIText : Behaviour
    {
        public GUIText()
        {
            text = "";
            color = Color.white;
        }

        public string text { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; }
        public Vector2 pixelOffset { get; set; }
    }
}
