// 不足していた定義: 通信が終わったときの通知 (結果の種類, そのパケット)。HTTP.RequestOperation が最後に一度だけ呼ぶ。
public delegate void OnHTTPRequestEvent(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet);
