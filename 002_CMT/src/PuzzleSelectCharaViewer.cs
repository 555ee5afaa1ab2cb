/*
 * Overrides SetCardId to ignore the id and just switch off the card image renderer when present.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// パズル選択用のキャラ表示制御クラス。カード画像は表示しない
/// </summary>
public class PuzzleSelectCharaViewer : CardIconViewer
{
	public override void SetCardId(int cardId)
	{	
		//キャラ画像は非表示に
		if( CardImage != null) {
			CardImage.IsRendererEnable = false;
		}
	}
}
