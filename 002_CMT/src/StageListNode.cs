using UnityEngine;
using UnityEngine.UI;
using System;

public class StageListNode : MonoBehaviour, IAppListNode
{
    private int m_StageId;

    private int m_listIndex = -1;

    private WorldListNode m_WorldNode;

    #region SerializeField
    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private ExclusionButton m_Button;
    [SerializeField]
    private Text m_StageText;
    [SerializeField]
    private StarViewer m_StarViewer;
    [SerializeField]
    private Text m_HighScoreText;
    #endregion

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Disabled at start; the node only shows data and needs no per-frame update.
        this.enabled = false;
    }

    /// <summary>
    /// Sets the stage.
    /// </summary>
    /// <param name="worldNode"></param>
    /// <param name="ipId"></param>
    /// <param name="worldId"></param>
    /// <param name="areaId"></param>
    /// <param name="stageIndex"></param>
    public void Set(WorldListNode worldNode, AppDefine.EventType category, int ipId, int worldId, int areaId, int stageIndex)
	{
		m_WorldNode = worldNode;

		// Example: an area whose first stage is 21, with stageIndex 2, gives stage 23.
		m_StageId = StageMasterData.GetFirstStageIdInArea(category, ipId, worldId, areaId) + stageIndex;

		if( m_StageText != null ){ m_StageText.text = m_StageId.ToString(); }
		if( m_StarViewer != null ){ m_StarViewer.SetInStage(category, ipId, worldId, areaId, stageIndex); }
        if (m_HighScoreText != null) { m_HighScoreText.text = StageList.GetInstance().GetStageHighScore(category, ipId, m_StageId).ToString(); }
    }

    /// <summary>
    /// Raises the select play stage event.
    /// </summary>
    public void OnSelectPlayStage()
	{
        if (m_WorldNode == null) return;
        m_WorldNode.OnSelectPlayStage( m_StageId );
	}

    /// <summary>
    /// Recycleでノードプールから取り出したときに呼ばれる
    /// </summary>
    /// <param name="sc"></param>
    public void Pop(AppScrollRect sc)
	{
		if( m_CanvasGroup != null )
		{
			m_CanvasGroup.alpha = 1f;
			m_CanvasGroup.interactable = true;
			m_CanvasGroup.blocksRaycasts = true;
		}
		if( m_Button != null )
		{
			m_Button.SetTouchActive( true );
		}

		if( sc != null )
		{
			sc.AddNode(this.gameObject);
		}
	}

    /// <summary>
    /// Recycleでノードプールに戻すときに呼ばれる
    /// </summary>
    /// <param name="sc"></param>
    public void Push(AppScrollRect sc, Transform parent)
	{
		if( m_CanvasGroup != null )
		{
			m_CanvasGroup.alpha = 0f;
			m_CanvasGroup.interactable = false;
			m_CanvasGroup.blocksRaycasts = false;	
		}

		if( m_Button != null )
		{
			m_Button.SetTouchActive( false );
		}
		
		if( sc != null )
		{
			sc.RemoveNode(this.gameObject, parent);
		}
	}

    /// <summary>
    /// Gets the list index.
    /// </summary>
    /// <returns>The list index.</returns>
    public int GetListIndex()
    {
        return m_listIndex;
    }
    
    /// <summary>
    /// Sets the list index.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetListIndex(int index)
    {
        m_listIndex = index;
    }
}
