using System.Collections.Generic;

// 不足していた定義: API の応答リストを受けるコールバック (Connections.CallAPI など)。失敗時は (null, true)。
public delegate void CallbackReceiveList<T>(List<T> list, bool isError);
