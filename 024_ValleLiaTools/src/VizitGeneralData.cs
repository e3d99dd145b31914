/*
 * Holds one general data block: a list of meshes plus a property record. Read and Write handle the
 * block's part of the document stream, a count-prefixed run of meshes followed by the property
 * record, in that order. The other members let callers fill and inspect the mesh list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools { 
/// <summary>
/// ポリゴンデータ
/// </summary>
public class VizitGeneralData
{
    #region private
    /// <summary>
    /// ポリゴンリスト (各ポリゴンは色毎)
    /// </summary>
    private List<VizitMesh> vizitMeshList;
    /// <summary>
    /// プロパティ情報
    /// </summary>
    private VizitPropertyInfo propertyInfoList;
    #endregion

    #region public メソッド
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public VizitGeneralData()
    {
        vizitMeshList = new List<VizitMesh>();
        propertyInfoList = new VizitPropertyInfo();
    }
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
            // An out-of-range index gives null instead of throwing.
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
    #endregion

    #region プロパティ
    /// <summary>
    /// プロパティ情報
    /// </summary>
    public VizitPropertyInfo PropertyInfoList
    {
        get { return propertyInfoList; }
        // Read and Write call into this object, so it must not be set to null before they run.
        set { propertyInfoList = value; }
    }
    #endregion

    #region public メソッド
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
        vizitMeshList.Add(data);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// リスト 追加
    /// </summary>
    public void AddRange(List<VizitMesh> datas)
    {
        int i = 0;
        do
        {
            // The check stops the do-while from indexing an empty list; otherwise each element is
            // copied in order.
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
    /// VizitGeneralData 追加
    /// </summary>
    public void AddRange(VizitGeneralData datas)
    {
        // Appends the other block's meshes as shared objects; its property record is not taken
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
    /// 読み込み
    /// </summary>
    public void Read(BinaryReader reader)
    {
        // The mesh list is replaced by what is read, while the same property object is kept and
        // read into afterwards.
        vizitMeshList.Clear();
        int remaining;
        int meshCount;
        VizitMesh item;
        meshCount = reader.ReadInt32();
        if (0 < meshCount)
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
        propertyInfoList.Read(reader);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// 書き込み
    /// </summary>
    public void Write(BinaryWriter writer)
    {
        int i;
        List<VizitMesh> list;
        list = vizitMeshList;
        // The count written here is the number of meshes Read loops over, so it must match the
        // meshes that follow.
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
        // Property data follows the meshes, matching the order in Read.
        propertyInfoList.Write(writer);
        GC.KeepAlive(this);
    }
    #endregion
}
}
