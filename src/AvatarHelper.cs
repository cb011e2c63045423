using UnityEngine;
using System.Collections.Generic;

// Place on avatar objects to cache references to them and get potentially used by other scripts
public class AvatarHelper : MonoBehaviour
{
	public SkinnedMeshRenderer 			headSmr;
    public SkinnedMeshRenderer			capeSmr;
	public SkinnedMeshRenderer 			bodySmr;
	public SkinnedMeshRenderer 			armsSmr;
    public SkinnedMeshRenderer 			beltSmr;
    public SkinnedMeshRenderer 			legsSmr;
	
	public List<SkinnedMeshRenderer> 	renderers = new List<SkinnedMeshRenderer>();
	
	public Transform 					gunAttach;
	public Transform 					currentGun;
	
	public Transform 					bustCamLocator;
	
	public Animator 					animator;
}
