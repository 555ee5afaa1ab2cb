/*
 * Covers a grid of map cells with cloud sprites and removes them as map areas unlock. Init must
 * run first to build the size-to-prefab table. LoadAllCloud then fills the grid with one-cell
 * clouds, randomly merges neighbours into two- or four-cell clouds through ChangeSize, and
 * instantiates one object per cloud into the clouds list. The HideCloud overloads and
 * HideAndChangeCloud later search that list by cell index and destroy the covering cloud. They
 * re-create that cloud's remaining cells as single clouds, and the cells above and below get edge
 * sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudGenerator : MonoBehaviour 
{
	public enum CloudSize
	{
		Square = 0,
		/* 
		 *  ■■	
		 *  ■■
		 */
		BigSquare = 1,
		/*
		 *  ■■
		 */
		Rectangle_Horizontal = 2,
		/*
		 *  ■
		 *  ■
		 */
		Rectangle_Vertical = 3,
	}

	/// <summary>
	/// Side of one grid cell in world units; GetWorldPos and the 5.12 half-cell offsets in
	/// ChangeSize depend on it.
	/// </summary>
	const float boardWidth = 10.24f;
	const float boardHeight = 10.24f;

	[SerializeField] CloudObj[] cloud_perfabs;
	/// <summary>
	/// Filled by Init. A later cloud_perfabs entry with the same size overwrites an earlier one,
	/// and a size with no entry makes the prefab lookups throw.
	/// </summary>
	Dictionary<CloudSize, GameObject> _perfabs  = null;
	/// <summary>
	/// Live clouds; IsHide and HideCloud scan this list in order and act on the first cloud whose
	/// cells contain the index.
	/// </summary>
	List<CloudObj> clouds = new List<CloudObj>();


	[SerializeField] Sprite left_Cloud;
	[SerializeField] Sprite right_Cloud;
	[SerializeField] Sprite up_Cloud;
	[SerializeField] Sprite down_Cloud;

	[System.Serializable]
	class CloudObj
	{
		public CloudSize CloudSize;
		/// <summary>
		/// Cells this cloud covers; the first entry is the top-left cell that ChangeSize grows
		/// from.
		/// </summary>
		[HideInInspector] public List<Vector2> BlockIndexs = new List<Vector2>();

		public Vector3 pos;
		public GameObject Obj;

		public CloudObj(Vector3 pos, CloudSize cloudSize)
		{
			this.pos = pos;
			this.CloudSize = cloudSize;
		}

		public void LoadCloudTex(GameObject _perfab, GameObject _parent)
		{
			Obj = GameObject.Instantiate(_perfab);
			Obj.transform.SetParent(_parent.transform);
			// pos.z is ignored, so every cloud object sits at z = -10.
			Obj.transform.position = new Vector3(pos.x, pos.y, -10);
		}

		public void LoadCloudTex(GameObject _perfab, GameObject _parent, Sprite sprite)
		{
			LoadCloudTex(_perfab, _parent);
			var r = Obj.GetComponent<SpriteRenderer>();
			r.sprite = sprite;
			r.sortingOrder = 98;
		}

		public void DrawTestLine()
		{
			// The rectangle is one cell wide and high, doubled along each axis the cloud spans.
			float addX = boardWidth;
			float addY = boardHeight;

			if (CloudSize == CloudGenerator.CloudSize.BigSquare)
			{
				addX += addX;
				addY += addY;
			}
			if (CloudSize == CloudGenerator.CloudSize.Rectangle_Horizontal) { addX += addX; }
			if (CloudSize == CloudGenerator.CloudSize.Rectangle_Vertical) { addY += addY; }

			// Drawn only when this flag and IsShowCloudRect in LoadAllCloud are both set.
			bool isDraw = MapTester.Instance.IsShowCameraRect;
			if (isDraw) VisualTest.AddRectXY(new Rect(pos.x, pos.y, addX, addY), 1000f, Color.green);
		}
	}
    public void Init()
	{
		_perfabs = new Dictionary<CloudSize, GameObject>();

		foreach (var obj in cloud_perfabs)
		{
			_perfabs[obj.CloudSize] = obj.Obj;
		}
	}

	public void LoadAllCloud(int xMax, int yMax)
	{
		// temp holds every cell not yet claimed by a cloud. Merges remove absorbed cells so the
		// second pass skips them, and afterwards only each cloud's top-left cell remains.
		Dictionary<Vector2, CloudObj> temp = new Dictionary<Vector2, CloudObj>();

		int count = 0;
		for (int x = 0; x < xMax; x++)
		{
			for (int y = 0; y < yMax; y++)
			{
				++count;
				// Keys are Vector2(y, x), so the vector's x runs to yMax and its y runs to xMax.
				CloudObj boardObj = new CloudObj(GetWorldPos(new Vector2(y, x)), CloudSize.Square);
				boardObj.BlockIndexs.Add(new Vector2(y, x));
				temp.Add(new Vector2(y, x), boardObj);
			}
		}

		for (int x = 0; x < xMax; x++)
		{
			for (int y = 0; y < yMax; y++)
			{
				Vector2 index = new Vector2(y, x);
				if (!temp.ContainsKey(index)) continue;

				CloudObj co = temp[index];

				// The int overload excludes the upper bound, so 0 to 3 covers all four sizes.
				CloudSize cs = (CloudSize)Random.Range(0, 4);
				ChangeSize(co, cs, temp);

				co.LoadCloudTex(_perfabs[co.CloudSize], gameObject); //ロードする
				clouds.Add(co);
			}
		}

		if (MapTester.Instance.IsShowCloudRect)
		{
			foreach (var p in temp)
			{
				p.Value.DrawTestLine();
			}
		}
	}

	void ChangeSize(CloudObj obj, CloudSize newSize, Dictionary<Vector2, CloudObj> temp)
	{
		// Asking for the current size changes nothing; clouds reaching here from LoadAllCloud are
		// still one-cell Squares.
		if (obj.CloudSize == newSize) return;

		Vector2 topIndex = obj.BlockIndexs[0];
		Vector3 prevPos = obj.pos;

		// Example: top cell (2,3) at (20.48, -30.72) becoming BigSquare adds (3,3), (2,4) and
		// (3,4) and moves to (25.6, -35.84), the centre of the 2x2 block.
		if (newSize == CloudSize.BigSquare)
		{
			obj.BlockIndexs.Add(topIndex + new Vector2(1, 0));
			obj.BlockIndexs.Add(topIndex + new Vector2(0, 1));
			obj.BlockIndexs.Add(topIndex + new Vector2(1, 1));

			obj.pos += new Vector3(5.12f, -5.12f);
		}
		else if (newSize == CloudSize.Rectangle_Horizontal)
		{
			obj.BlockIndexs.Add(topIndex + new Vector2(1, 0));
			obj.pos += new Vector3(5.12f, 0);
		}
		else if (newSize == CloudSize.Rectangle_Vertical)
		{
			obj.BlockIndexs.Add(topIndex + new Vector2(0, 1));
			obj.pos += new Vector3(0, -5.12f);
		}

		// If any cell lies outside the grid or was already taken by an earlier cloud, the cloud
		// falls back to a single Square at its original position.
		foreach (var index in obj.BlockIndexs)
		{
			if (!temp.ContainsKey(index))
			{
				obj.BlockIndexs = new List<Vector2>() { topIndex };
				obj.pos = prevPos;

				return;
			}
		}

		// Absorbed cells leave temp; the top cell stays so the debug loop in LoadAllCloud still
		// visits this cloud.
		foreach (var index in obj.BlockIndexs)
		{
			if (topIndex != index) temp.Remove(index);
		}

		obj.CloudSize = newSize;
	}


	public void CheckNextAreaCloud(int lastClearStageID)
	{
		//クリアしたステージが自身のエリアの一番最後の場合
		if (MapAreaData.IsLastStageInAnyArea(lastClearStageID))
		{
			MapStageData Data = MapTester.Instance.GetMapStageData(lastClearStageID + 1);
			HideCloud(MapTester.Instance.GetMapAreaData(Data.AreaID));
		}
	}

	#region 上下左右クラウド作成機能
	public void HideCloud(MapAreaData unlockAreas)
	{
		if (unlockAreas == null) return;
		HideAndChangeCloud(unlockAreas.TexIndex1);
		HideAndChangeCloud(unlockAreas.TexIndex2);
	}

	public void HideCloud(List<MapAreaData> unlockAreas)
	{
		for (int i = 0; i < unlockAreas.Count; i++)
		{
			HideAndChangeCloud(unlockAreas[i].TexIndex1);
			HideAndChangeCloud(unlockAreas[i].TexIndex2);
		}
	}

	public void HideAndChangeCloud(Vector2 index)
	{
		// A negative component marks no cell, so nothing is hidden.
		if (index.x < 0 || index.y < 0) return;

		HideCloud(index);

		//上下にクラウド作成
		ChangeCloud(Vector2.up, new Vector2[] { index + Vector2.up });
		ChangeCloud(Vector2.down, new Vector2[] { index + Vector2.down });

		HideCloud(index + Vector2.left); //左の消滅
		HideCloud(index + Vector2.right); //右の消滅			
	}

	void ChangeCloud(Vector2 dir, params Vector2[] indexs)
	{
		for (int i = 0; i < indexs.Length; i++)
		{
			// Cells no cloud covers stay empty. Otherwise the covering cloud is split first so
			// this cell alone can be replaced.
			if (IsHide(indexs[i])) continue;

			HideCloud(indexs[i]);
			CloudObj t = new CloudObj(GetWorldPos(indexs[i]), CloudSize.Square);
			t.BlockIndexs.Add(indexs[i]);

			Sprite sprite = left_Cloud;
			if (dir == Vector2.right) sprite = right_Cloud;
			if (dir == Vector2.up)    sprite = up_Cloud;
			if (dir == Vector2.down)  sprite = down_Cloud;

			t.LoadCloudTex(_perfabs[t.CloudSize], gameObject, sprite);
			clouds.Add(t);
		}
	}

	bool IsHide(Vector2 index)
	{
		for (int i = 0; i < clouds.Count; i++)
		{
			if (clouds[i].BlockIndexs.Contains(index)) return false;
		}

		return true;
	}

	/// <summary>
	/// Removes the first cloud covering index and rebuilds each of its other cells as a plain
	/// Square. For example, hiding (3,3) in the BigSquare above leaves singles at (2,3), (2,4) and
	/// (3,4). Nothing happens when no cloud covers the cell.
	/// </summary>
	void HideCloud(Vector2 index)
	{
		CloudObj obj = null;
		for (int i = 0; i < clouds.Count; i++)
		{
			if (clouds[i].BlockIndexs.Contains(index))
			{
				obj = clouds[i];
				clouds.RemoveAt(i);
				break;
			}
		}

		if (obj != null)
		{
			GameObject.Destroy(obj.Obj);

			for (int i = 0; i < obj.BlockIndexs.Count; i++)
			{
				Vector2 composite = obj.BlockIndexs[i];
				if (composite == index) continue;

				var go = new CloudObj(GetWorldPos(composite), CloudSize.Square);
				go.LoadCloudTex(_perfabs[go.CloudSize], gameObject);
				go.BlockIndexs.Add(composite);

				clouds.Add(go);
			}
		}
	}

	#endregion
	/// <summary>
	/// Maps cell (x, y) to world (x*10.24, -y*10.24, -10); cell (2,3) gives (20.48, -30.72, -10).
	/// </summary>
	Vector3 GetWorldPos(Vector2 _index) { return new Vector3(_index.x * boardWidth, _index.y * -boardHeight, -10); } //ボード座標取得
}
