/*
 * Sends the game's HTTP POST calls and turns each server reply into packet state, popups and scene
 * changes. The static Request overloads wrap a JSON body as a Base64 api_param form field and
 * attach App-Id/App-Token headers. They then store the HTTPPacket in packetList and start
 * RequestOperation. That coroutine repeats send, wait, response handling and a user-driven retry
 * until the packet's status is no longer ERROR, TIMEOUT or RETRY, then fires the packet's
 * callback. APIResponse maps ResponseHandler.Validate results onto the shared maintenance,
 * version-up and title-return flags, and m_IsReturnTitleError keeps a second title-return popup
 * from opening until it is cleared. Separate coroutines fetch master data and decide, through one
 * init call and a PlayerPrefs mark, whether IsReviewApp should point URLs at the alternate
 * domains.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using MiniJSON;

/// <summary>
/// Singleton that survives scene loads. The Request overloads, IsAnyPacketBusy, IsReturnTitleError
/// and AllClear return early when no instance exists.
/// </summary>
public class HTTP 
	: SingletonDontDestroyMonoBehaviour<HTTP>
{
	public const long API_SUCCESS_CODE	= 10000;
	/// <summary>
	/// Server error_code that makes a FORCE_TO_TITLE response wipe local data instead of showing
	/// the normal title alert; IsINVALID_UUID compares against it.
	/// </summary>
	public const long INVALID_UUID		= 21000;
	/// <summary>
	/// When GetStatus reads this error_code it also deletes all stored receipts, so any caller of
	/// GetStatus, including the retry popups, can trigger that.
	/// </summary>
	public const long TRANSACTION_ERROR = 50502;

	/// <summary>
	/// Base host for normal traffic; GetURLPath and MstPath use it while IsReviewApp is false,
	/// giving DOMAIN + "/v1/api/exec" for API calls.
	/// </summary>
	public const string DOMAIN = "https://game-api.example";
    public const string RESOURCE_DOMAIN = "https://game-res.example";
    /// <summary>
    /// Value written under CONNECTED_RELEASE_SERVER_KEY; IsConnectedReleaseServer only tests that
    /// the stored string is non-empty, so the value itself is never compared.
    /// </summary>
    public const string SAFETY_SERVER_KEY = "release";

	public const string REVIEW_DOMAIN = "https://review-api.example";
    public const string REVIEW_RESOURCE_DOMAIN = "https://review-res.example";
    /// <summary>
    /// Chooses REVIEW_DOMAIN over DOMAIN when URLs are built; SetupReviewEnvironment sets it to the
    /// inverse of the server's app_public_check flag.
    /// </summary>
    public bool IsReviewApp;

	public const string INIT_PATH = "init/exec";
	public const string MST_PATH = "mst/exec";
    public const string API_PATH = "api/exec";

	/// <summary>
	/// Name of the response header checked after each call. Only the exact value "1" sends the body
	/// through CryptographicProtection.ResponseDecode; any other or missing value keeps the text as
	/// received.
	/// </summary>
	private const string DECODE_KEY = "decode";

	/// <summary>
	/// Seconds RequestOperation waits after a packet enters RETRY before sending again.
	/// </summary>
	private const float RETRY_DELAY_TIME = 1f;

	/// <summary>
	/// Every packet started by Request(HTTPPacket) is appended and kept until AllClear; its index
	/// is the packetNumber used by PacketSuccession and PacketCanceled.
	/// </summary>
	private List<HTTPPacket> packetList = new List<HTTPPacket>();

	/// <summary>
	/// Used twice per send: cast to int for UnityWebRequest.timeout (15f gives 15 seconds) and
	/// added to Time.realtimeSinceStartup as the polling deadline.
	/// </summary>
	public float timeOut = 15f;

	/// <summary>
	/// When true, text responses without a request error are logged before parsing.
	/// </summary>
	public bool DumpResponse = false;

	/// <summary>
	/// Set by a MAINTENANCE response and cleared by NORMAL and VERSION_UPDATE responses.
	/// </summary>
	public bool MaintenanceMode = false;
	/// <summary>
	/// The partial flags and their detail texts come from SetupPartialMaintenance on NORMAL and
	/// ASSET_BUNDLE_UPDATE responses.
	/// </summary>
	public bool PurchaseMaintenanceMode = false;
	public bool GashaMaintenanceMode = false;
	public string MaintenanceDetail = string.Empty;
	public string PurchaseMaintenanceDetail = string.Empty;
	public string GashaMaintenanceDetail = string.Empty;
	/// <summary>
	/// Set on VERSION_UPDATE and cleared on NORMAL.
	/// </summary>
	public bool VersionUp = false;

	/// <summary>
	/// True from the moment OnRetryYes accepts a retry until the next pass of RequestOperation
	/// begins, so callers can see that a resend is pending.
	/// </summary>
	private bool isDelayRetryChecking = false;
	public bool IsRetryChecking { get { return isDelayRetryChecking; } }
	
	/// <summary>
	/// Reset on every parsed API response and set only for FORCE_TO_TITLE_DAILY_CHANGE, so it
	/// reflects the latest response alone.
	/// </summary>
	public bool IsForceToTitleDailyChange = false;

	/// <summary>
	/// Bounds-checks the index against packetList. After AllClear empties the list, earlier numbers
	/// are out of range and give false with an error log.
	/// </summary>
	public static bool PacketSuccession(int packetNumber){
		List<HTTPPacket> packetList = HTTP.GetInstance().packetList;

		if(packetNumber < 0 || packetNumber >= packetList.Count)
		{
			Log.e("Packet number is over list count!");
			return false;
		}

		return packetList[packetNumber].isSucceeded;
	}

	/// <summary>
	/// Same bounds rule as PacketSuccession, reporting the packet's isForced flag instead.
	/// </summary>
	public static bool PacketCanceled(int packetNumber){
		List<HTTPPacket> packetList = HTTP.GetInstance().packetList;
		
		if(packetNumber < 0 || packetNumber >= packetList.Count)
		{
			Log.e("Packet number is over list count!");
			return false;
		}
		
		return packetList[packetNumber].isForced;
	}

	/// <summary>
	/// Scans all stored packets, finished ones included, since packets stay listed until AllClear.
	/// </summary>
	public static bool IsAnyPacketBusy(){
		if(HTTP.IsExist == false) return false;

		List<HTTPPacket> packetList = HTTP.GetInstance().packetList;
		foreach(HTTPPacket packet in packetList)
		{
			if(packet.isBusy) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Guard shared by the title-return popups: set when one opens, so further alerts are
	/// suppressed until ClearTitleReturnFlag or the maintenance popup's close callback clears it.
	/// </summary>
	private bool m_IsReturnTitleError = false;

	public static bool IsReturnTitleError()
	{
		if(HTTP.IsExist == false)
			return false;
		return HTTP.instance.m_IsReturnTitleError;
	}

	/// <summary>
	/// Server time followed by the API hash zero-padded to 12 digits; for a time of 1000 and
	/// apiHash 42 the token is "1000" + "000000000042".
	/// </summary>
	private const string APP_TOKEN_FORMAT = "{0}{1:D12}";
	public static Dictionary<string, string> requestHeader(long apiHash = 0)
	{
		string appToken = string.Format(APP_TOKEN_FORMAT, DateUtils.GetUnixTime(AppServerTimer.Instance.GetServerDate(), true), apiHash);
		Log.i("requestHeader App-Token = " + appToken + "(apiHash=" + apiHash + ")");

	    return new Dictionary<string, string> {
			{ "App-Id", CryptographicProtection.EncryptAppId() },
	        { "App-Token", appToken }
		};
	}

	/// <summary>
	/// Base URL for API calls; RequestOperation appends packet.apiLog to it, giving DOMAIN +
	/// "/v1/api/exec" + apiLog.
	/// </summary>
	private string GetURLPath()
	{
        if (IsReviewApp)
		    return string.Format("{0}/v{1}/{2}", REVIEW_DOMAIN, 1, API_PATH);
		else
			return string.Format("{0}/v{1}/{2}", DOMAIN, 1, API_PATH);
	}

	/// <summary>
	/// Builds the default API packet. The body is the MiniJSON text of postData ("{}" when null),
	/// UTF-8 encoded and Base64'd into the single api_param form field. The header defaults to
	/// requestHeader(apiHash).
	/// </summary>
	public static HTTPPacket Request(object postData, long apiHash, string apiLog, Dictionary<string, string> header = null, OnHTTPRequestEvent callback = null, bool skipForceFlag = false)
	{
		if(HTTP.IsExist == false) return null;

		if(header == null) header = HTTP.requestHeader(apiHash);

		string json = "{}";
		if(postData != null)
		{
			json = Json.Serialize(postData);
			Log.i("<color=yellow>" + json + "</color>");
		}
		
		byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(json);
		string strBase64 = System.Convert.ToBase64String(byteArray);
		
		WWWForm form = new WWWForm();
		form.AddField("api_param", strBase64);

		return HTTP.Request(new HTTPPacket(form, header, callback){ skipForce = skipForceFlag, apiLog = apiLog });
	}

	/// <summary>
	/// Same encoding as the overload above, but the packet posts to resourceURL instead of the
	/// GetURLPath base; RequestOperation still appends apiLog to that URL.
	/// </summary>
	public static HTTPPacket Request(string resourceURL, object postData, long apiHash, string apiLog, Dictionary<string, string> header = null, OnHTTPRequestEvent callback = null, bool skipForceFlag = false)
	{
		if(HTTP.IsExist == false) return null;
		
		if(header == null) header = HTTP.requestHeader(apiHash);
		
		string json = "{}";
		if(postData != null)
		{
			json = Json.Serialize(postData);
			Log.i("<color=yellow>" + json + "</color>");
		}

		WWWForm form = new WWWForm();
		byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(json);
		string strBase64 = System.Convert.ToBase64String(byteArray);
		Log.i("<color=yellow>" + strBase64 + "</color>");
		form.AddField("api_param", strBase64);
		
		return HTTP.Request(new HTTPPacket(form, header, callback){ urlOverride = resourceURL, apiLog = apiLog, skipForce = skipForceFlag });
	}

	/// <summary>
	/// Resource download: empty form, a header built with apiHash 0 and no callback. The resource
	/// kind picks the download handler and the response coroutine in RequestOperation.
	/// </summary>
	public static HTTPPacket Request(string resourceURL, HTTP_PACKET_RESOURCE res)
	{
		if(HTTP.IsExist == false) return null;
		
		return HTTP.Request(new HTTPPacket(new WWWForm(), HTTP.requestHeader(), null){ urlOverride = resourceURL, resource = res });
	}
	
	/// <summary>
	/// StartCoroutine runs RequestOperation only up to its first yield (WaitForEndOfFrame), so the
	/// packet is listed and numbered before any request work happens.
	/// </summary>
	public static HTTPPacket Request(HTTPPacket packet)
	{
		if(HTTP.IsExist == false) return null;
		
		packet.coroutine = HTTP.GetInstance().StartCoroutine(HTTP.GetInstance().RequestOperation(packet));
		HTTP.GetInstance().packetList.Add(packet);
		packet.packetNumber = HTTP.GetInstance().packetList.Count - 1;

		return packet;
	}

    /// <summary>
    /// Empties the list only; coroutines already started keep running and still fire their
    /// callbacks.
    /// </summary>
    public static void AllClear()
    {
        if (HTTP.IsExist == false)
        {
            return;
        }

        HTTP.GetInstance().packetList.Clear();
    }
		
	/// <summary>
	/// Drives one packet to completion. Each pass blocks touch input, shows the connecting overlay,
	/// sends the request and lets a response coroutine set the status. It then waits while the
	/// status is ERROR or TIMEOUT and goes round again after RETRY_DELAY_TIME when the status is
	/// RETRY. Any other status ends the loop, and the callback gets packet.requestStatus.
	/// </summary>
	private IEnumerator RequestOperation(HTTPPacket packet)
	{
		yield return new WaitForEndOfFrame();

        do
        {
            // A new pass means the accepted retry has started, so the pending flag is dropped.
            isDelayRetryChecking = false;

            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOff();
            LoadingCanvas.SetVisible(LoadingCanvas.ViewType.Connecting, true);
            yield return new WaitForEndOfFrame();

            packet.status = HTTP_PACKET_STATUS.REQUEST;
            // Counts every send, retries included.
            ++packet.requestCount;

            // Real time is used so the deadline is unaffected by Time.timeScale.
            float limitTime = Time.realtimeSinceStartup + timeOut;

            // Each pass starts again from the base URL, so a resend asks for the same APIs.
            string url = GetURLPath();
	        // A non-empty urlOverride replaces the whole base URL, but apiLog is still appended to
	        // it.
	        bool isUrlOverride = !string.IsNullOrEmpty(packet.urlOverride); 
            if (isUrlOverride)
            {
                url = packet.urlOverride;
            }
            
            url += packet.apiLog;
            Log.i("<color=yellow>" + url + "</color>");
            Log.i("<color=yellow>" + packet.postData.ToString() + "</color>");
            AppendLog(url);

            // The using block disposes the request when it closes, so each response coroutine must
            // finish reading www inside it.
            using (UnityWebRequest www = UnityWebRequest.Post(url, packet.postData)) 
            {
                foreach (var param in packet.header)
                {
                    www.SetRequestHeader(param.Key, param.Value);
                }
                www.timeout = (int)timeOut;

                //resource settings
                if (packet.resource == HTTP_PACKET_RESOURCE.TEXTURE)
                {
                    // Text and binary packets keep the default handler from UnityWebRequest.Post;
                    // texture and asset bundle packets swap in typed handlers that TextureResponse
                    // and AssetBundleResponse cast back.
                    www.downloadHandler = new DownloadHandlerTexture();
                }
                else if (packet.resource == HTTP_PACKET_RESOURCE.ASSETBUNDLE)
                {
                    // Passing 0 as the CRC argument skips the CRC check on the downloaded bundle.
                    www.downloadHandler = new DownloadHandlerAssetBundle(url, 0);
                }

                //Networkに接続されてないことが解っていたら通信は行わない
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // No request is sent in this case. The packet is marked TIMEOUT and the retry
                    // popup opens directly, so the ERROR/TIMEOUT wait below holds until the user
                    // answers.
                    packet.error = "タイムアウトしました";
                    packet.status = HTTP_PACKET_STATUS.TIMEOUT;
                    PromptRetryOnly(packet, RESPONSE_STATE.FAIL_AND_RETRYABLE);
                }
                else
                {
                    yield return www.Send();
                    while (!www.isDone)
                    {
                        // Deadline hit: same TIMEOUT handling as the offline case but reported as
                        // NO_RESPONSE. Break leaves the loop before the request finishes, and the
                        // response is then not parsed.
                        if (limitTime < Time.realtimeSinceStartup)
                        {
                            packet.error = "タイムアウトしました";
                            packet.status = HTTP_PACKET_STATUS.TIMEOUT;
                            PromptRetryOnly(packet, RESPONSE_STATE.NO_RESPONSE);
                            break;
                        }
                        yield return((object)null);
                    }
                }

                // Input is re-enabled and the overlay is scheduled to hide after 0.5 s before any
                // response popup can open.
                SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOn();
                LoadingCanvas.SetDelayVisible(LoadingCanvas.ViewType.Connecting, false, 0.5f);

                // Timed-out passes skip parsing because their retry popup is already open.
                if(packet.status != HTTP_PACKET_STATUS.TIMEOUT)
                {
                    if(www.error != null)
                    {
                        Log.i("<color=red>Request Error: " + www.error + "</color>");
                    }
                    else if(this.DumpResponse)
                        Log.i("<color=red>Response: " + www.downloadHandler.text + "</color>");

                    // Each handler coroutine runs to completion before the using block disposes
                    // www; any unlisted kind falls through to APIResponse.
                    switch(packet.resource)
                    {
                        case HTTP_PACKET_RESOURCE.ASSETBUNDLE:
                            yield return StartCoroutine(AssetBundleResponse(www, packet));
                            break;

                        case HTTP_PACKET_RESOURCE.BINARY:
                            yield return StartCoroutine(ResourceResponse(www, packet));
                            break;
						
                        case HTTP_PACKET_RESOURCE.TEXTURE:
                            yield return StartCoroutine(TextureResponse(www, packet));
                            break;
						
                        default:
                        case HTTP_PACKET_RESOURCE.TEXT:
                            yield return StartCoroutine(APIResponse(www, packet));
                            break;
                    }
                }
            }

            //通信が完了しても、再送するかのレスポンスが返ってくるまで待たなければならない
            while(packet.status == HTTP_PACKET_STATUS.ERROR ||
                  packet.status == HTTP_PACKET_STATUS.TIMEOUT)
            {
                // Status changes come from outside this coroutine, through SetRetry in OnRetryYes,
                // OnRetryNo or the resource response handlers.
                yield return((object)null);
            }

            //再送指示が返ってきた時の待ち秒数
            if(packet.status == HTTP_PACKET_STATUS.RETRY)
            {
                // The delay applies only to a resend; any other exit status goes straight to the
                // callback.
                yield return new WaitForSeconds(RETRY_DELAY_TIME);
            }

        }while(packet.status == HTTP_PACKET_STATUS.RETRY);

        // Runs once, after the last pass, for success and cancellation alike.
        if(packet.callback != null)
        {
            packet.callback(packet.requestStatus, packet);
        }
	}

	/// <summary>
	/// Parses a text API reply and sets the packet's final or pending status. It starts from ERROR,
	/// so any branch that only opens a retry popup leaves the packet waiting in RequestOperation.
	/// </summary>
	private IEnumerator APIResponse(UnityWebRequest www, HTTPPacket packet)
	{
		packet.error = www.error;
		packet.status = HTTP_PACKET_STATUS.ERROR;
        
		string responseText = www.downloadHandler.text;
        Debug.Log(responseText);

        if (!string.IsNullOrEmpty(responseText))
        {
            string decodeHeader = www.GetResponseHeader(DECODE_KEY);

            if (decodeHeader != null && decodeHeader.Equals("1"))
            {
                responseText = CryptographicProtection.ResponseDecode(responseText);
            }
        }

		// The decoded text is stored before ResponseHandler is built from the packet, and
		// PromptRetry later reads its error_code.
		packet.response = responseText;

        ResponseHandler handler = new ResponseHandler(packet);
		RESPONSE_STATE state = handler.Validate();

		IsForceToTitleDailyChange = false;

		switch(state)
		{
			// NONE, NO_RESPONSE and INVALID_JSON use fixed client texts, while the two FAIL states
			// show the server's error_message.
			case RESPONSE_STATE.NONE:
				packet.error = "予期せぬエラーが発生しました";
				PromptRetry(packet, state);
				break;

			case RESPONSE_STATE.NO_RESPONSE:
				packet.error = "タイムアウトしました";
				PromptRetry(packet, state);
				break;
			
			case RESPONSE_STATE.INVALID_JSON:
				packet.error = "予期せぬデータを受信しました";
				PromptRetry(packet, state);
				break;
			
			case RESPONSE_STATE.FAIL_AND_RETRYABLE:
            // PromptRetry leaves out the retry prompt and passes false under key 5 for
            // FAIL_AND_RETRY_PROHIBITED.
            case RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED:
                packet.error = GetErrorMessage(responseText);
				PromptRetry(packet, state);
				break;
				
			case RESPONSE_STATE.MAINTENANCE:
				// detail[0] is the full-maintenance text; indexes 1 and 2 are read by
				// SetupPartialMaintenance.
				string[] detail = handler.GetMaintenanseDetail();
	            HTTP.GetInstance().MaintenanceMode = true;
				HTTP.GetInstance().MaintenanceDetail = detail[0];
				// FORCE_CANCEL is not ERROR, TIMEOUT or RETRY, so RequestOperation stops and fires
				// the callback while the popup is still up.
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
	         	// On the title scene only the maintenance popup is shown, and closing it clears
	         	// the guard; elsewhere AlertTitle sends the player back to title.
	         	if(AppSystemManager.GetInstance().IsTitle){
					MaintenancePopup(HTTP.GetInstance().MaintenanceDetail, () => {
						this.m_IsReturnTitleError = false;
					});
				}
				else
					AlertTitle(SystemTextManager.Keywords.msg_maintenance_to_title, false);
				break;
			
			case RESPONSE_STATE.VERSION_UPDATE:
	            // Passing false also clears every maintenance detail text.
	            ResetAllMaintenanceMode(false);
				HTTP.GetInstance().VersionUp = true;
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
				AlertTitle(SystemTextManager.Keywords.msg_app_update_to_title, false);
	            break;
				
			case RESPONSE_STATE.FORCE_TO_TITLE:
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
				// An error_code of INVALID_UUID (21000) clears local game data, and closing the
				// transfer window goes to title with a splash reset. Any other code gets the
				// generic force-title alert.
				if(IsINVALID_UUID(responseText)){
					SingletonMonoBehaviour<GamePlayData>.GetInstance().LocalDataClear();
					DataTransferWindow.ShowTransferCompelete(() => {
						this.m_IsResetSplashPlayedFlag = true;
						ClearTitleReturnFlag();
						AppSystemManager.GetInstance().ForceGoToTitle();
					});
				}
				else
					AlertForceTitle();
				break;

			case RESPONSE_STATE.FORCE_TO_TITLE_DAILY_CHANGE:
				IsForceToTitleDailyChange = true;
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
				// The server's error_message becomes the popup body; AlertForceTitleToDailyChange
				// turns its <br> tags into line breaks.
				packet.error = GetErrorMessage(responseText);
				AlertForceTitleToDailyChange(packet);
				break;

			// Duplicate responses end the packet quietly: no popup, but the callback still fires.
			case RESPONSE_STATE.NEGLECT_FOR_DUPLICATE:
				packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
				break;
			
			case RESPONSE_STATE.ASSET_BUNDLE_UPDATE:
				SetupPartialMaintenance(handler);
				// Update notices count as success on PRESPLASH, in puzzle scenes or for packets
				// sent with skipForce. Elsewhere the packet is cancelled, and the title alert also
				// asks for a splash reset.
				if(AppSystemManager.GetInstance().CurrentScene == AppDefine.SceneIndex.PRESPLASH || AppSystemManager.GetInstance().IsPuzzleScene())
				{
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else if(packet.skipForce)
				{
					packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				}
				else
				{
					packet.status = HTTP_PACKET_STATUS.FORCE_CANCEL;
					AlertTitle(SystemTextManager.Keywords.msg_asset_update_to_title, true);
				}
				break;
				
			case RESPONSE_STATE.NORMAL:
				SetupPartialMaintenance(handler);
                // A normal reply clears full maintenance and VersionUp, while the partial flags
                // take whatever the server sent.
                HTTP.GetInstance().MaintenanceMode = false;
                HTTP.GetInstance().VersionUp = false;
				packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
				break;
		}

		yield return null;
	}

	/// <summary>
	/// Copies the server's partial maintenance state: flag indexes 0 and 1 map to purchase and
	/// gasha, and detail indexes 1 and 2 to their texts.
	/// </summary>
	private void SetupPartialMaintenance(ResponseHandler handler)
	{
		bool[] partialModes;
		handler.FetchPartialMaintenanceModes(out partialModes);
		HTTP.GetInstance().PurchaseMaintenanceMode = partialModes[0];
		HTTP.GetInstance().GashaMaintenanceMode = partialModes[1];

		string[] detail = handler.GetMaintenanseDetail();
		HTTP.GetInstance().PurchaseMaintenanceDetail = detail[1];
		HTTP.GetInstance().GashaMaintenanceDetail = detail[2];
	}
		
	/// <summary>
	/// Clears the three flags; the detail texts are kept only when excludeDetail is true.
	/// </summary>
	private void ResetAllMaintenanceMode(bool excludeDetail = false)
	{
		HTTP.GetInstance().MaintenanceMode = false;
		HTTP.GetInstance().PurchaseMaintenanceMode = false;
		HTTP.GetInstance().GashaMaintenanceMode = false;
		
		// リトライポップアップ用に保存しておく
		if(excludeDetail) return;

		HTTP.GetInstance().MaintenanceDetail = string.Empty;
		HTTP.GetInstance().PurchaseMaintenanceDetail = string.Empty;
		HTTP.GetInstance().GashaMaintenanceDetail = string.Empty;
	}
	
	/// <summary>
	/// Binary download. On error the packet goes straight to ERROR and SetRetry(false) with no
	/// popup; otherwise the raw bytes become the response.
	/// </summary>
	private IEnumerator ResourceResponse(UnityWebRequest www, HTTPPacket packet)
	{
		packet.error = www.error;
		if(!string.IsNullOrEmpty(www.error)){
			packet.status = HTTP_PACKET_STATUS.ERROR;
			packet.SetRetry(false);
			yield break;
		}
		packet.response = www.downloadHandler.data;
		packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
	}
	
	/// <summary>
	/// Texture download with the same no-popup failure rule; the texture is read from the
	/// DownloadHandlerTexture set in RequestOperation.
	/// </summary>
	private IEnumerator TextureResponse(UnityWebRequest www, HTTPPacket packet)
	{
		packet.error = www.error;
		if(!string.IsNullOrEmpty(www.error)){
			packet.status = HTTP_PACKET_STATUS.ERROR;
			packet.SetRetry(false);
			yield break;
		}
		packet.response = ((DownloadHandlerTexture)www.downloadHandler).texture;
		packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
	}
	
	/// <summary>
	/// Unlike the other resource handlers, a failed bundle opens the retry popup with a fixed
	/// message, so the user can send it again.
	/// </summary>
	private IEnumerator AssetBundleResponse(UnityWebRequest www, HTTPPacket packet)
	{
		packet.error = www.error;
		if(!string.IsNullOrEmpty(www.error)){
			packet.status = HTTP_PACKET_STATUS.ERROR;
			packet.error = "データダウンロードに失敗しました";

			PromptRetry(packet, RESPONSE_STATE.FAIL_AND_RETRYABLE);
			yield break;
		}
		packet.response = ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
		packet.status = HTTP_PACKET_STATUS.SUCCEEDED;
	}

	private bool IsINVALID_UUID(string json)
	{
		return (INVALID_UUID == GetStatus(json));
	}

	/// <summary>
	/// Reads error_code from the reply JSON; empty text or text that does not parse gives 0, which
	/// callers treat as no code. MiniJSON parses integers as long, which the cast relies on. A code
	/// of TRANSACTION_ERROR (50502) also deletes all stored receipts.
	/// </summary>
	public static long GetStatus(string json)
	{
		if(string.IsNullOrEmpty(json)) return 0;

		IDictionary dic = (IDictionary)Json.Deserialize(json);
		if(dic == null) return 0;

		long ret = (long)dic["error_code"];
		if (ret == TRANSACTION_ERROR) {
			AltaviaBillingManager.GetInstance ().allReceiptDelete ();
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the server's error_message, or a fixed client message when the text is empty or does
	/// not parse.
	/// </summary>
	public static string GetErrorMessage(string json)
	{
		if(string.IsNullOrEmpty(json)) return "予期せぬエラーが発生しました";

		IDictionary dic = (IDictionary)Json.Deserialize(json);
		if(dic == null) return "予期せぬエラーが発生しました";

		string ret = (string)dic["error_message"];
		return ret;
	}

	/// <summary>
	/// Fills the shared TempInitParam with key 2 as the detail text and key 3 as the close
	/// callback; clearing first stops keys from an earlier popup carrying over.
	/// </summary>
	private void MaintenancePopup(string detail, System.Action cb){
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2,detail);
		PopupWindowManager.TempInitParam.Add(3, cb);

		PopupWindowManager.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.Maintenance ,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default
			); 
	}

    /// <summary>
    /// Common close action for title-return popups: releases the guard, and the splash flag if set,
    /// before switching scenes.
    /// </summary>
    private void OnAlertTitleEnd()
    {
        ClearTitleReturnFlag();
        AppSystemManager.GetInstance().ForceGoToTitle();
    }

    /// <summary>
    /// Set when the next return to title should also reset the splash; ClearTitleReturnFlag
    /// consumes it.
    /// </summary>
    private bool m_IsResetSplashPlayedFlag = false;

    /// <summary>
    /// Resets the splash state only when a reset was requested, then clears both flags so the next
    /// title-return alert can open.
    /// </summary>
    public void ClearTitleReturnFlag()
    {
        if (this.m_IsResetSplashPlayedFlag == true)
        {
            TitleOpeningObject.ResetSplashPlayedFlag();
        }
        this.m_IsReturnTitleError = false;
        this.m_IsResetSplashPlayedFlag = false;
    }

	/// <summary>
	/// The splash request is recorded before the guard check, so it is kept when another title
	/// popup is already showing; that popup's OnAlertTitleEnd still applies it.
	/// </summary>
	private void AlertTitle(SystemTextManager.Keywords body_keyword, bool isResetSplash) {
		if (isResetSplash) {
			this.m_IsResetSplashPlayedFlag = true;
		}

		if (this.m_IsReturnTitleError == true) return;
		this.m_IsReturnTitleError = true;

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.management_info));
		PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(body_keyword));
        PopupWindowManager.TempInitParam.Add(2, new System.Action(OnAlertTitleEnd));

		PopupWindowManager.GetInstance().OpenWithNewLayer(	
			PopupWindowManager.PopupKind.HttpOk ,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default
		); 
	}

	/// <summary>
	/// Like AlertTitle but with the http_error title and the fixed msg_to_title body, and never a
	/// splash reset.
	/// </summary>
	private void AlertForceTitle() {

		if (this.m_IsReturnTitleError == true) return;
		this.m_IsReturnTitleError = true;
		PopupWindowManager.TempInitParam.Clear ();
		PopupWindowManager.TempInitParam.Add (0, SystemTextManager.GetText (SystemTextManager.Keywords.http_error));
		PopupWindowManager.TempInitParam.Add (1, SystemTextManager.GetText (SystemTextManager.Keywords.msg_to_title));
		PopupWindowManager.TempInitParam.Add (2, new System.Action (OnAlertTitleEnd));
		PopupWindowManager.GetInstance ().OpenWithNewLayer (	PopupWindowManager.PopupKind.HttpOk ,	PopupWindowManager.TempInitParam,	PopupWindowManager.WindowBackType.Default	); 
	}

	/// <summary>
	/// Sets only the body (key 1) and the close action; key 0, the title, is left out.
	/// </summary>
	private void AlertForceTitleToDailyChange(HTTPPacket packet) {

		if (this.m_IsReturnTitleError == true) return;
		this.m_IsReturnTitleError = true;

		string message = packet.error.Replace("<br>", "\n");

		PopupWindowManager.TempInitParam.Clear ();
		PopupWindowManager.TempInitParam.Add (1, message);
		PopupWindowManager.TempInitParam.Add (2, new System.Action (OnAlertTitleEnd));
		PopupWindowManager.GetInstance ().OpenWithNewLayer (	PopupWindowManager.PopupKind.HttpOk ,	PopupWindowManager.TempInitParam,	PopupWindowManager.WindowBackType.Default	); 
	}

    /// <summary>
    /// 強制エラー終了遷移
    /// </summary>
    public void ForceAlertAndToTitle()
    {
        // The guard is checked first; the no-network wording is chosen only when the device
        // reports no reachability at call time.
        if (this.m_IsReturnTitleError == true) return;

        var msg = SystemTextManager.Keywords.msg_http_error_to_title;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            msg = SystemTextManager.Keywords.msg_http_error_net_to_title;
        }

        this.m_IsReturnTitleError = true;
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.management_info));
        PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(msg));
        PopupWindowManager.TempInitParam.Add(2, new System.Action(OnAlertTitleEnd));
        PopupWindowManager.GetInstance().OpenWithNewLayer(	PopupWindowManager.PopupKind.HttpOk ,	PopupWindowManager.TempInitParam,	PopupWindowManager.WindowBackType.Default	);
    }

	/// <summary>
	/// Opens the retry popup. Key 0 is the title, key 1 the message with &lt;br&gt; as newlines,
	/// keys 2 and 3 the accept and decline actions, key 4 the packet they receive, and key 5
	/// whether retry is allowed. A nonzero error_code is appended to the title, as in "…:50502".
	/// </summary>
	private void PromptRetry(HTTPPacket packet, RESPONSE_STATE state)
	{
		string title = SystemTextManager.GetText(SystemTextManager.Keywords.http_error);
		string msg = packet.error.Replace("<br>", "\n");
		if (state != RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED)
			msg += "\n" + SystemTextManager.GetText (SystemTextManager.Keywords.msg_retry);
		// A null response, as after an offline or timed-out pass, yields 0, so no code is shown.
		long code = GetStatus((string)packet.response);
		if(code != 0) title += ":" + code;

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, title);
		PopupWindowManager.TempInitParam.Add(1, msg);
		PopupWindowManager.TempInitParam.Add(2, new System.Action<HTTPPacket>(OnRetryYes));
		PopupWindowManager.TempInitParam.Add(3, new System.Action<HTTPPacket>(OnRetryNo));
		PopupWindowManager.TempInitParam.Add(5, state != RESPONSE_STATE.FAIL_AND_RETRY_PROHIBITED);
		PopupWindowManager.TempInitParam.Add(4, packet);
		
		PopupWindowManager.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.HttpRetry ,
			PopupWindowManager.TempInitParam ,
			PopupWindowManager.WindowBackType.Default
		); 
	}

	/// <summary>
	/// Retry popup with a single action: only OnRetryYes is supplied, under key 3, and key 5 is
	/// false.
	/// </summary>
	private void PromptRetryOnly(HTTPPacket packet, RESPONSE_STATE state)
	{
		string title = SystemTextManager.GetText(SystemTextManager.Keywords.http_error);
		string msg = packet.error.Replace("<br>", "\n");

		// Only the listed states add the retry prompt; any other state leaves the message bare.
		switch(state)
		{
			case RESPONSE_STATE.NONE:
			case RESPONSE_STATE.NO_RESPONSE:
			case RESPONSE_STATE.INVALID_JSON:
			case RESPONSE_STATE.FAIL_AND_RETRYABLE:
				msg += "\n" + SystemTextManager.GetText(SystemTextManager.Keywords.msg_retry);
				break;
			//套金の場合　再試行しない！
		}
		long code = GetStatus((string)packet.response);
		if(code != 0) title += ":" + code;

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, title);
		PopupWindowManager.TempInitParam.Add(1, msg);
		PopupWindowManager.TempInitParam.Add(3, new System.Action<HTTPPacket>(OnRetryYes));
		PopupWindowManager.TempInitParam.Add(5, false);
		PopupWindowManager.TempInitParam.Add(4, packet);

		PopupWindowManager.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.HttpRetry ,
			PopupWindowManager.TempInitParam ,
			PopupWindowManager.WindowBackType.Default
			); 
	}

	/// <summary>
	/// Closes one popup layer, marks a resend pending and calls SetRetry(true); a null packet only
	/// closes the popup.
	/// </summary>
	private void OnRetryYes(HTTPPacket packet)
	{
		isDelayRetryChecking = true;
		PopupWindowManager.GetInstance().PopWindow(1);
		if(packet == null) return;
		packet.SetRetry(true);
	}

	/// <summary>
	/// Declining closes the popup and calls SetRetry(false) without touching isDelayRetryChecking.
	/// </summary>
	private void OnRetryNo(HTTPPacket packet)
	{
		PopupWindowManager.GetInstance().PopWindow(1);
		if(packet == null) return;
		packet.SetRetry(false);
	}

	/// <summary>
	/// Plain OK popup for lost connectivity; onOk runs after the popup layer is popped and may be
	/// null.
	/// </summary>
	public void PromptNotReachable(System.Action onOk)
	{
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.http_error));
		PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_http_error_net));
		PopupWindowManager.TempInitParam.Add(2, new System.Action(() => {
			PopupWindowManager.GetInstance().PopWindow(1);
			if(onOk != null) onOk();
		}));
		PopupWindowManager.GetInstance().OpenWithNewLayer(	PopupWindowManager.PopupKind.HttpOk ,	PopupWindowManager.TempInitParam,	PopupWindowManager.WindowBackType.Default	);
	}

    /// <summary>
    /// Fetches one master-data API outside packetList: no overlay, no retry popup and no callback.
    /// A request error ends it with only a log line; otherwise the (decoded) text is passed to
    /// ApiDataManager.ResponseUnpack.
    /// </summary>
    public IEnumerator MstApi(AppDefine.ApiDefine api)
    {
        var packet = PrepareMstPacket(api);
        int retryCount = 0;
        int maxRetry = 3;
        while (retryCount++ < maxRetry)
        {
            using (UnityWebRequest www = UnityWebRequest.Post(packet.urlOverride, packet.postData))
            {
                www.timeout = (int)timeOut;
                foreach (var param in packet.header)
                {
                    www.SetRequestHeader(param.Key, param.Value);
                }

                float limitTime = Time.realtimeSinceStartup + timeOut;

                yield return www.Send();
                while (!www.isDone)
                {
                    if (limitTime < Time.realtimeSinceStartup)
                    {
                        Debug.LogError("Review TimeOut!Retry:" + retryCount);
                        break;
                    }
                    yield return((object)null);
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    Log.i("<color=red>Review Request Error: " + www.error + "</color>");
                    yield break;
                }

                string responseText = www.downloadHandler.text;
                // An empty body leaves packet.response unset, yet ResponseUnpack is still called.
                if (!string.IsNullOrEmpty(responseText))
                {
                    string decodeHeader = www.GetResponseHeader(DECODE_KEY);

                    if (decodeHeader != null && decodeHeader.Equals("1"))
                    {
                        responseText = CryptographicProtection.ResponseDecode(responseText);
                    }
                    packet.response = responseText;
                }

                Log.i("<color=red>Response: " + packet.response + "</color>");
                SingletonMonoBehaviour<ApiDataManager>.GetInstance().ResponseUnpack(api, packet);
                yield break;
            }
        }
    }

    /// <summary>
    /// Static, so it holds for the whole run; it is set only after a server reply has been read.
    /// </summary>
    private static bool m_IsCheckedValidateReviewStatus = false;

    /// <summary>
    /// レビュー専用サーバ、適用を検証
    /// 一度検証を通過したら再検証は行われない
    /// 検証成功したらリリースサーバへ紐付ける
    /// </summary>
    public IEnumerator ValidateReviewStatus(System.Action onDone)
    {
        // An earlier success in this run or a saved PlayerPrefs mark skips the network call;
        // onDone is called on every exit path.
        if (m_IsCheckedValidateReviewStatus == true)
        {
            Log.i("<color=green>ValidateReviewStatus Is CheckEnd</color>");
            if (onDone != null)
            {
                onDone();
            }

            yield break;
        }

        if (IsConnectedReleaseServer() == true)
        {
            Log.i("<color=green>Connected ReleaseServer And NoReview</color>");
            if (onDone != null)
            {
                onDone();
            }

            yield break;
        }

        var packet = PrepareReviewCheckPacket();
		int retryCount = 0;
		int maxRetry = 3;
        // This timeout (10 seconds) bounds the UnityWebRequest itself, while the polling deadline
        // below uses the timeOut field.
        int timeout = 10;
		while (retryCount++ < maxRetry) {

	        using (UnityWebRequest www = UnityWebRequest.Post(packet.urlOverride, packet.postData))
	        {
	            www.timeout = timeout;
	            foreach (var param in packet.header)
	            {
	                www.SetRequestHeader(param.Key, param.Value);
	            }

                float limitTime = Time.realtimeSinceStartup + timeOut;

                yield return www.Send();
                while (!www.isDone)
                {
                    if (limitTime < Time.realtimeSinceStartup)
                    {
                        Debug.LogError("Review TimeOut!Retry:" + retryCount);
                        break;
                    }
                    yield return((object)null);
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    Log.i("<color=red>Review Request Error: " + www.error + "</color>");
                    break;
                }

                string responseText = www.downloadHandler.text;
                if (!string.IsNullOrEmpty(responseText))
                {
                    string decodeHeader = www.GetResponseHeader(DECODE_KEY);

                    if (decodeHeader != null && decodeHeader.Equals("1"))
                    {
                        responseText = CryptographicProtection.ResponseDecode(responseText);
                    }
                }

                Log.i("<color=green>Response: " + responseText + "</color>");
                // May flip IsReviewApp; a body without api_return.app_public_check leaves it
                // unchanged.
                SetupReviewEnvironment(responseText);
            }
            
            // Only a release-side result is saved to PlayerPrefs, so a build kept on the alternate
            // domains is checked again on the next launch.
            if (!this.IsReviewApp)
            {
                SaveConnectedReleaseServer();
            }

            m_IsCheckedValidateReviewStatus = true;

            if (onDone != null)
            {
                onDone();
            }

            yield break;
        }

        // Reached after a request error: the device is marked as on the release server, so later
        // runs skip the check, and IsReviewApp stays as it was.
        SaveConnectedReleaseServer();

        if (onDone != null)
        {
            onDone();
        }

        yield break;
    }

    /// <summary>
    /// The body is {"&lt;ApiName&gt;":{}}, for example {"Foo":{}} for an enum value Foo,
    /// Base64-encoded into api_param. The App-Token carries the enum's numeric value as apiHash.
    /// </summary>
    private HTTPPacket PrepareMstPacket(AppDefine.ApiDefine api)
    {
        string url = MstPath(api);
        var header = requestHeader((int)api);

        var api_params = Data.Utility.NewDictionary;
        api_params[api.ToString()] = Data.Utility.NewDictionary;
        string json = MiniJSON.Json.Serialize(api_params);
        Log.i("<color=green>" + json + "</color>");

        byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(json);
        string strBase64 = System.Convert.ToBase64String(byteArray);

        WWWForm form = new WWWForm();
        form.AddField("api_param", strBase64);

        return new HTTPPacket(form, header, _callback: null)
        {
            urlOverride = url,
        };
    }

    /// <summary>
    /// Builds DOMAIN or REVIEW_DOMAIN + "/v1/mst/exec?api0=" + the enum name, for example ending
    /// "api0=Foo".
    /// </summary>
    private string MstPath(AppDefine.ApiDefine api)
    {
        StringBuilder paths = new StringBuilder();
        if (this.IsReviewApp)
        {
            paths.Append(HTTP.REVIEW_DOMAIN);
        }
        else
        {
            paths.Append(HTTP.DOMAIN);
        }
        paths.Append("/v1/");
        paths.Append(HTTP.MST_PATH);
        paths.Append("?");
        paths.Append("api");
        paths.Append(0);
        paths.Append("=");
        paths.Append(api.ToString());
        Log.i("<color=green>" + paths.ToString() + "</color>");
        return paths.ToString();
    }

    /// <summary>
    /// Always targets the fixed init/exec URL whatever IsReviewApp says. It uses apiHash 9999, so
    /// the token ends "000000009999", and the body
    /// {"app_public_check":{"app_ver":&lt;version&gt;}}.
    /// </summary>
    private HTTPPacket PrepareReviewCheckPacket()
    {
        string url = "https://game-api.example/v1/init/exec";
        var header = requestHeader(9999);

        var api_params = new Dictionary<string, object>();
        var body = new Dictionary<string, object>();
        body.Add("app_ver", CryptographicProtection.GetApplicationVersion());
        api_params.Add("app_public_check", body);
        string json = MiniJSON.Json.Serialize(api_params);

        byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(json);
        string strBase64 = System.Convert.ToBase64String(byteArray);

        WWWForm form = new WWWForm();
        form.AddField("api_param", strBase64);

        return new HTTPPacket(form, header, _callback: null) { urlOverride = url };
    }

    private const string CONNECTED_RELEASE_SERVER_KEY = "is_connected_release_server";

    /// <summary>
    /// Any non-empty stored string counts as connected.
    /// </summary>
    private bool IsConnectedReleaseServer()
    {
        string key = PlayerPrefs.GetString(CONNECTED_RELEASE_SERVER_KEY, string.Empty);
        return !string.IsNullOrEmpty(key);
    }

    /// <summary>
    /// Writes at most once and calls PlayerPrefs.Save at once, so the mark persists even if the app
    /// exits without a normal shutdown.
    /// </summary>
    private void SaveConnectedReleaseServer()
    {
        if (this.IsConnectedReleaseServer() == true) return;

        Log.i("<color=green>SaveConnectedReleaseServer</color>");
        PlayerPrefs.SetString(CONNECTED_RELEASE_SERVER_KEY, SAFETY_SERVER_KEY);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Expects {"api_return":{"app_public_check":bool}}, where true gives IsReviewApp false. Any
    /// parse or cast exception is swallowed, leaving IsReviewApp as before.
    /// </summary>
    private void SetupReviewEnvironment(string json)
    {

		try {
	        var dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
	        if (dict != null && dict.ContainsKey("api_return"))
	        {
	            var apiReturn = (Dictionary<string, object>)dict["api_return"];
	            if (apiReturn != null && apiReturn.ContainsKey("app_public_check"))
	            {
	                bool appPublicCheck = (bool)apiReturn["app_public_check"];
	                HTTP.GetInstance().IsReviewApp = !appPublicCheck;
	            }
	        }
		} catch(System.Exception) {
		}
    }

	private const string HTTP_API_LOG = "APILOG.obj";

	/// <summary>
	/// Removes the stored API log file through NewsUtil, and only when it exists.
	/// </summary>
	public static void DeleteLog()
	{
		if(!NewsUtil.IsDataExists(HTTP_API_LOG))
			return;

		NewsUtil.DeleteDataFile(HTTP_API_LOG);
	}

	public static void SendLog()
	{
	}

	public static void AppendLog(string log)
	{
	}
}
