// 不足していた定義: ステージのキャラクター配置の種類 (StageCharacterLocationMasterData.kind)。
// Normal はステージごとの配置、Perfect はエリアをパーフェクトしたときの演出の配置。
public enum ProductionKind
{
	Normal	= 0,
	Perfect	= 1,
}
