/*
 * Shows one pinbatch's details and lets the player set it. Init keeps the master data from key 0.
 * Open first builds the icon and fills the texts through LoadPinbatch, then runs the base open.
 * Setting sends the pinbatch id and the icon node's level to the server, and the window closes
 * only when that request succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class PinbatchDetailWindow : PopupWindowBase
{
	[SerializeField]
	private GameObject m_PinbatchSpawnPoint;

	[SerializeField]
	private GameObject m_PinbatchIconPrefab;

	[SerializeField]
	private Text m_PinbatchName;

	[SerializeField]
	private Text m_PinbatchDesc;

	[SerializeField]
	private Text m_PinbatchDetail;

	[SerializeField]
	private PopupButton m_PinbatchSetBtn;

	private PinbatchMasterData m_MasterData;
	private PinbatchNode m_PinbatchNode;

	public override void Init( Dictionary<int, object> initData )
	{
		base.Init( null );

		// With null initData, m_MasterData stays unset, and LoadPinbatch reads it during Open.
		if(initData == null )
		{
			return;
		}
		m_MasterData = (PinbatchMasterData)initData[0];
	}

	public override void Open( bool isFast = false )
	{
		// The content is built before base.Open, so the window shows already filled.
		LoadPinbatch();

		base.Open( isFast );
	}

	private void LoadPinbatch()
	{
		GameObject pinbatchGameObject = Instantiate( m_PinbatchIconPrefab, Vector3.zero, Quaternion.identity );
		if( pinbatchGameObject == null )
		{
			return;
		}

		m_PinbatchNode = pinbatchGameObject.GetComponent<PinbatchNode>();
		m_PinbatchName.text = m_MasterData.name;
		m_PinbatchDesc.text = m_MasterData.description;
		m_PinbatchDetail.text = m_MasterData.detail;

		m_PinbatchNode.Setup( m_MasterData, PinbatchNode.ViewType.Detail );

		// Passing false keeps the prefab's local layout under the spawn point rather than its
		// world position.
		m_PinbatchNode.transform.SetParent( m_PinbatchSpawnPoint.transform, false );

		// The set button is disabled unless IsUserBatch reports true for this pinbatch.
		if( m_PinbatchNode.IsUserBatch() == false )
		{
			m_PinbatchSetBtn.SetTouchActive( false );
		}
	}

	public void Close()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
	}

	public void SetPinbatch()
	{
		StartCoroutine( EditUserProfile() );
	}

	IEnumerator EditUserProfile()
	{
		Connections connection = new Connections();
		// The level sent comes from the node built in LoadPinbatch, so this runs only after Open.
		int packetNumber = connection.EditPinBatchId( m_MasterData.id, m_PinbatchNode.level );

		while( SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy )
		{
			yield return new WaitForSeconds( ApiDataManager.CONNECTION_WAIT );
		}

		yield return new WaitForEndOfFrame();

		// A failed request leaves the window open.
		if( HTTP.PacketSuccession( packetNumber ) == false )
		{
			yield break;
		}

		Close();
	}
}
