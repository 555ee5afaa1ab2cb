using UnityEngine;

/// <summary>
/// プロフィールのカード表示。プロフィールの持ち主 (フレンドのこともある) のカードなので、
/// スキルレベルは自分の所持カードからではなく、プロフィールのレベル (SetCardSkillLevel) を出す。
/// </summary>
public class ProfileCardViewer : CardIconViewer
{
	/// <summary>プロフィールのスキルレベル。0 以下なら未設定で、基底の値 (自分の所持カード) を出す</summary>
	private int m_ProfileSkillLevel = 0;

	/// <summary>
	/// スキルレベルを設定する。SetCardId より先に呼ぶと、そのカードの表示にも使われる。
	/// </summary>
	public void SetCardSkillLevel(int level)
	{
		m_ProfileSkillLevel = level;
		if (m_CardId > 0)
		{
			SetSkillLevel(level);
		}
	}

	protected override void SetSkillLevel(int level)
	{
		// カードなし (Reset の 0) のときは 0 のまま
		if (m_CardId > 0 && m_ProfileSkillLevel > 0)
		{
			level = m_ProfileSkillLevel;
		}
		base.SetSkillLevel(level);
	}
}
