/*
 * Shows an integer as a row of digit objects under a child named content, animating the shown
 * value toward the set value. SetValue stores the target, and Update eases lastValue toward it
 * each frame. UpdateSpriteByValue splits the rounded value into digits, fills the digit objects
 * from the right, and shifts content for the alignment. In the editor, UpdateAndCreateSprite
 * rebuilds the digit objects as Sprite or UI objects and lays them out side by side.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteNumber : MonoBehaviour
{
	public enum Mode
	{
		Sprite,
		Image,
	}

	public enum ViewAlign
	{
		Right,
		Center,
		Left,
	}

	[HideInInspector]
	public string SortingLayerName;

	[HideInInspector]
	public int SortingOrder;

	[HideInInspector]
	[Header("UI か？Spriteか？")]
	public Mode RendererMode;

	/// <summary>
	/// Overlap between neighbouring digits: 0 places them edge to edge, and 0.5 overlaps each by
	/// half its width.
	/// </summary>
	[SerializeField]
	[Header("数字間の割合(何割分被せるか")]
	[Range(0f, 1f)]
	float numberSpace;

	[SerializeField]
	[Header("0埋めするか")]
	bool isFillZero;

	public Sprite[] NumSprite;

	/// <summary>
	/// 設定中の値.
	/// </summary>
	private int currentValue;
	/// <summary>
	/// 表示中の値.
	/// </summary>
	private float lastValue;

	public int CurrentValue
	{
		get{ return currentValue; }
	}

	public int ViewValue
	{
		get { return Mathf.RoundToInt(lastValue); }
	}

	private Transform content;

	public float NumScale = 1.0f;

	[SerializeField]
	[Header("整列位置")]
	public ViewAlign Align = ViewAlign.Left;

	[SerializeField]
	[Header("表示最大桁数 (最大15) ゲーム中編集できない")]
	private int maxDigit = 2;

	[SerializeField]
	[Header("Speed")]
	private float AniSpeed = 0.02f;

	private List<NumObject> numImages = new List<NumObject>();

	void Awake()
	{
		if (content == null)
		{
			// Digit objects are taken from the existing content hierarchy, so the layout built in
			// the editor is reused at run time.
			content = Helper.FindChild(this, "content").transform;

			numImages = Helper.GetAllComponents<NumObject>(content.gameObject);

			for (int i = 0; i < numImages.Count; i++)
			{
				numImages[i].Init(NumSprite, NumScale);
			}
			UpdateSpriteByValue();
		}
	}

	private void Update()
	{
		if (lastValue != currentValue)
		{
			// Each frame closes AniSpeed of the gap: going from 0 toward 100 with 0.02, the shown
			// value is 2, then 3.96, and so on.
			lastValue = Mathf.Lerp(lastValue, currentValue, AniSpeed);

			// Within 0.6 below the target, the value snaps to it; a target below the shown value
			// satisfies this at once, so decreases are shown without easing.
			if (lastValue + 0.6f > currentValue)
			{
				lastValue = currentValue;
			}

			UpdateSpriteByValue();
		}
	}

	/// <summary>
	/// 値を設定
	/// </summary>
	/// <param name="_value">設定したい値</param>
	/// <param name="isAnimation">アニメーション再生するか</param>
	public void SetValue(int _value, bool isAnimation = true)
	{
		currentValue = _value;
		if (!isAnimation)
		{
			lastValue = currentValue;
			UpdateSpriteByValue();
		}
	}

	/// <summary>
	/// 値によってどの数字かどうか判別
	/// </summary>
	private void UpdateSpriteByValue()
	{
		int[] arrayIndex = GetAllNum(Mathf.RoundToInt(lastValue));
		for (int i = 0; i < numImages.Count; i++)
		{
			// Digit i counts from the ones place, and the objects are filled from the last one
			// backwards: 472 on three objects puts 2 in the last, 7 in the middle and 4 in the
			// first. Digits beyond the object count are not drawn.
			int numIndex = numImages.Count - (i + 1);
			if (arrayIndex.Length > (i))
			{
				numImages[numIndex].SetValue(arrayIndex[i]);
			}
			else
			{
				// 0埋めありならば
				if (isFillZero)
				{
					// With zero fill, unused leading places show 0; otherwise they are hidden and
					// the alignment step shifts the row.
					numImages[numIndex].SetValue(0);
					numImages[numIndex].SetEnable(true);
				}
				else
				{
					numImages[numIndex].SetEnable(false);
				}
			}
		}

		UpdateContentPosByAlign(Align);
	}

	/// <summary>
	/// 表示用のオブジェクトを再度生成します.
	/// </summary>
	public void UpdateAndCreateSprite()
	{
		// 再生中は無視.
		if (Application.isPlaying)
		{
			// Rebuilding uses DestroyImmediate and creates new objects, so it is limited to edit
			// mode.
			return;
		}
		CreateAllSpriteObject();
		UpdateContentPosByAlign(Align);
	}

	/// <summary>
	/// 表示位置を再設定する.
	/// </summary>
	/// <param name="va"></param>
	public void SetAlign(ViewAlign va)
	{
		Align = va;
		// 再設定する.
		UpdateContentPosByAlign(Align);
	}

	/// <summary>
	/// _value から各桁の数字を取得
	/// </summary>
	/// <param name="_value"></param>
	/// <returns></returns>
	private int[] GetAllNum(int _value)
	{
		// 桁数を取得
		int dightNum = _value.ToString().Length;

		// 各桁の数を入れる配列を生成
		int[] allNumArray = new int[dightNum];

		for (int i = 0; i < allNumArray.Length; i++)
		{
			allNumArray[i] = FindNum(_value, i + 1);
		}

		return allNumArray;
	}

	/// <summary>
	/// 指定桁の数を返す(0〜9)
	/// </summary>
	/// <param name="num"></param>
	/// <param name="n"></param>
	/// <returns></returns>
	private int FindNum(int num, int n)
	{
		int divisor = (int)System.Math.Pow(10, n);

		// Keeps the remainder modulo 10^n and takes its top digit: for 472 and n 2, 472 - 400 =
		// 72, and 72 * 10 / 100 = 7.
		return (num - (num / divisor) * divisor) * 10 / divisor;
	}

	/// <summary>
	/// ローカル座標まで算出して表示する
	/// </summary>
	private void SetNumObjectLocalPos()
	{
		float posX = 0.0f;
		// 1は幅なし、0は全て含んだ幅
		float spaceByNumWidth = Mathf.Clamp01(1.0f - numberSpace) * NumScale;

		// 桁オブジェクトを検索
		for (int i = 0; i < numImages.Count; i++)
		{
			NumObject currentObject = numImages[i];

			if (i == 0)
			{
				posX = currentObject.halfWidth * spaceByNumWidth;
				currentObject.localPosition = new Vector2(posX, currentObject.localPosition.y);
			}
			else
			{
				NumObject beforeObject = numImages[i - 1];
				// Each step adds this digit's halfWidth and the previous one's, scaled by the
				// spacing, so neighbouring centres sit one spaced width apart.
				posX += currentObject.halfWidth * spaceByNumWidth + beforeObject.halfWidth * spaceByNumWidth;
				currentObject.localPosition = new Vector2(posX, currentObject.localPosition.y);
			}
		}
	}

	private void UpdateContentPosByAlign(ViewAlign va)
	{
		// 1は幅なし、0は全て含んだ幅
		float spaceByNumWidth = Mathf.Clamp01(1.0f - numberSpace);

		// 全体の大きさ
		float viewWidth = 0.0f;
		// ViewAlign.Rightで固定するときに使用する座標
		float viewFixWidth = 0.0f;

		for(int i = 0 ; i < numImages.Count ; i++)
		{
			NumObject current = numImages[i];
			// 有効かされているかどうか
			viewFixWidth += current.width * spaceByNumWidth * NumScale;
			// Hidden digits sit on the left, so the row is shifted left by their total; with three
			// 10-wide digits, no overlap and value 5, Left gives -20, Center -25 and Right -30.
			if (isFillZero || current.enable)
			{
				viewWidth += current.width * spaceByNumWidth * NumScale;
			}
		}
		if (viewWidth > 0)
		{
			switch (va)
			{
				case ViewAlign.Center:
					content.localPosition = new Vector3(-(viewFixWidth - viewWidth + viewWidth * 0.5f), 0, 0);
					break;
				case ViewAlign.Right:
					content.localPosition = new Vector3(-viewFixWidth, 0, 0);
					break;
				default:
					content.localPosition = new Vector3(-(viewFixWidth - viewWidth), 0, 0);
					break;
			}
		}
	}

	private void CreateAllSpriteObject()
	{
		if (content == null)
		{
			content = Helper.FindChild(this, "content").transform;
		}

		if (maxDigit > 15)
		{
			maxDigit = 15;
		}

		// 子を全削除
		List<GameObject> children = Helper.GetAllDirectChildren(content.gameObject);
		for(int i = 0 ; i < children.Count ; i++)
		{
			if (children[i] != null)
			{
				DestroyImmediate(children[i]);
			}
		}
		children.Clear();
		numImages.Clear();

		// 表示最大桁数だけ 数字オブジェクトを生成
		for (int i = 0; i < maxDigit; i++)
		{
			// 各桁の数字オブジェクトを生成
			numImages.Add(CreateNumObject(i.ToString()));
		}

		SetNumObjectLocalPos();
	}

	private NumObject CreateNumObject(string _name)
	{
		GameObject _object = new GameObject(_name);

		NumObject manager = null;
		if (RendererMode == Mode.Sprite)
		{
			// オブジェクト追加
			manager = _object.AddComponent<NumObject>();
		}
		else
		{
			manager = _object.AddComponent<UINumObject>();
		}
		manager.transform.SetParent(content);
		manager.Init(NumSprite, NumScale);
		// NumSprite must hold at least one sprite, since index 0 is applied at creation.
		manager.SetSprite(NumSprite[0]);
		manager.SetLayer(SortingLayerName, SortingOrder);

		manager.transform.localPosition = Vector3.zero;
		manager.SetEnable(true);

		return manager;
	}
}
