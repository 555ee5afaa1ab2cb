/*
 * Builds sprite masks that cover the board cells. PuzzleBoardMask turns each maskable board into a
 * 66 by 66 rectangle around its base position. It merges horizontal runs, then equal-width
 * vertical stacks, and instantiates one BoardMaskNode per remaining rectangle. Each node hides
 * itself in Awake and appears only when SetMaskRect places and scales it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ボードの表示に邪魔になる画像マスク制御
/// </summary>
public class BoardMaskNode : MonoBehaviour {

	GameObject m_SelfObject;
	[SerializeField]private SpriteMask m_Mask;
	[SerializeField][Header("マスクイメージデフォルトサイズ[pix]")]private Vector2 m_MaskImageDefaultSize = Vector2.zero;

	void Awake() {
		m_SelfObject = gameObject;

		InitializeDefaultSize();

		SetActive(false);

		enabled = false;
	}

	void InitializeDefaultSize() {
		if (m_Mask == null) {
			return;
		}
		// This default pixel size is the divisor that SetMaskRect scales by.
		m_MaskImageDefaultSize = GraphicsUtils.GetDefaultPixelSize(m_Mask.sprite);
	}

	void SetActive(bool flag) {
		if (m_SelfObject.activeSelf != flag) {
			m_SelfObject.SetActive(flag);
		}
		if (m_Mask == null) {
			return;
		}
		m_Mask.enabled = flag;
	}

	public void SetMaskRect(Rect rect) {
		Transform t = m_SelfObject.transform;
		// Rect values are scaled by 0.01 for the local position. The scale is the size over the
		// default pixel size, so a 132 by 66 rect on a 66 by 66 sprite gives (2, 1, 1); an axis
		// with zero default size stays at 1.
		t.localPosition = rect.center * 0.01f;
		Vector2 size = rect.size;
		Vector3 scale = Vector3.one;
		if (m_MaskImageDefaultSize.x > 0.0f) {
			scale.x = (size.x / m_MaskImageDefaultSize.x);
		}
		if (m_MaskImageDefaultSize.y > 0.0f) {
			scale.y = (size.y / m_MaskImageDefaultSize.y);
		}
		t.localScale = scale;

		SetActive(true);
	}
}

/// <summary>
/// ボードの表示に邪魔になる画像マスク制御係
/// </summary>
public class PuzzleBoardMask : SingletonMonoBehaviour<PuzzleBoardMask> {
	
	//------------------------------------------
	[SerializeField]private GameObject m_SrcNodePrefab;
	
	protected override void Initialize() {
		
	}
	
	protected override void Release() {
		
	}

	public void CreateBoardMask(BaseBoard[] boards) {
		if (boards == null) {
			return;
		}
		Vector2 size = new Vector2(66f,66f);
		List<Rect> rects = new List<Rect>();
		for (int i = 0,boardLength = boards.Length;i < boardLength;i++) {
			if (!boards[i].IsUnableMaskBoard) {
				Vector3 pos = boards[i].BasePosition;
				Vector2 containeredPos = new Vector2(pos.x - (size.x * 0.5f),pos.y - (size.y * 0.5f));
				rects.Add(new Rect(containeredPos,size));
			}
		}

		//もし配置場所がなかったらマスクを生成しない
		if (rects.Count <= 0) {
			return;
		}

		//横並びのマスクをくっつける
		for (int i = 0;i < rects.Count;i++) {
			float xMax = rects[i].xMax;
			float yMin = rects[i].yMin;
			int j = (i + 1);
			while (j < rects.Count) {
				if (yMin == rects[j].yMin) {
					if (xMax == rects[j].xMin) {
						//つなげる
						rects[i] = AddRect(rects[i],rects[j]);
						//余分になったマスクは削除
						rects.RemoveAt(j);
						//全体マスクより右の値を更新
						xMax = rects[i].xMax;
						continue;
					}
				}
				//横にそろっていない場合は終わる
				break;
			}
		}

		//縦並びのマスクをくっつける（こちらの仕様だと横のサイズが統一されたもの以外はくっつかない）
		for (int i = 0;i < rects.Count;i++) {
			float xMin = rects[i].xMin;
			float xMax = rects[i].xMax;
			float yMax = rects[i].yMax;
			int j = (i + 1);
			while (j < rects.Count) {
				if (rects[j].xMin == xMin && rects[j].xMax == xMax && rects[j].yMin == yMax) {
					//つなげる
					rects[i] = AddRect(rects[i] , rects[j]);
					//余分になったマスクは削除
					rects.RemoveAt(j);
					//全体マスクの縦の端の値を更新
					yMax = rects[i].yMax;
					continue;
				}
				j++;
			}
		}

		int length = rects.Count;
		if (length > 0 && m_SrcNodePrefab != null) {
			Transform parent = gameObject.transform;
			for (int i = 0;i < length;i++) {
				GameObject nodeObject = Instantiate(m_SrcNodePrefab) as GameObject;
				BoardMaskNode mask = nodeObject.GetComponent<BoardMaskNode>();
				// If the prefab lacks a BoardMaskNode, the copy is destroyed and no further masks
				// are created.
				if (mask == null) {
					Destroy(nodeObject);
					break;
				}
				nodeObject.transform.SetParent(parent,false);
				mask.SetMaskRect(rects[i]);
			}
		}
	
	}
	
	/// <summary>
	/// Returns the bounding rectangle that encloses both inputs.
	/// </summary>
	private Rect AddRect(Rect r1 , Rect r2) {
		float xMin = (r1.xMin < r2.xMin) ? r1.xMin : r2.xMin;
		float yMin = (r1.yMin < r2.yMin) ? r1.yMin : r2.yMin;
		float xMax = (r1.xMax < r2.xMax) ? r2.xMax : r1.xMax;
		float yMax = (r1.yMax < r2.yMax) ? r2.yMax : r1.yMax;
		float width = xMax - xMin;
		float height = yMax - yMin;
		return new Rect(new Vector2(xMin,yMin),new Vector2(width,height));
	}
}
