/*
 * Asset holding parallel lists for plain and animator-driven pooled effects. The count fields, not
 * the list lengths, decide how many entries the pool reads, and index i of each list belongs to
 * one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleEffectsPoolSettings : ScriptableObject
{
	[HideInInspector]
	public int numberOfParticleEffects = 0;
	[HideInInspector]
	public List<GameObject> particleEffects = null;
	[HideInInspector]
	public List<string> particleEffectsKeys = null;
	[HideInInspector]
	public List<int> particleEffectsPoolSize = null;

	[HideInInspector]
	public int numberOfAnimatedParticleEffects = 0;
	[HideInInspector]
	public List<Animator> animatedParticleEffects = null;
	[HideInInspector]
	public List<string> animatedParticleEffectsKeys = null;
	[HideInInspector]
	public List<int> animatedParticleEffectsPoolSize = null;
}
