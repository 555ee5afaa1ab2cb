/*
 * Tracks one HTTP request from creation to outcome, with its header, form data, response, retry
 * count, callback and coroutine. The status field drives every query property, and SetRetry moves
 * a failed packet to RETRY or CANCEL. DeserializeJson parses a string response into the dictionary
 * returned by GetJsonDict, so it must run after response is filled and before GetJsonDict is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTTPPacket {

	// HTTPPacketクラスの要素部分
	IDictionary jsonDict;

	public HTTP_PACKET_STATUS 				status;
	public Dictionary<string, string> 		header;
	public string 							error;
	public int								requestCount;
	public WWWForm 							postData;
	public object 							response;
	public HTTP_PACKET_RESOURCE 			resource;
	public string							urlOverride;// あれば URL を上書き（主に画像 DL から使う）
	public Coroutine						coroutine;	// 処理が完了したか確認するために必要
	public OnHTTPRequestEvent				callback;	// 処理が終わったら通知する先
	public int								packetNumber;
	public bool 							skipForce;
	public string							apiLog;

	/// <summary>
	/// All fields keep their default values; status is not set to CREATE here.
	/// </summary>
	public HTTPPacket() {
	}

	public HTTPPacket(WWWForm _postData, Dictionary<string, string> _header, OnHTTPRequestEvent _callback=null) {
		status		= HTTP_PACKET_STATUS.CREATE;
		header		= _header;
		error		= null;
		postData	= _postData;
		response	= null;
		urlOverride = null;
		resource 	= HTTP_PACKET_RESOURCE.TEXT;
		coroutine 	= null;
		callback	= _callback;
		requestCount= 0;
	}

	public bool isBusy {
		get {
			// Only SUCCEEDED, CANCEL and FORCE_CANCEL count as done, so TIMEOUT, ERROR and RETRY
			// still report busy.
			return ((status == HTTP_PACKET_STATUS.SUCCEEDED || status==HTTP_PACKET_STATUS.CANCEL || status==HTTP_PACKET_STATUS.FORCE_CANCEL ) ? false : true);
		}
	}

	public bool isError {
		get {
			return ((status == HTTP_PACKET_STATUS.TIMEOUT || status==HTTP_PACKET_STATUS.ERROR || status==HTTP_PACKET_STATUS.CANCEL || status==HTTP_PACKET_STATUS.FORCE_CANCEL) ? true : false);
		}
	}

	public bool isRetry{
		get {
			return ( status == HTTP_PACKET_STATUS.RETRY ? true : false );
		}
	}

	public bool isForced{
		get {
			return (status == HTTP_PACKET_STATUS.FORCE_CANCEL);
		}
	}

	public bool isSucceeded {
		get {
			return ( status == HTTP_PACKET_STATUS.SUCCEEDED ? true : false );
		}
	}

	public HTTP_REQUEST_EVENT requestStatus{
		get{
			// Any status but SUCCEEDED, including CREATE or RETRY, reports ERROR.
			return isSucceeded ? HTTP_REQUEST_EVENT.COMPLETE : HTTP_REQUEST_EVENT.ERROR;
		}
	}

	public bool SetRetry(bool retryEnable){
		// Returns false and leaves status unchanged for CREATE or SUCCEEDED; a FORCE_CANCEL packet
		// with retryEnable true becomes RETRY.
		if (status == HTTP_PACKET_STATUS.ERROR || status == HTTP_PACKET_STATUS.CANCEL || status == HTTP_PACKET_STATUS.RETRY || status == HTTP_PACKET_STATUS.TIMEOUT || status == HTTP_PACKET_STATUS.FORCE_CANCEL) {
			status = (retryEnable) ? HTTP_PACKET_STATUS.RETRY : HTTP_PACKET_STATUS.CANCEL;
			return true;
		}
		return false;
	}

	public IDictionary GetJsonDict(){
		return jsonDict;
	}
		
	public void DeserializeJson(){
		// When an error is set, jsonDict keeps whatever it held before.
		if( string.IsNullOrEmpty(error) == false ){
			return;
		}

		// response must hold a string here, or the cast throws.
		if( string.IsNullOrEmpty((string)response) == true ){
			return;
		}
		// Yields null when the top-level JSON value is not an object, such as an array.
		jsonDict = MiniJSON.Json.Deserialize((string)response) as IDictionary;
	}
}
