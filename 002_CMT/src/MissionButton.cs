/*
 * Unity button that keeps a static reference to one live instance, opens the mission popup through
 * PopupWindowManager when pressed, and shows or hides a badge object based on a count. Awake sets
 * the reference and OnDestroy clears it.
 */
using UnityEngine;

//ミッション判定
public class MissionButton : ExclusionButton 
{
	//--------------------------------------------
	//定数・定義
	//--------------------------------------------
	//とりあえずstatic
	static MissionButton instance = null;
	
	
	//--------------------------------------------
	//公開変数
	//--------------------------------------------
	//--------------------------------------------
	//SerializeField
	//--------------------------------------------
	
	[SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
	bool m_IsCashWindow;
	
	[SerializeField]
	private GameObject m_NewIconImage;
	//--------------------------------------------
	//Culc
	//--------------------------------------------
	//インスタンス取得
	public static MissionButton Instance { get { return instance; } }
	
	//--------------------------------------------
	//MonoBehaviour関数
	//--------------------------------------------
	protected override void Awake () 
	{
		base.Awake();
		// If several buttons exist, the one that awoke last overwrites this reference.
		instance = this;
	}
	
	//--------------------------------------------
	protected override void OnDestroy() 	
	{
		// This check stops an older button being destroyed from clearing a newer button's
		// reference.
		if( instance == this )
		{
			instance = null;
		}
		
		base.OnDestroy();
	}
	
	//--------------------------------------------
	//ButtonのみのCallBack関数
	//--------------------------------------------
	public void OnTransition() 
	{	SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow( PopupWindowManager.PopupKind.Mission, null, PopupWindowManager.WindowBackType.Default ); }
	
	public void ShowNewIcon(int nNewCnt)
	{
		// The badge is optional; without it, calls do nothing.
		if( m_NewIconImage == null )
			return;
		
		// Any positive count shows the badge, and zero or a negative count hides it. For example,
		// 3 shows it and 0 hides it.
		if(0 < nNewCnt )
			m_NewIconImage.SetActive(true);
		else 
			m_NewIconImage.SetActive(false);
	}
}
