/*
 * Response contract: turn an API identifier plus JSON text into an unpacked object.
 */
using System;

public abstract class ResponseParam : Base.Object
{
	public abstract object Unpack(AppDefine.ApiDefine api, string json);
}
