// 不足していた定義: ヴィランズの攻撃種別 (VillainsMasterData の attack_type)。VillainsAttackView の並びで 1 から。
namespace AppDefine
{
	/// <summary>
	/// Values start at 1 and nothing is 0, so default(VillainsAttackType) matches no named member.
	/// </summary>
	public enum VillainsAttackType
	{
		StonePlate1_1	= 1,
		StonePlate1_2	= 2,
		StonePlate1_3	= 3,
		StonePlate2_1	= 4,
		StonePlate2_2	= 5,
		StonePlate2_3	= 6,
		Lock_AllColor	= 7,
		Lock_Yellow		= 8,
		Lock_Red		= 9,
		Lock_Purple		= 10,
		Lock_Pink		= 11,
		Lock_Orange		= 12,
		Lock_Blue		= 13,
		Pond			= 14,
		PondArea		= 15,
		InoperablePiece	= 16,
		DeleteBomb		= 17,
		Shuffle			= 18,
	}
}
