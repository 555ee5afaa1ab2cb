using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 回復アイテムボタン用のスクリプト
/// </summary>
public class LifePurchaseNode : MonoBehaviour
{
	/// <summary> ライフ回復系Windowのスクリプト </summary>
	LifePurchaseWindow m_ParentWindow = null;
	/// <summary> 無限ライフ時の表示テキスト </summary>
	const string LIFE_INFINITY = "無限";

	/// <summary>
	/// 所有数数テキスト
	/// </summary>
	[SerializeField]
	Text m_NumText = null;
	/// <summary>
	/// 表示フォーマット（数）
	/// </summary>
	const string FORMAT_NUM = "{0}個";

	/// <summary>
	/// 価格テキスト
	/// </summary>
	[SerializeField]
	Text m_ValueText = null;
	/// <summary>
	/// 表示フォーマット（価格）
	/// </summary>
	const string FORMAT_VALUE = "￥{0}";

	//以下2つは回復しきってたときに操作対象となるパーツ
	/// <summary>
	/// タッチ可能/不可の背景画像
	/// </summary>
	[SerializeField]
	Image m_BackImage = null;
	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	ExclusionButton m_Button = null;
	
	/// <summary>
	/// ライフの回復数と必要数をまとめたstruct
	/// </summary>
	LifePurchaseInfo m_Info = new LifePurchaseInfo();


	/// <summary>
	/// 結構めんどくさい構造になってきたので、初期化しました。
	/// </summary>
	/// <remarks>
	/// 通常回復と課金回復で認識が異なり過ぎる
	/// </remarks>
	public void Init(LifePurchaseWindow window, LifePurchaseInfo info)
	{
		// The window is kept so a click can pass this node's info back to it.
		m_ParentWindow = window;
		m_Info = info;

		if (m_NumText != null)
		{
			if (info.m_UsingTiming == AppDefine.ItemUseTiming.Date)
			{
				// Timed items show the infinite label instead of a count.
				m_NumText.text = LIFE_INFINITY;
			}
			else
			{
				m_NumText.text = string.Format(FORMAT_NUM, m_Info.m_PurchaseNum);
			}
		}
		if (m_ValueText != null)
		{
			m_ValueText.text = string.Format(FORMAT_VALUE, m_Info.m_PurchaseValue);
		}
	}

	/// <summary>
	/// 回復量がオーバーするか確認
	/// </summary>
	public void CheckOverNum()
	{
		// Overflowing items are greyed and made untappable; otherwise both are restored.
		if (m_Info.IsOverMaxLife())
		{
			if (m_BackImage != null)
			{
				m_BackImage.color = Color.gray;
			}
			if (m_Button != null)
			{
				m_Button.SetTouchActive(false);
			}
		}
		else
		{
			if (m_BackImage != null)
			{
				m_BackImage.color = Color.white;
			}
			if (m_Button != null)
			{
				m_Button.SetTouchActive(true);
			}
		}
	}

	/// <summary>
	/// 回復アイテム購入開始
	/// </summary>
	public void OnClickForPurchase()
	{
		// Nothing happens if Init has not been called.
		if (m_ParentWindow == null)
		{
			return;
		}
		m_ParentWindow.OnPurchase(m_Info);
	}
}
