/*
 * Creates board mark objects from a serialized prefab table through a static instance set in
 * Awake. CreateMark returns null for a negative bit or when no factory exists. Otherwise the first
 * table entry whose Create yields an object is used. The object is placed at the board position
 * plus that entry's view offset and initialized with bit + subBit. SetOverrideData swaps prefabs
 * into matching entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MarkFactoryObjectData : FactoryObjectData {
	[SerializeField]private Vector2 m_ViewOffset = Vector2.zero;

	public Vector2 ViewOffset { get { return m_ViewOffset; } }
}

public class MarkFactory : MonoBehaviour,PuzzleAnimeOverrideDataInterface {
	[SerializeField]private MarkFactoryObjectData[] m_prefabTable;

	//===============================================
	private static MarkFactory m_Instance = null;

	//===============================================
	public static MarkFactory Instance { get { return m_Instance; } }

	public static BaseMark CreateMark(int boardIndex,int bit ,int subBit = 0) {
		if (bit < 0) return null;
		if (m_Instance == null) return null;

		return m_Instance.LocalCreateMark(boardIndex,bit,subBit);
	}

	private void Awake() {
		m_Instance = this;
		enabled = false;
	}

	private void OnDestroy() {
		if (m_Instance == null) {
			m_Instance = this;
		}
	}

	public void SetOverrideData(object ovrData) {
		if (ovrData == null) {
			return;
		}
		if(m_prefabTable == null) {
			return;
		}
		// The override object must be a List<MarkFactoryObjectData>; each non-null item overrides
		// every table entry that has the same board bit.
		List<MarkFactoryObjectData> dataTable = (List<MarkFactoryObjectData>)ovrData;
		int length = m_prefabTable.Length;
		foreach(MarkFactoryObjectData data in dataTable) {
			if(data == null) {
				continue;
			}
			PuzzleSetting.BoardBitType bit = data.BoardBit;
			for(int n=0;n<length;n++) {
				if(bit != m_prefabTable[n].BoardBit) {
					continue;
				}
				m_prefabTable[n].SetOverridePrefab(data);
			}
		}
	}

	private BaseMark LocalCreateMark(int boardIndex,int bit ,int subBit = 0) {
		GameObject go = null;
		for (int i = 0,length = m_prefabTable.Length;i < length;i++) {
			go = m_prefabTable[i].Create((PuzzleSetting.BoardBitType)bit);
			if (go != null) {
				BaseMark mark = go.GetComponent<BaseMark>();
				// An object without a BaseMark is destroyed and null is returned, without trying
				// later table entries.
				if (mark == null) {
					Destroy(go);
					return null;
				}
				Vector3 position = PuzzlePointData.GetBoardPosition(boardIndex);
				position.x += m_prefabTable[i].ViewOffset.x;
				position.y += m_prefabTable[i].ViewOffset.y;
				mark.Initialize(boardIndex,(PuzzleSetting.BoardBitType)(bit + subBit),position);
				return mark;
			}
		}
		return null;
	}
}
