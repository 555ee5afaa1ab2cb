/// <summary>
/// Inspector-configured API test entry that, when OnConnect fires, passes itself to the
/// HttpTestManager singleton if one exists.
/// </summary>
public class HttpTestURLNode : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	[UnityEngine.Multiline]
	public string m_ApiName = string.Empty;
	
	[UnityEngine.SerializeField]
	public string m_Url = string.Empty;

	[UnityEngine.SerializeField]
	[UnityEngine.Multiline]
	public string m_SendJson = string.Empty;

	public virtual void OnConnect()
	{
		if(HttpTestManager.IsExist)
		{
			HttpTestManager.GetInstance().Connect(this);
		}
	}
}
