using System.Collections.Generic;

/// <summary>
/// Entity gasha banner data.
/// </summary>
public class GashaBannerData
{

	/// <summary>
	/// The empty constructor keeps default creation available alongside the test constructor.
	/// </summary>
	public GashaBannerData()
	{
	}

	#region Constructor for Test

	/// <summary>
	/// テスト用
	/// </summary>
	/// <param name="group_id">Group identifier.</param>
	/// <param name="num">Number.</param>
	/// <param name="icon">Icon.</param>
	/// <param name="text">Text.</param>
	/// <param name="image">Image.</param>
	/// <param name="from_data">From date.</param>
	/// <param name="to_data">To date.</param>
	public GashaBannerData(
		int group_id,
		int num,
		List<int> icon,
		List<string> text,
		string image,
		string from_data,
		string to_data)
	{
		// button_badge has no parameter and stays 0.
		this.group_id = group_id;
		this.num = num;
		this.icon = icon;
		this.text = text;
		this.image = image;
		// The parameters are named from_data and to_data but fill from_date and to_date.
		this.from_date = from_data;
		this.to_date = to_data;
	}

	#endregion

	public int group_id { get; set; }
	public int num { get; set; }
	public int button_badge { get; set; }
	public List<int> icon { get; set; }
	public List<string> text { get; set; }
	public string image { get; set; }
	public string from_date { get; set; }
	public string to_date { get; set; }
}
