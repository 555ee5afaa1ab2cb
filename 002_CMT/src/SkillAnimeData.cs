/*
 * Builds skill-ready animators from two serialized prefabs, one for the side and one on the card.
 * Each getter first asks the override set stored by SetOverrideData and returns its animator if
 * one comes back. Otherwise it creates its own prefab and keeps the object only if it has a
 * SkillReadyAnimator. It then puts the object under the given parent and returns that component.
 * The override is itself a SkillAnimeData, so the lookup goes down any chain of overrides. The
 * result is null when nothing gives an animator.
 */
using UnityEngine;

/// <summary>
/// アニメーションリストを保持する頂点
/// </summary>
public class SkillAnimeData : MonoBehaviour , PuzzleAnimeOverrideDataInterface
{
    SkillAnimeData m_OverrideData;

    // ----------
    // serializeFields
    // ----------

    // スキル発動アニメーション（サイド）
    [SerializeField]
    private GameObject m_SkillReadySideSrcPrefab = null;

    // スキル発動アニメーション（カード上）
    [SerializeField]
    private GameObject m_SkillReadyOnCardSrcPrefab = null;

    // ----------
    // publicメソッド
    // ----------
    public void SetOverrideData(object ovrData)
    {
        // The cast throws InvalidCastException for an object that is not a SkillAnimeData. Null
        // clears the override.
        m_OverrideData = (SkillAnimeData) ovrData;
    }

    /// <summary>
    /// スキル発動（サイド）用アニメーション生成
    /// </summary>
    public SkillReadyAnimator GetSkillReadySideAnimator(Transform parent)
    {
        // オーバーライドデータの設定
        if(m_OverrideData != null)
        {
            // オーバーライドデータがあった場合、内包するクラスにてデータが存在しないかチェック
            SkillReadyAnimator overrideDataStateAnimator = m_OverrideData.GetSkillReadySideAnimator(parent);

            // An override with no side prefab returns null, so this set's own prefab is used
            // instead.
            if (overrideDataStateAnimator != null)
            {
                // オーバーライドデータに該当するデータが存在した
                return overrideDataStateAnimator;
            }
        }


        // リソースデータが存在しない
        if (m_SkillReadySideSrcPrefab == null)
        {
            return null;
        }

        // Created without a parent and moved under the parent once the component check passes.
        GameObject output = Object.Instantiate(m_SkillReadySideSrcPrefab);

        if (output == null)
        {
            return null;
        }

        SkillReadyAnimator SkillReadyAnimator = output.GetComponent<SkillReadyAnimator>();

        // SkillReadyAnimatorが無い場合、生成していたオブジェクトを破棄して終わる
        if (SkillReadyAnimator == null)
        {
            // Destroyed so no stray object is left when the prefab has no SkillReadyAnimator.
            Object.Destroy(output);
            return null;
        }

        // worldPositionStays false keeps the prefab's local position, rotation and scale relative
        // to the new parent.
        output.transform.SetParent(parent , false);

        return SkillReadyAnimator;
    }

    /// <summary>
    /// スキル発動（カード上）用アニメーション生成
    /// </summary>
    public SkillReadyAnimator GetSkillReadyOnCardAnimator(Transform parent)
    {
        // オーバーライドデータの設定
        if (m_OverrideData != null)
        {
            // オーバーライドデータがあった場合、内包するクラスにてデータが存在しないかチェック
            SkillReadyAnimator overrideDataStateAnimator = m_OverrideData.GetSkillReadyOnCardAnimator(parent);

            // Same fallback as the side getter, but for the on-card prefab.
            if (overrideDataStateAnimator != null)
            {
                // オーバーライドデータに該当するデータが存在した
                return overrideDataStateAnimator;
            }
        }


        // リソースデータが存在しない
        if (m_SkillReadyOnCardSrcPrefab == null)
        {
            return null;
        }

        GameObject output = Object.Instantiate(m_SkillReadyOnCardSrcPrefab);

        if (output == null)
        {
            return null;
        }

        SkillReadyAnimator SkillReadyAnimator = output.GetComponent<SkillReadyAnimator>();

        // SkillReadyAnimatorが無い場合、生成していたオブジェクトを破棄して終わる
        if (SkillReadyAnimator == null)
        {
            // As in the side getter, a prefab without the component leaves nothing behind.
            Object.Destroy(output);
            return null;
        }

        output.transform.SetParent(parent, false);

        return SkillReadyAnimator;
    }
}
