/*
 * Holds the three kinds of 3D export data (general polygon data, parts and reference parts) and
 * serializes them to a binary stream. Write emits a version header string, then three
 * count-prefixed sections in the fixed order general, parts, reference, and each item writes
 * itself. Read checks the header and consumes the same sections in the same order, so it must stay
 * in step with Write and with the item classes' own Read and Write. SetData and SetDataRange merge
 * other documents by appending their items. WriteVizitExport writes the whole document to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools { 
/// <summary>
/// 3ｄファイル
/// </summary>
public class VizitDocument
{
    #region 定数 FileVersion
    /// <summary>
    /// ファイルバージョン
    /// </summary>
    public const uint FileVersion = 1;
    #endregion

    #region private
    /// <summary>
    /// The lists are created once and never replaced, so references handed out by the properties
    /// stay valid after AllClear.
    /// </summary>
    private List<VizitGeneralData> generalDataList;
    private List<VizitPartsData> partsDataList;
    private List<VizitReferencePartsData> referencePartsDataList;
    #endregion

    #region public メソッド
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public VizitDocument()
    {
        generalDataList = new List<VizitGeneralData>();
        partsDataList = new List<VizitPartsData>();
        referencePartsDataList = new List<VizitReferencePartsData>();
    }
    #endregion

    #region プロパティ

    /// <summary>
    /// The properties hand out the live lists, so changes made by callers alter what Write emits.
    /// </summary>
    public List<VizitGeneralData> GeneralDataList
    {
        get { return generalDataList; }
    }

    public List<VizitPartsData> PartsDataList
    {
        get { return partsDataList; }
    }

    public List<VizitReferencePartsData> ReferencePartsDataList
    {
        get { return referencePartsDataList; }
    }

    public int GeneralDataCount
    {
        get
        {
            int ret = generalDataList.Count;
            GC.KeepAlive(this);
            return ret;
        }
    }
    public int PartsDataCount
    {
        get
        {
            int ret = partsDataList.Count;
            GC.KeepAlive(this);
            return ret;
        }
    }
    public int ReferencePartsDataCount
    {
        get
        {
            int ret = referencePartsDataList.Count;
            GC.KeepAlive(this);
            return ret;
        }
    }
    #endregion
    #region public メソッド
    /// <summary>
    /// 全てのデータをクリアする
    /// </summary>
    public void AllClear()
    {
        generalDataList.Clear();
        partsDataList.Clear();
        referencePartsDataList.Clear();
        GC.KeepAlive(this);
    }
    /// <summary>
    /// データを追加する
    /// </summary>
    public void SetData(VizitDocument data)
    {
        int i;
        int j;
        int k = 0;
        List<VizitGeneralData> generalList;
        // Appends the same item objects, not copies, so both documents then share them; existing
        // items are kept.
        if (0 < data.GeneralDataCount)
        {
            do
            {
                generalList = data.generalDataList;
                generalDataList.Add(generalList[k]);
                k = k + 1;
            }
            while (k < data.GeneralDataCount);
        }
        List<VizitPartsData> partsList;
        j = 0;
        if (0 < data.PartsDataCount)
        {
            do
            {
                partsList = data.partsDataList;
                partsDataList.Add(partsList[j]);
                j = j + 1;
            }
            while (j < data.PartsDataCount);
        }
        List<VizitReferencePartsData> referenceList;
        i = 0;
        if (0 < data.ReferencePartsDataCount)
        {
            do
            {
                referenceList = data.referencePartsDataList;
                referencePartsDataList.Add(referenceList[i]);
                i = i + 1;
            }
            while (i < data.ReferencePartsDataCount);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Does the same as SetData for each document in list order; e.g. two documents with 2 and 3
    /// general items add 5 general items in that order.
    /// </summary>
    public void SetDataRange(List<VizitDocument> datas)
    {
        int i;
        int j;
        int k;
        int m;
        List<VizitReferencePartsData> referenceList;
        List<VizitPartsData> partsList;
        List<VizitGeneralData> generalList;
        i = 0;
        if (0 < datas.Count) {
            do {
                k = 0;
                if (0 < datas[i].GeneralDataCount) {
                    do {
                        generalList = datas[i].generalDataList;
                        generalDataList.Add(generalList[k]);
                        k = k + 1;
                    } while (k < datas[i].GeneralDataCount);
                }
                j = 0;
                if (0 < datas[i].PartsDataCount) {
                    do {
                        partsList = datas[i].partsDataList;
                        partsDataList.Add(partsList[j]);
                        j = j + 1;
                    } while (j < datas[i].PartsDataCount);
                }
                m = 0;
                if (0 < datas[i].ReferencePartsDataCount) {
                    do {
                        referenceList = datas[i].referencePartsDataList;
                        referencePartsDataList.Add(referenceList[m]);
                        m = m + 1;
                    } while (m < datas[i].ReferencePartsDataCount);
                }
                i = i + 1;
            } while (i < datas.Count);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// 読み込み
    /// </summary>
    public void Read(BinaryReader reader)
    {
        // ReadString expects the length-prefixed string that BinaryWriter.Write(string) produces;
        // on a mismatched header the method returns with all lists unchanged.
        if (!reader.ReadString().StartsWith("VizitDocument 1")) {
            GC.KeepAlive(this);
            return;
        }
        // Each list is cleared just before its own section is read, so an exception part-way
        // leaves earlier sections replaced and later ones holding their old items.
        generalDataList.Clear();
        int remaining;
        VizitReferencePartsData referencePartsData;
        int referenceCount;
        VizitPartsData partsData;
        int partsCount;
        VizitGeneralData generalData;
        int generalCount;
        generalCount = reader.ReadInt32();
        // A zero or negative count reads no items; the do-while needs this guard because it would
        // otherwise run once.
        if (0 < generalCount)
        {
            remaining = generalCount;
            do
            {
                generalData = new VizitGeneralData();
                generalData.Read(reader);
                generalDataList.Add(generalData);
                remaining = remaining - 1;
            }while (remaining > 0);
        }
        partsDataList.Clear();
        partsCount = reader.ReadInt32();
        if (0 < partsCount)
        {
            remaining = partsCount;
            do
            {
                partsData = new VizitPartsData();
                partsData.Read(reader);
                partsDataList.Add(partsData);
                remaining = remaining - 1;
            }while (remaining > 0);
        }
        referencePartsDataList.Clear();
        referenceCount = reader.ReadInt32();
        if(0 < referenceCount)
        {
            remaining = referenceCount;
            do
            {
                referencePartsData = new VizitReferencePartsData();
                referencePartsData.Read(reader);
                referencePartsDataList.Add(referencePartsData);
                remaining = remaining - 1;
            }while(remaining > 0);
        }
        GC.KeepAlive(this);
    }
    /// <summary>
    /// 書き込み
    /// </summary>
    public void Write(BinaryWriter writer)
    {
        int i;
        int j;
        // Writes the header, then for each section its count followed by its items, in the order
        // Read expects.
        writer.Write("VizitDocument " + FileVersion);
        writer.Write(GeneralDataCount);
        int k;
        k = 0;
        if (0 < GeneralDataCount)
        {
            do
            {
                generalDataList[k].Write(writer);
                k = k + 1;
            } while (k < GeneralDataCount);
        }
        writer.Write(PartsDataCount);
        j = 0;
        if (0 < PartsDataCount)
        {
            do
            {
                partsDataList[j].Write(writer);
                j = j + 1;
            } while (j < PartsDataCount);
        }
        writer.Write(ReferencePartsDataCount);
        i = 0;
        if (0 < ReferencePartsDataCount)
        {
            do
            {
                referencePartsDataList[i].Write(writer);
                i = i + 1;
            } while (i < ReferencePartsDataCount);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// ファイル書き込み
    /// </summary>
    public bool WriteVizitExport(string filename)
    {
        FileStream stream;
        // FileMode.Create replaces any existing file; open or write errors propagate as
        // exceptions, so the true result only reports a completed write.
        stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
        BinaryWriter writer = new BinaryWriter(stream);
        Write(writer);
        stream.Close();
        GC.KeepAlive(this);
        return true;
    }
    #endregion
}
}
