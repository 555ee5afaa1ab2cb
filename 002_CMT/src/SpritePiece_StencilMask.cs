/*
 * Builds a mask mesh of equal squares, one per given center, and assigns it to this object's
 * MeshFilter after resetting the object's position and scale. SetPieceMask turns each center into
 * a lower-left corner, and CreateMesh adds four vertices and two triangles for each square.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpritePiece_StencilMask : MonoBehaviour
{
	MeshFilter meshFilter;
	private class RectData
	{
		public Vector3 Left_Down;
	}

	/// <summary>
	/// Edge length of every square, in the same units as the centers.
	/// </summary>
	public float	 piece_SideLength = 1.0f;
	
	public void SetPieceMask(List<Vector3> Centers)
    {
		gameObject.transform.rotation	= new Quaternion(0,0,0,0);
		gameObject.transform.position	= new Vector3(0,0,0);
		gameObject.transform.localScale = Vector3.one;

		meshFilter = GetComponent<MeshFilter>();

		List<RectData> newRectDataList = new List<RectData>();

		foreach(Vector3 center in Centers)
		{
			// Example: center (2, 3) with side 1 gives a corner at (1.5, 2.5); z is kept.
			Vector3 leftdown_buff = new Vector3(center.x - piece_SideLength * 0.5f, center.y - piece_SideLength * 0.5f, center.z);
			newRectDataList.Add(new RectData(){Left_Down = leftdown_buff});
		}
		CreateMesh(newRectDataList);	//块列表创建网格
	}


	//从方形列表创建网格函数
	void CreateMesh(List<RectData> rects)
	{
		List<Vector3> verticesList = new List<Vector3>();
		List<int> trianglesList = new List<int>();
		for (int i = 0; i < rects.Count; i++)
		{
			SetOneSquare(rects[i], ref verticesList, ref trianglesList);
		}
		//配置mesh
		meshFilter.mesh = new Mesh();
		meshFilter.mesh.vertices = verticesList.ToArray();
		meshFilter.mesh.triangles = trianglesList.ToArray();

	}
	//绘制块函数
	void SetOneSquare(RectData r, ref List<Vector3> verticesList, ref List<int> trianglesList)
	{

		// Each square adds exactly four vertices, so this equals the current count and is the
		// index of the first new vertex.
		int VertexCount = verticesList.Count/4*4;
		verticesList.Add(r.Left_Down);
		verticesList.Add(r.Left_Down + new Vector3(0,this.piece_SideLength,0));
		verticesList.Add(r.Left_Down + new Vector3(this.piece_SideLength,this.piece_SideLength,0));
		verticesList.Add(r.Left_Down + new Vector3(this.piece_SideLength,0,0));

		// Vertices run lower-left, upper-left, upper-right, lower-right, and triangles 0-1-2 and
		// 3-0-2 cover the square.
		trianglesList.Add(VertexCount);
		trianglesList.Add(VertexCount+1);
		trianglesList.Add(VertexCount+2);
		
		trianglesList.Add(VertexCount+3);
		trianglesList.Add(VertexCount);
		trianglesList.Add(VertexCount+2);
	}
}
