/*
 * Runs the dry-leaves board gimmick: a one-life obstacle that cannot be matched, is added to and
 * moved around the board by static checks, and breaks when an adjacent piece matches or a bomb or
 * skill hits it. PrepareCheck sets the static placement limit and mission flag at battle start,
 * and ReleaseCheck clears them and the shared leaves list at the end. Initialize adds each leaves
 * object to that list, and DamageSelf (at zero life) and OnDestroy remove it. CreateCheck and
 * Movecheck use the list count and the board's free cells to spawn new leaves or move every
 * existing one, each with a fly-in or move animation and a looping particle effect.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 枯れ葉ギミック.
/// </summary>
public class DryLeavesGimic : BaseBindGimic, IAppListNode
{
    /// <summary>
    /// Optional mover. When it is null, the generate and move handlers run at once and no effect
    /// plays.
    /// </summary>
    [SerializeField]
    protected DryLeavesMoveAnimation m_moveAnimator = null;
    /// <summary>
    /// 移動演出用.
    /// </summary>
    [SerializeField]
    private GameObject m_DryLeavesMoveEffect = null;
    /// <summary>
    /// Particle component of the effect instance made in Initialize. It stays null when no effect
    /// prefab is set, and every effect helper checks for that.
    /// </summary>
    private ParticleAnimation m_DryLeavesMoveEffectAnimation = null;

	/// <summary>
	/// Starts at -1 and is read and written only through the IAppListNode accessors at the end of
	/// the class.
	/// </summary>
	private int m_ListIndex = -1;                       //!< リスト管理用インデックス
    /// <summary>
    /// Shared by all leaves objects. Its Count is the number of live leaves that the create and
    /// move checks work from.
    /// </summary>
    private static AppList m_LeavesList = new AppList(81); //!< 枯れ葉ギミックリスト
    private static int m_PlacementUpperLimit = 0;       //!< ステージ設置上限数
    private static bool m_IsClearTarget = false;	//!< ターゲットに含まれるかどうか


	/// <summary>
	/// ライフ数の初期値(表示用).
	/// </summary>
	protected override int LifeBase
	{
		get
		{
			return 1;
		}
	}

    public override bool NoMatchGimic
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// バトル開始時のチェック.
    /// </summary>
    public static void PrepareCheck(StageData stageData)
    {
        // The clear-target flag is true only when the mission asks for more than zero dry leaves.
        m_IsClearTarget = SingletonMonoBehaviour<MissionView>.GetInstance().GetValue(MissionData.MissionType.RequiredDryLeaves, 0) > 0;

        m_PlacementUpperLimit = stageData.GetPlacementUpperLimit(PuzzleSetting.BoardBitType.DryLeaves);
        //任務系の場合 0で設置しない形には出来ないので1にしておく
        if (m_PlacementUpperLimit <= 0 && m_IsClearTarget)
        {
            m_PlacementUpperLimit = 1;
        }
    }

    /// <summary>
    /// バトル終了時のチェック.
    /// </summary>
    public static void ReleaseCheck()
    {
        m_LeavesList.Clear();

        //念のため終了時にはクリアしとく
        m_PlacementUpperLimit = 0;
        m_IsClearTarget = false;
    }

    /// <summary>
    /// ギミック作成チェック.
    /// </summary>
    public static bool CreateCheck()
    {
        // With a zero limit and no leaves on the board, nothing is created or moved.
        int currentNum = m_LeavesList.Count;
        if (m_PlacementUpperLimit <= 0 && currentNum <= 0)
        {//設置数が0制限で1つも無いのであれば処理しない.
            return false;
        }

        //放置ギミックがある場合は入れないよう調整する
        int[] normalColorIndexs = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetNormalColorPieceIndexes(BasePiece.PieceColor.NONE);
        var createIndexs = new List<int>();
        if (normalColorIndexs != null && 0 < normalColorIndexs.Length)
        {
            createIndexs.AddRange(normalColorIndexs);
        }

        if (m_PlacementUpperLimit > 0 && currentNum < m_PlacementUpperLimit)
        {
            // Example: limit 3 and 1 leaf on the board give 2 needed. A mission value of 2 lowers
            // this to 2 - 1 = 1. A mission value of 0 gives 0 - 1 = -1, so nothing is created and
            // the method returns false.
            int needNum = m_PlacementUpperLimit - currentNum;

            //任務系は最大数まで出すように調整する
            int valueNum = SingletonMonoBehaviour<MissionView>.GetInstance().GetValue(MissionData.MissionType.RequiredDryLeaves, 0);
            if (0 <= valueNum && valueNum < m_PlacementUpperLimit)
            {
                needNum = valueNum - currentNum;
            }

            //足りない分だけインデックス生成
            if (0 < needNum)
            {
                //ギミック作成
                for (int ii = 0; ii < needNum; ++ii)
                {
                    // Stops early when the free cells run out, so fewer leaves than needed may be
                    // made. The method still returns true.
                    if (createIndexs.Count <= 0)
                    {
                        break;
                    }

                    int listRand = AppUtils.GetRandom(0, createIndexs.Count);

                    //空いている分だけ生成する
                    var leaves = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().CreateGimic(createIndexs[listRand], PuzzleSetting.BoardBitType.DryLeaves) as DryLeavesGimic;
                    if (leaves != null)
                    {
                        //移動演出
                        leaves.PlayGenerateAnimation();
                    }

                    // Removing the used cell keeps two new leaves from landing on the same index.
                    createIndexs.RemoveAt(listRand);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves every listed leaves object to a random free normal-colour cell and returns true
    /// whenever at least one exists.
    /// </summary>
    public static bool Movecheck()
    {
        int currentNum = m_LeavesList.Count;
        if (currentNum <= 0)
        {//設置数が0のため移動は無い
            return false;
        }

        //放置ギミックがある場合は入れないよう調整する
        int[] normalColorIndexs = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetNormalColorPieceIndexes(BasePiece.PieceColor.NONE);
        var createIndexs = new List<int>();
        if (normalColorIndexs != null && 0 < normalColorIndexs.Length)
        {
            createIndexs.AddRange(normalColorIndexs);
        }

        //移動
        for (int ii = 0, iCount = m_LeavesList.Count; ii < iCount; ii++)
        {
            // The list can hold other node types. Anything that is not a DryLeavesGimic is
            // skipped.
            var leaves = m_LeavesList.GetNode(ii) as DryLeavesGimic;
            if (leaves == null)
            {
                continue;
            }

            int fromIndex = leaves.GetIndex;
            int listIndex = -1;

            if (0 < createIndexs.Count)
            {
                //移動先選択
                listIndex = AppUtils.GetRandom(0, createIndexs.Count);

                leaves.PlayMoveAnimation(createIndexs[listIndex]);
            }
            else
            {
                // With no free cell, -1 makes PlayMoveAnimation keep the leaves in place while
                // still playing the animation.
                leaves.PlayMoveAnimation(-1);
            }

            if (0 <= listIndex)
            {
                // The cell just taken is swapped for the cell just left. Example: candidates [10,
                // 20], and a leaf at 5 picks 20, which gives [10, 5]. A later leaf can then move
                // into 5 but never into 20.
                createIndexs[listIndex] = fromIndex;
            }
        }

        return true;
    }

    /// <summary>
    /// 盤面の操作を邪魔する場合にtrue.
    /// </summary>
    public override bool IsInterferingWithOperation
    {
        get
        {
            // Board input is blocked only while the move animation plays.
            if (m_moveAnimator != null && m_moveAnimator.IsPlaying)
                return true;

            return false;
        }
    }

    private void OnDestroy()
    {
        // Removes the object from the shared list even when it is destroyed without losing its
        // life.
        m_LeavesList.Remove(this);
    }

    /// <summary>
    /// 初期化処理.
    /// </summary>
    public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
    {
        base.Initialize(index, bit, boardInfo);

        m_gimicKind = Kind.DryLeaves;

        if (m_moveAnimator != null)
        {
            m_moveAnimator.SetImage(GimicRenderer);
        }

        // Creates the effect only once per object, so calling Initialize again does not add a
        // second particle instance.
        if (m_DryLeavesMoveEffectAnimation == null)
        {
            if (m_DryLeavesMoveEffect != null)
            {
                var obj = Instantiate<GameObject>(m_DryLeavesMoveEffect, Vector3.zero, Quaternion.identity);

                //DryLeavesMoveAnimationと親を揃える.
                if (m_moveAnimator != null)
                {
                    // Putting the effect under the mover's object makes it follow the flying
                    // leaves. Without a mover it is placed under the gimmick itself.
                    obj.transform.SetParent(m_moveAnimator.gameObject.transform, false);
                }
                else
                {
                    obj.transform.SetParent(gameObject.transform, false);
                }

                m_DryLeavesMoveEffectAnimation = obj.GetComponent<ParticleAnimation>();
                // Stopped right away so the effect plays only when a move or generate starts.
                m_DryLeavesMoveEffectAnimation.Stop();
            }
        }

        //管理用にリストに入れるよう修正
        m_LeavesList.Add(this);

        //ソートオーダー変え
        SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.DryLeaves);
    }

    /// <summary>
    /// アニメーションデータを取得.
    /// </summary>
    protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
    {
        // The data index is life minus one, so with the single life this reads entry 0.
        return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(PuzzleSetting.BoardBitType.DryLeaves, m_life - 1, animationName);
    }

    /// <summary>
    /// 削除時アニメーションを生成する、必要であればオーバーライドで実装する.
    /// </summary>
    protected override GimicDeleteAnimator CreateDeleteAnimation()
    {
        // No delete animator is made. Removal goes through PlayAnimationForDelete in DamageSelf.
        return null;
    }

    /// <summary>
    /// 隣接ピースがマッチした時のイベント.
    /// </summary>
    public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
    {
        if (Invincible)
        {//無敵設定
            return;
        }

        DamageSelf();
    }

    /// <summary>
    /// 爆発でダメージを受けた場合のイベント.
    /// </summary>
    public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        if (Invincible)
        {//無敵設定
            return;
        }

        DamageSelf();
    }

    /// <summary>
    /// バトルスキルでダメージを受けた場合のイベント.
    /// </summary>
    public override void OnDamagedBySkill()
    {
        if (Invincible)
        {//無敵設定
            return;
        }

        DamageSelf();
    }

	/// <summary>
	/// ダメージを受ける.
	/// </summary>
	protected override bool DamageSelf(int damage = 1)
	{
		// The base decides whether damage applies. When it refuses, no score, list or mission
		// update happens.
		if (!base.DamageSelf(damage))
		{
			return false;
		}

		// スコア登録
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().AddScore(GetIndex, ScoreUtils.ScorePointKind.DryLeaves, 1, false);

        //削除時にリストから外れるよう変え
        if (m_life <= 0)
        {
            // Removed here, before the delete animation runs, so the create and move checks stop
            // counting these leaves at once.
            m_LeavesList.Remove(this);
        }
        
        //削除(枯れ葉はライフ分加算する)
        PlayAnimationForDelete( m_life, false );

        //任務用として加算
        SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, MissionData.MissionType.RequiredDryLeaves + m_life, 1);
		return true;
	}


    /// <summary>
    /// Flies new leaves in from the side of the screen nearest their column. Columns up to 4 start
    /// on the left at minus half the screen width.
    /// </summary>
    public void PlayGenerateAnimation()
    {
        if (m_moveAnimator != null)
        {
            var position = Vector3.zero;
            if (GetPositionX <= 4)
            {
                position.x = -(DisplaySetting.ScreenWidth * 0.5f);
            }
            else
            {
                position.x = (DisplaySetting.ScreenHeight * 0.5f);
            }

            // The row offset from 4 is pushed one step further out, 66 units per step. Row 2 gives
            // (-2 - 1) * 66 = -198, row 6 gives (2 + 1) * 66 = 198, and row 4 gives 66.
            int addPointY = GetPositionY - 4;
            if (addPointY < 0)
            {
                position.y = (addPointY - 1) * 66;
            }
            else
            {
                position.y = (addPointY + 1) * 66;
            }

            PlayMoveEffect();
            m_moveAnimator.Move(this, position, OnEndGenerate);
        }
        else
        {
            OnEndGenerate();
        }
    }

    /// <summary>
    /// 生成終了.
    /// </summary>
    private void OnEndGenerate()
    {
        // Ends the effect loop, then snaps the renderer to its board cell and turns invincibility
        // off.
        StopMoveEffectEnd();

        ThisRenderer.SetLocalPosition(m_pointData.GetBoardPosition());

        SetInvincibleMode(false);
    }


    /// <summary>
    /// Board bookkeeping moves first, so the manager sees the new index before the animation ends.
    /// </summary>
    public void PlayMoveAnimation(int toIndex)
    {
        int oldIndex = GetIndex;
        if (toIndex < 0)
        {//移動先設定なし
            toIndex = oldIndex;
        }

        //盤面用インデックスの付け替え
        m_boardManager.ReplaceGimic(this, oldIndex, toIndex);

        if (m_moveAnimator != null)
        {
            PlayMoveEffect();

            //移動位置を先に計算する
            var position = PuzzlePointData.GetBoardPosition(toIndex);
            ThisRenderer.SetLocalPosition(position);

            //移動アニメーションが遅いので先に座標を再配置する
            ThisRenderer.ForcedUpdate();

            //from座標指定してる分だけ候補がずれなくなる
            m_moveAnimator.Move(this, oldIndex, OnEndMove);
        }
        else
        {
            OnEndMove();
        }
    }
    /// <summary>
    /// 移動終了.
    /// </summary>
    private void OnEndMove()
    {
        StopMoveEffectEnd();

        // Snaps to the cell from the point data whether or not the animator ran.
        ThisRenderer.SetLocalPosition(m_pointData.GetBoardPosition());
    }


    private void PlayMoveEffect()
    {
        if(m_DryLeavesMoveEffectAnimation == null)
        {
            return;
        }

        // A second call while the effect plays does nothing, so a move during a fly-in keeps the
        // current loop.
        if( m_DryLeavesMoveEffectAnimation.IsPlaying )
        {
            return;
        }

        // When the effect stops after EndLoop, OnMoveEffectEnd clears this callback and fully
        // stops the effect.
        m_DryLeavesMoveEffectAnimation.OnStopEvent = OnMoveEffectEnd;

        m_DryLeavesMoveEffectAnimation.Play( -1f, 1f, -1, 0f );
    }
    private void StopMoveEffectEnd()
    {
        if( m_DryLeavesMoveEffectAnimation == null )
        {
            return;
        }

        if( !m_DryLeavesMoveEffectAnimation.IsPlaying )
        {
            return;
        }

        // Ends the loop instead of stopping at once, so the stop callback runs when the effect
        // finishes.
        m_DryLeavesMoveEffectAnimation.EndLoop();
    }
    private void OnMoveEffectEnd()
    {
        if( m_DryLeavesMoveEffectAnimation == null )
        {
            return;
        }

        m_DryLeavesMoveEffectAnimation.OnStopEvent = null;
        m_DryLeavesMoveEffectAnimation.Stop();
    }

    /// <summary>
    /// ライフ数をセット.
    /// </summary>
    protected override void SetLife(int life)
    {
        base.SetLife(life);

        //設置ビットを変更する
        if (0 < life)
        {
            // 今の版の枯れ葉はビットが1つだけ (残り回数は life で持つ) なので DryLeaves 固定
            m_gimicBit = PuzzleSetting.BoardBitType.DryLeaves;
        }
        
        // 待機アニメーション再生
        PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
    }

	/// <summary>
	/// リスト管理用インデックスを取得.
	/// </summary>
	public int GetListIndex()
	{
		return m_ListIndex;
	}

	/// <summary>
	/// リスト管理用インデックスを設定.
	/// </summary>
	public void SetListIndex(int index)
	{
		m_ListIndex = index;
	}
}
