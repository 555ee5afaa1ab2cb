/// <summary>
/// 交換後のカードデータ表示用データ
/// </summary>
public class ChangeCardData
{
	/// <summary>
	/// Summed across entries to choose the result layout.
	/// </summary>
	public int card_id;
	public int trade_num;
	public int shop_id;
}
