/*
 * Marker attribute that carries a height for an inspector drawer to read.
 */
using UnityEngine;

/// <summary>
/// インスペクタで項目の前に区切り線を引く印 (高さ)。
/// </summary>
public class SeparatorAttribute : PropertyAttribute
{
	public readonly float height;

	public SeparatorAttribute(float height)
	{
		this.height = height;
	}
}
