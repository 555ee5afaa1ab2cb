/// <summary>
/// TUTORIAL_GUIDE　リクエストパラメータ検証
/// </summary>
public class TutorialGuideRequestParam : RequestPack
{
}
