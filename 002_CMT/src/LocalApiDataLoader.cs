/*
 * Builds a full API response string from local text resources instead of a server. A fixed JSON
 * template is written into a builder once, then LoadApis replaces its "#" line with one
 * "name":body entry per requested API, joined by commas.
 */
using System;
using System.Text;

/// <summary>
/// Api data loader Using Local Resources.
/// </summary>
public class LocalApiDataLoader
{
	const string FolderPath		= "Data/ApiData/";
	const string ApiReturnFormat= @"""{0}"":{1}";

	private static string[] Template =
	{
		"{",
		"\"user_id\": 1,",
		"\"is_enable_version\": true,",
		"\"bundle_version\": \"1.0.0\",",
		"\"error_code\": 10000,",
		"\"error_message\": \"Request Processed Successfully.\",",
		"\"api_return\": {",
		"#",	// array
		"},",
		"\"retry\": 0,",
		"\"server_date_time\": \"2017-05-25 20:23:59\"",
		"}",
	};

	private StringBuilder m_ApiStringBuilder;

	public LocalApiDataLoader()
	{
		PrepareBuilder();
	}

	/// <summary>
	/// Prepares the builder.
	/// </summary>
	private void PrepareBuilder()
	{
		m_ApiStringBuilder	= new StringBuilder();
		// Header
		for(int i = 0, num = Template.Length; i < num; i++)
		{
			m_ApiStringBuilder.AppendLine(Template[i]);
		}
    }

	/// <summary>
	/// Loads the apis.
	/// </summary>
	/// <returns>The apis.</returns>
	/// <param name="apiTable">Api table.</param>
	public string LoadApis(params string[] apiTable)
	{
		StringBuilder bodyBuilder = new StringBuilder();
        for (int i = 0; i < apiTable.Length; i++)
		{
			bodyBuilder.Append(LoadLocalApiResponse(apiTable[i]));
			// Adds a comma after every entry but the last; for three APIs, after the first and
			// second.
			if( apiTable.Length - 1 - i > 0 )
			{
				bodyBuilder.AppendLine(",");
			}
        }
		Log.e(bodyBuilder.ToString());
		// The builder is filled only in the constructor, so the "#" placeholder exists only for
		// the first LoadApis call on an instance.
		m_ApiStringBuilder.Replace("#", bodyBuilder.ToString());
		bodyBuilder.Length = 0;

		return m_ApiStringBuilder.ToString();
	}

    /// <summary>
    /// .
    /// </summary>
    /// <returns>The local API response.</returns>
    /// <param name="api">API.</param>
    private string LoadLocalApiResponse(string api)
	{
		// Resources.Load takes a path under a Resources folder without file extension.
		var url = FolderPath + api;

		UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>( url );

		if( textAsset == null )
		{
			// A missing resource still yields a valid entry with an empty object, e.g. "user":{},
			// keeping the joined JSON well formed.
			return	string.Format(ApiReturnFormat, api, "{}");
		}
		return string.Format(ApiReturnFormat, api, textAsset.text.Trim());
	}
}
