using UnityEngine;

/// <summary>
/// ガイド演出を行うステージ
/// </summary>
public class StageStartGuide : MonoBehaviour
{
	/// <summary>
	/// prefabの場所
	/// </summary>
	public static string PREFAB_PATH
	{
		get
		{ 
			return "Prefabs/PopupWindow/StageStartGuide"; 
		}
	}
	
	/// <summary>
	/// [OneAsset] 背景
	/// </summary>
	[SerializeField]
	protected AppImage m_ABackGround;
	
	/// <summary>
	/// [UI] 背景
	/// </summary>
	[SerializeField]
	protected UnityEngine.UI.Image m_BackGround;
	
	/// <summary>
	/// [mecanim] 矢印
	/// </summary>
	[SerializeField]
	protected MecanimAnimation m_Arrow;

	/// <summary>
	/// ステージのテキスト
	/// </summary>
	[SerializeField]
	private NumberViewer m_StageText;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Start()
	{
		// 背景画像は、表示の都合上１フレームだけ表示ずれすることがある。事前に取得しておく。
		if(m_ABackGround != null)
		{
			// Loads the background up front so it does not appear shifted for one frame.
			m_ABackGround.ForcedUpdate();
		}

		// ステージに合わせたテキストの表示
		if( m_StageText != null )
		{
			var puzzleStageSelectInfo		= SingletonBase<PuzzleStageSelectInfo>.GetInstance();
			// The value comes from the stage list for the selected event type at the moment Start
			// runs; later changes are not reflected.
			m_StageText.SetValue( StageList.GetInstance().GetNewPlayStageId(puzzleStageSelectInfo.SelectEventType, 0 ), false, false );
			m_StageText.ForcedUpdate();
		}

		// 矢印アニメの再生
		if(m_Arrow != null)
		{
			m_Arrow.Play(0);
		}
	}

	/// <summary>
	/// 動作していないアニメを調べる
	/// </summary>
	/// <returns>false:再生中のアニメがある  true:全アニメ再生終了</returns>
	public bool IsEndPlaying()
	{
		// With no arrow assigned there is nothing to wait for, so the guide counts as finished.
		if(m_Arrow == null)
		{
			return true;
		}
		if(m_Arrow.IsPlaying)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 背景の表示操作
	/// </summary>
	/// <param name="setActive">有効か無効か</param>
	public void SetBackGroundActive(bool setActive)
	{
		if(m_BackGround != null)
		{
			// Only toggles the Image component; the GameObject and its children stay active.
			m_BackGround.enabled = setActive;
		}
	}

}
