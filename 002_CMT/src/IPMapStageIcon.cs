/*
 * Shows one stage node: its number, zero to three stars, a state sprite, a clear badge and reward
 * thumbnails. Init either applies the state at once or, for a stage whose stars just rose, runs a
 * coroutine that animates from the old star count to the new one. Either path ends by setting
 * initialized and calling onEndInit. IPSubMap calls SetRewardIconOriginalPos and then
 * SetRewardIconView before Init, which swaps the reward fields to the right or left set. A click
 * on an unlocked icon stores its stage ID and opens the stage detail popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IPMapStageIcon : MonoBehaviour
{
	public enum State
	{
		Clear,
		CanPlay,
		Lock,
	}

	//クリックのビジー状態
	private static bool m_IsClickable = true;
	//タップ除外時間
	private const float EXCLUSION_TIME = 0.5f;
	//最後に当たり判定にタッチした時間
	static float m_LastClickTime;

	[SerializeField]
	private SpriteNumber spriteNumber;

	[SerializeField]
	private bool IsClearedSpritePosOn;	// クリア済み時にspriteNumberの座標を入れ替えるか

	private int stageID;

	[SerializeField]
	private List<GameObject> stars;

	[System.Serializable]
	private class IconSet
	{
		public State Icon;
		public Sprite Sprite;
	}

	[SerializeField]
	private List<IconSet> IconSets;

	[SerializeField]
	private SpriteRenderer spriteRenderer;
	private Animator animator;

	[SerializeField]
	private GameObject starEffectPrefab;

	[SerializeField]
	private GameObject iconEffectPrefab;

	[SerializeField]
	private GameObject clearIcon;

	[SerializeField]
	private GameObject rewardParent;
	[SerializeField]
	private GameObject rewardParent_R;
	[SerializeField]
	private GameObject rewardParent_L;

	[SerializeField]
	private Vector2 iconViewSize = new Vector2(100f, 100f);

	[SerializeField]
	private AppRenderer[] rewardIcons;
	[SerializeField]
	private AppRenderer[] rewardIcons_R;
	[SerializeField]
	private AppRenderer[] rewardIcons_L;

	/// <summary>
	/// Holds one loader per reward slot. Loaders are created lazily in SetIcon and cleared in
	/// OnDestroy.
	/// </summary>
	ThumbnailLoader[] iconLoader = null;

	[SerializeField]
	private GameObject rewardCheckObject;
	[SerializeField]
	private GameObject rewardCheckObject_R;
	[SerializeField]
	private GameObject rewardCheckObject_L;

	private Vector3 rewardOriginalPos_R = Vector3.zero;
	private Vector3 rewardOriginalPos_L = Vector3.zero;
	/// <summary>
	/// Read by SetRewardIconView, which IPSubMap calls before Init, so at that point the check
	/// marker is shown as not cleared.
	/// </summary>
	private State stageState = State.Lock;

	bool initialized = false;
	public bool IsInitialized
	{
		get
		{
			return initialized;
		}
	}

	/// <summary>
	/// クリック可能かのセット
	/// </summary>
	public static void SetEnableButton(bool enable)
	{
		m_IsClickable = enable;
	}

	public void Init(
		int stageID, State stageState, bool isPlayAppearAnim, bool isNeedPlayClearEffect,
		int starCount = 0, NoParameterDel onEffectOver = null, NoParameterDel onEndInit = null
	)
	{
		// Reset so that the sub map counts this icon as pending until the immediate path or the
		// coroutine finishes.
		initialized = false;

		this.stageState = stageState;
		this.stageID = stageID;
		spriteNumber.SetValue(stageID);
		// The animator is enabled again only by the appear delay below, so without
		// isPlayAppearAnim it never runs.
		animator = GetComponent<Animator>() as Animator;
		animator.enabled = false;

		if (isPlayAppearAnim)
		{
			// Animation再生開始までは表示させない
			transform.localScale = Vector3.zero;

			StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(1f,
				()=>
				{
					animator.enabled = true;
					animator.Play("stageIcon_appear");
				}
			);
		}

		// レベル解放後の初回は演出があるのでその処理を呼び出す
		if (isNeedPlayClearEffect)
		{
			// On this path starCount is not used: the stars come from PuzzlePlayLogInfo, and
			// initialized is set only when the coroutine ends.
			PlayClearEffect(onEffectOver, onEndInit);
		}
		else
		{
			SetStar(starCount);
			SetIcon(stageState);

			//初期化完了
			initialized = true;
			if (onEndInit != null)
				onEndInit();
		}
	}

	void OnDestroy()
	{
		if (iconLoader != null)
		{
			for (int i = iconLoader.Length - 1; 0 <= i; i--)
			{
				if (iconLoader[i] == null) { continue; }
				iconLoader[i].Clear();
				iconLoader[i] = null;
			}
		}
	}

	public void PlayClearEffect(NoParameterDel onEffectOver, NoParameterDel onEndInit)
	{
		// 演出直前の星の数と現在の星の数を同時に設定する
		if (SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldStarNum > 0)
		{
			SetStar(SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldStarNum);
			SetIcon(State.Clear);
		}
		else
		{
			SetStar(0);
			SetIcon(State.CanPlay);
		}

		StartCoroutine(PlayClearEffect_Coroutine(onEffectOver, onEndInit));
	}

	/// <summary>
	/// Unity calls this when the mouse is released over the collider it was pressed on. Each guard
	/// returns without touching m_LastClickTime, so only an accepted click starts the 0.5 s window.
	/// </summary>
	void OnMouseUpAsButton()
	{
		// ステージがロック状態なら処理しない
		if (stageState == State.Lock)
			return;

		//UIをタッチ中は処理しない
		if (Helper.IsTouchUI())
			return;

		//クリック制御中
		if (!m_IsClickable)
			return;

		//連続タップを除外する
		if (Time.realtimeSinceStartup - m_LastClickTime < EXCLUSION_TIME)
			return;

		//IPMAPマネージャがなかった...
		if (!SingletonMonoBehaviour<IPMapManager>.IsExist)
			return;

		// 制作中の可能性がある
		if(!SingletonMonoBehaviour<IPMapManager>.GetInstance().IsNotProduction)
		   	return;

		// Example: a click accepted at 10.0 s causes one at 10.3 s to be rejected, while one at
		// 10.5 s passes because 0.5 is not below 0.5.
		m_LastClickTime = Time.realtimeSinceStartup;

		{
			{
				SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectStageId(stageID);
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().
					PushWindow(PopupWindowManager.PopupKind.StageDetail, null);
			}
		}
	}
        
	private void SetStar(int starCount)
	{
		// Needs at least three entries in stars. Counts above three show all three; zero or
		// negative shows none.
		stars[0].SetActive(starCount > 0);
		stars[1].SetActive(starCount > 1);
		stars[2].SetActive(starCount > 2);
	}


	private void SetIcon(State iconState)
	{
		if (iconState == State.Clear)
		{
			clearIcon.SetActive(true);
		}
		else
		{
			clearIcon.SetActive(false);
		}

		SetSpriteNumberPosPos(iconState);

		// stateに合わせて、アイコンの画像を変える
		foreach(IconSet iconSet in IconSets)
		{
			if (iconSet.Icon == iconState)
			{
				spriteRenderer.sprite = iconSet.Sprite;
				break;
			}
		}
		// A cleared stage with no check object hides every reward thumbnail. In every other case
		// the rewards are loaded, and the check object, if present, marks the clear.
		if(iconState == State.Clear
			&& rewardCheckObject == null)// チェックアイコンの表示あるなしが切り替わるができていない入れ替わるタイプ対策
		{
			for(int i = 0, count = rewardIcons.Length; i < count; ++i)
			{
				if (rewardIcons == null) { continue; }
				if (rewardIcons[i] == null) { continue; }
				rewardIcons[i].IsRendererEnable = false;
			}	
		}
		else
		{
			// 報酬アイコンの取得
			int eventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;

			List<ObjectSet> rewards = new List<ObjectSet>();

			// The mission objects for this stage; only those with a nonzero pickup_flag become
			// shown rewards, in master-data order.
			int objectRoot = SingletonBase<EventInfoManager>.GetInstance().GetIPStageMissionObjectId(stageID);

			List<StageMissionObjectMasterData> objects = StageMissionObjectMasterData.GetData(objectRoot);

			if(objects != null)
			{
				for(int i = 0, count = objects.Count; i < count; ++i)
				{
					// もしピックアップフラグがゼロなら配列に入れない
					if(objects[i].pickup_flag == 0)
						continue;

					rewards.Add(new ObjectSet(objects[i].obj_kind, objects[i].obj_id, objects[i].obj_value));
				}
			}

			int rewardCount = rewards.Count;

			// With no rewards the parent is hidden. If rewardParent is null, the slots are still
			// filled below.
			if (rewardParent != null && rewardCount <= 0)
			{ 
				rewardParent.SetActive(false);
			}
			else
			{
				if (rewardParent != null)
					rewardParent.SetActive(true);

				int iconNum = rewardIcons.Length;

				// Sized from the current rewardIcons length and grown if SetRewardIconView swaps
				// rewardIcons to a longer array afterwards.
				if (iconLoader == null) { iconLoader = new ThumbnailLoader[iconNum]; }
				else if (iconLoader.Length < iconNum) { System.Array.Resize(ref iconLoader, iconNum); }

				// Rewards beyond the slot count are dropped. For example, 2 rewards with 3 slots
				// load slots 0 and 1, and the next loop hides slot 2.
				for(int i = 0; i < rewardCount; ++i)
				{
					if (i >= iconNum) { break; }
					if (rewardIcons == null) { continue; }
					if (rewardIcons[i] == null) { continue; }

					rewardIcons[i].IsRendererEnable = true;

					if (iconLoader[i] == null)
					{
						iconLoader[i] = new ThumbnailLoader();
					}

					iconLoader[i].SetTarget(rewardIcons[i]);
					// OnSpriteResize resizes every slot each time any thumbnail arrives.
					iconLoader[i].SetCallback(OnSpriteResize);
					iconLoader[i].LoadThumbnail((ObjKind)rewards[i].obj_kind, rewards[i].obj_id);
				}

				for(int i = rewardCount; i < iconNum; ++i)
				{
					if (rewardIcons == null) { continue; }
					if (rewardIcons[i] == null) { continue; }
					rewardIcons[i].IsRendererEnable = false;
				}
			} 

			if (rewardCheckObject != null)
				rewardCheckObject.SetActive(iconState == State.Clear);
		}
	}


	private IEnumerator PlayClearEffect_Coroutine(NoParameterDel onEffectOver, NoParameterDel onEndInit)
	{
		List<GameObject> effects = new List<GameObject>();
		// Both counts are read before waiting, so later changes to the play log do not alter this
		// animation.
		int oldStarNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().OldStarNum;
		int newStarNum = SingletonBase<PuzzlePlayLogInfo>.GetInstance().StarNum;

		// シーン開始まで待機
		while (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsSceneFade())
		{
			yield return null;
		}

		// マップが表示されるのを待つ
		yield return new WaitForSeconds(0.5f);

		// ステージのIDを非表示に
		spriteNumber.gameObject.SetActive(false);

		// 初クリアの場合、エフェクトを再生しクリアアイコンに変更する
		if (oldStarNum <= 0)
		{
			// First clear: the badge effect plays, then after 1 s the sprite switches to Clear,
			// then there is a 0.6 s pause.
			PlayClearIconEffect(ref effects);

			yield return new WaitForSeconds(1.0f);
			SetIcon(State.Clear);
			yield return new WaitForSeconds(0.6f);
		}

		// 星の再生
		for (int i = 0; i < 3; i++)
		{
			if (i >= oldStarNum && i < newStarNum)
			{
				GameObject starEffect = Instantiate(starEffectPrefab) as GameObject;
				starEffect.transform.SetParent(stars[i].transform.parent);
				starEffect.transform.localPosition = stars[i].transform.localPosition;
				effects.Add(starEffect);

				yield return new WaitForSeconds(0.33f);
				stars[i].SetActive(true);
			}
		}

		yield return new WaitForSeconds(0.5f);

		// Reapplies the final state after the effects, including the star count and the reward
		// display.
		SetStar(newStarNum);
		SetIcon(State.Clear);

		// エフェクト破棄
		for (int i = 0; i < effects.Count; i++)
		{
			// Every effect, including the badge effect, is destroyed together only after the last
			// wait.
			Destroy(effects[i]);
		}

		if (onEffectOver != null)
		{
			onEffectOver();
		}

		//初期化完了
		initialized = true;
		if (onEndInit != null)
			onEndInit();
	}

	/// <summary>
	/// stageIDの表示位置を入れ替える
	/// </summary>
	private void SetSpriteNumberPosPos(State state)
	{
		if (state == State.Clear)
		{
			if (IsClearedSpritePosOn)
			{
				// The cleared layout moves a smaller number to the corner when the flag is set;
				// otherwise the number is hidden.
				spriteNumber.transform.localPosition = new Vector3(-0.2f, 0.8f, 0);
				spriteNumber.transform.localScale = new Vector3(0.6f, 0.6f, 1);
				spriteNumber.gameObject.SetActive(true);
			}
			else
			{
				spriteNumber.gameObject.SetActive(false);
			}
		}
		else
		{
			spriteNumber.transform.localPosition = new Vector3(0, 0.2f, 0);
			spriteNumber.transform.localScale = new Vector3(1, 1, 1);
			spriteNumber.gameObject.SetActive(true);
		}
	}

	private void PlayClearIconEffect(ref List<GameObject> effects)
	{
		GameObject iconEffect = Instantiate(iconEffectPrefab) as GameObject;
		iconEffect.transform.SetParent(this.transform);

		// The effect sits on the icon and shows this stage's number on its own "num" child while
		// the real number is hidden.
		iconEffect.transform.position = this.transform.position;

		// ステージIDを切り替える
		SpriteNumber comp = Helper.FindChild<SpriteNumber>(iconEffect, "num");
		comp.SetValue(stageID);

		effects.Add(iconEffect);
	}

	/// <summary>
	/// The sprite argument is ignored: every slot is resized from its current sprite to fit
	/// iconViewSize while keeping its aspect ratio.
	/// </summary>
	private void OnSpriteResize(Sprite sprite)
	{
		if (rewardIcons == null) { return; }

		int iconNum = rewardIcons.Length;
		if(iconNum <= 0)
			return;

		for(int i = 0; i < iconNum; ++i)
		{
			if (rewardIcons[i] == null) { continue; }
			Sprite currentSprite = rewardIcons[i].GetSprite();
			if (currentSprite == null) { continue; }

			Vector2 size = GraphicsUtils.GetSizeInAreaKeepAspect(currentSprite, iconViewSize);

			rewardIcons[i].SetSize(size);
			rewardIcons[i].ForcedUpdate();
		}
	}

	/// <summary>
	/// 報酬アイコンの表示位置を設定する
	/// </summary>
	public void SetRewardIconView(IPMapStageIconView.RewardIconView view, Vector3 adjust)
	{
		// With neither side set, the default reward set stays. Otherwise rewardParent must be
		// non-null for activeSelf below, and both sides are touched.
		if(rewardParent_R == null && rewardParent_L == null)
			return;

		// Carries the visibility of the current parent over to the chosen side.
		bool enable = rewardParent.activeSelf;

		if(view == IPMapStageIconView.RewardIconView.Right)
		{
			// Swapping rewardIcons and rewardCheckObject redirects later SetIcon calls to this
			// side.
			rewardParent = rewardParent_R;
			rewardParent.SetActive(enable);
			rewardParent_L.SetActive(false);
			rewardIcons = rewardIcons_R;
			rewardCheckObject = rewardCheckObject_R;

			if(rewardCheckObject != null)
				rewardCheckObject.SetActive(stageState == State.Clear);

			// The origin from SetRewardIconOriginalPos plus the offset; if that method was not
			// called, the origin is Vector3.zero.
			rewardParent.transform.position = rewardOriginalPos_R + adjust;
		}
		else
		{
			rewardParent = rewardParent_L;
			rewardParent.SetActive(enable);
			rewardParent_R.SetActive(false);

			rewardIcons = rewardIcons_L;
			rewardCheckObject = rewardCheckObject_L;

			if(rewardCheckObject != null)
				rewardCheckObject.SetActive(stageState == State.Clear);

			rewardParent.transform.position = rewardOriginalPos_L + adjust;
		}
	}

	/// <summary>
	/// Records world positions before any SetRewardIconView moves them, so repeated calls do not
	/// stack the offset.
	/// </summary>
	public void SetRewardIconOriginalPos()
	{
		if(rewardParent_R != null)
		{
			rewardOriginalPos_R = rewardParent_R.transform.position;
		}

		if(rewardParent_L != null)
		{
			rewardOriginalPos_L = rewardParent_L.transform.position;
		}
	}
}
