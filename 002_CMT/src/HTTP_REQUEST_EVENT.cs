// 不足していた定義: 通信の結果としてコールバックへ渡す種類 (HTTPPacket.requestStatus)。成功は COMPLETE、それ以外は ERROR。
public enum HTTP_REQUEST_EVENT
{
	COMPLETE,
	ERROR,
}
