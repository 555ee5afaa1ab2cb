using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// マルチスプライトを実際に描画するためのコンポーネント.
/// </summary>
public class MultiSpritesRenderer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// エディタ上でもシミュレーションしている.
	/// </summary>
	private bool SimulateInEditor = false;
	/// <summary>
	/// マルチスプライトが保持するスプライト情報.
	/// </summary>
	public MultiSprite[] sprites;

	/// <summary>
	/// シミュレーションフラグ.
	/// </summary>
	public bool Simulate
	{
		get { return this.SimulateInEditor; }
		set { this.SimulateInEditor = value; }
	}
	// ==================================================
	// 更新
	// ==================================================
	/// <summary>
	/// フレームで呼ばれる更新関数.
	/// </summary>
	private void Update()
	{
		// 再生中か、エディタ上でシミュレートしている場合のみ処理をする事にする.
		if (this.Executable() == false)
		    return;

		// スプライトがない場合は描画処理を行わない.
		if (this.sprites == null) return;

		// スプライトが1つでもあれば、描画処理を行う.
		for (int i = 0; i < this.sprites.Length; i++)
		{
			// ドローが不可能な不正なスプライト.
			if (this.sprites[i].Drawable == false) continue; 

			// スプライト情報更新.
			this.sprites[i].Update(Time.deltaTime, this.transform);

			// マルチスプライト登録.
			UnityEngine.Graphics.DrawMesh(this.sprites[i].Mesh,
		    						 	this.sprites[i].Matrix,
		        							this.sprites[i].Material,
		        							0);
		}
	}

	/// <summary>
	/// エディタ上で、外周を描画する関数.
	/// </summary>
	private void OnDrawGizmos()
	{
		// 再生中か、エディタ上でシミュレートしている場合のみ処理をする事にする.
		if (this.Executable() == false)
		    return;

		// スプライトがない場合は描画処理を行わない.
		if (this.sprites == null) return;

		// スプライトが1つでもあれば、描画処理を行う.
		for (int i = 0; i < this.sprites.Length; i++)
		{
			// ドローが不可能な不正なスプライト.
			if (this.sprites[i].Drawable == false) continue;

			// 外周情報を更新する.
		    this.sprites[i].DrawGizmo();
		}
	}

	/// <summary>
	/// 破棄時の処理.
	/// </summary>
	private void OnDestroy()
	{
		// スプライトがない場合は処理を行わない.
		if (this.sprites == null) return;

		// 使用した情報を削除.
		for (int i = 0; i < this.sprites.Length; i++)
	    	this.sprites[i].Destruct();
	}
	// ==================================================
	// マウスイベント
	// ==================================================
	/// <summary>
	/// マウスクリック.
	/// </summary>
	/// <param name="eventData"> クリックしているオブジェクト情報. </param>
	public void OnPointerDown(PointerEventData eventData)
	{
		// ワールド座標変換.
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
		// Z is set to 0 because the colliders lie in the 2D plane.
		worldPos.z = 0.0f;

		// クリックした位置のコライダを取得する.
		UnityEngine.Collider2D c = Physics2D.OverlapPoint(worldPos);
		if (c == null) return;

		// スプライト毎でタッチイベントを適用.
		// 持っているスプライトの数だけ計算する.
		int leftOver = this.sprites.Length;
		// Every sprite checks the hit, since each holds its own collider on this object.
		for (int i = 0; i < leftOver; i++)
			this.sprites[i].TouchCheck(c);
	}

	/// <summary>
	/// マウスリリース.
	/// </summary>
	/// <param name="eventData"> クリックしているオブジェクト情報. </param>
	public void OnPointerUp(PointerEventData eventData)
	{
	}
	// ==================================================
	// 共通関数
	// ==================================================
	/// <summary>
	/// オブジェクトを格納するための新しいオブジェクト.
	/// </summary>
	public static GameObject CreateNewObject()
	{
		// The new object sits at the scene root and has no collider until sprites add one.
		GameObject result = new GameObject("Multi Sprites");
		result.AddComponent<MultiSpritesRenderer>();
		
		return result;
	}
	/// <summary>
	/// 処理の実行可能判定.
	/// <para>
	/// 再生中の場合は、処理.
	/// エディタ上では、シミュレーション指定がない場合は非処理.
	/// </para>
	/// </summary>
	private bool Executable()
	{
		if (Application.isPlaying) return true;

		// In the editor, work happens only while Simulate is on.
		if (this.SimulateInEditor) return true;

		return false;
	}
}
