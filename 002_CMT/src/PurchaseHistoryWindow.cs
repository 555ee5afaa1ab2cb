/*
 * Fetches the player's purchase history from the server and passes it through the shared popup
 * init parameters. It then builds one text row per purchase, newest first, and shows an
 * empty-state object when there are none.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 購入履歴 (PopupKind.PurchaseHistory)。サーバーの課金履歴を新しい順に 1 行ずつ並べる。
/// </summary>
public class PurchaseHistoryWindow : PopupWindowBase
{
	public class InitParameter : BaseParameter
	{
		/// <summary>課金履歴 (List&lt;PurchaseInfo&gt;)</summary>
		public const int HistoryList = 2;
	}

	private const string ROW_FORMAT = "{0}  {1} ×{2}";

	[SerializeField] private AppScrollRect m_ScrollRect;
	[SerializeField] private GameObject m_NodePrefab;		// Text を持つ 1 行分
	[SerializeField] private GameObject m_EmptyObject;		// 履歴なしの表示

	private List<GameObject> m_Nodes = new List<GameObject>();

	/// <summary>
	/// 履歴を取ってから開く。isCashWindow ならいまのウィンドウの上に積み、閉じるとそこへ戻る。
	/// 通信に失敗したときは開かない (エラー表示は通信側が出す)。
	/// </summary>
	public static void ConnectAndOpen(bool isCashWindow)
	{
		var connection = new Connections();
		// The window opens only inside this callback, so nothing appears until the fetch answers.
		connection.PurchaseListFetch((list, isError) =>
		{
			if (isError)
			{
				return;
			}

			// TempInitParam is a shared dictionary; clearing it first keeps entries from an
			// earlier popup out of this one.
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(InitParameter.HistoryList, list ?? new List<PurchaseInfo>());
			if (isCashWindow)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PurchaseHistory, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
			}
			else
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseHistory, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
			}
		});
	}

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		List<PurchaseInfo> list = null;
		if (initData != null && initData.ContainsKey(InitParameter.HistoryList))
		{
			// A missing entry, or a value of another type, leaves the list null; it becomes an
			// empty list below.
			list = initData[InitParameter.HistoryList] as List<PurchaseInfo>;
		}
		SetList(list ?? new List<PurchaseInfo>());
	}

	private void SetList(List<PurchaseInfo> list)
	{
		// Rows from an earlier SetList are destroyed, so Init can run again without duplicate
		// rows.
		foreach (var node in m_Nodes)
		{
			if (node != null)
			{
				Destroy(node);
			}
		}
		m_Nodes.Clear();

		if (m_EmptyObject != null)
		{
			m_EmptyObject.SetActive(list.Count == 0);
		}
		// Without a prefab only the empty-state object is updated.
		if (m_NodePrefab == null)
		{
			return;
		}

		// 日付は "yyyy-MM-dd HH:mm:ss" の文字列なので、文字列の順がそのまま新旧の順になる
		foreach (PurchaseInfo info in list.OrderByDescending(x => x.date ?? string.Empty))
		{
			GameObject obj = Instantiate(m_NodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (obj == null)
			{
				continue;
			}
			if (m_ScrollRect != null)
			{
				m_ScrollRect.AddNode(obj);
			}
			obj.SetActive(true);

			Text text = obj.GetComponentInChildren<Text>();
			if (text != null)
			{
				// Example: a count of 3 gives the date, two spaces, the name, then ×3.
				text.text = string.Format(ROW_FORMAT, info.date, info.GetName(), info.obj_value);
			}
			m_Nodes.Add(obj);
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void OnClose()
	{
		// Pops one window off the popup stack.
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
}
