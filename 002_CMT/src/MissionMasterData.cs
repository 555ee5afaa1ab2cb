// 不足していた定義: ミッションマスタの判定種別 (mission.check_1)。
// IP ステージのミッションは check_1 == 8 (EventInfoManager が ipstage_mission_list に残す条件) で、
// PuzzleClearWindow はその星累計の報酬だけをイベント報酬として拾う。
public class MissionMasterData
{
	public enum Check1
	{
		TOTAL_IP_STAR	= 8,	// IP ステージの星の累計
	}
}
