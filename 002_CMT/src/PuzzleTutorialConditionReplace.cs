/*
 * Tutorial step achieved when the player swaps the two configured tiles. SetupView puts the board
 * into replace focus mode with m_ReplaceInfo. Each OnReplaced call recomputes the flag and accepts
 * the pair in either order, so a later non-matching swap clears it again.
 */
using UnityEngine;

/// <summary>
/// 入れ替え条件
/// </summary>
public class PuzzleTutorialConditionReplace : PuzzleTutorialConditionBase
{
    /// <summary>
    /// Serializable so the swap pair and its focus tiles can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class ReplaceIndexData
    {
        public int touchIndex;
        public int replaceIndex;
        public int[] focusIndexes;
    }

    /// <summary>
    /// タイルを入れ替えるインデックスのペア
    /// </summary>
    public ReplaceIndexData m_ReplaceInfo;

    /// <summary>
    /// 表示に関する初期化
    /// </summary>
    public override void SetupView()
    {
        base.SetupView();

        //ボード入れ替えモードに入れてやる
        (SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance()).FocusTutorialReplaceModeOn(m_ReplaceInfo);
    }

    /// <summary>
    /// 入れ替えが行われた時に呼ばれる
    /// </summary>
    public override void OnReplaced(int baseIndex, int targetIndex)
    {
        //条件を満たしたか
        m_IsAchieved = (m_ReplaceInfo.touchIndex == baseIndex) && (m_ReplaceInfo.replaceIndex == targetIndex) ||
                            (m_ReplaceInfo.touchIndex == targetIndex) && (m_ReplaceInfo.replaceIndex == baseIndex);
    }
}
