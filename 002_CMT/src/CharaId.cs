// 不足していた定義: マップに置くキャラクターのID (StageCharacterLocationMasterData.chara_id、バンドル character/chara{id:D3})。
// 値は MapCharaController.Chara と同じ。
public enum CharaId
{
	Minnie	= 0,
	Mickey	= 1,
}
