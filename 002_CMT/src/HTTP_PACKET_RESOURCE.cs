// 不足していた定義: HTTPPacket が受け取る中身の種類 (HTTP.RequestOperation が応答の処理を選ぶ)。TEXT は API の JSON。
public enum HTTP_PACKET_RESOURCE
{
	TEXT,
	TEXTURE,
	ASSETBUNDLE,
	BINARY,
}
