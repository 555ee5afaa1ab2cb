// 不足していた定義: 旧版の名前。HTTP は AppSystemManager.CurrentScene と比べる。起動直後 (最初のシーン確定前) は SceneId.None。
namespace AppDefine
{
	public static class SceneIndex
	{
		public const AppSystemManager.SceneId PRESPLASH = AppSystemManager.SceneId.None;
	}
}
