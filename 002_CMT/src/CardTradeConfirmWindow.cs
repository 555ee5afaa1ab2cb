/*
 * Confirmation popup for a card trade. Init reads its Param from key 999 of the init data, shows
 * the caution panel matching the confirm type and sets the card icon. OnClickButton reports the
 * choice through onClose, then closes and destroys the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CardTradeConfirmWindow : PopupWindowBase
{
	public class Param
	{
		public enum ConfirmType
		{
			SkillLevelMax,		// スキルMAX
			Strength,			// 強化したカード
		}
		public CardTradeConfirmWindow.Param.ConfirmType type;
		public int cardId;
		public UnityEngine.Events.UnityAction<bool> onClose;
	}
	[Serializable]
	public class Caution
	{
		public RectTransform transSkillLevelMax;
		public RectTransform transStrength;
	}

	[SerializeField] private CardIconViewer _cardIconViewer;
	[SerializeField] private CardTradeConfirmWindow.Caution _cautionParam;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(System.Collections.Generic.Dictionary<int, object> initData)
	{
		// Key 999 must be present, since the dictionary indexer throws otherwise.
		_param = (CardTradeConfirmWindow.Param)initData[999];
		base.Init(initData);

		// 種類に応じた注意を表示
		switch (_param.type)
		{
			case CardTradeConfirmWindow.Param.ConfirmType.SkillLevelMax:
				_cautionParam.transSkillLevelMax.gameObject.SetActive(true);
				_cautionParam.transStrength.gameObject.SetActive(false);
				break;
			case CardTradeConfirmWindow.Param.ConfirmType.Strength:
				_cautionParam.transSkillLevelMax.gameObject.SetActive(false);
				_cautionParam.transStrength.gameObject.SetActive(true);
				break;
		}

		_cardIconViewer.SetCardId(_param.cardId);
	}

	/// <summary>
	/// ボタンクリック.
	/// </summary>
	/// <param name="value">0以外ならOK.</param>
	public void OnClickButton(int value)
	{
		if (_param.onClose != null)
		{
			// Any nonzero value reports true; this is what releases coroutines waiting on onClose.
			_param.onClose(value != 0);
		}
		this.OnClieckdCloseAndDestroy();
	}

	private CardTradeConfirmWindow.Param _param;
}
