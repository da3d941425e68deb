/*
 * Keeps an in-memory record of which animator state names have been recorded as downloaded,
 * grouped by character key. The record is filled either by Add calls or by Init, which reads a
 * configuration whose "animIsDownload" entry maps each character to a list of state strings.
 * IsDownLoadAnim queries the record, and Clear and Init empty it. SerializeToJson writes it back
 * in the same shape that Init reads, and callers reach the object through a lazily created shared
 * instance.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

//AnimatorDownloadConfig
public class AnimatorDownloadConfig
{
	#region Instance
	public static AnimatorDownloadConfig _instance = null;
	/// <summary>
	/// The first read creates the object and later reads return that same one; because _instance is
	/// public, it can also be replaced or reset directly.
	/// </summary>
	public static AnimatorDownloadConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AnimatorDownloadConfig();
			}
			return _instance;
		}
	}
	#endregion

	//动态配置中查找animatorState是否已经成功下载过，只存动态bundle下载的animatorState
	//数据结构：角色-该角色已下载的AnimatorState列表
	private Dictionary<string, List<string>> AnimStateDowload = new Dictionary<string, List<string>>();

	public Dictionary<string, string> defaultStates;

    /// <summary>
    /// 清空数据
    /// </summary>
    public void Clear()
    {
        AnimStateDowload.Clear();
    }

	/// <summary>
	/// 增加数据项
	/// </summary>
	/// <param name="charactor">角色名称.</param>
	/// <param name="statusAnim">动作名称.</param>
	public void Add(string charactor, string statusAnim)
	{
		// The first Add for a character creates its empty list, so the lookup below always finds a
		// key.
		if(!AnimStateDowload.ContainsKey(charactor))
		{
			AnimStateDowload.Add(charactor,new List<string>());
		}

		// A name already listed for this character is ignored, so Add never stores a duplicate.
		if(AnimStateDowload[charactor].Contains(statusAnim))
		{
			return;
		}else
		{
			//保存已经成功下载的animatorState
			AnimStateDowload[charactor].Add(statusAnim);
		}
	}



	public bool IsDownLoadAnim(string charactor, string statusAnim)
	{
		// An unknown character gives false without creating an entry, unlike Add.
		if (!AnimStateDowload.ContainsKey(charactor))
		{
			return false;
		}
		return AnimStateDowload[charactor].Contains(statusAnim);
	}

	public void Init(bool loadFormConfFile = false)
	{
		// Clearing first means a failed or empty load leaves no stale entries behind.
		AnimStateDowload.Clear();

		string confName = "AnimatorDownloadConf";
		Dictionary<string, MTJSONObject> conf = null;
		if (loadFormConfFile)
		{
			string configPath = GameConfig.GetEditorConfigPath(confName);
			MTJSONObject configObj = MTJSON.Deserialize(FileUtil.ReadAllText(configPath), true);
			if (configObj == null)
			{
				// A null parse result returns without logging, unlike the null and empty cases
				// below.
				return;
			}
			conf = configObj.dict;
		}
		else
		{
			conf = GameConfig.GetConfigCompeleteScene(confName);
		}

		if (conf != null)
		{
			if (conf.Count > 0)
			{
				// Each character's value is read as a list whose items are taken as strings; for
				// example {"animIsDownload":{"Hero":["Idle","Run"]}} gives Hero -> [Idle, Run].
				Dictionary<string, MTJSONObject> animIsDownload = conf["animIsDownload"].dict;
				foreach (string charactor in animIsDownload.Keys)//遍历每个角色
				{
					MTJSONObject animList = animIsDownload[charactor];
					List<MTJSONObject> animStatelist = animList.list;
					string keyValue1 = charactor;
					AnimStateDowload.Add(keyValue1, new List<string>());
					for (int j = 0; j < animStatelist.Count; j++)
					{
						AnimStateDowload[keyValue1].Add(animStatelist[j].s);
					}
				}

			}
			else
			{
				MTDebug.LogError("[AnimatorDownloadConfig] Init config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("[AnimatorDownloadConfig] Init config is null");
		}
	}

	/// <summary>
	/// Produces {"animIsDownload":{character:[states...]}}, the structure Init reads, keeping each
	/// list in stored order.
	/// </summary>
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject animIsDownload = MTJSONObject.CreateDict();
		foreach (var animIsDownloadItem in AnimStateDowload)
		{
			MTJSONObject animList = MTJSONObject.CreateList();
			for (int j = 0; j < animIsDownloadItem.Value.Count; j++)
			{
				animList.Add(animIsDownloadItem.Value[j]);
			}
			animIsDownload.Set(animIsDownloadItem.Key, animList);
		}

		MTJSONObject ret = MTJSONObject.CreateDict();
		ret.Set("animIsDownload", animIsDownload);
		return ret;
	}
}
