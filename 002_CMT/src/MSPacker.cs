/*
 * Provides an on-screen test harness with three buttons: Show, Load and Clear. Show instantiates a
 * "Sample" prefab from Resources. Load builds a MultiSpritesRenderer object and feeds it the
 * MSAsset data. Show and Load are each timed with the static Timer, which reports through
 * NotificationUtil.
 */
using UnityEngine;

/// <summary>
/// マルチスプライトの生成を司るクラス.
/// </summary>
public class MSPacker : MonoBehaviour
{
	/// <summary>比較用に表示したサンプルオブジェクト.</summary>
	private GameObject _ShowedSampleObject;

	/// <summary>生成したマルチスプライト.</summary>
	private MultiSpritesRenderer _Msr;

	/// <summary>マルチスプライト情報のリスト.</summary>
	private MultiSprite[] mslist;

	/// <summary>
	/// サンプルのスプライトを表示し、かかった時間を通知します.
	/// </summary>
	public void ShowSprites()
	{
		// A second Show while a sample exists is ignored.
		if (_ShowedSampleObject != null)
			return;

		// The measured time covers both Resources.Load and Instantiate.
		Timer.Start();
		_ShowedSampleObject = Instantiate(Resources.Load<GameObject>("Sample"));
		Timer.Stop();
		Timer.Show();
	}

	/// <summary>
	/// パック処理.
	/// </summary>
	public void Pack()
	{
	}

	/// <summary>
	/// 情報を保存します.
	/// </summary>
	public void Save()
	{
	}

	/// <summary>
	/// アセットファイルから、マルチスプライトを生成し、シーンオブジェクトとして追加します.
	/// </summary>
	public void Load()
	{
		// Load runs once until Clear resets _Msr.
		if (_Msr != null)
		{
			string message = "Load済みです!";
			NotificationUtil.ShowNotification(message, NotificationUtil.NotificationView.SCENE);
			return;
		}

		// The sample is removed so it is not displayed alongside the loaded sprites.
		if (_ShowedSampleObject != null)
		{
			Destroy(_ShowedSampleObject);
			_ShowedSampleObject = null;
		}

		Timer.Start();

		// マルチスプライトの生成.
		_Msr = MultiSpritesRenderer.CreateNewObject().GetComponent<MultiSpritesRenderer>();

		// アセットを読み込んでマルチスプライトに登録します.
		MSAsset asset = Resources.Load<MSAsset>("MSAsset");
		// The renderer receives the asset's array itself, so its per-sprite runtime state is
		// written into that array.
		_Msr.sprites = asset.data;

		Timer.Stop();
		Timer.Show();
	}

	/// <summary>
	/// 表示しているオブジェクトを削除します.
	/// </summary>
	public void Clear()
	{
		// The renderer object is destroyed, and its OnDestroy releases each sprite's mesh,
		// material and collider.
		if (_Msr != null)
			Destroy(_Msr.gameObject);
		_Msr = null;

		Destroy(_ShowedSampleObject);
		_ShowedSampleObject = null;
	}

	/// <summary>
	/// 操作ボタンの描画.
	/// </summary>
	private void OnGUI()
	{
		// The buttons are each a tenth of the screen height tall, at y = 50, 150 + 0.2h and 250 +
		// 0.4h. For h = 1000 that gives 50, 350 and 650.
		if (GUI.Button(new Rect(50f, 50f, Screen.width - 100, Screen.height * 0.1f), "Show"))
			ShowSprites();

		if (GUI.Button(new Rect(50f, 150f + Screen.height * 0.2f, Screen.width - 100, Screen.height * 0.1f), "Load"))
			Load();

		if (GUI.Button(new Rect(50f, 250f + Screen.height * 0.4f, Screen.width - 100, Screen.height * 0.1f), "Clear"))
			Clear();
	}
}
