/*
 * Collects a character rig's bones by name into a fixed 22-slot array and copies local poses from
 * another rig with the same layout. GetBones searches one chain at a time from the "Reference"
 * node, so a missing bone leaves every slot below it null. TestBones then marks the rig ready, and
 * PlaceBones copies only when both rigs are ready.
 */
using UnityEngine;

public class RagDollDef	: MonoBehaviour
{
	public Transform reference, body, gun, gunParent;
	public bool ready;
	public Transform[] bones = new Transform[22];
	
	/// <summary>
	/// Depth-first search that checks the node itself before its children and returns the first
	/// match in that order, or null when trans is null or nothing matches.
	/// </summary>
	private Transform FindNode(Transform trans, string lookFor)
	{
		Transform parent = null;
		if (trans) 
		{
			if (trans.name == lookFor) 
			{
				parent = trans;
			}
			if (parent == null) 
			{
				for (int i = 0, l = trans.childCount; i < l; i++) 
				{
					parent = FindNode(trans.GetChild(i), lookFor);
					if (parent) break;
				}
			}
		}
		return parent;
	}

	public bool TestBones()
	{
		bool done = true;
		// The slot indices are fixed, so an array of any other length never counts as complete.
		if (bones.Length == 22) 
		{
			for (int i = 0, l = bones.Length; i < l; i++) 
			{
				// Slot 16, the "Hlpr_Root" gun node, is the only slot allowed to stay empty.
				if (bones[i] == null && i != 16) 
				{
					done = false;
					break;
				}
			}
		} 
		else 
		{
			done = false;
		}
		
		if(done)
		{
			// Only a full pass sets ready; this method never clears it.
			ready = true;
		}

		return done;
	}
	public void GetBones()
	{
		reference = FindNode(transform, "Reference");
		if (reference) 
		{
			bones[0] = FindNode(reference, "Bn_Hips");
			if (bones[0]) 
			{
				body = bones[0];
				bones[1] = FindNode(bones[0], "Bn_Spine_1");
				if (bones[1]) 
				{
					bones[4] = FindNode(bones[1], "Bn_Spine_2"); 
					if (bones[4]) 
					{
						bones[5] = FindNode(bones[4], "Bn_Spine_3");
						if (bones[5]) 
						{
							bones[6] = FindNode(bones[5], "Bn_Clavical_L");
							if (bones[6]) 
							{
								bones[9] = FindNode(bones[6], "Bn_Arm_L");
								if (bones[9]) 
								{
									bones[10] = FindNode(bones[9], "Bn_Forearm_L");
									if (bones[10]) 
									{
										bones[11] = FindNode(bones[10], "Bn_Hand_L");
									}
								}
							}
							
							bones[7] = FindNode(bones[5], "Bn_Clavical_R");
							if (bones[7]) 
							{
								bones[12] = FindNode(bones[7], "Bn_Arm_R");
								if (bones[12]) 
								{
									bones[13] = FindNode(bones[12], "Bn_Forearm_R");
									if (bones[13]) 
									{
										bones[14] = FindNode(bones[13], "Bn_Hand_R");
										if (bones[14]) 
										{
											bones[15] = FindNode(bones[14], "Hlpr_WeaponAttach_R");
											if (bones[15]) 
											{
												gunParent = bones[15];
												bones[16] = FindNode(bones[15], "Hlpr_Root");
												if (bones[16]) 
												{
													gun = bones[16];
												}
											}
										}
									}
								}
							}
							
							bones[8] = FindNode(bones[5], "Bn_Neck");
							if (bones[8]) 
							{
								bones[17] = FindNode(bones[8], "Bn_Head");
							}
						}
					}
				}
				
				
				// Thighs and legs are searched from the reference node rather than the hips, but
				// only after the hips were found.
				bones[2] = FindNode(reference, "Bn_Thigh_L");
				if (bones[2]) 
				{
					bones[18] = FindNode(bones[2], "Bn_Shin_L");
					if (bones[18]) 
					{
						bones[19] = FindNode(bones[18], "Bn_Foot_L");
					}
				}
				bones[3] = FindNode(reference, "Bn_Thigh_R");
				if (bones[3]) 
				{
					bones[20] = FindNode(bones[3], "Bn_Shin_R");
					if (bones[20]) 
					{
						bones[21] = FindNode(bones[20], "Bn_Foot_R");
					}
				}
			}
		}
	}
	
	public void PlaceBones(RagDollDef raginput)
	{
		// Both rigs must have passed TestBones; otherwise nothing is moved.
		if (raginput && ready && raginput.ready) 
		{
			reference.localPosition = raginput.reference.localPosition;
			reference.localRotation = raginput.reference.localRotation;
			for (int i = 0; i < bones.Length; i++) 
			{
				// Slots empty on either side are skipped, so an optional gun node missing on one
				// rig does no harm.
				if (bones[i] && raginput.bones[i]) 
				{
					bones[i].localPosition = raginput.bones[i].localPosition;
					bones[i].localRotation = raginput.bones[i].localRotation;
				}
			}
		}
	}
}
