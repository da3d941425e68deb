/*
 * Fills one rank list row from an AnimalBallActivityUserModel.RankListItemData. Ranks 1, 2 and 3
 * each turn on their own badge and gift box, ranks 4 to 15 share one badge that shows the number
 * plus a gift box, and rank 16 or more shows only the plain number. Score, head icon and name are
 * filled for every row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using QuabeRex;

public class AnimalBallActivityRankListCell : ActivityMagicRankList.ItemUIBase
{
	public GameObject firstRankObj;
	public GameObject secondRankObj;
	public GameObject thirdRankObj;
	public GameObject fifteenRankObj;
	public GameObject fifteenRankText;
	public Text otherRankObj;
	public Text scoreText;
	public Image headIcon;
	public Text userName;
	public GameObject firstGiftBox;
	public GameObject secondGiftBox;
	public GameObject thirdGiftBox;
	public GameObject fifteenGiftBox;
	
	AnimalBallActivityUserModel.RankListItemData _data;

	public override void SetData(ActivityMagicRankList.ItemDataBase data)
	{
		// GetData returns this same cast object.
		_data = data as AnimalBallActivityUserModel.RankListItemData;
		firstRankObj.SetActive( _data.rank == 1);
		firstGiftBox.SetActive( _data.rank == 1);
		secondRankObj.SetActive(_data.rank == 2);
		secondGiftBox.SetActive(_data.rank == 2);
		thirdRankObj.SetActive(_data.rank == 3);
		thirdGiftBox.SetActive(_data.rank == 3);
		if(_data.rank >= 4 && _data.rank <= 15)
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

		// A rank of 0 or below matches none of the branches, so the row shows no badge or number.
		if(_data.rank >= 16)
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
