/*
 * Stages of an avatar transition, with None as the zero default.
 */
using UnityEngine;

public enum AvatarTransitionState
{
	None,
	LerpIn,
	Stay,
    FakeStay,
	LerpOut
}
