/// <summary>
/// 演出プレハブのキャッシュに出し入れされる時、自分で表示を切り替えるオブジェクト
/// </summary>
public interface IPuzzleObjectCasheGroup
{
	// キャッシュに戻す時(非表示にする)
	void Push();
	// キャッシュから取り出す時(表示を戻す)
	void Pop();
}
