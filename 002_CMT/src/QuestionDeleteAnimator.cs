/*
 * Question-box break effect. After base setup it copies the box's current sprite onto the
 * serialized SpriteRenderer. Other gimmick types only get the base setup.
 */
using UnityEngine;
/// <summary>
/// クエスチョンBOX用のアニメーター
/// </summary>
public class QuestionDeleteAnimator : GimicDeleteAnimator
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// 爆発削除エフェクトのセットアップ
    /// </summary>
    public override void SetPlayInfo(BaseGimic gimic, int life, System.Action m_cbForDelPiece)
    {
        base.SetPlayInfo(gimic, life, m_cbForDelPiece);

        QuestionBoxGimic questionBoxGimic = gimic as QuestionBoxGimic;
        if (questionBoxGimic == null) { return; }

        spriteRenderer.sprite = questionBoxGimic.GimicRenderer.GetSprite();
    }
}
