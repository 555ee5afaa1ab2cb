/*
 * Draws mission progress as a fill bar with a "now/max" label, swapping the label for the clear
 * text once now reaches max; a negative now hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;

// ミッション画面で使用する、進捗度表示バー
public class MissionTextBar : MonoBehaviour
{
	[SerializeField]
	private Image Bar;			// 進捗度バー
	[SerializeField]
	private Text text;			// 進捗度バー＋文字数(～文字/4文字)
	[SerializeField]
	private Text Cleartext;		// 終了文字 MISSITION_CLEAER_TEXT

	// バーの進捗度を変更
	public void UpdateBar(int now, int max)
	{
		// Clamped so the fill never exceeds 1; for example, 7 of 5 shows 5/5 and the clear text.
		if (now > max) now = max;

		if(now < 0) // now < 0でバーを非常時する
		{
			Bar.enabled = false;
			return;
		}
		Bar.enabled = true;	

		if (Bar != null)
			Bar.fillAmount = (float)now / (float)max;

		text.text = now + "/" + max;

		if (now == max)			// 終了
		{
			text.gameObject.SetActive(false);
			Cleartext.gameObject.SetActive(true);
		}
		else
		{
			text.gameObject.SetActive(true);
			Cleartext.gameObject.SetActive(false);
		}
	}
}
