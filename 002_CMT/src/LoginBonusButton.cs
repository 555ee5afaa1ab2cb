/*
 * Login bonus button that stays fully opaque whether active or not and can toggle whether its
 * Image catches raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusButton : PopupButton
{
	[SerializeField]
	private Image itemIcon; // 報酬アイコン
	[SerializeField]
	private GameObject bigHitIcon; // 大当たりアイコン
    private Image thisImage;

	public void Init()
	{
		thisImage = GetComponent<Image>();

		ActiveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f); // 常に不透明
		InactiveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f); // 常に不透明
	}

	public void SetEnable(bool enable)
	{
		// Init must run first, because it caches thisImage.
		this.thisImage.raycastTarget = enable; // ドラッグを受け取るために
	}
}
