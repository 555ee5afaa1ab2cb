/*
 * Attribute for methods that stores the enum type whose values can be picked as the argument.
 */
using System;
using UnityEngine;

/// <summary>
/// イベントから呼ばれるメソッドの引数を enum で選べるようにする印。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute
{
	public readonly Type enumType;

	public EnumActionAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}
