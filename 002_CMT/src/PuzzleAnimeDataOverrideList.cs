/*
 * Holds replacement animation data, one set for each kind in PuzzleAnimeDataList, and registers
 * itself in Awake. If the list singleton does not exist yet, registration is skipped and this
 * object's data is never used. So it must wake after the list.
 */
using UnityEngine;

/// <summary>
/// アニメーションデータのオーバーライド一覧
/// </summary>
public class PuzzleAnimeDataOverrideList : MonoBehaviour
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
    // Monobehaviourメソッド
    // ----------
    void Awake()
    {
        // Checked first so nothing is registered when no list exists.
        if (SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
        {
            SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().SetOverrideAnimeData(this);
        }
    }
}
