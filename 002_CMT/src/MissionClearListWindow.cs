/*
 * Shows a popup listing newly cleared missions. Init fills the endless list with
 * MissionNoticeClear entries from the init dictionary, sets the mission button's touch state from
 * the Last flag, and stores an optional callback. When the open animation ends, the window banner
 * animation plays, then each list item's own animation. Closing runs the stored callback, or pops
 * one window through PopupWindowManager when there is none. The mission button opens the mission
 * popup on top of this one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using static MissionData;

public class MissionClearListWindow : PopupWithOnCloseCallback
{
    #region //定義================================================

    /// <summary>
    /// Hashed once so every Play call reuses the state id instead of hashing the string again.
    /// </summary>
    private static readonly int AnimStatePlay = Animator.StringToHash("MissionClearListWindowBanner");

	/// <summary>
	/// Keys into the Init dictionary; this window reads 2 to 4, alongside the keys BaseParameter
	/// defines.
	/// </summary>
	public class InitParameter : PopupWindowBase.BaseParameter
    {
        // 通信完了？
		public const int Last 				= 2;
		// お知らせ結果リスト
		public const int ListInfo			= 3;
		// コールバック
		public const int Cb					= 4;
    }

    #endregion
    #region //変数================================================
	[SerializeField]
	private MissionClearEndlessList endlessList;

	[SerializeField]
	private ExclusionButton m_MissionBtn;

    [SerializeField]
	private Animator _animator;

	private System.Action m_OnCallBack;

    #endregion
    #region //関数================================================
	//--------------------------------------
	// 初期化
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

        // When Last is absent, the button keeps whatever touch state it already had.
        if(initData.ContainsKey(InitParameter.Last))
        {
            // まだある場合
            if ((bool)initData[InitParameter.Last])
            {
                if(m_MissionBtn != null)
                    m_MissionBtn.SetTouchActive(true);
            }
            // もう無し
            else
            {
                if(m_MissionBtn != null)
                    m_MissionBtn.SetTouchActive(false);
            }
        }

		if (endlessList != null)
		{
			// The list is initialised with a null argument before any data is added to it.
			endlessList.Init(null);
		
			if (initData.ContainsKey(InitParameter.ListInfo))
				endlessList.ClearAndAddDatas( (List<MissionNoticeClear>)initData[InitParameter.ListInfo] );
		}

		if (initData.ContainsKey(InitParameter.Cb))
		{
			// Likewise, a value under Cb that is not a System.Action throws at this cast.
			m_OnCallBack = (System.Action)initData[InitParameter.Cb];
		}

		
	}

	//--------------------------------------
	// 再生終了？
	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();
        _animator.Play(AnimStatePlay);
		// 項目のアニメ再生
		for (int i = 0 ; i < endlessList.Items.Count ; i++)
		{
			// Each entry in endlessList.Items is treated as a MissionClearEndlessItem and told to
			// play its animation, after the banner state has started.
			MissionClearEndlessItem item = endlessList.Items[i] as MissionClearEndlessItem;
			item.PlayAnimation();
		}
	}

	//--------------------------------------
	// カテゴリ毎の達成文字列取得
	private string GetCategoryText(AppDefine.MissionKind missionKind)
	{
		// Maps the three mission kinds to their cleared-banner text; any other kind yields an
		// empty string.
		switch (missionKind)
		{
		case AppDefine.MissionKind.Daily: return "デイリーミッション達成！";
		case AppDefine.MissionKind.Weekly: return "ウィークリーミッション達成！";
		case AppDefine.MissionKind.Main: return "メイン達成！";
		default: return string.Empty;
		}
	}

	//--------------------------------------
	// 閉じるボタンイベント
    public void OnClick_Close()
    {
		// 汎用プロパティ
		if (m_OnCallBack != null)
		{
			// A stored callback replaces the default close: the window is not popped here, and
			// closing is left to the callback.
			m_OnCallBack();
			return;
		}

        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

	//--------------------------------------
	// ミッションボタンイベント
    public void OnClick_Mission()
    {
		/// ポップアップマネージャー取得
		PopupWindowManager mgr = SingletonMonoBehaviour<PopupWindowManager>.GetInstance();
		// Opens the mission popup with no init data and the default back type; this window stays
		// open underneath.
		mgr.OpenWindow(PopupWindowManager.PopupKind.Mission, null, PopupWindowManager.WindowBackType.Default);
	}

    #endregion
}
