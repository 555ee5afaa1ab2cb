/// <summary>
/// スキンロードパス
/// </summary>
public struct SkinLoadPath
{
	/// <summary>
	/// Each event type below maps to one of these fixed folders, except IP, whose folder includes
	/// the event id.
	/// </summary>
	private const string SKIN_TUTORIAL_PATH = "Prefabs/Skin/Tutorial";
	private const string SKIN_DEFAULT_PATH = "Prefabs/Skin/Default";
	/// <summary>
	/// The format pads the event id to four digits; for example, 7 becomes IP0007.
	/// </summary>
	private const string SKIN_IP_PATH = "Prefabs/Skin/IP{0:D4}";
	private const string SKIN_VILLAINS_PATH = "Prefabs/Skin/Villains";
	private const string SKIN_INFINITY_PATH = "Prefabs/Skin/Infinity";

	private string m_LoadPath;
	public string LoadPath { get { return m_LoadPath; } }

	private bool m_IsDefault;
	public bool IsDefault { get { return m_IsDefault; } }

	/// <summary>
	/// パスを生成
	/// </summary>
	public void InitPath()
	{
		// Reads the current event type and id from the stage selection singleton.
		m_LoadPath = null;
		SetPath(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
	}

	/// <summary>
	/// パスを生成
	/// </summary>
	public void InitPath(AppDefine.EventType eventType, int eventId)
	{
		m_LoadPath = null;
		SetPath(eventType, eventId);
	}

	/// <summary>
	/// IP, Villains, Tutorial and Infinity get their own folders. Every other event type falls back
	/// to the default folder, and that is the only case that sets IsDefault.
	/// </summary>
	private void SetPath(AppDefine.EventType eventType, int eventId)
	{
		m_IsDefault = false;
		if (eventType == AppDefine.EventType.IP)
		{
			m_LoadPath = string.Format(SKIN_IP_PATH, eventId);
		}
		else if (eventType == AppDefine.EventType.Villains)
		{
			m_LoadPath = SKIN_VILLAINS_PATH;
		}
		else if (eventType == AppDefine.EventType.Tutorial)
		{
			m_LoadPath = SKIN_TUTORIAL_PATH;
		}
		else if (eventType == AppDefine.EventType.Infinity)
		{
			m_LoadPath = SKIN_INFINITY_PATH;
		}
		else
		{
			m_LoadPath = SKIN_DEFAULT_PATH;
			m_IsDefault = true;
		}
	}
}
