/*
 * Base contract for party views. SetFirstCharactor stores the character manager for subclasses.
 * PlayExchangePlayableCharactor stores the end callback and returns null here.
 * EndExchangePlayableCharactor fires that callback once and then drops it.
 */
using UnityEngine;

/// パズルの進行に合わせて現在の攻撃対象キャラクターリスト一覧を更新する
public abstract class PuzzlePartyViewBase : MonoBehaviour
{
    /// パズルで表示するキャラクター人数のカウントを初期化
    public abstract void Prepare();


    /// 次のキャラを表示させる
    public abstract void SetNextPlayableCharactor();


    /// 全キャラクターの攻撃が終了しているか
    public abstract bool IsAllSkillUsed { get; }

    /// 現在キャラ交代再生中
    public abstract bool IsExchangePlaying { get; }


    // プレイヤーのキャラクター管理クラス
    protected PuzzleCharaManager m_CharaManager;


    // プレイヤーのキャラ交代エフェクトの終了後イベント
    protected System.Action m_ExchangeEffectEndCallback;


    /// 最初のキャラを設定
    public virtual void SetFirstCharactor(PuzzleCharaManager charaMgr)
    {
        m_CharaManager = charaMgr;
    }

    /// キャラ交代シーケンス
    public virtual PuzzlePartyViewBase PlayExchangePlayableCharactor(System.Action callback)
    {
        // Replaces any callback still pending from an earlier exchange, so that one never fires.
        m_ExchangeEffectEndCallback = callback;

        return null;
    }

    public virtual void EndExchangePlayableCharactor()
    {
        if (m_ExchangeEffectEndCallback != null)
        {
            m_ExchangeEffectEndCallback();
        }

        // Cleared after firing, so a second End call does nothing.
        m_ExchangeEffectEndCallback = null;
    }
}
