/// <summary>
/// NEWS表示用のエンティティ
/// </summary>
public class News
{
    /// <summary>
    /// Category ids as they arrive in category_id.
    /// </summary>
    public const int CATEGORY_EVENT = 10; // イベントカテゴリー
    public const int CATEGORY_MAINTENANCE = 20;// メンテナンスのカテゴリ
    public const int CATEGORY_BANNER = 30; // ホーム下部のバナー

	/// <summary>
	/// These are type values; IsViewPopup and IsViewList read them.
	/// </summary>
	public const int VIEW_TYPE_INFO = 1;            // 情報取得 非表示
	public const int VIEW_TYPE_POPUP = 2;           // 値を取得。表示もする
	public const int VIEW_TYPE_BANNER = 3;          // バナー
	public const int VIEW_TYPE_POPUP_ONLY = 4;      // 別ウィンドウのみ表示する場合

    /// <summary>
    /// .
    /// </summary>
    public int id {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public int category_id {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public bool is_read {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public int width {
        get;
        set;
    }

    /// <summary>
    /// .
    /// </summary>
    public int height {
        get;
        set;
    }

    /// <summary>
    /// .
    /// </summary>
    public int type {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public bool IsViewPopup()
	{
		// POPUP shows in both popup and list, and POPUP_ONLY only as a popup. INFO shows only in
		// the list, and BANNER in neither.
		if ( type == VIEW_TYPE_POPUP || type == VIEW_TYPE_POPUP_ONLY ) 
		{
			return	true;
		}
		return	false;
	}

    /// <summary>
    /// .
    /// </summary>
    public bool IsViewList()
	{
		if ( type == VIEW_TYPE_INFO || type == VIEW_TYPE_POPUP ) 
		{
			return	true;
		}
		return	false;
	}

    /// <summary>
    /// .
    /// </summary>
    public int popup_type {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public string title {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public string url {
        get {
            // Built from the master news URL and id, not from the response.
            string url = UrlMasterData.Data.news;
            return UrlHelper.DefaultBindWithId(url, id);
        }
    }

    /// <summary>
    /// .
    /// </summary>
    public string article_url {
        get;
        set;
    }

    /// <summary>
    /// .
    /// </summary>
    public string banner_url {
        get{
			// Prefixes the resource domain to article_url.
			return UrlHelper.BindResourceDomainByFormat("{0}/{1}", article_url);
        }
    }

    /// <summary>
    /// .
    /// </summary>
    public string jump_url {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public string article {
		get;
		set;
	}

    /// <summary>
    /// .
    /// </summary>
    public string from_date {
		get;
		set;
	}
	
    /// <summary>
    /// .
    /// </summary>
    public string to_date {
		get;
		set;
	}
}
