/*
 * Copies a reference transform's local position, rotation and scale onto a crate root, choosing
 * the reference by aspect ratio.
 */
using UnityEngine;

public class CratePrefabOffset : MonoBehaviour {

	public Transform iphoneOffset;
	public Transform ipadOffset;

	public void OffsetRoot(Transform root, Transform crateTransform) {
		Transform useTransform = iphoneOffset;
		// The iPhone offset is used unless the screen is 4:3 and an iPad offset exists.
		if (FlowManager.is43AspectRatio && ipadOffset != null) {
			useTransform = ipadOffset;
		}

		root.localPosition = useTransform.localPosition;
		root.localRotation = useTransform.localRotation;
		root.localScale = useTransform.localScale;
	}
}
