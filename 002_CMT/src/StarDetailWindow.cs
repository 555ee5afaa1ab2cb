/*
 * Fills the star condition dialog for the selected stage. For each of three stars it sets the
 * target score, whether that star is earned and a value taken from that star's mission objects. It
 * then lists up to four rewards and hides the unused slots.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 星獲得条件ダイアログ
/// </summary>
public class StarDetailWindow : PopupWindowBase {
	/// <summary>
	/// 達成条件情報
	/// </summary>
	[SerializeField]
	private GameObject m_ReceivedMessage;
	[SerializeField]
	private StarDetailRequirement[] m_Requirements = new StarDetailRequirement[3];

	/// <summary>
	/// 獲得物情報
	/// </summary>
	[SerializeField]
	private ResultGetItem[] m_GetItems = new ResultGetItem[4];

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);
		
		StageData stage = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;
		Log.i("@@ stage : " + stage.EventType + "/" + stage.EventId + "/" + stage.StageId);

		int count = StageList.GetInstance().GetStageStarNum(stage.EventType, stage.EventId, stage.StageId);
		Log.i("@@ starNum = " + count);

		//目標スコア-------------------------------------
		for (int i = 0; i < 3; i++) {
			if (m_Requirements[i] == null) {
				continue;
			}
			List<StageMissionObjectMasterData> missionObjs = StageMissionMasterData.GetMissionObjectsByStar((int)stage.EventType, stage.EventId, stage.StageId, i + 1);

			// banana takes the obj_value of the last mission object whose obj_kind is 110, or 0 if
			// there is none.
			int banana = 0;
			if (missionObjs != null) {
				for (int j = 0; j < missionObjs.Count; j++) {
					if (missionObjs[j].obj_kind == 110) {
						banana = missionObjs[j].obj_value;
					}
				}
			}
			m_Requirements[i].Set(stage.ClearTargetScores[i], (count > i), banana);
		}


		//獲得物---------------------------------
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage) { // 予言の書ステージ
			//確定排出しのみ暫定対応
			for (int i = 0, size = m_GetItems.Length; i < size; i++) {
				if (m_GetItems[i] == null) {
					continue;
				}

				if (i == 0) {
					m_GetItems[i].Show();
				}
				else {
					m_GetItems[i].Hide();
				}
			}
		}
		else {
			List<ObjectSet> objectSetList = new List<ObjectSet>();

			List<StageMissionObjectMasterData> objs = StageMissionMasterData.GetMissionObjects((int)stage.EventType, stage.EventId, stage.StageId);
			if (objs != null) {
				// The received marker is on when the last cleared stage id of this event is at or
				// past this stage.
				var isReceived = (StageList.GetInstance().GetLastClearStageId(stage.EventType, stage.EventId) >= stage.StageId);

				for (int i = 0, size = objs.Count; i < size; i++) {
					// Only mission objects of type 1 become rewards.
					if (objs[i].type == 1) {
						//新しくObjectSetとしてリストにかえす
						objectSetList.Add(new ObjectSet(objs[i].obj_kind, objs[i].obj_id, objs[i].obj_value));
					}
				}

				//受け取ったアイコンを表示
				if (m_ReceivedMessage != null) {
					if (isReceived) {
						m_ReceivedMessage.gameObject.SetActive(true);
					}
					else {
						m_ReceivedMessage.gameObject.SetActive(false);
					}
				}
			}


			// The first loop fills slots up to the reward count and the second hides the remaining
			// slots up to four; with 2 rewards, slots 0 and 1 are set and slots 2 and 3 are
			// hidden.
			int i2 = 0;
			for (; i2 < 4; i2++) {
				if (i2 >= objectSetList.Count) {
					break;
				}
				m_GetItems[i2].Set(objectSetList[i2]);
			}

			for (; i2 < 4; i2++) {
				if (m_GetItems[i2] == null) {
					continue;
				}
				m_GetItems[i2].Hide();
				m_GetItems[i2].gameObject.SetActive(false);
			}
		}
	}
}
