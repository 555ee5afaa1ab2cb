/*
 * Provides an EventTrigger-based button that blocks repeated input. A click locks every live
 * instance through a shared static list, a flag on each button and a countdown that ends only when
 * UpdateExclusionState is called with elapsed time. A separate counter driven by SetAllTouchEnable
 * locks all buttons until the calls are balanced. Pointer down grows the button on a timer and
 * pointer exit restores it. A click either fires at once or plays a curve-driven scale and
 * brightness effect, and the timer's end invokes the listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(EventTrigger))]
public class ExclusionButton : MonoBehaviour
{
	/// <summary>
	/// Image color captured just before a click fires; OnClickEvent puts it back after the
	/// listeners run.
	/// </summary>
	protected UnityEngine.Color _beginClickedColor;
    #region static variable
    /// <summary>
    /// Default lock length in seconds, used when ClickAnyButton gets zero or less.
    /// </summary>
    private const float EXCLUSION_TIME = 0.5f;
    /// <summary>
    /// Seconds left on the shared click lock; zero means no lock is running.
    /// </summary>
    private static float m_ExclusionTime = 0f;

    //現在存在してる排他ボタンのリスト
    private static List<ExclusionButton> m_CurrentExistExclusionButtons = new List<ExclusionButton>();
    //いずれかのボタンを押している時はロックするためのカウンター
    protected static int m_AllTouchLockCounter = 0;
    #endregion
    /// <summary>
    /// Holds a per-button copy of the image material, so brightness changes affect only this button
    /// and its children.
    /// </summary>
    protected class MaterialParam
    {
		public Material material;
		public Graphic[] graphics;

		/// <summary>
		/// Clones the image material once and assigns the copy to every Graphic under the image;
		/// returns false when the image is null or a copy already exists.
		/// </summary>
		public bool Setup(Image image)
		{
			if (image != null && material == null)
			{
				material = Instantiate(image.material); 
				graphics = image.GetComponentsInChildren<Graphic>(); 
				for (int i = 0; i < graphics.Length; i++) 
					graphics[i].material = material; 
				return true;
			}

			return false;
		}
		public static readonly int shaderIdBrightness = Shader.PropertyToID("_Brightness");
		public void SetBrightness(float value)
		{
			if (material == null) return; 
			material.SetFloat(shaderIdBrightness, value);
		}
	}

	#region enum

	public enum ClickSoundType : byte
    {
        Yes,
        No,
        Select,
        TabChange,
        Non,
    }

    #endregion enum

    protected MaterialParam _materialParam = new MaterialParam();

    #region value getter
    /// <summary>
    /// Set after the first color apply; while it is set, UpdateColor skips work as long as the
    /// touch-active flag is unchanged.
    /// </summary>
    protected bool m_InitFlag = false;
    protected bool m_IsOldActive = false;
    protected bool m_IsTouchActive = true;
    protected bool m_IsTouchEnable = true;
    protected bool m_IsShow = true;

    /// <summary>
    /// Set while the shared click lock runs; it blocks pointer down, click handling and back-key
    /// checks.
    /// </summary>
    protected bool m_ExclusionFlag = false;

    public bool IsTouchActive
    {
        get
        {
            return m_IsTouchActive;
        }
    }

    public bool IsTouchEnable
    {
        get
        {
            return m_IsTouchEnable;
        }
    }

    /// <summary>
    /// Force-active overrides everything. Otherwise the button can be pressed only if no HTTP retry
    /// check is pending, it is shown, enabled and touch-active, no global lock is counted and no
    /// popup window is animating.
    /// </summary>
    public virtual bool IsActive
    {
        get
        {
            //強制活動状態ならフラグがオフなら何がおきても押せる.
            if( _ForceActive ) { return true; }
            //通信中のリトライ確認中は押せないようにする.
            if (SingletonDontDestroyMonoBehaviour<HTTP>.IsExist && SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().IsRetryChecking)
            {
                return false;
            }
            return (m_IsShow && m_IsTouchEnable && m_IsTouchActive && m_AllTouchLockCounter <= 0
                && !SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow());
        }
    }

    [SerializeField]
    private UnityEngine.Color m_ActiveColor = UnityEngine.Color.white;
    public UnityEngine.Color ActiveColor
    {
        get
        {
            return m_ActiveColor;
        }

        set
        {
            m_ActiveColor = value;
            // Clearing the flag forces UpdateColor to repaint even though the active state did not
            // change.
            m_InitFlag = false;
            UpdateColor();
        }
    }

    [SerializeField]
    private UnityEngine.Color m_InactiveColor = UnityEngine.Color.gray;
    public UnityEngine.Color InactiveColor
    {
        get
        {
            return m_InactiveColor;
        }

        set
        {
            m_InactiveColor = value;
            m_InitFlag = false;
            UpdateColor();
        }
    }

    #endregion value getter
    [SerializeField]
    protected ClickSoundType m_ClickSoundType = ClickSoundType.Select;

    [SerializeField]
    protected Button.ButtonClickedEvent m_OnClickEvent = null;

    [SerializeField]
    protected UnityEngine.UI.Image m_ButtonImage = null;

    [SerializeField]
    protected UnityEngine.UI.Image m_ButtonImageSub = null;

    [SerializeField]
    protected UnityEngine.UI.Text m_ButtonText = null;

    [SerializeField]
    private GameObject m_InactiveObj = null;

    //Button派生としての対応.
    public void SetForceActive(bool flag)
    {
        _ForceActive = flag;
    }
    protected bool _ForceActive;

	#region effect Animation variable

	[SerializeField]
    private int m_EffectAnimationIndex = 0;
    [SerializeField]
    private float m_IndividualTime = 0;

    private TSUMBtnSettingData m_EffectAnimationData = null;
    //定義済みのScale値.
    private UnityEngine.Vector3 m_DefaultScale;
    //エフェクト時の最大Scale値.
    private UnityEngine.Vector3 m_EffectMaxScale;
    /// <summary>
    /// Drives both the press-down effect and the click effect, so starting one replaces the other's
    /// callbacks.
    /// </summary>
    private SimpleTimer m_EffectAnimationTimer = new SimpleTimer();

    //押したかフラグ.
    private bool m_IsDownAnimation = false;
    #endregion


    /// <summary>
    /// Registers a button once; a button added while a lock runs starts out locked too.
    /// </summary>
    private static void Add(ExclusionButton button)
    {
        if (button == null) { return; }
        if (m_CurrentExistExclusionButtons.Contains(button)) { return; }
        m_CurrentExistExclusionButtons.Add(button);
        button.m_ExclusionFlag = (m_ExclusionTime > 0f);
    }

    private static void Remove(ExclusionButton button)
    {
        if (button == null) { return; }
        if (!m_CurrentExistExclusionButtons.Contains(button)) { return; }
        m_CurrentExistExclusionButtons.Remove(button);
    }

    //いずれかのボタンが押された
    private static void ClickAnyButton(float time = 0f)
    {
        // Locks every registered button, then restarts the countdown; e.g. a time of 0 becomes 0.5
        // seconds.
        for (int i = 0, iMax = m_CurrentExistExclusionButtons.Count; i < iMax; ++i)
        {
            if (m_CurrentExistExclusionButtons[i] == null) { continue; }
            m_CurrentExistExclusionButtons[i].m_ExclusionFlag = true;
        }

        if (time <= 0f)
        {
            time = ExclusionButton.EXCLUSION_TIME;
        }
        m_ExclusionTime = time;
    }

    /// <summary>
    /// Counts the lock down by deltaTime and, once it reaches zero, unlocks every button and pins
    /// the timer at zero. Colors refresh on every call that finds a lock running.
    /// </summary>
    public static void UpdateExclusionState( float deltaTime)
    {
        if (m_ExclusionTime <= 0f) { return; }
        m_ExclusionTime -= deltaTime;
        if (m_ExclusionTime <= 0f)
        {
            for (int i = 0, iMax = m_CurrentExistExclusionButtons.Count; i < iMax; ++i)
            {
                if (m_CurrentExistExclusionButtons[i] == null) { continue; }
                m_CurrentExistExclusionButtons[i].m_ExclusionFlag = false;
            }
            m_ExclusionTime = 0f;
        }
		UpdateExclusionActiveColor();
	}

	/// <summary>
	/// Repaints registered buttons and skips destroyed entries; UpdateColor itself redraws only
	/// those whose touch-active state changed.
	/// </summary>
	public static void UpdateExclusionActiveColor()
	{
		for (int i = 0, iMax = m_CurrentExistExclusionButtons.Count; i < iMax; ++i)
		{
			if (m_CurrentExistExclusionButtons[i] == null) { continue; }
			m_CurrentExistExclusionButtons[i].UpdateColor();
		}
	}

	//全ボタンの操作をロックするかを設定
	public static void SetAllTouchEnable(bool flag)
    {
        // The counter nests: each false adds a lock and each true removes one, never going below
        // zero. Colors refresh only on the first lock and on each release.
        if (flag)
        {
			//ON
			if (m_AllTouchLockCounter <= 0) return;		//バグ対応
			m_AllTouchLockCounter--;
        }
        else
        {
			//OFF
			m_AllTouchLockCounter++;
            if(m_AllTouchLockCounter > 1 )return;
        }
		UpdateExclusionActiveColor();
	}

	//ロック状態を強制リセットする.
	public static void ReSetAllTouchEnable()
	{
		//カウンターが正常でない場合は回復させない(バグ防止)
		if (m_AllTouchLockCounter <= 0) return;
		// Drops every nested lock at once; does nothing when no lock is counted.
		m_AllTouchLockCounter = 0;
		UpdateExclusionActiveColor();
	}

	#region interface
	protected virtual void OnEnable()
	{
		// A false result, logged as a warning, also comes on every re-enable, because the material
		// copy already exists.
		if (!_materialParam.Setup(m_ButtonImage))
		{
			Debug.LogWarning("Setup:" + gameObject.name);
		}

	}

	protected virtual void OnDisable()
	{

	}



	protected virtual void Awake()
    {
        // Registers in the shared list first, so a click on any button can lock this one;
        // OnDestroy undoes this.
        Add(this);
        //テキストは実行時に探す.
        if (m_ButtonText == null)
        {
            m_ButtonText = gameObject.GetComponentInChildren<Text>();
        }
        //EventTrigger を取得.
        EventTrigger et = gameObject.GetComponent<EventTrigger>();
        if (et == null)
        {
            //EventTrigger がなかったので追加.
            et = gameObject.AddComponent<EventTrigger>();
        }

        if (et != null)
        {
            {
                //押した.
                EventTrigger.Entry entry = new EventTrigger.Entry();
                // Each lambda captures this instance, so the three handlers route into the virtual
                // pointer methods that subclasses may override.
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener((data) => { OnPointerClickDelegate((PointerEventData)data); });
				et.triggers.Add(entry);
            }

            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
				et.triggers.Add(entry);
            }

            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerExit;
                entry.callback.AddListener((data) => { OnPointerExitDelegate((PointerEventData)data); });
				et.triggers.Add(entry);
            }
        }


        // Captures the default scale now, so a scale set on the object after Awake is replaced on
        // pointer exit or click.
        InitEffectAnimation();
        UpdateColor();
    }

    protected virtual void OnDestroy()
    {
        // Stops any running effect and unregisters, so later locks skip this button.
        CancelEffectAnimation();
        Remove(this);
    }

    public virtual void SetTouchActive(bool flag)
    {
        m_IsTouchActive = flag;
        UpdateColor();
    }
    public virtual void SetTouchEnable(bool flag)
    {
        m_IsTouchEnable = flag;
        UpdateColor();
    }

    protected void UpdateColor()
    {
        // Only the touch-active flag decides the look; the show, enable and lock states do not
        // change colors.
        bool active = m_IsTouchActive;

        if (m_InitFlag && m_IsOldActive == active) { return; }
        m_IsOldActive = active;

        // An inactive overlay object, when assigned, replaces tinting entirely.
        if (m_InactiveObj != null)
        {
            m_InactiveObj.SetActive(!active);
        }
        else if (active)
        {
            UpdateColor(m_ActiveColor);
        }
        else
        {
            UpdateColor(m_InactiveColor);
        }

        m_InitFlag = true;
    }

    protected virtual void UpdateColor(UnityEngine.Color color)
    {
        if (m_ButtonImage != null)
        {
            m_ButtonImage.color = color;
        }
        if (m_ButtonImageSub != null)
        {
            m_ButtonImageSub.color = color;
        }
    }

    public void AddClickEvent(UnityAction listener)
    {
        if (m_OnClickEvent == null) { return; }
        m_OnClickEvent.AddListener(listener);
    }

    public void RemoveClickEvent(UnityAction listener)
    {
        if (m_OnClickEvent == null) { return; }
        m_OnClickEvent.RemoveListener(listener);
    }

    public void Show()
    {
        m_IsShow = true;
        UpdateEnableRender();
        UpdateColor();
    }

    public void Hide()
    {
        m_IsShow = false;
        UpdateEnableRender();
    }

    protected virtual void UpdateEnableRender()
    {
        if (m_ButtonImage != null)
        {
            m_ButtonImage.enabled = m_IsShow;
        }
        if (m_ButtonImageSub != null)
        {
            m_ButtonImageSub.enabled = m_IsShow;
        }
        if (m_ButtonText != null)
        {
            m_ButtonText.enabled = m_IsShow;
        }
    }

    public void SetText(string text)
    {
        if (m_ButtonText != null)
        {
            m_ButtonText.text = text;
        }
    }

    public virtual void PlayClickSound()
    {
        // Yes and Select share one effect; Non and any other value stay silent.
        switch (m_ClickSoundType)
        {
            case ClickSoundType.Yes:
            case ClickSoundType.Select:
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_BtnSelect, 0);
                break;

            case ClickSoundType.No:
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_BtnBack, 0);
                break;

            case ClickSoundType.TabChange:
                SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_TabChange, 0);
                break;

            default:
                break;
        }
    }
    #endregion

    #region effectAnimation
    private void InitEffectAnimation()
    {
        m_EffectAnimationData = null;

        // Out-of-range indexes leave the data null, which turns off the press and click effects.
        if (m_EffectAnimationIndex < EffectButtonSetting.Instance.TSUMBtnSettingDatas.Length
                    && m_EffectAnimationIndex >= 0)
        {
            m_EffectAnimationData = EffectButtonSetting.Instance.TSUMBtnSettingDatas[m_EffectAnimationIndex];
        }

        m_DefaultScale = this.gameObject.transform.localScale;
        m_EffectMaxScale = m_DefaultScale;
        //参照できる場合のみ計算.
        if (m_EffectAnimationData != null)
        {
            // Scales the captured default by the table's maximum, e.g. 1 x 1.1 gives 1.1.
            m_EffectMaxScale = new Vector3(m_DefaultScale.x * m_EffectAnimationData.MaxScale.x,
             m_DefaultScale.y * m_EffectAnimationData.MaxScale.y,
             m_DefaultScale.y * m_EffectAnimationData.MaxScale.y);
        }
    }

    //アニメーション途中強制キャンセル.
    private void CancelEffectAnimation()
    {
        // Detaches both callbacks before stopping, so neither is left attached to the shared
        // timer.
        if (m_EffectAnimationTimer.IsPlaying)
        {
            m_EffectAnimationTimer.OnUpdateEvent = null;
            m_EffectAnimationTimer.OnStopEvent = null;
            m_EffectAnimationTimer.Stop();
        }
    }
    #endregion

    protected virtual void OnPointerDownDelegate(PointerEventData data)
    {
        // The press effect needs the button to be active and unlocked, with effect data and no
        // press already animating.
        if (!IsActive)
        {
            return;
        }
        if (m_ExclusionFlag)
        {
            return;
        }

        if (m_EffectAnimationData == null)
        {
            return;
        }

        if (m_IsDownAnimation)
        {
            return;
        }
        m_IsDownAnimation = true;

        //DownUpEffectTimeが0以下ならタイマー使わない(即時反映)
        if (m_EffectAnimationData.DownUpEffectTime <= 0f)
        {
            // A zero or negative duration snaps straight to the maximum scale.
            OnDownEffectEnd();
            return;
        }

        m_EffectAnimationTimer.OnUpdateEvent = OnDownEffectPlay;
        m_EffectAnimationTimer.OnStopEvent = OnDownEffectEnd;


        m_EffectAnimationTimer.Play(m_EffectAnimationData.DownUpEffectTime);
    }

    private void OnDownEffectPlay(SimpleTimer timer)
    {
        if (timer == null)
        {
            return;
        }

        // Lerps from the current scale on each tick, so e.g. a ScaleLerp of 0.5 halves the gap to
        // the maximum every update.
        this.gameObject.transform.localScale = Vector3.Lerp(this.gameObject.transform.localScale, m_EffectMaxScale, m_EffectAnimationData.ScaleLerp);
    }

    private void OnDownEffectEnd()
    {
        // The guard keeps the snap from running twice when both the timer end and a cancel reach
        // here.
        if(!m_IsDownAnimation)
        {
            return;
        }
        this.gameObject.transform.localScale = m_EffectMaxScale;
        m_EffectAnimationTimer.OnStopEvent = null;

        m_IsDownAnimation = false;
    }

    private void CancelDownEffect()
    {
        if(!m_IsDownAnimation)
        {
            return;
        }

        // Stops the timer, then snaps to the maximum scale and clears the press flag; an exit then
        // resets the scale, and a click hands it to the click curve.
        CancelEffectAnimation();
        OnDownEffectEnd();
    }

    protected virtual void OnPointerExitDelegate(PointerEventData data)
    {
        CancelDownEffect();

        // Always restores the default scale, whether or not a press effect ran.
        this.gameObject.transform.localScale = m_DefaultScale;
    }

    protected virtual void OnPointerClickDelegate(PointerEventData data)
    {
        if (!IsActive)
        {
            return;
        }
        if (m_ExclusionFlag)
        {
            return;
        }

        // Ends any press effect before the click effect takes over the shared timer.
        CancelDownEffect();

        // Without effect data, or with no delay, the click fires at once with the default lock.
        if (m_EffectAnimationData == null || m_EffectAnimationData.ClickDaley <= 0f)
        {
            OnForcedClickEvent();
            return;
        }

        if (m_IndividualTime == 0f)
        {
            m_IndividualTime = EXCLUSION_TIME;
        }
        // The lock length is the delay plus the individual time, e.g. 0.2 + 0.5 gives 0.7 seconds.
        ClickAnyButton(m_EffectAnimationData.ClickDaley + m_IndividualTime);
        PlayClickSound();

        if (m_ButtonImage != null)
        {
			_beginClickedColor = m_ButtonImage.color;
		}

		m_EffectAnimationTimer.OnUpdateEvent = OnClickEffectPlay;
        m_EffectAnimationTimer.OnStopEvent = OnClickEvent;


        m_EffectAnimationTimer.Play(m_EffectAnimationData.ClickDaley);
    }

    public void BackKeyEventCheck()
    {
        // The back key bypasses IsActive and the effects, and honors only the click lock.
        if (m_ExclusionFlag) { return; }
        OnForcedClickEvent();
    }

    public void OnForcedClickEvent()
    {
        // Uses the default lock length, then fires immediately without any effect timer.
        ClickAnyButton();
        PlayClickSound();
        if (m_ButtonImage != null)
        {
            _beginClickedColor = m_ButtonImage.color;
        }
        OnClickEvent();
    }

    protected virtual void OnClickEvent()
    {
        this.gameObject.transform.localScale = m_DefaultScale;

        if (m_OnClickEvent != null)
        {
            m_OnClickEvent.Invoke();
        }
		if (m_ButtonImage != null)
		{
			m_ButtonImage.color = _beginClickedColor;
			
			if (_materialParam.material == null)
			{
				Log.i("OnClickEvent:" + gameObject.name);
			}
			// Brightness returns to zero after the effect; with no material copy this does
			// nothing.
			_materialParam.SetBrightness(0f);
		}

        CancelEffectAnimation();
    }

    protected virtual void OnClickEffectPlay(SimpleTimer timer)
    {
        if (timer == null)
        {
            return;
        }

        // The rate runs from 0 to 1 over the delay, e.g. a delay of 0.4 with 0.1 left gives 0.75,
        // which samples both curves.
        var rate = 1f - (timer.RemainingSeconds / m_EffectAnimationData.ClickDaley);
        //クリック時(当たり判定のある?)画像の変更.
        this.gameObject.transform.localScale = (m_DefaultScale * m_EffectAnimationData.ClickEffectCurve.Evaluate(rate));
		if (m_ButtonImage != null)
		{
			Log.i("ClickEffect:" + rate);
			var b = Mathf.Clamp01(m_EffectAnimationData.ClickBrightnessCurve.Evaluate(rate));
			_materialParam.SetBrightness(b);
		}
    }
}
