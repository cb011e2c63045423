/*
 * Serializable pair naming an asset bundle and an asset inside it.
 */
using System;

[Serializable]
public class AvatarLivery
{
	public string bundleName;
	
	public string assetName;
}
