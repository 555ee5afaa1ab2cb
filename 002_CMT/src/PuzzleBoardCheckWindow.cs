using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player look at the board and shows how many skill pieces can still be made.
/// </summary>
public class PuzzleBoardCheckWindow : PopupWindowBase
{
    [SerializeField]
    Text m_SkillStorkNum;

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="isFast">If set to <c>true</c> is fast.</param>
    public override void Open(bool isFast = false)
    {
        // パズルコマを一時的に消す
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(0f);
        // Pieces are hidden and moved to the system window layer before the base Open runs, so they
        // show above the backdrop from the first frame.
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckPuzzleBoard(true);

        if (m_SkillStorkNum != null)
        {
            m_SkillStorkNum.text = SingletonMonoBehaviour<PuzzleCharaManager>.GetInstance().GetCurrentEnableCreateSkillPieceCount().ToString();
        }

        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayer(CanvasOrderList.CanvasKind.SystemWindow, false);
        // 画面を開く
        base.Open(isFast);
    }

    /// <summary>
	/// 閉じるアニメ終了時.
	/// </summary>
    protected override void OnCloseAnimationEnd()
    {
        // パズルコマを戻す
        SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckPuzzleBoard(false);

        // Undone only after the close animation ends, so the board stays visible while the window
        // closes.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(1f);
        SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayerOnDefaultView();
        base.OnCloseAnimationEnd();
    }
}
