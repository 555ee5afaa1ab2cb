// 不足していた定義: クライアントの種別をサーバーの (obj_kind, obj_id) の組にしたもの。ショップ商品を探すのに使う。
public class ClientServerEnumBinder
{
	public int obj_kind;
	public int obj_id;

	public ClientServerEnumBinder(ObjKind kind, int id)
	{
		obj_kind = (int)kind;
		obj_id = id;
	}
}
