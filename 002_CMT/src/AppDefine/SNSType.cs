// 不足していた定義: SNS 連携の種類 (sns_register / sns_remove の type)。
namespace AppDefine
{
	public enum SNSType
	{
		Facebook	= 1,
		Twitter		= 2,
		BNID		= 3,
	}
}
