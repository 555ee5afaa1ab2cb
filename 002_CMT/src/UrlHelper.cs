/*
 * Builds openable URLs from master-data values. Numbers are written with the invariant culture,
 * and the review domain replaces the normal one when HTTP reports a review app.
 */
using System.Globalization;

/// <summary>
/// マスターの URL を開ける形にする。"http(s)://" で始まらない URL はリソースのドメインの下とみなす。
/// id / category は URL の "{id}" / "{category}" に入れ、無ければクエリに足す。
/// </summary>
public static class UrlHelper
{
	public static string DefaultBind(string url)
	{
		if (string.IsNullOrEmpty(url)) return url;
		if (url.StartsWith("http://") || url.StartsWith("https://")) return url;
		// Example: "/img/a.png" becomes the resource domain + "/img/a.png"; leading slashes are
		// trimmed, so exactly one slash sits at the joint.
		return ResourceDomain() + "/" + url.TrimStart('/');
	}

	public static string DefaultBindWithId(string url, int id)
	{
		return BindParam(DefaultBind(url), "id", id);
	}

	public static string DefaultBindWithCategory(string url, int category)
	{
		return BindParam(DefaultBind(url), "category", category);
	}

	/// <summary>format の {0} にリソースのドメイン、{1} 以降に args を入れる</summary>
	public static string BindResourceDomainByFormat(string format, params object[] args)
	{
		object[] values = new object[(args != null ? args.Length : 0) + 1];
		values[0] = ResourceDomain();
		if (args != null) args.CopyTo(values, 1);
		return string.Format(CultureInfo.InvariantCulture, format, values);
	}

	private static string BindParam(string url, string name, int value)
	{
		if (url == null) return null;
		string text = value.ToString(CultureInfo.InvariantCulture);
		string mark = "{" + name + "}";
		if (url.Contains(mark)) return url.Replace(mark, text);
		// Example: "x?a=1" with id 7 gives "x?a=1&id=7", and "x/{id}" gives "x/7". A null URL
		// stays null, while an empty one becomes "?id=7".
		return url + (url.Contains("?") ? "&" : "?") + name + "=" + text;
	}

	private static string ResourceDomain()
	{
		bool review = HTTP.IsExist && HTTP.GetInstance().IsReviewApp;
		return review ? HTTP.REVIEW_RESOURCE_DOMAIN : HTTP.RESOURCE_DOMAIN;
	}
}
