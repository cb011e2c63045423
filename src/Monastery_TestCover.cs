/*
 * Empty GameScript subclass with no mission script of its own.
 */
using UnityEngine;

public class Monastery_TestCover : GameScript
{
	
}
