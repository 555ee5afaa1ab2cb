/*
 * Singleton that turns a list of API identifiers plus optional per-API parameter dictionaries into
 * one batched HTTP request, and counts how many requests sent with a callback have not yet
 * reported back. Each fetch builds a request dictionary keyed by API name, a query string of the
 * form ?api0=...&api1=..., and a numeric key from ConvertApiHash. It then picks the no-auth path,
 * the master path or the default HTTP.Request overload. One StringBuilder is reused for query
 * strings, paths and error text, so each use starts from an emptied buffer. Raw responses go
 * through ResponseUnpack, which creates the matching ResponseParam and unpacks the response string
 * into it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;

/// <summary>
/// API取得Managerクラス
/// # ConnectManagerはAPI通信の機能を持ち
/// # DataManager系のクラスで管理するメモリに格納していき
/// # 各APIコンテンツでそれぞれのDataManagerクラスを参照することで必要なマスタ・ユーザデータを取得できるようにすれば良い
/// </summary>
public class ApiDataManager : SingletonMonoBehaviour<ApiDataManager>
{
    /// <summary>
    /// 通信リクエスト間隔
    /// </summary>
    public static readonly float CONNECTION_WAIT = 0.25f;

    //認証（セッション）が必要としないAPI(インストール時や管理者などからのリクエスト)
    static AppDefine.ApiDefine[] NoAuthApi = new AppDefine.ApiDefine[]
    {
        AppDefine.ApiDefine.empty,
        AppDefine.ApiDefine.user_init,
        AppDefine.ApiDefine.transfer_do,
        AppDefine.ApiDefine.greco_app_boot,
        AppDefine.ApiDefine.start_up,
    };

    /// <summary>
    /// An API listed here routes the batch to MstPath only when it is the last entry, and only if
    /// that entry is not also in NoAuthApi.
    /// </summary>
    static AppDefine.ApiDefine[] MstApi = new AppDefine.ApiDefine[]
    {
        AppDefine.ApiDefine.master_gasha_banner,
    };


    // 強制的にSkipするAPI
    // レビューアカウント関連
    static AppDefine.ApiDefine[] ForceSkipApi = new AppDefine.ApiDefine[]
    {
        AppDefine.ApiDefine.payment_apple,
        AppDefine.ApiDefine.payment_google,
        AppDefine.ApiDefine.puzzle_start,
        AppDefine.ApiDefine.transfer_do,
    };

    /// <summary>
	/// <see cref="bool"/>値でビジー状態かどうかを返します
	/// </summary>
    public bool IsBusy
    {
        // Stays true while any request sent with a callback has not yet raised that callback.
        get { return m_BusyCounter > 0; }
    }

    // 通信のビジー状態カウンタ.
    private int m_BusyCounter;

    // 文字列バッファー.
    StringBuilder m_StrBuilder;


    /// <summary>
	/// 通信中間フラグ開始
	/// </summary>
    private void StartBusy()
    {
        ++m_BusyCounter;
    }

    /// <summary>
    /// 通信中間フラグ終了
    /// </summary>
    private void EndBusy()
    {
        // Keeps the counter from going below zero, for example when a callback fires after
        // ResetBusy has already set it to 0.
        if (m_BusyCounter <= 0)
        {
            return;
        }

        --m_BusyCounter;
    }

    /// <summary>
    /// 中間フラグ初期化
    /// </summary>
    public void ResetBusy()
    {
        // Zeroes the counter without waiting for pending callbacks; later EndBusy calls then stop
        // at the zero guard.
        m_BusyCounter = 0;

        ApiConnectManager.AllClear();
    }
    
    
    /// <summary>
    /// リクエストパラメータ取得
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> RequestParam()
    {
        return new Dictionary<string, object>();
    }

    /// <summary>
    /// リクエストパラムス取得
    /// </summary>
    /// <returns></returns>
    public static List<IDictionary> RequestParams()
    {
        return new List<IDictionary>();
    }

    /// <summary>
    /// ApiTable用のハッシュを生成する
    /// </summary>
    /// <param name="apiTable"></param>
    /// <returns></returns>
    public static long ConvertApiHash(AppDefine.ApiDefine[] apiTable)
    {
        if (apiTable == null || apiTable.Length <= 0)
        {
            return 0;
        }

        long key = 0;

        for (int i = 0, max = apiTable.Length; i < max; ++i)
        {
            // Packs the table in base 1000 with the first entry most significant: values 3 then 12
            // give 3*1000+12 = 3012. An entry of 1000 or more spills into the next entry's digits.
            key *= 1000;
            key += (int)apiTable[i];
        }

        return key;
    }
    

    /// <summary>
    /// API呼び出し(リクエストは自分でDictionaryに突っ込む)
    /// </summary>
    /// <param name="requestParam"></param>
    /// <param name="callback"></param>
    /// <param name="apiTable"></param>
    /// <returns></returns>
    public int FetchApi_UseDicParam(IDictionary[] requestParam, OnHTTPRequestEvent callback, params AppDefine.ApiDefine[] apiTable)
    {
        // Returns -1 without sending when no API is given; the same -1 is returned when
        // HTTP.Request yields no packet.
        if (apiTable == null || apiTable.Length <= 0)
        {
            return -1;
        }

        // リクエスト用ディクショナリを生成します
        IDictionary req = Data.Utility.NewDictionary;

        bool noAuthFlag = false;
        bool mstFlag = false;
        bool forceSkipFlag = false;

        // The builder is shared with the path methods and the error log, so it is emptied before
        // the query string is started.
        ClearBuilder();
        m_StrBuilder.Append("?");

        // リクエスト用のQueryStringを作ります.
        for (int i = 0, i_max = apiTable.Length; i < i_max; i++)
        {
            // requestParam may be null, shorter than apiTable or contain nulls; each such position
            // gets an empty dictionary, so every API name is present as a key in the body.
            if (requestParam != null && i < requestParam.Count() && requestParam[i] != null)
            {
                req[apiTable[i].ToString()] = requestParam[i];
            }
            else
            {
                req[apiTable[i].ToString()] = Data.Utility.NewDictionary;
            }

            // These flags are overwritten on every pass, so only the last API in apiTable decides
            // which endpoint is used.
            noAuthFlag = NoAuthApi.Contains(apiTable[i]);
            mstFlag = MstApi.Contains(apiTable[i]);
            forceSkipFlag = ForceSkipApi.Contains(apiTable[i]);

            // For a two-entry table this yields ?api0=user_init&api1=start_up.
            m_StrBuilder.Append("api" + i + "=" + apiTable[i].ToString());
            if (i < i_max - 1)
            {
                m_StrBuilder.Append("&");
            }
        }

        HTTPPacket httpPacket = null;
        string qs = m_StrBuilder.ToString();
        // Emptying after taking qs matters, because NoAuthPath and MstPath append to this same
        // builder and return its whole content.
        ClearBuilder();

        // The no-auth route wins when the last API is in both lists. Both fixed paths pass true as
        // the last argument, while the default route passes forceSkipFlag.
        if (noAuthFlag)
        {
            httpPacket = HTTP.Request(NoAuthPath(), req, ConvertApiHash(apiTable), qs, null, callback, true);
            ClearBuilder();
        }
        else if (mstFlag)
        {
            httpPacket = HTTP.Request(MstPath(), req, ConvertApiHash(apiTable), qs, null, callback, true);
            ClearBuilder();
        }
        else
        {
            httpPacket = HTTP.Request(req, ConvertApiHash(apiTable), qs, null, callback, forceSkipFlag);
        }

        if (httpPacket == null)
        {
            return -1;
        }

        // Busy counting happens only when there is a callback. EndBusyCallback is chained onto the
        // packet's callback, so the counter drops whenever the packet raises it.
        if (callback != null)
        {
            StartBusy();
            httpPacket.callback += EndBusyCallback;
        }


        return httpPacket.packetNumber;
    }

    /// <summary>
    /// API呼び出し
    /// </summary>
    /// <param name="requestParam"></param>
    /// <param name="callback"></param>
    /// <param name="apiTable"></param>
    /// <returns></returns>
    public int FetchApi(IDictionary[] requestParam, OnHTTPRequestEvent callback, params AppDefine.ApiDefine[] apiTable)
    {
        if (apiTable == null || apiTable.Length <= 0)
        {
            return -1;
        }

        // リクエスト用ディクショナリを生成します
        IDictionary req = Data.Utility.NewDictionary;

        bool noAuthFlag = false;
        bool mstFlag = false;
        bool forceSkipFlag = false;

        ClearBuilder();
        m_StrBuilder.Append("?");

        // リクエスト用のQueryStringを作ります.
        for (int i = 0, i_max = apiTable.Length; i < i_max; i++)
        {
            // リクエストクラスを作る
            RequestParam reqClass = null;
            // Unlike FetchApi_UseDicParam, each supplied dictionary initialises a RequestParam
            // made for that API, and its Pack result is sent instead of the raw dictionary.
            if (requestParam != null && requestParam.Length > i && requestParam[i] != null)
            {
                reqClass = ApiParamBuilder.MakeRequestParam<RequestParam>(apiTable[i]);
                reqClass.Init(requestParam[i]);
            }

            if (reqClass != null)
            {
                req[apiTable[i].ToString()] = reqClass.Pack();
            }
            else
            {
                req[apiTable[i].ToString()] = Data.Utility.NewDictionary;
            }

            // As in FetchApi_UseDicParam, only the last API's list membership survives the loop.
            forceSkipFlag = ForceSkipApi.Contains(apiTable[i]);
            noAuthFlag = NoAuthApi.Contains(apiTable[i]);
            mstFlag = MstApi.Contains(apiTable[i]);

            m_StrBuilder.Append("api" + i + "=" + apiTable[i].ToString());
            if (i < i_max - 1)
            {
                m_StrBuilder.Append("&");
            }

            noAuthFlag = NoAuthApi.Contains(apiTable[i]);
        }

        HTTPPacket httpPacket = null;
        string qs = m_StrBuilder.ToString();
        ClearBuilder();

        if (noAuthFlag)
        {
            httpPacket = HTTP.Request(NoAuthPath(), req, ConvertApiHash(apiTable), qs, null, callback, true);
            ClearBuilder();
        }
        else if (mstFlag)
        {
            httpPacket = HTTP.Request(MstPath(), req, ConvertApiHash(apiTable), qs, null, callback, true);
            ClearBuilder();
        }
        else
        {
            httpPacket = HTTP.Request(req, ConvertApiHash(apiTable), qs, null, callback, forceSkipFlag);
        }

        if (httpPacket == null)
        {
            return -1;
        }

        if (callback != null)
        {
            StartBusy();
            httpPacket.callback += EndBusyCallback;
        }


        return httpPacket.packetNumber;
    }

    /// <summary>
    /// APIから帰ってきた結果を格納したパケット情報から各APIのリザルトパラメータクラスに渡す
    /// </summary>
    /// <param name="api"></param>
    /// <param name="packet"></param>
    public bool ResponseUnpack(AppDefine.ApiDefine api, HTTPPacket packet)
    {
        // Returns false only for a null packet. A failed unpack is logged and still returns true,
        // and the packet is left as it is.
        if (packet == null)
        {
            return false;
        }

        // UnPack処理(レスポンス結果をクラスに格納)は絶対に処理を飛ばしてはならないのでtry catchしてログを吐くだけにしてパケットは消さないでおく
        try
        {
            ResponseParam response = ApiParamBuilder.MakeResponseParam<ResponseParam>(api);
            // packet.response is cast to string, so a non-string response throws here and ends in
            // the logging branch.
            response.Unpack(api, (string)packet.response);
        }
        catch (Exception e)
        {
            // The builder may hold leftover text, so it is emptied before and after the message is
            // built.
            ClearBuilder();
            m_StrBuilder.Append("Unpack Error:");
            m_StrBuilder.Append(e.ToString());
            Log.e(m_StrBuilder.ToString());
            ClearBuilder();
        }

        return true;
    }



    /// <summary>
    /// 終了コールバック
    /// </summary>
    /// <param name="requestEvent"></param>
    /// <param name="packet"></param>
    void EndBusyCallback(HTTP_REQUEST_EVENT requestEvent, HTTPPacket packet)
    {
        // Its signature matches OnHTTPRequestEvent so it can be added to httpPacket.callback; the
        // event and packet arguments are ignored.
        EndBusy();
    }

    /// <summary>
    /// 認証が必要としないAPIのリクエストパス
    /// </summary>
    /// <returns></returns>
    string NoAuthPath()
    {

        // Relies on the caller having emptied m_StrBuilder. The host is chosen by a flag on the
        // HTTP instance, then /v1/ and init/exec are appended.
        if (HTTP.GetInstance().IsReviewApp)
        {
            m_StrBuilder.Append("https://review-server.example");
        }
        else
        {

            m_StrBuilder.Append("https://game-server.example");
            
        }

        m_StrBuilder.Append("/v1/");
        m_StrBuilder.Append("init/exec");
        return m_StrBuilder.ToString();
    }
    /// <summary>
    /// マスタ取得系のAPIのリクエストパス
    /// </summary>
    /// <returns></returns>
    string MstPath()
    {
        // Built the same way as NoAuthPath but ending in mst/exec; the builder must be empty on
        // entry.
        if (HTTP.GetInstance().IsReviewApp)
        {
            m_StrBuilder.Append("https://review-server.example");
        }
        else
        {

            m_StrBuilder.Append("https://game-server.example");

        }

        m_StrBuilder.Append("/v1/");
        m_StrBuilder.Append("mst/exec");
        return m_StrBuilder.ToString();
    }

    /// <summary>
    /// 文字列バッファーをクリアします.
    /// </summary>
    void ClearBuilder()
    {
        // The null check covers calls made before Initialize or after Release.
        if (m_StrBuilder != null)
        {
            m_StrBuilder.Length = 0;
        }
    }


    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Initialize()
    {
        // The builder exists only between Initialize and Release, and every method that appends to
        // it runs within that window.
        m_StrBuilder = new StringBuilder();
    }

    /// <summary>
    /// 開放処理.
    /// </summary>
    protected override void Release()
    {
        m_StrBuilder = null;
    }
}
