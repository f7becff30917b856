/*
 * An asset-menu ScriptableObject holding an array of bottom icon strings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BottomIconsAsset", menuName = "创建底部按钮资源", order = 0)]
public class BottomIconsAsset : ScriptableObject
{
    public string[] allBottomIcons;
}
