/*
 * Instantiates a list of skin setting prefabs, then can load an override copy of itself and run
 * that copy's list too. OnLoading spawns each assigned prefab under the parent of the
 * CanvasOrderList object, with a frame between spawns. For a non-default loader it then loads the
 * override prefab and runs that object's Load with no loader, so the chain stops after one level.
 * It waits for that load and then destroys the override object.
 */
using UnityEngine;
using System.Collections;


/**
 * スキン用設定オブジェクト管理
 */
public class SkinSettingObject : MonoBehaviour {
	private const string PREFAB_NAME = "SkinSettingObject";

	// オーバーライド用プレファブ名固定
	private const string OVERRIDE_PREFAB_NAME = "OverrideSkinSettingObject";

	[SerializeField]
	private GameObject[] m_SkinSettingPrefabs = null;
	private bool m_IsLoad = false;


	/**
	 * デフォルトの読み込みを行う
	 */
	public static SkinLoaderRequest DefaultRequest() {
		SkinLoaderRequest loader = SkinLoaderRequest.Create(AppDefine.EventType.Normal, 0);
		loader.Request(PREFAB_NAME);
		return loader;
	}


	public bool IsLoading { get { return m_IsLoad; } }

	/**
	 * ローダー取得したリソースからスキン用プレファブの読み込みを行う
	 */
	public bool Load(SkinLoaderRequest ovrLoader) {
		this.StartCoroutine(OnLoading(ovrLoader));
		// StartCoroutine runs the body up to its first yield, so m_IsLoad is already true here;
		// callers poll IsLoading until it turns false.
		return m_IsLoad;
	}

	private IEnumerator OnLoading(SkinLoaderRequest ovrLoader) {
		m_IsLoad = true;

		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		if(null != m_SkinSettingPrefabs) {
			Transform parent = CanvasOrderList.GetInstance().gameObject.transform.parent;
			for (int i = 0, iNum = m_SkinSettingPrefabs.Length; i < iNum; i++) {
				if (null == m_SkinSettingPrefabs[i]) { continue; }
				GameObject obj = Instantiate(m_SkinSettingPrefabs[i], Vector3.zero, Quaternion.identity, parent) as GameObject;
				if (null != obj) {
					// 1フレーム挟む
					yield return wait;
				}
			}
		}
		// 1フレーム挟む
		yield return wait;

		// オーバーライドプレファブの読み込み
		if (null != ovrLoader && false == ovrLoader.IsDefault) {
			ovrLoader.Request(OVERRIDE_PREFAB_NAME);
			while (false == ovrLoader.Done) {
				yield return wait;
			}
			if (ovrLoader.Success) {
				GameObject obj = ovrLoader.SkinObject;
				if (null != obj) {
					SkinSettingObject sso = obj.GetComponent<SkinSettingObject>();
					sso.Load(null);
					while (sso.IsLoading) {
						yield return wait;
					}
					// 1フレーム挟む
					yield return wait;
					sso.SelfDestroy();
					obj = null;
				}
			}
		}

		m_IsLoad = false;
	}

	public void SelfDestroy() {
		Log.i("@@@ SelfDestroy:" + m_IsLoad);
		GameObject.Destroy(this.gameObject);
	}
}//public class SkinSettingObject : MonoBehaviour
