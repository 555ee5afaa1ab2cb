using UnityEngine;

/// <summary>
/// パズルのチュートリアル-演出スクリプトの親クラス
/// </summary>
public class PuzzleTutorialConditionBase : MonoBehaviour
{
    /// <summary>
    /// シャッフル機能を使うか
    /// </summary>
    public bool m_EnableShuffle = false;

    /// <summary>
    /// イベント発火キャンセル可能か
    /// </summary>
    public bool m_EnableClearEventAnim = true;

    /// <summary>
    /// チュートリアルイベントをクリアしたか
    /// </summary>
    protected bool m_IsAchieved = false;

    /// <summary>
    /// チュートリアルイベントをクリアしたか
    /// </summary>
    public bool IsAchieved
    {
        get {
            return m_IsAchieved;
        }
    }

    /// <summary>
    /// 初期化（パズル画面に入った時に呼ばれる）
    /// </summary>
    public virtual void Init()
    {
        // Each entry into the puzzle starts unachieved.
        m_IsAchieved = false;
    }

    /// <summary>
    /// 対象タイルの番号
    /// </summary>
    public virtual int GetTargetIndex()
    {
        // -1 means no target tile.
        return -1;
    }

    /// <summary>
    /// ピース内に隠れてるスキルピースの駒に上書きフラグをたてる
    /// </summary>
    public virtual int GetReservedSkillPieceIndex()
    {
        return -1;
    }

    /// <summary>
    /// 表示に関する初期化
    /// </summary>
    public virtual void SetupView()
    {
        //シャッフル許可フラグをいれておく
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).EnableShuffle = m_EnableShuffle;
    }

    /// <summary>
    /// チュートリアルメッセージ画面が外された時に呼ばれる
    /// </summary>
    public virtual void OnClosedTutorialWindow()
    {
    }

    /// <summary>
    /// パズルの点数更新時に呼ばれる
    /// </summary>
    public virtual void CheckScore(int score)
    {
    }

    /// <summary>
    /// 入れかえ処理を行った時に呼ばれる
    /// </summary>
    public virtual void OnReplaced(int baseIndex, int targetIndex)
    {
    }

    /// <summary>
    /// スキルゲージがフルになったのを知らせる
    /// </summary>
    public virtual void OnGaugeMax()
    {
    }

    /// <summary>
    /// スキルが使われた時に通知
    /// </summary>
    public virtual void OnUsedSkill()
    {
    }

    /// <summary>
    /// 駒が選択された時に通知
    /// </summary>
    public virtual void OnSelectPiece(int index)
    {
    }

    /// <summary>
    /// つるはしを選択した時に通知
    /// </summary>
    public virtual void OnSelectPickel()
    {
    }

    /// <summary>
    /// つるはしを使ったのを通知
    /// </summary>
    public virtual void OnUsePickel()
    {
    }

    /// <summary>
    /// シャベル選択を行ったた時に通知
    /// </summary>
    public virtual void OnSelectShovel()
    {
    }

    /// <summary>
    /// シャベル選択を行ったた時に通知
    /// </summary>
    public virtual void OnUseShovelSelect()
    {
    }

    /// <summary>
    /// シャベルのステップを使用を行ったた時に通知
    /// </summary>
    public virtual void OnUseShovelUse()
    {
    }

    /// <summary>
    /// シャベルで対象のマスがくずれたたときに通知
    /// </summary>
    public virtual void OnReleasedBoardByShovel()
    {
    }
}
