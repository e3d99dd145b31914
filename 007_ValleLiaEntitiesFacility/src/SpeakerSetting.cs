/*
 * Holds the drawing settings of a circle (radius, color, line width, pattern and paint flags)
 * together with the set of view IDs in which it is shown. The indexer switches display per view.
 * Read and Write persist everything under keys built from a caller-given prefix. ReplacedEntityID
 * and CopyViewportInfo update the ID set when views are replaced or copied, and TryGetShape turns
 * the radius into a circle at a given point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DCP = ValleLia.Primitives;
using DCT = ValleLia.Tools;
using DCD = ValleLia.Drawing;
using DCM = ValleLia.Math;
using DCA = ValleLia.Application;
using DBB = ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    [Serializable]
    internal class SpeakerSetting
    {
        public const double DefaultRadius = 10000.0;
        public const short DefaultColor = 0;
        public const short DefaultWidth = 1;
        public const short DefaultPattern = 0;
        public const DCD.PaintFlags DefaultPaint = 0;

        public double Radius;
        public short Color;
        public short Width;
        public short Pattern;
        public DCD.PaintFlags Paint;

        /// <summary>
        /// View IDs for which the indexer reports true. ReplacedEntityID swaps in a new collection,
        /// while Copy, Read and Initialize work on the existing one.
        /// </summary>
        private DCT.UInt32Collection showViewIDs;

        public SpeakerSetting()
        {
            showViewIDs = new DCT.UInt32Collection();

            Radius = DefaultRadius;
            Color = DefaultColor;
            Width = DefaultWidth;
            Pattern = DefaultPattern;
            Paint = DefaultPaint;
        }

        /// <summary>
        /// Setting true adds the view ID and setting false removes it; reading only tests
        /// membership.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ShowCircle")]
        public bool this[uint viewID]
        {
            get
            {
                bool ret = showViewIDs.Contains(viewID);

                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                if (value == true)
                {
                    showViewIDs.Add(viewID);
                }
                else
                {
                    showViewIDs.Remove(viewID);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy. A reference kept from here no longer follows
        /// this setting once ReplacedEntityID replaces the collection.
        /// </summary>
        public DCT.UInt32Collection GetShowViewIDs()
        {
            return showViewIDs;
        }

        /// <summary>
        /// Clears and refills this object's own collection instead of taking the source's, so after
        /// Copy the two settings do not share one list.
        /// </summary>
        public void Copy(SpeakerSetting source)
        {
            Radius = source.Radius;
            Color = source.Color;
            Width = source.Width;
            Pattern = source.Pattern;
            Paint = source.Paint;

            showViewIDs.Clear();
            foreach (UInt32 ID in source.showViewIDs)
            {
                showViewIDs.Add(ID);
            }
            GC.KeepAlive(this);
        }

        public SpeakerSetting Clone()
        {
            SpeakerSetting result = new SpeakerSetting();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// Existing view IDs are not cleared first, so reading into a used object appends to what
        /// it already holds. IDs are read from key.ShowViewID.0 up to the stored count minus one.
        /// </summary>
        public void Read(DCT.DictionaryReader reader, string key)
        {
            reader.ReadDouble(key + ".Radius", ref Radius);
            reader.ReadInt16(key + ".Color", ref Color);
            reader.ReadInt16(key + ".Width", ref Width);
            reader.ReadInt16(key + ".Pattern", ref Pattern);
            reader.ReadEnum<DCD.PaintFlags>(key + ".Paint", ref Paint);

            int idx = 0;
            int count = 0;
            reader.ReadInt32(key + ".ShowViewIDCount", ref count);
            for (idx = 0; idx < count; idx++)
            {
                UInt32 ID = 0;
                reader.ReadUInt32(key + ".ShowViewID." + idx, ref ID);
                showViewIDs.Add(ID);
            }
            GC.KeepAlive(this);
        }

        public void Write(DCT.DictionaryWriter writer, DCD.Viewports viewports, string key)
        {
            short sWk = 0;
            double dWk = 0.0;

            dWk = Radius;
            writer.WriteDouble(key + ".Radius", dWk);

            sWk = Color;
            writer.WriteInt16(key + ".Color", sWk);

            sWk = Width;
            writer.WriteInt16(key + ".Width", sWk);

            sWk = Pattern;
            writer.WriteInt16(key + ".Pattern", sWk);

            DCD.PaintFlags paint = Paint;
            writer.WriteEnum<DCD.PaintFlags>(key + ".Paint", paint);

            // idx advances only for IDs actually written, keeping the keys contiguous so that Read
            // can loop up to ShowViewIDCount. For IDs {0, 5, 7} with viewport 5 missing, it writes
            // 0 and 7 under indexes 0 and 1 and a count of 2. ID 0 is always written, and nothing
            // is filtered when viewports is null.
            int idx = 0;
            foreach (UInt32 ID in showViewIDs)
            {
                if (ID != 0)
                {
                    if (viewports != null)
                    {
                        if (viewports[ID] == null)
                        {
                            continue;
                        }
                    }
                }
                writer.WriteUInt32(key + ".ShowViewID." + idx, ID);
                idx++;
            }
            writer.WriteInt32(key + ".ShowViewIDCount", idx);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a new set by mapping each ID through info.Dictionary. IDs without an entry or
        /// mapped to 0 are dropped, and duplicates are kept once. hit records whether the old set
        /// held CopyViewportID.
        /// </summary>
        public void ReplacedEntityID(DBB.ReplacedInformation info)
        {
            DCT.UInt32Collection foo = new DCT.UInt32Collection();
            UInt32 usWK;
            bool hit = false;

            foreach (UInt32 ID in showViewIDs)
            {
                if (ID == info.CopyViewportID)
                {
                    hit = true;
                }
                usWK = 0;
                if (info.Dictionary.TryGetValue(ID, out usWK))
                {
                    if (usWK != 0)
                    {
                        if (foo.Contains(usWK) == false)
                        {
                            foo.Add(usWK);
                        }
                    }
                }
            }
            // With CopyViewportID 0 the mapped set is used as it stands; only nonzero same-name
            // IDs are added or removed below.
            if (info.CopyViewportID != 0)
            {
                if (hit == true)
                {
                    // 元々ビュー表示がオンだったのでビューポート同名のオブジェクトも設定する。
                    foreach (UInt32 ID in info.ViewportSameNameIDs)
                    {
                        if (ID != 0)
                        {
                            if (foo.Contains(ID) == false)
                            {
                                foo.Add(ID);
                            }
                        }
                    }
                }
                else
                {
                    // 元々ビュー表示がオフだったのでビューポート同名のを設定から削除する。
                    foreach (UInt32 ID in info.ViewportSameNameIDs)
                    {
                        if (ID != 0)
                        {
                            if (foo.Contains(ID) == true)
                            {
                                foo.Remove(ID);
                            }
                        }
                    }
                }
            }
            showViewIDs = foo;
        }
        
        /// <summary>
        /// Makes the copy view follow the source: it is added if the source is shown and removed
        /// otherwise.
        /// </summary>
        public void CopyViewportInfo(UInt32 sourceViewportID, UInt32 copyViewportID)
        {
            if (showViewIDs.Contains(sourceViewportID) == true)
            {  
                if (showViewIDs.Contains(copyViewportID) == false)
                {
                    showViewIDs.Add(copyViewportID);
                }
            }
            else
            {
                showViewIDs.Remove(copyViewportID);
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// A radius of 0.001 or less returns false without touching circle. Otherwise the circle
        /// lies in the XY plane around basePoint, with Z as normal and X as start vector.
        /// </summary>
        public bool TryGetShape(DCM.Point basePoint, ref DCM.Circle circle)
        {
            double radius;

            radius = Radius;
            if (radius - 0.001 <= 0)
            {
                return false;
            }
            circle.Center = basePoint; 
            circle.Normal = DCM.Point.ZVector; 
            circle.Vector = DCM.Point.XVector;
            circle.Radius = radius; 
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Same defaults as the constructor, but keeps the existing collection instance and only
        /// empties it.
        /// </summary>
        public void Initialize()
        {
            showViewIDs.Clear();

           	Radius = DefaultRadius;
            Color = DefaultColor;
            Width = DefaultWidth;
            Pattern = DefaultPattern;
            Paint = DefaultPaint;
        }
    }
}
