/*
 * Shows one reward entry on a result screen as an icon, a count and a name. Set fills whichever of
 * the three views are assigned, from either an ObjectSet or a present kind, id and count, and then
 * calls Show. Show and Hide toggle the same views and skip unassigned ones. FadeOutStart arms a
 * fade that Update applies by lowering the alpha of all three by a fixed step each frame until it
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultGetItem : MonoBehaviour {
	[SerializeField]
	protected ItemIconViewer	m_Icon;	
	[SerializeField]
	protected NumberViewerBase	m_Num;
	[SerializeField]
	protected Text				m_ItemName;

	protected virtual void Awake()
	{

	}

    /// <summary>
    /// 所持数を返す
    /// </summary>
    public int CurrentNum
    {
        get
        {
            return m_Num.CurrentNum;
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    public virtual void Show()
    {
		if( m_Icon != null )
		{
			m_Icon.Show();
		}
		if( m_Num != null )
		{
			m_Num.SetEnable( true );
		}
		if( m_ItemName != null )
		{
			m_ItemName.enabled = true;
		}
    }

	/// <summary>
	/// 非表示
	/// </summary>
	public virtual void Hide()
	{
		if( m_Icon != null )
		{
			m_Icon.Hide();
		}
		if( m_Num != null )
		{
			m_Num.SetEnable( false );
		}
		if( m_ItemName != null )
		{
			m_ItemName.enabled = false;
		}
	}
	bool isStartFadeOut = false;

	float m_FadeOutNum = 1.0f;
	float m_FadeOutSubValue;
	/// <summary>
	/// The argument is the alpha removed per frame; for example, 0.25 takes four frames from 1.0 to
	/// 0, after which the fade stops.
	/// </summary>
	public virtual void FadeOutStart(float a)
	{
		isStartFadeOut = true;
		m_FadeOutNum = 1.0f;
		m_FadeOutSubValue = a;

	}

	/// <summary> フェードアウト演出のUpdate </summary>
	private void Update()
	{
		if( isStartFadeOut == true )
		{
			// The step is applied per frame, not per second, so how long the fade lasts depends on
			// the frame rate.
			m_FadeOutNum-=m_FadeOutSubValue;
			m_Icon.SetAlpha(m_FadeOutNum);
			m_Num.SetAlpha(m_FadeOutNum);
			if(m_ItemName!=null)
			{
				// Only the name colour's alpha changes; its RGB values are kept.
				m_ItemName.color = new Color(m_ItemName.color.r,m_ItemName.color.g,m_ItemName.color.b, m_FadeOutNum);
			}
			if(m_FadeOutNum<=0.0f)
			{
				isStartFadeOut = false;
			}
		}
	}

    /// <summary>
    /// 物欲の情報を設定する
    /// </summary>
    /// <param name="obj">物欲の情報</param>
    public virtual void Set(ObjectSet obj)
    {
        // A null ObjectSet leaves every view as it was and skips Show.
        if (obj == null) { return; }

		// アイコン設定
		if( m_Icon != null )
		{
			m_Icon.SetIcon( (ObjKind)obj.obj_kind, obj.obj_id );
		}
		// 個数設定
		if( m_Num != null )
		{
			m_Num.SetValue( obj.obj_value, false, true );
		}
		// 名前設定
		if( m_ItemName != null )
		{
			m_ItemName.text = ObjectDataGetUtils.GetName( (ObjKind)obj.obj_kind, obj.obj_id, false );
		}
		Show();
    }

	/// <summary>
	/// 物欲の情報を設定する
	/// </summary>
	public virtual void Set(AppDefine.PresentKind presentKind,int itemId,int num)
	{
		// アイコン設定
		if( m_Icon != null )
		{
			m_Icon.SetIcon( presentKind, itemId);
		}
		// 個数設定
		if( m_Num != null )
		{
			m_Num.SetValue( num, false, true );
		}
		// 名前設定
		if( m_ItemName != null )
		{
			// This overload's name lookup passes itemId cast to ItemCategory.
			m_ItemName.text = ObjectDataGetUtils.GetName( presentKind, (AppDefine.ItemCategory)itemId, 0 );
		}
		Show();
	}
}
