using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 生年月日の確認 (PopupKind.BirthdayConfirm)。入力 (BirthdayInputWindow) から日付と登録後の処理を受け取り、
/// はいでサーバーに登録して (年齢区分と購入上限が更新される) 入力と共に閉じ、登録後の処理を呼ぶ。
/// </summary>
public class BirthdayConfirmWindow : PopupWindowBase
{
	[SerializeField]
	private Text m_DateText = null;

	private int m_Year;
	private int m_Month;
	private int m_Day;
	private NoParameterDel m_OnRegistered;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(null);
		m_Year = (int)initData[BirthdayInputWindow.InitParameter.Year];
		m_Month = (int)initData[BirthdayInputWindow.InitParameter.Month];
		m_Day = (int)initData[BirthdayInputWindow.InitParameter.Day];
		if (initData.ContainsKey(BirthdayInputWindow.InitParameter.OnRegistered))
		{
			m_OnRegistered = (NoParameterDel)initData[BirthdayInputWindow.InitParameter.OnRegistered];
		}
		SetTitleText(SystemTextManager.GetText(SystemTextManager.Keywords.birthday_confirm_title));
		SetBodyText(SystemTextManager.GetText(SystemTextManager.Keywords.birthday_confirm_text));
		m_DateText.text = string.Format("{0:D4}/{1:D2}/{2:D2}", m_Year, m_Month, m_Day);
	}

	public void OnYes()
	{
		// 窓を閉じた後も続くので AppSystemManager で回す
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(Register());
	}

	/// <summary>
	/// いいえ: 入力に戻る
	/// </summary>
	public void OnNo()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
	}

	private IEnumerator Register()
	{
		int packetNumber = new Connections().UpdateUserBirthday(m_Year, m_Month, m_Day);
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		// 失敗は通信のリトライ窓に任せ、この窓は開いたまま
		if (!HTTP.PacketSuccession(packetNumber))
		{
			yield break;
		}

		// 確認と入力を閉じてから、登録後の処理 (購入上限の確認と購入)
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(2);
		yield return null;
		while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow())
		{
			yield return null;
		}
		if (m_OnRegistered != null)
		{
			m_OnRegistered();
		}
	}
}
