/*
 * Merges meshes or mesh-collider meshes into flat vertex, index and attribute lists held in a
 * MeshCombinerInfo. Each Combine entry point starts a fresh MeshCombinerInfo and passes it by ref
 * to an Accumulate helper per mesh, which shifts the mesh's triangle indices by the vertices
 * already gathered, transforms positions and appends them. An int of option bits, read with
 * CheckOptionBit, picks which vertex streams AccumulateMeshes copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshCombinerInfo
{
    /// <summary>
    /// Keyed by material instance ID; indices below hold every submesh's triangles in one list.
    /// </summary>
    public Dictionary<int, List<int>> submeshIndices = new Dictionary<int, List<int>>();

    public List<int> indices = new List<int>();
    public List<Vector3> vertices = new List<Vector3>();
    public List<Vector3> normals = new List<Vector3>();
    public List<Vector4> tangents = new List<Vector4>();
    public List<Vector2> uv = new List<Vector2>();
    public List<Vector2> uv2 = new List<Vector2>();
    public List<BoneWeight> bnWeights = new List<BoneWeight>();
    public List<Color32> colors = new List<Color32>();
}

public static class MeshCombiner
{
	/// <summary>
	/// The enum value is a bit position: an option with value 3 tests mask 8, so flags 0b1010 pass
	/// and 0b0010 do not.
	/// </summary>
	public static bool CheckOptionBit( int flags, MeshCombinerOptions opt )
	{
		int b = 1 << (int)opt;
		return ( flags & b ) == b;
	}
	
    static bool AccumulateMeshCollider( MeshCollider currentCollider, ref MeshCombinerInfo combinedMesh )
    {
        Mesh currentSharedMesh = currentCollider.sharedMesh;
		Vector3[] vertices = currentSharedMesh.vertices;

        // Every submesh indexes the same vertex array, so all share the offset of the vertices
        // gathered before this mesh; e.g. with 100 gathered, triangle 0,1,2 becomes 100,101,102.
        // Vertices are appended only after the loop, so the offset stays fixed.
        for (int i = 0; i < currentSharedMesh.subMeshCount; ++i)
        {
            int addedVertexCnt = combinedMesh.vertices.Count;
            int[] indices = currentSharedMesh.GetTriangles(i);
            for (int j = 0; j < indices.Length; ++j)
            {
                indices[j] += addedVertexCnt;
            }
            combinedMesh.indices.AddRange(indices);
        }

        // Positions go to world space with the collider's transform; only positions are gathered.
        Matrix4x4 locToWorldMatrix = currentCollider.transform.localToWorldMatrix;
        
        for( int idx = 0; idx < vertices.Length; ++idx )
        {
            vertices[idx] = locToWorldMatrix.MultiplyPoint3x4( vertices[idx] );
        }

        combinedMesh.vertices.AddRange(vertices);
        return true;
    }
	
	static bool AccumulateMeshes( Mesh currentSharedMesh, Matrix4x4 pointTrans, Material material, ref MeshCombinerInfo combinedMesh, int flags )
    {
		// Get info about output we should generate.
		bool genNormals = CheckOptionBit( flags, MeshCombinerOptions.Normals );
		bool genTangents = CheckOptionBit( flags, MeshCombinerOptions.Tangents );
		bool genUVs = CheckOptionBit( flags, MeshCombinerOptions.UVs );
		bool genUV2s = CheckOptionBit( flags, MeshCombinerOptions.UV2s );
		bool genBoneWeights = CheckOptionBit( flags, MeshCombinerOptions.BoneWeights );
		bool genColors = CheckOptionBit( flags, MeshCombinerOptions.Colors );

		// Grab sources from original.
		Vector3[] vertices = currentSharedMesh.vertices;
		Vector3[] normals = genNormals ? currentSharedMesh.normals : null;
		Vector4[] tangents = genTangents ? currentSharedMesh.tangents : null;
		Vector2[] UVs = genUVs ? currentSharedMesh.uv : null;
		Vector2[] UV2s = genUV2s ? currentSharedMesh.uv2 : null;
		BoneWeight[] boneWeights = genBoneWeights ? currentSharedMesh.boneWeights : null;
		Color32[] colors = genColors ? currentSharedMesh.colors32 : null;
		
		// Confirm data valid.
		if ( genNormals )
		{
			// Each requested stream needs one entry per vertex; a failing mesh returns before
			// anything is appended, keeping the requested streams aligned with the vertices.
			if ( normals == null || vertices.Length != normals.Length ) 
			{
				return false;
			}
		}
		if ( genTangents )
		{
			if ( tangents == null || vertices.Length != tangents.Length ) 
			{
				return false;
			}
		}
		if ( genUVs )
		{
			if ( UVs == null || vertices.Length != UVs.Length ) 
			{
				return false;
			}
		}
		if ( genUV2s )
		{
			if ( UV2s == null || vertices.Length != UV2s.Length ) 
			{
				return false;
			}
		}
		if ( genBoneWeights )
		{
			if ( boneWeights == null || vertices.Length != boneWeights.Length ) 
			{
				return false;
			}
		}
		if ( genColors )
		{
			if ( colors == null || vertices.Length != colors.Length ) 
			{
				return false;
			}
		} 

        for (int i = 0; i < currentSharedMesh.subMeshCount; ++i )
        {
            int materialId = material.GetInstanceID();
            List<int> submeshIndices;
            if (!combinedMesh.submeshIndices.TryGetValue(materialId, out submeshIndices))
            {
                submeshIndices = new List<int>();
                combinedMesh.submeshIndices.Add(materialId, submeshIndices);
            }
            
            // Indices are offset as in AccumulateMeshCollider; all submeshes go into the single
            // indices list.
            int addedVertexCnt = combinedMesh.vertices.Count;
            int[] indices = currentSharedMesh.GetTriangles(i);
            for( int j = 0; j < indices.Length; ++j )
            {
                indices[j] += addedVertexCnt;
            }
            combinedMesh.indices.AddRange(indices);
        }

        // Rotation built from the matrix's forward and up columns, so normals and tangents turn
        // with the mesh but ignore its scale and position.
        Quaternion albetMeshRot = Quaternion.LookRotation( pointTrans.GetColumn(2), pointTrans.GetColumn(1) );
        
        for( int idx = 0; idx < vertices.Length; ++idx )
        {
            vertices[idx] = pointTrans.MultiplyPoint3x4( vertices[idx] );
			
			if (normals != null)
            {
                normals[idx] = albetMeshRot * normals[idx];
            }
            
            if (tangents != null)
            {
                Vector3 rotatedTangent = albetMeshRot * (Vector3)tangents[idx];
                // w is kept since it holds the tangent's handedness, which a rotation does not
                // change.
                tangents[idx] = new Vector4( rotatedTangent.x, rotatedTangent.y, rotatedTangent.z, tangents[idx].w );
            }
        }

        combinedMesh.vertices.AddRange(vertices);
		
		if ( normals != null ) {
			combinedMesh.normals.AddRange(normals);
		}

        if (tangents != null)
        {
            combinedMesh.tangents.AddRange(tangents);
        }

		if ( UVs != null ) {
			combinedMesh.uv.AddRange(UVs);
		}

		if ( UV2s != null ) {
			combinedMesh.uv2.AddRange(UV2s);
		}

		if ( colors != null ) {
			combinedMesh.colors.AddRange(colors);
		}

		if ( boneWeights != null ) {
			combinedMesh.bnWeights.AddRange(boneWeights);
		}

        return true;
    }

    public static bool CombineColliders( IEnumerable<MeshCollider> collidersToCombine, out MeshCombinerInfo combinedMesh )
    {
        bool result = false;

        combinedMesh = new MeshCombinerInfo();
        foreach (var mc in collidersToCombine)
        {
            Mesh currentSharedMesh = mc.sharedMesh;
            if (currentSharedMesh == null)
            {
                result = true;
                continue;
            }
         
            // The call sits left of || so every collider is processed; a null sharedMesh is
            // skipped but still counts, so any non-empty input returns true and an empty one
            // false.
            result = AccumulateMeshCollider( mc, ref combinedMesh) || result;
        }

        return result;
    }
	
	public static bool CombineMeshes( List<Mesh> meshesToCombine, List<Matrix4x4> matracies, Material material, out MeshCombinerInfo combinedMesh, int flags )
	{
        bool result = false;
        combinedMesh = new MeshCombinerInfo();
        
        for( int cnt = 0; cnt < meshesToCombine.Count; cnt++ )
        { 
            // result is overwritten each pass, so it reports only the last mesh; matracies[cnt] is
            // the transform for meshesToCombine[cnt] and needs at least as many entries.
            result = AccumulateMeshes( meshesToCombine[cnt], matracies[cnt] , material, ref combinedMesh, flags );
        }
        
        return result;		
	}

    public static bool CombineMeshes( IEnumerable<Mesh> meshesToCombine, Material material, out MeshCombinerInfo combinedMesh, int flags )
    {
        bool result = false;

        combinedMesh = new MeshCombinerInfo();
        foreach( var mesh in meshesToCombine )
        { 
            // Meshes stay in their own space; the result is true if any mesh was accepted and
            // false for empty input, and a rejected mesh adds nothing.
            result = AccumulateMeshes( mesh, Matrix4x4.identity, material, ref combinedMesh, flags ) || result;
        }

        return result;
    }

    public static void WriteMeshDataToDisk( Mesh mesh, String fileName, String identifier )
    {
		if ( System.IO.File.Exists(fileName) == true ) 
		{
			return;
		}
    }
}
