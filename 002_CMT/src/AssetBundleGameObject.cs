using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// アセットバンドルのインスタンス
/// </summary>
public class AssetBundleGameObject : MonoBehaviour
{
	/// <summary>
	/// アセットバンドルのインスタンスがビルド済みか
	/// </summary>
	public static bool IsInBuild = false;

	/// <summary>
	/// メモ情報
	/// </summary>
	[SerializeField] private string Memo = null;								//!< 欲しい情報ではないので、インスペクタとかで入れて分かりやすく.

	/// <summary>
	/// テストでロード後に破棄したいプレハブ
	/// </summary>
	[SerializeField] private Object TargetPrefab = null;						//!< テストでロードする情報を保持しておく.

	/// <summary>
	/// 生成先の親Transform
	/// </summary>
	/// <remarks>
	/// 破棄させたくないので、ロード後のに生成したインスタンスをDontDestroyなルートGameObjectにすると意図しない表示をする可能性があるため.
	/// </remarks>
	[SerializeField] private Transform m_DestParent = null;						//!< ロード後に生成したインスタンスをセットできる親Transform.

	[SerializeField] private bool m_SetActiveFalse = false;                     //!< ロード後に非表示にしたいものは、SetActiveをFalseにする.
	
	/// <summary>
	/// アセット情報を返す.
	/// </summary>
	/// <value>.</value>
	public string BN { get { return BundleName; } }
	/// <summary>
	/// Exposes the serialized names read-only so other code can identify this instance's bundle and
	/// asset.
	/// </summary>
	public string AN { get { return AssetName; } }

	/// <summary>
	/// アセットの取得状態がよくわからないときのフラグ
	/// </summary>
	/// <value>The state of the is.</value>
	public bool IsDone { get; private set; }

	/// <summary>
	/// ロード用クラス
	/// </summary>
	private AssetBundleLoader m_Loader = null;

	/// <remarks>
	/// 識別するために必要な情報
	/// </remarks>

	/// <summary>
	/// 元々のリソースパス.
	/// </summary>
	[SerializeField]
	private string OriginalResourcePath = null;

	/// <summary>
	/// アセットバンドル名.
	/// </summary>
	[SerializeField]
	private string              BundleName = null;								//!< バンドル名から識別する.
	
	/// <summary>
	/// Prefab名
	/// </summary>
	/// <remarks>
	/// 意図せず破棄されたときに再び取得できるようにBundleNameだけでなくAssetNameも用意しておく
	/// </remarks>
	[SerializeField]
	private string				AssetName = null;								//!< アセット名から識別する.

	/// <summary>
	/// 開始時にアセットバンドルから情報を取得する
	/// </summary>
	/// <returns>The start.</returns>
	private IEnumerator Start () 
	{
		// バンドル名と生成するアセット名が無い場合はエラー出してスルー.
		if (string.IsNullOrEmpty (BundleName))
		{
			Debug.LogError ("BUNDLE NAME IS NULL");
			yield break;
		}

		if (string.IsNullOrEmpty (AssetName)) 
		{
			Debug.LogError ("ASSET NAME IS NULL");
			yield break;		
		}
		// 指定されたバンドルネームとAssetNameで生成する.
		Debug.Log ("<color=green>We are about to load:" + AssetName + " with " + BundleName + " of Memo " + Memo + "</color>");

		// Processor生成まち
		while (!AssetBundleProcessor.IsExist)
		{
			yield return 0;	
		}

		// Processor初期化まち
		while (!AssetBundleProcessor.GetInstance ().IsPrepared) 
		{
			yield return null;	
		}

		// ローダー作って、URLはOriginalResourcePathからのURLにしてみる.
		m_Loader =  AssetBundleLoader.CreateWithResourcePath(BundleName , OriginalResourcePath);

		// ローダー初期化まち.
		while (!m_Loader.IsInitialized)
		{
			yield return null;
		}

		// ローダー初期化失敗時は無視.
		if (m_Loader.IsError) 
		{
			Debug.LogError ("AssetBundleLoader Init Fail");
			yield break;
		}

		// ローダー作ったら、ロード開始して終了まで待つ.
		while (m_Loader.IsLoading)
		{
			yield return null;
		}

		// ローダーロード失敗時はエラー.
		if (!m_Loader.IsSuccessed)
		{
			Debug.LogError ("AssetBundleLoader Load Fail");
			yield break;
		}

		// ロードしたPrefabを作成.
		GameObject loadedGameObject = m_Loader.LoadPrefab (AssetName,false);

		if (loadedGameObject != null)
		{
			loadedGameObject.name = AssetName;

			if (m_DestParent != null)
			{
				// Parents under a chosen Transform so the instance is not placed at the root,
				// where it could show in the wrong place.
				loadedGameObject.transform.SetParent(m_DestParent);
			}
		}
		// Hidden only after naming and parenting, so the object is fully set up but stays
		// invisible until shown elsewhere.
		if (m_SetActiveFalse && loadedGameObject != null) 
		{
			loadedGameObject.SetActive(false);
		}

		// Set even when LoadPrefab returned null, so IsDone means the sequence finished, not that
		// an object exists.
		IsDone = true;
	}

	/// <summary>
	/// ローダーの開放
	/// </summary>
	public void Release()
	{
		IsDone = false;
		if (m_Loader != null) 
		{
			m_Loader.UnLoad ();		
		}
	}

	private void OnDestroy()
	{
		// Unloads the bundle when this object is destroyed, so the loader does not outlive its
		// owner.
		Release ();
	}
}
