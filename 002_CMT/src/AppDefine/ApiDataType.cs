// 不足していた定義: PinbatchMasterData が AppDefine.ApiDataType.pinbatch と書くので、全体の ApiDataType へ回す。
namespace AppDefine
{
	public static class ApiDataType
	{
		public const global::ApiDataType pinbatch = global::ApiDataType.pinbatch;
	}
}
