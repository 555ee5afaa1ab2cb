// Stand-in for the in-app billing plug-in's Android bridge: AltaviaAndroidBillingManager. Written
// from the game's caller (PurchaseManager.Start). There is no Google Play here: callInit connects
// to the stand-in store of AltaviaBillingManager, whose answer (an InitResult through
// billingStartCallBack) arrives on the next frame.
using UnityEngine;

public class AltaviaAndroidBillingManager : MonoBehaviour
{
	private static AltaviaAndroidBillingManager s_Instance;

	public void init(AltaviaAndroidBillingManager manager)
	{
		s_Instance = manager;
	}

	/// <summary>ストアへの接続を始める。鍵は使わない(レシートは署名しないので)。</summary>
	public void callInit(string base64EncodedPublicKey)
	{
		AltaviaBillingManager.PostInitAnswer();
	}
}
