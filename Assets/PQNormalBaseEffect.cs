/*
 * Base for point-driven effects: it holds the map of objects by id and the live count, turns
 * itself on in Load and toggles its object in Switch. GetOneEffect builds a new effect from the
 * NormalCup prefab under the object tagged EffectCanvas, starts it inactive and gives it an empty
 * map, so the first Load is what makes it visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class PQNormalBaseEffect : MonoBehaviour, IPQNormalEffect
{
	protected PQNormalEffectMgr.NormalEffectType effectType;
    protected int effectNums;
    /// <summary>
    /// Static, so every effect shares the one canvas root found on first use.
    /// </summary>
    protected static Transform root = null;
    protected Dictionary<int, RectTransform> effectObjs = new Dictionary<int, RectTransform>();
    public virtual PQNormalEffectMgr.NormalEffectType NormalEffectType{ get => effectType; }
    public int EffectNums => effectNums;
	public static Transform EffectCanvans
    {
        get
        {
            if (root == null)
            {
                root = GameObject.FindGameObjectWithTag("EffectCanvas").transform;
            }
            return root;
        }
    }
    /// <summary>
    /// Per-effect limit on how many ids can be shown at once; subclasses check it before spawning.
    /// </summary>
    public int maxEffectNums = 2;

    public PQNormalBaseEffect(PQNormalEffectMgr.NormalEffectType normalEffectType)
	{
		this.effectType = normalEffectType;
	}
	public virtual void Dispose(int id)
    {
    }
    public int[] exsitsId => effectObjs.Keys.ToArray();

    public bool HasEffectId(int id)
    {
        if (effectObjs == null || !effectObjs.ContainsKey(id))
        {
            return false;
        }
        return true;
    }
    protected virtual void UpdateEffect(int id, Vector2 pos)
    {
    }
    public virtual void Load(int id, Vector3 pos)
    {
        // Turns on an effect that GetOneEffect left inactive or that Switch turned off.
        if (!gameObject.activeSelf) gameObject.SetActive(true);
	}
    public virtual void Switch()
	{
        // Toggles rather than sets, so calling it twice brings back the earlier state.
        this.gameObject.SetActive(!this.gameObject.activeSelf);
    }
	/// <summary>
	/// 加载纸杯特效对象
	/// </summary>
	/// <param name="normalEffectType"></param>
	/// <returns></returns>
	public static PQNormalBaseEffect GetOneEffect(PQNormalEffectMgr.NormalEffectType normalEffectType)
	{
		string assetBundleName = "lordetra.pqnormalcupeffect";
		AssetBundleMgr._Instance.LoadBundle(assetBundleName, true);
		GameObject normalCupPrefab = AssetBundleMgr._Instance.LoadAssetFromBundle<GameObject>(assetBundleName, "NormalCup");

		// 克隆特效
		GameObject inst_NormalCup = GameObject.Instantiate(normalCupPrefab, EffectCanvans);
		inst_NormalCup.SetActive(false);

		PQNormalBaseEffect normalCup = inst_NormalCup.GetComponent<PQNormalBaseEffect>();
		normalCup.effectType = normalEffectType;
		normalCup.effectObjs = new Dictionary<int, RectTransform>();
		return normalCup;
	}
}
