/*
 * Shows a popup where the player enters or changes their user name, prefilled from the cached
 * user_info API data. It runs in one of two modes: TUTORIAL hides the cancel button and, once the
 * open animation ends, takes over the close callback so it fires only after a name is accepted;
 * PROFILE leaves the callback alone and simply pops the window. Submitting an unchanged name
 * closes without a request. A different name is sent to the server, and the window closes only
 * when that request succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InputField = UnityEngine.UI.InputField;
using System.Collections;

public class NameChangeWindow : PopupWithOnCloseCallback
{
	public enum MODE
	{
		TUTORIAL,
		PROFILE
	}

	[SerializeField]
	private InputField m_NameInputField;

	[SerializeField]
	private GameObject m_CancelButton;

	[SerializeField]
	private Text m_NameChangeTitle;

	/// <summary>
	/// Holds the caller's close callback in tutorial mode, so that it runs only from OnClose.
	/// </summary>
	private NoParameterDel m_OnNameInserted;

	private MODE m_Mode = MODE.PROFILE;

	private string m_CurrentName;

	/// <summary>
	/// Key 0 of initData, if present, must hold a MODE value; without it the mode stays PROFILE.
	/// The base receives null rather than initData.
	/// </summary>
	public override void Init( Dictionary<int, object> initData )
	{
		base.Init( null );

		if( initData != null && initData.ContainsKey( 0 ) ) {
			m_Mode = (MODE)initData[0];
		}

		m_CurrentName = ((UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info]).user_name;

		if( m_NameInputField != null ) {
			m_NameInputField.text = m_CurrentName;
		}

		if( m_Mode == MODE.TUTORIAL ) {
			if( m_CancelButton != null ) {
				m_CancelButton.SetActive( false );
			}

			if( m_NameChangeTitle != null ) {
				m_NameChangeTitle.text = SystemTextManager.GetText( SystemTextManager.Keywords.name_insert );
			}
		}
		else {
			if( m_NameChangeTitle != null ) {
				m_NameChangeTitle.text = SystemTextManager.GetText( SystemTextManager.Keywords.name_change );
			}
		}
	}

	protected override void OnOpenAnimationEnd()
	{
		base.OnOpenAnimationEnd();

		if( m_Mode == MODE.TUTORIAL && OnCloseCallback != null )
		{
			// The callback is moved here and null is passed to SetOnClose, so OnClose can call it
			// itself once a name has been accepted.
			m_OnNameInserted = OnCloseCallback;
			SetOnClose( null );
		}
	}

	public void OnCheckTextFormat( string text )
	{
		if( m_NameInputField == null ) {
			return;
		}

		// If the field is cleared, the current name is put back, so a submit never sends an empty
		// name. Non-empty text is left as typed.
		if( string.IsNullOrEmpty( text ) == true ) {
			m_NameInputField.text = m_CurrentName;
			return;
		}
	}

	public void OnClose()
	{
		// 튜토리얼일 때만 이거 체크
		if( m_Mode == MODE.TUTORIAL ) {

			if (m_OnNameInserted != null)
				m_OnNameInserted();

			CloseAndDestroy();
		}
		else
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
		}
	}

	public void OnChangeName()
	{
		if( m_NameInputField == null ) {
			return;
		}

		string name = m_NameInputField.text;

		// An unchanged name needs no request and just closes the window.
		if( name == m_CurrentName ) {
			OnClose();
			return;
		}

		StartCoroutine(EditUserProfile());
	}

	IEnumerator EditUserProfile()
	{
		string name = m_NameInputField.text;
		Connections connection = new Connections();
		int packetNumber = connection.EditUserProfileName(name);

		// Polls every CONNECTION_WAIT seconds until the API manager is idle, then waits one more
		// frame before reading the packet result.
		while( SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy ) {
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT );
		}

		yield return new WaitForEndOfFrame();

		// On failure the window stays open so the player can try again.
		if( HTTP.PacketSuccession( packetNumber ) == false ) {
			yield break;
		}

		OnClose();
	}
}
