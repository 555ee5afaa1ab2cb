/*
 * Holds an exchange area's serialized UI prefab and the margin around its displayed UI, plus an
 * icon viewer exposed through a private property.
 */
using UnityEngine;
using UnityEngine.UI;
/**
	@brief 交換エリア
*/
public class CardExchangeArea : MonoBehaviour
{
	private CardIconViewer m_CardIconViewer;

	[SerializeField]
    private GameObject m_ExChangeUISrcPrefab = null;

	// 同インスタンスのキャッシュ
    private CardIconViewer Viewer{ get { return m_CardIconViewer; } }
	[SerializeField, Header("自身から表示UIサイズに対する余白")]
	private Vector2 m_ViewSpace = new Vector2(8, 8);

	void Awake ()
	{
	}
}
