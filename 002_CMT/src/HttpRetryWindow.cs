/*
 * Asks the player how to go on with an HTTP request, either as a Yes/No retry choice or as a lone
 * OK. Init reads the Yes and No callbacks, the packet and the retry flag from the init dictionary
 * under the InitParameter keys. OnYes and OnNo later hand that same packet back to the matching
 * callback, so the caller decides what happens to the request.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 通信の確認用ウィンドウ.
/// </summary>
public class HttpRetryWindow : PopupWindowBase
{
	/// <summary> コンストラクタ引数用構造体 </summary>
	public new class InitParameter : BaseParameter {
		/// <summary> Yesを選択したときのパケット発行元からのコールバック </summary>
		public const int CbYes = 2;
		/// <summary> Noを選択したときのパケット発行元からのコールバック </summary>
		public const int CbNo  = 3;
		/// <summary> HTTPPacket(yes/noのときのパケットにくっついて帰ってくる) </summary>
		public const int Packet= 4;
		/// <summary> 再リトライ有にするかどうか </summary>
		public const int EnableRetry = 5;
	}

	// コールバック関数
	private System.Action<HTTPPacket> m_OnCallBackYes = null;
	private System.Action<HTTPPacket> m_OnCallBackNo = null;
	private HTTPPacket m_Packet = null;
	
	[SerializeField] private PopupButton m_YesButton = null;
	[SerializeField] private PopupButton m_NoButton = null;
	[SerializeField] private PopupButton m_OkButton = null;

	//	ポップアップ共通初期化処理
	public override void Init(Dictionary<int, object> initData) {
		base.Init (initData);
		if (initData == null)
			return;

		if (initData.ContainsKey((int)InitParameter.CbYes))
			SetCallBackYes((System.Action<HTTPPacket>)initData[(int)InitParameter.CbYes]);
		if (initData.ContainsKey((int)InitParameter.CbNo))
			SetCallBackNo((System.Action<HTTPPacket>)initData[(int)InitParameter.CbNo]);

		// Reset before reading, so a reused window never hands back an earlier request's packet
		// when none is given.
		m_Packet = null;
		if (initData.ContainsKey((int)InitParameter.Packet))
			m_Packet = (HTTPPacket)initData[(int)InitParameter.Packet];

		// A missing EnableRetry key counts as false, which shows only the OK button and hides Yes
		// and No.
		bool isRetry=false;
		if (initData.ContainsKey((int)InitParameter.EnableRetry))
			isRetry = (bool)initData[(int)InitParameter.EnableRetry];
		if(isRetry){
			if( m_YesButton != null )
				m_YesButton.Show();
			if( m_NoButton != null )
				m_NoButton.Show();
			if( m_OkButton != null )
				m_OkButton.Hide();
		}else{
			if( m_YesButton != null )
				m_YesButton.Hide();
			if( m_NoButton != null )
				m_NoButton.Hide();
			if( m_OkButton != null )
				m_OkButton.Show();
		}
		
	}
	
	/// YesコールバックおよびNoコールバック用コールバックの設定
	public void SetCallBackYes(System.Action<HTTPPacket> callback) { m_OnCallBackYes = callback; }
	public void SetCallBackNo(System.Action<HTTPPacket> callback) { m_OnCallBackNo = callback; }
	
	
	/// <summary>
	/// The window closes itself only when no callback is set; otherwise closing is left to the
	/// callback.
	/// </summary>
	public void OnYes() {
		if (m_OnCallBackYes != null)
			m_OnCallBackYes(m_Packet);
		else
		{
			CloseAndDestroy();
		}
	}
	public void OnNo()  {
		if (m_OnCallBackNo != null)
			m_OnCallBackNo(m_Packet);
		else
		{
			CloseAndDestroy();
		}
	}

	/// <summary>
	/// The back key answers as the No (or the lone OK) button does: closing the window without an answer would leave its
	/// request waiting.
	/// </summary>
	public override bool OnPressBackKey() {
		// While the open or close animation runs the press is ignored, but true is returned in
		// both cases.
		if (!IsOpening() && !IsClosing())
			OnNo();
		return true;
	}
}
