/*
 * Routes point ids to effects and keeps the saved picture lists. LoadEffect reuses the queued
 * effect of the requested type, or builds a new one and pushes the effect canvas. RemoveEffect
 * finds the effect that holds an id and disposes it, falls back to the earlier effect when the
 * current one empties, and pops the canvas when none remain. The saved lists live in PlayerPrefs
 * under a single key as JSON of an int-to-string map, where each value is a list of paths for one
 * cup slot, each path ended by ';'.
 */
using System.Collections.Generic;
using UnityEngine;


public class PQNormalEffectMgr : LordeTra.SingletonClass<PQNormalEffectMgr>
{
	public enum NormalEffectType
	{
		NormalCup, //普通
	}

	/// <summary>
	/// 文件路径
	/// </summary>
	public string externalPath;

	/// <summary>
	/// 最大显示纸杯图片数目
	/// </summary>
	public int maxShowItems = 8;


	/// <summary>
	/// 当前特效
	/// </summary>
	private PQNormalBaseEffect curNormalEffect;
	/// <summary>
	/// 特效队列
	/// </summary>
	private List<PQNormalBaseEffect> effectsQueue = new List<PQNormalBaseEffect>();

	/// <summary>
	/// 加载特效
	/// </summary>
	/// <param name="normalEffectType"></param>
	/// <param name="id"></param>
	/// <param name="pos"></param>
	public void LoadEffect(NormalEffectType normalEffectType,int id,Vector3 pos)
	{
		// An effect of another type that is current is toggled off before the requested type takes
		// over.
		if(curNormalEffect != null  && curNormalEffect.NormalEffectType != normalEffectType)
		{
			curNormalEffect.Switch();
		}
		// The queue holds at most one effect per type, so the first match receives the id.
		foreach (var item in effectsQueue)
		{
			if (item.NormalEffectType == normalEffectType)
			{
				if (curNormalEffect != item)
				{
					curNormalEffect = item;

				}
				item.Load(id, pos);
				return;
			}
		}
		// 加载新的特效
		OceanMainCamera._instace.PushCanves(OceanMainCamera.CanvasType.EffectCanvas);
		PQNormalBaseEffect newEffect = PQNormalBaseEffect.GetOneEffect(normalEffectType);
        newEffect.Load(id, pos);
		curNormalEffect = newEffect;
		effectsQueue.Add(newEffect);
	}


	#region 设置矢量在线
	/// <summary>
	/// 当前特效队列是否有这个ID
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public bool HasEffectId(int id)
	{
		for (int i = 0; i < effectsQueue.Count; i++)
		{
			if (effectsQueue[i].HasEffectId(id)) return true;
		}
		return false;
	}

	/// <summary>
	/// 移除特效
	/// </summary>
	/// <param name="id"></param>
	public void RemoveEffect(int id)
	{
		for (int i = 0; i < effectsQueue.Count; i++)
		{
			if (effectsQueue[i].HasEffectId(id))
			{
				Debug.Log("移除纸杯特效： " + id);
				effectsQueue[i].Dispose(id);
                // When the current effect has no ids left and is not first in the queue, the
                // effect before it is toggled and becomes current.
                if (curNormalEffect == effectsQueue[i] && i > 0 && curNormalEffect.EffectNums <= 0)
                {
					curNormalEffect = null;
					effectsQueue[i - 1].Switch();
					curNormalEffect = effectsQueue[i - 1];
				}
				// Empty effects are destroyed and removed from the queue; the break that follows
				// keeps the shifted index from being used again.
				if (effectsQueue[i].EffectNums<=0)
				{
					GameObject.Destroy(effectsQueue[i].gameObject);
					effectsQueue.RemoveAt(i);
				}
				if(effectsQueue.Count==0)
				{
					ResourceMgr._Instance.IsBlockingEffect = false;
					OceanMainCamera._instace.PopCanvas(OceanMainCamera.CanvasType.EffectCanvas);
				}
				break;
			}
		}
	}


    public bool HasProfile(out  Dictionary<int, string> fileInfos)
	{
		// If the stored version differs from currentProfileVersion, the saved lists are wiped
		// before reading.
		CheckCurrentProfileVersion();
		string json = PlayerPrefs.GetString("PQNormalCupFiles");
		if (string.IsNullOrEmpty(json))
		{
			fileInfos = null;
			return false;
		}
		fileInfos = JsonUtility.FromJson<Serialization<int, string>>(json).ToDictionary();

		// The entry is deleted and each path is added back only if its file still exists, and then
		// the map is read again from the rebuilt entry.
		PlayerPrefs.DeleteKey("PQNormalCupFiles");
		PlayerPrefs.Save();

		foreach (var item in fileInfos.Keys)
		{
			var paths = fileInfos[item].Split(';');
			// Stops before the empty piece left by the final ';'.
			for (int i = 0; i < paths.Length-1; i++)
			{
				if (System.IO.File.Exists(paths[i]))
				{
					AddProfilePath(paths[i],item);
				}
			}
		}
		json = PlayerPrefs.GetString("PQNormalCupFiles");
		fileInfos = string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<Serialization<int, string>>(json).ToDictionary();

		return fileInfos != null;
	}
    public void DeleteProfilePath(string path, int key)
	{
		var json = PlayerPrefs.GetString("PQNormalCupFiles");
		if (string.IsNullOrEmpty(json))
		{
			return;
		}
		var dictionary = JsonUtility.FromJson<Serialization<int, string>>(json).ToDictionary();
		
		if (dictionary.ContainsKey(key))
		{
			//移除路径
			string[] paths = dictionary[key].Split(';');
			// Tracks where paths[i] starts in the string: for "a;bb;c;" and path "bb", index
			// reaches 2 and three characters are removed, leaving "a;c;".
			int index = 0;
			for (int i = 0; i < paths.Length; i++)
			{
				if (string.Compare(path, paths[i]) == 0)
				{
					dictionary[key] = dictionary[key].Remove(index, path.Length + 1);
					PlayerPrefs.SetString("PQNormalCupFiles", JsonUtility.ToJson(new Serialization<int, string>(dictionary)));
					break;
				}
				else
				{
					index += paths[i].Length + 1;
				}
			}

		}
		PlayerPrefs.Save();

	}
	public void AddProfilePath(string path, int key)
	{
		string json = PlayerPrefs.GetString("PQNormalCupFiles");

		//如果数据库为空则添加
		if (string.IsNullOrEmpty(json))
		{
			var dictionary = new Dictionary<int, string>();
			// Every path is stored with a ';' after it, so each entry always ends in a separator.
			dictionary.Add(key, path + ";");
			PlayerPrefs.SetString("PQNormalCupFiles", JsonUtility.ToJson(new Serialization<int, string>(dictionary)));
		}
		else
		{
			var dictionary = JsonUtility.FromJson<Serialization<int, string>>(json).ToDictionary();
			if (dictionary.ContainsKey(key))
			{
				dictionary[key] = dictionary[key] + path + ";";
				PlayerPrefs.SetString("PQNormalCupFiles", JsonUtility.ToJson(new Serialization<int, string>(dictionary)));
			}
			else
			{
				dictionary.Add(key, path + ";");
				PlayerPrefs.SetString("PQNormalCupFiles", JsonUtility.ToJson(new Serialization<int, string>(dictionary)));
			}
		}
		PlayerPrefs.Save();
	}
	public bool HasProfileKey(int key)
	{
		var hasKey = false;

		var json = PlayerPrefs.GetString("PQNormalCupFiles");

		if (!string.IsNullOrEmpty(json))
		{
			var dictionary = JsonUtility.FromJson<Serialization<int, string>>(json).ToDictionary();
			if (dictionary.ContainsKey(key))
			{
				 hasKey = true;
			}
		}
		return hasKey;
	}

	private void CheckCurrentProfileVersion()
	{
		// A missing version reads as -1, so the first run also clears any list saved earlier.
		if (PlayerPrefs.GetInt("CurrentProfileVersion", -1) != currentProfileVersion)
		{
			//如果不相等
			PlayerPrefs.DeleteKey("PQNormalCupFiles");
			PlayerPrefs.SetInt("CurrentProfileVersion", currentProfileVersion);
			PlayerPrefs.Save();
		}
	}
	
	int currentProfileVersion
	{
		get
		{
			return 1;
		}
	}


	#endregion
}
