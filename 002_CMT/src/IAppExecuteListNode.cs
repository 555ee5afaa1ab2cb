/// <summary>
/// AppExecuteList から毎回 Execute される要素。
/// </summary>
public interface IAppExecuteListNode : IAppListNode
{
	void Execute(float value);
}
