/*
 * Records which bundle and asset supply a body part, built either from a livery or from explicit
 * names; both constructors mark the part as displayed.
 */
using UnityEngine;

using AssetBundles;

public class AvatarBundleInfo
{
	public string 	bundleName;
	public bool 	displayed;
	public string	assetName;
	public BodyPart	part;	
	
	public AvatarBundleInfo(AvatarLivery livery, BodyPart bodypart)
	{
		bundleName 	= livery.bundleName;
		assetName 	= livery.assetName;
		displayed 	= true;
		part 		= bodypart;
	}
	
	public AvatarBundleInfo(string bundle, string asset, BodyPart bodypart)
	{
		bundleName 	= bundle;
		assetName 	= asset;
		displayed 	= true;
		part		= bodypart;
	}
}
