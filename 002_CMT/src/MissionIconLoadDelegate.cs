// 不足していた定義: MissionIconRequest.Request の完了通知 (成否, アイコン一覧)。
public delegate void MissionIconLoadDelegate(bool success, MissionIconList iconList);
