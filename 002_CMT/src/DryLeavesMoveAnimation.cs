/*
 * Slides a dry-leaves sprite onto a gimmick's board cell and fades a separate leaves image out and
 * back in. Both Move overloads measure the source point relative to the gimmick's cell and pass
 * that offset to MoveByTime as the start, with zero as the end, so the renderer set in Awake
 * travels from the source back to its own place. SetImage must be called beforehand for the fade
 * to run.
 */
using UnityEngine;
using System;

/// <summary>枯れ葉移動アニメーション</summary>
public class DryLeavesMoveAnimation : MoveAnimation
{
    private DryLeavesGimic m_LeavesGimic = null;
    private AppRenderer m_LeavesImage = null;

    [SerializeField] private float m_MoveTime = 0.5f;

    private void Awake()
    {
        SetTarget(gameObject.GetComponent<AppRenderer>());
    }

    public void SetImage(AppRenderer image)
    {
        m_LeavesImage = image;
    }

    public void Move(DryLeavesGimic gimic, int fromIndex, System.Action callback)
    {
        if (gimic == null)
        {
            return;
        }

        m_LeavesGimic = gimic;

        Vector3 fromPosition = PuzzlePointData.GetBoardPosition(fromIndex);
        Vector3 toPosition = PuzzlePointData.GetBoardPosition(gimic.GetIndex);

        // Source minus destination: a move from (100, 0) to (166, 0) gives (-66, 0), so the sprite
        // starts 66 units left of its cell.
        Vector2 offset = new Vector2(fromPosition.x - toPosition.x, fromPosition.y - toPosition.y);

        MoveByTime(offset, Vector2.zero, m_MoveTime, callback);
        if (m_TargetRenderer != null)
        {
            m_TargetRenderer.ForcedUpdate();
        }
    }

    public void Move(DryLeavesGimic gimic, Vector3 fromPosition, System.Action callback)
    {
        if (gimic == null)
        {
            return;
        }

        m_LeavesGimic = gimic;

        Vector3 toPosition = PuzzlePointData.GetBoardPosition(gimic.GetIndex);

        Vector2 offset = new Vector2(fromPosition.x - toPosition.x, fromPosition.y - toPosition.y);

        MoveByTime(offset, Vector2.zero, m_MoveTime, callback);
        if (m_TargetRenderer != null)
        {
            m_TargetRenderer.ForcedUpdate();
        }
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (m_LeavesImage != null)
        {
            // Alpha is 1 at playRate 0 and falls to 0 by 0.2. It stays 0 through the middle, then
            // climbs back to 1 at the end; playRate 0.9, for example, gives (0.9 - 0.8) * 5 = 0.5.
            if (0.8f <= playRate)
            {
                m_LeavesImage.SetAlpha((playRate - 0.8f) * 5.0f);
            }
            else if (playRate <= 0.2f)
            {
                m_LeavesImage.SetAlpha((0.2f - playRate) * 5.0f);
            }
            else
            {
                m_LeavesImage.SetAlpha(0.0f);
            }
        }

        base.UpdateAnimation(deltaTime, playRate);
    }
}
