/*
 * Draws straight lines in immediate-mode GUI by stretching a single 1×1 texture to the length and
 * width of the line, rotating it about the start point and drawing it under a temporarily changed
 * GUI matrix and color. Every overload funnels into the four-argument Vector2 version. It must be
 * called from an OnGUI pass, because it reads and restores GUI.matrix and GUI.color around each
 * draw.
 */
using UnityEngine;

//--------------实现Draw line的脚本
public class Drawing
{
    /// <summary>
    /// 线条的纹理
    /// </summary>
    public static Texture2D lineTex;

    #region 方法重载
    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Rect rect)
    {
        // The shorter overloads only fill in defaults: GUI.contentColor when no color is given and
        // a width of 1.0 when none is given.
        DrawLine(rect, GUI.contentColor, 1.0f);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Rect rect, Color color)
    {
        DrawLine(rect, color, 1.0f);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Rect rect, float width)
    {
        DrawLine(rect, GUI.contentColor, width);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Rect rect, Color color, float width)
    {
        // The rect is read as a diagonal: from its top-left corner (x, y) to (x + width, y +
        // height), not as a box outline.
        DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Vector2 pointA, Vector2 pointB)
    {
        DrawLine(pointA, pointB, GUI.contentColor, 1.0f);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color)
    {
        DrawLine(pointA, pointB, color, 1.0f);
    }

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Vector2 pointA, Vector2 pointB, float width)
    {
        DrawLine(pointA, pointB, GUI.contentColor, width);
    }
    #endregion

    /// <summary>
    /// 绘制线段
    /// </summary>
    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        //Backup Matrix
        Matrix4x4 backupMatrix = GUI.matrix;

        // The shared texture is created lazily on the first draw and reused after that; all lines
        // tint it through GUI.color.
        if (!lineTex)
        {
            lineTex = new Texture2D(1, 1);
        }
        Color backupColor = GUI.color;
        GUI.color = color;
        // Vector2.Angle is unsigned (0 to 180), so the sign is set by hand. GUI y grows downward,
        // so a rising line needs a negative angle. For A(0,10) to B(10,0), the angle is 45, A.y >
        // B.y, and it becomes -45.
        float angle = Vector2.Angle((pointB - pointA), Vector2.right);
        if (pointA.y > pointB.y)
        {
            angle = -angle;
        }

        //缩放和旋转
        //此方法的作用是创建绕点pivot，缩放scale、旋转angle后的矩阵，并将原矩阵与该矩阵相乘。
        GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));
        // The scale pivot sits half a pixel below pointA, at the centre of the 1×1 rect, so a
        // width of 3 spans pointA.y - 1 to pointA.y + 2 and stays centred on the line. The
        // rotation then turns the stretched quad about pointA.
        GUIUtility.RotateAroundPivot(angle, pointA);
        GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);
        // Restoring the matrix and color is required, or every later GUI element this frame would
        // be drawn scaled, rotated and tinted.
        GUI.matrix = backupMatrix;
        GUI.color = backupColor;
    }
}
