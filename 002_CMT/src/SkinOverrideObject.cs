/*
 * Loads one event-specific skin prefab that carries a component of type T and keeps it until it is
 * unloaded or destroyed. RequestPrefab turns away the default event and empty names. It answers
 * repeats of the current event, id and name from what it holds, or queues them behind the running
 * load. Otherwise it unloads the old object and registers OnRequestPrefab with AppSystemManager.
 * That coroutine loads through SkinLoaderRequest, keeps the object only if it has T, and reports
 * the result to the requester and any queued callbacks. A helper component on the loaded object
 * clears the held state when the object is destroyed elsewhere.
 */
using System;
using System.Collections;
using UnityEngine;

/**
 * オーバーライド可能なオブジェクトの管理クラス
 */
public class SkinOverrideObject<T> where T : MonoBehaviour {
	private GameObject m_Object = null;
	private T m_OverrideComponent = null;
	private IEnumerator m_LoadCoroutine = null;
	private SkinOverrideLoadDelegate<T> m_WaitingCallback = null;
	private AppDefine.EventType m_EventType;
	private int m_EventId;
	private string m_PrefabName;
	/**
	 * コンストラクタ
	 */
	public SkinOverrideObject() {
	}

	public T OverrideObject { get { return m_OverrideComponent; } }

	public bool IsSameLoading(AppDefine.EventType eventType, int eventId) {
		if (m_EventType == eventType && m_EventId == eventId) {
			return true;
		}
		return false;
	}

	/**
	 * プレファブをリクエスト
	 */
	public void RequestPrefab(AppDefine.EventType eventType,int eventId,string prefabName, Transform parent = null, SkinOverrideLoadDelegate<T> callback = null) {

		// デフォルトは登録しない
		if(eventType == AppDefine.EventType.Normal && eventId == 0) {
			if (callback != null) {
				callback(false, null);
			}
			return;
		}

		// プレファブ名未設定は登録しない
		if (string.IsNullOrEmpty(prefabName)) {
			if (callback != null) {
				callback(false, null);
			}
			return;
		}

		// 登録済みの同じ物を使用する場合は何もしない
		if (m_EventType == eventType && m_EventId == eventId && prefabName.Equals(m_PrefabName)) {
			if (null != m_LoadCoroutine) {
				if (callback != null) {
					// While a load is running, a repeat of the same request is queued and answered
					// when that load finishes.
					m_WaitingCallback += callback;
				}
				return;
			}
			if (callback != null) {
				callback(true, m_OverrideComponent);
			}
			return;
		}

		this.UnLoadPreafb();

		m_LoadCoroutine = OnRequestPrefab(eventType, eventId, prefabName, parent, callback);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(m_LoadCoroutine);
	}

	public IEnumerator OnRequestPrefab(AppDefine.EventType eventType, int eventId, string prefabName, Transform parent = null, SkinOverrideLoadDelegate<T> callback = null) {
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// The key is recorded when the body first runs, before any wait, so repeat requests made
		// during the load find a match.
		m_EventType = eventType;
		m_EventId = eventId;
		m_PrefabName = prefabName;
		yield return wait;

		SkinLoaderRequest loader = SkinLoaderRequest.Create(eventType, eventId);
		loader.Request(prefabName);
		while (!loader.Done) {
			yield return wait;
		}

		// 1フレーム挟む
		yield return wait;

		GameObject obj = loader.SkinObject;
		if (null != obj) { 
			m_OverrideComponent = obj.GetComponent<T>();
			// An object without a T component is destroyed and treated as a failed load.
			if (null == m_OverrideComponent) {
				GameObject.Destroy(obj);
				obj = null;
			}
		}
		if (null != obj) {
			this.m_Object = obj;

			SkinOverrideObjectDestryEventCallback cb = m_Object.AddComponent<SkinOverrideObjectDestryEventCallback>();
			if (null != cb) {
				cb.cbDestroy = () => { this.ClearPrefabInfo(); };
			}
			
			//親の指定がある場合は 親Transform以下に適用する //
			if (null != parent) {
				obj.transform.SetParent(parent);
			}
		}

		// エラーの場合もコールバックを呼び出す
		SkinOverrideLoadDelegate<T> waiting = m_WaitingCallback;
		m_WaitingCallback = null;
		T component = m_OverrideComponent;
		if (null != callback) {
			callback(null != m_OverrideComponent, m_OverrideComponent);
		}
		if (null != waiting) {
			waiting(null != component, component);
		}
		// 終了コールバックを呼んでいる場合は終了コルーチンを解放
		if (null != m_LoadCoroutine) {
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_LoadCoroutine);
		}
		this.m_LoadCoroutine = null;
	}



	/**
	 * オーバライドプレファブのアンロード
	 * ※HUDやUIなどは自動で破棄されないので手動で実施しなければならない
	 */
	public void UnLoadPreafb() {
		// The destroy callback is detached first, because the destroy happens later and would
		// otherwise clear the info of the next request.
		if (this.m_Object != null) {
			SkinOverrideObjectDestryEventCallback cb = this.m_Object.GetComponent<SkinOverrideObjectDestryEventCallback>();
			if (null != cb) {
				cb.cbDestroy = null;
			}
			GameObject.Destroy(this.m_Object);
			this.m_Object = null;
		}
		ClearPrefabInfo();

		// 実行中のコルーチンを初期化(コールバック呼ばない)
		m_WaitingCallback = null;
		if (null != m_LoadCoroutine) {
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().UnRegisterCoroutine(m_LoadCoroutine);
		}
		m_LoadCoroutine = null;
	}

	private void ClearPrefabInfo() {
		m_Object = null;
		m_OverrideComponent = null;
		m_EventType = AppDefine.EventType.None;
		m_EventId = 0;
		m_PrefabName = null;
	}
}//class SkinOverrideObject


/**
 * SkinOverrideObject の削除イベントをコールするためのコンポーネント
 */
public class SkinOverrideObjectDestryEventCallback : MonoBehaviour {
	public Action cbDestroy;
	/// <summary>
	/// Invokes the callback at most once and clears it afterwards.
	/// </summary>
	private void OnDestroy() {
		if (null != cbDestroy) {
			cbDestroy();
		}
		cbDestroy = null;
	}
}//class SkinOverrideObjectDestryEventCallback
