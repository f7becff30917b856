/*
 * Spawns one randomly tinted cup per tracked point id and fans that id's pictures out around it in
 * a ring. Load either creates the cup, its picture group and an empty trail list for a new id, or
 * passes the position to UpdateEffect for an id that already exists. UpdateEffect moves the cup at
 * once, while the picture group follows the stored trail a fixed number of updates behind it.
 * LateUpdate redraws each picture's line to its cup every frame. Dispose destroys both objects,
 * drops the id from every map and releases the asset bundle when no cup remains.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PQNormalCupEffect : PQNormalBaseEffect
{
	/// <summary>
	/// 默认存储位置点数目
	/// </summary>
	public int maxRandomItemNum = 8;

	/// <summary>
	/// 存储图片父类
	/// </summary>
	private Dictionary<int, RectTransform> pQRandomItemsParent = new Dictionary<int, RectTransform>();

	/// <summary>
	/// 所有存储的路径点
	/// </summary>
	private Dictionary<int, List<Vector2>> storedPos;

	/// <summary>
	/// 存储每个纸杯特效的子节点
	/// </summary>
	private Dictionary<int, List<PQMagicCup>> container = new Dictionary<int, List<PQMagicCup>>();

	/// <summary>
	/// 默认路径大小
	/// </summary>
	public int storedPosNum = 30;

	public PQNormalCupEffect(PQNormalEffectMgr.NormalEffectType normalEffectType) : base(normalEffectType)
	{
	}

	private Canvas m_Canvas;

	public Canvas canvas
	{
		get
		{
			// The parent canvas is looked up once and then reused from the cache.
			if (m_Canvas == null)
			{
				m_Canvas = this.GetComponentInParent<Canvas>();
			}
			return m_Canvas;
		}
	}

	void Awake()
	{

	}
	protected override void UpdateEffect(int id, Vector2 pos)
	{
		if (effectObjs.ContainsKey(id))
		{
			//如果超过全屏则不添加
			if (HasFulScreen(id)) return;
			effectObjs[id].anchoredPosition = pos;
			// Each move is appended, and once the list is longer than storedPosNum the oldest
			// entry is applied to the group and removed; with 30, the 31st move sends the group to
			// the first recorded point and the list goes back to 30.
			storedPos[id].Add(pos);
			if (storedPos[id].Count > storedPosNum && pQRandomItemsParent.ContainsKey(id))
			{
				pQRandomItemsParent[id].anchoredPosition = storedPos[id][0];
				storedPos[id].RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// 检查该杯子小球是否有超过全屏
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	protected bool HasFulScreen(int id)
	{
		// An id with no picture list counts as full screen, so UpdateEffect leaves it where it is.
		if (!container.ContainsKey(id)) return true;

		foreach (var item in container[id])
		{
			// A single full-screen picture freezes the whole group for that id.
			if (item.IsFullScreen) return true;
		}
		return false;
	}

	/// <summary>
	/// 读取该特效
	/// </summary>
	/// <param name="id"></param>
	/// <param name="pos"></param>
	public override void Load(int id, Vector3 pos)
    {
        base.Load(id, pos);
        if (storedPos==null)
        {
			this.storedPos = new Dictionary<int, List<Vector2>>();
        }
		// A new id is spawned only while below maxEffectNums and while the parent is active; an id
		// that already exists is handled as a move.
		if (!effectObjs.ContainsKey(id) && effectNums < maxEffectNums)
		{
			if (this.transform.parent.gameObject.activeSelf)
			{
				this.storedPos.Add(id, new List<Vector2>());
				// The count is raised before LoadNormalCup, which passes it on as the 1-based slot
				// that picks the picture folder or saved list.
				effectNums++;
				LoadNormalCup(id, pos);
			}
		}
		else
		{
			UpdateEffect(id, new Vector2(pos.x, pos.y));
		}
	}

	/// <summary>
	/// 销毁该特效
	/// </summary>
	/// <param name="id"></param>
	public override void Dispose(int id)
    {
        if (effectObjs.ContainsKey(id))
        {
            GameObject.DestroyImmediate(effectObjs[id].gameObject);
            effectObjs.Remove(id);

			GameObject.DestroyImmediate(pQRandomItemsParent[id].gameObject);
			pQRandomItemsParent.Remove(id);
			
			container.Remove(id);
			storedPos.Remove(id);
			effectNums--;
            // The bundle is released only after the last cup is gone.
            if (effectNums <= 0)
            {
                string assetBundleName = "lordetra.pqnormalcupeffect";
                AssetBundleMgr._Instance.UnLoadBundle(assetBundleName);
            }
        }
    }

	/// <summary>
	/// 读取纸杯特效
	/// </summary>
	private void LoadNormalCup(int id, Vector3 pos)
    {
		if (container == null)
        {
			container = new Dictionary<int, List<PQMagicCup>>();
        }
		if (pQRandomItemsParent==null)
		{
			pQRandomItemsParent = new Dictionary<int, RectTransform>();
		}
		string assetBundleName = "lordetra.pqnormalcupeffect";
        AssetBundleMgr._Instance.LoadBundle(assetBundleName, true);
        GameObject normalCupPrefab = AssetBundleMgr._Instance.LoadAssetFromBundle<GameObject>(assetBundleName, "NormalCupPrefab");

		//设置饮料颜色随机
		Image img = normalCupPrefab.GetComponent<Image>();
		Material drinkMat = new Material(img.material);
		// A random hue shift in the range 0 to 1, set on a copy of the material, gives each new
		// cup its own drink colour.
		drinkMat.SetVector("_HSVAAdjust", new Vector4(UnityEngine.Random.Range(0.0f, 1.0F) , 0.0f, 0.0f, 0.0F));
		img.material = drinkMat;


        GameObject inst_NormalCup = Instantiate(normalCupPrefab, transform);
        (inst_NormalCup.transform as RectTransform).anchoredPosition = pos;

        GameObject pQRandomItemsParentPrefab = AssetBundleMgr._Instance.LoadAssetFromBundle<GameObject>(assetBundleName, "PQRandomItemsParent");
        GameObject inst_pQRandomItemsParent = Instantiate(pQRandomItemsParentPrefab, transform);
		RectTransform rectTransform = inst_pQRandomItemsParent.GetComponent<RectTransform>();
        // The cup and the picture group start at the same point; the group then lags behind
        // through the trail in UpdateEffect.
        rectTransform.anchoredPosition = pos;
        pQRandomItemsParent.Add(id, rectTransform);
		List<PQMagicCup> cupItems = new List<PQMagicCup>();
		container.Add(id, cupItems);
		effectObjs.Add(id, inst_NormalCup.transform as RectTransform);
        LoadCupImages(id, pos, effectNums, cupItems);
    }

    /// <summary>
    /// 更加文件路径加载图片
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pos"></param>
    /// <param name="index"></param>
    /// <param name="cupItems"></param>
    private void LoadCupImages(int id, Vector2 pos, int index, List<PQMagicCup> cupItems)
    {
        FileInfo[] files = null;
		Dictionary<int, string> savedLists;
        // Turns the 1-based slot into an index: the first cup uses folder or key 0, the second
        // uses 1.
        index--;

		// A saved list in PlayerPrefs is used first; otherwise the subfolders of ExternalCup next
		// to the project folder are used, one per slot.
		if (!PQNormalEffectMgr._Instance.HasProfile(out savedLists) || !savedLists.ContainsKey(index))
		{
			var dirInfo = new DirectoryInfo(RenderHeads.Media.AVProVideo.MediaPlayer.GetPath(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToProjectFolder) + "/ExternalCup");
			DirectoryInfo[] directoryInfos = dirInfo.GetDirectories();
			System.Array.Sort(directoryInfos, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
			//如果index大于目前的纸杯数则不加载
			if (directoryInfos.Length - 1 >= index)
			{
				// With two subfolders, slots 0 and 1 load files and a third cup gets no pictures.
				files = directoryInfos[index].GetFiles();
				System.Array.Sort(files, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
			}

		}
		else
		{
			string[] paths = savedLists[index].Split(';');
			// Saved entries end with ';', so Split leaves an empty last piece that is skipped:
			// "a.png;b.png;" gives two files.
			files = new FileInfo[paths.Length - 1];
			for (int i = 0; i < files.Length; i++)
			{
				files[i] = new FileInfo(paths[i]);
			}
		}


        if (files != null)
        {
			
            RandomList randomList = new RandomList(files, maxRandomItemNum);
            string assetBundleName = "lordetra.pqnormalcupeffect";
            GameObject cupItemPrefab = AssetBundleMgr._Instance.LoadAssetFromBundle<GameObject>(assetBundleName, "NormalCupRandomPrefab");

            // Stops after maxRandomItemNum pictures or at the first file that no longer exists.
            for (int i = 0; i < files.Length && i < maxRandomItemNum && files[i].Exists; i++)
            {
                if (pQRandomItemsParent != null && pQRandomItemsParent.ContainsKey(id))
                {
                    GameObject itemObj = Instantiate(cupItemPrefab, pQRandomItemsParent[id]);
                    RectTransform rt = itemObj.transform as RectTransform;
                    rt.anchoredPosition = Vector2.zero;
                    // Each picture starts on the cup at zero size, then moves outward and grows to
                    // twice its size over 1.3 seconds.
                    rt.localScale = Vector3.zero;
                    PQMagicCup inst_CupItem = itemObj.GetComponentInChildren<PQMagicCup>();
					
					//获取点集合
					float delta =  randomList.GetRandomInfo(i);
					
					int sqr = UnityEngine.Random.Range(0, 2);
					// Pictures alternate between radius 400 and 500; with 8 files, picture 3 sits
					// at 135° and 500 units out.
					var distance = (i % 2 == 0 )? 400:500;
                    Vector2 dir = new Vector2(distance * Mathf.Cos(delta), distance * Mathf.Sin(delta));

                    inst_CupItem.TweenPos(dir, 1.3f);
					inst_CupItem.LoadItem(files[i].FullName);
                    iTween.ScaleTo(itemObj, iTween.Hash("scale", Vector3.one * 2, "time", 1.3f, "easetype", "linear"));

					cupItems.Add(inst_CupItem);
                }
            }
        }
    }
	private void LateUpdate()
	{
		// Runs after Update, so both ends of each line use this frame's world positions of the
		// picture and its cup.
		foreach (var item in this.effectObjs)
		{
			if (container.ContainsKey(item.Key))
			{
				foreach (var cup in container[item.Key])
				{
					// Unity's bool check skips pictures that have already been destroyed.
					if (cup)
					{
						cup.lineRenderer.SetPosition(0, cup.transform.position);
						cup.lineRenderer.SetPosition(1, item.Value.transform.position);
					}
				}
			}
		}
	}
	internal class RandomList
    {
        public List<FileInfo> fileInfos;//图片集合
        public int Num;//显示数目
        private List<int> indexs;


        public float delta;


		public RandomList(FileInfo[] files,int maxNum)
		{
            fileInfos = new List<FileInfo>();
            indexs = new List<int>();
            fileInfos.AddRange(files);
			Num = fileInfos.Count > maxNum ? maxNum : fileInfos.Count;
			for (int i = 0; i < Num; i++)
			{
				indexs.Add(i);
			}
			// Num is the smaller of the file count and maxNum; with 8 files and maxNum 8, the step
			// is 45°, about 0.785 rad.
			delta = 360f / Num * Mathf.Deg2Rad;
		}

		public float GetRandomInfo(out string name)
		{
			// Each slot is removed once it is drawn, so Num calls return every slot exactly once
			// in random order.
			int index = UnityEngine.Random.Range(0, indexs.Count);
			int slot = indexs[index];
			indexs.RemoveAt(index);
			name = fileInfos[slot].Name;
			return delta * slot; 
		}

		public float GetRandomInfo(out string name,int index)
		{
			name = string.Format("{0}/{1}",fileInfos[index].Directory.Name,fileInfos[index].Name);
			return delta * index;
		}
		public float GetRandomInfo(int index)
		{
			// Item index sits index steps around the circle; index 2 with a 45° step gives 90°.
			return delta * index;
		}
	}
    
}
