/// <summary>
/// growスキル情報
/// </summary>
public class GrowSubData
{
    public int chara_id { get; set; }
    public int before_skill_lv { get; set; }
    public int after_skill_lv { get; set; }
    public int before_skill_exp { get; set; }
    public int after_skill_exp { get; set; }
    public int skill_lvmax { get; set; }
    /// <summary>
    /// Before/after pairs hold one character's skill level and experience for a single grow step,
    /// with skill_lvmax as the level cap. The constructor gives each instance its own two new
    /// SkillGaugeData objects.
    /// </summary>
    public SkillGaugeData current_gauge;
    public SkillGaugeData end_gauge;
    public GrowSubData(int charaId, int beforeSkillLv, int afterSkillLv, int beforeSkillExp, int afterSkillExp, int skillLvmax)
    {
        chara_id = charaId;
        before_skill_lv = beforeSkillLv;
        after_skill_lv = afterSkillLv;
        before_skill_exp = beforeSkillExp;
        after_skill_exp = afterSkillExp;
        skill_lvmax = skillLvmax;
        current_gauge = new SkillGaugeData();
        end_gauge = new SkillGaugeData();
    }

}
