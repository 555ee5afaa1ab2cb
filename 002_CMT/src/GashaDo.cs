/// <summary>
/// Entity gasha do.
/// </summary>
public class GashaDo
{
	/// <summary>
	/// The empty constructor keeps default creation available alongside the test constructor.
	/// </summary>
	public GashaDo()
	{
	}

	/// <summary>
	/// Constructor for Test
	/// </summary>
	/// <param name="chara_id">Chara identifier.</param>
	/// <param name="exist">Exist.</param>
	/// <param name="obj_id">Object identifier.</param>
	/// <param name="obj_kind">Object kind.</param>
	/// <param name="obj_value">Object value.</param>
	/// <param name="grow_skill_exp">Grow skill EXP.</param>
	/// <param name="skill_exp">Skill EXP.</param>
	/// <param name="skill_lv">Skill lv.</param>
	/// <param name="skill_lvup">Skilllv up.</param>
	/// <param name="skill_lvmax">Skill lvmax.</param>
	/// <param name="stock">Stock.</param>
	/// <param name="stock_up">Stock up.</param>
	/// <param name="skill_stock">Skill stock.</param>
	/// <param name="skill_max_stock">Skill max stock.</param>
	public GashaDo (
		int chara_id,
		int exist,
		int obj_id,
		int obj_kind,
		int obj_value,
		int grow_skill_exp,
		int skill_exp,
		int skill_lv,
		int skill_lvup,
		int skill_lvmax,
		int stock,
		int stock_up,
		int skill_stock,
		int skill_max_stock
	)
	{
		// Copies every parameter as given. Nothing is checked, so a test can build any state,
		// including inconsistent skill levels or stocks.
		this.chara_id = chara_id;
		this.exist = exist;
		this.obj_id = obj_id;
		this.obj_kind = obj_kind;
		this.obj_value = obj_value;
		this.grow_skill_exp = grow_skill_exp;
		this.skill_exp = skill_exp;
		this.skill_lv = skill_lv;
		this.skill_lvup = skill_lvup;
		this.skill_lvmax = skill_lvmax;
		this.stock = stock;
		this.stock_up = stock_up;
		this.skill_stock = skill_stock;
		this.skill_max_stock = skill_max_stock;
	}

	/// <summary>
	/// Each property matches one constructor parameter, one to one.
	/// </summary>
	public int chara_id { get; set; }
	public int exist { get; set; }
	public int obj_id { get; set; }
	public int obj_kind { get; set; }
	public int obj_value { get; set; }
	public int grow_skill_exp { get; set; }
	public int skill_exp { get; set; }
	public int skill_lv { get; set; }
	public int skill_lvup { get; set; }
	public int skill_lvmax { get; set; }
	public int stock { get; set; }
	public int stock_up { get; set; }
	public int skill_stock { get; set; }
	public int skill_max_stock { get; set; }
}
