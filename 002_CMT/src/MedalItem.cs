// 不足していた定義: メダル (ユーザーアイテムの obj_id、40000 台)。交換メダルは 40002 (カードショップが GetUserItemNum(40002))、残る 40001 をヴィランズメダルにした。
public enum MedalItem
{
	Villains	= 40001,
	Exchange	= 40002,
}
