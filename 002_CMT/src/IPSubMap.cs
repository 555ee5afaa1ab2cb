/*
 * Builds one sub map's stage icons. Each child under "stages" is a placeholder, replaced by an
 * instantiated icon prefab, and stage IDs are assigned consecutively from the area's first ID in
 * child order. Each icon's state comes from its star count and the last cleared stage. The icons
 * receive OnClearEffectOver and OnEndInitIcon, and OnEndInitAndEffect fires once every icon
 * reports initialized, so both public callbacks must be set before Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class IPSubMap : MonoBehaviour
{
	[SerializeField]
	private GameObject stageIconPrefab; // ステージアイコンのPrefab

	[SerializeField]
	private Animator lineImage;		// 接続線

	private int subMapID;
	public int SubMapID
	{
		get{ return subMapID; }
	}

	private bool isPlayAppearAnim = false;

	private List<IPMapStageIcon> m_Icons = new List<IPMapStageIcon>();

	// ステージアイコンに渡すコールバック
	public NoParameterDel OnClearEffectOver = null;
	public NoParameterDel OnEndInitAndEffect = null;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int subMapID, int ipEventID, int lastClearStageID, bool isFirstClear, bool isPlayAppearAnim)
	{
		this.isPlayAppearAnim = isPlayAppearAnim;
		this.subMapID = subMapID;

		CreateStageIcon(ipEventID, lastClearStageID);

		// アニメ再生中だけImageを表示状態にする
		if (lineImage != null)
		{
			// The connecting line's animator is enabled only when the appear animation plays.
			lineImage.enabled = isPlayAppearAnim;
		}
	}

	private void CreateStageIcon(int ipEventID, int lastClearStageID)
	{
		// A child named "stages" is required; its children's order defines the stage order.
		Transform stageTranceform = Helper.FindChild(this, "stages").transform;

		// サブマップに含まれているステージIDの開始ナンバーを取得する
		int stageIDStart = StageMasterData.GetFirstStageIdInSerialArea(AppDefine.EventType.IP, ipEventID, SubMapID);

		// 正しく取得できなかった場合は、壊れないように1をセットする
		if (stageIDStart <= 0)
		{
			stageIDStart = 1;
		}

		// まずは、アイコンを表示させるための空オブジェクトを書き換えておく。
		m_Icons.Clear();
		// The first pass creates every icon and fills m_Icons before any Init runs. This lets an
		// icon that finishes synchronously see the others as still pending, instead of firing
		// OnEndInitAndEffect early.
		foreach(Transform child in stageTranceform)
		{
			if(child == null)
				continue;
			
			IPMapStageIcon icon = Instantiate(stageIconPrefab).GetComponent<IPMapStageIcon>();

			icon.transform.position	= child.position;

			IPMapStageIconView iconView = child.GetComponent<IPMapStageIconView>();

			IPMapStageIconView.RewardIconView rewardIconView = IPMapStageIconView.RewardIconView.Right;
			Vector3 rewardIconAdjust = Vector3.zero;

			if (iconView != null)
			{	
				iconView.SetIPMapStageIcon(icon);

				rewardIconView = iconView.GetRewardIconView();

				rewardIconAdjust = iconView.GetRewardIconviewAsjust();
			}

			// 報酬アイコンの位置の原点を代入しておく
			icon.SetRewardIconOriginalPos();

			// 報酬アイコンの表示位置を設定する
			icon.SetRewardIconView(rewardIconView, rewardIconAdjust);

			m_Icons.Add(icon);

			// 空オブジェクトを非表示にしておく
			child.gameObject.SetActive(false);
		}

		// 実際にアイコンを表示させる
		foreach (IPMapStageIcon icon in m_Icons)
		{
			int starCount = GetStageStarCount(ipEventID, stageIDStart);

			IPMapStageIcon.State state = IPMapStageIcon.State.CanPlay;

			// Example: with lastClearStageID 4, stage 3 with 2 stars is Clear, stage 5 without
			// stars is CanPlay, and stage 6 is Lock.
			if(starCount > 0)
			{
				// 1つでも星が入っていたら開放済みとする
				state = IPMapStageIcon.State.Clear;
			}
			else if(lastClearStageID + 1 == stageIDStart)
			{
				state = IPMapStageIcon.State.CanPlay;
			}
			else
			{
				state = IPMapStageIcon.State.Lock;
			}

			icon.Init(stageIDStart, state, isPlayAppearAnim, IsNeedPlayClearEffect(stageIDStart), starCount,
				OnClearEffectOver, OnEndInitIcon
			);
				
			// The default SetParent keeps the world position, so the icon stays on its slot.
			icon.transform.SetParent(stageTranceform);

			// 次のステージの情報は1増えているはず
			stageIDStart++;
		}
	}

	/// <summary>
	/// ステージアイコンの初期化終了
	/// </summary>
	private void OnEndInitIcon()
	{
		// Each icon calls this when it finishes. The callback fires from the call in which every
		// icon in m_Icons is initialized.
		bool flg = true;

		foreach(IPMapStageIcon icon in m_Icons)
		{
			if(!icon.IsInitialized)
			{
				flg = false;
				break;
			}
		}

		// すべて終了したらコールバックを起動する
		if(flg && OnEndInitAndEffect != null)
			OnEndInitAndEffect();
	}
		
	private int GetStageStarCount(int ipEventID, int stageID)
	{
		return StageList.GetInstance().GetStageStarNum(AppDefine.EventType.IP, ipEventID, stageID);
	}

	// クリアエフェクトを再生する必要があるか
	private static bool IsNeedPlayClearEffect(int stageID)
	{
		// マップが存在していないなら再生できない
		if (!SingletonMonoBehaviour<IPMapManager>.IsExist)
			return false;

		// クリアしたことがあるステージ以外のときエフェクトを再生しない
		if (SingletonMonoBehaviour<IPMapManager>.GetInstance().InitLastClearStageId != stageID)
			return false;

		// はじめてのステージクリアでない場合は再生しない
		if (!SingletonMonoBehaviour<IPMapManager>.GetInstance().IsInitLastClearedStage)
			return false;

		// 星の数が増えて居ない場合は再生しない
		if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().StarNum <= SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldStarNum)
			return false;

		return true;
	}
}
