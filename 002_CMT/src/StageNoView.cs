/*
 * Sets the stage header once. Tutorial stages show the tutorial title and hide the number.
 * Infinity stages hide the whole header. Other stages show the selected stage id.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ番号表示ヘッダー
/// </summary>
public class StageNoView : MonoBehaviour {
    [SerializeField]
    private Text m_StageTitle;
    [SerializeField]
    private NumberViewerBase m_NumberViewer;   

    private void Update() {

        if( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsTutorialStage ) {

            if( m_StageTitle != null ) {
                // 修行の間
                m_StageTitle.text = SystemTextManager.GetText( SystemTextManager.Keywords.tutorial_title );
            }

            if( m_NumberViewer != null ) {
                m_NumberViewer.gameObject.SetActive( false );
            }

        } else if( SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage ) {

            this.gameObject.SetActive( false );

        } else if( m_NumberViewer != null ) {

            m_NumberViewer.SetValue( SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId, false, false );
        }

        // Disabling stops later Update calls, so the header does not refresh afterwards.
        enabled = false;
    }
}
