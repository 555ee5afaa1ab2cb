/*
 * Plays a ladybird delete animation for a puzzle piece, placed halfway between the piece and its
 * converge target. SetPlayInfo positions the object and records whether the two points share an x
 * coordinate. The first UpdateAnimation call then starts the vertical or horizontal Animator clip
 * once. Awake caches every child renderer with its enabled state, so Push can hide everything and
 * Pop can restore those captured states.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ladybirdアニメーター
/// </summary>
public class LadybirdDeleteAnimator : PieceDeleteAnimator
{
	/// <summary>
	/// 目的のレンダラー
	/// </summary>
	private AppRenderer m_ThisRenderer;

	/// <summary>
	/// レンダラー配列
	/// </summary>
	private Renderer[] m_Renderers;

	/// <summary>
	/// バックレンダラー有効フラグ配列
	/// </summary>
	private bool[] m_BackRendererEnables;

	/// <summary>
	/// 縦方向フラグ
	/// </summary>
	private bool m_IsVertical;

	protected virtual void Awake()
	{
		this.m_ThisRenderer = this.gameObject.GetComponent<AppRenderer>();
		this.InitializeRenderers();
	}

	/// <summary>
	/// プレイ情報設定
	/// </summary>
	/// <param name="piece">ピース</param>
	/// <param name="targetColor">ターゲットカラー</param>
	/// <param name="convergeTargetIndex">収束ターゲットインデックス</param>
	/// <param name="m_cbForDelPiece">ピース削除時のコールバック</param>
	public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, System.Action m_cbForDelPiece)
	{
		m_boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

		if (piece != null)
		{
			Vector3 pos1 = piece.ThisRenderer.GetLocalPosition();
			Vector3 pos2 = PuzzlePointData.GetBoardPosition(convergeTargetIndex);
			// Midpoint of the two positions: a piece at (0, 0) and a target at (0, 2) give (0, 1),
			// and the equal x values select the vertical clip. With a null piece, position,
			// orientation and indices keep their earlier values, and only the color and callback
			// change.
			this.m_ViewPosition.x = pos1.x + (pos2.x - pos1.x) * 0.5f;
			this.m_ViewPosition.y = pos1.y + (pos2.y - pos1.y) * 0.5f;
			this.m_ViewPosition.z = pos1.z;
			if (this.m_ThisRenderer != null)
			{
				this.m_ThisRenderer.SetLocalPosition(this.m_ViewPosition);
			}
			this.m_IsVertical = (pos1.x == pos2.x);
			this.m_PieceIndex = piece.GetIndex;
			this.m_ConvergeTargetIndex = convergeTargetIndex;
		}

		this.m_PieceColor = targetColor;
		this.m_CallbackForPieceDelete = m_cbForDelPiece;
	}

	/// <summary>
	/// プレイ
	/// </summary>
	/// <param name="totalTime">合計時間</param>
	/// <param name="playSpeed">再生スピード</param>
	/// <param name="loopCount">ループ回数</param>
	/// <param name="delayTime">遅延時間</param>
	public override void Play(float totalTime, float playSpeed = 1.0f, int loopCount = -1, float delayTime = 0.0f)
	{
		// Speed is limited to [0, 1], so 2 becomes 1 and -0.5 becomes 0.
		if (playSpeed > 1.0f)
		{
			playSpeed = 1.0f;
		}
		else if (playSpeed < 0.0f)
		{
			playSpeed = 0.0f;
		}

		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}

	/// <summary>
	/// アニメーション更新処理
	/// </summary>
	/// <param name="deltaTime">デルタタイム</param>
	/// <param name="playRate">再生率</param>
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// The clip starts only once per play; after that the Animator runs on its own and playRate
		// is not used here. Layer 0 at normalized time 0 restarts the clip from its beginning.
		if (!this.m_IsPlaying)
		{
			if (this.m_Animator != null)
			{
				this.m_Animator.speed = m_PlaySpeed;
				if (this.m_IsVertical)
				{
					this.m_Animator.Play("DeleteLadybirdVertical", 0, 0.0f);
				}
				else
				{
					this.m_Animator.Play("DeleteLadybirdHorizontal", 0, 0.0f);
				}
			}
			this.m_IsPlaying = true;
		}
	}

	/// <summary>
	/// ランダム変更表現
	/// </summary>
	public override void OnRandomChangePosition()
	{
	}

	/// <summary>
	/// 適用を保留して非表示にする
	/// </summary>
	public void Push()
	{
		if (this.m_Animator != null)
		{
			// Disabling the Animator halts its evaluation while the object is hidden.
			this.m_Animator.enabled = false;
		}
		if (this.m_Renderers == null || this.m_Renderers.Length <= 0)
		{
			return;
		}
		for (int i = 0, imax = this.m_Renderers.Length; i < imax; ++i)
		{
			this.m_Renderers[i].enabled = false;
		}
	}

	/// <summary>
	/// 保留した物を適応して表示する
	/// </summary>
	public void Pop()
	{
		if (this.m_Animator != null)
		{
			this.m_Animator.enabled = true;
		}
		if (this.m_Renderers == null || this.m_Renderers.Length <= 0)
		{
			return;
		}
		for (int i = 0, imax = this.m_Renderers.Length; i < imax; ++i)
		{
			// Restores the states captured in Awake, not those present at Push time. The flags
			// line up with m_Renderers by index because both arrays are built together.
			this.m_Renderers[i].enabled = this.m_BackRendererEnables[i];
		}
	}

	/// <summary>
	/// レンダラーの初期化
	/// </summary>
	private void InitializeRenderers()
	{
		if (this.m_Renderers != null)
		{
			return;
		}
		// Collects renderers on this object and its active children. When none are found, both
		// arrays stay null and Push and Pop only toggle the Animator.
		var list = new List<Renderer>(this.gameObject.GetComponentsInChildren<Renderer>());
		if (list.Count > 0)
		{
			this.m_Renderers = list.ToArray();
			this.m_BackRendererEnables = new bool[this.m_Renderers.Length];
			for (int i = 0, imax = this.m_BackRendererEnables.Length; i < imax; ++i)
			{
				this.m_BackRendererEnables[i] = this.m_Renderers[i].enabled;
			}
		}
		list.Clear();
		list = null;
	}
}
