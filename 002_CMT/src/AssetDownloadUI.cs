/// <summary>
/// Download progress panel: a gauge set to a 0–100 range and a percentage label show the value
/// passed to UpdateProgress, and two texts swap to show whether the network is reachable. Showing
/// or hiding the panel resets it to 0% and to the reachable state.
/// </summary>
public class AssetDownloadUI : UnityEngine.MonoBehaviour 
{
	public FillImageGauge m_FillImageGauge;
	public UnityEngine.UI.Text m_Percentage;
	private string PERCENT_FORMAT = "{0:f1}%";

	private float m_CheckReachableTime = 0;

	public UnityEngine.UI.Text m_WifiText;
	public UnityEngine.UI.Text m_NoReachableText;

	public bool IsVisible
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	private void Awake()
	{
		if(m_FillImageGauge != null)
		{
			m_FillImageGauge.SetInit(0, 100);
		}

		InitReachable();
	}

	public void Init()
	{
		if(m_FillImageGauge != null)
		{
			m_FillImageGauge.SetInit(0, 100);
		}
	}

	public void Visible(bool flag)
	{
		if(IsVisible != flag)
		{
			Reset();
		}
		
		gameObject.SetActive(flag);
	}

	public void UpdateProgress(float progress)
	{
		if(m_Percentage != null)
		{
			// One decimal place, e.g. 37.5 shows as 37.5%.
			m_Percentage.text = string.Format(PERCENT_FORMAT, progress);
		}

		if(m_FillImageGauge != null)
		{
			m_FillImageGauge.SetValue(progress, false);
		}
	}

	private void Reset()
	{
		UpdateProgress(0);
		InitReachable();
	}

	private void InitReachable()
	{
		if(m_WifiText != null)
		{
			m_WifiText.enabled = true;
		}

		if(m_NoReachableText != null)
		{
			m_NoReachableText.enabled = false;
		}

		m_CheckReachableTime = 0;
	}

	public void SetReachable(bool isReachable)
	{
		// Ignored while hidden, so a hidden panel keeps the state it was reset to.
		if(!gameObject.activeSelf)
		{
			return;
		}

		if(m_WifiText != null)
		{
			m_WifiText.enabled = isReachable;
		}

		if(m_NoReachableText != null)
		{
			m_NoReachableText.enabled = !isReachable;
		}
	}
}
