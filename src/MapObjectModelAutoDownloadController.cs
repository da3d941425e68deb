/*
 * Checks whether the asset bundles behind a set of model names are missing and can start
 * downloading them. Each name is lowercased and given the suffix "_model.ab" to form the bundle
 * name, which is checked on the shared AssetBundleManager. Missing bundles are collected first and
 * are downloaded only when the caller asks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// 地图上建筑物模型的自动下载控制
/// </summary>
public class MapObjectModelAutoDownloadController
{

    public const string ModelPerfabPath = "Assets/Art/AbResources/HopEnv/Pedestrian/{0}.prefab";

    //有缺少模型则返回true，需要时开始下载
    public static bool HasMissingModels(string[] modelNames, bool needDownload)            
    {
        List<string> models = new List<string>();
        
        for (int i = 0; i < modelNames.Length; i++)
        {
            // For example "Tree" becomes "tree_model.ab".
            var abName = modelNames[i].ToLower() + "_model.ab";
            if(QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, abName))
            {
                models.Add(abName);
            }
        }

        if(models.Count == 0)
        {
            return false;
        }
        else
        {
            if (needDownload)
            {
                for (int i = 0; i < models.Count; i++)
                {
                    //自动下载缺失
                    QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, models[i]);
                }
                
            }
            return true;
        }

    }


}
