/*
 * Holds one numbered part as a list of meshes. Read and Write handle it as the part number, the
 * mesh count and the meshes, in that order. VizitDocument calls them for each entry of its parts
 * section.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools { 
/// <summary>
/// VizitPartsData
/// ポリゴンデータ (各ポリゴンは色毎)
/// </summary>
public class VizitPartsData
{
    #region private
    /// <summary>
    /// ポリゴンリスト (各ポリゴンは色毎)
    /// </summary>
    private List<VizitMesh> vizitMeshList;
    #endregion

    #region public
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public VizitPartsData()
    {
        vizitMeshList = new List<VizitMesh>();
    }
    /// <summary>
    /// Written before the meshes and restored first by Read; nothing in this class assigns it
    /// otherwise.
    /// </summary>
    public uint VizitPartsDataNo;
    public List<VizitMesh> VizitMeshList
    {
        get { return vizitMeshList; }
    }
    /// <summary>
    /// ポリゴン (各ポリゴンの色毎 ｂ形式)
    /// </summary>
    public VizitMesh this[int index]
    {
        get
        {
            // An out-of-range index returns null rather than throwing.
            if (index >= 0 && vizitMeshList.Count > index)
            {
                VizitMesh ret = vizitMeshList[index];
                GC.KeepAlive(this);
                return ret;
            }
            GC.KeepAlive(this);
            return null;
        }
    }
    /// <summary>
    /// ポリゴン数
    /// </summary>
    public int Count
    {
        get
        {
            int ret = vizitMeshList.Count;
            GC.KeepAlive(this);
            return ret;
        }
    }
    /// <summary>
    /// ポリゴンリストをクリア
    /// </summary>
    public void Clear()
    {
        vizitMeshList.Clear();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// ポリゴン 追加
    /// </summary>
    public void Add(VizitMesh data)
    {
        // The mesh is stored by reference, so later changes to it show up here.
        vizitMeshList.Add(data);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// ポリゴン 追加
    /// </summary>
    public void AddRange(List<VizitMesh> datas)
    {
        int i = 0;
        do
        {
            // Guards the do-while so an empty list adds nothing instead of indexing element 0.
            if (0 >= datas.Count)
            {
                break;
            }
            vizitMeshList.Add(datas[i]);
            i = i + 1;
        }
        while (i < datas.Count);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// ポリゴン 追加
    /// </summary>
    public void AddRange(VizitPartsData datas)
    {
        // Copies the other part's meshes as shared references; its VizitPartsDataNo is not taken
        // over.
        int i = 0;
        do
        {
            if (0 >= datas.Count)
            {
                break;
            }
            vizitMeshList.Add(datas[i]);
            i = i + 1;
        }
        while (i < datas.Count);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// ファイル読み込み
    /// </summary>
    public void Read(BinaryReader reader)
    {
        VizitPartsDataNo = reader.ReadUInt32();
        // Existing meshes are discarded before reading; a zero or negative count leaves the list
        // empty.
        vizitMeshList.Clear();
        int remaining;
        int meshCount;
        VizitMesh item;
        meshCount = reader.ReadInt32();
        if(0 < meshCount)
        {
            remaining = meshCount;
            do
            {
                item = new VizitMesh();
                item.Read(reader);
                vizitMeshList.Add(item);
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
        int i;
        List<VizitMesh> list;
        writer.Write(VizitPartsDataNo);
        list = vizitMeshList;
        // Writes the count first, then each mesh, so Read knows how many VizitMesh records to
        // consume.
        writer.Write(list.Count);
        i = 0;
        do
        {
            if (0 >= vizitMeshList.Count)
            {
                break;
            }
            vizitMeshList[i].Write(writer);
            i = i + 1;
        } while (i < list.Count);
        GC.KeepAlive(this);
    }
    #endregion
}
}
