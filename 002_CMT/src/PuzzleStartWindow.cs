/*
 * Pre-stage popup: when created it fills in the mission board, stage name, mission lines and
 * target score from the selected stage, and it makes the popup backdrop transparent until it is
 * destroyed. The steps run in a fixed order: the open animation ends, a timer of m_AutoCloseTime
 * seconds starts, OnStageStart closes the window, and after the close animation the flag tells
 * PuzzleManager that the start window is done.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// パズルスタートウィンドウ
/// </summary>
public class PuzzleStartWindow : PopupWindowBase
{

	[SerializeField]
	Transform		 		m_MissionBoardParent		=null;

	[SerializeField]
	Text					m_StageLevelText			=null;

	[SerializeField]
	Text					m_MissionText				=null;

	[SerializeField]
	Text					m_TargetScoreText			=null;

	[SerializeField]
	float					m_AutoCloseTime				= 1f;
	/// <summary>
	/// Created only once, in OnOpenAnimationEnd, so a second end of the open animation starts no
	/// second timer.
	/// </summary>
	SimpleTimer				m_CloseTimer				=null;

	/// <summary>
	/// Set only by OnStageStart, so a close that begins elsewhere never notifies PuzzleManager.
	/// </summary>
	bool					m_IsStartStage				=false;

	/// <summary>
	/// At most this many clear targets become mission lines.
	/// </summary>
	const int				MAX_MISSION_VALUE			= 3;

	/// <summary>
	/// 生成時の処理
	/// </summary>
	protected override void Awake()
	{
		// 基底処理
		base.Awake();

		// ミッションボード設定.
		{
			var missionBoardObj			= MissionView.GetCopyMissionBoard;
			if (missionBoardObj != null)
			{
				// With false, the board keeps its local layout under the parent, and ParentFit
				// then sizes it.
				missionBoardObj.transform.SetParent(m_MissionBoardParent, false);
				var missionBoard		= missionBoardObj.GetComponent<MissionBoard>();
				if (missionBoard != null)
				{
					missionBoard.Copy(MissionView.CurrentMissionBoard);
					missionBoard.ChangeLayer(CanvasOrderList.CanvasKind.SystemWindow, -1);
					missionBoard.ParentFit(m_MissionBoardParent as RectTransform);
				}
			}
		}

		// ステージレベル.
		if (m_StageLevelText != null)
		{
			m_StageLevelText.text		= SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSelectStageName();
		}

		// ミッションテキスト.
		{
			var stageData			= SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;

			if (m_MissionText != null)
			{
				// Stops at the end of the array and skips entries whose missionId is 0. Only a
				// Multi clear condition goes past the first line that is written. Example: ids {5,
				// 0, 7} with Multi give the texts for 5 and 7 on two lines; with any other
				// condition only the text for 5.
				for (int i = 0; i < MAX_MISSION_VALUE; i++)
				{
					if (stageData.ClearTargetDatas.Length <= i)
					{
						break;
					}

					var missionId	= stageData.ClearTargetDatas[i].missionId;
					if (missionId == 0)
					{
						continue;
					}
					// The first index replaces the text in the component; later lines are added
					// after a newline.
					if (i != 0)
					{
						m_MissionText.text += "\n";
					}
					else
					{
						m_MissionText.text = string.Empty;
					}
					m_MissionText.text += 
						StageMissionText.GetMisisonText(
							SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId,
							missionId
						);

					// ミッションクリアがない限りループしない.
					if (stageData.ClearCondition != PuzzleSetting.ClearCondition.Multi)
					{
						break;
					}
				}
			}
		}

		// 目標スコアテキスト.
		if (m_TargetScoreText != null)
		{
			var stageData			= SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;
			// Only the first score is shown; with no scores the text is turned off.
			if (stageData.ClearTargetScores != null
					&& stageData.ClearTargetScores.Length > 0)
			{
				m_TargetScoreText.enabled		= true;
				m_TargetScoreText.text			= stageData.ClearTargetScores[0].ToString();
			}
			else
			{
				m_TargetScoreText.enabled		= false;
			}
		}

		if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
		{
			// The backdrop is clear while this window lives; OnDestroy sets it back to 1.
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(0.0f);
		}
	}

	/// <summary>
	/// 削除時の処理
	/// </summary>
	protected override void OnDestroy()
	{
		// 閉じるタイマー破棄.
		if (m_CloseTimer != null)
		{
			// The callback is removed before Stop so that stopping the timer cannot call
			// OnStageStart on a window that is being destroyed.
			m_CloseTimer.OnStopEvent	= null;
			m_CloseTimer.Stop();
			m_CloseTimer					= null;
		}

		// 基底処理
		base.OnDestroy();

		if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(1.0f);
		}
	}

	/// <summary>
	/// 開くアニメーション終了通知
	/// </summary>
	protected override void OnOpenAnimationEnd()
	{
		// 基底処理.
		base.OnOpenAnimationEnd();
		
		// 自動で閉じるタイマーが有効かチェック.
		if (m_CloseTimer == null)
		{
			m_CloseTimer						= new SimpleTimer();
			m_CloseTimer.OnStopEvent			= OnStageStart;

			m_CloseTimer.Play(m_AutoCloseTime);
		}
	}

	/// <summary>
	/// 閉じるアニメーション終了通知
	/// </summary>
	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();

		// ステージスタートチェック.
		if (m_IsStartStage)
		{
			// Reached only after OnStageStart, which started this close.
			SingletonMonoBehaviour<PuzzleManager>.GetInstance().OnEndPuzzleStartWindow();

			m_IsStartStage		= false;
		}
	}

	/// <summary>
	/// ステージを開始
	/// </summary>
	public void OnStageStart()
	{
		// Also public, so it can be called before the timer runs out; the flag is set even when no
		// popup manager exists.
		if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		}

		m_IsStartStage	= true;
	}
}
