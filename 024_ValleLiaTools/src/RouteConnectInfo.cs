/*
 * Holds connection records read from XML and groups them in a dictionary keyed by a composite
 * string. RouteConnectGroup.Load turns each RouteConnectInfo element into a RouteConnectInfo and
 * splits its dotted ID into Shape, Depth and Type. It stores each record under the ID followed by
 * any non-empty RackType, HopperType and FlexType.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// A plain field holder; Load fills every field except HopperLength, ScurveLength and
    /// FlexibleSubsetID, which keep their defaults.
    /// </summary>
    public class RouteConnectInfo
    {
        public string BaseID;
        public string ID;
        public string GroupId;
        public string Shape;
        public string Depth;
        public string Type;
        public string RackType;
        public string HopperType;
        public string FlexType;
        public double Angle;
        public string Title;
        public string BtnText;
        public string Text;
        public double HopperLength;
        public double ScurveLength;
        public uint FlexibleSubsetID;
        public RouteConnectInfo()
        {
        }
    }

    public class RouteConnectGroup : Dictionary<string, RouteConnectInfo>
    {
        /// <summary>
        /// ID1 and ID2 must be set before Load, because each record's GroupId is built from them as
        /// "ID1.ID2".
        /// </summary>
        public string ID1;
        public string ID2;

        public RouteConnectGroup() : base()
        {
        }

        public void Load(XmlNodeList nodes)
        {
            RouteConnectInfo info;
            foreach (var node in nodes)
            {
                XmlElement item;
                item = node as XmlElement;
                if (item != null)
                {
                    string wk;
                    string[] vals;
                    // Nodes that are not RouteConnectInfo elements are ignored.
                    if (item.Name == "RouteConnectInfo")
                    {
                        info = new RouteConnectInfo();
                        info.GroupId = ID1 + "." + ID2;
                        info.BaseID = item.GetAttribute("BaseID");
                        info.ID = item.GetAttribute("ID");
                        info.Title = item.GetAttribute("Title");
                        info.BtnText = item.GetAttribute("BtnText");
                        info.RackType = item.GetAttribute("RackType");
                        info.HopperType = item.GetAttribute("HopperType");
                        info.FlexType = item.GetAttribute("FlexType");
                        info.Angle = StringConvert.ToDouble(item.GetAttribute("Angle"));
                        info.Text = item.InnerText;
                        // An ID with fewer than three valvavan-separated parts throws
                        // IndexOutOfRangeException here; parts after the third are ignored.
                        vals = info.ID.Split(new char[] { '.' });
                        info.Shape = vals[0];
                        info.Depth = vals[1];
                        info.Type = vals[2];
                        // Key example: ID "A.B.C" with RackType "R", no HopperType and FlexType
                        // "F" gives "A.B.CRF".
                        wk = info.ID;
                        if (!string.IsNullOrEmpty(info.RackType))
                        {
                            wk += info.RackType;
                        }
                        if (!string.IsNullOrEmpty(info.HopperType))
                        {
                            wk += info.HopperType;
                        }
                        if (!string.IsNullOrEmpty(info.FlexType))
                        {
                            wk += info.FlexType;
                        }
                        // Dictionary.Add throws ArgumentException if two elements produce the same
                        // key.
                        Add(wk, info);
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }
}
