/*
 * Singleton that holds the scene's animation data for pieces, effects, gimmicks, marks and skills,
 * each exposed read-only. SetOverrideAnimeData moves an override list under this object and gives
 * each of its five sets to the matching set here through SetOverrideData. SkillAnimeData, for
 * example, checks that override before its own prefabs. Initialize and Release do nothing.
 */
using UnityEngine;

/// <summary>
/// パズル用アニメーションデータ一覧
/// </summary>
public class PuzzleAnimeDataList : SingletonMonoBehaviour<PuzzleAnimeDataList>
{
    // ----------
    // serializeFields
    // ----------
    [SerializeField]
    private PieceAnimeData      m_PieceAnimeData;       // ピース用アニメーション配置場
    [SerializeField]
    private PieceEffectPrefabList m_EffectPrefabList;   // ピース周りのエフェクトリスト

    [SerializeField]
    private GimicAnimeData      m_GimicAnimeData;       // ギミック用アニメーション配置場

    [SerializeField]
    private MarkAnimeData       m_MarkAnimeData;        // マーク用アニメーション配置場

    [SerializeField]
    private SkillAnimeData      m_SkillAnimeData;       // スキル用アニメーション配置場

    // ----------
    // properties
    // ----------
    public PieceAnimeData Piece
    {
        get
        {
            return m_PieceAnimeData;
        }
    }
    /// <summary>
    /// Gimmick animators return themselves to this list's cache in OnFinish.
    /// </summary>
    public PieceEffectPrefabList EffectList
    {
        get
        {
            return m_EffectPrefabList;
        }
    }

    public GimicAnimeData Gimic
    {
        get
        {
            return m_GimicAnimeData;
        }
    }

    public MarkAnimeData Mark
    {
        get 
        {
            return m_MarkAnimeData;
        }
    }
    public SkillAnimeData Skill
    {
        get
        {
            return m_SkillAnimeData;
        }
    }

    // ----------
    // publicメソッド
    // ----------

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {

    }


    /// <summary>
    /// 終了処理
    /// </summary>
    protected override void Release()
    {

    }

    /// <summary>
    /// オーバーライドの設定
    /// </summary>
    public void SetOverrideAnimeData(PuzzleAnimeDataOverrideList overrideList)
    {
        if (overrideList == null)
        {
            return;
        }

        // Moves the override list's object under this one in the hierarchy.
        overrideList.gameObject.transform.SetParent(gameObject.transform);

        // A set is skipped when this list's own reference is missing. The override's set is passed
        // as is, even when null; for SkillAnimeData, null clears any earlier override.
        if (Piece != null)
        {
            Piece.SetOverrideData(overrideList.Piece);
        }

        if (EffectList != null)
        {
            EffectList.SetOverrideData(overrideList.EffectList);
        }

        if (Gimic != null)
        {
            Gimic.SetOverrideData(overrideList.Gimic);
        }

        if (Mark != null)
        {
            Mark.SetOverrideData(overrideList.Mark);
        }

        if(Skill != null)
        {
            Skill.SetOverrideData(overrideList.Skill);
        }
    }
}
