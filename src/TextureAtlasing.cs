/*
 * Value structs: a packing node's rect, texture and used flag, and an atlas result holding a
 * texture and meshes.
 */
using UnityEngine;
using System.Collections.Generic;


public struct Node
{
    public bool used;
    public Rect rect;
    public Texture2D texture;
}

public struct AtlasData
{
    public Texture2D atlasTexture;
    public List<Mesh> meshs;
}
