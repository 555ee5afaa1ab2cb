/*
 * Indexes special skills first by event id, then by card id, so quest code can fetch the skills a
 * card has in an event. SpecialSkillUsedInfo pairs one skill with a card and its level, and
 * resolves the effect value for that level. SkillGaugeData holds a clamped gauge reading for
 * level-up display. The manager is filled through AddData after ClearData, and is emptied again on
 * Initialize and Release.
 */
using System.Linq;
using System.Collections.Generic;
using AppDefine;

public class SpecialSkillManager : SingletonBase<SpecialSkillManager>
{
	protected override void Initialize()
	{
		this.ClearData();
	}

	public override void Release ()
	{
		this.ClearData();
		base.Release();
	}

	public void AddData(ServerSpecialSkillMasterData skill)
	{
		if(skill == null)
		{
			return;
		}

		int eventId = skill.event_id;
		// Rows with an event id or card id of zero or below are ignored, so they can never be
		// looked up.
		if(eventId <= 0)
		{
			return;
		}

		int cardId = skill.chara_id;
		if(cardId <= 0)
		{
			return;
		}

		if(!m_SkillDictionary.ContainsKey(eventId))
		{
			m_SkillDictionary.Add(eventId, new EventGroup());
		}

		m_SkillDictionary[eventId].Add(cardId, skill);
	}

	public void ClearData()
	{
		m_SkillDictionary.Clear();
	}

	public EventGroup GetEventSpecialSkillDatas(int eventId)
	{
		if(m_SkillDictionary.ContainsKey(eventId))
		{
			return m_SkillDictionary[eventId];
		}
		return null;
	}

	public List<ServerSpecialSkillMasterData> GetEventSpecialSkillDatasWithCard(int eventId, int cardId)
	{
		var lEvent = GetEventSpecialSkillDatas(eventId);
		if(lEvent == null)
		{
			return null;
		}
		return lEvent.GetSpecialSkillDatas(cardId);
	}

	/// <summary>
	/// Maps event id to the group of that event's skills. An event appears here only after a valid
	/// skill has been added for it.
	/// </summary>
	private Dictionary<int, EventGroup> m_SkillDictionary = new Dictionary<int, EventGroup>();

	/// <summary>
	/// イベントごとの情報を保持するクラス。
	/// </summary>
	public class EventGroup
	{
		public EventGroup ()
		{
			;
		}

		/// <summary>
		/// Maps card id to that card's skills. It stays null until the first Add, which is why
		/// GetSpecialSkillDatas checks for null.
		/// </summary>
		public Dictionary<int, List<ServerSpecialSkillMasterData>> m_Dict { get; private set; }
		
		public void Add(int cid, ServerSpecialSkillMasterData skill)
		{
			if(m_Dict == null)
			{
				m_Dict = new Dictionary<int, List<ServerSpecialSkillMasterData>>();
			}
			if(!m_Dict.ContainsKey(cid))
			{
				m_Dict.Add(cid, new List<ServerSpecialSkillMasterData>());
			}
			// ServerSpecialSkillMasterData shows no Equals override, so this check skips only the
			// same instance. Two distinct rows with equal fields are both kept.
			if(m_Dict[cid].Contains(skill))
			{
				//既にリストに入っていました。
				return;
			}
			m_Dict[cid].Add(skill);
		}
		/// <summary>
		/// 指定されたカードの情報を返します。
		/// </summary>
		/// <returns>
		/// 成功の場合はSpecialSkill情報リスト
		/// 失敗の場合 NULL
		/// </returns>
		/// <param name="cid">Cid.</param>
		public List<ServerSpecialSkillMasterData> GetSpecialSkillDatas(int cid)
		{
			if(cid <= 0)
			{
				return null;
			}
			if(m_Dict == null)
			{
				return null;
			}
			if(m_Dict.ContainsKey(cid))
			{
				return m_Dict[cid];
			}
			return null;
		}

		/// <summary>
		/// 指定されたカードの情報を所持しているかどうか
		/// </summary>
		/// <returns><c>true</c>, if special skill at was found, <c>false</c> otherwise.</returns>
		/// <param name="cid">カードのマスターID</param>
		public bool IsHaveSpecialSkill(int cid)
		{
			// True when the card has a list in this group. Add never leaves a list empty, so true
			// also means at least one skill.
			return !(GetSpecialSkillDatas(cid) == null);
		}
	}
}





/// <summary>
/// クエスト中に使用される、スペシャルスキル情報構造体。
/// </summary>
public struct SpecialSkillUsedInfo
{
	public SpecialSkillUsedInfo(int cardId, int cardLevel, ServerSpecialSkillMasterData skillData)
	{
		m_CardId		= cardId;
		m_CardLevel		= cardLevel;
		m_SkillData		= skillData;
		m_SkillEffectParams = null;
		if(m_SkillData != null){
			m_SkillEffectParams	= m_SkillData.ConvertJsonToValues();
			// Without per-level JSON, the single effect_value becomes a one-entry table, so every
			// level reads that same value.
			if(m_SkillEffectParams == null)
			{
				m_SkillEffectParams = new float[1];
				m_SkillEffectParams[0] = m_SkillData.effect_value;
			}
		}
	}

	private int m_CardId;
	private int m_CardLevel;
	private ServerSpecialSkillMasterData m_SkillData;
	private float[] m_SkillEffectParams;
	public int CardId { get { return m_CardId; } }
	public int CardLevel { get { return m_CardLevel; } }
	public ServerSpecialSkillMasterData SkillData { get { return m_SkillData; } }

	/// <summary>
	/// 現在のスキルレベルにおける、スキルの効果値を取得します。
	/// </summary>
	/// <returns>スキルレベルに対応した値。</returns>
	public float GetSkillParam()
	{
		if(m_SkillData        == null){ return 0.0f; }
		if(m_SkillEffectParams == null){ return 0.0f; }
		// Clamps the level into 1..Length before indexing. For example, with params [1.5, 2, 3],
		// level 0 reads 1.5 and level 5 reads 3. The clamped level is written back into this
		// struct copy.
		if(m_CardLevel <= 0) { m_CardLevel = 1; }
		if(m_CardLevel > m_SkillEffectParams.Length){ m_CardLevel = m_SkillEffectParams.Length; }
		return m_SkillEffectParams[m_CardLevel - 1];
	}

}

/// <summary>
/// スペシャルスキルゲージ情報構造体。
/// 用途：レベルアップ時のゲージ表示。
/// </summary>
public struct SkillGaugeData
{
	public SkillGaugeData(int level, float current, float max)
	{
		if(level <= 0){ level = 1; }
		m_NowSkillLevel = level;
		if(current <0.0f) { current = 0.0f; }
		m_GaugeCurrentValue = current;
		// Raising max to at least current keeps the gauge rate at or below 1.
		if(max < current){ max = current; }
		m_GaugeMaxValue = max;
	}

	private int   m_NowSkillLevel;
	private float m_GaugeCurrentValue;
	private float m_GaugeMaxValue;

	public int   GetLevel()        { return m_NowSkillLevel; }
	/// <summary>
	/// Stored values are scaled down by 100, so a current value of 30 reads as 0.3.
	/// </summary>
	public float GetCurrentValue() { return ((float)m_GaugeCurrentValue / 100.0f); }
	public float GetMaxValue()     { return ((float)m_GaugeMaxValue     / 100.0f); }
	public float GetGaugeRate()
	{
		// Max can only be 0 here, since max is never below current and current is at least 0. In
		// that case the gauge reads full. Otherwise, for example, 30 of 120 gives 0.25.
		if(m_GaugeMaxValue <= 0)
		{
			return 1.0f;
		}
		return (float)((float)m_GaugeCurrentValue / (float)m_GaugeMaxValue);
	}
}
