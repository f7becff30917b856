/*
 * Builds the tabletop background picker. On start it loads every asset from the tablesetting
 * bundle asynchronously and adds one toggle tile per asset to a grid: video tiles play a live
 * preview and image tiles show their texture. The chosen asset name is kept in PlayerPrefs under
 * SelectSeaBottom. It is applied either to the shared SeaBottom material or to a SeaBottomMedia
 * found in the scene. OnLoad sets the caption and widget type, and OnChange unloads the bundle
 * when the widget is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LordeTra;

public class TabletopSetting : SettingWidget
{
    private GridLayoutGroup grid;
    // Use this for initialization
    void Start()
    {
        // The grid may already be assigned; otherwise the first GridLayoutGroup among the children
        // is used, and the loading coroutine below relies on it.
        if (grid == null)
        {
            grid = GetComponentInChildren<GridLayoutGroup>();
        }
        StartCoroutine("LoadAllOceanAssets");
    }

    public override void OnLoad()
    {
        base.OnLoad();
        GlobalSettingMgr.instance.captionText.text = "Tabletop";
        widgetType = LeftClickSettingType.Tabletop;
    }

    public override void OnChange()
    {
        base.OnChange();
        AssetBundleMgr._Instance.UnLoadBundle("lordetra.tablesetting");
    }

    IEnumerator LoadAllOceanAssets()
    {
        AssetBundleMgr._Instance.LoadBundle("lordetra.tablesetting", true);
        // Yielding this request waits until every asset of the bundle has finished loading before
        // any tile is built.
        AssetBundleRequest assets = AssetBundleMgr._Instance.LoadAssetsFromBundleAsyn("lordetra.tablesetting");
        yield return assets;

        if (assets != null && assets.isDone)
        {
            ToggleGroup toggleGroup = grid.GetComponent<ToggleGroup>();
            // Read once before the loop to decide which tile starts switched on; the listeners
            // read the key again each time they fire.
            string selectSeaBottom = PlayerPrefs.GetString("SelectSeaBottom");
            GameObject settingItemPrefab = Resources.Load<GameObject>("Prefabs/TabletopSettingInfo");
            for (int i = 0; i < assets.allAssets.Length; i++)
            {
                var assetName = assets.allAssets[i].name;
                var gameObj = GameObject.Instantiate(settingItemPrefab, grid.transform);

                if(assetName.EndsWith(".mp4") || assetName.EndsWith(".avi"))
                {
                    // A video tile is kept only when a file of the same name sits in
                    // StreamingAssets, because the preview opens it relative to that folder;
                    // otherwise the new tile is destroyed and skipped.
                    if (!File.Exists(Application.streamingAssetsPath + "/" + assetName))//StreamingAsset里没有media，则不重载环境
                    {
                        Destroy(gameObj);
                        continue;
                    }
                    TabletopSettingInfoMedia settingInfoMedia = gameObj.GetComponent<TabletopSettingInfoMedia>();
                    if (settingInfoMedia)
                    {
                        settingInfoMedia.enabled = true;
                        settingInfoMedia.SetStart(assetName);
                    }

                    Toggle toggle = gameObj.GetComponent<Toggle>();
                    toggle.onValueChanged.AddListener(
                        (isOn) =>
                        {
                            if (isOn)
                            {
                                // Re-selecting the video that is already saved returns early, so
                                // switching the saved tile on at load time below does not restart
                                // the table's video.
                                if (String.Compare(PlayerPrefs.GetString("SelectSeaBottom"), assetName) == 0)
                                {
                                    return;
                                }
                                PlayerPrefs.SetString("SelectSeaBottom", assetName);
                                // Resources.Load hands back the shared material asset, so changing
                                // it affects every renderer that uses it.
                                Material bottomMaterial = Resources.Load<Material>("oceanMaterials/SeaBottom");
                                if (bottomMaterial)//已经加载出来了才可以换纹理
                                {
                                    SeaBottomMedia bottomMedia = FindObjectOfType<SeaBottomMedia>();
                                    if (bottomMedia)
                                    {
                                        bottomMedia.SetMedia(assetName);
                                        bottomMedia.enabled = true;
                                    }
                                }
                            }
                        }
                     );
                    toggle.group = toggleGroup;
                    // The group is set before isOn so turning this toggle on switches the others
                    // off; setting isOn raises onValueChanged when the toggle was off.
                    if(String.Compare(selectSeaBottom, assetName) == 0)
                    {
                        toggle.isOn = true;
                    }
                }
                else
                {
                    RawImage rawImage = gameObj.GetComponent<RawImage>();
                    rawImage.texture = assets.allAssets[i] as Texture;

                    Toggle toggle = gameObj.GetComponent<Toggle>();
                    toggle.onValueChanged.AddListener(
                        (isOn) =>
                        {
                            if (isOn)
                            {
                                // Image selection saves the texture name, turns the video
                                // component off so it no longer drives the surface, and puts the
                                // texture straight on the material; unlike the video branch this
                                // runs again when the saved tile is restored at load.
                                PlayerPrefs.SetString("SelectSeaBottom", rawImage.texture.name);
                                Material bottomMaterial = Resources.Load<Material>("oceanMaterials/SeaBottom");
                                if (bottomMaterial)
                                {
                                    SeaBottomMedia bottomMedia = FindObjectOfType<SeaBottomMedia>();
                                    if (bottomMedia)
                                    {
                                        bottomMedia.enabled = false;
                                    }
                                    bottomMaterial.mainTexture = rawImage.texture;
                                }

                            }
                        }
                    );
                    toggle.group = toggleGroup;
                    if (String.Compare(selectSeaBottom, assets.allAssets[i].name) == 0)
                    {
                        toggle.isOn = true;
                    }
                }
            }
        }
    }
}
