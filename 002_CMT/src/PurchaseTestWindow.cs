/*
 * Test window built on the FMPurchaseManager singleton. One button starts purchase initialization.
 * Another rebuilds a list of PurchaseTestNode rows from the manager's ProductInfo, but only once
 * Initialized is true. Clicking a row asks the manager to buy that row's product id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PurchaseTestWindow : MonoBehaviour 
{
    [SerializeField]
    ScrollRect m_scrollRect;
    [SerializeField]
    Transform m_Content;
    [SerializeField]
    GameObject m_NodePrefab;

    List<PurchaseTestNode> m_NodeList = new List<PurchaseTestNode>();

    public void OnClickInit()
    {
        SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().InitPurchase();
    }

    public void OnClickCreateNode()
    {
        if (!SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().Initialized) {
            return;
        }

        CreateNodeList();
    }

    private void CreateNodeList()
    {
        // Old rows are destroyed and the list is cleared first, so repeated clicks replace the
        // rows instead of adding more.
        foreach (PurchaseTestNode node in m_NodeList) {
            GameObject.Destroy(node.gameObject);
        }
        m_NodeList.Clear();

        List<ProductInfo> productInfo = SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().ProductInfo;

        foreach (ProductInfo info in productInfo) {
            // The prefab must carry a PurchaseTestNode. Parenting with false keeps its local
            // layout under the content, and it is activated whatever its saved active state.
            GameObject instance = GameObject.Instantiate(m_NodePrefab);
            PurchaseTestNode node = instance.GetComponent<PurchaseTestNode>();

            node.transform.SetParent(m_Content, false);
            node.gameObject.SetActive(true);

            node.Init(info, OnClickNode);
            m_NodeList.Add(node);
        }
    }

    private void OnClickNode( string productId)
    {
        SingletonMonoBehaviour<FMPurchaseManager>.GetInstance().PurchaseProduct(productId);
    }
}
