/*
 * Builds the local notification announcing that hearts are fully refilled. The delay comes from
 * the server's life state when a user_info response is cached, otherwise from the locally saved
 * heart count and last recovery time. Leaving the delay at 0 makes LocalPushManager send nothing.
 */
using System.Collections.Generic;

/// <summary>
/// ハート全回復したらプッシュ通知
/// </summary>
public class LifeNotification : LocalPushBase
{
	public LifeNotification()
	{
	}
	
	/// <summary>
	/// サーバーからハートもらっているかどうか
	/// </summary>
	bool IsExistServerLifeData
	{
		get{ return SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info);}
	}

	/// <summary>
	/// ローカルからハートをもらっているかどうか
	/// </summary>
	bool IsExistLocalLifeData
	{
		get{ return !string.IsNullOrEmpty(SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetStringData((int)PlayerInfo.StrDataIndex.LastLifeRecoverDate)); }
	}
	
	public override LocalNotificationInfo MakeInfo(Dictionary<object, object> param)
	{
		// The same character is placed on both sides of the message.
		string emoji = char.ConvertFromUtf32(0x2764);

		LocalNotificationInfo info = base.MakeInfo( param );

		//メッセージを作る
		info.message = emoji + "ハートが全回復したよ" + emoji;

		return info;
	}
	
	public override LocalNotificationSetting MakeSetting(Dictionary<object, object> param)
	{
		LocalNotificationSetting setting = base.MakeSetting( param );
		
		//ハート情報もってない→ハートが回復する前後にアプリ落ちている場合
		LifeManager lifeMgr = SingletonMonoBehaviour<LifeManager>.GetInstance() ;
		int sec = LifeManager.LIFE_RECOVER_SECONDS;
		if(IsExistServerLifeData)
		{
			//フル回復済みはプッシュ通知は出さない
			if(!lifeMgr.IsRecover)
			{
				// Hearts are not recovering, so the delay is 0 and no notification goes out.
				setting.delaySecond = 0;
			}
			else
			{
				//AutoRecoverLifeで回復するのはハート1個のみ
				long heartTypeCnt = lifeMgr.AutoRecoverLife - lifeMgr.CurrentTotalLife - 1;
				setting.delaySecond = (long)(heartTypeCnt * sec + lifeMgr.TimerSeconds);
			}
		}
		else if (IsExistLocalLifeData)
		{
			int life = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetIntData((int)PlayerInfo.IntDataIndex.LifeNum);
			string lifeRecoverTime = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetStringData((int)PlayerInfo.StrDataIndex.LastLifeRecoverDate);
			System.DateTime finRecoverTime = DateUtils.GetDateTimeFromString(lifeRecoverTime);

			//アプリが落ちた時間を計算
			long addDeltaSec = DateUtils.GetElapsedSeconds(finRecoverTime, AppServerTimer.Instance.GetServerDate(), false );
			// A last recovery time in the future counts as no elapsed time.
			addDeltaSec = System.Math.Max( 0, addDeltaSec );

			life += (int)(addDeltaSec / sec);
			
			//フルでなければ
			if( life < lifeMgr.AutoRecoverLife )
			{
				//全回復までにかかる時間
				long recoverSec = lifeMgr.AutoRecoverLife - life - 1;
				// Example with a 300-second interval and cap 5: 1 heart and 700 s elapsed add 2
				// hearts, making 3, so (5 - 3 - 1) * 300 + (300 - 100) = 500 s. Reaching the cap
				// leaves the delay at 0.
				long second = recoverSec * sec + (sec - (addDeltaSec % sec));
				setting.delaySecond = second;
			}
		}
		return setting;
	}
}
