/*
 * Holds one coloured mesh as vertices and faces. It serializes the mesh as the colour, then the
 * count-prefixed vertices, then the count-prefixed faces.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools { 
/// <summary>
/// ポリゴンデータ
/// </summary>
public class VizitMesh
{
    /// <summary>
    /// RGBカラー(Redが下位)
    /// </summary>
    public uint CGColor;
    /// <summary>
    /// 頂点リスト 3個/polygon
    /// </summary>
    public List<int[]> FaceList;
    /// <summary>
    /// 頂点座標リスト
    /// </summary>
    public List<VizitVertex> VertexList;
    // ********************************************************************
    // コンストラクタ
    // ********************************************************************
    public VizitMesh()
    {
        FaceList = new List<int[]>();
        VertexList = new List<VizitVertex>();
        CGColor = 0;
    }
    /// <summary>
    /// ファイル読み込み
    /// </summary>
    public void Read(BinaryReader reader)
    {
        // The colour is read as a raw uint, so its byte layout is kept exactly as stored.
        CGColor = reader.ReadUInt32();
        VertexList.Clear();
        int faceCount;
        int remaining;
        int vertexCount;
        VizitVertex item;
        vertexCount = reader.ReadInt32();
        if (0 < vertexCount) {
            remaining = vertexCount;
            do {
                item = new VizitVertex();
                item.Read(reader);
                VertexList.Add(item);
                remaining = remaining - 1;
            } while (remaining > 0);
        }
        FaceList.Clear();
        // Each face is read as exactly three Int32 values, which go into a new three-element
        // array.
        faceCount = reader.ReadInt32();
        if (0 < faceCount) {
            remaining = faceCount;
            do {
                int[] item2;
                item2 = new int[3];
                item2[0] = reader.ReadInt32();
                item2[1] = reader.ReadInt32();
                item2[2] = reader.ReadInt32();
                FaceList.Add(item2);
                remaining = remaining - 1;
            } while (remaining > 0);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// ファイル書き込み
    /// </summary>
    public void Write(BinaryWriter writer)
    {
        int k;
        int i;
        int[] face;
        int j;
        // The field order here must stay identical to Read: colour, vertex count and vertices,
        // then face count and faces.
        writer.Write(CGColor);
        writer.Write(VertexList.Count);
        i = 0;
        do {
            // Guards the do-while so that element 0 is never read from an empty list.
            if (0 >= VertexList.Count) {
                break;
            }
            VertexList[i].Write(writer);
            i = i + 1;
        } while (i < VertexList.Count);
        writer.Write(FaceList.Count);
        j = 0;
        do {
            if (0 >= FaceList.Count) {
                break;
            }
            face = FaceList[j];
            k = 0;
            // Writes face.Length values per face, while Read takes exactly three, so every face
            // must have three entries for the file to read back.
            do {
                if (0 >= face.Length) {
                    break;
                }
                writer.Write(face[k]);
                k = k + 1;
            } while (k < face.Length);
            j = j + 1;
        } while (j < FaceList.Count);
        GC.KeepAlive(this);
    }
}
}
