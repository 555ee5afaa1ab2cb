/*
 * Sets which buttons a stage result window shows. CheckActiveButton asks PuzzleStageSelectInfo
 * whether retry and next stage are allowed, for either a clear or a failure, and a consumption
 * detail object always follows its button. The upper button area is hidden when neither button is
 * active, and each layout parent stays visible only while at least one of its children is active,
 * so it must be checked after the buttons. The return-map button is always shown. Clear turns
 * everything back on. Show and Hide only change touch and the detail objects, not whether the
 * buttons themselves are active.
 */
using UnityEngine;
/// <summary>
/// ステージウィンドウのボタン表示チェック
/// </summary>
public class PuzzleWindowButtonViewChecker : MonoBehaviour
{

	[SerializeField]
	[Header("リトライボタン")]
	PopupButton				m_RetryButton				= null;

	[SerializeField]
	[Header("リトライボタンの消費詳細オブジェクト")]
	GameObject				m_RetryConsumptionDetailObj	 = null;

	[SerializeField]
	[Header("次のステージへボタン")]
	PopupButton				m_NextStageButton			= null;

	[SerializeField]
	[Header("次のステージへボタンの消費詳細オブジェクト")]
	GameObject				m_NextStageConsumptionDetailObj = null;

	/// <summary>
	/// Turned off when neither retry nor next stage is active.
	/// </summary>
	[SerializeField]
	GameObject				m_UpperButtonAreaObj		= null;

	[SerializeField]
	[Header("マップへ戻るボタン")]
	PopupButton				m_ReturnMapButton			= null;

	/// <summary>
	/// After a check each parent stays shown only if it has at least one active child.
	/// </summary>
	[SerializeField]
	[Header("レイアウトの親")]
	GameObject[]			m_ButtonLayoutParents		= null;

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		// Turns touch and the detail objects back on; the loop below then reactivates all layout
		// parents and both sub buttons.
		this.Show();

		// レイアウトの表示非表示.
		if (m_ButtonLayoutParents != null)
		{
			for (int i = 0, num = m_ButtonLayoutParents.Length; i < num; i++)
			{
				if (m_ButtonLayoutParents[i] == null)
				{
					continue;
				}

				m_ButtonLayoutParents[i].SetActive(true);
			}
		}

		// サブボタンの有効化.
		if (m_RetryButton != null) { m_RetryButton.gameObject.SetActive(true); }
		if (m_NextStageButton != null) { m_NextStageButton.gameObject.SetActive(true); }
	}

	/// <summary>
	/// ボタンをチェック
	/// </summary>
	public void CheckActiveButton(bool isCleared, bool isReturnMap, bool isFirstComplete)
	{
		var puzzleStageInfo = SingletonBase<PuzzleStageSelectInfo>.GetInstance();

		// 成功時のチェック.
		if (isCleared)
		{
			// リトライボタンチェック.
			if (m_RetryButton != null)
			{
				// After a clear, retry depends on the return-map flag and on whether this was the
				// first completion.
				var isViewRetry = puzzleStageInfo.IsCurrentStageEnableClearedRetry(isReturnMap, isFirstComplete);
				m_RetryButton.gameObject.SetActive(isViewRetry);
				if (m_RetryConsumptionDetailObj != null) m_RetryConsumptionDetailObj.SetActive(isViewRetry);
			}

			// 次のステージボタンチェック.
			if (m_NextStageButton != null)
			{
				var isViewNextStage = puzzleStageInfo.IsCurrentStageEnableNextStage(isReturnMap, isFirstComplete);
				m_NextStageButton.gameObject.SetActive(isViewNextStage);
				if (m_NextStageConsumptionDetailObj != null) m_NextStageConsumptionDetailObj.SetActive(isViewNextStage);
			}
		}
		// 失敗時のチェック.
		else
		{
			// リトライボタンチェック.
			if (m_RetryButton != null)
			{
				// After a failure, retry uses its own failure rule and next stage is always
				// hidden.
				var isViewRetry = puzzleStageInfo.IsCurrentStageEnableFailedRetry();
				m_RetryButton.gameObject.SetActive(isViewRetry);
				if (m_RetryConsumptionDetailObj != null) m_RetryConsumptionDetailObj.SetActive(isViewRetry);
			}

			// 次のステージボタンは表示しない.
			if (m_NextStageButton != null)
			{
				m_NextStageButton.gameObject.SetActive(false);
				if (m_NextStageConsumptionDetailObj != null) m_NextStageConsumptionDetailObj.SetActive(false);
			}
		}

		// A missing button counts as hidden. Example: retry inactive and next stage null turn the
		// upper area off.
		if ((m_RetryButton == null || !m_RetryButton.gameObject.activeSelf) && (m_NextStageButton == null || !m_NextStageButton.gameObject.activeSelf))
		{
			if (m_UpperButtonAreaObj != null)
			{
				m_UpperButtonAreaObj.SetActive(false);
			}
		}
		else if (m_UpperButtonAreaObj != null)
		{
			m_UpperButtonAreaObj.SetActive(true);
		}

		// ホームに戻るボタンは常に表示する.
		if (m_ReturnMapButton != null)
		{
			m_ReturnMapButton.gameObject.SetActive(true);
		}

		// レイアウトの表示非表示.
		if (m_ButtonLayoutParents != null)
		{
			// Runs last because it reads the active state of the buttons set above.
			for (int i = 0, num = m_ButtonLayoutParents.Length; i < num; i++)
			{
				this.CheckParentActive(m_ButtonLayoutParents[i]);
			}
		}
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		if (m_RetryButton != null)
		{
			// Only touch changes; the button stays active and visible.
			m_RetryButton.SetTouchActive(true);
		}
		if (m_RetryConsumptionDetailObj != null)
		{
			m_RetryConsumptionDetailObj.SetActive(true);
		}
		if (m_NextStageButton != null)
		{
			m_NextStageButton.SetTouchActive(true);
		}
		if (m_NextStageConsumptionDetailObj != null)
		{
			m_NextStageConsumptionDetailObj.SetActive(true);
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		if (m_RetryButton != null)
		{
			m_RetryButton.SetTouchActive(false);
		}
		if (m_RetryConsumptionDetailObj != null)
		{
			m_RetryConsumptionDetailObj.SetActive(false);
		}
		if (m_NextStageButton != null)
		{
			m_NextStageButton.SetTouchActive(false);
		}
		if (m_NextStageConsumptionDetailObj != null)
		{
			m_NextStageConsumptionDetailObj.SetActive(false);
		}
	}

	/// <summary>
	/// 指定オブジェクトのアクティブを確認し親の表示非表示を切り替える
	/// </summary>
	/// <param name="obj">Object.</param>
	void CheckParentActive(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		var objTransform = obj.transform;
		var childAllNum = objTransform.childCount;
		for (int childIndex = 0; childIndex < childAllNum; childIndex++)
		{
			// activeSelf is used because the parent may itself be off, which would make
			// activeInHierarchy false for every child.
			if (objTransform.GetChild(childIndex).gameObject.activeSelf)
			{
				obj.SetActive(true);
				return;
			}
		}

		obj.SetActive(false);
	}
}
