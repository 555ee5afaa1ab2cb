/// <summary>
/// 演出・見た目データを差し替えデータで上書きできるもの(工場とアニメデータ一覧)
/// </summary>
public interface PuzzleAnimeOverrideDataInterface
{
	void SetOverrideData(object ovrData);
}
