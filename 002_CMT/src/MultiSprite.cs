/*
 * Describes one sprite drawn by MultiSpritesRenderer, holding both inspector settings and runtime
 * caches. Each frame the renderer calls Update with its transform, which computes world position,
 * scale, rotation and four rotated corner points. From those the collider is created or refreshed.
 * The renderer then draws with Mesh, Matrix and Material, which build their mesh and material
 * lazily and cache them. Because this is a struct, the caches persist only when it is modified in
 * place through the array. Destruct releases what was created.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// マルチスプライトを生成される元となる情報.
/// スプライトの情報毎の名前、位置の調整、タッチ時のイベント、描画優先度など.
/// </summary>
[Serializable]
public struct MultiSprite
{
	// ==================================================
	// プロパティ
	// ==================================================
	/// <summary>デフォルトのシェーダ名.</summary>
	private const string DEFAULT_SHADER = "Sprites/Default";

	/// <summary>コライダの種別.</summary>
	public enum ColliderType
	{
		/// <summary>
		/// NONE removes any existing collider on the next update. POLYGON adds one to the parent
		/// object.
		/// </summary>
		NONE,
		POLYGON
	};

	/// <summary>スプライトの名前.</summary>
	public string name;

	/// <summary>ローカル座標指定.</summary>
	public Vector3 lposition;

	/// <summary>スプライトの拡大縮小.</summary>
	public Vector2 scale;

	/// <summary>スプライトの角度.</summary>
	public float angle;

	/// <summary>スプライトのイメージ.</summary>
	public Sprite image;

	/// <summary>スプライトの描画の優先度.</summary>
	public int order;

	/// <summary>スプライトのコリジョンタイプ.</summary>
	public ColliderType collider;

	/// <summary>スプライト染色の色情報.</summary>
	public Color color;

	/// <summary>スプライトのマテリアル情報.</summary>
	public Material material;

	/// <summary>スプライトをタッチした際に発生するイベント.</summary>
	public UnityEvent OnTouchEvent;

	/// <summary>メッシュ情報.</summary>
	Mesh _mesh;

	/// <summary>マテリアル情報.</summary>
	Material _mat;

	/// <summary>ワールド座標変換後のスプライトの座標.</summary>
	Vector3 _position;
	
	/// <summary>ワールド座標変換後のスプライトの大きさ.</summary>
	Vector2 _scale;

	/// <summary>スプライトの回転.</summary>
	Vector3 _rotation;

	/// <summary>エディタ上で情報描画する際の一時メモリ.</summary>
	Vector3 _GizmoCompute;

	/// <summary>スプライトの中心位置.</summary>
	Vector3 _Pivot;

	/// <summary> スプライトの親Transform情報. </summary>
	Transform _Parent;

	/// <summary>スプライトのコリジョン情報.</summary>
	Collider2D _Collider;

	/// <summary>スプライトを囲む矩形の座標.</summary>
	Vector2[] _BoundPoints;

	/// <summary>
	/// スプライトを構成するポリゴンを描画できるか. 
	/// </summary>
	public bool Drawable { get { return image != null; } }
	/// <summary>
	/// メッシュ情報. 
	/// </summary>
	public Mesh Mesh
	{
		// Built once from the sprite's vertices, UVs and triangles, then returned from the cache
		// until Destruct clears it.
		get 
		{
			// キャッシュが残っているならば、新規のメッシュを構築せずにそれを返却する.
			if(_mesh != null){ return _mesh; }

			// 生成.
			_mesh = new Mesh();

			// 頂点の設定.
			_mesh.vertices =
			(
				// Vector2からVector3に変換する.
			    from vertex in this.image.vertices
			    select new Vector3(vertex.x, vertex.y, 0)
			).ToArray();

			// ポリゴン情報の設定.
			_mesh.uv = this.image.uv;
			// UploadMeshData(true) releases the CPU-side copy, so the mesh can no longer be read
			// or edited afterwards.
			_mesh.triangles = 
			(
				// 扱いやすくするためキャスト.（ushort->int）
				from x in this.image.triangles 
				select (int)x
			).ToArray();
            
			// 情報を確定.
			_mesh.UploadMeshData(true);

            return _mesh; 
		}
	}

	/// <summary>
	/// マルチスプライト用の変換行列.
	/// </summary>
	public Matrix4x4 Matrix
	{
		// Uses the values from the last TransformUpdate, so Update must run before this is used
		// for drawing.
		get
		{
			// クォータニオンを座標変換に適用.
			Quaternion q = Quaternion.Euler(this._rotation);
			Matrix4x4 result = Matrix4x4.TRS(this._position, q, this._scale);

			return result;
		}
	}

	/// <summary>
	/// スプライトに適合したマテリアル情報.
	/// </summary>
	public Material Material
	{
		get
		{
			// The material is a copy, so the source material is not modified. renderQueue is
			// offset by order only at creation; for example, a queue of 3000 with order 5 gives
			// 3005. Texture and color are reapplied on every read.
			if (this._mat == null)
			{
				// 指定マテリアルがあれば、それを適用.
				if (this.material != null)
                	this._mat = new Material(this.material);
				// なければデフォルトシェーダ適用し、マテリアルを新規作成.
				else
                	this._mat = new Material(Shader.Find(DEFAULT_SHADER));
                 
                // 描画優先度適用.
                this._mat.renderQueue += this.order;
			}

			// スプライトの情報を適用.
			this._mat.mainTexture = this.image.texture;

			// 染色用カラーの適用.
			this._mat.SetColor("_Color", this.color);

			return this._mat;
		}
	}

	// ==================================================
	// 更新処理
	// ==================================================
	/// <summary>
	/// 情報更新.
	/// </summary>
	/// <param name="deltaTime"> 処理単位時間. </param>
	public void Update(float deltaTime, Transform parent)
	{
		// 親情報を登録.
        if (this._Parent == null)
            this._Parent = parent;

		// ポリゴン情報保持.
        if (this._BoundPoints == null)
        	this._BoundPoints = new Vector2[4];

		// 位置情報更新.
		this.TransformUpdate();
    
		// コリジョン.
        this.ColliderUpdate();
	}

	/// <summary>
	/// エディタ上でスプライトの外周をワイヤーフレームで表示する機能.
	/// </summary>
	public void DrawGizmo()
	{
		// 登録されている外周点情報を利用.
        if (this._BoundPoints == null)
        	return;

		// 線を作成.
		Gizmos.color = Color.white;
		// Draws both diagonals, then the four edges in corner order 0, 1, 2, 3.
		Gizmos.DrawLine(this._BoundPoints[0], this._BoundPoints[2]);
		Gizmos.DrawLine(this._BoundPoints[1], this._BoundPoints[3]);

		Gizmos.DrawLine(this._BoundPoints[0], this._BoundPoints[1]);
		Gizmos.DrawLine(this._BoundPoints[1], this._BoundPoints[2]);
		Gizmos.DrawLine(this._BoundPoints[2], this._BoundPoints[3]);
		Gizmos.DrawLine(this._BoundPoints[3], this._BoundPoints[0]);
	}

	/// <summary>
	/// 使用した情報を削除.
	/// 大量破棄時は、ガベージコレクションに破棄依頼を投げる.
	/// </summary>
	public void Destruct()
	{
		// メッシュの削除.
		SafeRemove(this._mesh);
		this._mesh = null;
        
		// マテリアルの削除.
		if (this._mat != null)
		{
			SafeRemove(this._mat);
			this._mat = null;
		}

		// 保持座標情報の削除.
		this._BoundPoints = null;

		// コリジョン情報を削除.
		if (this._Collider != null)
		{
			SafeRemove(this._Collider);
			this._Collider = null;
		}

		// 親情報の削除.
		this._Parent = null;
	}

	/// <summary>
	/// タッチ検査.
	/// ペアレンツにコライダがある場合、複数のスプライトがヒットし得るので検査がとても重くなる. 
	/// </summary>
	/// <param name="collider"> 対象のコライダ情報. </param>
	/// <returns></returns>
	public bool TouchCheck(Collider2D collider)
	{
		// コリジョン情報がない.
		if (this._Collider == null) return false;

		// コリジョン情報と適合したなら、イベントを投げる.
        bool result = collider == this._Collider;
        // Comparison is by reference. Each sprite adds its own collider to the parent, so only the
        // sprite owning the hit collider fires its event.
        if (result == true)
            OnTouch();

        return result;
	}
	// ==================================================
	// 更新処理
	// ==================================================
	/// <summary>
	/// 座標情報の更新.
	/// </summary>
	private void TransformUpdate()
	{
		// 変換情報を親に影響受けて変更する.
		// アンカー座標.
		this._position = this._Parent.position + this.lposition;

		// スケール.
		this._scale.x = this._Parent.localScale.x * this.scale.x;
		// Only x and y are combined with the parent's local scale.
		this._scale.y = this._Parent.localScale.y * this.scale.y;

		// 角度.
		this._rotation = this._Parent.rotation.eulerAngles;
		// The parent's world rotation plus this sprite's own angle around z.
		this._rotation.z += this.angle;

		this._GizmoCompute = Vector3.zero;

		// Corner example: bounds centered at (0,0) with size (2,1) at scale (1,1). That gives v0
		// (-1, 0.5), v1 (-1, -0.5), v2 (1, -0.5) and v3 (1, 0.5), each then rotated about the
		// center.
		Bounds bounds = this.image.bounds;
		bounds.center += this._position;

		Vector3 center = bounds.center; // 座標軸.
		Vector3 size = bounds.size; // 描画可能エリア.

		// 法線位置+大きさを考慮して、座標情報を変更.
		size.x *= this._scale.x;
		size.y *= this._scale.y;

		this._GizmoCompute.x = -size.x * 0.5f;
		this._GizmoCompute.y = size.y * 0.5f;
		// Top-left corner: half the width to the left and half the height up from the center.
		Vector3 v0_c = bounds.center + this._GizmoCompute;

		this._GizmoCompute.x *= -1;
		this._GizmoCompute.y = -this._GizmoCompute.y;
		// Flipping both offsets turns top-left into the bottom-right corner.
		Vector3 v2 = bounds.center + this._GizmoCompute;

		// 上下左右の座標情報を回転情報に合わせて、回転する.
		// 左上
		this._BoundPoints[0] = this.RotatePoint(v0_c, center);

		// 左下
		this._GizmoCompute.x = v0_c.x;
		// Bottom-left shares v0's x and sits one full height lower.
		this._GizmoCompute.y = v0_c.y - size.y;
		this._BoundPoints[1] = this.RotatePoint(this._GizmoCompute, center);

		// 右下
		this._BoundPoints[2] = this.RotatePoint(v2, center);

		// 右上
		this._GizmoCompute.x = v0_c.x + size.x;
		// Top-right is v0 moved one full width right.
		this._GizmoCompute.y = v0_c.y;
		this._BoundPoints[3] = this.RotatePoint(this._GizmoCompute, center);
	}

	/// <summary>
	/// コリジョン更新.
	/// </summary>
	private void ColliderUpdate()
	{
		// The collider is created lazily and its path is reset from the corner points every frame.
		if (this.collider != ColliderType.NONE)
		{
			if (this._Collider == null)
				this.MakeCollider();
            
			this.UpdateCollider();
		}
		else if (this._Collider != null)
		{
			// 不要になったので削除.
			this.SafeRemove(this._Collider);
			this._Collider = null;
		}
	}

	/// <summary>
	/// Unity上でコリジョンを取得コンポーネントを登録.
	/// </summary>
	private void MakeCollider()
	{
		// 必要なコンポーネントを登録して、座標情報などを初期化する.
		switch (this.collider)
		{
			case ColliderType.POLYGON:
		        // The collider goes on the parent's GameObject, so several sprites can add
		        // colliders to the same object.
		        this._Collider = this._Parent.gameObject.AddComponent<PolygonCollider2D>();
				((PolygonCollider2D)this._Collider).offset = Vector2.zero;
				break;
		}
	}

	/// <summary>
	/// コリジョンの情報を更新.
	/// </summary>
	private void UpdateCollider()
	{
		// コンポーネントに対して、保持しているスプライト情報を適用する.
		switch (this.collider)
		{
			// Path 0 becomes the four rotated corners, not the sprite's outline.
			case ColliderType.POLYGON:
				// 頂点情報を適用.
				((PolygonCollider2D)this._Collider).SetPath(0, this._BoundPoints);
				break;
		}
	}

	/// <summary>
	/// オブジェクトの回転に合わせて、点情報の座標を回転.
	/// </summary>
	/// <param name="origin"> 回転前の座標. </param>
	/// <param name="pivot"> 回転中心座標. </param>
	/// <returns> 回転後の座標点. </returns>
	private Vector3 RotatePoint(Vector3 origin, Vector3 pivot)
	{
		// 現在の回転値で、座標を回転する.
        return Quaternion.Euler(this._rotation) * (origin - pivot) + pivot;
	}

	// ==================================================
	// 通知関数
	// ==================================================
	/// <summary>
	/// タッチしたことをインスペクター上で登録したイベントに通知.
	/// </summary>
	private void OnTouch()
	{
		// This runs only through TouchCheck when the hit collider matches.
		if (this.OnTouchEvent != null)
			this.OnTouchEvent.Invoke();
	}
	// ==================================================
	// 共通処理
	// ==================================================
	/// <summary>
	/// さっくり安全に削除する.
	/// </summary>
	/// <param name="obj"> 破棄対象情報. </param>
	private void SafeRemove(UnityEngine.Object obj)
	{
		// 破棄.
		if (Application.isPlaying)
			UnityEngine.Object.Destroy(obj);
		else
			UnityEngine.Object.DestroyImmediate(obj);
	}
}
