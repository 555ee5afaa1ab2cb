/*
 * Holds the fixed Japanese texts shown to users for each failure kind: unexpected errors, lost
 * connection, timeout, failed download, bad data and ended events.
 */
using UnityEngine;

public class ErrorMessages {
		public const string NOREASON = "予期せぬエラーが発生しました";
		public const string NETWORK_CANT_REACH = "サーバーとの通信が切れました";
		public const string NETWORK_TIME_OUT = "タイムアウトしました";
		public const string ASSETBUNDLE_ERROR = "データダウンロードに失敗しました";
		public const string INVALID_JSON = "予期せぬデータを受信しました";
		public const string EVENT_OUTDATED = "イベントは終了しました\n通常パズルをはじめます";
		public const string EVENT_OUTOFDATE = "イベントは終了しました\nホームにもどります";
}
