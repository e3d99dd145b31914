/*
 * Holds the property and steel-size members of the partial Support class. Each setter compares the
 * new value with the current effective value and calls Backup before writing the field, so a write
 * that changes nothing does no backup. Weight reads the drawing primitives and adds up each steel
 * member's weight, found from the application's steel size tables. GetSteelSize and SetSteelSize
 * move section sizes between the ⑮–⑱ parameters and those tables. The route and insert point
 * methods read named primitives from the parts item and move them from part-local coordinates into
 * placed coordinates using PartsAlignmentInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using SteelSizeTable = ValleLia.Tools.SteelSizeTable;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Support : SteelParts, IModifyOnAxis, IModifyOnPlane, IModifyRectangleEdge, IMeasure, ISupport
    {
        #region IMeasure Members

        #region Public Methods

        /// <summary>
        /// True whenever the effective AntiseismicClass is not なし. That effective value can be a
        /// fallback class, so this can be true even when the stored field is なし but なし is not
        /// enabled.
        /// </summary>
        public bool IsAntiseismicSupport
        {
            get
            {
                return AntiseismicClass != SupportSelectionAntiseismicClass.なし;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Compares against the effective getter value, so asking for the state already
                // reported changes nothing and calls no Backup.
                if (IsAntiseismicSupport == value)
                {
                    return;
                }

                // Turning the flag on picks the first class from
                // GetCompatibleSupportSelectionAntiseismicClasses(true). If that list is empty,
                // nothing is written and the getter stays false.
                if (value)
                {
                    var items = GetCompatibleSupportSelectionAntiseismicClasses(true);
                    if (items.Count >= 1)
                    {
                        // Backup is called only once a change is certain, and always before the
                        // field is written.
                        Backup();

                        antiseismicClass = items[0];
                    }
                }
                else if (IsEnabledSupportSelectionAntiseismicClass(
                    SupportSelectionAntiseismicClass.なし))
                {
                    Backup();

                    antiseismicClass = SupportSelectionAntiseismicClass.なし;
                }
            }
        }

        /// <summary>
        /// The getter returns the stored field only if it is enabled for this support. Otherwise it
        /// returns the first compatible class, and if there is none, the enum's zero value.
        /// </summary>
        public SupportSelectionAntiseismicClass AntiseismicClass
        {
            get
            {
                if (IsEnabledSupportSelectionAntiseismicClass(antiseismicClass))
                {
                    return antiseismicClass;
                }

                var items = GetCompatibleSupportSelectionAntiseismicClasses(true);
                if (items.Count >= 1)
                {
                    return items[0];
                }

                // Reached only when the stored class is disabled and no compatible class exists.
                return 0;
            }
            set
            {
                // The setter does not check the value. A disabled class is still stored, but the
                // getter hides it behind the fallback. If the new value equals the fallback
                // already being reported, the method returns early and the stored field keeps its
                // old value.
                if (AntiseismicClass == value)
                {
                    return;
                }

                Backup();
        
                antiseismicClass = value;
            }
        }

        /// <summary>
        /// This flag is read by the indexer below. When it is true, the starred "(class*)" property
        /// names are never chosen.
        /// </summary>
        public bool UseOwnWeight
        {
            get
            {
                return useOwnWeight;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (UseOwnWeight == value)
                {
                    return;
                }
                Backup();
                useOwnWeight = value;
            }
        }

        /// <summary>
        /// Builds two property names and returns a property value. Example with class K and
        /// useOwnWeight false: the description name becomes 選定表種別(K*) if that property exists, else
        /// 選定表種別(K). The parameter name becomes 選定表種別E(K*) or 選定表種別E(K) in the same way. With class
        /// なし, both names stay without a suffix.
        /// </summary>
        public string this[[MarshalAs(UnmanagedType.U1)] bool isSupportingElectricRoute]
        {
            get
            {
                var descriptionName3 = "選定表種別";
                var parameterName3 = descriptionName3 + "E";
                if (AntiseismicClass != SupportSelectionAntiseismicClass.なし)
                {
                    var descriptionName4 = string.Format("({0}", AntiseismicClass.ToString()) + ")";
                    // The starred suffix is a separate property variant. It is tried first, and
                    // the unstarred "(K)" form is used when it is missing.
                    var parameterName4 = string.Format("({0}", AntiseismicClass.ToString()) + "*)";

                    var a3 = false;
                    var b3 = false;
                    // When useOwnWeight is true, a3 and b3 stay false, so both names take the
                    // unstarred class suffix.
                    if (!useOwnWeight)
                    {
                        a3 = (ContainsProperty(descriptionName3 + parameterName4) == true) ? true : a3;
                        b3 = ContainsProperty(parameterName3 + parameterName4) == true ? true : b3;
                    }
                    if (a3)
                    {
                        descriptionName3 = descriptionName3 + parameterName4;
                    }
                    else
                    {
                        descriptionName3 = descriptionName3 + descriptionName4;
                    }

                    if (b3)
                    {
                        parameterName3 = parameterName3 + parameterName4;
                    }
                    else
                    {
                        parameterName3 = parameterName3 + descriptionName4;
                    }
                }
                // The E-prefixed name is used only for electric routes, and only when that
                // property exists. Every other case falls back to the description name.
                if (isSupportingElectricRoute && ContainsProperty(parameterName3))
                {
                    return GetPropertyValue(parameterName3);
                }

                return GetPropertyValue(descriptionName3);
            }
        }

        /// <summary>
        /// Calls the indexer with this support's own IsSupportingElectricRoute flag.
        /// </summary>
        public string SupportSelectionTableName
        {
            get
            {
                return this[IsSupportingElectricRoute];
            }
        }

        /// <summary>
        /// A plain flag whose setter follows the same compare-then-Backup pattern.
        /// </summary>
        public bool HaveBrokenLine
        {
            get
            {
                return haveBrokenLine;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (HaveBrokenLine == value)
                {
                    return;
                }

                Backup();

                haveBrokenLine = value;
            }
        }

        /// <summary>
        /// Adds unit weight (kg per metre, from the steel size table) times member length (mm ×
        /// 0.001). Example: a table weight of 2.0 and a depth of 1500 adds 2.0 × 1.5 = 3.0.
        /// Primitives of any other type add nothing, and a null primitive set gives 0.
        /// </summary>
        public double Weight
        {
            get
            {
                var w = 0.0;

                var primitives = GetPrimitives(new ShadingDrawingSurface());
                if (primitives != null)
                {
                    foreach (Primitive primitive in primitives.Values)
                    {
                        // A Cube is weighed as a flat bar. Depth is the thickness,
                        // ShapeOfLower.Height is the width and ShapeOfLower.Width is the length.
                        if (primitive is Cube)
                        {
                            var c = (Cube)primitive;

                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = c.Depth;
                            var lb = c.ShapeOfLower.Height;
                            sizeItem.B = lb;
                            // GetUnitWeight returns -1 when no table row matches. For a Cube, that
                            // case falls back to the basic-weight formula.
                            var Kg = Support.GetUnitWeight("Steel.FlatType", sizeItem.H, lb, 0, 0);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg < 0)
                            {
                                sizeItem.Kg = Support.GetUnitWeightByBasicWeight(sizeItem.H, sizeItem.B);
                            }
                            w = c.ShapeOfLower.Width * 0.001 * sizeItem.Kg + w;
                        }
                        else if (primitive is SteelBracket)
                        {
                            // A bracket is weighed as three angle members sharing one L-type
                            // section, then two flat plates.
                            var i = (SteelBracket)primitive;

                            {
                                var aggregateDataSteel  = new AggregateDataSteel();

                                {
                                    SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                                    sizeItem.H = i.SteelHeightA;
                                    sizeItem.B = i.SteelHeightB;
                                    sizeItem.T1 = i.SteelThicknessB;
                                    var Tb = i.SteelThicknessA;
                                    sizeItem.T2 = Tb;
                                    var Kg = Support.GetUnitWeight("Steel.LType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                                    sizeItem.Kg = Kg;
                                    // Without an L-type table match, none of the three angle
                                    // members adds weight. No basic-weight fallback is used here.
                                    if (sizeItem.Kg >= 0)
                                    {
                                        {
                                            // Each angle member uses its own Depth as length, so
                                            // the three lengths can differ while the unit weight
                                            // is shared.
                                            var l = i.SteelOfLTypeH.Depth * 0.001;
                                            w = sizeItem.Kg * l + w;
                                        }

                                        {
                                            var l = i.SteelOfLTypeV.Depth * 0.001;
                                            w = sizeItem.Kg * l + w;
                                        }

                                        {
                                            var l = i.SteelOfLTypeD.Depth * 0.001;
                                            w = sizeItem.Kg * l + w;
                                        }
                                    }
                                }

                                {
                                    new AggregateDataSteel();

                                    {
                                        // The horizontal plate uses Thickness as H and Width as B,
                                        // and falls back to the basic-weight formula when the
                                        // table has no match.
                                        SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                                        sizeItem.H = i.SteelOfFlatTypeH.Thickness;
                                        var lb = i.SteelOfFlatTypeH.Width;
                                        sizeItem.B = lb;
                                        var Kg = Support.GetUnitWeight("Steel.FlatType", sizeItem.H, lb, 0, 0);
                                        sizeItem.Kg = Kg;
                                        if (sizeItem.Kg < 0)
                                        {
                                            sizeItem.Kg = Support.GetUnitWeightByBasicWeight(sizeItem.H, sizeItem.B);
                                        }

                                        var l = i.SteelOfFlatTypeH.Depth * 0.001;
                                        w = sizeItem.Kg * l + w;
                                    }

                                    {
                                        // The vertical plate is handled the same way, using its
                                        // own thickness, width and depth.
                                        SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                                        sizeItem.H = i.SteelOfFlatTypeV.Thickness;
                                        var lb = i.SteelOfFlatTypeV.Width;
                                        sizeItem.B = lb;
                                        var Kg = Support.GetUnitWeight("Steel.FlatType", sizeItem.H, lb, 0, 0);
                                        sizeItem.Kg = Kg;
                                        if (sizeItem.Kg < 0)
                                        {
                                            sizeItem.Kg = Support.GetUnitWeightByBasicWeight(sizeItem.H, sizeItem.B);
                                        }

                                        var l = i.SteelOfFlatTypeV.Depth * 0.001;
                                        w = sizeItem.Kg * l + w;
                                    }
                                }
                            }
                        }
                        else if (primitive is SteelOfLType)
                        {
                            // L-type members add weight only when the table matches exactly. No
                            // basic-weight fallback is used.
                            var s = (SteelOfLType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.HeightA;
                            sizeItem.B = s.HeightB;
                            sizeItem.T1 = s.ThicknessB;
                            var Tb = s.ThicknessA;
                            sizeItem.T2 = Tb;
                            var Kg = Support.GetUnitWeight("Steel.LType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                        else if (primitive is SteelOfCType)
                        {
                            // C-type members follow the same rule: they add weight only on an
                            // exact table match.
                            var s = (SteelOfCType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.HeightA;
                            sizeItem.B = s.HeightB;
                            sizeItem.T1 = s.ThicknessB;
                            var Tb = s.ThicknessA;
                            sizeItem.T2 = Tb;
                            var Kg = Support.GetUnitWeight("Steel.CType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                        else if (primitive is SteelOfLipType)
                        {
                            // A lip-type member passes HeightLip as T1 and Thickness as T2, so the
                            // lookup compares the lip height against the row's T1.
                            var s = (SteelOfLipType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.HeightA;
                            sizeItem.B = s.HeightB;
                            sizeItem.T1 = s.HeightLip;
                            var Tb = s.Thickness;
                            sizeItem.T2 = Tb;
                            var Kg = Support.GetUnitWeight("Steel.LipType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                        else if (primitive is SteelOfHType)
                        {
                            // H-type members add weight only on an exact table match.
                            var s = (SteelOfHType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.HeightA;
                            sizeItem.B = s.HeightB;
                            sizeItem.T1 = s.ThicknessB;
                            var Tb = s.ThicknessA;
                            sizeItem.T2 = Tb;
                            var Kg = Support.GetUnitWeight("Steel.HType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                        else if (primitive is SteelOfFlatType)
                        {
                            // A standalone flat bar also adds weight only on a table match. Unlike
                            // a Cube or the bracket plates, it has no basic-weight fallback.
                            var s = (SteelOfFlatType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.Thickness;
                            var lb = s.Width;
                            sizeItem.B = lb;
                            var Kg = Support.GetUnitWeight("Steel.FlatType", sizeItem.H, lb, 0, 0);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                        else if (primitive is SteelOfDactorType)
                        {
                            // Dactor-type members map their fields like the lip type: HeightLip is
                            // T1 and Thickness is T2.
                            var s = (SteelOfDactorType)primitive;
                            SteelSizeTable.Item sizeItem = new SteelSizeTable.Item();
                            sizeItem.H = s.HeightA;
                            sizeItem.B = s.HeightB;
                            sizeItem.T1 = s.HeightLip;
                            var Tb = s.Thickness;
                            sizeItem.T2 = Tb;
                            var Kg = Support.GetUnitWeight("Steel.DactorType", sizeItem.H, sizeItem.B, sizeItem.T1, Tb);
                            sizeItem.Kg = Kg;
                            if (sizeItem.Kg >= 0)
                            {
                                w = s.Depth * 0.001 * Kg + w;
                            }
                        }
                    }
                }

                return w;
            }
        }

        /// <summary>
        /// Returns a double rather than a bool. It gives 1 when Normal.IsParallel reports Normal
        /// parallel to ZVector and leaves the ref flag false, and 0 in every other case.
        /// </summary>
        public double IsNormalZ
        {
            get
            {
                var isZ = false;
                var axis = Point.ZVector;
                var normal = Normal;
                if (normal.IsParallel(axis, ref isZ) && !isZ)
                {
                    return 1;
                }
                return 0;
            }
        }

 
        /// <summary>
        /// A constant grouping key, the same for every Support.
        /// </summary>
        public override string AggregateBunruiKey
        {
            get
            {
                return "Machine";
            }
        }

        public override string AggregateGroupKey
        {
            get
            {
                return "Support";
            }
        }

        /// <summary>
        /// Steel supports give "main size", for example "M S". Hangers give the main name plus the
        /// steel and extend names, each added with a space only when it is not empty: main "M",
        /// empty steel and extend "E" give "M E". Any other support gives the main name, with null
        /// turned into "".
        /// </summary>
        public override string AggregateMachineName
        {
            get
            {
                if (IsSupportSteel)
                {
                    String temp = PartsMainName;
                    temp += " ";
                    temp += PartsSizeName;
                    return temp;
                }
                else if (IsHanger || IsHangerWithSteadyRest)
                {
                    String temp = PartsMainName;

                    if (string.IsNullOrEmpty(PartsSteelName) == false)
                    {
                        temp += " ";
                        temp += PartsSteelName;
                    }

                    if (string.IsNullOrEmpty(PartsExtendName) == false)
                    {
                        temp += " ";
                        temp += PartsExtendName;
                    }
                    return temp;
                }

                String MainName = PartsMainName;
                if (string.IsNullOrEmpty(MainName))
                {
                    MainName = "";
                }

                return MainName;
            }
        }

        /// <summary>
        /// For steel supports this returns the steel name, while AggregateMachineName already
        /// contains the size name. Other supports return the size name here.
        /// </summary>
        public override string AggregateModelNumber
        {
            get
            {
                if (IsSupportSteel)
                {
                    return PartsSteelName;
                }
                else
                {
                    return PartsSizeName;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns -1 as the "not found" result. Callers test Kg &lt; 0 or Kg &gt;= 0, so a row
        /// whose Kg is 0 still counts as found.
        /// </summary>
        internal static double GetUnitWeight(string key, double h, double b, double t1, double t2)
        {
            var item = GetSteelSize(key, h, b, t1, t2);
            if (item == null)
            {
                return -1;
            }
            else
            {
                return item.Kg;
            }
        }
        /// <summary>
        /// Turns millimetre sizes into centimetres before multiplying. Example: h 6 and b 50 give
        /// 0.6 × 5.0 = 3.0, so the result is 3.0 × StaticSettings.SteelBasicWeight.
        /// </summary>
        internal static double GetUnitWeightByBasicWeight(double h, double b)
        {
            var area = h * 0.1 * b * 0.1;
            return StaticSettings.SteelBasicWeight * area;
        }

        /// <summary>
        /// Returns null unless steel aggregation is enabled or the part is a base for isolation
        /// fitting. Otherwise it reads the section from parameters ⑮–⑱.
        /// </summary>
        SteelSizeTable.Item GetSteelSize([MarshalAs(UnmanagedType.U1)] bool sizeOnly)
        {
            if (IsEnabledSteelAggregate == false && PartsID.IsBaseForIsolationFitting() == false)
            {
                return null;
            }

            var h = this.GetParameterDouble("パラメータ⑮");

            var b = this.GetParameterDouble("パラメータ⑯");

            var t1 = this.GetParameterDouble("パラメータ⑰");

            var t2 = this.GetParameterDouble("パラメータ⑱");

            // With sizeOnly false, the type flags choose a table and an exact match is looked up.
            // On a match, the item's Clone() is returned instead of the table entry itself.
            if (!sizeOnly)
            {
                // If no type flag is set, the key stays empty. The lookup then returns null and
                // the code falls through to the parameter-only item.
                var key = "";
                if (IsSteelOfLType)
                {
                    key = "Steel.LType";
                }
                else if (IsSteelOfCType)
                {
                    key = "Steel.CType";
                }
                else if (IsSteelOfLipType)
                {
                    key = "Steel.LipType";
                }
                else if (IsSteelOfHType)
                {
                    key = "Steel.HType";
                }
                else if (IsSteelOfFlatType)
                {
                    key = "Steel.FlatType";
                }
                else if (IsSteelOfDactorType)
                {
                    key = "Steel.DactorType";
                }

                var result = GetSteelSize(key, h, b, t1, t2);
                if (result != null)
                {
                    return result.Clone();
                }
            }

            // Reached when sizeOnly is true or no table row matched. The item carries only the
            // four parameter values and no weight taken from the table.
            var item = new SteelSizeTable.Item();
            item.H = h;
            item.B = b;
            item.T1 = t1;
            item.T2 = t2;

            return item;
        }

        /// <summary>
        /// Does the full table lookup, that is, sizeOnly is false.
        /// </summary>
        SteelSizeTable.Item GetSteelSize()
        {
            return GetSteelSize(false);
        }

        /// <summary>
        /// Each key maps to one of the application's SteelSizeTable lists. An unknown key leaves
        /// items null and returns null.
        /// </summary>
        static SteelSizeTable.Item GetSteelSize(string key, double h, double b, double t1, double t2)
        {
            List<SteelSizeTable.Item> items = null;

            if (key == "Steel.LType")
            {
                items = ValleLia.Application.SteelSizeTable.LTypeItems;
            }
            else if (key == "Steel.CType")
            {
                items = ValleLia.Application.SteelSizeTable.CTypeItems;
            }
            else if (key == "Steel.LipType")
            {
                items = ValleLia.Application.SteelSizeTable.LipTypeItems;
            }
            else if (key == "Steel.HType")
            {
                items = ValleLia.Application.SteelSizeTable.HTypeItems;
            }
            else if (key == "Steel.FlatType")
            {
                items = ValleLia.Application.SteelSizeTable.FlatTypeItems;
            }
            else if (key == "Steel.DactorType")
            {
                items = ValleLia.Application.SteelSizeTable.DactorTypeItems;
            }

            if (items != null)
            {
                foreach (var item in items)
                {
                    // Scans in list order and returns the first row that matches with exact double
                    // equality. A value of 50.0001 will not match a row of 50. Flat-type lookups
                    // compare only H and B, so T1 and T2 are ignored for them.
                    if (h == item.H && b == item.B && (key == "Steel.FlatType" ||
                        (t1 == item.T1 && t2 == item.T2)))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same enable gate as GetSteelSize, so an item written here can be read back.
        /// Each field is written as ToString text into parameters ⑮–⑱.
        /// </summary>
        public void SetSteelSize(SteelSizeTable.Item item)
        {
            if (IsEnabledSteelAggregate == false && PartsID.IsBaseForIsolationFitting() == false)
            {
                return;
            }

            SetParameter("パラメータ⑮", item.H.ToString());
            SetParameter("パラメータ⑯", item.B.ToString());
            SetParameter("パラメータ⑰", item.T1.ToString());
            SetParameter("パラメータ⑱", item.T2.ToString());
            // Runs only after all four parameters are set, so linked route entities see the
            // complete new section.
            UpdateLinkRouteEntities();
        }

        /// <summary>
        /// Has an effect only for IsSupportSteelCounter parts, which get parameters ①, Ｚ and ② set
        /// to "0". Any other part is left unchanged.
        /// </summary>
        public void SetPlateSizeZero()
        {
            if (IsSupportSteelCounter)
            {
                SetParameter("パラメータ①", "0");
                SetParameter("パラメータＺ", "0");
                SetParameter("パラメータ②", "0");
            }
        }

        /// <summary>
        /// Moves the local route primitive into placed coordinates in this order: reverse, scale,
        /// rotate, then move. The move is last so the placement offset is neither scaled nor
        /// rotated. alignmentType changes only when a primitive is found.
        /// </summary>
        public XYZAxisAndSize GetSupportRoutePrimitive(ref SupportAlignmentType alignmentType)
        {
            var value = GetSupportRoutePrimitiveOriginal(ref alignmentType);
            if (value == null)
            {
                return null;
            }

            value.Reverse(PartsAlignmentInfo.ReverseX, PartsAlignmentInfo.ReverseY, PartsAlignmentInfo.ReverseZ);

            value.Scale(PartsAlignmentInfo.Scale);

            {
                var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                value.Rotate(rotateMatrix);
            }

            value.Move(PartsAlignmentInfo.Point);

            return value;
        }

        /// <summary>
        /// The alignment result is written into a local and then dropped.
        /// </summary>
        public XYZAxisAndSize GetSupportRoutePrimitive()
        {
            var dummy = SupportAlignmentType.Center;
            return GetSupportRoutePrimitive(ref dummy);
        }

        /// <summary>
        /// Looks for primitives whose names start with "(SupportRoutePoint", evaluated with
        /// ValueParameter. The first XYZAxisAndSize found is returned. A name containing "Center"
        /// gives Center alignment, and any other name gives BottomFace.
        /// </summary>
        XYZAxisAndSize GetSupportRoutePrimitiveOriginal(ref SupportAlignmentType alignmentType)
        {
            // This starts as an empty set, so a missing parts item leads to the Count check
            // failing and a null result.
            var primitives = new ValleLia.Primitives.Primitives();

            var partsItemState = GetPartsItem();
            if (partsItemState != null)
            {
                primitives = partsItemState.GetPrimitives(new[] { "(SupportRoutePoint" }, ValueParameter);
            }

            if (primitives != null && primitives.Count >= 1)
            {
                foreach (var n in primitives.Keys)
                {
                    if ((primitives[n] as XYZAxisAndSize) == null)
                    {
                        continue;
                    }

                    var type = n.Contains("Center") ? SupportAlignmentType.Center : SupportAlignmentType.BottomFace;
                    alignmentType = type;
                    return primitives[n] as XYZAxisAndSize;
                }

                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Every XYZAxis named "(SupportInsertPoint…" is reversed, rotated and then moved, with no
        /// scaling. This method never returns null: with no parts item or no matches, it returns an
        /// empty collection.
        /// </summary>
        public virtual SupportInsertItems GetSupportInsertItems()
        {
            SupportInsertItems items = new SupportInsertItems(); 

            XYZAxis axis;
            ValleLia.Primitives.Primitives primitives = null;

            var partsItemState = GetPartsItem();
            if (partsItemState != null)
            {
                primitives = partsItemState.GetPrimitives(new[] { "(SupportInsertPoint" }, ValueParameter);
            }

            if (primitives != null && primitives.Count >= 1)
            {
                foreach (var key in primitives.Keys)
                {
                    axis = primitives[key] as XYZAxis;
                    if (axis == null)
                    {
                        continue;
                    }

                    var basePoint = axis.BasePoint;
                    var xVector = axis.XVector;
                    var yVector = axis.YVector;
                    var zVector = axis.ZVector;

                    basePoint.Reverse(PartsAlignmentInfo.ReverseX, PartsAlignmentInfo.ReverseY,
                        PartsAlignmentInfo.ReverseZ);
                    xVector.Reverse(PartsAlignmentInfo.ReverseX, PartsAlignmentInfo.ReverseY,
                        PartsAlignmentInfo.ReverseZ);
                    yVector.Reverse(PartsAlignmentInfo.ReverseX, PartsAlignmentInfo.ReverseY,
                        PartsAlignmentInfo.ReverseZ);
                    zVector.Reverse(PartsAlignmentInfo.ReverseX, PartsAlignmentInfo.ReverseY,
                        PartsAlignmentInfo.ReverseZ);

                    {
                        var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                        // Rotation applies to the base point and all three axis vectors, but only
                        // the base point is moved afterwards, because direction vectors must not
                        // be translated.
                        basePoint *= rotateMatrix;
                        xVector *= rotateMatrix;
                        yVector *= rotateMatrix;
                        zVector *= rotateMatrix;
                    }

                    basePoint += PartsAlignmentInfo.Point;

                    // The ID, frame class and name all come from the primitive's key through the
                    // SupportInsertItem helpers.
                    items.Add(SupportInsertItem.CreateID(key), SupportInsertItem.CreateFrameClass(key), SupportInsertItem.CreateName(key), basePoint, xVector, yVector, zVector);
                }

                return items;
            }
            else
            {
                return items;
            }
        }

        /// <summary>
        /// Finds one insert point by the name built from its key, and the first key that matches
        /// wins. It applies only rotation and translation, without the Reverse step used by
        /// GetSupportInsertItems. Its result can therefore differ from that collection's entry when
        /// a reverse flag is set.
        /// </summary>
        public SupportInsertItem GetSupportInsertItem(string name)
        {
            XYZAxis axis;
            ValleLia.Primitives.Primitives primitives = null;

            var partsItemState = GetPartsItem();
            if (partsItemState != null)
            {
                primitives = partsItemState.GetPrimitives(new[] { "(SupportInsertPoint" }, ValueParameter);
            }

            if (primitives != null && primitives.Count >= 1)
            {
                foreach (var key in primitives.Keys)
                {
                    axis = primitives[key] as XYZAxis;
                    if (axis == null)
                    {
                        continue;
                    }

                    var n = SupportInsertItem.CreateName(key);
                    if (n != name)
                    {
                        continue;
                    }

                    var basePoint = axis.BasePoint;
                    var xVector = axis.XVector;
                    var yVector = axis.YVector;
                    var zVector = axis.ZVector;

                    {
                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            // The base point is rotated and then moved. The vectors below are only
                            // rotated.
                            basePoint = basePoint * rotateMatrix + PartsAlignmentInfo.Point;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            xVector = xVector * rotateMatrix;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            yVector = yVector * rotateMatrix;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            zVector = zVector * rotateMatrix;
                        }
                    }

                    return new SupportInsertItem(SupportInsertItem.CreateID(key), SupportInsertItem.CreateFrameClass(key), n, basePoint, xVector, yVector, zVector);
                }

                // Returned when some insert points exist but none has the requested name.
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the name lookup but matches on the ID built from the key. The first key whose ID
        /// equals id wins, with the same rotate-and-move transform and no Reverse step.
        /// </summary>
        public SupportInsertItem GetSupportInsertItem(Int16 id)
        {
            XYZAxis axis;
            ValleLia.Primitives.Primitives primitives = null;

            var partsItemState = GetPartsItem();
            if (partsItemState != null)
            {
                primitives = partsItemState.GetPrimitives(new[] { "(SupportInsertPoint" }, ValueParameter);
            }

            if (primitives != null && primitives.Count >= 1)
            {
                foreach (var key in primitives.Keys)
                {
                    axis = primitives[key] as XYZAxis;
                    if (axis == null)
                    {
                        continue;
                    }

                    var n = SupportInsertItem.CreateID(key);
                    if (n != id)
                    {
                        continue;
                    }

                    var basePoint = axis.BasePoint;
                    var xVector = axis.XVector;
                    var yVector = axis.YVector;
                    var zVector = axis.ZVector;

                    {
                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            basePoint = basePoint * rotateMatrix + PartsAlignmentInfo.Point;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            xVector = xVector * rotateMatrix;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            yVector = yVector * rotateMatrix;
                        }

                        {
                            var rotateMatrix = PartsAlignmentInfo.RotateMatrix;
                            zVector = zVector * rotateMatrix;
                        }
                    }

                    return new SupportInsertItem(n, SupportInsertItem.CreateFrameClass(key), SupportInsertItem.CreateName(key), basePoint, xVector, yVector, zVector);
                }

                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary> 同一経路を複数配置する機器定義か </summary>
        /// <returns>同一経路を複数配置するならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEnabledSupportMultiRoute()
        {
            // A support with no parts item is treated as not allowing multiple routes.
            var partsItem = GetPartsItem();
            if (partsItem == null)
            {
                return false;
            }
            return partsItem.IsSupportMultiRoute();
        }

        /// <summary> 支持線種による支持点作成ユーティリティの利用可否 </summary>
        /// <param name="key">支持線種</param>
        /// <returns>利用可ならtrue</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CanUseSupportCreateSystem(string key)
        {
            // True unless the key is one of the ten names listed. string.Equals here compares
            // case-sensitively, and a null key throws NullReferenceException.
            return !key.Equals("SupportSteelHangingBracketToBeam") &&
                !key.Equals("SupportSteelSteel") &&
                !key.Equals("SupportSteelVerticalSteelToSlab1") &&
                !key.Equals("SupportSteelVerticalSteelForDuctToSlab") &&
                !key.Equals("SupportSteelVerticalSteelToSlab2") &&
                !key.Equals("SupportSteelHangingBracketToBeam_Duct1") &&
                !key.Equals("SupportSteelHangingBracketToBeam1") &&
                !key.Equals("SupportSteelHangingBracketToBeam_Duct2") &&
                !key.Equals("SupportSteelHangingBracketToBeam2") &&
                !key.Equals("SupportSteelOneVerticalMemberToBeam");
        }

        #endregion
    }
}
