/*
 * Component on each per-character prefab that holds the inspector-set character sprite, background
 * sprites, skill effect prefabs and puzzle layout values. The static LoadCharactorResourceSet
 * loads the prefab from an asset bundle and keeps it in a reference-counted cache keyed by
 * character id. Each successful load must be paired with one DeleteCharactorResourceSet call. The
 * instance methods copy the stored sprites and layout onto an AppRenderer, set up a
 * SkillPieceRenderer with the skill symbol, and build a SkillAnimator from the effect prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//
// キャラ情報マネージャ
//
public class CharaResourceSet : MonoBehaviour
{
	/** プレハブへのパス */
	public const string SRC_PREFAB_PATH = "Charactor";
	/** プレハブ名 */
	public const string PREFAB_NAME = "Chara{0:D4}";

// キャラ全般

// パズル

	/** 背景タイプ */
	public enum BGType
	{
		/// <summary>
		/// The values index m_BackGroundSprite, and Max gives that array its length.
		/// </summary>
		Normal = 0,			///< 通常
		Villains,			///< ヴィランズ
		Max
	};

	/** キャラ情報キャッシュ配列 */
	private static Dictionary<int, CharaResourceSetCasheData> m_LoadCacheDict = new Dictionary<int, CharaResourceSetCasheData>();
	/** キャラ情報キャッシュ管理クラス */
	public class CharaResourceSetCasheData
	{
		/// <summary>
		/// Set to null once Delete destroys it.
		/// </summary>
		private CharaResourceSet instance;
		/// <summary>
		/// The number of Get calls not yet matched by Delete.
		/// </summary>
		private int refCnt;

		public CharaResourceSetCasheData(CharaResourceSet i)
		{
			instance = i;
			refCnt = 0;
		}

		/**
		 * 渡されたインスタンスと自分が保有しているインスタンスが等しいかどうか調べる
		 * @param check 調べたい物
		 * @return 等しければ true
		 */
		public bool EqualData(CharaResourceSet check)
		{
			// Uses Unity's object equality; DeleteCharactorResourceSet uses this to find an entry
			// by instance, because the cache is keyed by id.
			return (instance == check);
		}

		/**
		 * キャッシュしているインスタンスを返す
		 * @return 自分のインスタンス
		 */
		public CharaResourceSet Get()
		{
			// Each Get counts as one user, so each caller owes one matching delete.
			++refCnt;

			return instance;
		}

		/**
		 * 削除する
		 * @return 実際にインスタンスを削除した場合は true
		 */
		public bool Delete()
		{
			// For example, after two Gets the count is 2: the first Delete leaves 1 and returns
			// false, and the second leaves 0 and destroys the instance.
			--refCnt;
			if (refCnt > 0)
			{
				return false;
			}

			// これ以上誰も使用していない場合はインスタンスを削除
			if (instance != null)
			{
				// The flag is checked and cleared before Destroy; OnDestroy clears it as well, so
				// an instance already being destroyed is not destroyed again here.
				if (instance.m_IsCaching)
				{
					instance.m_IsCaching = false;
					GameObject.Destroy(instance.gameObject);
				}
				instance = null;
			}

			return true;
		}
	}
	
	/** プレハブに接続している場合は自分へのリンクを、アセットバンドル経由で読み込む場合は自身が保有管理する */
	protected bool m_IsCaching = false;

	//
	// Inspector
	//
	// 汎用キャラ情報
	/** キャラ画像情報 */
	[SerializeField, Header("表示キャラ画像")]
	protected Sprite m_CharaSprite = null;

	// スキル開始・終了時エフェクト(pixieObject)
	[SerializeField, Header("スキル開始演出制御")]
	private GameObject m_SkillStartEffectPrefab = null;

	// スキル効果エフェクト(pixieObject)
	[SerializeField, Header("スキル効果演出制御")]
	private GameObject m_SkillExecSrcPrefab = null;
	/// <summary>
	/// Passed to SkillAnimator.Initialize as the delay between back-to-back skill effect plays.
	/// </summary>
	[SerializeField, Header("スキル効果演出連続時のディレイ時間")]
	private float m_SkillExecDelayTime = 0;

	/// <summary>
	/// Passed to SkillAnimator.Initialize as the end effect.
	/// </summary>
	[SerializeField, Header("スキル終了演出制御")]
	private GameObject m_SkillEndEffectPrefab = null;

	//
	[SerializeField, Header("スキルコマシンボル画像")]
	private Sprite m_SkillSymbolSprite = null;

	// キャンパス順を制御するメモ
	[SeparatorAttribute(1f),SerializeField]
	private CanvasOrderList.CanvasKind m_SkillCanvasId = CanvasOrderList.CanvasKind.EffectFrontArea;

// パズル情報

	//
	// Inspector
	//
	// 汎用キャラ情報
	[SerializeField, Header("キャラ表示サイズ - パズル")]
	protected Vector2 m_CharaViewSizeOnPuzzle = new Vector2(628.0f, 570.0f);
	/// <summary>
	/// Used as the default position in SetCharaImage.
	/// </summary>
	[SerializeField, Header("キャラ表示オフセット値(m) - パズル")]
	protected Vector3 m_CharaViewOffsetOnPuzzle = Vector3.zero;

	/** パズル背景情報(通常/ヴィランズ) */
	[SerializeField, Header("背景用画像: 0=通常/1=ヴィランズ(なければnull)")]
	protected Sprite[] m_BackGroundSprite = new Sprite[(int)BGType.Max];
	/// <summary>
	/// x and y become the background scale, with z fixed at 1.
	/// </summary>
	[SerializeField, Header("背景表示スケール値 - パズル")]
	protected Vector2 m_BackViewScaleOnPuzzle = Vector2.one;
	/// <summary>
	/// Used as the default position in SetBackGroundImage.
	/// </summary>
	[SerializeField, Header("背景表示オフセット値(m) - パズル")]
	protected Vector3 m_BackViewOffsetOnPuzzle = Vector3.zero;



	//
	// 無印良品
	// 

	/** アセットバンドル経由でキャラ情報セットをプレハブロードする */
	public static CharaResourceSet LoadCharactorResourceSet(AssetBundleLoader loader, int charaId, bool isMain)
	{
		// A zero or negative id loads character 1 for the main slot; for any other slot it returns
		// null. For example, (0, true) loads id 1 and (0, false) returns null.
		if (charaId <= 0)
		{
			// charaId == 0 さらに main なら 1 を使用する
			if (!isMain)
			{
				return null;
			}

			charaId = 1;
		}

		if (m_LoadCacheDict.ContainsKey(charaId))
		{
			// A cache hit only adds a reference and does not use the loader, so loader may be null
			// here.
			return m_LoadCacheDict[charaId].Get();
		}

	 	GameObject setPrefab = null;
		if (loader != null)
		{
		 	setPrefab = loader.LoadPrefab(string.Format(PREFAB_NAME, charaId), true);
		}
		if (setPrefab == null)
		{
			return null;
		}

		CharaResourceSet data = setPrefab.GetComponent<CharaResourceSet>();
		if (data == null)
		{
			return null;
		}

		// Marks the instance as owned by the cache, so Delete and OnDestroy know to tear it down.
		data.m_IsCaching = true;
		CharaResourceSetCasheData cache = new CharaResourceSetCasheData(data);
		m_LoadCacheDict.Add(charaId, cache);
		Log.i("@@ DeleteCharactorResourceSet Cache Add(" + charaId + ")");

		// Taken through Get, so the new entry starts with a count of 1.
		return cache.Get();
	}

	/** 渡されたインスタンスのキャラ情報セットを削除する */
	public static void DeleteCharactorResourceSet(CharaResourceSet data, bool isForceDestroy)
	{
		// 今回は参照していない
		if (data == null)
		{
			return;
		}

		foreach (KeyValuePair<int, CharaResourceSetCasheData> pair in m_LoadCacheDict)
		{
			if (pair.Value.EqualData(data))
			{
				// 強制破棄、または参照がなくなった場合はキャッシュリストから除名する
				if (isForceDestroy || pair.Value.Delete())
				{
					Log.i("@@ DeleteCharactorResourceSet Cache Remove(" + pair.Key + ")");
					m_LoadCacheDict.Remove(pair.Key);
				}
				// Leaving right after Remove means the enumeration never continues over a changed
				// dictionary.
				break;
			}
		}
	}

	/// <summary>
	/// When the object is destroyed by other means, its cache entry is removed by force so that a
	/// later load fetches it again.
	/// </summary>
	void OnDestroy()
	{
		if (m_IsCaching)
		{
			m_IsCaching = false;
			DeleteCharactorResourceSet(this, true);
		}
	}

	/** キャラクター画像をセットする */
	public void SetCharaImage(AppRenderer img)
	{
		if (img == null)
		{
			return;
		}
		
		img.SetSprite(m_CharaSprite, true);
		img.SetDefaultAlpha(1);
		img.SetDefaultPosition(m_CharaViewOffsetOnPuzzle);
		// The character uses the inspector size, while the background keeps the renderer's current
		// size and applies a scale.
		img.SetDefaultSize(m_CharaViewSizeOnPuzzle);
		img.ForcedUpdate();
	}

/// パズル

	/** 背景画像をセットする */
	public void SetBackGroundImage(AppRenderer img, BGType bg)
	{
		if (img == null)
		{
			return;
		}

		// The enum value is the array index, so Max or any other out-of-range value throws; an
		// empty slot passes a null sprite.
		img.SetSprite(m_BackGroundSprite[(int)bg], true);
		img.SetDefaultAlpha(1);
		img.SetDefaultPosition(m_BackViewOffsetOnPuzzle);
		img.SetDefaultSize(img.GetSize());
		img.SetDefaultScale(new Vector3(m_BackViewScaleOnPuzzle.x, m_BackViewScaleOnPuzzle.y, 1.0f));
		img.ForcedUpdate();
	}

	public Sprite GetSkillSymbolImage()
	{
		return m_SkillSymbolSprite;
	}

	/** スキルコマ用のプレハブを取得する */
	public SkillPieceRenderer GetSkillPieceRenderer()
	{
		// Every character shares one base prefab; only the icon and sorting order are set from
		// this set.
		GameObject prefab = SingletonBase<ResourceManager>.GetInstance().LoadPrefab("Prefabs/SkillPiece/SkillPieceBase");
		if (prefab == null)
		{
			return null;
		}

		SkillPieceRenderer renderer = prefab.GetComponent<SkillPieceRenderer>();
		if (renderer == null)
		{
			// Added when the prefab lacks the component, so the method returns null only when the
			// prefab fails to load.
			renderer = prefab.AddComponent<SkillPieceRenderer>();
		}

		if (renderer != null)
		{
			renderer.SetDefaultSortingOrder(CanvasOrderList.CanvasKind.PieceArea,0);
			renderer.SetIconImage(m_SkillSymbolSprite);
		}

		return renderer;
	}

	/** スキルアニメータを取得する */
	public SkillAnimator GetSkillAnimator()
	{
		// Builds a new GameObject on each call, and the caller owns it.
		GameObject go = new GameObject();
		SkillAnimator animator = go.AddComponent<SkillAnimator>();
		if (animator == null)
		{
			Destroy(go);
			return null;
		}

		// Resets the local transform to identity before the animator is initialised.
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localEulerAngles = Vector3.zero;

		// The inspector canvas kind, effect prefabs and delay are handed to the animator
		// unchanged.
		animator.Initialize(m_SkillCanvasId, m_SkillStartEffectPrefab, m_SkillExecSrcPrefab, m_SkillExecDelayTime, m_SkillEndEffectPrefab);

		return animator;
	}
}
