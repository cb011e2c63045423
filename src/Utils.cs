/**
 * File: UtilityLib.cs
 * 
 * File used to share utilitarian functions throughout the scripts. 
*/
using System;
using System.Collections.Generic;

using UnityEngine;

static class Utils
{
	/// <summary>
	/// Returns a heading in degrees on the XZ plane, where +Z gives 0 and +X gives 90. For a target
	/// at +X, atan2(0, -1) is 180, and subtracting 90 gives 90. Results lie in (-270, 90] and are
	/// not wrapped.
	/// </summary>
	public static float GetAngleToPosition ( Vector3 source, Vector3 target )
	{
		float deltaX = target.x - source.x;
		float deltaZ = target.z - source.z;
		
		double angleInRadians = Math.Atan2 ( deltaZ, -deltaX );
		
		float desiredAngle = ( float ) ( angleInRadians / Mathf.PI * 180.0f ) - 90.0f;
		
		return desiredAngle;
	}
	
	/// <summary>
	/// Uses (dy, dx) without mirroring, so +Y gives 0 and +X gives -90, which turns the opposite
	/// way from the 3D overload.
	/// </summary>
	public static float GetAngleToPosition ( Vector2 source, Vector2 target )
	{	
		float deltaX = target.x - source.x;
		float deltaZ = target.y - source.y;
		
		double angleInRadians = Math.Atan2 ( deltaZ, deltaX );
		
		float desiredAngle = ( float ) ( angleInRadians / Mathf.PI * 180.0f ) - 90.0f;
		
		return desiredAngle;
	}
	
	/// <summary>
	/// Maps an angle θ to (sin θ, 0, cos θ), the inverse of the 3D GetAngleToPosition: 0 gives +Z
	/// and 90 gives +X.
	/// </summary>
	public static Vector3 GetNormalizedVectorFromAngle ( float unityAngle )
	{
		double convertAngle = ( Mathf.PI * ( 90.0f - unityAngle ) ) / 180.0;

		double sin = Math.Sin ( convertAngle );
		double cos = Math.Cos ( convertAngle );

		float yComp = ( float ) -cos;
		float xComp = ( float ) sin;

		Vector3 desiredAngle = new Vector3 ( -yComp, 0.0f, xComp );

		desiredAngle.Normalize ( );

		return desiredAngle;
	}
	
	/// <summary>
	/// Steps the current angle toward the target the shorter way round, by rotationSpeed ×
	/// deltaTime × ScriptManager.Instance.GameSpeed degrees, and clamps so it never overshoots.
	/// </summary>
	public static float RotateTowardsAngle ( float _currentAngle, float _targetAngle, float rotationSpeed, bool debugtrace = false)
	{
		float ang = AdjustAngle ( _currentAngle );
		float diff = AdjustAngle ( _targetAngle );

		float relDiff = GetAngleDifference ( ang, diff, false );

		if ( relDiff == 0.0f )
		{
			return ang;
		}
	
		if ( relDiff > 0.0f )
		{
			// Unwraps the angle across 0/360 so a plain comparison works. With current 350 and
			// target 10, the difference is +20, so ang becomes -10 and climbs toward 10. The
			// returned value can therefore be negative.
			if ( ang > diff )
			{
				ang -= 360.0f;
			}

			ang += rotationSpeed * Time.deltaTime * ScriptManager.Instance.GameSpeed;

			if ( ang > diff )
			{
				ang = diff;
			}
		}
		else
		{
			if ( ang < diff )
			{
				ang += 360.0f;
			}

			ang -= rotationSpeed * Time.deltaTime * ScriptManager.Instance.GameSpeed;

			if ( ang < diff )
			{
				ang = diff;
			}
		}

		return ang;
	}

	/// <summary>
	/// Searches breadth first by exact name, starting with source itself, so the shallowest match
	/// wins. Returns null when no transform matches.
	/// </summary>
	public static Transform RecursiveFind ( this Transform source, string name )
	{
		List<Transform> next = new List<Transform> ( );
		List<Transform> children = new List<Transform> ( );

		children.Add ( source );

		while ( children.Count > 0 )
		{
			for ( int i = 0; i < children.Count; ++i )
			{
				if ( children[i].name == name )
				{
					return children[i];
				}

				int cCount = children[i].childCount;

				for ( int j = 0; j < cCount; ++j )
				{
					next.Add ( children[i].GetChild ( j ) );
				}
			}

			children = next;

			next = new List<Transform> ( );
		}

		return null;
	}

	/// <summary>
	/// In C#, % keeps the sign of the dividend, so -30 % 360 gives -30, which this turns into 330.
	/// </summary>
	public static float AdjustAngle ( float _angle )
	{
		float mod = _angle % 360.0f;

		if ( mod < 0.0f )
		{
			mod += 360.0f;
		}

		return mod;
	}

	/// <summary>
	/// Gives the signed shortest turn in [-180, 180]. With current 350 and target 10, the raw
	/// difference is -340, which becomes +20.
	/// </summary>
	public static float GetAngleDifference	( float current
											, float target
											, bool abs = true )
	{
		float diff = AdjustAngle ( target ) - AdjustAngle ( current );

		if ( diff > 180.0f )
		{
			diff -= 360.0f;
		}
		else if ( diff < -180.0f )
		{
			diff += 360.0f;
		}

		if ( abs )
		{
			return Math.Abs ( diff );	
		}

		return diff;
	}

	public static string StripText ( string source )
	{
		//skip taps for windows parsing
		string strip = source.Replace ( "\t", string.Empty );
		
		int pos = 0;
		// Remove everything between slash star and star slash
		int end = 0;
		while ( pos >= 0 )
		{
			pos = strip.IndexOf ( "/*");
			if ( pos >= 0 )
			{
				end = strip.IndexOf ( "*/", pos + 2 );
				if ( end >= 0 )
				{
					strip = strip.Substring ( 0, pos ) + strip.Substring ( end + 2 );
				}
				else
				{
					return string.Empty;
				}
				pos = 0;
			}
		}
		// Splitting on both characters turns \r\n into an empty extra entry, which adds nothing.
		// Adjacent lines are joined with no separator, so "a\nb" becomes "ab".
		string[] splits = strip.Split ( new char[] { '\n', '\r' });
		strip = string.Empty;
		for ( int i=0; i<splits.Length; i++ )
		{
			// Remove comment lines, delimited by double slash
			int pos2 = splits[i].IndexOf ( "//" );
			if ( pos2 >= 0 )
			{
				strip += splits[i].Substring ( 0, pos2 );
			}
			else
			{
				strip += splits[i];
			}
		}
		strip = strip.Replace ( "\n", string.Empty );
		strip = strip.Replace ( "\r", string.Empty );
		return strip;
	}
}
