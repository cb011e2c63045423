/*
 * Serializable data asset for an intro sequence: a base animator controller, an intro clip per
 * model name, and a camera clip with field of view.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CharacterData
{
	public string modelName;
	public AnimationClip intro;
}

public class IntroData : ScriptableObject {

	public RuntimeAnimatorController baseController;
	public CharacterData[] characterData;

	public AnimationClip cameraIntro;
	public float cameraFOV = 68.0f;
}
