/*
 * Exposes a read-only CharacterEffects instance for any implementing type.
 */
using UnityEngine;

public interface IEffectsUser
{
    CharacterEffects effects { get; }
}
