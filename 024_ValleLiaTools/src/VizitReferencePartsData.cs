/*
 * Holds one reference part: a base point, direction and normal vectors, a colour, a number and a
 * property record. It converts this data to and from the binary document format.
 */
using System;
using System.IO;
using ValleLia.Math;

namespace ValleLia.Tools { 
public class VizitReferencePartsData
{
    /// <summary>
    /// Read and Write both call into this object, so it must stay non-null.
    /// </summary>
    private VizitPropertyInfo propertyInfoList;
    public PointF BasePoint;
    public PointF Vector;
    public PointF Normal;
    public uint EntityCGColor;
    public uint ReferencePartsDataNo;
    // ********************************************************************
    // public
    // ********************************************************************
    public VizitReferencePartsData()
    {
        propertyInfoList = new VizitPropertyInfo();
    }
    /// <summary>
    /// プロパティ情報
    /// </summary>
    public VizitPropertyInfo PropertyInfoList
    {
        get { return propertyInfoList; }
        set { propertyInfoList = value; }
    }
    public void Read(BinaryReader reader)
    {
        float x;
        float y;
        float z;
        // The base point is stored divided by 1000 and scaled back up here, e.g. a stored 1.5
        // becomes 1500; Vector and Normal are kept unscaled.
        x = reader.ReadSingle() * 1000f;
        y = reader.ReadSingle() * 1000f;
        z = reader.ReadSingle() * 1000f;
        BasePoint = new PointF(x, y, z);
        x = reader.ReadSingle();
        y = reader.ReadSingle();
        z = reader.ReadSingle();
        Vector = new PointF(x, y, z);
        x = reader.ReadSingle();
        y = reader.ReadSingle();
        z = reader.ReadSingle();
        Normal = new PointF(x, y, z);
        EntityCGColor = reader.ReadUInt32();
        ReferencePartsDataNo = reader.ReadUInt32();
        propertyInfoList.Read(reader);
        GC.KeepAlive(this);
    }
    public void Write(BinaryWriter writer)
    {
        // Writes in the same order Read consumes, dividing the base point by 1000 so that a later
        // read gives back the original value, within float rounding.
        writer.Write(BasePoint.X / 1000f);
        writer.Write(BasePoint.Y / 1000f);
        writer.Write(BasePoint.Z / 1000f);
        writer.Write(Vector.X);
        writer.Write(Vector.Y);
        writer.Write(Vector.Z);
        writer.Write(Normal.X);
        writer.Write(Normal.Y);
        writer.Write(Normal.Z);
        writer.Write(EntityCGColor);
        writer.Write(ReferencePartsDataNo);
        propertyInfoList.Write(writer);
        GC.KeepAlive(this);
    }
}
}
