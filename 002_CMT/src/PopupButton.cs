/*
 * An ExclusionButton that also refuses presses while its enclosing popup is opening or closing.
 * With no parent popup, or with _ForceActive set, only the base rules apply.
 */
using UnityEngine;

/// <summary>
/// ポップアップ内のボタン
/// 排他ボタンの条件に加えて、置かれたウィンドウの開閉中は押せない。
/// </summary>
public class PopupButton : ExclusionButton
{
	private PopupWindowBase m_ParentWindow = null;

	protected override void Awake()
	{
		base.Awake();
		m_ParentWindow = GetComponentInParent<PopupWindowBase>();
	}

	public override bool IsActive
	{
		get
		{
			if (!base.IsActive)
			{
				return false;
			}
			if (m_ParentWindow == null || _ForceActive)
			{
				return true;
			}
			return !m_ParentWindow.IsOpening() && !m_ParentWindow.IsClosing();
		}
	}
}
