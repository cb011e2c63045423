/*
 * A Character subclass that adds no members of its own.
 */
using UnityEngine;

public class Enemy : Character
{
}
