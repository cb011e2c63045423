/*
 * Serializable pair of sizes; GetFontSize returns the PC value.
 */
using System;
using UnityEngine;

[Serializable]
public class FontSize
{

	public int PC;
	public int IPhone;

	public int GetFontSize()
	{
		return PC;
	}
}
