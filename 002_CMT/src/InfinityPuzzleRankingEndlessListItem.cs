/*
 * Fills one row of an endless scrolling ranking list from an EventRankingList entry. SetData casts
 * the item data, picks the background and rank sprites, and shows a numeric rank only after third
 * place. It also starts a card thumbnail load and writes the name and high score.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// 無限ぱずるのランキングのENDLESSリスト.
public class InfinityPuzzleRankingEndlessListItem : TouchScrollEndlessListItem
{
	// 1位,2位,3位,4位以下.
	[SerializeField] private UnityEngine.UI.Image _imageRank;
	[SerializeField] private NumberViewer _numRank;
	[SerializeField] private UnityEngine.UI.Image _imageCard;
	[SerializeField] private UnityEngine.UI.Text _textName;
	[SerializeField] private NumberViewer _numScore;
	[SerializeField] private UnityEngine.UI.Image _imageBg;	// 自分の場合のみ変える.

	[SerializeField] private Sprite[] rankSprites;
	[SerializeField] private Sprite[] bgSprites;

	public override void SetData(EndlessListItemData itemData, int dataIndex)
	{
		base.SetData(itemData, dataIndex);

		InfinityPuzzleRankingEndlessListItemData tmpItemData = itemData as InfinityPuzzleRankingEndlessListItemData;
		EventRankingList info = tmpItemData.info;

		// Index 1 marks the player's own row.
		_imageBg.sprite = info.is_own ? bgSprites[1] : bgSprites[0];
		// Ranks 1 to 3 use sprites 0 to 2; rank 5 gives Min(4, 3) = 3, the sprite shared by all
		// lower ranks.
		_imageRank.sprite = rankSprites[Mathf.Min(info.rank - 1, 3)];

		if (info.rank > 3) {
			_numRank.gameObject.SetActive(true);
			_numRank.SetValue(info.rank, false, false);
		} else {
			_numRank.gameObject.SetActive(false);
		}
		
		ThumbnailLoader thumb = new ThumbnailLoader();
		thumb.SetTarget(_imageCard);
		thumb.LoadThumbnail(ObjKind.Card, info.chara_id);

		_textName.text = info.name;
		_numScore.SetValue(info.high_score, false, false);
	}
}
