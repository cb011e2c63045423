/*
 * Notification calls a static Android Java class to schedule or cancel a local notification by id.
 * The rest builds and searches the waypoint graph. Each registered waypoint becomes a Waypoint
 * keyed by a number computed from its name. WaypointManager sets its Instance in Awake and
 * collects these through Register. When the count registered reaches the shared BaseWPData.Count,
 * it runs ValidateGraph to add parent links and edge lengths. GetPath then runs a
 * lowest-cost-first search over Graph that skips excluded segments, and ReconstructPath turns the
 * predecessor map into an ordered list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class Notification
{
	public const string k_CallbackCode = "Callback Code";
	
	public bool statement;
	public double secondsUntilNotification;
	public string callbackCode;
	public int id;
	
	private string message;
	
	private string FullClassName = "com.valdemex.ransems.plugins.notifications.NotificationController";
	private string MainActivityClassName = "com.unity3d.player.UnityPlayerActivity";
	public Notification(bool state, string mess, string callCode, double secondsUntilNotif)
	{
		this.statement = state;
		this.message = mess;
		this.callbackCode = callCode;
		this.secondsUntilNotification = secondsUntilNotif;
	}
	public void Schedule()
	{
		var cls = new AndroidJavaClass(FullClassName);


		// The cast applies to the seconds before the multiply, so 2.7 becomes 2 and is sent as
		// 2000 ms. The constructor never sets id, so it stays 0 unless assigned, and Cancel uses
		// that same id.
		cls.CallStatic( "SetNotification",
		               this.id,
		               (long)this.secondsUntilNotification * 1000L,
		               this.callbackCode,
		               this.message,
		               this.message,
		               true,
		               true,
		               true,
		               string.Empty,
		               "anp_sb",
		               ColotToInt(Color.red),
		               MainActivityClassName );
	}
	/// <summary>
	/// Packs the 8-bit RGB channels into one 0xRRGGBB integer and drops alpha, so Color.red gives
	/// 255 * 65536 = 16711680.
	/// </summary>
	private static int ColotToInt(Color color)
	{
		Color32 color32 = color;
		return color32.r * 65536 + color32.g * 256 + color32.b;
	}
	public void Cancel()
	{
		var cls = new AndroidJavaClass(FullClassName);
		
		
		cls.CallStatic( "CancelNotification",
		               this.id ); 
	}
}
public class Waypoint
{
	/// <summary>
	/// A directed edge. NextWP is the neighbour's CalculateCRC value, and Distance stays 0 until
	/// ValidateGraph sets it.
	/// </summary>
	public struct Entry
	{
		public int NextWP;
		public float Distance;
	}
	
	public List< Entry > Connections;
	public List< string > BlueCover;
	public List< string > RedCover;
	public int CRC;
	public string Name;
    public Vector3 Position;
	public int ParentCRC = 0;
    public float CoverAngle = 0.0f;
	
	/// <summary>
	/// Fields are filled only when Parent is set, and the sub-waypoint starts with no edges.
	/// ParentCRC, which is 0 when there is no parent, tells ValidateGraph to link it to its parent
	/// in both directions.
	/// </summary>
	public Waypoint( SubWaypoint source )
	{
		if( source.Parent != null )
		{
			ParentCRC = CalculateCRC( source.Parent.name );
			
			Position	= source.transform.position;
			Name 		= source.name;
			CRC			= CalculateCRC( source.name );
			
			Connections	= new List< Entry >();
		}
	}
	/// <summary>
	/// Records one edge per non-null connection, keyed by neighbour name with distance 0, to be
	/// measured once every waypoint is registered.
	/// </summary>
	public Waypoint( WaypointData source )
	{
        Position = source.transform.position;
		Name 		= source.name;
		CRC			= CalculateCRC( source.name );
		
		Connections	= new List<Entry>();
		
		foreach( WaypointData item in source.Connections )
		{
			if( item != null )
			{
				Entry entry = new Entry();
				
				entry.NextWP	= CalculateCRC( item.name );
				entry.Distance	= 0.0f;
				
				Connections.Add( entry );
			}
		}
	}
	
	/// <summary>
	/// Computes crc * 10 + character code for each character in turn, so "AB" gives 65 * 10 + 66 =
	/// 716. Different names can share a value ("Ab" and "BX" both give 748), and a later waypoint
	/// whose value is already in Graph is not added.
	/// </summary>
	public static int CalculateCRC( string _name )
	{
		int crc = 0;
		foreach( char letter in _name.ToCharArray() )
		{
			int ascii = System.Convert.ToInt32( letter );
			crc *= 10;
			crc += ascii;
		}
		
		return crc;
	}
	
	/// <summary>
	/// Entry is a struct and the list holds copies, so the matching element is replaced by removing
	/// it and reinserting at the same index. Only the first match changes, and an unknown nextWP
	/// leaves the list as it was.
	/// </summary>
	public void SetDistance( int nextWP, float distance )
	{
		Entry info = new Entry();
		info.Distance	= distance;
		info.NextWP		= nextWP;
		
		for( int i = 0 ; i < Connections.Count ; ++i )
		{
			if( Connections[ i ].NextWP == nextWP )
			{
				Connections.RemoveAt( i );
				Connections.Insert( i, info );
				break;
			}
		}
	}
}
public class WaypointManager : MonoBehaviour, ISingleton
{
	private class OpenNode
	{
		public int crc;
		public float distance;

		public OpenNode( int _crc, float d )
		{
			crc = _crc;
			distance = d;
		}
	}

	public static WaypointManager Instance
	{
		get { return _Instance; }
	}
	private static WaypointManager _Instance;
	
	public bool EnableWaypointLock = true;
	public Dictionary< int, Waypoint > Graph;
	public bool Verbose;
	public bool Visible;
	private int WPCount;
	public GameObject WPVisual;

    public Dictionary<string, InteractiveObject> BusyWaypoints;

    private void OnDestroy()
	{
        Destroy();		
	}
	public Vector3 GetWaypointPosition(string waypoint)
	{
        int crc = Waypoint.CalculateCRC(waypoint);
		if (Graph.ContainsKey(crc))
		{
			return Graph[crc].Position;
		}
		else
		{
			return Vector3.zero;
		}
	}	
	/// <summary>
	/// Each registration counts toward WPCount even when its key was already in Graph. Once WPCount
	/// equals MaxCount, the number of waypoints awakened, the graph is validated. Graph is created
	/// in Awake, which must run before any waypoint's Start.
	/// </summary>
	public void Register( SubWaypoint source, int MaxCount )
	{
		Waypoint wp = new Waypoint( source );
		if( !Graph.ContainsKey( wp.CRC ) )
		{
			Graph.Add( wp.CRC, wp );
		}
		
		++WPCount;
		if( WPCount == MaxCount )
		{
			ValidateGraph();
		}
	}
	public void Register( WaypointData source, int MaxCount )
	{
		Waypoint wp = new Waypoint( source );
		if( !Graph.ContainsKey( wp.CRC ) )
		{
			Graph.Add( wp.CRC, wp );
		}
		
		++WPCount;
		if( WPCount == MaxCount )
		{
			ValidateGraph();
		}
	}
	/// <summary>
	/// Chosen when the argument's static type is MPWaypointData, as in MPWaypointData.Register.
	/// After the base registration it looks the node up again by name and stores cover waypoints as
	/// names, skipping null slots.
	/// </summary>
	public void Register( MPWaypointData source, int MaxCount )
	{
		Register( source as WaypointData, MaxCount );
		
		int crc = Waypoint.CalculateCRC( source.name );
		Waypoint wp = Graph[ crc ];
        wp.BlueCover = new List<string>();
        wp.RedCover = new List<string>();
		for( int i = 0 ; i < source.BlueCover.Count ; ++i )
		{
            if( source.BlueCover[ i ] != null )
			{
                wp.BlueCover.Add( source.BlueCover[ i ].name );
			}
		}
		for( int i = 0 ; i < source.RedCover.Count ; ++i )
		{
            if( source.RedCover[ i ] != null )
			{
                wp.RedCover.Add( source.RedCover[ i ].name );
			}
		}
	}
	
	private void Awake()
	{
		_Instance = this;
		SingletonList.Add( _Instance );

        BusyWaypoints = new Dictionary<string, InteractiveObject>();
        Graph = new Dictionary<int, Waypoint>();
	}
    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }
	private void Update()
	{
        if (Visible)
        {
            foreach (Waypoint wp in Graph.Values)
            {
                foreach (Waypoint.Entry entry in wp.Connections)
                {
                    Vector3 offset = new Vector3(0, entry.NextWP >= wp.CRC ? -0.15f : 0.15f, 0);
                    Debug.DrawLine(wp.Position + offset, Graph[entry.NextWP].Position + offset);
                }
            }
        }
	}
	
	/// <summary>
	/// Resetting BaseWPData.Count lets waypoints awakened later count from zero.
	/// </summary>
	private void ValidateGraph()
	{
        BaseWPData.Count = 0;

		foreach( int key in Graph.Keys )
		{
			Waypoint wp = Graph[ key ];
			
			// Adds the sub-waypoint-to-parent edge and its reverse. Add copies the struct, so
			// reusing info for the second edge leaves the first intact. The parent must be
			// registered, or Graph throws KeyNotFoundException.
			if( wp.ParentCRC != 0 )
			{
				Waypoint parentWP = Graph[ wp.ParentCRC ];
				
				Waypoint.Entry info = new Waypoint.Entry();
				info.Distance	= ( wp.Position - parentWP.Position ).magnitude;
				info.NextWP		= wp.ParentCRC;
				wp.Connections.Add( info );
				
				info.Distance	= ( wp.Position - parentWP.Position ).magnitude;
				info.NextWP		= Waypoint.CalculateCRC( wp.Name );
				parentWP.Connections.Add( info );
			}
			
			// Stores the Euclidean distance through SetDistance, because info is only a copy of
			// the list element. Every neighbour must be registered, or the lookup throws.
			for( int j = 0 ; j < wp.Connections.Count ; ++j )
			{
				Waypoint.Entry info = wp.Connections[ j ];
				Waypoint target = Graph[ info.NextWP ];
				info.Distance = ( wp.Position - target.Position ).magnitude;
				wp.SetDistance( info.NextWP, ( wp.Position - target.Position ).magnitude );
			}
		}
		
		if( Verbose )
		{
			foreach( int sourceKey in Graph.Keys )
			{
				Waypoint wp = Graph[ sourceKey ];
	
				foreach( Waypoint.Entry entry in wp.Connections )
				{
					Debug.Log( wp.Name + "(" + wp.CRC + ") -> " + Graph[ entry.NextWP ].Name + "(" + Graph[ entry.NextWP ].CRC + ") = " + entry.Distance );
				}
			}
		}
		
		if( Visible )
		{
			foreach( Waypoint WP in Graph.Values )
			{
				GameObject obj = (GameObject)Instantiate( WPVisual, WP.Position, Quaternion.identity );
				obj.SetActive( true );
				obj.transform.parent = Instance.transform;
			}
		}
	}
	/// <summary>
	/// Linear scan by squared distance, which orders nodes the same as true distance without a
	/// square root. Returns 0 when Graph is empty or every node is at least about 3162 units away,
	/// the square root of 9999999.
	/// </summary>
	public int GetClosestWaypoint( Vector3 position )
	{
		float dist = 9999999f;
		int ret = 0;
		
		foreach( Waypoint wp in Graph.Values )
		{
			float d = (position - wp.Position).sqrMagnitude;
			if( d < dist )
			{
				dist = d;
				ret = wp.CRC;
			}
		}
		
		return ret;
	}
	/// <summary>
	/// Scans the whole open list for the smallest accumulated distance, and ties keep the earliest
	/// node.
	/// </summary>
	private OpenNode GetBestOpenNode( List< OpenNode > openNodes )
	{
		float bestScore = 999999.0f;
		OpenNode target = new OpenNode(0, 0);
		foreach( OpenNode candidate in openNodes )
		{
			if( candidate.distance < bestScore )
			{
				bestScore = candidate.distance;
				target = candidate;
			}
		}
		
		return target;
	}
	public List< Waypoint > GetPath( Vector3 source, string targetNode, PathController.Segment moverSegment )
	{
		int closest = GetClosestWaypoint( source );
		string sourceNode = Graph[ closest ].Name;	
		
		return GetPath( sourceNode, targetNode, moverSegment );	
	}
	/// <summary>
	/// Runs one search per target, each leg starting where the previous one ended. Later legs drop
	/// their first node, so A,B,C and C,D,E join as A,B,C,D,E. Any unreachable leg makes the result
	/// null, and an empty array gives an empty list.
	/// </summary>
	public List<Waypoint> GetPath(string source, string[] nodes, PathController.Segment moverSegment)
	{
		List<Waypoint> ret = new List<Waypoint>();
		string origin = source;
		for (int i = 0; i < nodes.Length; i++)
		{
			List<Waypoint> tmp = GetPath(origin, nodes[i], moverSegment);
			if (tmp == null)
			{
				return null;
			}
			if (i > 0)
			{
				tmp.RemoveAt(0);
			}
			ret.AddRange(tmp);
			origin = ret[ret.Count - 1].Name;
		}
		return ret;
	}
	/// <summary>
	/// Lowest-cost-first search with no heuristic, so the target's distance is final when it leaves
	/// the open list. With edges A-B 2, B-C 2 and A-C 5, expanding A opens C at 5; expanding B
	/// lowers C to 4 with cameFrom[C] = B, giving A, B, C. Returns null if the target is
	/// unreachable.
	/// </summary>
	public List< Waypoint > GetPath( string source, string targetNode, PathController.Segment moverSegment )
	{
		int targetCRC = Waypoint.CalculateCRC( targetNode );

		List< int > closedNodes = new List< int >();
		List< OpenNode > openNodes = new List< OpenNode >();
		
		Dictionary< int, int > cameFrom =  new Dictionary< int, int >();
		
		List< PathController.Segment > excludedSegments = new List< PathController.Segment >();
		
		// With a moverSegment, every excluded segment is kept for blocking except those its
		// Matches accepts. One-waypoint segments pass 0 as the second CRC.
		if( moverSegment != null )
		{
            foreach (KeyValuePair<string, PathController.Segment> entry in PathController.ExcludedSegments)
			{
                if (entry.Value.Waypoints.Length == 1)
				{
                    if (!moverSegment.Matches(PathController.ExcludedSegments[entry.Key].CRCs[0], 0))
					{
                        excludedSegments.Add(PathController.ExcludedSegments[entry.Key]);
					}
				}
				else
				{
                    if (!moverSegment.Matches(PathController.ExcludedSegments[entry.Key].CRCs[0], PathController.ExcludedSegments[entry.Key].CRCs[1]))
					{
                        excludedSegments.Add(PathController.ExcludedSegments[entry.Key]);
					}
				}
			}
		}
		
		int start = Waypoint.CalculateCRC( source );
		openNodes.Add( new OpenNode( start, 0.0f ) );
		
		while( openNodes.Count > 0 )
		{
			OpenNode current = GetBestOpenNode( openNodes );
			int currentCRC = current.crc;
			openNodes.Remove( current );
			closedNodes.Add( currentCRC );

			if( currentCRC == targetCRC )
			{
				return ReconstructPath( currentCRC, cameFrom );
			}

			Waypoint currentWP = Graph[ currentCRC ];
			foreach( Waypoint.Entry entry in currentWP.Connections )
			{
				if( closedNodes.Contains( entry.NextWP ) )
				{
					continue;
				}
				if( excludedSegments.Count > 0 )
				{
					bool excluded = false;
					for( int i = 0 ; i < excludedSegments.Count ; ++i )
					{
						if( excludedSegments[ i ].Matches( currentWP.CRC, entry.NextWP ) )
						{
							excluded = true;
							break;
						}
					}
					if( excluded )
					{
						continue;
					}
				}
				
				float tentativeGScore = current.distance + entry.Distance;
				
				// Each CRC sits in the open list at most once. An existing entry is lowered, and
				// its predecessor rewritten, only when this route is shorter.
				bool found = false;
				for( int i = 0 ; i < openNodes.Count ; ++i )
				{
					OpenNode node = openNodes[ i ];
					if( node.crc == entry.NextWP )
					{
						found = true;
						
						if( node.distance > tentativeGScore )
						{
							node.distance = tentativeGScore;
							cameFrom[ node.crc ] = currentCRC;
						}
					}
				}
				if( !found )
				{
					openNodes.Add( new OpenNode( entry.NextWP, tentativeGScore ) );
					cameFrom[ entry.NextWP ] = currentCRC;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Walks predecessors back from the destination, inserting each at the front. The start is
	/// closed before any neighbour is relaxed, so it never gets a cameFrom entry and the walk stops
	/// there.
	/// </summary>
	private List< Waypoint > ReconstructPath( int destination, Dictionary< int, int > cameFrom )
	{
		int current = destination;
		List< Waypoint > path = new List<Waypoint>();
		path.Add( Graph[ current ] );

		while( cameFrom.ContainsKey( current ) )
		{
			current = cameFrom[ current ];
			path.Insert( 0, Graph[ current ] );
		}
		
		return path;
	}
}
