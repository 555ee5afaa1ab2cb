/*
 * Shows direction arrows around a piece chosen with the shovel. The root is hidden at start and is
 * shown and moved as a whole, while each of the four arrows is toggled on its own.
 */
using UnityEngine;

/// <summary>
/// シャベルで選んだ駒のまわりに出す、入れ替えられる向きの矢印
/// </summary>
public class ItemWandCursor : SingletonMonoBehaviour<ItemWandCursor>
{
	[SerializeField]
	private GameObject m_Root = null;
	[SerializeField]
	private GameObject m_Left = null;
	[SerializeField]
	private GameObject m_Right = null;
	[SerializeField]
	private GameObject m_Up = null;
	[SerializeField]
	private GameObject m_Down = null;

	protected override void Initialize()
	{
		SetActive(false);
	}

	protected override void Release()
	{
	}

	private GameObject Root
	{
		// Falls back to this object, so the cursor works without a separate root.
		get { return (m_Root != null) ? m_Root : gameObject; }
	}

	public void SetActive(bool isActive)
	{
		Root.SetActive(isActive);
	}

	/// <summary>
	/// 向きの矢印の表示
	/// </summary>
	public void CursorView(AppUtils.Direction dir, bool isView)
	{
		GameObject cursor = null;
		switch (dir)
		{
		case AppUtils.Direction.Left: cursor = m_Left; break;
		case AppUtils.Direction.Right: cursor = m_Right; break;
		case AppUtils.Direction.Up: cursor = m_Up; break;
		case AppUtils.Direction.Down: cursor = m_Down; break;
		}
		// Directions other than the four, or an unset arrow, change nothing.
		if (cursor != null)
		{
			cursor.SetActive(isView);
		}
	}

	public void SetLocalPosition(Vector3 position)
	{
		Root.transform.localPosition = position;
	}
}
