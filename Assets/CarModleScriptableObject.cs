/*
 * Holds per-model display settings as an editor-created asset. It records which detected object
 * type the settings apply to, and the prefabs for the ring, half-ring, arrow, button, rectangle
 * and container items (image or video). It also holds the label and logo sprites, plus the timings
 * and distances used to lay out the animation sequence. The infos list pairs each button name with
 * the resources it shows, and GetMaxCountInInfos reports the largest resource count among those
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "CarModleScriptableObject", menuName = "创建车模型配置", order = 0)]
public class CarModleScriptableObject : ScriptableObject
{
    [Header("识别物体类型")]
    public ObjectType objType;

    [Header("背景图")]
    public Sprite bg;
    //识别到物体后需要播放的动画
    [Header("圆环动画")]
    public GameObject circular;
    [Header("半环动画")]
    public GameObject radition;
    [Header("剪头动画")]
    public GameObject arrow;
    [Header("点击按钮")]
    public GameObject btnPrefab;

    [Header("矩形动画")]
    public GameObject rectAngle;
    [Header("矩形容器")]
    public GameObject rectContainer;

    [Header("矩形容器中的item")]
    public GameObject rectContainerItemSprite;
    [Header("矩形容器中的item")]
    public GameObject rectContainerItemVideo;
    [Header("相机中的图片标签")]
    public GameObject rectContainerTagLable;

    [Header("默认标签图片")]
    public Sprite labelDefaultImage;

    [Header("标签选中时的图片")]
    public Sprite labelSelectImage;
    [Header("logo 图片")]
    public Sprite logoImage;

    [Header("与下一个动画间隔")]
    public float circularNextInteral = 1.267f;
    [Header("与下一个动画间隔")]
    public float raditionNextInteral = 0.6f;
    [Header("剪头移动动画")]
    public float arrowMoveInternal = 0.533f;
    [Header("动画摄像机的距离")]
    public float distanceFromCamera = 100f;
    [Header("点击按钮后arrow移动的距离")]
    public float arrowMoveDistance = 200;
    [Header("是否支持默认打开第一个")]
    public bool supportDefaultOpen = true;
    [Header("Logo 动画时间")]
    public float logoAnimStartTime = 1.07f;
    [Header("logo 动画距离")]
    public float logoDisFromRoot = -33f;

    public float logoRootDis = -450f;

    [Header("按钮距离根节点的距离")]
    public float btnsFromRootDistance = 200f;

    [Header("图片容器距离按钮的距离")]
    public float containerFromBtnDistance = 100f;

    [Header("两个btn之间的距离")]
    public float btnGap = 50f;
    /// <summary>
    /// 在列表中item的最大里的个数
    /// </summary>
    public int GetMaxCountInInfos()
    {
        // Starts from the first entry's count, so infos must hold at least one entry; an empty or
        // null list, or a null showResources, throws. Example: counts 2, 5, 3 give 2, then 5, and
        // 5 is returned.
        int max = infos[0].showResources.Length;
        for(int i = 1, length = infos.Count; i < length; i++)
        {
            var info = infos[i];
            if(max < info.showResources.Length)
            {
                max = info.showResources.Length;
            }
        }
        return max;
    }
    [Serializable]
    public struct CarTagClickItem
    {
        public string btnName;
        /// <summary>
        /// Typed as UnityEngine.Object so any asset kind can be assigned; only its Length is read
        /// by GetMaxCountInInfos.
        /// </summary>
        public UnityEngine.Object[] showResources;
    }

    public List<CarTagClickItem> infos;
}
