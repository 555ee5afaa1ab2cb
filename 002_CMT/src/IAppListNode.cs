/// <summary>
/// AppList に入る要素。リスト上の位置を自分で覚える (-1 はリストに無い)。
/// </summary>
public interface IAppListNode
{
	int GetListIndex();
	void SetListIndex(int index);
}
