/*
 * Holds the shared form session: the form-set folders under the persistent data path, the chosen
 * set's pages loaded as sprites with their summed display height, the current pen and the zoom
 * state. Init builds this once and falls back to folder 0 when no set was chosen. Switching sets
 * takes two steps: ChangeToggleTempSelectIndex records a pending index, then ReLoadScene commits
 * it and calls Reset, so the next Init loads the new folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FormMgr : LordeTra.SingletonClass<FormMgr>
{
    /// <summary>
    /// 背景图的选择位置
    /// </summary>
    public int m_curSelectPathIndex;

    /// <summary>
    /// Pending set index from the set list; it becomes m_curSelectPathIndex only when ReLoadScene
    /// sees that it differs.
    /// </summary>
    public int m_tempSelectToggleIndex;

    /// <summary>
    /// 画笔类
    /// </summary>
    public Pen m_curPen;

    /// <summary>
    /// 是否已经初始化
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// 设置面板是否显示
    /// </summary>
    public bool isSettingPanelShow=false;

    /// <summary>
    /// 背景图的总高度
    /// </summary>
    private int m_TotalHeight = 0;

    /// <summary>
    /// Single callback; RegisterChangeBackCall replaces it rather than adding to it, and Reset
    /// clears it.
    /// </summary>
    private Action ChangeBackCall;

    public Vector3 m_ZoomInScale = new Vector3(1.5f, 1.5f, 1f);

    /// <summary>
    /// Pen colour table indexed by colour id; a new Pen starts on id 3, and ChangePenColorById
    /// reads from here.
    /// </summary>
    public Color[] m_totalColor =
    {
        new Color(0,0.6f,0.95f,1),
        new Color(1,0,0,1),
        new Color(1,1,1,1),
        new Color(0,0,0,1)
    };

    /// <summary>
    /// 所有显示的Sprite
    /// </summary>
    private List<Sprite> m_curAllSprites;

    /// <summary>
    /// 画笔类型
    /// </summary>
    public enum PenType
    {
        Pen,
        Mark,
        Sign,
        Pencil
    }

    /// <summary>
    /// 缩放状态
    /// </summary>
    public enum Zoom
    {
        ZoomIn = 1,
        ZoomOut = 2
    }

    /// <summary>
    /// 缩放状态
    /// </summary>
    public Zoom m_curZoomState = Zoom.ZoomOut;

    private string formRootPath = string.Empty;

    /// <summary>
    /// Full path of the chosen set; Reset leaves it set, so after ReLoadScene the next Init takes
    /// the else branch and loads this folder instead of folder 0.
    /// </summary>
    private string selectFormPath = string.Empty;

    //背景图的路径
    public string[] m_curShowDirs;

    //email address for receipt or sharing
    public string emailRecieveAddress = string.Empty;

    public bool IsInit()
    {
        return isInit;
    }

    /// <summary>
    /// Clears isInit, the pen, the sprites, the height total and the callback so that the next Init
    /// rebuilds them; the selected folder and index survive.
    /// </summary>
    public void Reset()
    {
        isInit = false;
        m_curPen = null;
        m_TotalHeight = 0;

        if (m_curAllSprites != null)
        {
            m_curAllSprites.Clear();
            m_curAllSprites = null;
        }

        if (ChangeBackCall != null)
        {
            ChangeBackCall = null;
        }

        Resources.UnloadUnusedAssets();
    }

    public void Init()
    {
        if (isInit)
        {
            return;
        }

        if (m_curPen != null)
        {
            m_curPen = null;
        }

        m_curPen = new Pen();
        m_TotalHeight = 0;
        m_curAllSprites = new List<Sprite>();

        m_curZoomState = Zoom.ZoomOut;

        formRootPath = Application.persistentDataPath + "/Forms";

        //如果没有选择的路径 则默认选第0个路径
        if (string.IsNullOrEmpty(selectFormPath))
        {
            m_curSelectPathIndex = 0;
            m_curShowDirs = Directory.Exists(formRootPath) ? Directory.GetDirectories(formRootPath) : new string[0];
            Array.Sort(m_curShowDirs, StringComparer.OrdinalIgnoreCase);
            if (m_curShowDirs.Length > 0)
            {
                // Index 0 is the first folder by name, and this same array backs the names and
                // indexes of the set list.
                selectFormPath = m_curShowDirs[m_curSelectPathIndex];

                // Each file becomes one page in name order, and each load adds its height to
                // m_TotalHeight.
                string[] imgPaths = Directory.GetFiles(selectFormPath);
                Array.Sort(imgPaths, StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < imgPaths.Length; i++)
                {
                    m_curAllSprites.Add(CreateOneSpriteFromPath(imgPaths[i]));
                }
            }
        }
        else
        {
            // A set is already chosen, so only the folder list is refreshed; m_curSelectPathIndex
            // stays as ReLoadScene left it.
            m_curShowDirs = Directory.GetDirectories(formRootPath);
            Array.Sort(m_curShowDirs, StringComparer.OrdinalIgnoreCase);
            
            string[] imgPaths = Directory.GetFiles(selectFormPath);
            Array.Sort(imgPaths, StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < imgPaths.Length; i++)
            {
                m_curAllSprites.Add(CreateOneSpriteFromPath(imgPaths[i]));
            }
        }

        isInit = true;
    }

    /// <summary>
    /// Reads the whole file, lets Texture2D.LoadImage resize the 1x1 texture to the decoded image,
    /// and wraps the full texture in a sprite pivoted at its bottom-left corner; returns null if
    /// the file is absent.
    /// </summary>
    private Sprite CreateOneSpriteFromPath(string path, bool addHeight = true)
    {
        if (File.Exists(path))
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            fs.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, (int)fs.Length);
            fs.Dispose();
            fs.Close();

            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBAHalf, false);
            texture.LoadImage(buffer);

            // Height of the page when drawn 1288 units wide with its aspect kept: a 2576x3640
            // image gives aspect 0.7077 and a height of 1820.
            float aspectRatio = texture.width*1f/texture.height;
            int height = Mathf.RoundToInt(1288/aspectRatio);

            // The sum is the length of all pages stacked at that width; addHeight false loads a
            // sprite without counting it.
            if (addHeight)
            {
                //记录这个背景锅的高度
                m_TotalHeight += height;
            }

            return Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                Vector2.zero);
        }

        return null;
    }

    private Sprite CreateOneEmptySprite(int width, int height)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBAHalf, false);

        float aspectRatio = texture.width * 1f / texture.height;
        int newHeight = Mathf.RoundToInt(1288 / aspectRatio);
        return Sprite.Create(texture,
            new Rect(0, 0, 1288, newHeight),
            Vector2.zero);
    }

    /// <summary>
    /// Does nothing if the pending index equals the current one; otherwise it stores the new index
    /// and path and resets, leaving the actual reload to the next Init.
    /// </summary>
    public void ReLoadScene()
    {
        //如果没有发生改变 则直接返回
        if (m_tempSelectToggleIndex == m_curSelectPathIndex)
        {
            return;
        }

        m_curSelectPathIndex = m_tempSelectToggleIndex;
        selectFormPath = m_curShowDirs[m_curSelectPathIndex];
        Reset();
    }

    /// <summary>
    /// 获取所有的名字（不带扩展名）
    /// </summary>
    /// <returns></returns>
    public string[] GetDirsName()
    {
        string[] names = new string[m_curShowDirs.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Strips everything after the last dot, so a folder named "Form.A" shows as "Form";
            // GetShowDirNameByIndex keeps the full name.
            names[i] = Path.GetFileNameWithoutExtension(m_curShowDirs[i]);
        }

        return names;
    }

    /// <summary>
    /// 获取所有的路径名的个数
    /// </summary>
    /// <returns></returns>
    public int GetAllShowDirLength()
    {
        return m_curShowDirs.Length;
    }

    /// <summary>
    /// 改变当前暂时选择的ToggleIndex
    /// </summary>
    /// <param name="index">当前选择的index</param>
    public void ChangeToggleTempSelectIndex(int index)
    {
        m_tempSelectToggleIndex = index;
    }

    public string GetShowDirNameByIndex(int index)
    {
        string showDirName = string.Empty;

        if (index >= 0 && index < m_curShowDirs.Length)
        {
            showDirName = Path.GetFileName(m_curShowDirs[index]);
        }

        return showDirName;
    }

    /// <summary>
    /// 获取背景图
    /// </summary>
    /// <returns></returns>
    public List<Sprite> GetCurrentSprite()
    {
        return m_curAllSprites;
    }

    /// <summary>
    /// 获取当前所有Sprite的数量
    /// </summary>
    /// <returns></returns>
    public int GetCurrentSpriteCount()
    {
        return m_curAllSprites.Count;
    }

    /// <summary>
    /// 获取当前总的高度
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTotalHeight()
    {
        return m_TotalHeight;
    }

    /// <summary>
    /// 通过索引获取当前的Sprite
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Sprite GetSpriteByIndex(int index)
    {
        // There is no range check, so the index must lie between 0 and GetCurrentSpriteCount() -
        // 1.
        return m_curAllSprites[index];
    }

    public void HandleChangeBackground()
    {
        ChangeBackCall();
    }

    public void RegisterChangeBackCall(Action callback)
    {
        ChangeBackCall = callback;
    }

    /// <summary>
    /// The type sets the width and a colour id picks from m_totalColor. Eraser mode overrides both
    /// getters without touching these settings, so turning the eraser off brings back the previous
    /// width and colour.
    /// </summary>
    public class Pen
    {
        //画笔属性
        //画笔类型
        private PenType m_curPenType;

        //画笔宽度
        private float m_curPenWidth;

        //画笔的颜色
        private Color m_curColor;
        private int m_selectPenColorID = 0;

        //橡皮擦 默认宽度0.5
        private float m_eraseWidth = 0.5f;
        //橡皮擦颜色 
        private Color m_eraseColor;
        //是否为橡皮
        public bool m_isEraser = false;

        //前一个画笔类型
        private PenType m_prePenType;

        //前一个画笔的颜色ID
        private int m_preSelectPenColorID = 0;

        /// <summary>
        /// Starts as a Sign pen (width 0.03) with colour id 3 read through _Instance, and uses a
        /// fully transparent white for the eraser.
        /// </summary>
        public Pen()
        {
            m_curPenType = PenType.Sign;
            m_curColor = _Instance.m_totalColor[3];
            m_selectPenColorID = 3;
            UpdatePenWidthByType(m_curPenType);

            m_eraseColor=new Color(1,1,1,0);
        }

        /// <summary>
        /// 改变画笔类型
        /// </summary>
        /// <param name="type"></param>
        public void ChangePenType(PenType type)
        {
            // In eraser mode the new width is stored, but GetPenWidth keeps returning 0.5 until
            // the eraser is turned off.
            if (m_curPenType != type)
            {
                m_curPenType = type;
                UpdatePenWidthByType(m_curPenType);
            }
        }

        /// <summary>
        /// 获得画笔大小
        /// </summary>
        /// <returns></returns>
        public float GetPenWidth()
        {
            if (m_isEraser)
            {
                return m_eraseWidth;
            }
            else
            {
                return m_curPenWidth;
            }
            
        }

        /// <summary>
        /// Fixed widths run from Pencil 0.02 through Sign 0.03 and Pen 0.04 to Mark 0.08.
        /// </summary>
        private void UpdatePenWidthByType(PenType penType)
        {
            switch (penType)
            {
                case PenType.Pencil:
                    m_curPenWidth = 0.02f;
                    break;
                case PenType.Pen:
                    m_curPenWidth = 0.04f;
                    break;
                case PenType.Mark:
                    m_curPenWidth = 0.08f;
                    break;
                case PenType.Sign:
                    m_curPenWidth = 0.03f;
                    break;
            }
        }

        //通过ID改变画笔颜色
        public void ChangePenColorById(int id)
        {
            // An id equal to the current one, or at or past the table length, leaves the colour
            // unchanged; with four colours, id 4 is ignored.
            if (id != m_selectPenColorID)
            {
                if (id < _Instance.m_totalColor.Length)
                {
                    m_selectPenColorID = id;
                    m_curColor = _Instance.m_totalColor[m_selectPenColorID];
                }
            }
        }

        public PenType GetCurPenType()
        {
            return m_curPenType;
        }

        /// <summary>
        /// 获得画笔颜色
        /// </summary>
        /// <returns></returns>
        public Color GetCurPenColor()
        {
            if (m_isEraser)
            {
                return m_eraseColor;
            }

            return m_curColor;
        }


        /// <summary>
        /// 设置是否为橡皮擦属性
        /// </summary>
        /// <param name="isEraser"></param>
        public void SetEraserProperty(bool isEraser)
        {
            // Only flips the flag; the stored type, width and colour id are kept.
            if (m_isEraser != isEraser)
            {
                m_isEraser = isEraser;
            }
        }
    }
}
