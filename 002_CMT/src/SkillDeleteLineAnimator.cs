/*
 * Runs a staggered skill hit along a list of board cells. DeleteTargets spawns a GameObject
 * carrying this component, and each Update damages every cell whose start time has passed, scoring
 * the cells the board reports as damaged. A static count of running lines lets other code wait
 * until all of them have finished.
 */
using UnityEngine;

/// <summary>
/// スキルの線消し。並んだマスを端から順に少しずつ遅らせてスキルのダメージを与え、終わると消える。
/// </summary>
public class SkillDeleteLineAnimator : MonoBehaviour
{
	// 1マス進む時間
	private const float STEP_TIME = 0.03f;

	private static int s_PlayingCount;

	private int[] m_Indexes;
	private int m_Next;
	private float m_Elapsed;
	private bool m_IsPlaying;

	/// <summary>
	/// 線消しが残っている
	/// </summary>
	public static bool IsAnyPlaying
	{
		get { return s_PlayingCount > 0; }
	}

	/// <summary>
	/// indexes の順に消していく
	/// </summary>
	public static void DeleteTargets(int[] indexes)
	{
		if (indexes == null || indexes.Length <= 0)
		{
			return;
		}
		GameObject obj = new GameObject("SkillDeleteLine");
		SkillDeleteLineAnimator animator = obj.AddComponent<SkillDeleteLineAnimator>();
		// The array is copied so that later changes by the caller do not affect a running line.
		animator.m_Indexes = (int[])indexes.Clone();
		animator.m_Next = 0;
		animator.m_Elapsed = 0f;
		animator.m_IsPlaying = true;
		s_PlayingCount++;
	}

	private void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// Cell k is due once elapsed time reaches k * 0.03 s, so the first cell is hit on the
		// first Update. A long frame can hit several cells at once: 0.1 s elapsed covers cells 0
		// to 3.
		while (m_Next < m_Indexes.Length && m_Elapsed >= m_Next * STEP_TIME)
		{
			int index = m_Indexes[m_Next++];
			if (boardManager.PieceDamagedBySkill(index))
			{
				boardManager.AddScore(index, ScoreUtils.ScorePointKind.ScoreSkill, 1, false);
			}
		}
		if (m_Next >= m_Indexes.Length)
		{
			End();
			Destroy(gameObject);
		}
	}

	private void End()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		m_IsPlaying = false;
		// End runs from both Update and OnDestroy. The m_IsPlaying guard makes it count down only
		// once, and Max keeps the counter from going below zero.
		s_PlayingCount = Mathf.Max(0, s_PlayingCount - 1);
	}

	private void OnDestroy()
	{
		End();
	}
}
