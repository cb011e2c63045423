using UnityEngine;
using System.Collections.Generic;

// Designed for BoxCollider objects
// Generates new mesh according to the bounds of the collider, and adds it to a new empty GameObject; not destructive to the original meshes

[ExecuteInEditMode]
public class MeshCropper : MonoBehaviour
{
	private List<MeshFilter> m_MeshFilters;
	private string m_GeneratedObjectName;
	private Material m_Material;

	private Vector3 m_Forward;
	private Vector3 m_Up;
	private Vector3 m_Right;
	private Vector3 m_Min;
	private Vector3 m_Max;

	[HideInInspector]
	public Vector3 m_BoundsMin;
	[HideInInspector]
	public Vector3 m_BoundsMax;

	private List<Vector3> m_AddedVertices;
	private List<int> m_AddedTriangles;
	private Vector3[] m_Vertices;
	private bool[] m_Outside;
	private CombineInstance[] m_ToCombine;

	private BoxCollider m_Collider;

	private void Start()
	{
		m_Collider = GetComponent<BoxCollider>();
		m_MeshFilters = new List<MeshFilter>();
	}

	// Finds all MeshFilters that intersect with the attached collider
	public void FindIntersecting()
	{
		MeshFilter[] allMeshFilters = FindObjectsOfType<MeshFilter>();
		Bounds cropBounds = m_Collider.bounds;

		m_MeshFilters.Clear();
		for (int i = 0; i < allMeshFilters.Length; i++)
		{
			if (cropBounds.Intersects(allMeshFilters[i].GetComponent<Renderer>().bounds))
			{
				m_MeshFilters.Add(allMeshFilters[i]);
			}
		}
	}

	public GameObject GenerateCroppedMesh(string objName, string meshName, Material mat, bool planarUV, MeshFilter meshFilter)
	{
		m_MeshFilters.Clear();
		m_MeshFilters.Add(meshFilter);

		return GenerateCroppedMesh(objName, meshName, mat, planarUV);
	}

	// Generates a new mesh and applies it to the object to return, according to the intersecting MeshFilters
	public GameObject GenerateCroppedMesh(string objName, string meshName, Material mat, bool planarUV)
	{
		if (m_MeshFilters.Count > 0)
		{
			m_GeneratedObjectName = objName;
			m_Material = mat;

			//optimization - we compute the maximum number of added triangles based on the combinedMesh vertex count
			int meshFiltersCount	= m_MeshFilters.Count;
			m_ToCombine				= new CombineInstance[meshFiltersCount];
			int vertexCount = 0;
			for (int j = 0; j < meshFiltersCount; ++j)
				vertexCount	+= m_MeshFilters[j].sharedMesh.vertexCount;
			// Capacity is a guess: each clipped triangle can emit several, so the lists may still
			// grow past twice the source vertex count.
			vertexCount *= 2;
			m_AddedVertices		= new List<Vector3>(vertexCount);
			m_AddedTriangles	= new List<int>(vertexCount);

			// Scratch triangle shared with the CropTriangle recursion; the recursion overwrites it
			// in place, so it holds no state between source triangles.
			m_Vertices		= new Vector3[3];
			m_Outside	= new bool[3];

			if (meshFiltersCount > m_ToCombine.Length)
			{
				ResizeCombineArray();
			}
			for (int i = 0; i < meshFiltersCount; i++)
			{
				MeshFilter meshFilter = m_MeshFilters[i];
				if (meshFilter != null)
				{
					m_ToCombine[i] = CalculateMesh(meshFilter, planarUV);
				}
			}

			Mesh newMesh = new Mesh();
			newMesh.CombineMeshes(m_ToCombine);
			newMesh.RecalculateNormals();
			newMesh.name = meshName;

			GameObject newGameObject = new GameObject();
			newGameObject.name = m_GeneratedObjectName;
			newGameObject.AddComponent<MeshFilter>();
			newGameObject.AddComponent<MeshRenderer>();
			newGameObject.GetComponent<MeshFilter>().sharedMesh = newMesh;
			newGameObject.GetComponent<MeshRenderer>().sharedMaterial = m_Material;

			return newGameObject;
		}

		return null;
	}

	private void ResizeCombineArray() 
	{
		m_ToCombine = new CombineInstance[m_ToCombine.Length * 2];
	}

	// Calculates the intersection vertices and info for a given MeshFilter
	private CombineInstance CalculateMesh(MeshFilter filter, bool planarUV)
	{
		Mesh mesh			= filter.sharedMesh;
		Transform transform	= filter.transform;

		// The lists are reused per filter, so each CombineInstance holds only this filter's
		// cropped triangles.
		m_AddedVertices.Clear();
		m_AddedTriangles.Clear();

		// Box axes and corners are brought into the filter's local space so clipping runs on raw
		// mesh vertices without transforming each one.
		m_Forward		= transform.InverseTransformDirection(this.transform.forward);
		m_Up			= transform.InverseTransformDirection(this.transform.up);
		m_Right			= transform.InverseTransformDirection(this.transform.right);
		// m_BoundsMin and m_BoundsMax are world-space corners written by the gizmo; they only
		// change when the gizmo draws with the object selected.
		m_Min			= transform.InverseTransformPoint(m_BoundsMin);
		m_Max			= transform.InverseTransformPoint(m_BoundsMax);

		int[] trianglesIndexes		= mesh.triangles;
		int trianglesIndexesCount	= trianglesIndexes.Length;
		Vector3[] vertices			= mesh.vertices;

		int triIndex1;
		int triIndex2;
		int triIndex3;
		for (int i = 0; i < trianglesIndexesCount; i += 3)
		{
			triIndex1 = trianglesIndexes[i];
			triIndex2 = trianglesIndexes[i + 1];
			triIndex3 = trianglesIndexes[i + 2];

			m_Vertices[0] = vertices[triIndex1];
			m_Vertices[1] = vertices[triIndex2];
			m_Vertices[2] = vertices[triIndex3];

			// Six passes, one per box face, counted down from 6 to 1; zero means every face has
			// been tested.
			CropTriangle(6);
		}

		Mesh newMesh = new Mesh();
		newMesh.SetVertices(m_AddedVertices);
		newMesh.SetTriangles(m_AddedTriangles, 0);

		if (planarUV)
		{
			// Planar UVs use only x and y, so a box of width 4 from x = -2 maps x = 0 to u = 0.5;
			// zero width or height divides by zero.
			Vector2 areaSize = new Vector2(m_BoundsMax.x - m_BoundsMin.x, m_BoundsMax.y - m_BoundsMin.y);
			List<Vector2> uvs = new List<Vector2>(m_AddedVertices.Count);
			for (int i = 0; i < m_AddedVertices.Count; i++)
			{
				Vector3 worldPos = transform.TransformPoint(m_AddedVertices[i]);
				uvs.Add(new Vector2((worldPos.x - m_BoundsMin.x) / areaSize.x, (worldPos.y - m_BoundsMin.y) / areaSize.y));
			}
			newMesh.SetUVs(0, uvs);
		}

		CombineInstance combineInstance = new CombineInstance();
		combineInstance.mesh = newMesh;
		// Vertices stay in the source mesh's local space, so its transform is passed to
		// CombineMeshes to place them in world space.
		combineInstance.transform = transform.localToWorldMatrix;
		return combineInstance;
	}

	// Crops an individual triangle (passed in through m_Vertices) if it intersects with the bounds of the collider
	private void CropTriangle(int sideNum)
	{
		// base case, until all sides have checked for intersecting
		if (sideNum == 0)
		{
			// add all three vertices if none are outside of the bounds
			for (int i = 0; i < 3; i++)
			{
				m_AddedVertices.Add(m_Vertices[i]);
				m_AddedTriangles.Add(m_AddedVertices.Count - 1);
			}
			return;
		}

		// recursive call
		int outCount = FindOutsideVertices(sideNum);

		if (outCount == 3)			// all vertices are outside - remove from mesh
		{
			return;
		}
		else if (outCount == 0)		// no vertices are outside - call function again on next side to check
		{
			CropTriangle(sideNum - 1);
		}
		else if (outCount == 1)		// one vertex is outside - clip the triangle into 2x smaller ones and recalculate
		{
			for (int i = 0; i < 3; i++)
			{
				if (m_Outside[i])
				{
					// Neighbours are taken in cyclic order so the two new triangles keep the
					// source winding.
					int i0 = (i != 0) ? i - 1 : 2; // previous
					int i2 = (i != 2) ? i + 1 : 0; // next

					Vector3 v0 = m_Vertices[i];
					Vector3 v1 = m_Vertices[i0];
					Vector3 v2 = m_Vertices[i2];

					// move along the edge to vertex1 to collide with box
					Vector3 direction = (v1 - v0).normalized;
					// Ratio is the distance along the unit direction to the plane, e.g. a vertex 2
					// units outside on an edge at 60 degrees to the normal gives 4.
					float ratio = FindBoundIntersectRatio(i, direction, sideNum);
					Vector3 edge1 = v0 + (direction * ratio);

					// move along the edge to vertex2 to collide with box
					direction = (v2 - v0).normalized;
					ratio = FindBoundIntersectRatio(i, direction, sideNum);
					Vector3 edge2 = v0 + (direction * ratio);

					// calculate triangles - re-calculates at next side
					// triangle 1
					m_Vertices[0] = edge1;
					m_Vertices[1] = edge2;
					m_Vertices[2] = v1;
					// The recursion overwrites m_Vertices, so v1 and v2 are held in locals before
					// the second triangle is built.
					CropTriangle(sideNum - 1);

					// triangle 2
					m_Vertices[0] = edge2;
					m_Vertices[1] = v2;
					m_Vertices[2] = v1;
					CropTriangle(sideNum - 1);

					break;
				}
			}
		}
		else if (outCount == 2)		// two vertices are outisde - clip the triangle and recalculate
		{
			for (int i = 0; i < 3; i++)
			{
				if (m_Outside[i])
				{
					// move the outside vertex towards the inside one to collide with box
					int inside = (i != 0) ? i - 1 : 2; // previous
					// The inside vertex is the one neighbour not flagged outside; both outside
					// vertices slide toward it, giving a smaller triangle.
					if (m_Outside[inside])
						inside = (i != 2) ? i + 1 : 0; // next

					Vector3 v0 = m_Vertices[i];
					Vector3 direction = (m_Vertices[inside] - v0).normalized;
					float ratio = FindBoundIntersectRatio(i, direction, sideNum);
					m_Vertices[i] = v0 + (direction * ratio);
				}
			}
			CropTriangle(sideNum - 1);
		}
	}

	/// <summary>
	/// Fills m_Outside for the current face and returns how many vertices lie strictly outside;
	/// points on the plane count as inside.
	/// </summary>
	private int FindOutsideVertices(int sideNum)
	{
		int vectorCount = 0;
		for (int i = 0; i < 3; i++) // for all 3 vertices of the triangle
		{
			bool outside = false;
			switch (sideNum)
			{
				case 6:	// Left.
					outside = Vector3.Dot(m_Vertices[i] - m_Min, -m_Right) > 0;
					break;
				case 5:	// Top.
					outside = Vector3.Dot(m_Vertices[i] - m_Max, m_Up) > 0;
					break;
				case 4:	// Right.
					outside = Vector3.Dot(m_Vertices[i] - m_Max, m_Right) > 0;
					break;
				case 3:	// Bottom.
					outside = Vector3.Dot(m_Vertices[i] - m_Min, -m_Up) > 0;
					break;
				case 2:	// Back.
					outside = Vector3.Dot(m_Vertices[i] - m_Min, -m_Forward) > 0;
					break;
				case 1:	// Front.
					outside = Vector3.Dot(m_Vertices[i] - m_Max, m_Forward) > 0;
					break;
			}

			m_Outside[i] = outside;
			if (outside)
				vectorCount++;
		}
		return vectorCount;
	}

	/// <summary>
	/// Distance from vertex i along direction to the current face plane; an edge parallel to the
	/// plane divides by zero.
	/// </summary>
	private float FindBoundIntersectRatio(int i, Vector3 direction, int sideNum)
	{
		float retVal = 0;
		float dividePlaceholder;
		switch (sideNum)
		{
			case 6:	// Left.
				dividePlaceholder = Vector3.Dot(direction, -m_Right);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Min, -m_Right) / dividePlaceholder;
				break;
			case 5:	// Top.
				dividePlaceholder = Vector3.Dot(direction, m_Up);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Max, m_Up) / dividePlaceholder;
				break;
			case 4:	// Right.
				dividePlaceholder = Vector3.Dot(direction, m_Right);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Max, m_Right) / dividePlaceholder;
				break;
			case 3:	// Bottom.
				dividePlaceholder = Vector3.Dot(direction, -m_Up);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Min, -m_Up) / dividePlaceholder;
				break;
			case 2:	// Back.
				dividePlaceholder = Vector3.Dot(direction, -m_Forward);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Min, -m_Forward) / dividePlaceholder;
				break;
			case 1:	// Front.
				dividePlaceholder = Vector3.Dot(direction, m_Forward);
				retVal = -Vector3.Dot(m_Vertices[i] - m_Max, m_Forward) / dividePlaceholder;
				break;
		}
		return retVal;
	}
}
