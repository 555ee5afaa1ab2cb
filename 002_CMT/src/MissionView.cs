/*
 * Singleton host for the current mission board. SetMission replaces any existing board with a
 * prefab chosen by clear condition, parents it under a fixed RectTransform, initializes it from
 * the clear data and scales it to fit. The other methods forward to that board and return neutral
 * defaults when none is loaded. The static accessors return defaults even when no instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionView : SingletonMonoBehaviour<MissionView> {
	//--------------------------------------------------
	// variables
	//--------------------------------------------------
	private PuzzleSetting.ClearCondition m_CurrentMission = PuzzleSetting.ClearCondition.ActionLimit;
	public static PuzzleSetting.ClearCondition CurrentMission {
		get {
			if ( instance == null ) {
				return PuzzleSetting.ClearCondition.ActionLimit;
			}
			return instance.m_CurrentMission;
		}
	}

	private GameObject m_CurrentMissionBoardObject;
	private MissionBoard m_CurrentMissionBoard;
	public static MissionBoard CurrentMissionBoard {
		get {
			if ( instance == null ) {
				return null;
			}
			return instance.m_CurrentMissionBoard;
		}
	}
	public static GameObject GetCopyMissionBoard {
		get
        {
			if ( instance == null ) {
				return null;
			}
			if ( instance.m_CurrentMissionBoardObject == null ) {
				return null;
			}
			// Each read creates a new instance, and the caller then owns that copy.
			return Object.Instantiate( instance.m_CurrentMissionBoardObject );
		}
	}

	[SerializeField]
	private RectTransform m_MissionBoardParent;

	//--------------------------------------------------
	// Manager
	//--------------------------------------------------
	protected override void Initialize() {}
	protected override void Release() {}

	//--------------------------------------------------
	// Methods
	//--------------------------------------------------
	public void SetMission(PuzzleSetting.ClearCondition condition, ClearTargetData[] clearDatas) {
		// The old reference is cleared first, so if loading fails, the forwarding methods see no
		// board rather than a destroyed one.
		m_CurrentMissionBoard = null;
		if ( m_CurrentMissionBoardObject != null ) {
			Object.Destroy( m_CurrentMissionBoardObject );
		}
		m_CurrentMissionBoardObject = MissionBoardLoader.Load( condition );
		
		if ( m_CurrentMissionBoardObject != null ) {
			// Passing false for worldPositionStays keeps the prefab's local layout relative to the
			// new parent.
			m_CurrentMissionBoardObject.transform.SetParent( m_MissionBoardParent, false );
			m_CurrentMissionBoard = m_CurrentMissionBoardObject.GetComponent<MissionBoard>();
			if ( m_CurrentMissionBoard != null ) {
				m_CurrentMissionBoard.Initialize( clearDatas );
				m_CurrentMissionBoard.ParentFit( m_MissionBoardParent );
			}
		}

		// The condition is recorded even when no board prefab was found.
		m_CurrentMission = condition;
	}

	public void AddValue(int targetId, int targetSubIndex, int value) {
		if ( m_CurrentMissionBoard == null ) {
			return;
		}
		m_CurrentMissionBoard.AddValue( targetId, targetSubIndex, value );
	}

	public void SubValue(int boardIndex, int targetId, int targetSubIndex, int value) {
		if ( m_CurrentMissionBoard == null ) {
			return;
		}
		m_CurrentMissionBoard.SubValue( boardIndex, targetId, targetSubIndex, value );
	}

	public int GetValue(int targetId, int targetSubIndex) {
		if ( m_CurrentMissionBoard == null ) {
			// With no board this returns 0, while a loaded board returns -1 for an unknown target.
			return 0;
		}
		return m_CurrentMissionBoard.GetValue( targetId, targetSubIndex );
	}

	public Transform GetTransform(int targetId, int targetSubIndex) {
		if ( m_CurrentMissionBoard == null ) {
			return null;
		}
		return m_CurrentMissionBoard.GetTransform( targetId, targetSubIndex );
	}

	public bool IsCheckOfMission(int targetId, int targetSubIndex) {
		if ( m_CurrentMissionBoard == null ) {
			// With no board loaded, every mission counts as satisfied.
			return true;
		}
		return m_CurrentMissionBoard.IsCheck( targetId, targetSubIndex );
	}

	/// <summary>
	/// <para>すべてを強制的にクリア状態にする.</para>
	/// </summary>
	public void ForcedClearAll() {
		if ( m_CurrentMissionBoard == null ) {
			return;
		}
		m_CurrentMissionBoard.ForcedClearAll();
	}
}
