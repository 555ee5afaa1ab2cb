/*
 * Holds the player's current puzzle selection as one shared instance: event type and id, stage id
 * with its world and area, stage file name, plus the card-battle party, the villains opponent, the
 * drop-event stage and per-event lists of usable special skills. SelectStageData reloads its
 * cached stage whenever that cache no longer matches the selection, then rebuilds piece colors and
 * the action limit. Call SetSelectEvent before SetSelectStageId, because the world and area lookup
 * reads the current event type and id. Tutorial and villains stages are resolved by file name, so
 * SetSelectStageFileName must run before SelectStageData is read for them. CheckSpecialSkillUsed
 * fills the skill lists that GetSpecialSkillCharaIds and GetSpecialSkillUsedParam read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// パズルゲームへの選択してきた情報
/// </summary>
public class PuzzleStageSelectInfo : SingletonBase<PuzzleStageSelectInfo>
{
	//-----------------------------------------------
	// for external reference.
	//-----------------------------------------------
	public AppDefine.EventType SelectEventType { get => m_SelectEventType;}
	protected AppDefine.EventType m_SelectEventType = AppDefine.EventType.Normal;

	public int SelectEventId { get => m_SelectEventId; }
	protected int m_SelectEventId;

	/// <summary>
	/// Only IP stages expose their event id as the world map to show; every other event type gives
	/// 0.
	/// </summary>
	public int ViewWorldMapId {
		get {
			if (IsEventStage) return m_SelectEventId;
			return 0;
		}
	}

	public bool IsTutorialStage { get { return m_SelectEventType == AppDefine.EventType.Tutorial; } }
	public bool IsNormalStage { get { return m_SelectEventType == AppDefine.EventType.Normal; } }
	public bool IsVillainsStage { get { return m_SelectEventType == AppDefine.EventType.Villains; } }
	public bool IsEventStage { get { return m_SelectEventType == AppDefine.EventType.IP; } }
	public bool IsPointStage { get { return m_SelectEventType == AppDefine.EventType.Point; } }
	public bool IsInfinityStage { get { return m_SelectEventType == AppDefine.EventType.Infinity; } }
	public bool IsDropStage { get { return m_SelectEventType == AppDefine.EventType.Drop; } }
	/// <summary>
	/// True only for a drop stage once every normal stage (event id 0) is cleared; before that,
	/// drop stages count as ordinary drop stages.
	/// </summary>
	public bool IsRandomDropStage
	{
		get
		{
			if (!IsDropStage) return false;
			if (StageList.GetInstance().IsClearedAllStage(AppDefine.EventType.Normal, 0)) return true;
			return false;
		}
	}
	/// <summary>
	/// Drop and Point stages are the two event types treated as giving event rewards.
	/// </summary>
	public bool IsEventRewardStage
	{
		get { return m_SelectEventType == AppDefine.EventType.Drop || m_SelectEventType == AppDefine.EventType.Point; }
	}

	/// <summary>
	/// 選択したワールド
	/// </summary>
	public int SelectWorldId { get => m_SelectWorldId; }
	protected int m_SelectWorldId = 1;

	/// <summary>
	/// 選択したエリア
	/// </summary>
	public int SelectAreaId { get => m_SelectAreaId; }
	protected int m_SelectAreaId = 1;

	/// <summary>
	/// 選択したステージ
	/// </summary>
	public int SelectStageId { get => m_SelectStageId; }
	protected int m_SelectStageId = 1;

	/// <summary>
	/// Compared by SelectStageData against the cached stage's file name for tutorial and villains
	/// stages.
	/// </summary>
	protected string m_SelectStageFileName;

	//-----------------------------------------------
	// カードバトル呼び出し元保持用
	//-----------------------------------------------
	public AppDefine.EventType SelectEventTypeFromCardScene { get => m_SelectEventTypeFromCardScene; }
	/// <summary>
	/// These three fields are a snapshot taken by MemorizeSelectStageInfo, so the selection can be
	/// restored after a card battle changes it.
	/// </summary>
	protected AppDefine.EventType m_SelectEventTypeFromCardScene = AppDefine.EventType.Normal;

	public int SelectEventIdFromCardScene { get => m_SelectEventIdFromCardScene; }
	protected int m_SelectEventIdFromCardScene;

	public int SelectStageIdFromCardScene { get => m_SelectStageIdFromCardScene; }
	protected int m_SelectStageIdFromCardScene = 1;
	
	/// <summary>
	/// 選択したステージのデータ
	/// </summary>
	public StageData SelectStageData { get {
			var stageId = m_SelectStageId;
			// Tutorial and villains stages are matched by file name only, and both are loaded
			// through GetTutorialStageData with the Tutorial event type and event id 0.
			if (IsTutorialStage || IsVillainsStage)
			{
				if (m_SelectStageData.StageFileName != m_SelectStageFileName)
				{
					m_SelectStageData = StageDataLoader.GetInstance().GetTutorialStageData(
						AppDefine.EventType.Tutorial, 0, m_SelectStageFileName);
					ReloadSelectStageInfo();
				}
			}
			else if (m_SelectStageData.StageId != stageId || 
			         m_SelectStageData.EventId != m_SelectEventId ||
			         m_SelectStageData.EventType != this.SelectEventType)
			{
				// For every other type, a mismatch in stage id, event id or event type reloads the
				// data and updates its category. ReloadSelectStageInfo then resets colors and the
				// action limit, so they always follow the newly cached stage.
				m_SelectStageData = StageDataLoader.GetInstance().GetStageData(m_SelectEventType, SelectEventId, stageId);
				m_SelectStageData.UpdateStageCategory(m_SelectEventType, m_SelectEventId, stageId);
				ReloadSelectStageInfo();
			}
		  return m_SelectStageData;
		} }
	protected StageData m_SelectStageData = new StageData(AppDefine.EventType.Normal, 0, -1, null);

	public PuzzleSetting.ActionLimitRule ActionLimit { get => m_ActionLimit; }
	protected PuzzleSetting.ActionLimitRule m_ActionLimit;


    public int VillainsId { get => m_VillainsId; }
    public VillainsMasterData VillainsData { get => VillainsMasterData.GetMasterData(m_VillainsId); }
    public int VillainsLevel { get => m_VillainsLevel; }
    
    public StageData GetCurrentVillainsStageData(int event_id) {
	    // An empty name means SetVillainsStageFileName has not yet picked a villains stage, so the
	    // default value is returned.
	    if (string.IsNullOrEmpty(m_VillainsStageName))
	    {
		    return default(StageData);
	    }

	    // The event id comes from the caller, while the stage id and name are the ones last picked
	    // for the villains.
	    return StageDataLoader.GetInstance().LoadStageData(AppDefine.EventType.Villains, event_id, m_VillainsStageId, m_VillainsStageName);
	    
    }



	//-----------------------------------------------
	// method.
	//-----------------------------------------------
	protected override void Initialize()
	{
	}

	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// ステージ開始時に使用する各種設定を作り直し
	/// </summary>
	void ReloadSelectStageInfo()
	{
		// The color checker is cleared before piece colors are rebuilt from the stage's MaxColor.
		// SetActionLimit reads the same cached stage data.
		SelectStageColorChecker.Clear();
		BasePiece.InitializePieceColors(m_SelectStageData.MaxColor);
		SetActionLimit();
	}

	/// <summary>
	/// 初回選択が発生する、未クリアのステージを選択状態にする
	/// </summary>
	public void SetSelectNewNormalStage()
	{
		// 次に遊ぶチュートリアルステージを呼び出す
		int tutorialStageId = StageList.GetInstance().GetNewPlayStageId(AppDefine.EventType.Tutorial, 0);
		// A positive id means a tutorial stage is still unplayed, so it takes priority over normal
		// stages.
		if (tutorialStageId > 0)
		{
			// チュートリアルステージを流す
			SetSelectEvent(AppDefine.EventType.Tutorial, 0);
			SetSelectStageId(tutorialStageId);

			StageMasterData stageMasterData = StageMasterData.GetData(AppDefine.EventType.Tutorial, 0, tutorialStageId);
			// The file name is needed because SelectStageData resolves tutorial stages by file
			// name, not by id.
			SetSelectStageFileName(stageMasterData.stage_file_name);
		}
		else
		{
			// 次に遊ぶ、通常ステージを読み込む
			int newplayStageId = StageList.GetInstance().GetNewPlayStageId(AppDefine.EventType.Normal, 0);
			// Normal stages are resolved by id, so no file name is set on this path.
			SetSelectEvent(AppDefine.EventType.Normal, 0);
			SetSelectStageId(newplayStageId);
		}
	}

	/// <summary>
	/// 開催中IPの初回選択が発生する、未クリアのステージを選択状態にする
	/// </summary>
	public void SetSelectNewIPStage()
	{
		EventInfo eventinfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.IP);

		// With no active IP event, the current selection is left as it was.
		if (eventinfo == null) return;

		SetSelectEvent(AppDefine.EventType.IP, eventinfo.id);
		int stageid = StageList.GetInstance().GetNewPlayStageId(AppDefine.EventType.IP, eventinfo.id);
		SetSelectStageId(stageid);
	}

	/// <summary>
	/// パズルをプレイする際のイベントの設定
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="eventId">Event identifier.</param>
	public void SetSelectEvent(AppDefine.EventType eventType, int eventId)
	{
		Log.i($" =========>>>> SetSelectEvent({eventType}, {eventId})");
		
		this.m_SelectEventType = eventType;
		this.m_SelectEventId = eventId;

		// リザルト時にイベント変更を記録するためのデータ
		if (!SingletonBase<PuzzlePlayLogInfo>.GetInstance().IsSameStage(eventType, eventId))
		{
			// The play log is cleared only when the event type or id differs from the one it
			// recorded, so results within the same event keep accumulating.
			SingletonBase<PuzzlePlayLogInfo>.GetInstance().Release();
		}
	}

	/// <summary>
	/// パズルをプレイする際のステージIDの設定
	/// </summary>
	/// <param name="_id">Id.</param>
	public void SetSelectStageId(int _id)
	{
		// Any direct stage change drops a pending next-stage request made by PrepareNextStage.
		CancelNextStage();

		this.m_SelectStageId = _id;

		// Villains stages have no world or area in master data, so both are fixed at 1.
		if (IsVillainsStage)
		{
			m_SelectWorldId = 1;
			m_SelectAreaId = 1;
		}
		else
		{
			// When the event type maps to check category 2, the world and area come from the
			// normal stage (event 0) with the same stage id. Otherwise they come from the selected
			// event's own master data.
			var sm = (StageMasterData.ConvertCheckCategory((int)m_SelectEventType) == 2)
				? StageMasterData.GetData(AppDefine.EventType.Normal, 0, m_SelectStageId)
				: StageMasterData.GetData(m_SelectEventType, m_SelectEventId, m_SelectStageId);

			this.m_SelectWorldId = sm.world_id;
			this.m_SelectAreaId = sm.area_id;
		}
	}

	public void PrepareNextStage()
	{
		m_IsNextStageFlag = true;
	}

	public void CancelNextStage()
	{
		m_IsNextStageFlag = false;
	}
	/// <summary>
	/// リザルト後に選択しているステージを次ステージに変更する
	/// </summary>
	public void CheckNextStage()
	{
		// The flag is consumed here, so each PrepareNextStage advances the stage at most once.
		if (!m_IsNextStageFlag) return;
		m_IsNextStageFlag = false;

		if (IsDropStage)
		{
			//ドロップイベントのステージに行く
			EventInfo eventinfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
			if (eventinfo != null)
			{
				// Resetting the drop stage id to 0 makes LotteryDropStage draw a new stage. With
				// no active drop event, the selection stays unchanged.
				ReLoadDropStage();
				SetDropStage(eventinfo.id);
			}
		}
		else
		{
			// For example, stage 5 with last playable stage 12 moves to 6, while stage 12 gives
			// 13, which is beyond 12, so the selection stays on 12.
			int nextStageId = m_SelectStageId + 1;
			int lastEnableStageId = StageMasterData.GetLastEnablePlayStageId(SelectEventType, SelectEventId);
			if (nextStageId > lastEnableStageId) return;

			SetSelectStageId(nextStageId);
		}
	}

	/// <summary>
	/// パズルのステージファイル名の設定
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetSelectStageFileName(string name)
	{
		m_SelectStageFileName = name;
	}

	/// <summary>
	/// 選択しているステージの表示名を取得
	/// </summary>
	/// <returns>The select stage name.</returns>
	public string GetSelectStageName()
	{
		return GetStageName(SelectEventType, SelectStageId);
	}

	public string GetStageName(AppDefine.EventType eventType, int stageId)
	{
		// The shared builder is cleared both before and after use, so other callers always find it
		// empty. Tutorials show only the tutorial title. Every other type shows the stage title
		// followed by the id, so stage 7 ends with "7".
		AppUtils.ClearCommonStringBuilder();
		if (eventType == AppDefine.EventType.Tutorial)
		{
			AppUtils.CommonStringBuilder.Append(SystemTextManager.GetText(SystemTextManager.Keywords.tutorial_title));
		}
		else
		{
			AppUtils.CommonStringBuilder.Append(SystemTextManager.GetText(SystemTextManager.Keywords.stage_title));
			AppUtils.CommonStringBuilder.Append(stageId.ToString());
		}
		string ret = AppUtils.CommonStringBuilder.ToString();
		AppUtils.ClearCommonStringBuilder();
		return ret;
	}

	void SetActionLimit()
	{
		// A positive turn count for the MoleLine board bit switches the stage to the Mole limit
		// rule. Every other stage uses Move.
		if (m_SelectStageData.GetTurn(PuzzleSetting.BoardBitType.MoleLine) > 0)
		{
			m_ActionLimit = PuzzleSetting.ActionLimitRule.Mole;
		}
		else
		{
			m_ActionLimit = PuzzleSetting.ActionLimitRule.Move;
		}

	}

	public bool IsCurrentStageEnableFailedRetry()
	{
		// Retry after failing is refused only for villains and random drop stages.
		if (IsVillainsStage) return false;
		if (IsRandomDropStage) return false;
		return true;
	}

	public bool IsCurrentStageEnableClearedRetry(bool isReturnMap, bool isFirstCompleted)
	{
		// Retry after clearing is also refused for IP stages, when returning to the map, and on a
		// first completion.
		if (IsVillainsStage) return false;
		if (IsEventStage) return false;
		if (IsRandomDropStage) return false;
		if (isReturnMap || isFirstCompleted) return false;
		return true;
	}

	public bool IsCurrentStageEnableNextStage(bool isReturnMap, bool isFirstCompleted)
	{
		// Same conditions as a cleared retry, except that random drop stages may still go to the
		// next stage.
		if (IsVillainsStage) return false;
		if (IsEventStage) return false;
		if (isReturnMap || isFirstCompleted) return false;
		return true;
	}

	//-------------------------------------------
	// カードバトル時の選択値保持
	//-------------------------------------------
	public void MemorizeSelectStageInfo()
	{
		m_SelectEventTypeFromCardScene = m_SelectEventType;
		m_SelectEventIdFromCardScene = m_SelectEventId;
		m_SelectStageIdFromCardScene = m_SelectStageId;
	}
	//-------------------------------------------
	// カードバトル時の選択値保持
	//-------------------------------------------

	//-------------------------------------------
	// カードバトル時のパーティ情報の保持
	//-------------------------------------------
	PartyCardData[] m_PartyCards = new PartyCardData[5];

	/// <summary>
	/// Slots 0 to 3 hold the player's own cards and slot 4 holds the friend. If the server party
	/// data is missing, the method returns early and previous slots are kept.
	/// </summary>
	public void LoadMyParty()
	{
		CharacterParty api_data = (CharacterParty)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.party_card);

		if (api_data == null) return;
		if (api_data.character_party == null) return;

		// Only the first four entries of character_party are read.
		for (int index = 0; index < 4; ++index)
		{
			int user_card_id = api_data.character_party[index];

			m_PartyCards[index] = PartyCardData.Create(user_card_id);
		}
	}

	/// <summary>
	/// パーティ情報すべて変更して反映
	/// </summary>
	/// <param name="newParty"></param>
	public void SetMyParty(List<int> newParty)
	{
		// Each entry is passed to the single-slot overload, which ignores indices of 4 or more, so
		// the friend slot is never changed here.
		for (int index = 0; index < newParty.Count; ++index)
		{
			SetMyParty(index, newParty[index]);
		}
	}

	/// <summary>
	///パーティ情報1つ変更して反映
	/// </summary>
	/// <param name="partyIndex"></param>
	/// <param name="cardId"></param>
	public void SetMyParty(int partyIndex, int cardId)
	{
		// Only the player's four slots can be set here; the friend slot is set through
		// SetFriendInParty.
		if (partyIndex < 0 || partyIndex >= 4) return;

		m_PartyCards[partyIndex] = PartyCardData.Create(cardId);

		CharacterParty api_data = (CharacterParty)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.party_card);

		if (api_data.character_party != null)
		{
			// The card id is written into the party data held by GamePlayData, and UpdateApiData
			// then stores the changed data back.
			api_data.character_party[partyIndex] = cardId;
		}

		// apidataが同一参照でないため更新子シテ反映
		SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.party_card, api_data);
	}

	/// <summary>
	/// カード情報を更新する
	/// </summary>
	void UpdateMyPartyCardInfo()
	{
		// Refreshes the four player slots; the friend slot in index 4 is not updated.
		for (int index = 0; index < 4; ++index)
		{
			m_PartyCards[index].UpdateSelf();
		}
	}

	/// <summary>
	/// パーティに存在するフレンドを設定する
	/// </summary>
	public void SetFriendInParty(int friendIndex, FriendInfo info)
	{
		// Only friend index 0 is accepted, and it maps to party slot 4.
		if (friendIndex < 0 || friendIndex >= 1) return;

		int index = 4 + friendIndex;

		m_PartyCards[index] = PartyCardData.Create(info);
	}

	public void ReSetFriendInParty()
	{
		for (int friendIndex = 0; friendIndex < 1; ++friendIndex)
		{
			int index = 4 + friendIndex;

			// Creating slot 4 from card id -1 resets the friend slot.
			m_PartyCards[index] = PartyCardData.Create(-1);
		}
	}

	public PartyCardData GetPartyCard(int index)
	{
		// Out-of-range indices return the default value instead of throwing.
		if (index < 0 || index >= 5) return default(PartyCardData);
		return m_PartyCards[index];
	}
	//-------------------------------------------
	// カードバトル時のパーティ情報の保持
	//-------------------------------------------

	//--------------------------
	// 悪いやつとサシ勝負する -Vs Villains Private Start
	//--------------------------
	public void SetVillains(int villainsId, int level)
	{
		// Level and reload are updated only when the villains id changes. Calling again with the
		// same id and a new level keeps the old level.
		if (m_VillainsId != villainsId)
		{
			m_VillainsId = villainsId;
			m_VillainsLevel = level;
			ReLoadVillainsStage();
		}
	}

	public void ReLoadVillainsStage()
	{
		m_IsVillainsStageReload = true;
	}
    public void SetVillainsStageFileName(bool withStageID)
    {
        if (m_IsVillainsStageReload)
        {
            // Stage ids are 1-based while the name table is 0-based, so a random id of 3 reads the
            // name at index 2. Clearing the flag makes later calls reuse this stage until
            // ReLoadVillainsStage is called.
            m_VillainsStageId = VillainsData.GetRandomStage();
            m_VillainsStageName = VillainsData.GetStageName(m_VillainsStageId - 1);
			m_IsVillainsStageReload = false;
		}
		// The file name is always applied. The stage id, with its world and area reset, is applied
		// only when withStageID is true.
		SetSelectStageFileName(m_VillainsStageName);
        if (withStageID)
        {
            SetSelectStageId(m_VillainsStageId);
        }
    }
	
	string m_VillainsStageName = string.Empty;
	int m_VillainsStageId = 1;

	int m_VillainsId;
	int m_VillainsLevel = 1;
	bool m_IsVillainsStageReload;

	//--------------------------
	// 悪いやつとサシ勝負する -Vs Villains Private END
	//--------------------------

	//--------------------------
	// ステージドロップイベント -Stage Drop Event Private Start
	//--------------------------
	bool m_IsNextStageFlag = false;
	public int CurrentDropStageId { get { return m_CurrentDropStageId; } }
	/// <summary>
	/// 0 means no drop stage has been drawn yet.
	/// </summary>
	int m_CurrentDropStageId;	// 現在のドロップイベントで挑戦できるステージ

	/// <summary>
	/// ステージドロップイベントのステージを設定
	/// </summary>
	public void SetDropStage(int event_id)
	{
		// Draws a new drop stage or keeps the current one, then selects it, which also resets
		// world and area from master data.
		LotteryDropStage();
		SetSelectStageId(m_CurrentDropStageId);
	}

	public void LotteryDropStage()
	{
		// A stored id that StageList reports as an error is cleared, so a new draw happens below.
		if (StageList.GetInstance().IsErrorDropStageId(m_CurrentDropStageId))
		{
			ReLoadDropStage();
		}

		// A nonzero id is kept, so the same drop stage is offered until ReLoadDropStage resets it.
		if (m_CurrentDropStageId == 0)
		{
			//現在のステージに出現するステージドロップイベントのidを抽選する
			m_CurrentDropStageId = StageList.GetInstance().GetDropEventPlayStageId();
		}
	}

	public void ReLoadDropStage()
	{
		m_CurrentDropStageId = 0;
	}
	//--------------------------
	// ステージドロップイベント -Stage Drop Event Private End
	//--------------------------

	//--------------------------
	// 現在カードパーティ、スキル情報、必殺スキル情報を更新 -Update Skill Limit -Update Current Party Cards START
	//--------------------------
	public void CheckSkillGrowingPartyAndSpecialSkill()
	{
		// The party cards are refreshed first because the villains skill list reads their card ids
		// and skill levels.
		UpdateMyPartyCardInfo();
		CheckSpecialSkillUsed();
	}
	//--------------------------
	// 現在カードパーティ、スキル情報、必殺スキル状態を更新 -Update Skill Limit -Update Current Party Cards END
	//--------------------------
	
	//--------------------------
	// 現在発動できる必殺スキルを取得する -is special skill -Special Skill Limit START
	//--------------------------
	[System.Serializable]
	class SpecialSkillUsedInfo
	{
		public int CardId;
		public int CardLevel;
		public ServerSpecialSkillMasterData SkillData;
		public SpecialSkillUsedInfo(int card_id, int card_lv, ServerSpecialSkillMasterData data)
		{
			CardId = card_id;
			CardLevel = card_lv;
			SkillData = data;
		}
		
		public static int GetLevel(SpecialSkillUsedInfo info)
		{
			return info.CardLevel;
		}
		
		/// <summary>
		/// Builds an instance of the global-namespace SpecialSkillUsedInfo type of the same name
		/// from this entry's values and returns that type's parameter.
		/// </summary>
		public float GetSkillParam()
		{
			return new global::SpecialSkillUsedInfo(CardId, CardLevel, SkillData).GetSkillParam();
		}
	}
	
	/// <summary>
	/// One skill list per event type, indexed by the enum's integer value, so only event types
	/// below 8 fit.
	/// </summary>
	List<SpecialSkillUsedInfo>[] m_SpecialSkillUsedDict = new List<SpecialSkillUsedInfo>[8];

	//--------------------------
	// 必殺スキル状態を更新 -Update Skill Limit Status START
	//--------------------------
	public void CheckSpecialSkillUsed()
	{
		// Rebuilds the lists for five event types. CheckSingleSpecialSkillUsed does the same
		// without Villains, the one that depends on the party.
		CheckSpecialSkillUsed(AppDefine.EventType.IP);
		CheckSpecialSkillUsed(AppDefine.EventType.Villains);
		CheckSpecialSkillUsed(AppDefine.EventType.Drop);
		CheckSpecialSkillUsed(AppDefine.EventType.Point);
		CheckSpecialSkillUsed(AppDefine.EventType.Infinity);
	}
	
	public void CheckSingleSpecialSkillUsed()
	{
		CheckSpecialSkillUsed(AppDefine.EventType.IP);
		CheckSpecialSkillUsed(AppDefine.EventType.Drop);
		CheckSpecialSkillUsed(AppDefine.EventType.Point);
		CheckSpecialSkillUsed(AppDefine.EventType.Infinity);
	}
	//--------------------------
	// 必殺スキル状態を更新 -Update Skill Limit Status END
	//--------------------------
	
	public void CheckSpecialSkillUsed(AppDefine.EventType eventType)
	{
		// Without an active event of this type, event id 0 is used to fetch skill data.
		int active_event_id = 0;
		EventInfo eventinfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(eventType);
		if (eventinfo != null) active_event_id = eventinfo.id;
		
		//イベントステージ情報更新
		var spcial_skill_event = SingletonBase<SpecialSkillManager>.GetInstance().GetEventSpecialSkillDatas(active_event_id);
		
		int eventIndex = (int)eventType;
		// The existing list is reused and cleared, then stored back at the end, so an earlier
		// result is always replaced even when no skill data is found.
		List<SpecialSkillUsedInfo> infoList = m_SpecialSkillUsedDict[eventIndex];
		if (infoList == null)
		{
			infoList = new List<SpecialSkillUsedInfo>();
		}
		infoList.Clear();
		if (spcial_skill_event != null)
		{
			int Id, Lv;
			switch (eventType)
			{
			case AppDefine.EventType.IP:
			case AppDefine.EventType.Drop:
			case AppDefine.EventType.Point:
				// IP, Drop and Point consider only the player's main card. A card id of 0 or less
				// leaves the list empty.
				var user_data = UserCardData.GetUserCardData(SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId());
				Id = user_data.card_id;
					Lv = user_data.GetSkillLevel();
					if (Id <= 0) break;
					var event_lst = spcial_skill_event.GetSpecialSkillDatas(Id);
					if (event_lst == null) break;

					for (int i = 0, size = event_lst.Count; i < size; ++i)
					{
						infoList.Add(new SpecialSkillUsedInfo(Id, Lv, event_lst[i]));
					}
					break;
			case AppDefine.EventType.Villains:
				//カードパーティ
				for (int party_index = 0; party_index < 5; ++party_index)
				{
					// All five party slots are checked, including the friend in slot 4.
					var data = GetPartyCard(party_index);
					Id = data.m_CardData.CardId;
					Lv = data.m_CardData.GetSkillLevel();
					var villains_lst = spcial_skill_event.GetSpecialSkillDatas(Id);
					if (villains_lst != null)
					{
						for (int i = 0, size = villains_lst.Count; i < size; ++i)
						{
							infoList.Add(new SpecialSkillUsedInfo(Id, Lv, villains_lst[i]));
						}
					}
				}
				break;
			default:
				// Only Infinity checks every owned card. Any other event type reaching this branch
				// gets an empty list.
				var lst = (eventType == AppDefine.EventType.Infinity) ? UserCardData.UserCardDataList : null;
				if (lst != null)
				{
					for (int i = 0; i < lst.Count; ++i)
					{
						var data = lst[i];
						Id = data.CardId;
						Lv = data.GetSkillLevel();
						
						var event_lst2 = spcial_skill_event.GetSpecialSkillDatas(Id);
						if (event_lst2 == null) continue;
						for (int j = 0, size = event_lst2.Count; j < size; ++j)
						{
							infoList.Add(new SpecialSkillUsedInfo(Id, Lv, event_lst2[j]));
						}
					}
				}
				break;
			}
		}
		m_SpecialSkillUsedDict[eventIndex] = infoList;
	}
	
	/// <summary>
	/// Returns the card id of each recorded skill of the given kind, once per such skill.
	/// </summary>
	public List<int> GetSpecialSkillCharaIds(AppDefine.EventType eventType, AppDefine.SpecialSkillKind kind)
	{
		// Null means the list for this event type has never been built.
		List<SpecialSkillUsedInfo> infoList = m_SpecialSkillUsedDict[(int)eventType];
		if (infoList == null)
		{
			return null;
		}
		// A card id appears once for each matching skill, so one card with two skills of the same
		// kind is listed twice.
		return infoList.FindAll(e => e.SkillData.SkillKind == kind).ConvertAll<int>(delegate (SpecialSkillUsedInfo e)
		                                	{
		                                		return e.CardId;
		                                	});
	}
	
	public float GetSpecialSkillUsedParam(AppDefine.EventType eventType, AppDefine.SpecialSkillKind kind)
	{
		float ret = 0.0f;
		List<SpecialSkillUsedInfo> infoList = m_SpecialSkillUsedDict[(int)eventType];
		if (infoList != null)
		{
			for (int i = 0, j = infoList.Count; i < j; ++i)
			{
				if (infoList[i].SkillData.SkillKind != kind) continue;
				
				float param = infoList[i].GetSkillParam();
				// Non-positive parameters are skipped. For example, 0.1, 0.2 and -0.5 sum to 0.3.
				if (param <= 0.0f) continue;
				ret += param;
			}
		}
		return ret;
	}
	//--------------------------
	// 現在発動できる必殺スキルを取得する -is special skill -Special Skill Limit END
	//--------------------------
}
