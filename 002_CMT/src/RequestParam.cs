/*
 * Request parameter contract: initialise, optionally from a dictionary, then pack into an object.
 */
using System;
using System.Collections;

public abstract class RequestParam : Base.Object
{
	public abstract void Init();
	public abstract void Init(IDictionary initParam);
	public abstract object Pack();
}
