/// <summary>
/// PointAdvPlayer.Play が返す再生リクエスト。再生が終わるまで playing が立ち、終わると finish が立つ。
/// </summary>
public class PointAdvPlayRequest
{
	public bool playing = false;
	public bool finish = false;
}
