/*
 * Carries one pending avatar job of one of three kinds: skinning a livery's body part onto a
 * target renderer against a skeleton, a gun keyed by its root and animator, or a transition that
 * activates or deactivates. The loaded, initiated and skinned flags all start false.
 */
using UnityEngine;

public class AvatarPartRequest
{
	public SkinnedMeshRenderer	targetMesh				= null;
	public AvatarTransitionManager transition 				= null;
	
	public AvatarLivery		livery					= null;
	public BodyPart			bodyPart 				= BodyPart.Head;
	public GameObject 		reference 				= null;
	public GameObject 		skeleton 				= null;
	public Animator			animator				= null;
	
	public bool 			loaded 					= false;
	public bool 			initiated 				= false;
	public bool 			skinned 				= false;
	public bool				isGun					= false;
	public bool             isTransition            = false;
	public bool             activate                = false;
	
	public AvatarPartRequest(	SkinnedMeshRenderer renderer, AvatarLivery liv, 
								BodyPart part, GameObject skeletonRef)
	{
		targetMesh 	= renderer;
		livery		= liv;
		bodyPart	= part;
		
		initiated 	= false;
		loaded		= false;
		skinned		= false;
        skeleton 	= skeletonRef;
    }
    
    /// <summary>
    /// When gun is false, nothing is set and every field keeps its initializer.
    /// </summary>
    public AvatarPartRequest(bool gun, GameObject root, Animator anim)
    {
        if(gun)
        {
            animator     = anim;
            reference    = root;
            isGun        = true;
            initiated    = false;
            loaded       = false;
            skinned      = false;
        }
    }
    
    /// <summary>
    /// When isTrans is false, the request is left with default values and is not a transition.
    /// </summary>
    public AvatarPartRequest(bool isTrans, bool activ, AvatarTransitionManager transRef)
    {
		if(isTrans)
		{
            isTransition = true;
            activate     = activ;
			transition     = transRef;
		}
    }
}
