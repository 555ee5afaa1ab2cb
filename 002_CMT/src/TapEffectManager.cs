/*
 * Shows a tap effect where a pointer is first pressed, by acting as a raycaster that the event
 * system queries but that never adds results. Awake fills a pool of inactive prefab copies under
 * the canvas. Each new press takes one, moves it to the pointer and restarts TapFx. LateUpdate
 * returns an effect to the pool once its Animator reaches Finish.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapEffectManager : BaseRaycaster {
	[SerializeField]
	public int _maxEffectCount = 3;
	
	[SerializeField]
	private Animator _tapEffectPrefab = null;
	
	[SerializeField]
	private Canvas _canvas = null;

	private RectTransform _transRoot = null;

	private PointerEventData _eventData = null;

	private bool _isInitialized = false;

	private System.Collections.Generic.List<Animator> _effectAnimActives = new System.Collections.Generic.List<Animator>();
	private System.Collections.Generic.List<Animator> _effectAnimInactives = new System.Collections.Generic.List<Animator>();

	//------------------------------------------------------
	// status

	private static bool _isEnabled = true;
	public static bool isEnabled { get { return _isEnabled; } }
	
	static readonly int AnimStateTapFx = Animator.StringToHash("TapFx");
	static readonly int AnimStateFinish = Animator.StringToHash("Finish");

	//------------------------------------------------------
	// instance

	static private TapEffectManager _instance = null;

	//------------------------------------------------------
	// LifeCycle

	protected override void Awake() {
		_instance = this;
		
		base.Awake();
		
		if(_isInitialized == false) {
			_isInitialized = true;
			_transRoot = _canvas.transform as RectTransform;
			
			// _maxEffectCount must be at least 1, because OnPointerClick reads the first active
			// effect when none is inactive.
			for(int i=0 ; i<_maxEffectCount ; i++) {
				Animator newItem = Instantiate(_tapEffectPrefab, _transRoot , false);
				newItem.gameObject.SetActive(false);
				_effectAnimInactives.Add(newItem);
			}
		}
	}

	protected override void OnDestroy() {
		_instance = null;
		
		base.OnDestroy();
	}

	static public void SetEnable(bool enabled) {
		_isEnabled = enabled;
	}
	
	protected override void OnEnable() {
		// Dropping the followed pointer here keeps a press that was in progress from blocking the
		// next one.
		_eventData = null;
		
		base.OnEnable();
	}

	protected override void OnDisable() {
		_eventData = null;
		
		base.OnDisable();
	}

	public override Camera eventCamera { get { return null; } }

	public override void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList) {
		// While a press is followed, later raycasts for that pointer are ignored until
		// eligibleForClick turns false, so one press shows one effect and other pointers are
		// ignored meanwhile.
		if(_eventData != null && _eventData.pointerId == eventData.pointerId) {
			if(eventData.eligibleForClick == false) {
				_eventData = null;
			}
			return;
		}

		if(_isEnabled == false)
		{
			return;
		}

		if(_eventData == null && eventData.eligibleForClick) {
			_eventData = eventData;
			OnPointerClick(_eventData);
		}
	}

	private void OnPointerClick(PointerEventData eventData) {
		Debug.Log("TapEffectManager OnClick"); 

		Animator effectAnim = null;
		if(_effectAnimInactives.Count == 0) {
			// With the pool used up, the oldest active effect is restarted. It stays at index 0,
			// so further taps restart that same effect while the pool stays empty.
			effectAnim = _effectAnimActives[0];
		}
		else {
			effectAnim = _effectAnimInactives[0];
			_effectAnimInactives.Remove(effectAnim);
			_effectAnimActives.Add(effectAnim);
			effectAnim.gameObject.SetActive(true);
		}
		effectAnim.Play(AnimStateTapFx, 0, 0.0f);

		var effectTrans = effectAnim.transform as RectTransform;

		Vector2 localPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_transRoot, eventData.position, _canvas.worldCamera, out localPos);
		effectTrans.localPosition = localPos;
	}
	
	private void LateUpdate() {
		// Walks backward so RemoveAt does not skip an entry; an effect returns to the pool only
		// after its controller reaches a state named Finish.
		for(int i=_effectAnimActives.Count -1 ; i>=0 ; i--) {
			Animator effectAnim = _effectAnimActives[i];
			if(effectAnim.isActiveAndEnabled == false) {
				continue;
			}
			
			AnimatorStateInfo state = effectAnim.GetCurrentAnimatorStateInfo(0);
			if(state.shortNameHash != AnimStateFinish) {
				continue;
			}
			
			_effectAnimActives.RemoveAt(i);
			_effectAnimInactives.Add(effectAnim);
			
			effectAnim.gameObject.SetActive(false);
		}
	}
}
