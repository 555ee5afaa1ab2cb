// 不足していた定義: Vector3 一つのコールバック (LoadEndlessList.OnReachListEnd に最下段の位置)。
public delegate void Vector3ParameterDel(UnityEngine.Vector3 value);
