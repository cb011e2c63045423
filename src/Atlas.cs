/*
 * Packs textures into one atlas and remaps mesh UVs onto it. PackTextures deduplicates and sorts
 * the textures, places each by first fit in a list of free and used rectangles, doubling the atlas
 * when nothing fits, and MakeTexture copies the pixels in. The node list and atlas size are
 * rebuilt by each PackTextures call, and AtlasMeshes reads the placed rectangles afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Atlas
{
	/// <summary>
	/// Used rectangles with their texture plus free leftovers; free space is split but never
	/// merged.
	/// </summary>
	private List<Node> m_Nodes = new List<Node>();
	private int m_CurrentWidth;
	private int m_CurrentHeight;
	private int m_initialSize;

	/// <summary>
	/// Repeats two in-place bubble passes until neither swaps: widest first, then equal widths by
	/// height, so 64x32, 128x16, 64x64 ends as 128x16, 64x64, 64x32.
	/// </summary>
	private void SortTextures(Texture2D[] textures)
	{
		// Sorts textures into descending order.

		bool swapped = true;
		while(swapped)
		{
			swapped = false;
			for(int i = 0; i < textures.Length - 1; ++i)
			{
				if (textures[i + 1].width > textures[i].width)
				{
					swapped = true;
					Texture2D temp = textures[i + 1];
					textures[i + 1] = textures[i];
					textures[i] = temp;
				}
			}
			for(int i = 0; i < textures.Length - 1; ++i)
			{
				if (textures[i + 1].width == textures[i].width && textures[i + 1].height > textures[i].height)
				{
					swapped = true;
					Texture2D temp = textures[i + 1];
					textures[i + 1] = textures[i];
					textures[i] = temp;
				}
			}
		}
	}

	private Texture2D[] ConsolidateTextures(Texture2D[] textures)
	{
		// Remove duplicate textures.

		List<int> ids = new List<int>();
		List<Texture2D> uniqueTextures = new List<Texture2D>();

		for(int i = 0; i < textures.Length; ++i)
		{
			int id = textures[i].GetInstanceID();
			if (!ids.Contains(id))
			{
				ids.Add(id);
				uniqueTextures.Add(textures[i]);
			}
		}

		return uniqueTextures.ToArray();
	}

	/// <summary>
	/// meshes[i] pairs with textures[i]; a duplicated texture has one atlas slot, and each mesh
	/// that used it is remapped to that same rectangle.
	/// </summary>
	public AtlasData AtlasMeshes(Mesh[] meshes, Texture2D[] textures)
	{
		// Make a atlased texture

		AtlasData data = new AtlasData();
		data.meshs = new List<Mesh>();
		data.atlasTexture = PackTextures(textures, true);

		// Regenerate meshes using atlas textures

		for(int i = 0; i < textures.Length; ++i)
		{
			for(int j = 0; j < m_Nodes.Count; ++j)
			{
				if (textures[i] == m_Nodes[j].texture)
				{
					data.meshs.Add(RepositionUvs(meshes[i], m_Nodes[j].rect, data.atlasTexture));
				}
			}
		}
		return data;
	}
	
	/// <summary>
	/// Needs at least one texture, as textures[0] sizes the square start node by its larger side,
	/// e.g. 256x128 gives 256x256. The caller's array is not reordered, since sorting works on the
	/// deduplicated copy.
	/// </summary>
	public Texture2D PackTextures(Texture2D[] textures, bool optimiseNodes = true)
	{
		// sort and remov duplicates

		m_Nodes = new List<Node>();
		textures = ConsolidateTextures(textures);
		SortTextures(textures);
		
		// create a node for the texture atlas

		if (textures[0].width > textures[0].height)
			m_initialSize = m_CurrentWidth = m_CurrentHeight = textures[0].width;
		else
			m_initialSize = m_CurrentWidth = m_CurrentHeight = textures[0].height;

		Node n = new Node();
		n.rect = new Rect(0f, 0f, m_initialSize, m_initialSize);
		n.used = false;
		n.texture = null;

		m_Nodes.Add(n);

		// Create nodes based on texture sizes

		for(int i = 0; i < textures.Length; ++i)
		{
			FindNode(textures[i]);
		}

		// remove unused nodes

		m_Nodes.RemoveAll(delegate(Node x)
		                  {
			// Leaves only placed textures for MakeTexture and AtlasMeshes.
			return !x.used;
		});

		// create new texture

		return MakeTexture();
	}

	/// <summary>
	/// RGB24 without mipmaps, so source alpha is dropped; GetPixels needs readable source textures.
	/// </summary>
	public Texture2D MakeTexture()
	{
		// create atlas and apply texture to it

		Texture2D atlasTexture = new Texture2D(m_CurrentWidth, m_CurrentHeight, TextureFormat.RGB24, false);
		Color[] pixels;
		for(int i = 0; i < m_Nodes.Count; ++i)
		{
			if(m_Nodes[i].used && m_Nodes[i].texture != null)
			{
				pixels = m_Nodes[i].texture.GetPixels();
				atlasTexture.SetPixels(Mathf.FloorToInt(m_Nodes[i].rect.x), Mathf.FloorToInt(m_Nodes[i].rect.y), m_Nodes[i].texture.width, m_Nodes[i].texture.height, pixels);
			}
		}
		
		// apply 
		
		atlasTexture.Apply();
		
		return atlasTexture;
	}

	/// <summary>
	/// Splits the first free node that fits on both sides. Otherwise it appends a free node the
	/// size of the atlas beside it, doubles that side and retries: a full 256x256 atlas grows to
	/// 512x256, then 512x512.
	/// </summary>
	public void FindNode(Texture2D texture)
	{
		// find the first available slot to add the next texture

		for(int i = 0; i < m_Nodes.Count; ++i)
		{
			if (!m_Nodes[i].used)
			{
				if (texture.width <= m_Nodes[i].rect.width && texture.height <= m_Nodes[i].rect.height)
				{
					SplitNode(i, texture);
					return;
				}
			}
		}

		// if there is no space, double the size of the node. 

		Node n = new Node();
		n.used = false;
		n.texture = null;
		if (m_CurrentWidth > m_CurrentHeight)
		{
			n.rect = new Rect(0f, m_CurrentHeight, m_CurrentWidth, m_CurrentHeight);
			m_CurrentHeight *= 2;
		}
		else
		{
			n.rect = new Rect(m_CurrentWidth, 0f, m_CurrentWidth, m_CurrentHeight);
			m_CurrentWidth *= 2;
		}
		m_Nodes.Add(n);
		FindNode(texture);
	}

	public void OptimiseNodeList()
	{
		// Only keep used nodes

		List<Node> optimisedNodes = new List<Node>();

		for(int i = 0; i < m_Nodes.Count; ++i)
		{
			if (m_Nodes[i].used)
			{
				optimisedNodes.Add(m_Nodes[i]);
			}
		}

		m_Nodes = optimisedNodes;
	}

	/// <summary>
	/// Puts the texture in the free node's lower-left corner; top takes the texture's width above
	/// it, right takes the remaining width at full height. A free 256x256 at the origin and a
	/// 128x64 texture give top (0,64,128,192) and right (128,0,128,256). Zero-size leftovers stay
	/// unused.
	/// </summary>
	public void SplitNode(int nodeIdx, Texture2D texture)
	{
		// Add node for texture

		Node newNode = new Node();
		newNode.used = true;
		newNode.rect = new Rect(m_Nodes[nodeIdx].rect.x, m_Nodes[nodeIdx].rect.y, texture.width, texture.height);
		newNode.texture = texture;

		// Create new spare top node.

		Node topNode = new Node();
		topNode.used = false;
		topNode.rect = new Rect(m_Nodes[nodeIdx].rect.x, m_Nodes[nodeIdx].rect.y + texture.height, texture.width, m_Nodes[nodeIdx].rect.height - texture.height);
		m_Nodes.Add(topNode);

		// Create new spare right node.

		Node rightNode = new Node();
		rightNode.used = false;
		rightNode.rect = new Rect(m_Nodes[nodeIdx].rect.x + texture.width, m_Nodes[nodeIdx].rect.y, m_Nodes[nodeIdx].rect.width - texture.width, m_Nodes[nodeIdx].rect.height);
		// Both spare nodes read the old rectangle, so it is replaced only after they are built.
		m_Nodes.Add(rightNode);

		// Replace old spare space with new node

		m_Nodes[nodeIdx] = newNode;
	}

	/// <summary>
	/// Maps each UV into the rectangle's share of the atlas: rect (128,0,128,64) in a 256x256 atlas
	/// turns (1,1) into (1,0.25). uv2 keeps the original UVs, and one UV per vertex is required.
	/// </summary>
	public Mesh RepositionUvs(Mesh mesh, Rect rect, Texture2D atlasTexture)
	{
		// create copy of mesh to manipulate

		Mesh newMesh = CopyMesh(mesh);

		// create new uv array
		
		Vector2[] tempUvs = new Vector2[newMesh.vertexCount];
		Vector2[] tempUv2s = new Vector2[newMesh.vertexCount];

		for(int i = 0; i < tempUvs.Length; ++i)
		{
			tempUvs[i] = newMesh.uv[i];
			tempUv2s[i] = newMesh.uv[i];
		}

		// bind new uv values

		float w = rect.width / atlasTexture.width;
		float h = rect.height / atlasTexture.height;
		float x = rect.x / atlasTexture.width;
		float y = rect.y / atlasTexture.height;
		
		for (int j = 0; j < tempUvs.Length; ++j)
		{
			tempUvs[j] = new Vector2((tempUvs[j].x * w) + x, (tempUvs[j].y * h) + y);
		}

		// Apply new Uvs

		newMesh.uv = tempUvs;
		newMesh.uv2 = tempUv2s;
		return newMesh;
	}

	private Mesh CopyMesh(Mesh mesh)
	{
		Mesh newMesh = new Mesh();

		newMesh.vertices = mesh.vertices;
		newMesh.uv = mesh.uv;
		newMesh.uv2 = mesh.uv2;
		newMesh.normals = mesh.normals;
		newMesh.tangents = mesh.tangents;
		newMesh.bindposes = mesh.bindposes;
		newMesh.boneWeights = mesh.boneWeights;
		newMesh.colors32 = mesh.colors32;
		newMesh.name = mesh.name + "_Copy";
		// Set after vertices because Unity checks triangle indices against the vertex count
		// already assigned.
		newMesh.triangles = mesh.triangles;

		newMesh.RecalculateBounds();
		return newMesh;
	}
}
