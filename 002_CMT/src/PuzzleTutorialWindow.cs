/*
 * Tutorial popup with pages. Play defers the opening to a coroutine, which waits until no window
 * is animating, fills the shared init dictionary and opens the window. Init reads the callbacks
 * and the data pack, shows the skip button only when a skip callback exists, and builds page 0.
 * OnClose moves to the next page; on the last page it either closes and destroys the window, with
 * the end callback then running from OnCloseAnimationEnd, or calls the end callback directly. The
 * window owns the data pack object and destroys it in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleTutorialWindow : PopupWindowBase
{
	public static void Play(GameObject dataObj, Action callback, Action skipCallback)
	{
		// With no data no window opens and the callback runs at once; the skip callback is then
		// ignored.
		if (dataObj != null)
		{
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnWaitingOpenWindow(dataObj, callback, skipCallback));
		}
		else if (callback != null)
		{
			callback();
		}
	}

	public static IEnumerator OnWaitingOpenWindow(GameObject dataObj, Action callback, Action skipCallback)
	{
		bool isExistAnyWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow();
		if (isExistAnyWindow)
		{
			// The 0.05 s delay is used only when some window already exists; after it, the loop
			// polls each frame until no window is animating.
			yield return new WaitForSeconds(0.05f);
		}
		while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow())
		{
			yield return null;
		}
		// TempInitParam is a shared static dictionary, so it is cleared before it is filled; its
		// keys are the ones Init reads.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(InitParameter.CbEnd, callback);
		PopupWindowManager.TempInitParam.Add(InitParameter.SkipCb, skipCallback);
		PopupWindowManager.TempInitParam.Add(InitParameter.DataPack, dataObj);
		// true makes the close on the last page use CloseAndDestroy.
		PopupWindowManager.TempInitParam.Add(InitParameter.SelfDestroy, true);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.PuzzleTutorialWindow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
		yield break;
	}

	protected override void Awake()
	{
		base.Awake();
		// Reset here and then set again in Init from the given parameters.
		this.m_TutorialPageIndex = 0;
		this.m_TutorialPageNum = 0;
		this.m_TutorialDataPack = null;
		this.m_IsEndPage = false;
		this.m_ContentList = new List<GameObject>();
	}

	protected override void OnDestroy()
	{
		if (this.m_TutorialDataPack != null)
		{
			// The whole GameObject passed to Play is destroyed together with the window.
			UnityEngine.Object.Destroy(this.m_TutorialDataPack.gameObject);
		}
		this.m_TutorialDataPack = null;
		base.OnDestroy();
	}

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		if (initData == null)
		{
			return;
		}
		if (initData.ContainsKey(InitParameter.CbEnd))
		{
			this.m_EndCallback = (Action)initData[InitParameter.CbEnd];
		}
		if (initData.ContainsKey(InitParameter.SkipCb))
		{
			this.m_SkipCallback = (Action)initData[InitParameter.SkipCb];
		}
		if (initData.ContainsKey(InitParameter.DataPack))
		{
			GameObject gameObject = (GameObject)initData[InitParameter.DataPack];
			if (gameObject != null)
			{
				this.m_TutorialDataPack = gameObject.GetComponent<PuzzleTutorialWindowDataPack>();
				if (this.m_TutorialDataPack != null)
				{
					// Without a pack the page count stays 0.
					this.m_TutorialPageNum = this.m_TutorialDataPack.GetDataLength();
				}
			}
		}
		if (initData.ContainsKey(InitParameter.SelfDestroy))
		{
			this.m_SelfDestroy = (bool)initData[InitParameter.SelfDestroy];
		}
		if (this.m_SkipButton != null)
		{
			this.m_SkipButton.SetActive(this.m_SkipCallback != null);
		}
		this.SetPage(0);
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();
		if (this.m_EndCallback != null)
		{
			// Cleared after the call so it runs only once; OnSkip clears it first so that skipping
			// never runs it.
			this.m_EndCallback();
		}
		this.m_EndCallback = null;
	}

	protected void SetPage(int index)
	{
		// Without a content prefab nothing changes, not even the page index.
		if (this.m_ContentPrefab == null)
		{
			return;
		}
		if (index < 0)
		{
			index = 0;
		}
		// Clamped into range: with 4 pages, index 7 becomes 3.
		if (index >= this.m_TutorialPageNum)
		{
			index = this.m_TutorialPageNum - 1;
		}
		for (int i = 0; i < this.m_ContentList.Count; i++)
		{
			// Destroy takes effect at the end of the frame, while the list is cleared at once.
			UnityEngine.Object.Destroy(this.m_ContentList[i]);
		}
		this.m_ContentList.Clear();
		this.m_TutorialPageIndex = index;
		PuzzleTutorialData[] array = null;
		if (this.m_TutorialDataPack != null)
		{
			array = this.m_TutorialDataPack.GetData(index);
		}
		if (array != null)
		{
			for (int j = 0; j < array.Length; j++)
			{
				// One content item for each entry of the page; an item hides its image or text
				// when the entry has none.
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_ContentPrefab);
				if (gameObject == null)
				{
					return;
				}
				gameObject.SetActive(true);
				gameObject.transform.SetParent(this.m_Content.transform, false);
				Image componentInChildren = gameObject.GetComponentInChildren<Image>();
				Text componentInChildren2 = gameObject.GetComponentInChildren<Text>();
				if (componentInChildren != null)
				{
					if (array[j].m_ImageSprite != null)
					{
						componentInChildren.sprite = array[j].m_ImageSprite;
						// Sizes the image to the pixel size of the sprite.
						componentInChildren.SetNativeSize();
					}
					else
					{
						componentInChildren.gameObject.SetActive(false);
					}
				}
				if (componentInChildren2 != null)
				{
					if (!string.IsNullOrEmpty(array[j].m_BodyText))
					{
						componentInChildren2.text = array[j].m_BodyText;
					}
					else
					{
						componentInChildren2.gameObject.SetActive(false);
					}
				}
				this.m_ContentList.Add(gameObject);
			}
		}
		// Example: with 3 pages, index 2 is the last page, so the button shows close instead of
		// next.
		this.m_IsEndPage = (this.m_TutorialPageIndex >= this.m_TutorialPageNum - 1);
		if (this.m_ButtonText != null)
		{
			SystemTextManager.Keywords keywords = (!this.m_IsEndPage) ? SystemTextManager.Keywords.btn_next : SystemTextManager.Keywords.btn_close;
			this.m_ButtonText.text = SystemTextManager.GetText(keywords);
		}
		base.StartCoroutine(this.UpdateSizeByContent());
	}

	private IEnumerator UpdateSizeByContent()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		// Waits three end-of-frame points so the new items have their layout before the frame
		// takes the content height; the frame keeps its width.
		for (int i = 0; i < 3; i++)
		{
			yield return wait;
		}
		this.m_WindowFrame.sizeDelta = new Vector2(this.m_WindowFrame.sizeDelta.x, this.m_Content.sizeDelta.y);
		yield break;
	}

	public void OnClose()
	{
		if (this.m_IsEndPage)
		{
			if (this.m_SelfDestroy)
			{
				// The end callback then runs from OnCloseAnimationEnd; without self destroy the
				// window stays open and the callback runs here.
				base.CloseAndDestroy();
			}
			else
			{
				if (this.m_EndCallback != null)
				{
					this.m_EndCallback();
				}
				this.m_EndCallback = null;
			}
		}
		else
		{
			this.SetPage(this.m_TutorialPageIndex + 1);
		}
	}

	public void OnSkip()
	{
		if (this.m_SkipCallback != null)
		{
			this.m_SkipCallback();
		}
		this.m_EndCallback = null;
		// The end callback is already null, so OnCloseAnimationEnd does not run it after a skip.
		base.CloseAndDestroy();
	}

	[SerializeField]
	private Action m_EndCallback;

	[SerializeField]
	private Image m_TutorialImage;

	private PuzzleTutorialWindowDataPack m_TutorialDataPack;

	[SerializeField]
	private Text m_ButtonText;

	[SerializeField]
	private RectTransform m_WindowFrame;

	[SerializeField]
	private RectTransform m_Content;

	[SerializeField]
	private GameObject m_ContentPrefab;

	[SerializeField]
	private GameObject m_SkipButton;

	private Action m_SkipCallback;

	private bool m_SelfDestroy;

	private int m_TutorialPageIndex;

	private int m_TutorialPageNum;

	private bool m_IsEndPage;

	private List<GameObject> m_ContentList;

	/// <summary>
	/// Keys 2 to 5 of the init dictionary, filled by OnWaitingOpenWindow and read in Init.
	/// </summary>
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int CbEnd = 2;

		public const int SkipCb = 3;

		public const int DataPack = 4;

		public const int SelfDestroy = 5;
	}
}
