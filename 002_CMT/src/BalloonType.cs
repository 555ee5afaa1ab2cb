/// <summary>
/// マップキャラクターの吹き出しの種類（マスタの balloon_type と、吹き出しバンドル balloon_{0:D2} の番号）
/// </summary>
public enum BalloonType
{
	Emotion = 1,	// 感情アイコン
	Text = 2,		// セリフ
}
