/*
 * Drives a stage tutorial as a list of condition steps from a prefab loaded by event type, event
 * id and stage id. Play instantiates the prefab and sets the static s_Current. The board then
 * calls CheckTutorialMode, which moves one step forward once the current condition is achieved and
 * no explanation window is open, and finishes after the last step. Board actions reach the current
 * condition through the notification methods, and Release destroys the instance.
 */
using System;
using UnityEngine;

/// <summary>
/// パズルのチュートリアルの進行。ステージごとのチュートリアルのプレハブ
/// (Resources の PuzzleTutorial/Tutorial_種類_イベント_ステージ)の子に並んだ条件を1つずつ進める。
/// 条件のオブジェクトに PuzzleTutorialWindowDataPack があれば、その手順の始めに説明画面を出す。
/// 根のオブジェクトの PuzzleTutorialWindowDataPack はステージ開始前の説明(ShowTutorialWindow)に使う。
/// すべての条件を満たすとステージをクリアにする。
/// </summary>
public class PuzzleTutorialController : SingletonBase<PuzzleTutorialController>
{
	private const string RESOURCE_PATH = "PuzzleTutorial/Tutorial_{0}_{1}_{2}";

	/// <summary>
	/// The running tutorial; it stays null when no prefab was found, so the static checks report no
	/// tutorial.
	/// </summary>
	private static PuzzleTutorialController s_Current;

	private GameObject m_TutorialObject;
	private PuzzleTutorialConditionBase[] m_Conditions;
	private int m_StepIndex = -1;
	private bool m_IsEffectPlaying;
	private bool m_IsFinished;

	/// <summary>
	/// チュートリアル中
	/// </summary>
	public static bool IsTutorialPlaying
	{
		get { return s_Current != null && !s_Current.m_IsFinished; }
	}

	/// <summary>
	/// 説明画面などを出している途中
	/// </summary>
	public static bool IsTutorialEffectPlaying
	{
		get { return s_Current != null && s_Current.m_IsEffectPlaying; }
	}

	/// <summary>
	/// ステージのチュートリアルを読み込んで始める(なければチュートリアルなし)
	/// </summary>
	public static void Play(AppDefine.EventType eventType, int eventId, int stageId)
	{
		if (s_Current != null)
		{
			// The previous tutorial is released first, so its instance is destroyed before the new
			// one loads.
			s_Current.Release();
		}
		GameObject prefab = Resources.Load<GameObject>(string.Format(RESOURCE_PATH, (int)eventType, eventId, stageId));
		if (prefab == null)
		{
			return;
		}
		PuzzleTutorialController controller = GetInstance();
		controller.Setup(UnityEngine.Object.Instantiate(prefab));
		s_Current = controller;
	}

	/// <summary>
	/// 進行の確認。今の手順を満たしていれば次の手順へ進み、全部満たせばステージをクリアにする。
	/// 残っている手順の数を返す(チュートリアルでなければ 0)。
	/// </summary>
	public static int CheckTutorialMode()
	{
		if (!IsTutorialPlaying)
		{
			return 0;
		}
		return s_Current.UpdateStep();
	}

	protected override void Initialize()
	{
		m_TutorialObject = null;
		m_Conditions = null;
		m_StepIndex = -1;
		m_IsEffectPlaying = false;
		m_IsFinished = false;
	}

	public override void Release()
	{
		if (s_Current == this)
		{
			s_Current = null;
		}
		if (m_TutorialObject != null)
		{
			UnityEngine.Object.Destroy(m_TutorialObject);
		}
		m_TutorialObject = null;
		m_Conditions = null;
		m_StepIndex = -1;
		m_IsEffectPlaying = false;
		m_IsFinished = false;
		base.Release();
	}

	private void Setup(GameObject tutorialObject)
	{
		m_TutorialObject = tutorialObject;
		// Conditions run in hierarchy order, and inactive children are included.
		m_Conditions = tutorialObject.GetComponentsInChildren<PuzzleTutorialConditionBase>(true);
		m_StepIndex = -1;
		m_IsEffectPlaying = false;
		m_IsFinished = false;
	}

	private PuzzleTutorialConditionBase CurrentCondition
	{
		get
		{
			if (m_Conditions == null || m_StepIndex < 0 || m_StepIndex >= m_Conditions.Length)
			{
				return null;
			}
			return m_Conditions[m_StepIndex];
		}
	}

	/// <summary>
	/// 今の手順を満たした(次へ進むまで盤面は触れない)
	/// </summary>
	public bool IsAchieved
	{
		get { return CurrentCondition != null && CurrentCondition.IsAchieved; }
	}

	/// <summary>
	/// スコアの上限(点数の手順ではその目標、他は -1 で上限なし)
	/// </summary>
	public int CurrentMaxScore
	{
		get
		{
			PuzzleTutorialConditionScore scoreCondition = CurrentCondition as PuzzleTutorialConditionScore;
			return (scoreCondition != null) ? scoreCondition.m_TargetScore : -1;
		}
	}

	public bool IsTargetConditionType<T>() where T : PuzzleTutorialConditionBase
	{
		return CurrentCondition is T;
	}

	public int GetReservedSkillPieceIndex()
	{
		return (CurrentCondition != null) ? CurrentCondition.GetReservedSkillPieceIndex() : -1;
	}

	public int GetTargetPieceIndex()
	{
		return (CurrentCondition != null) ? CurrentCondition.GetTargetIndex() : -1;
	}

	private int UpdateStep()
	{
		if (m_Conditions == null || m_Conditions.Length <= 0)
		{
			return 0;
		}
		PuzzleTutorialConditionBase condition = CurrentCondition;
		if (condition != null && SingletonMonoBehaviour<ScoreView>.IsExist)
		{
			// The score reaches the condition before IsAchieved is read, so a score goal can
			// complete in this same call.
			condition.CheckScore(SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore());
		}
		// Example with three conditions: the first call starts step 0 and returns 3, and keeps
		// returning 3 while step 0 is unmet. Once it is met, step 1 starts and 2 is returned. When
		// the last step is met the tutorial finishes and 0 is returned. An open window also holds
		// the step.
		if (m_IsEffectPlaying || (condition != null && !condition.IsAchieved))
		{
			// Max keeps the count right while m_StepIndex is still -1.
			return m_Conditions.Length - Mathf.Max(0, m_StepIndex);
		}
		if (m_StepIndex + 1 >= m_Conditions.Length)
		{
			FinishTutorial();
			return 0;
		}
		StartStep(m_StepIndex + 1);
		return m_Conditions.Length - m_StepIndex;
	}

	private void StartStep(int index)
	{
		m_StepIndex = index;
		PuzzleTutorialConditionBase condition = m_Conditions[index];
		// Init runs before the window, and SetupView only after it closes, so the step's view
		// follows the explanation.
		condition.Init();
		PuzzleTutorialWindowDataPack pack = condition.GetComponent<PuzzleTutorialWindowDataPack>();
		if (pack == null)
		{
			OnStartCondition();
			return;
		}
		m_IsEffectPlaying = true;
		// 画面は渡されたデータを閉じる時に消すので写しを渡す
		PuzzleTutorialWindow.Play(UnityEngine.Object.Instantiate(pack.gameObject), OnClosedTutorialWindow, OnSkipTutorial);
	}

	private void OnClosedTutorialWindow()
	{
		m_IsEffectPlaying = false;
		if (CurrentCondition != null)
		{
			CurrentCondition.OnClosedTutorialWindow();
		}
		OnStartCondition();
	}

	private void OnStartCondition()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.SetupView();
		}
	}

	private void OnSkipTutorial()
	{
		m_IsEffectPlaying = false;
		// Skipping goes straight to the finish and drops every remaining step.
		FinishTutorial();
	}

	/// <summary>
	/// 全部の手順が終わった: ステージをクリアにして終わる
	/// </summary>
	private void FinishTutorial()
	{
		// Finishing runs only once; IsTutorialPlaying turns false after it.
		if (m_IsFinished)
		{
			return;
		}
		if (SingletonMonoBehaviour<PuzzleBoardManager>.IsExist)
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			boardManager.FocusTutorialReplaceModeOff();
			boardManager.OnSkipTutorial();
		}
		m_IsFinished = true;
	}

	#region 操作の通知
	public void OnGaugeMax()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnGaugeMax();
		}
	}

	public void OnReplacedPiece(int baseIndex, int targetIndex)
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnReplaced(baseIndex, targetIndex);
		}
	}

	public void OnUsedSkill()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnUsedSkill();
		}
	}

	public void OnSelectedShovelTarget()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnUseShovelSelect();
		}
	}

	public void OnUsedShovel()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnUseShovelUse();
		}
	}

	public void OnReleaseBoardByShovel()
	{
		if (CurrentCondition != null)
		{
			CurrentCondition.OnReleasedBoardByShovel();
		}
	}
	#endregion

	#region 説明画面
	/// <summary>
	/// ステージ開始前の説明画面(根の PuzzleTutorialWindowDataPack)。なければすぐ onEnd。
	/// </summary>
	public void ShowTutorialWindow(Action onEnd)
	{
		// Only the root object's pack is used here; packs on condition children belong to their
		// steps.
		PuzzleTutorialWindowDataPack pack = (m_TutorialObject != null) ? m_TutorialObject.GetComponent<PuzzleTutorialWindowDataPack>() : null;
		if (pack == null)
		{
			if (onEnd != null)
			{
				onEnd();
			}
			return;
		}
		PuzzleTutorialWindow.Play(UnityEngine.Object.Instantiate(pack.gameObject), onEnd, null);
	}

	/// <summary>
	/// ウェブのページで説明を見せる。OK・閉じる・戻るキーのどれで閉じても、閉じ終わったら onClose。
	/// </summary>
	public void OpenTutorialByWebView(string url, Action onClose)
	{
		// Counts as an effect playing, so UpdateStep does not move on while the page is open.
		m_IsEffectPlaying = true;
		PopupWindowManager.TempInitParam.Clear();
		// Entries 0 and 2 are the WebView popup's init parameters; the url goes under 2.
		PopupWindowManager.TempInitParam.Add(0, string.Empty);
		PopupWindowManager.TempInitParam.Add(2, url);
		PopupWithOnCloseCallback window = (PopupWithOnCloseCallback)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
		window.SetOnClose(() =>
		{
			m_IsEffectPlaying = false;
			if (onClose != null)
			{
				onClose();
			}
		});
	}
	#endregion
}
