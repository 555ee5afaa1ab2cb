/*
 * Runs the villain's attack cycle on the puzzle board and its on-screen effects. Prepare picks the
 * first attack pattern. Each UpdateTurn lowers the remaining turn count, shows a countdown and
 * returns true on the turn that reaches zero. PlayAttack then runs the pattern's coroutine; when
 * that ends, it picks the next pattern and clears IsAttack. Patterns come from the selected
 * stage's villain master data and are cycled in order, skipping those not enabled at the villain
 * level, with a fixed default when none qualifies. The stone-plate types spawn a particle per
 * target cell, play them round by round while replacing pieces with gimmicks, then remove them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Villains攻撃の表示管理
/// Villainsの管理クラスはともかく、冗長な表現部分をここに切り出している
/// </summary>
public class VillainsAttackView : SingletonMonoBehaviour<VillainsAttackView>
{
    //=========================================================================
    // prefab
    //=========================================================================
    /// <summary>残りターン数の表示プレハブ</summary>
    [SerializeField]
    private GameObject m_AttackTurnSrcPrefab = null;
    /// <summary>残りターン数の表示</summary>
    private GameObject m_AttackTurnObject = null;

    /// <summary>デバフの表示プレハブ</summary>
    [SerializeField]
    private GameObject m_DebuffSrcPrefab = null;

    //=========================================================================
    // 調整用変数（将来的にマスターデータからの指定もあり得る）
    //=========================================================================
    /// <summary>攻撃時の演出終了後のディレイ時間</summary>
    [SerializeField]
    private float m_AttackPlayTime = 2.0f;
    /// <summary>攻撃実行時の演出終了後のディレイ時間</summary>
    [SerializeField]
    private float m_NextAttackDelayTime = 1.0f;
    /// <summary>攻撃実行順で、次の演出までのディレイ時間</summary>
    [SerializeField]
    private float m_AttackDelayTime = 0.0f;

    /// <summary>
    /// Holds one particle per target cell of the running stone-plate attack. It is null between
    /// attacks, rebuilt by CreateParticles and cleared by DeleteParticles.
    /// </summary>
    private ParticleAnimation[] m_DebuffParticles = null;

    //=========================================================================
    // 攻撃の表示
    //=========================================================================
    /// <summary>攻撃までの残りターン数</summary>
    private int m_AttackTurn = -1;

    /// <summary>次の攻撃パターン番号</summary>
    private int m_NextAttackIndex;
    /// <summary>次の攻撃内容</summary>
    private VillainsAttackPattern m_NextAttackPattern;
    /// <summary>デフォルト時の攻撃内容（特に指定がない場合はこれを返す）</summary>
    private static readonly VillainsAttackPattern DEFAULT_ATTACK =
        new VillainsAttackPattern(AppDefine.VillainsAttackType.StonePlate1_1, 1, 10, 5, null);

    /// <summary>攻撃中か</summary>
    private bool m_IsAttack = false;

    /// <summary>
    /// ターン表記のカウントダウン演出が再生中かどうか
    /// </summary>
    public bool IsCountdownPlaying
    {
        // True from the spawn of a countdown object until its animation stops. Without a
        // MecanimAnimation it is false again right away, because the object is destroyed
        // immediately.
        get { return (m_AttackTurnObject != null); }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {
    }

    /// <summary>
    /// 開放
    /// </summary>
    protected override void Release()
    {
    }

    /// <summary>
    /// 準備 (ゲーム開始時に呼ばれることを想定)
    /// </summary>
    public void Prepare()
    {
        // Starting from -1 makes SetNextAttack's first step land on index 0, since (-1 + 1) %
        // count = 0.
        m_NextAttackIndex = -1;
        SetNextAttack();

        Hide();
    }

    /// <summary>
    /// 表示状態にする
    /// </summary>
    public void Show()
    {
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide()
    {
    }

    /// <summary>
    /// 次の敵の攻撃をセット
    /// </summary>
    public void SetNextAttack()
    {
        VillainsMasterData villainsData = SingletonBase<PuzzleStageSelectInfo>.GetInstance().VillainsData;

        List<VillainsAttackPattern> patterns = villainsData.AttackPattern;
        // A null list, an empty list (the loop does not run) and a list with no pattern enabled at
        // this level all end on DEFAULT_ATTACK with index -1, so the next search restarts at 0.
        if (patterns == null)
        {
            m_NextAttackIndex = -1;
            m_NextAttackPattern = DEFAULT_ATTACK;
        }
        else
        {
            int villainsLevel = SingletonBase<PuzzleStageSelectInfo>.GetInstance().VillainsLevel;

            bool enabled = false;
            int patternCount = patterns.Count;
            // Each pattern is tried at most once, starting after the previous index and wrapping.
            // For example, with 3 patterns and last index 2, it checks 0, then 1, then 2.
            for (int i = 0; i < patternCount; ++i)
            {
                // 対象のパターンが有効でなかったら次のIndexのパターンを確認する
                m_NextAttackIndex = (m_NextAttackIndex + 1) % patternCount;
                if (villainsData.AttackPattern[m_NextAttackIndex].IsEnableAttack(villainsLevel))
                {
                    m_NextAttackPattern = villainsData.AttackPattern[m_NextAttackIndex];
                    enabled = true;
                    break;
                }
            }
            if (! enabled)
            {
                // 有効なパターンがないなら疑似値を返す
                m_NextAttackIndex = -1;
                m_NextAttackPattern = DEFAULT_ATTACK;
            }
        }

        // The countdown restarts from the chosen pattern's turn count every time a pattern is set.
        m_AttackTurn = m_NextAttackPattern.AttackTurn;
    }

    /// <summary>
    /// カウントを１つ減らす
    /// </summary>
    /// <returns>今のターンを最後として攻撃するならtrue</returns>
    public bool UpdateTurn()
    {
        // At zero or below, further calls change nothing and return false, so only the call that
        // reaches zero returns true. For example, with AttackTurn 3 the calls return false, false,
        // true, then false.
        if (m_AttackTurn <= 0)
        {
            return false;
        }

        --m_AttackTurn;
        PlayAttackTurnEffect();

        return (m_AttackTurn <= 0);
    }

    /// <summary>
    /// ターン表記の表記演出を再生する
    /// </summary>
    public void PlayAttackTurnEffect()
    {
        if (m_AttackTurnSrcPrefab == null)
        {
            return;
        }

        // A new object is spawned on every call; the field keeps only the latest one, which
        // OnEndAttackTurnEffect destroys.
        m_AttackTurnObject = Instantiate<GameObject>(m_AttackTurnSrcPrefab);

        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, m_AttackTurnObject.transform, false);

        SpriteNumber number = m_AttackTurnObject.GetComponentInChildren<SpriteNumber>();
        if (number != null)
        {
            // When called from UpdateTurn the count is already decremented, so the attack turn
            // shows 0.
            number.SetValue(m_AttackTurn, false);
        }

        MecanimAnimation mecAnim = m_AttackTurnObject.GetComponent<MecanimAnimation>();
        if (mecAnim == null)
        {
            // Without an animation there is nothing to wait for, so the object is removed at once
            // and no countdown sound plays.
            OnEndAttackTurnEffect();
        }
        else
        {
            // The stop event is set before Play so that the end of playback can trigger the
            // cleanup.
            mecAnim.OnStopEvent = OnEndAttackTurnEffect;
            mecAnim.Play(0, -1, 1, 0.0f, 0.0f);

            SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_VillainsCountDown);
        }
    }

    /// <summary>
    /// ターン表記演出の再生終了
    /// </summary>
    private void OnEndAttackTurnEffect()
    {
        if (m_AttackTurnObject != null)
        {
            Destroy(m_AttackTurnObject);
            m_AttackTurnObject = null;
        }
    }

    /// <summary>
    /// 攻撃中かどうか
    /// </summary>
    public bool IsAttack
    {
        get { return m_IsAttack; }
    }

    /// <summary>
    /// 攻撃を実行する
    /// 攻撃開始後、攻撃対象のオブジェクト作成前に、対象を表示する等を行う
    /// </summary>
    public void PlayAttack()
    {
        // Set before the switch and cleared only at the end of OnPlayAttack, so IsAttack stays
        // true for the whole effect.
        m_IsAttack = true;

        IEnumerator coroutine = null;

        // The level-dependent value becomes AttackStonePlate's round count, while the type's _1,
        // _2 or _3 suffix fixes how many cells each round covers.
        int effectValue = m_NextAttackPattern.GetAttackEffectValue(SingletonBase<PuzzleStageSelectInfo>.GetInstance().VillainsLevel);
        switch (m_NextAttackPattern.AttackType)
        {
            case AppDefine.VillainsAttackType.StonePlate1_1:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate1, 0, 1, effectValue);
                break;
            case AppDefine.VillainsAttackType.StonePlate1_2:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate1, 0, 2, effectValue);
                break;
            case AppDefine.VillainsAttackType.StonePlate1_3:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate1, 0, 3, effectValue);
                break;
            case AppDefine.VillainsAttackType.StonePlate2_1:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate2, 0, 1, effectValue);
                break;
            case AppDefine.VillainsAttackType.StonePlate2_2:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate2, 0, 2, effectValue);
                break;
            case AppDefine.VillainsAttackType.StonePlate2_3:
                coroutine = AttackStonePlate(PuzzleSetting.BoardBitType.StonePlate2, 0, 3, effectValue);
                break;

            // These types, like any not listed, leave coroutine null, so OnPlayAttack only
            // advances to the next pattern.
            case AppDefine.VillainsAttackType.Lock_AllColor: break;
            case AppDefine.VillainsAttackType.Lock_Yellow: break;
            case AppDefine.VillainsAttackType.Lock_Red: break;
            case AppDefine.VillainsAttackType.Lock_Purple: break;
            case AppDefine.VillainsAttackType.Lock_Pink: break;
            case AppDefine.VillainsAttackType.Lock_Orange: break;
            case AppDefine.VillainsAttackType.Lock_Blue: break;
            case AppDefine.VillainsAttackType.Pond: break;
            case AppDefine.VillainsAttackType.PondArea: break;
            case AppDefine.VillainsAttackType.InoperablePiece: break;
            case AppDefine.VillainsAttackType.DeleteBomb: break;
            case AppDefine.VillainsAttackType.Shuffle: break;
        }

        // With a null routine, StartCoroutine runs OnPlayAttack to its end immediately, so
        // IsAttack is false again before PlayAttack returns.
        StartCoroutine(OnPlayAttack(coroutine));
    }

    /// <summary>
    /// 攻撃を実行する
    /// 攻撃演出終了後の終了処理
    /// </summary>
    /// <param name="execute">複数回SEを再生する場合の再生コルーチン</param>
    /// <returns>コルーチン</returns>
    private IEnumerator OnPlayAttack(IEnumerator execute)
    {
        if (execute != null)
        {
            // Yielding an IEnumerator nests it, so the next pattern is picked only after the
            // attack routine finishes.
            yield return execute;
        }

        SetNextAttack();
        m_IsAttack = false;
    }

    /// <summary>
    /// 石の板を敷き詰める攻撃
    /// </summary>
    /// <param name="bit">作成するギミックの種別</param>
    /// <param name="subLife">敷き詰める際のみ有効なライフの残量[0-9]</param>
    /// <param name="num">１回当たりの攻撃数</param>
    /// <param name="count">攻撃回数</param>
    /// <returns>同時進行用のコルーチン</returns>
    private IEnumerator AttackStonePlate(PuzzleSetting.BoardBitType bit, int subLife, int num, int count)
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        PuzzleBoardManager boardMgr = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

        // The last bit is computed as 910 + subLife, so the documented subLife range of 0–9 maps
        // to 910–919; every call here passes 0.
        BoardObjectData boardData = new BoardObjectData(bit,
            PuzzleSetting.BoardBitType.ColorRandom, PuzzleSetting.BoardBitType.RotateDown, (PuzzleSetting.BoardBitType)(910 + subLife));

        // ギミックを生成できるかどうかを攻撃回数分取得する
        int[] indexes = boardMgr.GetCreatableGimicIndexes(BaseGimic.Kind.StonePlate, count * num);

        // The board is asked for count * num cells and may return fewer; the rounds stop once the
        // returned cells run out. For example, count 5 and num 2 ask for 10; if 7 come back,
        // rounds 1–3 place 6 cells, round 4 places 1 and round 5 is skipped. A null result skips
        // everything except the final frame wait.
        if (indexes != null)
        {
            // 表示用オブジェクトの作成
            CreateParticles(indexes.Length);

            // 表示用オブジェクトの位置を決める
            yield return wait;

            int createIndex = 0;
            int createCount = indexes.Length;
            for (int i = 0; i < count; ++i)
            {
                if (createIndex >= createCount)
                {
                    break;
                }

                for (int j = 0; j < num; ++j)
                {
                    // Stops at indexes.Length, so a partial last round positions only the cells
                    // that remain.
                    if (createIndex + j >= createCount)
                    {
                        break;
                    }
                    // Positions are set before the pieces are replaced; SetParticlePosition
                    // ignores indexes past the particle array.
                    SetParticlePosition(createIndex + j, PuzzlePointData.GetBoardPosition(indexes[createIndex + j]));
                }

                // 表示処理開始
                PlayParticles(createIndex, num, m_AttackPlayTime, 1);

                // 表示の開始間隔分ディレイをかける
                if (m_AttackDelayTime > 0.0f)
                {
                    yield return new WaitForSeconds(m_AttackDelayTime);
                }
                else
                {
                    // With no start delay, one frame is still yielded before the pieces are
                    // swapped.
                    yield return wait;
                }

                // オブジェクトを置き換える
                for (int j = 0; j < num; ++j)
                {
                    if (createIndex >= createCount)
                    {
                        break;
                    }
                    // The piece is deleted before the gimmick is created in the same cell, in the
                    // same order the particles were positioned.
                    boardMgr.ForcedDeletePiece(indexes[createIndex], false);
                    boardMgr.CreateGimic(indexes[createIndex], bit, boardData);

                    ++createIndex;
                }

                // 次のディレイ分待つ
                float delay = m_NextAttackDelayTime - m_AttackDelayTime;
                // The wait after the swap is m_NextAttackDelayTime minus the start delay, so a
                // round spans about m_NextAttackDelayTime. The defaults, 1.0 − 0.0, give one
                // second per round.
                if (delay > 0.0f)
                {
                    yield return new WaitForSeconds(delay);
                }
                else
                {
                    yield return wait;
                }
            }

            // 全ての演出が終了するまで待つ
            while (IsAnyPlayingParticles())
            {
                // Particles play for m_AttackPlayTime, which can outlast the rounds, so this polls
                // every frame before deleting them.
                yield return wait;
            }

            // 表示用オブジェクトの削除
            DeleteParticles();
        }

        // One more frame is yielded at the end, even when no cells were available.
        yield return wait;
    }

    //=========================================================================
    // パーティクルアニメ制御はここから
    //=========================================================================
    /// <summary>
    /// 演出用のパーティクルオブジェクトを要素数分作成する
    /// </summary>
    /// <param name="num">作成数</param>
    private void CreateParticles(int num)
    {
        // Any previous set is destroyed first, so only one attack's particles exist at a time.
        DeleteParticles();

        if (num <= 0)
        {
            return;
        }

        if (m_DebuffSrcPrefab == null)
        {
            return;
        }

        m_DebuffParticles = new ParticleAnimation[num];
        for (int i = 0; i < num; ++i)
        {
            GameObject obj = Instantiate<GameObject>(m_DebuffSrcPrefab);

            m_DebuffParticles[i] = obj.GetComponent<ParticleAnimation>();
            // If the prefab lacks ParticleAnimation, the whole array is discarded. Positioning,
            // playback (including its sound) and the wait then do nothing, while pieces are still
            // replaced.
            if (m_DebuffParticles[i] == null)
            {
                Destroy(obj);
                DeleteParticles();
                break;
            }

            CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, obj.transform, false);

            if (m_DebuffParticles[i].Renderer != null)
            {
                m_DebuffParticles[i].Renderer.ReSetSortingOrder();
            }

            // Stopped right after creation so nothing shows until PlayParticles starts it.
            m_DebuffParticles[i].Stop();
        }
    }

    /// <summary>
    /// パーティクル再生用のオブジェクトを削除する
    /// </summary>
    private void DeleteParticles()
    {
        if (m_DebuffParticles == null)
        {
            return;
        }
        
        // Null entries, left by a failed creation, are skipped.
        for (int i = m_DebuffParticles.Length - 1; i >= 0; --i)
        {
            if (m_DebuffParticles[i] == null)
            {
                continue;
            }

            Destroy(m_DebuffParticles[i].gameObject);
        }

        m_DebuffParticles = null;
    }

    /// <summary>
    /// パーティクルの再生位置を変更する
    /// </summary>
    /// <param name="index">配列の要素番号（配列数より小さい事をこちらでは前提としている）</param>
    /// <param name="position">ワールド座標</param>
    private void SetParticlePosition(int index, Vector3 position)
    {
        if (m_DebuffParticles == null)
        {
            return;
        }
        if (index < 0 || index >= m_DebuffParticles.Length)
        {
            return;
        }
        if (m_DebuffParticles[index] == null)
        {
            return;
        }

        // Board positions are scaled by 0.01 into local space under the effect area. For example,
        // (200, -100, 0) becomes (2, -1, 0).
        m_DebuffParticles[index].gameObject.transform.localPosition = position * 0.01f;
    }

    /// <summary>
    /// パーティクルを再生する
    /// </summary>
    /// <param name="startIndex">配列の開始要素番号（配列数より小さい事をこちらでは前提としている）</param>
    /// <param name="count">取得数（配列数より小さい事をこちらでは前提としている。再生対象が倍数以下だったら許容する）</param>
    /// <param name="time">再生速度[秒]</param>
    /// <param name="loopCount">ループ回数（-1系はそれぞれの意味がある。１以上はループ数。）</param>
    private void PlayParticles(int startIndex, int count, float time, int loopCount)
    {
        if (m_DebuffParticles == null)
        {
            return;
        }

        int max = m_DebuffParticles.Length;

        // Plays count entries from startIndex and stops at the array end, so a short last round
        // plays only what exists. For example, with length 7, start 6 and count 2, only index 6
        // plays.
        for (int i = 0; i < count; ++i)
        {
            int index = startIndex + i;
            if (index >= max)
            {
                break;
            }

            if (m_DebuffParticles[index] == null)
            {
                continue;
            }

            m_DebuffParticles[index].Play(time, 1.0f, loopCount, 0.0f);
        }

        // The attack sound plays once per call, which is once per round, even when every entry in
        // the range was null.
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_VillainsAttack);
    }

    /// <summary>
    /// パーティクルのいずれかが再生中かどうかを取得する
    /// </summary>
    /// <returns>再生中のものがあるならtrue</returns>
    private bool IsAnyPlayingParticles()
    {
        if (m_DebuffParticles == null)
        {
            return false;
        }

        for (int i = 0, max = m_DebuffParticles.Length; i < max; ++i)
        {
            if (m_DebuffParticles[i] == null)
            {
                continue;
            }

            // Returns on the first playing particle; null entries count as finished.
            if (m_DebuffParticles[i].IsPlaying)
            {
                return true;
            }
        }

        return false;
    }
    //=========================================================================
    // パーティクルアニメ制御はここまで
    //=========================================================================
}
