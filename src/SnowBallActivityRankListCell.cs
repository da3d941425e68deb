using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 排名.
/// </summary>
public class SnowBallActivityRankListCell : ActivityMagicRankList.ItemUIBase
{
	/// <summary>
	/// 冠军徽章.
	/// </summary>
	public GameObject firstRankObj;
	
	/// <summary>
	/// 亚军徽章.
	/// </summary>
	public GameObject secondRankObj;

	/// <summary>
	/// 季军徽章.
	/// </summary>
	public GameObject thirdRankObj;
	
	/// <summary>
	/// 4到15名徽章
	/// </summary>
	public GameObject fifteenRankObj;
	
	/// <summary>
	/// 4到15名的文本.
	/// </summary>
	public GameObject fifteenRankText;
		
	/// <summary>
	/// 16名及以后的名次.
	/// </summary>
	public Text otherRankObj;
	
	/// <summary>
	/// 分数.
	/// </summary>
	public Text scoreText;
	
	/// <summary>
	/// 头像.
	/// </summary>
	public Image headIcon;
	
	/// <summary>
	/// 玩家名字.
	/// </summary>
	public Text userName;

	/// <summary>
	/// 第1名的礼物.
	/// </summary>
	public GameObject firstGiftBox;
	
	/// <summary>
	/// 第2名的礼物.
	/// </summary>
	public GameObject secondGiftBox;

	/// <summary>
	/// 第3名的礼物.
	/// </summary>
	public GameObject thirdGiftBox;

	/// <summary>
	/// 4到15名的礼物.
	/// </summary>
	public GameObject fifteenGiftBox;
	
	/// <summary>
	/// 对应数据.
	/// </summary>
	private SnowBallActivityUserModel.RankListItemData _data;

	public override void SetData(ActivityMagicRankList.ItemDataBase data)
	{
		_data = (data as SnowBallActivityUserModel.RankListItemData);
		// Ranks 1 to 3 each get their own badge and gift, 4 to 15 share one badge and gift with
		// the number shown, and 16 and up show only the number. A rank of 0 or below shows none of
		// them.
		firstRankObj.SetActive(_data.rank == 1);
		firstGiftBox.SetActive(_data.rank == 1);

		secondRankObj.SetActive(_data.rank == 2);
		secondGiftBox.SetActive(_data.rank == 2);
		
		thirdRankObj.SetActive(_data.rank == 3);
		thirdGiftBox.SetActive(_data.rank == 3);

		if (_data.rank >= 4 && _data.rank <= 15)
		{ 
			fifteenRankObj.SetActive(true);
			fifteenRankText.GetComponent<Text>().text = _data.rank.ToString();
			fifteenGiftBox.SetActive(true);
		}
		else
		{
			fifteenRankObj.SetActive(false);
			fifteenGiftBox.SetActive(false);
		}

		if (_data.rank >= 16)
		{
			otherRankObj.gameObject.SetActive(true);
			otherRankObj.text = _data.rank.ToString();
		}
		else
		{
			otherRankObj.gameObject.SetActive(false);
		}
		
		scoreText.text = _data.scoreCount.ToString();
		_data.SetHeadIconAndName(headIcon, userName);
	}

	public override ActivityMagicRankList.ItemDataBase GetData()
	{
		return _data;
	}
}
