/// <summary>
/// スキルゲージを満タンにするアイテム。使うとすぐゲージが満タンになり、盤面がスキル駒を作る。
/// </summary>
public class PuzzleItemSkillMax : PuzzleItemBase
{
	public override ItemInfo.PuzzleItemIndex ItemKind { get { return ItemInfo.PuzzleItemIndex.SkillMax; } }

	/// <summary>
	/// ゲージが満タンの時、もうスキルを使えない時は使えない
	/// </summary>
	public override bool IsEnableUsed
	{
		get { return IsUsing || (base.IsEnableUsed && !SkillGauge.IsSkillFull && !SkillGauge.IsEnd); }
	}

	public override void Use(PuzzleItemButton trigger)
	{
		if (IsUsing)
		{
			return;
		}
		base.Use(trigger);
		// When the gauge is already full or ended, Finish runs at once, so the button is restored
		// without spending an item.
		if (SkillGauge.IsSkillFull || SkillGauge.IsEnd)
		{
			Finish();
			return;
		}
		SubItemCount((bool success) =>
		{
			if (success)
			{
				SkillGauge.ForceFull(false);
			}
			// Finish runs whether or not the item was in stock.
			Finish();
		});
	}
}
