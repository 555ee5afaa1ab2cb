//
// テクスチャ合成
//
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Renders one frame from a camera into a screen-sized texture shown by a RawImage, with the given
/// objects hidden for that frame.
/// </summary>
public class TextureSynth
{
	/// <summary>
	/// 非表示にするゲームオブジェクト
	/// </summary>
	private GameObject[] m_HideObject;

	/// <summary>
	/// 合成するゲームオブジェクト
	/// </summary>
	private GameObject m_SynthObject;

	/// <summary>
	/// 描画対象のカメラ
	/// </summary>
	private Camera m_RenderTexCamera;

	/// <summary>
	/// テクスチャ保管用
	/// </summary>
	private RenderTexture m_RenderTexture;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="hideObj">非表示にするオブジェクトの配列</param>
	/// <param name="synthObj">合成するオブジェクト</param>
	/// <param name="renderTexCamera">上記のテクスチャを描画するカメラ</param>
	public TextureSynth( GameObject[] hideObj, GameObject synthObj, Camera renderTexCamera )
	{
		Init( hideObj, synthObj, renderTexCamera );
	}


	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="hideObj">非表示にするオブジェクトの配列</param>
	/// <param name="synthObj">合成するオブジェクト</param>
	/// <param name="renderTexCamera">合成に使用するカメラ</param>
	void Init( GameObject[] hideObj, GameObject synthObj, Camera renderTexCamera )
	{
		m_HideObject = hideObj;
		m_SynthObject = synthObj;
		m_RenderTexCamera = renderTexCamera;
		// The camera is turned on at construction, not when capture starts.
		m_RenderTexCamera.gameObject.SetActive(true);


		// Matches the current screen size. Depth 0 means no depth buffer.
		m_RenderTexture = new RenderTexture( Screen.width, Screen.height, 0 );
		m_RenderTexture.name = synthObj.name;
	}


	/// <summary>
	/// カメラからの取得を開始する
	/// </summary>
	public IEnumerator CreateTexture( System.Action callback = null )
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// 移し替え用のテクスチャを選別
		RawImage raw;
		raw = m_SynthObject.GetComponent<RawImage>();

		// Without a RawImage the coroutine ends here, and the callback is never called.
		if ( raw == null )
			yield break;

		// 受け取りようのテクスチャを用意
		raw.texture = m_RenderTexture;
		m_RenderTexCamera.targetTexture = m_RenderTexture;

		// 描画対象を非表示にする
		SetActiveHideObject( m_HideObject, false );
		// Wait one frame so the camera renders into the texture while the hidden objects are off.
		// The objects are then shown again before the callback runs.
		yield return wait;

		// 描画終了
		m_RenderTexCamera.targetTexture = null;

		// 描画対象を表示する
		SetActiveHideObject( m_HideObject, true );

		if (callback != null)
		{
			callback();
		}

		yield break;
	}


	/// <summary>
	/// オブジェクトの表示/非表示
	/// </summary>
	void SetActiveHideObject( GameObject[] obj, bool bFlg )
	{
		// A null array or a null element throws.
		for (int i = 0; i < obj.Length; i++)
		{
			obj[i].SetActive(bFlg);
		}
	}
}
