/*
 * Base popup with a four-state lifecycle: Closed, Opening, Opened and Closing. Open and Close set
 * the state and run the PopupAnimationBase, or call the end handler directly when no active
 * animation exists. OnOpenEnd and OnCloseEnd advance only if the state still matches. All
 * destruction goes through DestroyWindow, which unregisters from PopupWindowManager when
 * IsInManager is set. It then either hides a pooled window for reuse or destroys the GameObject.
 * OnDestroy covers destruction started elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ポップアップウィンドウの基底
/// PopupWindowManager が生成して Init → (IsPrepared 待ち) → Open し、Close → CloseAndDestroyByManager で破棄する。
/// 自分で閉じる時は CloseAndDestroy (閉じ終わってからマネージャーに外れたことを知らせて破棄)。
/// </summary>
public class PopupWindowBase : MonoBehaviour
{
	/// <summary>
	/// 初期化パラメーターのキーの基底 (0,1 はタイトルと本文なので派生は 2 から)
	/// </summary>
	public class BaseParameter
	{
	}

	// 共通の初期化パラメーターのキー
	public const int kInit_Param_Index_Title				= 0;	// タイトル (string)
	public const int kInit_Param_Index_Text					= 1;	// 本文 (string)
	public const int kInit_Param_Index_URL					= 2;	// Webビューの URL (string)
	public const int kInit_Param_Index_OnOK					= 3;	// 決定時のコールバック (Action)
	public const int kInit_Param_Index_Positive_Text		= 4;	// 決定(閉じる)ボタンの文言 (string)
	public const int kInit_Param_Index_Negative_Text		= 5;	// 戻るボタンの文言 (string)
	public const int kInit_Param_Index_SendJavascriptMsg	= 6;	// ページからのメッセージ受け取り (Action<string>)

	// 開閉の状態
	private enum State : byte
	{
		Closed,
		Opening,
		Opened,
		Closing,
	}

	[SerializeField]
	protected Text					m_TitleText			= null;		// タイトル
	[SerializeField]
	protected Text					m_BodyText			= null;		// 本文
	[SerializeField]
	protected PopupAnimationBase	m_PopupAnimation	= null;		// 開閉演出 (nullなら子から探す)

	/// <summary>背景を強制的に黒にするか (PopupWindowManager が読む)</summary>
	public bool						m_isForceBackModeOn	= false;

	[SerializeField]
	private float					m_OpenDelaySeconds	= 0f;		// 準備完了から開くまでの待ち
	[SerializeField]
	private bool					m_IsBackKeyClose	= true;		// 戻るキーで閉じるか

	/// <summary>表示の準備ができたか (falseの間マネージャーは開かない)</summary>
	protected bool					m_IsPrepared		= true;
	/// <summary>開閉演出中か</summary>
	protected bool					mAnimationFlag		= false;
	/// <summary>一度開き終わったか</summary>
	protected bool					mInitFlag			= false;
	/// <summary>プールされたウィンドウか (破棄せずに非表示にして使い回す)</summary>
	protected bool					mPoolFlag			= false;

	private State					m_State				= State.Closed;
	/// <summary>
	/// Set by CloseAndDestroy and CloseAndDestroyByManager. While it is set, Open does nothing.
	/// </summary>
	private bool					m_IsDestroyOnClosed	= false;	// 閉じ終わったら破棄
	/// <summary>
	/// Once set, Open, Close and DestroyWindow all return early.
	/// </summary>
	private bool					m_IsDestroyed		= false;

	/// <summary>PopupWindowManager の管理下にあるか</summary>
	public bool IsInManager { get; set; }

	public bool IsPrepared { get { return m_IsPrepared; } }

	public float OpenDelaySeconds { get { return m_OpenDelaySeconds; } }

	public bool IsOpening() { return m_State == State.Opening; }

	public bool IsClosing() { return m_State == State.Closing; }

	protected virtual void Awake()
	{
		if (m_PopupAnimation == null)
		{
			// By default only active children are searched, so an inactive animation child is not
			// found.
			m_PopupAnimation = GetComponentInChildren<PopupAnimationBase>();
		}
	}

	/// <summary>
	/// 他から破棄された時はマネージャーの参照から外す
	/// </summary>
	protected virtual void OnDestroy()
	{
		// The flag is set first so later calls on this object return early. Clearing IsInManager
		// ensures the manager is told only once.
		m_IsDestroyed = true;
		if (IsInManager)
		{
			IsInManager = false;
			if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OnDestroyWindowByOther(this);
			}
		}
	}

	/// <summary>
	/// 初期化 (タイトルと本文は文字列が渡された時だけ差し替える)
	/// </summary>
	public virtual void Init(Dictionary<int, object> initData)
	{
		if (initData == null)
		{
			return;
		}

		object value;
		// Non-string values are ignored, so the existing text stays.
		if (initData.TryGetValue(kInit_Param_Index_Title, out value) && value is string)
		{
			SetTitleText((string)value);
		}
		if (initData.TryGetValue(kInit_Param_Index_Text, out value) && value is string)
		{
			SetBodyText((string)value);
		}
	}

	public virtual void SetTitleText(string text)
	{
		if (m_TitleText != null)
		{
			m_TitleText.text = text ?? string.Empty;
		}
	}

	public void SetBodyText(string text)
	{
		if (m_BodyText != null)
		{
			m_BodyText.text = text ?? string.Empty;
		}
	}

	/// <summary>
	/// 開く (isFast なら演出を一気に終わらせる)
	/// </summary>
	public virtual void Open(bool isFast = false)
	{
		// A window marked for destruction cannot be reopened. A hidden pooled window is
		// reactivated here.
		if (m_IsDestroyed || m_IsDestroyOnClosed)
		{
			return;
		}

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		m_State = State.Opening;
		mAnimationFlag = true;
		if (!isFast)
		{
			PlayOpenSE();
		}

		// With no active animation, OnOpenEnd runs before this call returns.
		PlayAnimation(true, isFast, OnOpenEnd);
	}

	/// <summary>
	/// 閉じる (破棄はしない。PushWindow で下に回ったウィンドウはまた Open される)
	/// </summary>
	public virtual void Close(bool isFast = false)
	{
		if (m_IsDestroyed)
		{
			return;
		}

		// A window that never opened has no close animation to play. If it is marked for
		// destruction, it is destroyed right away, which is how CloseAndDestroy removes an
		// unopened window.
		if (m_State == State.Closed)
		{
			// 開いていないので閉じ終わりとして扱う
			if (m_IsDestroyOnClosed)
			{
				DestroyWindow();
			}
			return;
		}
		// A repeated Close is ignored, so the sound and the animation do not restart.
		if (m_State == State.Closing)
		{
			return;
		}

		m_State = State.Closing;
		mAnimationFlag = true;
		if (!isFast && SingletonMonoBehaviour<SoundManager>.IsExist)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_PopupClose);
		}

		PlayAnimation(false, isFast, OnCloseEnd);
	}

	/// <summary>
	/// 自分で閉じて破棄する (閉じ終わったらマネージャーから外して、下のウィンドウを戻させる)
	/// </summary>
	public virtual void CloseAndDestroy()
	{
		if (m_IsDestroyed || m_IsDestroyOnClosed)
		{
			return;
		}
		m_IsDestroyOnClosed = true;

		// Always animated; destruction follows in OnCloseEnd.
		Close(false);
	}

	/// <summary>
	/// マネージャーが閉じ終わったウィンドウを破棄する
	/// </summary>
	public void CloseAndDestroyByManager()
	{
		// IsInManager is cleared first so DestroyWindow does not report back to the manager that
		// is already removing it. There is no close animation here.
		IsInManager = false;
		m_IsDestroyOnClosed = true;
		m_State = State.Closed;
		DestroyWindow();
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public virtual void OnClieckdCloseAndDestroy()
	{
		CloseAndDestroy();
	}

	/// <summary>
	/// 戻るキー (処理したら true)
	/// </summary>
	public virtual bool OnPressBackKey()
	{
		// The key is always consumed: while the window is opening or closing, and even when
		// m_IsBackKeyClose is false, so a back press never passes beneath a popup.
		if (m_State != State.Opened)
		{
			// 開閉中は受け付けずに握りつぶす
			return true;
		}
		if (m_IsBackKeyClose)
		{
			OnClieckdCloseAndDestroy();
		}
		return true;
	}

	/// <summary>
	/// ウィンドウ内のタッチの有効無効
	/// </summary>
	public void SetTouchEnable(bool flag)
	{
		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group == null)
		{
			// A CanvasGroup is added when absent. Only interactable changes; raycast blocking is
			// left as it was.
			group = gameObject.AddComponent<CanvasGroup>();
		}
		group.interactable = flag;
	}

	/// <summary>
	/// 開く時の音
	/// </summary>
	protected virtual void PlayOpenSE()
	{
		if (SingletonMonoBehaviour<SoundManager>.IsExist)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_PopupOpen);
		}
	}

	/// <summary>開く演出の終了時</summary>
	protected virtual void OnOpenAnimationEnd()
	{
	}

	/// <summary>閉じる演出の終了時</summary>
	protected virtual void OnCloseAnimationEnd()
	{
	}

	private void PlayAnimation(bool isOpen, bool isFast, Action onEnd)
	{
		// An animation that is absent or inactive calls the end handler at once, so the state
		// changes before this method returns.
		if (m_PopupAnimation == null || !m_PopupAnimation.isActiveAndEnabled)
		{
			onEnd();
			return;
		}

		if (isFast)
		{
			m_PopupAnimation.FastPlay(isOpen, onEnd);
		}
		else
		{
			m_PopupAnimation.Play(isOpen, onEnd);
		}
	}

	private void OnOpenEnd()
	{
		// The end notice is ignored if the state changed after the animation started.
		if (m_State != State.Opening)
		{
			return;
		}
		m_State = State.Opened;
		mAnimationFlag = false;
		mInitFlag = true;
		OnOpenAnimationEnd();
	}

	private void OnCloseEnd()
	{
		if (m_State != State.Closing)
		{
			return;
		}
		m_State = State.Closed;
		mAnimationFlag = false;
		OnCloseAnimationEnd();

		// Destruction comes after the hook, so subclass close callbacks run while the object still
		// exists.
		if (m_IsDestroyOnClosed)
		{
			DestroyWindow();
		}
	}

	private void DestroyWindow()
	{
		// Calling it more than once has no further effect.
		if (m_IsDestroyed)
		{
			return;
		}

		// マネージャーの管理下なら外してもらう (今のウィンドウなら下のウィンドウが開き直される)
		if (IsInManager)
		{
			IsInManager = false;
			if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
			{
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OnDestroyWindowByOther(this);
			}
		}

		// A pooled window has its flags reset so its next Open is accepted.
		if (mPoolFlag)
		{
			// プールのウィンドウは隠して次の Open を待つ
			m_IsDestroyOnClosed = false;
			m_State = State.Closed;
			mAnimationFlag = false;
			gameObject.SetActive(false);
			return;
		}
		m_IsDestroyed = true;
		Destroy(gameObject);
	}
}
