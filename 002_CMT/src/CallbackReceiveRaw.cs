using System.Collections;

// 不足していた定義: API の応答をそのままの辞書で受けるコールバック (Connections.CallAPIRaw)。失敗時は (null, true)。
public delegate void CallbackReceiveRaw(IDictionary response, bool isError);
