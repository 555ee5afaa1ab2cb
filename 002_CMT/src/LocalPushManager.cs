/*
 * Schedules and cancels local notifications by PushType. Sending maps the enum name to a class of
 * the same name, builds its content and schedule, and passes them to LocalNotificationUtil with
 * the enum's integer as ID, so cancelling by type reaches the same notification. On start and
 * resume every pending notification is cleared, and on suspend the life notification is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


/// <summary>
/// プッシュ通知管理クラス
/// </summary>
public class LocalPushManager : SingletonBase<LocalPushManager>
{
	/// <summary>
	/// プッシュ通知の種類
	/// </summary>
	public enum PushType
	{
		/// <summary>
		/// Begin and Max are bounds only; the real types lie between them, and send and cancel
		/// reject both bounds.
		/// </summary>
		Begin = 0,
		LifeNotification,
		Max,
	}
	
	public LocalPushManager()
	{
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Initialize()
	{
		RegisterForNotifications();
	}
	
	/// <summary>
	/// 通知がクリックされた辞典の処理再開
	/// </summary>
	public void RegisterForNotifications()
	{
	}
	
	public void UnRegisterForNotifications()
	{
	}
	
	/// <summary>
	/// プッシュ通知を送る
	/// </summary>
	public int SendNotification(PushType type, Dictionary<object, object> infoState=null, Dictionary<object, object> settingState=null)
	{
		//		通知をプッシュ通知オフにしてたらすぐ帰る
		if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetBoolData(AppDefine.PlayerDataKey.AcceptNotification)){	
			return -1;
		}
		
		if(PushType.Begin == type || type == PushType.Max)
		{
			return -1;
		}
		
		// typeに応じて処理を変更、プッシュを作成
		Type t = AppUtils.StringToType( type.ToString() );
		
		LocalPushBase push = System.Activator.CreateInstance( t ) as LocalPushBase;
		if( push == null )
		{
			return -1;
		}
		
		// プッシュからメッセージを作成、IDセット
		LocalNotificationInfo info = push.MakeInfo( infoState );
		info.SetID( (int)type );
		
		// プッシュから設定情報作成
		LocalNotificationSetting setting = push.MakeSetting( settingState );
		
		//既に固定値追加しているから0秒の場合は、0で処理抜ける
		
		if(setting.delaySecond < 1)
		{
			return -1;
		}
		
		// プッシュ送信
		return LocalNotificationUtil.SendNotification( info, setting );
	}
	
	//キャンセル処理
	public void CancelNotification( PushType type )
	{
		if( PushType.Begin == type || type == PushType.Max)
		{
			return;
		}
		
		LocalNotificationUtil.CancelNotification((int)type);
	}
	
	//すべてのプッシュをキャンセル
	public void CancelNotificationAll()
	{
		// Starts at 1 to skip Begin.
		for(int i = 1; i < (int)PushType.Max; i++){
			CancelNotification((PushType)i);
		}
	}
	
	/// <summary>
	/// アプリ起動時に登録されているプッシュ処理を削除
	/// </summary>
	public void OnAppStart()
	{
		CancelNotificationAll();
	}
	
	/// <summary>
	/// アプリが中断されたときの処理
	/// </summary>
	public void OnSuspend()
	{
		SendNotification( PushType.LifeNotification );
	}
	
	/// <summary>
	/// アプリが再開した時の処理
	/// </summary>
	public void OnResume()
	{
		CancelNotificationAll();
	}
}
