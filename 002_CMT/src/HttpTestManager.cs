/// <summary>
/// Scene test harness for API calls. Connect takes an HttpTestURLNode, refuses while any HTTP
/// packet is busy, and builds a payload keyed by the node's API name; OnResponse shows the reply
/// text in m_ResponseText. Names that match an AppDefine.ApiDefine member go through the request
/// and response params from ApiParamBuilder, while other names use the node's JSON as it is.
/// </summary>
public class HttpTestManager : SingletonMonoBehaviour<HttpTestManager>, IAppSceneSystemEventListener
{
	bool m_IsInitialized = false;
	
	[UnityEngine.SerializeField]
	UnityEngine.UI.Text m_ResponseText;
	
	HttpTestURLNode m_ConnectingNode;

	[UnityEngine.SerializeField]
	string m_BaseTestURL = "http://localhost/FM2/";

	protected override void Initialize()
	{
	}
	
	protected override void Release()
	{
	}
	
	protected void Update()
	{
		if(!m_IsInitialized)
		{
			return;
		}
	}

	public void Connect(HttpTestURLNode node)
	{
		if(HTTP.IsAnyPacketBusy())
		{
			Log.i("Other Connecting!!");
			
			return;
		}

		if(node == null)
		{
			SetResponseViewer("URLNode Data Unknown");
			return;
		}

		SetResponseViewer("Connecting : " + node.m_ApiName);

		m_ConnectingNode = node;

		OnHTTPRequestEvent callback = new OnHTTPRequestEvent(OnResponse);

		string api = node.m_ApiName;

		AppDefine.ApiDefine ApiDefineMyEnum = AppDefine.ApiDefine.none;
		
		// IsDefined with a string matches member names exactly, case included; unknown names stay
		// none and take the raw-JSON branch.
		if (System.Enum.IsDefined(typeof(AppDefine.ApiDefine), api))
		{
			ApiDefineMyEnum = (AppDefine.ApiDefine)System.Enum.Parse(typeof(AppDefine.ApiDefine), api);
		}

		System.Collections.IDictionary sendData = Data.Utility.NewDictionary;

		if (ApiDefineMyEnum != AppDefine.ApiDefine.none)
		{
			RequestParam requestParam = ApiParamBuilder.MakeRequestParam<RequestParam>(ApiDefineMyEnum);

			if (!string.IsNullOrEmpty(node.m_SendJson))
			{
				// The JSON must deserialize to an object, since an array or scalar fails the
				// dictionary cast.
				requestParam.Init((System.Collections.IDictionary)MiniJSON.Json.Deserialize(node.m_SendJson));
			}
			else
			{
				requestParam.Init();
			}
			
			sendData[api] = requestParam.Pack();
		}
		else
		{
			System.Collections.IDictionary senComData = Data.Utility.NewDictionary;

			if (!string.IsNullOrEmpty(node.m_SendJson))
			{
				senComData = (System.Collections.IDictionary)MiniJSON.Json.Deserialize(node.m_SendJson);
			}
			
			sendData[api] = senComData;
		}
	}

	public void OnResponse(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
	{
		if (packet == null)
		{
			m_ConnectingNode = null;
			SetResponseViewer("Error!!" + requestEvent);

			return;
		}

		if (requestEvent == HTTP_REQUEST_EVENT.COMPLETE)
		{
			// m_ConnectingNode must still be set here, since the API name is read from it.
			string api = m_ConnectingNode.m_ApiName;

			AppDefine.ApiDefine ApiDefineMyEnum = AppDefine.ApiDefine.none;
			
			if (System.Enum.IsDefined(typeof(AppDefine.ApiDefine), api))
			{
				ApiDefineMyEnum = (AppDefine.ApiDefine)System.Enum.Parse(typeof(AppDefine.ApiDefine), api);
			}

			if (ApiDefineMyEnum != AppDefine.ApiDefine.none)
			{
				ResponseParam responseParam = ApiParamBuilder.MakeResponseParam<ResponseParam>(ApiDefineMyEnum);

				responseParam.Unpack(ApiDefineMyEnum, (string)packet.response);
			}

			SetResponseViewer((string)packet.response);
		}
		else
		{
			SetResponseViewer("Error!!" + requestEvent);
		}

		m_ConnectingNode = null;
	}

	void SetResponseViewer(string text)
	{
		if(text == null)
		{
			text = string.Empty;
		}

		if(m_ResponseText != null)
		{
			m_ResponseText.text = text;
		}
	}


	public void OnQuitScene()
	{

	}

	public void OnStartScene()
	{
		// Update does nothing until this scene-start callback has run.
		m_IsInitialized = true;
	}

	public bool IsSceneInitialized()
	{
		return m_IsInitialized;
	}


	public void OnSuspend()
	{
	}
	
	public void OnResume()
	{
	}
	
	public bool OnClickBackButton()
	{
		return false;
	}
}
