/*
 * Provides CPU raycasts against the current pose of a skinned mesh. OnEnable reads the mesh's
 * vertices, bind poses, bone weights, uv2, triangles and per-triangle body ids, and shares these
 * arrays through a static dictionary keyed by mesh. UpdateCollisionMesh skins every vertex into
 * world space with the current bone transforms. Raycast reads only that last skinned result, so
 * UpdateCollisionMesh must run after the bones move and before Raycast. Raycast tests every
 * triangle with the Möller–Trumbore method and appends the hits sorted nearest first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public struct SkinnedCollisionHit
{
	public Vector3 point;
	public Vector3 normal;
	public Vector3 texcoord;
	public Transform transform;
	public float distance;
	public byte bodyId;
	public bool isBackface;
};

/// <summary>
/// Calculates the collision of skinned meshes. This is an incredibly expensive operation to call every frame, don't abuse this if you don't have to.
/// </summary>
[RequireComponent(typeof(SkinnedMeshRenderer))]
public class SkinnedCollisionHelper : MonoBehaviour
{
	private SkinnedMeshRenderer m_SkinnedMeshRenderer = null;

	/// <summary>
	/// Instances that use the same mesh read one set of arrays from here. The dictionary is created
	/// on first enable and set back to null once its last entry is removed.
	/// </summary>
	static private Dictionary<Mesh, m_MeshValues> m_MeshDictionary = null;

	private m_MeshValues m_MeshInfo;

	private Transform[] m_BoneArray;

	/// <summary>
	/// Holds one world-space position per mesh vertex, owned by each instance because poses differ.
	/// UpdateCollisionMesh writes it and Raycast reads it.
	/// </summary>
	private Vector3[] m_OutputVertices;

	private static SkinnedHitComparer s_HitComparer = new SkinnedHitComparer();

	void OnEnable()
	{
		if (m_MeshDictionary == null)
		{
			m_MeshDictionary = new Dictionary<Mesh, m_MeshValues>();
		}

		if (m_SkinnedMeshRenderer == null)
		{
			m_SkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();

			if (m_SkinnedMeshRenderer != null)
			{
				Mesh mesh = m_SkinnedMeshRenderer.sharedMesh;

				if (!m_MeshDictionary.TryGetValue(mesh, out m_MeshInfo))
				{
					m_MeshInfo = new m_MeshValues();
					m_MeshInfo.InputVertices = mesh.vertices;
					m_MeshInfo.InputBindposes = mesh.bindposes;
					m_MeshInfo.InputBoneWeights = mesh.boneWeights;

					// A null or empty uv2 is replaced with one zero uv per vertex, so Raycast can index
					// MeshUvs by vertex and such hits get a zero texcoord.
					Vector2[] uvs = mesh.uv2;
					if (uvs == null || uvs.Length == 0)
					{
						uvs = new Vector2[m_MeshInfo.InputVertices.Length];
					}
					m_MeshInfo.MeshUvs = uvs;
					m_MeshInfo.MeshTriangles = mesh.triangles;
					m_MeshInfo.BoneMatrices = new Matrix4x4[m_MeshInfo.InputBindposes.Length];

					int triangleCount = m_MeshInfo.MeshTriangles.Length / 3;
					m_MeshInfo.BodyIdLookup = new byte[triangleCount];

					// A triangle's body id is the alpha of its first vertex's colour. With no
					// colours, or a vertex index past the colour array, the id stays 0.
					Color32[] colors = mesh.colors32;
					if (colors != null)
					{
						for (int i = 0; i < triangleCount; i++)
						{
							int index = i * 3;
							int triangleIndex = m_MeshInfo.MeshTriangles[index];
							if (triangleIndex < colors.Length)
							{
								m_MeshInfo.BodyIdLookup[i] = colors[triangleIndex].a;
							}
							else
							{
								m_MeshInfo.BodyIdLookup[i] = 0;
							}
						}
					}

					m_MeshInfo.RefCounts = 1;
					m_MeshDictionary.Add(mesh, m_MeshInfo);
				}
				else
				{
					m_MeshInfo.RefCounts++;
				}

				m_OutputVertices = new Vector3[m_MeshInfo.InputVertices.Length];

				m_BoneArray = m_SkinnedMeshRenderer.bones;
			}

			else
			{
				enabled = false;
			}
		}
	}

	void OnDestroy()
	{
		m_MeshInfo.RefCounts--;
		
		if (m_MeshInfo.RefCounts <= 0)
		{
			m_MeshInfo.InputVertices = null;
			m_MeshInfo.InputBindposes = null;
			m_MeshInfo.InputBoneWeights = null;
			m_MeshInfo.MeshUvs = null;
			m_MeshInfo.MeshTriangles = null;
			m_MeshInfo.BoneMatrices = null;
			if (m_SkinnedMeshRenderer != null && m_SkinnedMeshRenderer.sharedMesh != null)
			{
				m_MeshDictionary.Remove(m_SkinnedMeshRenderer.sharedMesh);
			}
			if (m_MeshDictionary.Count == 0)
			{
				m_MeshDictionary = null;
			}
		}
		
		m_BoneArray = null;
		m_OutputVertices = null;
		m_SkinnedMeshRenderer = null;
	}

	public void UpdateCollisionMesh()
	{
		// Bone matrix i maps a bind-pose vertex to world space by taking the bone's current
		// localToWorldMatrix times its bind pose.
		int tc = m_BoneArray.Length;

		for (int i = 0; i < tc; i++)
		{
			m_MeshInfo.BoneMatrices[i] = m_BoneArray[i].localToWorldMatrix * m_MeshInfo.InputBindposes[i];
		}

		tc = m_MeshInfo.InputVertices.Length;

		// Uses linear blend skinning. For example, weights 0.75 and 0.25 on bones 2 and 5 give
		// 0.75·M2·v + 0.25·M5·v, and slots with weight 0 add nothing.
		for (int i = 0; i < tc; i++)
		{
			BoneWeight boneWeight = m_MeshInfo.InputBoneWeights[i];

			Vector3 vertex = m_MeshInfo.InputVertices[i];
			Vector3 outVertex;

			outVertex = m_MeshInfo.BoneMatrices[boneWeight.boneIndex0].MultiplyPoint3x4(vertex) * boneWeight.weight0;
			outVertex += m_MeshInfo.BoneMatrices[boneWeight.boneIndex1].MultiplyPoint3x4(vertex) * boneWeight.weight1;
			outVertex += m_MeshInfo.BoneMatrices[boneWeight.boneIndex2].MultiplyPoint3x4(vertex) * boneWeight.weight2;
			outVertex += m_MeshInfo.BoneMatrices[boneWeight.boneIndex3].MultiplyPoint3x4(vertex) * boneWeight.weight3;

			m_OutputVertices[i] = outVertex;
		}
	}

	public void Raycast(Vector3 origin, Vector3 direction, float distance, List<SkinnedCollisionHit> results)
	{
		// The direction is normalised so that dist is a true world distance, comparable with the
		// distance limit and usable for the sort.
		Vector3 dir = direction.normalized;

		int numIndices = m_MeshInfo.MeshTriangles.Length;
		int numFaces = numIndices / 3;

		int index = 0;

		for (int i = 0; i < numFaces; i++)
		{
			int i0 = m_MeshInfo.MeshTriangles[index++];
			int i1 = m_MeshInfo.MeshTriangles[index++];
			int i2 = m_MeshInfo.MeshTriangles[index++];

			Vector3 v0 = m_OutputVertices[i0];
			Vector3 v1 = m_OutputVertices[i1];
			Vector3 v2 = m_OutputVertices[i2];

			Vector3 e1 = v1 - v0;
			Vector3 e2 = v2 - v0;

			Vector3 p = Vector3.Cross(dir, e2);
			
			// A det near zero means the ray runs parallel to the face, so the face is skipped. A
			// negative det means the ray travels along the face normal, which is what isBackface
			// records.
			float det = Vector3.Dot(e1, p);
			
			if (det > -float.Epsilon && det < float.Epsilon)
			{
				continue;
			}

			float invDet = 1.0f / det;

			Vector3 t = origin - v0;

			// u and v are the barycentric weights of v1 and v2. The hit lies inside the triangle
			// only when u ≥ 0, v ≥ 0 and u + v ≤ 1.
			float u = Vector3.Dot(t, p) * invDet;

			if (u < 0 || u > 1)
			{
				continue;
			}

			Vector3 q = Vector3.Cross(t, e1);

			float v = Vector3.Dot(dir, q) * invDet;

			if (v < 0 || u + v > 1)
			{
				continue;
			}

			// This is the distance along the ray. Hits behind the origin or beyond the distance
			// limit are dropped.
			float dist = Vector3.Dot(e2, q) * invDet;

			if (dist < 0)
			{
				continue;
			}
			
			if (dist > distance)
			{
				continue;
			}

			Vector2 uv0 = m_MeshInfo.MeshUvs[i0];
			Vector2 uv1 = m_MeshInfo.MeshUvs[i1];
			Vector2 uv2 = m_MeshInfo.MeshUvs[i2];

			SkinnedCollisionHit hit = new SkinnedCollisionHit();
			
			hit.point = dir * dist + origin;
			// The face normal follows the winding order and is not normalised, so its length is
			// twice the triangle's area.
			hit.normal = Vector3.Cross(e1, e2);
			// Interpolates uv2 barycentrically and stores it with z = 0. For example, u = 0.2 and
			// v = 0.3 give 0.5·uv0 + 0.2·uv1 + 0.3·uv2.
			hit.texcoord = (1.0f - u - v) * uv0 + u * uv1 + v * uv2;
			hit.transform = this.transform;
			hit.distance = dist;
			hit.bodyId = m_MeshInfo.BodyIdLookup[i];
			hit.isBackface = det < 0.0f;

			results.Add(hit);
		}

		// Hits are appended, so entries already in results are sorted together with the new ones.
		results.Sort(s_HitComparer);
	}

	class SkinnedHitComparer : IComparer<SkinnedCollisionHit>
	{
		#region IComparer<SkinnedCollisionHit> Members

		/// <summary>
		/// Orders hits by ascending distance. Equal distances compare as 0, and List.Sort is not
		/// stable, so the order of tied hits is unspecified.
		/// </summary>
		public int Compare(SkinnedCollisionHit x, SkinnedCollisionHit y)
		{
			if (x.distance > y.distance)
			{
				return 1;
			}
			else if (x.distance < y.distance)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		#endregion
	}

	private struct m_MeshValues
	{
		public Vector3[] InputVertices;
		public Matrix4x4[] InputBindposes;
		public BoneWeight[] InputBoneWeights;
		public Vector2[] MeshUvs;
		public int[] MeshTriangles;
		public byte[] BodyIdLookup;
		public Matrix4x4[] BoneMatrices;
		public int RefCounts;
	}
}
