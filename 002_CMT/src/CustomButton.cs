using UnityEngine;

/// <summary>
/// マップのデコモード(カスタム)ボタン
/// 他の画面から押したことにできるように、今あるボタンを Instance で持つ。
/// </summary>
public class CustomButton : ExclusionButton
{
	/// <summary>今あるデコモードボタン (なければnull)</summary>
	public static CustomButton Instance { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	protected override void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		base.OnDestroy();
	}
}
