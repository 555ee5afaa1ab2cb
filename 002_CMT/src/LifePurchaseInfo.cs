using UnityEngine;

/// <summary>
/// ライフの回復数と必要数をまとめたstruct
/// </summary>
public struct LifePurchaseInfo
{
	/// <summary>
	/// 通常ライフ回復のポップアップのための構造体を返す
	/// </summary>
	public static LifePurchaseInfo NormalInfo
	{
		get
		{
			// Both presets return an all-default struct; the fields must be set by the caller.
			return default(LifePurchaseInfo);
		}
	}

	public static LifePurchaseInfo InfinityInfo
	{
		get
		{
			return default(LifePurchaseInfo);
		}
	}

	/// <summary>
	/// アイテムID
	/// 購入アイテムデータが渡される仕様です。
	/// データのPuzzleItemは10:回復石（通常）　30101:時限回復石（課金）です。ps 10030:時限回復石（無料）
	/// 上記に従ってID渡ししておけば問題ありません
	/// </summary>
	public int m_PurchaseId;
	/// <summary>
	/// 使用タイミング
	/// </summary>
	public AppDefine.ItemUseTiming m_UsingTiming;
	/// <summary>
	/// 購入数
	/// </summary>
	public int m_PurchaseNum;
	/// <summary>
	/// 購入額
	/// </summary>
	public int m_PurchaseValue;

	/// <summary>
	/// ステの所持数的に回復量がオーバーするか確認
	/// </summary>
	/// <remarks>
	/// 無限LPかつ
	/// 通常LPで所持数が多い場合に回復量オーバー（LP10回復石を20個もっている→+200しちゃう）
	/// </remarks>
	public bool IsOverMaxLife()
	{
		//無限LPはオーバーしない
		if (SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife)
		{
			// Returns true while infinite life is active, so the node is shown as unavailable.
			return true;
		}

		//無限LPアイテムはオーバーしない
		if (m_UsingTiming == AppDefine.ItemUseTiming.Date)
		{
			// Timed items used by date never count as overflowing.
			return false;
		}

		//通常時はオーバーしないか（MAXnple1とかだとオーバーしちゃう）
		return !SingletonMonoBehaviour<LifeManager>.GetInstance().IsEnableAddLife(m_PurchaseNum);
	}
}
