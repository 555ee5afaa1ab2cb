/*
 * Drops a pooled honey ball from a comb onto the first living honey pot below it, and damages that
 * pot when the ball lands. FallHoneyBall finds the pot and takes an effect object from the cache.
 * MoveTo registers the ball with the pot, so the pot's Life already counts it, and then animates
 * the fall. OnMoveEnd lets the pot take its hit and returns the object to the cache. Push and Pop
 * are the cache hooks that stop motion and switch rendering off and on.
 */
using UnityEngine;

public class HoneyBall : MonoBehaviour, IPuzzleObjectCasheGroup
{
    [SerializeField]
    private PuzzleMoveAnimator m_MoveAnimator = null;			// 移動アニメ

    [SerializeField]
    private AppRenderer m_Renderer = null;						// レンダラー

    /// <summary>
    /// This is the pot, or a PotChildGimic part of one, that the ball is falling toward; MoveTo
    /// sets it and OnMoveEnd clears it.
    /// </summary>
    private BaseGimic m_TargetPotGimic = null;

    // 蜂蜜玉を鍋に降らせる
    static public void FallHoneyBall(int combIndex, Vector3 startWorldPosition)
    {
        BaseGimic target = HoneyCombGimic.SearchPotUnderComb(combIndex);
        if (target == null)
        {
            return;
        }

        // 移動ツールを作る
        GameObject tool = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.HoneyBall);
        if (tool == null)
        {
            // When no pooled effect object is available, the pot is hit at once instead of by a
            // landing ball.
            target.OnDamagedByBomb(-1);
            return;
        }
        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, tool.transform, false);

        tool.transform.position = startWorldPosition;
        tool.transform.localScale = Vector3.one;
        tool.transform.localEulerAngles = Vector3.zero;

        HoneyBall honeyBall = tool.GetComponent<HoneyBall>();
        honeyBall.MoveTo(target, tool.transform.localPosition * 100.0f);
    }

    ////////////////////////////////////////////////////////////////////////////
    // MonoBehaviour継承メゾット

    // アクティブ化にされたら最初に一度だけ呼び出される
    void Awake()
    {
        // 移動アニメを初期化
        if (m_MoveAnimator != null)
        {
            m_MoveAnimator.SetTarget(gameObject.transform);
        }
    }

    ////////////////////////////////////////////////////////////////////////////
    // メゾット

    // 降らせる
    protected void MoveTo(BaseGimic target, Vector3 startPosition)
    {
        if (target == null)
        {
            return;
        }

        m_TargetPotGimic = target;
        HoneyPotGimic honeyPot = null;

        // A PotChildGimic part is resolved to its body, so the ball is registered with the
        // HoneyPotGimic that holds Life.
        if (m_TargetPotGimic.IsBigGhostChild)
        {
            honeyPot = (HoneyPotGimic)((PotChildGimic)m_TargetPotGimic).GetBody();
        }
        else
        {
            honeyPot = (HoneyPotGimic)m_TargetPotGimic;
        }
        if (honeyPot != null)
        {
            // Registering before the fall lowers the pot's Life at once. For example, m_life 3
            // with two balls pending reads as 1, so SearchPotUnderComb stops choosing a pot once
            // pending balls cover its remaining life.
            honeyPot.OnInitFallHoney(this);
        }

        if (m_MoveAnimator != null)
        {
            Vector3 end = startPosition;
            // Only y changes, so the ball falls straight down to 32 units above the pot's board
            // position over 0.5 seconds.
            end.y = PuzzlePointData.GetBoardPosition(m_TargetPotGimic.GetIndex).y + 32.0f;
            m_MoveAnimator.MoveByTime(startPosition, end, 0.5f, OnMoveEnd);
        }
        else
        {
            OnMoveEnd();
        }
    }

    // 移動終了
    private void OnMoveEnd()
    {
        if (m_TargetPotGimic != null)
        {
            HoneyPotGimic honeyPot = null;

            if (m_TargetPotGimic.IsBigGhostChild)
            {
                honeyPot = (HoneyPotGimic)((PotChildGimic)m_TargetPotGimic).GetBody();
            }
            else
            {
                honeyPot = (HoneyPotGimic)m_TargetPotGimic;
            }

            honeyPot.OnFallHoney(this);
        }
        m_TargetPotGimic = null;
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(PieceEffectPrefabList.Ids.HoneyBall, gameObject);
    }

    // キャッシュに戻す時
    public void Push()
    {
        if (m_MoveAnimator != null)
        {
            m_MoveAnimator.Stop();
        }

        if (m_Renderer != null)
        {
            m_Renderer.IsRendererEnable = false;
        }

        enabled = false;
    }

    // キャッシュから取り出す時
    public void Pop()
    {
        enabled = true;

        if (m_MoveAnimator != null)
        {
            m_MoveAnimator.Stop();
        }

        if (m_Renderer != null)
        {
            m_Renderer.IsRendererEnable = true;
        }
    }
}
