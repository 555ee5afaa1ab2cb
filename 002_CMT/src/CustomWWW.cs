/// <summary>
/// ローカル通信結果格納用
/// </summary>
public class CustomWWW
{
	public string		error;
	/// <summary>
	/// Created up front, so downloadHandler.text can be set without a null check.
	/// </summary>
	public Handler		downloadHandler		= new Handler();

	/// <summary>
	/// .
	/// </summary>
	public class Handler
	{
		public string	text;
	}
}
