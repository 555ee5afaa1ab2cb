// 不足していた定義: API の応答一件を受けるコールバック (Connections.CallAPI / RequestEmpty)。失敗時は (default(T), true)。
public delegate void CallbackReceiveOneData<T>(T data, bool isError);
