/*
 * Singleton that loads the characters used on a puzzle stage, tracks which one the player
 * controls, and drives the skill gauge and the top card display from it. LoadCharactor chooses the
 * cards for the stage type (infinity, villains or normal), queues their UserCardData and records
 * each slot's remaining skill piece count. OnLoading then creates one CharaDataPack per queued
 * card, waiting for each to finish before starting the next. Party entries fill m_CharaDatas from
 * index 0, and a villain entry, when present, follows at index m_PartyCharaNum. Initialize must
 * run first, because loading is a no-op while the list is null; Release frees every pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


//
//
//
public class PuzzleCharaManager : SingletonMonoBehaviour<PuzzleCharaManager> 
{
//
// キャラ情報管理

// 表示

	[SerializeField]
	private CardRenderer m_PuzzleMainCardRenderer = null;

// 演出

/// データ

	/** キャラ情報 */
	private List<CharaDataPack> m_CharaDatas;

	/** プレイヤーが操作できるキャラ数 */
	private int m_PartyCharaNum;
	/** 敵キャラ数 */
	private int m_VillainsNum;

	/** 表示キャラを決定づけるインデクス */
	private int m_ViewCharaIndex;

	/** ロード対象キャラを管理する */
	private List<UserCardData> m_LoadingCharaList;
	/** ロード処理を行うコルーチン */
	private IEnumerator m_LoadEnumerator;

	/** 編成するキャラのスキルピース作成可能回数 */
	private List<int> m_EnableSkillUsedCounts = new List<int>();


	/** エラー用dataを返却するための static */
	private static readonly CharaDataPack ERROR_DATA = new CharaDataPack();


	/// メインカード設定
	public CardRenderer MainCareRenderer {
		get { return m_PuzzleMainCardRenderer; }
	}

	/** ユーザーキャラ数をゲットする */
	public int PartyCharaNum
	{
		get { return m_PartyCharaNum; }
	}

	/** 視点インデクスをゲットする */
	public int ViewIndex
	{
		get { return m_ViewCharaIndex; }
	}

	/** 現在選択されているデータを取得する */
	public CharaDataPack ViewCharaData
	{
		// Returns ERROR_DATA when the index falls outside the party range.
		get { return GetPartyCharactorData(m_ViewCharaIndex); }
	}

	/** ヴィランズグリムマリーのデータを取得する */
	public CharaDataPack VillainsCharaData
	{
		get
		{
			if (m_CharaDatas == null)
			{
				return ERROR_DATA;
			}
			// The villain sits directly after the party. With five party members it is at index 5,
			// so Count must be at least 6.
			if (m_CharaDatas.Count <= m_PartyCharaNum)
			{
				return ERROR_DATA;
			}

			return m_CharaDatas[m_PartyCharaNum];
		}
	}

	protected override void Initialize()
	{
		// A non-null list is what allows LoadCharactor and AddCharactor to run.
		m_CharaDatas = new List<CharaDataPack>();
		
		m_PartyCharaNum = 0;
		m_VillainsNum = 0;
		m_ViewCharaIndex = 0;
	}

	protected override void Release()
	{
		if (m_PuzzleMainCardRenderer != null)
		{
			m_PuzzleMainCardRenderer.Reset();
		}

		// The coroutine is stopped before the packs are freed, so it cannot append a pack
		// afterwards.
		CancelLoadCharactor();

		if (m_CharaDatas != null)
		{
			// Null slots left by ReleaseOldMainCharactor are skipped.
			for (int i = m_CharaDatas.Count - 1; i >= 0; i--)
			{
				if (m_CharaDatas[i] == null)
				{
					continue;
				}
				m_CharaDatas[i].Release();
			}
			m_CharaDatas.Clear();
			m_CharaDatas.Capacity = 0;
			// After this, loading does nothing until Initialize runs again.
			m_CharaDatas = null;

			m_PartyCharaNum = 0;
			m_VillainsNum = 0;
		}

		m_ViewCharaIndex = 0;
	}
	

/// ロード

	/** キャラのロードを開始する */
	public void LoadCharactor()
	{
		if (m_CharaDatas == null)
		{
			return;
		}

		m_PartyCharaNum = 0;
		m_VillainsNum = 0;

	/// パーティキャラデータロード

		// 無限抗争固有処理
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
		{
			// The party count comes from PuzzleTemp, but four cards are always queued, and
			// GetPartyCharactorData exposes only the first m_PartyCharaNum of them.
			m_PartyCharaNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetCharactorNum();
			for (int i = 0; i < 4; i++)
			{
				AddCharactor(UserCardData.GetUserCardData((SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetCharaId(i))));

				// 使用不可能	
				m_EnableSkillUsedCounts.Add(SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetEnableCreateSkillPieceCount(i));
			}
		}
			// ヴィランズ固有処理
			else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
		{
			// Five party cards are queued first, then the villain, so the party is at indexes 0 to
			// 4 and the villain at 5.
			for (int i = 0; i < 5; i++)
			{
				UserCardData data = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard(i).m_CardData;
				AddCharactor(data);
				++m_PartyCharaNum;

				// スキルピースのリセット
				{
					m_EnableSkillUsedCounts.Add(SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetEnableCreateSkillPieceCount(i));
				}

			}

			// ヴィランズグリムマリーをロードする
			AddCharactor(new UserCardData(SingletonBase<PuzzleStageSelectInfo>.GetInstance().VillainsData.CardId, 0, false, 0));
			++m_VillainsNum;
		}
			// ノーマル固有処理
			else
		{
			// Only the player's main card is queued, at index 0.
			int cardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
			AddCharactor(UserCardData.GetUserCardData(cardId));
			++m_PartyCharaNum;

			// チュートリアル
			if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
			{
				// チュートリアル中はスキルゲージを武装スキルで埋められてしまうので、ちょくちょく削っておく
				SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.SetEnableCreateSkillPieceCount(0, 1);
			}
		
			// スキルピースのリセット
			{	
				m_EnableSkillUsedCounts.Add(SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetEnableCreateSkillPieceCount(0));
			}
		}

		// 操作キャラの変更でスキルピースカウンターが破壊されるので、一度ローカルに保存しておく
		SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.LocalSave(true);

		// 動的リサイズ
		int num = m_PartyCharaNum + m_VillainsNum;
		if (num > 0)
		{
			// Reserves space for the party plus the villain.
			m_CharaDatas.Capacity = num;
		}

		
		// ロード対象
		m_LoadEnumerator = OnLoading();
		// A non-null m_LoadEnumerator is what IsLoading reports, until OnLoading clears it.
		StartCoroutine(m_LoadEnumerator);
	}

	/** ロード対象キャラを追加する */
	private void AddCharactor(UserCardData data)
	{
		// No-op before Initialize or after Release.
		if (m_CharaDatas == null)
		{
			return;
		}

		if (m_LoadingCharaList == null)
		{
			m_LoadingCharaList = new List<UserCardData>();
		}
		m_LoadingCharaList.Add(data);
	}

	/** 非同期的に続いているロード処理をキャンセルする */
	public void CancelLoadCharactor()
	{
		if (m_LoadEnumerator != null)
		{
			// Stops only this queue; a pack that has already started keeps loading in its own
			// coroutine on AppSystemManager.
			StopCoroutine(m_LoadEnumerator);
		}
		m_LoadEnumerator = null;

		if (m_LoadingCharaList != null)
		{
			m_LoadingCharaList.Clear();
		}
		m_LoadingCharaList = null;
	}

	/** 非同期的にキャラロードを行う処理 */
	private IEnumerator OnLoading()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		for (int i = 0; i < m_LoadingCharaList.Count; ++i)
		{
			// キャラをロードしていく
			CharaDataPack data = new CharaDataPack();
			// i == 0 lets the first queued entry use the id-1 fallback. Each run builds a new
			// list, so the single card queued by LoadNextSubCharactor is also loaded as main.
			data.Load(m_LoadingCharaList[i], i == 0);
			// Added before its load finishes, so list order follows queue order, and the pack's
			// fields hold defaults until IsLoading turns false.
			m_CharaDatas.Add(data);

			// Waiting here means the packs load one at a time, in order.
			while (data.IsLoading)		// 1つのデータを確認するだけで下手に処理が終了してしまう
			{
				yield return wait;
			}
		}

		// Clears the enumerator and the queue, so IsLoading becomes false and the next load starts
		// a fresh list.
		CancelLoadCharactor();
	}

	/** キャラ情報データロード中かをチェックする */
	public bool IsLoading()
	{
		return (m_LoadEnumerator != null);
	}

/// スキル関連

	/** 再生中のキャラが対象のスキルピースを作成可能かどうかを取得する，操作キャラ取得と情報取得の同時処理は重いので使用を控える */
	public int GetCurrentEnableCreateSkillPieceCount()
	{
		// チュートリアルは1固定にする
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
		{
			// The tutorial always reports 1, whatever the stored counts are.
			return 1;
		}

		// A view index with no recorded count is treated as 0.
		if (m_EnableSkillUsedCounts.Count <= ViewIndex)
		{
			return 0;
		}
		if (ViewIndex < 0)
		{
			return 0;
		}
		return m_EnableSkillUsedCounts[ViewIndex];
	}

	/** 再生中のキャラのスキルピース作成回数を1減らす */
	public bool UpdateCurrentEnableCreateSkillPieceCount()
	{
		if (m_EnableSkillUsedCounts.Count <= ViewIndex)
		{
			return false;
		}
		// The count never goes below zero; at zero the call returns false and records nothing.
		if (m_EnableSkillUsedCounts[ViewIndex] <= 0)
		{
			// 0以下に計算できない処理
			return false;
		}
		m_EnableSkillUsedCounts[ViewIndex] -= 1;

		// チュートリアル味はログ送信ものは通さない
		if (!SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage)
		{
			// ログ送信
			SingletonBase<PuzzlePlayLogInfo>.GetInstance().CreateSkillPiece(ViewIndex);

			// チュートリアル味はローカルの保存もしない
			SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.UpdateCreateSkillPiece(ViewIndex, this.GetPartyCharactorData(ViewIndex).CharaId, AppServerTimer.Instance.GetServerDate());				
		}

		return true;
	}

	/// スキル解放ターン数を取得する
	/// @return スキル解放ターン数
	public int GetCurrentCharaSkillLockTurn()
	{
		// Cards without a friend id have no lock; for friend cards it is 6 minus the skill level,
		// so level 2 gives 4 turns.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard(m_ViewCharaIndex).m_FriendId <= 0)
		{
			//フレンドじゃないキャラは編成してるだけ
			return 0;
		}
		return 6 - ViewCharaData.Data.GetSkillLevel();
	}

/// 情報取得および表示

	/** キャラを設定する */
	public void SetPlayableCharactor(int index)
	{
		if (m_CharaDatas == null)
		{
			return;	
		}

		if (index < 0)
		{
			index = 0;
		}

		if (index >= m_PartyCharaNum)
		{
			// Clamped into the party range; with 3 members, index 5 becomes 2. With no party, the
			// index is -1 and ViewCharaData returns ERROR_DATA.
			index = m_PartyCharaNum - 1;
		}

		m_ViewCharaIndex = index;

		// スキルゲージの数値定義
		{
			// The gauge's needed piece count, mark and limit are all taken from the newly selected
			// pack.
			SkillGauge.InitGaugeValue(ViewCharaData.Data.GetNeedPieceNum());
		}

		// スキルゲージのマーク
		{
			if (ViewCharaData.CharaSet != null)
			{
				SkillGauge.SetMarkIcon(ViewCharaData.CharaSet.GetSkillSymbolImage());
			}
			else
			{
				SkillGauge.SetMarkIcon(null);
			}
		}

		// スキルゲージの色
		{
			SkillGauge.SetSkillLimitNum(GetCurrentEnableCreateSkillPieceCount());
		}

		// ログ用　キャラピースカウント
		{
			SingletonBase<PuzzlePlayLogInfo>.GetInstance().PrepareSkillPieceCount(index);
		}

		// ハイライト
		{
			SingletonBase<SelectStageColorChecker>.GetInstance().SetPlayableCharaColor(ViewCharaData.Colors);
		}
	}

	/** マリーを上部に表示させる */
	public void ShowTopCharactor()
	{
		if (m_PuzzleMainCardRenderer == null)
		{
			return;
		}

		// On villain stages the top card always shows the villain; otherwise it shows the selected
		// party member.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage) {
			m_PuzzleMainCardRenderer.Set(VillainsCharaData, true);
		} else {
			m_PuzzleMainCardRenderer.Set(ViewCharaData, false);
		}
	}
	public void ShowTopCharactor(CharaDataPack chara)
	{
		if (m_PuzzleMainCardRenderer == null || chara == null)
		{
			return;
		}

		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage) {
			m_PuzzleMainCardRenderer.Set(chara, true);
		} else {
			m_PuzzleMainCardRenderer.Set(chara, false);
		}
	}

	/** 指定パーティインデクスのキャラ情報を取得する */
	public CharaDataPack GetPartyCharactorData(int partyIndex)
	{
		if (m_CharaDatas == null)
		{
			return ERROR_DATA;
		}
		// Only party slots are returned here; the villain is reached through VillainsCharaData.
		if (partyIndex < 0 || partyIndex >= m_PartyCharaNum)
		{
			return ERROR_DATA;
		}

		return m_CharaDatas[partyIndex];
	}

	/** 次のキャラをロードを進める */
	public void LoadNextSubCharactor(int loadIndex)
	{
		if (loadIndex < 0 || loadIndex >= m_PartyCharaNum)
		{
			return;		// エラー
		}

		// ロード中では次回ロードできない
		if (IsLoading())
		{
			return;
		}

		// すでに計算可能状態
		if (m_CharaDatas.Count > loadIndex)
		{
			return;		// ロード済み
		}

		// キャラをロードするために必要な情報だけ格納
		AddCharactor(UserCardData.GetUserCardData((SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetCharaId(loadIndex))));

		// 使用不可能	
		m_EnableSkillUsedCounts.Add(SingletonMonoBehaviour<GamePlayData>.GetInstance().PuzzleTemp.GetEnableCreateSkillPieceCount(loadIndex));

		// ロード対象
		m_LoadEnumerator = OnLoading();	// ロードを非同期適量で実行するため(線画の抽出が引っかかってる可能性あり)
		// The enumerator is stored, so IsLoading blocks another call until this load completes.
		StartCoroutine(m_LoadEnumerator);
	}

	/** マリー、スキルゲージ立ち絵を更新する */	
	public void ReleaseOldMainCharactor(int oldIndex)
	{
		if (oldIndex < 0 || oldIndex >= m_PartyCharaNum)
		{
			return;		// エラー
		}

		// Needs a slot that exists; for example, oldIndex 2 with Count 2 is ignored.
		if (m_CharaDatas == null || m_CharaDatas.Count <= oldIndex)
		{
			return;
		}

		// キャラを開放する
		if (m_CharaDatas[oldIndex] != null)
		{
			m_CharaDatas[oldIndex].Release();
		}
		// The slot is nulled rather than removed, so later indexes keep their positions.
		m_CharaDatas[oldIndex] = null;
	}

//
	/** メインカード画像を再設定する */
	public void ResetMainCardView()
	{
		m_PuzzleMainCardRenderer.Reset();
	}

	/** キャラ変更 */
	public void ChangeMainCardChara(CharaDataPack chara)
	{
		// The card view is reset only when the rarity changes, and the new character is then
		// shown.
		if (chara.Rarity != m_PuzzleMainCardRenderer.CharaRarity())
		{
			m_PuzzleMainCardRenderer.Reset();
		}

		ShowTopCharactor(chara);
	}

}
