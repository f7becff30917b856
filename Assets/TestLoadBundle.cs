/*
 * Waits two seconds after start, loads the pqnormalcupeffect bundle through AssetBundleMgr, and
 * instantiates its NormalCup prefab as a test.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LordeTra;

public class TestLoadBundle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(TestLoad());
    }

    IEnumerator TestLoad()
    {
        yield return new WaitForSeconds(2);
        AssetBundleMgr._Instance.LoadBundle("lordetra.pqnormalcupeffect", true);

        // Loading the asset needs the bundle to have been loaded by the line above first.
        var prefab = AssetBundleMgr._Instance.LoadAssetFromBundle<GameObject>("lordetra.pqnormalcupeffect", "NormalCup");
        Instantiate(prefab);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
