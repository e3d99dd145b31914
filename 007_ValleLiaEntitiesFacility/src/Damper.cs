/*
 * Models a two-ended duct damper. Chained items 1 and 2 are its connection ends, end 2 lies Length
 * from end 1 along the part vector, and both ends share one size. Settings sit in positional Data
 * slots 0 to 9, and the properties, GetParameter/SetParameter, Read/Write and the exports all
 * address them by the same index. GetPrimitives picks a double-line, end-on or symbol-based
 * single-line drawing and dispatches on DisplayType to GetPrimitives0, 1 or 2, which build on
 * GetPrimitivesBase (rectangular) or GetPrimitivesCircleBase (round). The singleVanes list holds,
 * per viewport, whether single-line vanes show.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// ダンパー類
    [Serializable]
    public class Damper : DuctParts, IMeasure, IModifyOnAxis, IDordeNoExport
    {
        /// <summary>
        /// Viewport IDs in which the single-line drawing shows vanes. The indexer reads and edits
        /// this list and never adds an ID twice. Copy rebuilds it entry by entry. Read and Write
        /// persist it as SingleVanes.Count plus SingleVanes.0, SingleVanes.1 and so on.
        /// ReplacedEntityID and CopyViewportInfo remap its IDs when viewports are replaced or
        /// copied.
        /// </summary>
        private List<uint> singleVanes;

        /// コンストラクタ
        public Damper()
        {
            // Only the vane list is created here. The Data slots are filled later by
            // InitializeData or Read, and the Data-backed properties below index those slots
            // directly, so one of those calls must come first.
            this.singleVanes = new List<uint>();
        }

        /// CEQDuct側から必要な子計算
        /// コピーしたダクトパーツ
        /// ダンパーとして処理した場合はTrue
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool CEQDuct_SetParameter(CEQItem item)
        {
            // Configures a duct item read from CEQ data when its BECode marks it as a damper. It
            // sets the connection category, the length between the first two connect points, the
            // damper type and mark text from the FG shape code, and the node base point and end
            // vectors. The result is true only in that case; for any other BECode nothing is
            // changed and false is returned.
            bool result = false;

            var i = item.Duct;
            {
                if (item.BECode == "0601" || item.BECode == "1601")
                {
                    result = true;
                    // The code selects the connection category: 0601 gives the rectangular-duct
                    // category and 1601 the spiral-duct category. These are the same category
                    // strings SetSpotPartsParameters writes into Size.Category.
                    if (item.BECode == "0601")
                    {
                        item.Duct.Parameters["接続口種類"] = "矩形ダクト系";
                    }
                    else if (item.BECode == "1601")
                    {
                        item.Duct.Parameters["接続口種類"] = "スパイラルダクト系";
                    }

                    // At least two connect items are needed. The length is the straight distance
                    // between them, rounded to 2 decimals. Example: points (0,0,0) and
                    // (0,250.004,0) give 250.004, stored as 250.
                    var vp = item.Facility.ConnectItems;
                    var len = vp[0].Point.Distance(vp[1].Point);
                    item.Duct.Parameters.set_Double("Length", Calc.Round(len, 2));

                    // FG is 1-based in the data, so subtracting 1 makes FG=1 hit case 0, and a
                    // missing FG defaults to 0, becomes -1 and takes the default branch.
                    // DamperType and DamperMarkText are the parameter names SetParameter maps to
                    // DisplayType (drawing family) and UsersCode (mark text), so several FG codes
                    // share a family but keep distinct marks. GetCEQFormat writes the marks back
                    // as FG = case index + 1; for example FG=9 reads as PFD here, and PFD exports
                    // as 9.
                    switch (i.ShapeDatas.GetInt32("FG", 0) - 1)
                    {
                        case 0://VD：風量調節ダンパー（手動）
                            item.Duct.Parameters["DamperType"] = "VD";
                            item.Duct.Parameters["DamperMarkText"] = "VD";
                            break;
                        case 1://FD：防火ダンパー（手動）
                            item.Duct.Parameters["DamperType"] = "FD";
                            item.Duct.Parameters["DamperMarkText"] = "FD";
                            break;
                        case 2://防火風量調整ダンパー（手動）
                            item.Duct.Parameters["DamperType"] = "FD";
                            item.Duct.Parameters["DamperMarkText"] = "FVD";
                            break;
                        case 3://MD：モーターダンパー
                            item.Duct.Parameters["DamperType"] = "MD";
                            item.Duct.Parameters["DamperMarkText"] = "MD";
                            break;
                        case 4://CD：チャンバーダンパー
                            item.Duct.Parameters["DamperType"] = "CD";
                            item.Duct.Parameters["DamperMarkText"] = "CD";
                            break;
                        case 5:
                            item.Duct.Parameters["DamperType"] = "SFD";
                            item.Duct.Parameters["DamperMarkText"] = "PD";
                            break;
                        case 6://SFD：煙感知器連動防火ダンパー
                            item.Duct.Parameters["DamperType"] = "SFD";
                            item.Duct.Parameters["DamperMarkText"] = "SFD";
                            break;
                        case 7://防火ダンパー（排煙連動）
                            item.Duct.Parameters["DamperType"] = "FD";
                            item.Duct.Parameters["DamperMarkText"] = "HFD";
                            break;
                        case 8:
                            item.Duct.Parameters["DamperType"] = "SFD";
                            item.Duct.Parameters["DamperMarkText"] = "PFD";
                            break;
                        case 9://防火ダンパー（防煙連動）
                            item.Duct.Parameters["DamperType"] = "FD";
                            item.Duct.Parameters["DamperMarkText"] = "SFMD";
                            break;
                        // Unknown FG values draw as VD but keep the mark text その他. GetCEQFormat
                        // maps that mark to code 0 on export.
                        default:
                            item.Duct.Parameters["DamperType"] = "VD";
                            item.Duct.Parameters["DamperMarkText"] = "その他";
                            break;
                    }

                    // The node base point is anchored on connect point 0. Below, connect point 0
                    // is made to face against MajorVector and connect point 1 along it, so the two
                    // ends point outward in opposite directions.
                    var f = item.Facility;
                    f.NodeBasePoint = item.Facility.ConnectItems[0].Point;
                    Point Vec_v;
                    // MajorVector is recomputed only when the two connect points differ;
                    // coincident points keep whatever MajorVector the facility already had.
                    // Example: points (0,0,0) and (0,250,0) give MajorVector (0,1,0), so connect
                    // item 0 gets (0,-1,0) and connect item 1 gets (0,1,0).
                    if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point)
                    {
                        var p = item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point;
                        Vec_v = p.UnitVector();
                        item.Facility.MajorVector = Vec_v;
                    }

                    var Vec_a = item.Facility.MajorVector * -1;


                    item.Facility.ConnectItems[0].Vector = Vec_a;
                    item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
                }
            }
            return result;
        }

        #region プロパティ

        /// マークの表示位置を取得する
        public override Point MarkPoint
        {
            get
            {
                // The mark sits at the midpoint of the two ends; for example, ends (0,0,0) and
                // (250,0,0) give (125,0,0). Both ends must exist. CenterLinePoint computes the
                // same point by a different formula.
                var p2 = this.get_ChainedItem(2).Point;
                var center = (this.get_ChainedItem(1).Point + p2) * 0.5;
                return center;
            }
        }

        /// 面データ ダンパーの記号（VD、FD、FVD、MD、CD、PD）
        public string Code
        {
            // Data slot 0. SetSpotPartsParameters keeps it equal to UsersCode, and Read/Write
            // store it under the key Code.
            get { return (string)get_Data(0); }
            set { set_Data(0, value); }
        }

        /// 面データ　ダンパーの名称（VD、FD、FVD、MD、CD、PD）
        public string UsersCode
        {
            // Data slot 1 holds the mark text drawn for the damper. It is compared in IsNearShape,
            // selects the CEQ damper code and the fire-compartment check colour, and is what the
            // DamperMarkText and PartsSubSetCode parameters return.
            get { return (string)get_Data(1); }
            set { set_Data(1, value); }
        }

        /// 面データ 空欄（名称）
        public string Name
        {
            // Data slot 2. SetSpotPartsParameters clears it and InitializeData defaults it to an
            // empty string, while Read defaults it to a fixed Japanese name when the key is
            // absent.
            get { return (string)get_Data(2); }
            set { set_Data(2, value); }
        }

        /// 面データ　表示タイプ（VD、FD、MD、SFD、CD）
        public string DisplayType
        {
            // Data slot 3 selects the drawing family in GetPrimitives: VD and FD go to
            // GetPrimitives0, MD and SFD to GetPrimitives1, and CD to GetPrimitives2. Any other
            // value draws question primitives. It also selects the fire-damper symbol in
            // GetSymbolPartsPath.
            get { return (string)get_Data(3); }
            set { set_Data(3, value); }
        }

        /// 長さ
        public double Length
        {
            // Data slot 4 is the distance between the two ends. Both SetChainedItem overloads
            // place end 2 this far from end 1 along the part vector, and the aggregate, CEQ and
            // fabrication outputs read it.
            get { return (double)get_Data(4); }
            set { set_Data(4, value); }
        }

        /// 線の種類 "あり(実線)","あり(破線)","なし"
        public string Lines
        {
            // Data slot 5. In double-line drawing, あり(実線) draws the vanes solid and あり(破線) draws
            // them broken. Any other text leaves the vane shapes out, although the vane cross line
            // is still drawn.
            get { return (string)get_Data(5); }
            set { set_Data(5, value); }
        }

        /// 羽根形状 特性表９（４）を選択
        public string StaticPressureWingsType
        {
            // Data slot 9: RectDamper.1 or RectDamper.2 selects the parallel or opposed wing row
            // in GetStaticPressureResults, and any other value keeps the single-blade row. Slots 6
            // to 8 have no property of their own. They are reached through DisplayMark and the
            // MarkTextSize and MarkTextColor parameters.
            get { return (string)get_Data(9); }
            set { set_Data(9, value); }
        }

        /// ダンパーの角度を取得する
        public double AngleOfDamper
        {
            get
            {
                // Measures how far the part's YVector is rotated about its axis, as the angle
                // Point.Angle returns, with a sign added so that rotations either way can be told
                // apart. The reference direction depends on whether Vector.IsNearXY() holds.
                var vec = this.Vector;


                double result;
                // In this case the reference is the global X axis. Example: YVector (0,-1,0) gives
                // an unsigned 90, which is turned into -90 because its Y is negative. A YVector
                // parallel to X keeps its unsigned 0 or 180.
                if (vec.IsNearXY() == true)
                {
                    //Y軸ベクトルとXベクトルがなす角を求める
                    var X = Point.XVector;
                    result = Point.Angle(this.YVector, X);
                    //X軸が直交していた場合における0ラジアン、πラジアン反転
                    var y = this.YVector;
                    if (y.IsParallel(X) == false)
                    {
                        var avector = this.YVector;
                        if (avector.Y < 0)
                        {
                            result = result * -1;
                        }
                    }
                }
                else
                {
                    // Otherwise the reference is Vector × (Vector × Z). For a unit Vector this is
                    // minus the part of Z perpendicular to the axis. Flipping it to a positive Z
                    // gives the upward direction across the axis, so the unsigned angle stays
                    // between 0 and 180.
                    var nz = Point.ZVector;
                    var crossVec = Point.Cross(this.Vector, nz);
                    var cvec = Point.Cross(this.Vector, crossVec);
                    //1：法線ベクトルｚ軸が正な方向になるように選択(垂直ダクト用)
                    var cuvec = cvec.UnitVector();
                    if (cuvec.Z < 0)
                    {
                        cuvec.op_MultiplicationAssignment(-1);
                    }

                    //法線ベクトルは正にしてあるので0から180°が取り帰される。
                    result = Point.Angle(this.YVector, cuvec);

                    // The sign comes from YVector itself. When YVector is parallel to X, a
                    // negative X makes the angle negative; otherwise a positive Y does. A YVector
                    // parallel to the reference keeps its unsigned 0 or 180.
                    if (this.YVector.IsParallel(cuvec) == false)
                    {
                        var x = Point.XVector;
                        var ydir = this.YVector;
                        if (ydir.IsParallel(x))
                        {
                            var ydir1 = this.YVector;
                            if (ydir1.X < 0)
                            {
                                result = result * -1;
                            }
                        }
                        else
                        {
                            var vydir = this.YVector;
                            if (vydir.Y > 0)
                            {
                                result = result * -1;
                            }
                        }
                    }
                }
                return result;
            }
            set
            {
                // Backup is called before any change. The incoming angle is then normalized into 0
                // to 360 by Angle.Revise360, so -90 becomes 270. The free-standing branch below
                // builds the new orientation from this value directly rather than adding it to the
                // current angle.
                this.Backup();
                value = Angle.Revise360(value);//角度を０から360までの間に丸める
                // A part with no container (ContainerID 0) is turned by rewriting
                // PartsAlignmentInfo.Normal. A part inside a container asks the container to
                // rotate it instead.
                if (this.ContainerID == 0)
                {
                    var info = this.PartsAlignmentInfo;
                    var vec = this.Vector;
                    if (vec.IsNearXY() == true)
                    {
                        // Rotating X about Z by the angle gives the wanted YVector direction, and
                        // the new normal is Vector × that direction, normalized. Example: Vector
                        // (1,0,0) with a rotated direction of (0,1,0) yields Normal (0,0,1).
                        var matrix = Matrix.RotationV(Point.ZVector, value);
                        var ydir = Point.XVector * matrix;
                        var normal = Point.Cross(this.Vector, ydir);//外積が法線方向
                        var un =  normal.UnitVector();
                        info.Normal = un;
                    }
                    else
                    {
                        // The same upward reference is used as in the getter. The rotation axis is
                        // Vector, negated when Vector.Y < 0 if X is perpendicular to Vector, and
                        // negated when Vector.X < 0 otherwise.
                        var nz = Point.ZVector;
                        var crossVec = Point.Cross(this.Vector, nz);
                        
                        var cvec = Point.Cross(this.Vector, crossVec);
                        //1：法線ベクトルｚ軸が正な方向になるように選択(垂直ダクト用)
                        var cuvec = cvec.UnitVector();
                        if (cuvec.Z < 0)
                        {
                            cuvec.op_MultiplicationAssignment(-1);
                        }

                        var angle = this.Vector;
                        var vec2 = this.Vector;
                        var xvs1 = Point.XVector;
                        if (xvs1.IsVertical(vec2))
                        {
                            var p = this.Vector;
                            if (p.Y < 0)
                            {
                                angle = -angle;
                            }
                        }
                        else
                        {
                            var p = this.Vector;
                            if (p.X < 0)
                            {
                                angle = -angle;
                            }
                        }

                        // The upward reference is rotated by the angle about that axis. The new
                        // normal is perpendicular to both the axis and the rotated reference.
                        var matrix2 = Matrix.RotationV(angle, value);
                        var rncul = cuvec * matrix2;
                        //2：ここを入力角度で回転させた方向を法線ベクトルとしておけば、後は成功する。
                        var normal = Point.Cross(this.Vector, rncul);
                        var un = normal.UnitVector();
                        info.Normal = un;
                    }

                    // The local info, with its new normal, is assigned back through the
                    // PartsAlignmentInfo property.
                    this.PartsAlignmentInfo = info;
                }
                else
                {
                    // Inside a container, the rotation is delegated to
                    // Container.AxisRotationContainer with a collection holding only this entity.
                    // Nothing happens if the container or the node cannot be found.
                    Container container = null;
                    var node = this.GetContainerNode(ref container);
                    if (container != null && node != null)
                    {
                        var entities = new DbEntities();
                        entities.Add(this.FindEntity(this.ID));
                        var vec = this.Vector;
                        //垂直・水平ダクト？
                        if (vec.IsNearXY() == true)
                        {
                            container.AxisRotationContainer(entities, value);

                        }
                        else
                        {
                            // When Vector.IsNearXY() does not hold, the sign depends on the node's
                            // movement. Its negated vector, flipped back when ReverseFlag is set,
                            // is measured in XY: 90° gives dir -1, 270° gives +1, and other angles
                            // give -1 below 90 or above 270 and +1 otherwise. Example: 45° gives
                            // dir -1, so the container receives +value; 180° gives dir 1, so it
                            // receives -value.
                            double dir = 1;
                            var vector = -node.Movement.Vector;
                            if (node.Movement.ReverseFlag == true)
                            {
                                vector = -vector;
                            }

                            var angle = Angle.Revise360(vector.AngleXY());

                            if (Angle.IsNear(angle, 90) == true)
                            {
                                dir = -1;
                            }
                            else if (Angle.IsNear(angle, 270) == false)
                            {
                                if (angle < 90 || angle > 270)
                                {
                                    dir = -1;
                                }
                            }


                            container.AxisRotationContainer(entities, -(value) * dir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Side of the damper relative to the route entity at route node 0 of its container node,
        /// used by the LROfDamper parameter and the fabrication export. It is None when the damper
        /// has no container node or that route entity is not a FacilityEntity.
        /// </summary>
        private LeftRight LROfDamper
        {
            get
            {
                Container container = null;
                var node = this.GetContainerNode(ref container);
                if (container != null && node != null)
                {
                    var entity = this.FindEntity(node.GetRouteNode(0).ID) as FacilityEntity;
                    if (entity == null) return LeftRight.None;
                    return this.GetDuctLROfDamper(entity);
                }
                return LeftRight.None;
            }
        }

        /// 属性部材情報面データ　「Note」（表示 true 非表示false)
        public bool DisplayMark
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Slot 6 is optional, so a Data list of only six entries reads as false.
                // GetPrimitives and Write test the same slot with the same length check.
                if (this.Data.Count > 6)
                {
                    return (bool)get_Data(6);
                }

                return false;
            }
            set
            {
                // The setter overwrites slot 6 when it exists, and appends it when Data holds
                // exactly six entries, which keeps the slot order. With fewer than six entries the
                // value is dropped.
                if (this.Data.Count > 6)
                {
                    set_DataOnly(6, value);
                }
                else if (this.Data.Count == 6)
                {
                    this.Data.Add(value);
                }
            }
        }

        /// 単線羽根表示フラグを返す
        /// ビューポートのＩＤ
        [System.Runtime.CompilerServices.IndexerName("SingleVane")]
        public bool this[uint viewportID]
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A viewport is flagged when its ID is in singleVanes. A null list reads as false
                // for every viewport.
                var result1 = this.singleVanes;
                if (result1 == null)
                {
                    return false;
                }

                var result = result1.Contains(viewportID);
                return result;
            }
            set
            {
                // Nothing changes when the list is null. Setting true adds the ID once and setting
                // false removes it. Backup is called in both cases, even when the ID already has
                // the requested state.
                if (this.singleVanes != null)
                {
                    this.Backup();
                    if (value == true)
                    {
                        if (this.singleVanes.Contains(viewportID) == false)
                        {
                            this.singleVanes.Add(viewportID);
                        }
                    }
                    else
                    {
                        if (this.singleVanes.Contains(viewportID) == true)
                        {
                            this.singleVanes.Remove(viewportID);
                        }
                    }
                }
            }
        }

        /// 新しい文字サイズ用
        public string FormatedSize
        {
            get
            {
                // Builds the size text from a template holding {#Link#}...{#/Link#} fields.
                // Unfixed sizes use a fixed template. Otherwise the template comes from the
                // rectangular or round size-format setting, chosen by IsShowCenterLine, with the
                // same fixed text as the fallback.
                string formatedSize = "";

                //描画サイズ変更サイズ指定テキスト＋使用部材＋接続口のサイズ指定文字

                var formatText = "";
                if (this.UnfixedSize)
                {
                    var linkFormatText1 = "{#Link#}:0:PartsSubSet.PartsSubSetCode::材料の略号" + "{#/Link#} ";
                    formatText = linkFormatText1;
                }
                else
                {
                    string formatName;
                    if (this.IsShowCenterLine() == false)
                    {
                        formatName = "StaticSettings.Facility.SizeFormatDamperRect";
                    }
                    else
                    {
                        formatName = "StaticSettings.Facility.SizeFormatDamperCircle";
                    }

                    formatText = ValleLia.Application.Settings.GetString(formatName,
                        "{#Link#}:0:PartsSubSet.PartsSubSetCode::材料の略号" + "{#/Link#}");
                }

                // Each pass copies the literal text before the field, splits the field on ':' and
                // renders PropertyInfos[part 2] with format part 3. Example:
                // {#Link#}:0:PartsSubSet.PartsSubSetCode::材料の略号 splits into five parts, giving
                // property PartsSubSet.PartsSubSetCode with an empty format. In the remaining
                // text, the first {#/Link#} must come after the first {#Link#}, because the
                // closing tag is searched from the start.
                var index = formatText.IndexOf("{#Link#}");
                while (index >= 0)
                {
                    formatedSize += formatText.Substring(0, index);
                    var linkText = formatText.Substring(index, formatText.IndexOf("{#/Link#}") - index);
                    var linkParams1 = linkText.Split(':');
                    formatedSize += this.GetPropertyText(ValleLia.Application.PropertyInfos[linkParams1[2]], linkParams1[3]);
                    formatText = formatText.Substring(formatText.IndexOf("{#/Link#}") + "{#/Link#}".Length);
                    index = formatText.IndexOf("{#Link#}");
                }

                // Text after the last field, such as the trailing space of the unfixed template,
                // is appended as it is.
                if (!string.IsNullOrEmpty(formatText))
                {
                    formatedSize += formatText;
                }

                // Unfixed sizes get the [サイズ未定] marker unless the part is a design symbol.
                if (this.UnfixedSize && this.IsDesignSymbol() == false)
                {
                    formatedSize += "[サイズ未定]";
                }

                return formatedSize;
            }
        }

        /// OldFormatedSize
        public string FormatedSizeOld
        {
            get
            {
                // Fixed layout. Rectangular parts give UsersCode, a space and W×H, or H×W when
                // IsSizeSwap holds; for example, VD 500×300. Round parts give UsersCode, a space,
                // the diameter and φ; for example, VD 400φ.
                string formatedSize = "";
                var mark = "φ";
                var space = " ";
                if (this.IsShowCenterLine() == false)
                {
                    var batPoint = "×";
                    space = " ";
                    formatedSize = this.UsersCode + space + this.get_DuctW(1) + batPoint + this.get_DuctH(1);
                    if (this.IsSizeSwap() == true)
                    {
                        batPoint = "×";
                        space = " ";
                        formatedSize = this.UsersCode + space + this.get_DuctH(1) + batPoint + this.get_DuctW(1);
                    }

                    return formatedSize;
                }
                else
                {
                    space = " ";
                    formatedSize = this.UsersCode + space + this.get_DuctW(1) + mark;
                    return formatedSize;
                }
            }
        }

        /// 省略してないチェインポイント
        public override Point CenterLinePoint
        {
            get
            {
                // Midpoint of the two ends, the same point as MarkPoint. GetParameter returns it
                // for MiddlePoint, and CreateSearchPoints adds it as the MiddlePoint search point.
                var node = this.get_ChainedItem(1).Point;
                var node1 = this.get_ChainedItem(2).Point;
                var middlepoint = node1 + node;
                var result = middlepoint / 2;


                return result;
            }
        }

        /// Damperのサイズ表示（桁数調整無し（全角×）） 
        /// 但しDuctsizeを削除
        public string DamperSizeWithoutUsersCode
        {
            get
            {
                // Returns an empty string unless both Duct_W and Duct_H are available. The length
                // prefers the ToolTipLength parameter and otherwise rounds Length to whole units.
                // Example: W 500, H 300 and Length 250.4 give 500W×300H 250L.
                // FabricateDuctUnitSizeText puts UsersCode in front of this text.
                var lengthText = (string)null;
                var hText = (string)null;
                var wText = (string)null;

                if (this.GetParameter("Duct_W", ref wText) &&
                    this.GetParameter("Duct_H", ref hText))
                {
                    lengthText = (string)null;
                    //「ToolTipLength」を優先
                    if (this.GetParameter("ToolTipLength", ref lengthText) == false)
                    {
                        var ceil = Calc.Round(this.Length, 0);
                        lengthText = ceil.ToString();
                    }

                    var damperSizeText = wText + "W×" + hText + "H" + " " + lengthText + "L";

                    return damperSizeText;
                }

                return "";
            }
        }

        /// primitivesに表示することになっている要素を反転させるかどうか？（工場兼用チェックを可能にするためにTrueの場合表の示と裏表示を入れ替える）
        public bool PrimitivesReverse
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Stored as a text property named PrimitivesReverse, which defaults to the text of
                // false. GetPrimitivesReverse uses it whenever the container node itself is not
                // reversed.
                var defaultValue = false;
                var propertyValue = this.GetPropertyValue("PrimitivesReverse", defaultValue.ToString());
                var result = StringConvert.ToBoolean(propertyValue);
                return result;
            }
            set
            {
                // Only an actual change is written, and only when chained items exist. Switching
                // on is always allowed; switching off needs ChainedItems.IsAllConnect().
                // ResetPrimitivesReverse clears the stored property.
                if (this.PrimitivesReverse != value && ChainedItems != null)
                {
                    if (ChainedItems.IsAllConnect() == true || value == true)
                    {
                        this.Backup();
                        var valueName = "PrimitivesReverse";
                        this.SetPropertyValue(valueName, value.ToString());
                    }
                }
            }
        }

        //入力のValue1
        private double ChainedItem1Value1
        {
            get
            {
                // First size value of end 1. The drawing methods use it as the starting width, and
                // the mark placement uses it as the offset along YVector.
                var chaindValue1 = this.get_ChainedItem(1).Size.Value1;
                var result = chaindValue1;
                return result;
            }
        }

        //入力のValue2
        private double ChainedItem1Value2
        {
            get
            {
                // Falls back to Value1 when Value2 is near zero, so a size given only by a
                // diameter yields equal width and height; for example, Value1 400 with Value2 0
                // returns 400.
                var chaindValue2 = this.get_ChainedItem(1).Size.Value2;
                if (Calc.IsNearZero(chaindValue2) == true)
                {
                    var chaindVaue1 = this.get_ChainedItem(1).Size.Value1;
                    return chaindVaue1;
                }

                var result = chaindValue2;
                return result;
            }
        }

        #endregion

        #region 親フラットメソッド

        /// チェインアイテムを作成する（ダンパーは２つ固定１通り）
        public override void CreateChainedItem()
        {
            // The default chained items are built only when none exist, so existing ends, sizes
            // and positions are kept.
            var chainedItems = this.items;
            if (chainedItems == null || chainedItems.Count == 0)
            {
                base.CreateChainedItem();
            }
        }

        /// パーツの種類に応じたプリミティブ、オフセット値, 回転を行わせるためのデータ等を作成し取り帰す
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface,
            ref ContainerNode thisNode)
        {
            // Draws question primitives unless both ends exist, are not kinked and DisplayType is
            // a known family. Without single-line depiction it draws the double-line form and sets
            // thisNode to the container node. With single-line depiction, a hidden viewport yields
            // only a dummy point, an end-on rectangular duct is drawn as its real shape at the
            // single-line scale, and other views draw the symbol parts item at the mark point.
            Primitives.Primitives prims = null;

            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                if (this.IsKinkChainedItem(this.ChainedItems) != true)
                {
                    if (this.canSingleDepiction(drawingSurface) == false)
                    {
                        thisNode = this.GetContainerNode();
                        // The vane tilt follows the container node: a reversed movement forces
                        // reverse, and otherwise the PrimitivesReverse property decides (see
                        // GetPrimitivesReverse).
                        var reverse = this.GetPrimitivesReverse(thisNode);

                        // VD and FD share GetPrimitives0 (the handle sphere), MD and SFD share
                        // GetPrimitives1 (the box), and CD uses GetPrimitives2 (the arm and
                        // weight). Within those methods, FD draws its sphere and SFD its box as an
                        // outline; otherwise each pair draws the same.
                        if (this.DisplayType == "VD")
                        {
                            prims = this.GetPrimitives0(drawingSurface, false, reverse);
                        }
                        else if (this.DisplayType == "FD")
                        {
                            prims = this.GetPrimitives0(drawingSurface, false, reverse);
                        }
                        else if (this.DisplayType == "MD")
                        {
                            prims = this.GetPrimitives1(drawingSurface, false, reverse);
                        }
                        else if (this.DisplayType == "SFD")
                        {
                            prims = this.GetPrimitives1(drawingSurface, false, reverse);
                        }
                        else if (this.DisplayType == "CD")
                        {
                            prims = this.GetPrimitives2(drawingSurface, false, reverse);
                        }
                        else
                        {
                            return this.GetQuestionPrimitives(drawingSurface);
                        }

                        // Slot 6 is the DisplayMark flag. Mark text is added under the key mark
                        // only when GetPrimitiveAlignmentMark returns a text. It returns none for
                        // an empty UsersCode, a non-positive text size, or an in-plane duct on a
                        // surface other than Floorplan or Shaft.
                        if (this.Data.Count > 6 && (bool)this.get_Data(6))
                        {
                            var pmark = this.GetPrimitiveAlignmentMark(drawingSurface);
                            if (pmark != null)
                            {
                                prims.Add("mark", pmark);
                            }
                        }
                    }
                    else
                    {
                        // In single-line depiction, a viewport whose SingleHide flag is set draws
                        // nothing but a dummy point at BasePoint.
                        if (get_SingleHide(drawingSurface.ViewportID) == true)
                        {
                            var hidprims = new Primitives.Primitives();
                            var dummyPoint = this.BasePoint;
                            hidprims.Add("DummyPoint", this.GetDummyPointPrimitive(dummyPoint));
                            return hidprims;
                        }

                        // The view direction in model space is the surface Z axis passed through
                        // TransformReverseMatrix. When the part vector is parallel to it and the
                        // duct is rectangular, the duct is seen end-on, and its actual shape is
                        // drawn at the single-line scale.
                        var vec = this.Vector;
                        var vec2 = drawingSurface.TransformReverseMatrix;
                        var vec3 = Point.ZVector * vec2;
                        if (vec.IsParallel(vec3) == true && IsShowCenterLine() == false)
                        {
                            //hide?
                            if (this.IsHideMarkScale(drawingSurface, 1) == true)
                            {
                                var hidprims = new Primitives.Primitives();
                                var dummyPoint = this.BasePoint;
                                hidprims.Add("DummyPoint", this.GetDummyPointPrimitive(dummyPoint));
                                return hidprims;
                            }

                            thisNode = this.GetContainerNode();
                            var reverse = this.GetPrimitivesReverse(thisNode);
                            if (this.DisplayType == "VD")
                            {
                                prims = this.GetPrimitives0(drawingSurface, true, reverse);
                            }
                            else if (this.DisplayType == "FD")
                            {
                                prims = this.GetPrimitives0(drawingSurface, true, reverse);
                            }
                            else if (this.DisplayType == "MD")
                            {
                                prims = this.GetPrimitives1(drawingSurface, true, reverse);
                            }
                            else if (this.DisplayType == "SFD")
                            {
                                prims = this.GetPrimitives1(drawingSurface, true, reverse);
                            }
                            else if (this.DisplayType == "CD")
                            {
                                prims = this.GetPrimitives2(drawingSurface, true, reverse);
                            }
                            else
                            {
                                return this.GetQuestionPrimitives(drawingSurface);
                            }

                            // An empty result is replaced by a dummy point at BasePoint, so the
                            // part still yields one primitive.
                            if (prims != null && prims.Count == 0)
                            {
                                var point = this.BasePoint;
                                prims.Add("point", this.GetDummyPointPrimitive(point));
                            }
                        }
                        else
                        {
                            // In the symbol path, PartsAlignmentInfo is read into a local, and its
                            // point and scales are overwritten for this drawing only. The local is
                            // never assigned back to the property.
                            var info = this.PartsAlignmentInfo;

                            var partsItemForMark = this.GetSymbolPartsItem();
                            // A missing symbol parts item, or one with no parts and no property
                            // data, draws question primitives.
                            if (partsItemForMark == null || (partsItemForMark.Parts.Count == 0 &&
                                                             partsItemForMark.IsEmptyPropertyDatas() == true))
                            {
                                return this.GetQuestionPrimitives(drawingSurface);
                            }

                            //２点間の中点でなくて、マークの表示タイプのライン中央に描く
                            Container container = null;
                            var isFixedMarkPoint = false;
                            // When GetMarkPoint reports the point as not fixed,
                            // GetMarkInterpolater supplies the factor markScaleWay. That factor
                            // scales the symbol and also feeds IsHideMarkScale.
                            var p = this.GetMarkPoint(drawingSurface, ref container, ref thisNode, ref isFixedMarkPoint);// ポイント


                            info.Point = p;
                            double markScaleWay = 1;
                            if (isFixedMarkPoint == false)
                            {
                                markScaleWay = this.GetMarkInterpolater(drawingSurface, ref container, ref thisNode);
                            }

                            if (this.IsHideMarkScale(drawingSurface, markScaleWay) == true)
                            {
                                var hidprims = new Primitives.Primitives();
                                hidprims.Add("DummyPoint", this.GetDummyPointPrimitive(info.Point));
                                return hidprims;
                            }

                            //Marks
                            var tsize = this.GetMarkScale(drawingSurface);
                            // Mark scale = GetMarkScale × (1 / TransformScale) × markScaleWay.
                            // Example: 5 on a surface with TransformScale 0.01 and factor 1 gives
                            // 500. The per-axis scales come from the part's SingleScaleX/Y/Z.
                            var singleScale = 1 / drawingSurface.TransformScale;
                            {
                                info.Scale = tsize * singleScale * markScaleWay;
                                info.ScaleX = this.SingleScaleX;
                                info.ScaleY = this.SingleScaleY;
                                info.ScaleZ = this.SingleScaleZ;
                                prims = partsItemForMark.GetPrimitives(info, this.ValueParameter, drawingSurface);

                                // Mark text needs slot 6 set and a part that is not a design
                                // symbol. GetPrimitivesSingleText places its text around the
                                // midpoint of the ends, so the text is shifted by the offset from
                                // that midpoint to the mark point. Example: midpoint (125,0,0) and
                                // mark point (125,300,0) move it by (0,300,0).
                                if (this.Data.Count > 6 && (bool)this.get_Data(6) && this.IsDesignSymbol() == false)
                                {
                                    var p2 = this.get_ChainedItem(2).Point;

                                    var center = (this.get_ChainedItem(1).Point + p2) * 0.5;

                                    var move = info.Point - center;
                                    var pmark = this.GetPrimitivesSingleText(drawingSurface);
                                    if (pmark != null)
                                    {
                                        pmark.Move(move);
                                        prims.Add("text", pmark);
                                    }
                                }

                                if (prims != null && prims.Count == 0)
                                {
                                    var point = this.BasePoint;
                                    prims.Add("point", this.GetDummyPointPrimitive(point));
                                }
                            }
                        }

                        // With UseSolidLineValve set, every single-line primitive, the mark text
                        // included, is switched to a solid pen.
                        if (this.SingleLineSetting.UseSolidLineValve)
                        {
                            if (prims != null)
                            {
                                if (prims.Count > 0)
                                {
                                    foreach (var prim in prims.Values)
                                    {
                                        prim.SetPenPattern((short) PenPatterns.SolidLine);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Any path that left prims null ends in question primitives.
            if (prims == null)
            {
                return this.GetQuestionPrimitives(drawingSurface);
            }

            return prims;
        }

        /// プリミティブを取得
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // Overload for callers that do not need the container node; the node found by the main
            // overload is discarded.
            ContainerNode thisNode = null;
            return this.GetPrimitives(drawingSurface, ref thisNode);
        }

        /// ここでの入力は、端部Pointを指定するのみ。
        public void SetChainedItem(PartsAlignmentInfo info, Size size)
        {
            // Builds both ends from an insertion point. End 1 sits at info.Point facing
            // -info.Vector, and end 2 starts there facing info.Vector and is then moved Length
            // along it. Example: Point (0,0,0), Vector (1,0,0) and Length 250 put end 2 at
            // (250,0,0). Both ends copy the same size, and the previous chained items are
            // discarded.
            this.Backup();
            this.items = new ChainedItems();
            var partsItm = this.GetSymbolPartsItem();

            this.PartsAlignmentInfo = info;

            //1つ目のチェインテム
            //入力方向指定とそのプロパティからValue1,Value2,Value3方向指定
            var item1 = new ChainedItem();
            item1.Size.Copy(size);
            item1.Vector = -info.Vector;

            item1.Normal = info.Normal;
            item1.Point = info.Point;
            //差込み付加簡易版
            if (size.IsSpiralDuctCategory() == true)
            {
                // Spiral-duct sizes get a male insert whose length comes from property 差込み代① when
                // it is set, and 50 otherwise. Other sizes get no insert.
                var v = (string)null;
                if (this.TryGetPropertyValue("差込み代①", ref v) == true)
                {
                    item1.InsertLength = StringConvert.ToDouble(v);
                }
                else
                {
                    item1.InsertLength = 50;
                }

                item1.InsertTypeName = "オス";
            }
            else
            {
                item1.InsertLength = 0;
                item1.InsertTypeName = "";
            }

            item1.No = 1;
            // The return value of MakeChainedItem replaces item1 and is what gets added.
            // SingleLength is therefore set on that result, from the parts item's 単線距離① property
            // when a symbol parts item exists.
            item1 = this.MakeChainedItem(1, item1);

            if (partsItm != null)
            {
                var len2 = StringConvert.ToDouble(partsItm.GetPropertyValue("単線距離①"));
                item1.SingleLength = len2;
            }
            this.items.Add(item1);


            //2つ目のチェインテム
            var item2 = new ChainedItem();
            item2.Size.Copy(size);
            item2.Vector = info.Vector;
            item2.Normal = info.Normal;
            item2.Point = info.Point;
            //差込み付加簡易版
            if (size.IsSpiralDuctCategory() == true)
            {
                // End 2 follows the same insert rule as end 1, keyed by property 差込み代②.
                var v = (string)null;
                if (this.TryGetPropertyValue("差込み代②", ref v) == true)
                {
                    item2.InsertLength = StringConvert.ToDouble(v);
                }
                else
                {
                    item2.InsertLength = 50;
                }

                item2.InsertTypeName = "オス";
            }
            else
            {
                item2.InsertLength = 0;
                item2.InsertTypeName = "";
            }

            item2.No = 2;
            item2 = this.MakeChainedItem(2, item2);

            if (partsItm != null)
            {
                var len3 = StringConvert.ToDouble(partsItm.GetPropertyValue("単線距離②"));
                item2.SingleLength = len3;
            }

            // End 2 records Length and is moved Length along its own vector, which equals
            // info.Vector, so it lands at the far end of the part.
            var len = this.Length;
            item2.Length = len;
            var vec = item2.Vector * len; //ベクトルとLengthの掛け算
            item2.Point.op_AdditionAssignment(vec);
            this.items.Add(item2);
        }

        /// チェインアイテムの設定 入力方向指定とそのプロパティ
        public override void SetChainedItem(ChainedItems chains)
        {
            // Rebuilds both ends from chains[1] and chains[2]. If MakeChainedItem rejects one
            // input, the other input is used with its vector reversed. If both are rejected, the
            // method returns after the item list has already been replaced by an empty one, so the
            // damper has no ends.
            this.Backup();

            this.items = new ChainedItems();
            var chain1 = this.MakeChainedItem(1, chains[1]);
            var chain2 = this.MakeChainedItem(2, chains[2]);

            if (chain1 == null)
            {
                //例外回避
                ValleLia.Application.Message.Debug("ダンパーのチェインアイテム設定がおかしい");
                if (chain2 != null)
                {
                    chain1 = this.MakeChainedItem(1, chains[2]);
                    chain1.Vector = -chain1.Vector;
                }
                else
                {
                    return;
                }
            }

            if (chain2 == null)
            {
                ValleLia.Application.Message.Debug("ダンパーのチェインアイテム設定がおかしい");
                chain2 = this.MakeChainedItem(2, chains[1]);
                chain2.Vector = -chain2.Vector;
            }

            // End 2 receives end 1's normal through SetRectDuctNormal, so both ends share one
            // orientation.
            this.CircleToRectChainedItem(chain1, chain2, null, null);
            chain2.SetRectDuctNormal(chain1.Normal);

            //接続位置情報（１，２）

            var arry1 = new ChainedItem[2];
            arry1[0] = chain1;
            arry1[1] = chain2;
            // Only unkinked pairs are normalized. End 1 gets length 0, end 2 is placed Length from
            // end 1 along end 2's vector, and end 2 takes end 1's Value1 and Value2 (and outside
            // W/H for rectangular sizes). Kinked pairs are stored as given, and IsQuestionParts
            // then reports the part.
            if (this.IsKinkChainedItem(arry1) != true)
            {
                var partsItem = this.GetSymbolPartsItem();

                {
                    chain1.Length = 0;
                    if (partsItem != null)
                    {
                        var chain1Len2 = StringConvert.ToDouble(partsItem.GetPropertyValue("単線距離①"));
                        chain1.SingleLength = chain1Len2;
                    }

                    // Spiral sizes become a round male insert connection with the length from
                    // 差込み代① or 50. Other sizes have their connection and insert data cleared.
                    if (chain1.Size.IsSpiralDuctCategory() == true)
                    {
                        chain1.ConnectTypeName = "差込み(円形)";
                        chain1.InsertTypeName = "オス";
                        var v = (string)null;
                        if (this.TryGetPropertyValue("差込み代①", ref v) == true)
                        {
                            chain1.InsertLength = StringConvert.ToDouble(v);
                        }
                        else
                        {
                            chain1.InsertLength = 50;
                        }
                    }
                    else
                    {
                        chain1.ConnectTypeName = "";
                        chain1.InsertTypeName = "";
                        chain1.InsertLength = 0;
                    }

                    var len = this.Length;
                    chain2.Length = len;

                    // Example: end 1 at (0,0,0), end 2 vector (0,1,0) and Length 250 put end 2 at
                    // (0,250,0).
                    var vector = chain2.Vector * len; //1つ目のポイント＋ベクトル＊長さ
                    var point = chain1.Point + vector;
                    chain2.Point = point;

                    if (partsItem != null)
                    {
                        var chain2Len2 = StringConvert.ToDouble(partsItem.GetPropertyValue("単線距離②"));
                        chain2.SingleLength = chain2Len2;
                    }

                    chain2.Size.Value1 = chain1.Size.Value1;
                    chain2.Size.Value2 = chain1.Size.Value2;
                    if (chain1.Size.IsRectDuctType() == true)
                    {
                        chain2.Size.WOutside = chain1.Size.WOutside;
                        chain2.Size.HOutside = chain1.Size.HOutside;
                    }

                    // End 2 applies the same connection rule, with the insert length keyed by
                    // 差込み代②.
                    if (chain2.Size.IsSpiralDuctCategory() == true)
                    {
                        chain2.ConnectTypeName = "差込み(円形)";
                        chain2.InsertTypeName = "オス";
                        var v = (string)null;
                        if (this.TryGetPropertyValue("差込み代②", ref v) == true)
                        {
                            chain2.InsertLength = StringConvert.ToDouble(v);
                        }
                        else
                        {
                            chain2.InsertLength = 50;
                        }
                    }
                    else
                    {
                        chain2.ConnectTypeName = "";
                        chain2.InsertTypeName = "";
                        chain2.InsertLength = 0;
                    }
                }
            }

            this.items.Add(chain1);//1つ目の点
            this.items.Add(chain2);//2つ目の点
        }

        /// <summary>
        /// Empty in Damper; as a virtual method it can be overridden by derived parts.
        /// </summary>
        public virtual void CorrectionChainedItem()
        {
        }

        /// 丸ダクト・矩形ダクトの汎用属性中心線グラフィックを表示させるか
        /// 丸ダクト・矩形ダクトの汎用属性中心線グラフィックを表示させる場合
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsShowCenterLine()
        {
            // End 1 with a circular or unknown size type counts as round. This flag switches
            // between round and rectangular handling in drawing, properties, static pressure,
            // aggregation and export. A damper without end 1 counts as rectangular.
            if (items.ContainsKey(1))
            {
                if (this.get_ChainedItem(1).Size.Type == SizeType.CircleDuct ||
                    this.get_ChainedItem(1).Size.Type == SizeType.Unknow)
                {
                    return true;
                }
            }

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]public bool IsDispVane(IDrawingSurface drawingSurface)
        {
            // Double-line drawings always show vanes. Single-line drawings show them only for
            // rectangular parts whose viewport ID is in singleVanes.
            bool result;
            if (this.canSingleDepiction(drawingSurface) == false)
            {
                result = true;
            }
            else
            {
                int result1;
                if (this.IsShowCenterLine() == false && this[drawingSurface.ViewportID])
                {
                    result1 = 1;
                }
                else
                {
                    result1 = 0;
                }

                result = result1 != 0;
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]public bool IsDispSingleVane(IDrawingSurface drawingSurface)
        {
            // True only in single-line depiction, for a part seen along its axis (Vector parallel
            // to the view direction), flagged for the viewport, and rectangular.
            var matrix = drawingSurface.TransformReverseMatrix;
            var point = Point.ZVector * matrix;
            if (this.canSingleDepiction(drawingSurface) == true)
            {
                var vec = this.Vector;
                if (vec.IsParallel(point) == true)
                {
                    if (this[drawingSurface.ViewportID] && this.IsShowCenterLine() == false)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// 挿入点取得
        public PointArray GetInsertPoints(InsertCreateSettings insertSettings)
        {
            // Rectangular parts use the DamperDuct1 insert settings and others use DamperPipe.
            // Edge distance and offset are taken as absolute values, and counts other than 4 or 2
            // yield an empty list.
            var list = new PointArray();
            if (this.ChainedItem1 != null && this.ChainedItem2 != null)
            {
                InsertTarget t;
                if (this.ChainedItem1.Size.IsRectDuctType() == true)
                {
                    t = InsertTarget.DamperDuct1;
                }
                else
                {
                    t = InsertTarget.DamperPipe;
                }

                var edgeDistanceToInsert = System.Math.Abs(insertSettings[t].EdgeDistance);
                var OffSetToInsert = System.Math.Abs(insertSettings[t].Offset);
                // Four points: at each end, pulled inward by the edge distance and pushed to each
                // side by half the LR size plus the offset. Chained-item vectors point outward, so
                // subtracting them moves toward the middle. Example: end 1 at x=0 with vector
                // (-1,0,0), edge 50, LR size 500 and offset 100 give points at x=50, 350 to each
                // side. An edge distance longer than Length yields no points.
                if (insertSettings[t].Count == 4)
                {
                    if (edgeDistanceToInsert > this.Length)
                    {
                        return list;
                    }

                    var offsetVec1 = this.ChainedItem1.LRVector * (this.ChainedItem1.LRSize * 0.5 + OffSetToInsert);
                    var dummyVector1 = this.ChainedItem1.Vector * edgeDistanceToInsert;
                    var p1 = this.ChainedItem1.Point - dummyVector1 + offsetVec1;
                    list.Add(p1);
                    var offsetVec2 = this.ChainedItem1.LRVector * (this.ChainedItem1.LRSize * 0.5 + OffSetToInsert);
                    var dummyVector2 = this.ChainedItem1.Vector * edgeDistanceToInsert;
                    var p2 = this.ChainedItem1.Point - dummyVector2 - offsetVec2;
                    list.Add(p2);
                    var offsetVec3 = this.ChainedItem2.LRVector * (this.ChainedItem2.LRSize * 0.5 + OffSetToInsert);
                    var dummyVector3 = this.ChainedItem2.Vector * edgeDistanceToInsert;
                    var p3 = this.ChainedItem2.Point - dummyVector3 + offsetVec3;
                    list.Add(p3);
                    var offsetVec4 = this.ChainedItem2.LRVector * (this.ChainedItem2.LRSize * 0.5 + OffSetToInsert);
                    var dummyVector4 = this.ChainedItem2.Vector * edgeDistanceToInsert;
                    var p4 = this.ChainedItem2.Point - dummyVector4 - offsetVec4;
                    list.Add(p4);
                }
                else if (insertSettings[t].Count == 2)
                {
                    // Two points for ducts: one on each side of the midpoint, reached from end 1
                    // by half of Length and offset by half the LR size plus the offset. The edge
                    // distance is not applied in this case.
                    if (t == InsertTarget.DamperDuct1)
                    {
                        var ctr1 = this.ChainedItem1.LRVector * (this.ChainedItem1.LRSize * 0.5 + OffSetToInsert);
                        var vector = this.ChainedItem1.Vector * this.Length * 0.5;
                        var p1 = this.ChainedItem1.Point - vector + ctr1;
                        list.Add(p1);
                        var ctr2 = this.ChainedItem1.LRVector * (this.ChainedItem1.LRSize * 0.5 + OffSetToInsert);
                        var vec2 = this.ChainedItem1.Vector * this.Length * 0.5;
                        var p2 = this.ChainedItem1.Point - vec2 - ctr2;
                        list.Add(p2);
                    }
                    else if (t == InsertTarget.DamperPipe)
                    {
                        // Two points for pipes: one per end, pulled inward by the edge distance,
                        // with no side offset.
                        if (edgeDistanceToInsert > this.Length)
                        {
                            return list;
                        }

                        var vec1 = this.ChainedItem1.Vector * edgeDistanceToInsert;
                        var p1 = this.ChainedItem1.Point - vec1;
                        list.Add(p1);
                        var vec2 = this.ChainedItem2.Vector * edgeDistanceToInsert;
                        var p2 = this.ChainedItem2.Point - vec2;
                        list.Add(p2);
                    }
                }
            }

            return list;
        }


        /// プロパティの属性を計算無し固定属性に戻す
        public void ResetPrimitivesReverse()
        {
            // Clears the value the PrimitivesReverse setter stores.
            this.ResetPropertyValue("PrimitivesReverse");
        }

        /// 静圧計算用の羽根形状をダンパーの種類に合わせて設定する
        public void ConvertDamperWingsType09010000()
        {
            // SetSpotPartsParameters uses the same UsersCode rule for its default wings type.
            // GetStaticPressureResults reads slot 9 to choose the coefficient row.
            var userCodeName = "VD";
            var userCodeName2 = "MD";
            //VD,MDは対向翼
            if (this.UsersCode == userCodeName || this.UsersCode == userCodeName2)
            {
                this.set_DataOnly(9, "RectDamper.2"); //対向翼
            }
            else
            {//その他は平行翼
                this.set_DataOnly(9, "RectDamper.1"); //平行翼
            }
        }
        #endregion

        #region 子メソッド

        /// 基本：四角四角
        /// 単線ですか
        protected Primitives.Primitives GetPrimitives0(IDrawingSurface drawingSurface, bool isSingle,bool isReverse)
        {
            // Draws the base body and, when vanes are shown, a sphere under the key handle beside
            // the duct. Base keys get the prefix damper, so the body key duct becomes damperduct,
            // which GetAlignmentBoundingBox filters on.
            var result = new Primitives.Primitives();
            Primitives.Primitives prims;
            if (this.IsShowCenterLine())
            {
                prims = this.GetPrimitivesCircleBase(drawingSurface, isReverse);
            }
            else
            {
                prims = this.GetPrimitivesBase(drawingSurface, isSingle, isReverse);
            }

            foreach (var key in prims.Keys)
            {
                result.Add("damper" + key, prims[key]);
            }

            //▲▲▼▼
            if (this.IsDispVane(drawingSurface))
            {
                // Width and height start from end 1's size. With the vertical-duct paper-size
                // setting and single-line depiction, they come from the single-line sizes divided
                // by TransformScale, and are swapped when end 1's YVector is not horizontal on the
                // surface. They are swapped again when the alignment normal is not parallel to end
                // 1's normal.
                var width = this.ChainedItem1Value1;
                var height = this.ChainedItem1Value2;
                if (this.SingleLineSetting.VertialDuctPaperSize && this.canSingleDepiction(drawingSurface))
                {
                    width = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    height = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
                    if (!IsHorizontalVector(ydirF, drawingSurface)) //ydirFがdrawingSurface水平軸か垂直か判定
                    {
                        Calc.Swap(ref width, ref height);
                    }
                }

                var partsInfo = this.PartsAlignmentInfo;
                if (Point.IsParallel(partsInfo.Normal, this.get_ChainedItem(1).Normal) == false)
                {
                    Calc.Swap(ref width, ref height);
                }

                // Single-line shapes are scaled by the viewport's single scale; double-line shapes
                // use 1.
                double scale;
                if (isSingle == true)
                {
                    scale = this.get_SingleScale(drawingSurface.ViewportID);
                }
                else
                {
                    scale = 1;
                }

                var handle = new Sphere();
                // The sphere sits (width/2 + 50) × scale along the alignment YVector from the
                // middle of the part, with radius 25 × scale. For example, width 500 at scale 1
                // puts it 300 from the centre line. FD draws it with line paint, while VD keeps
                // the default paint.
                var hoffsetVec = this.PartsAlignmentInfo.YVector * (width * 0.5 + 50) * scale;
                var basePoint = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;
                handle.Shape.Center = basePoint + hoffsetVec;
                handle.Shape.Radius = scale * 25;
                handle.Shape.Normal = Point.ZVector;
                handle.Shape.Vector = Point.XVector;
                if (this.DisplayType == "FD")
                {
                    handle.Paint = PaintFlags.Line;
                }

                result.Add("handle", handle);
            }
            //基本グループプリミティブに付加グループプリミティブを合わせて返す

            return result;
        }

        //角丸
        protected Primitives.Primitives GetPrimitives1(IDrawingSurface drawingSurface, bool isSingle,bool isReverse)
        {
            // Uses the same sizing as GetPrimitives0 but adds a 300 × 200 cube under the key box.
            // The cube's depth is 75 for round parts and 50 for rectangular ones, all multiplied
            // by scale.
            var result = new Primitives.Primitives();
            Primitives.Primitives prims;
            double offsetAxisZ;
            if (this.IsShowCenterLine())
            {
                prims = this.GetPrimitivesCircleBase(drawingSurface, isReverse);
                offsetAxisZ = 75;
            }
            else
            {
                prims = this.GetPrimitivesBase(drawingSurface, isSingle, isReverse);
                offsetAxisZ = 50;
            }

            foreach (var key in prims.Keys)
            {
                result.Add("damper" + key, prims[key]);
            }

            //▲▲▼▼
            if (this.IsDispVane(drawingSurface))
            {
                var width = this.ChainedItem1Value1;
                var height = this.ChainedItem1Value2;
                // Here the single-line size substitution also requires isSingle, whereas
                // GetPrimitives0 tests only the setting and the depiction mode.
                if (isSingle && this.SingleLineSetting.VertialDuctPaperSize &&
                    this.canSingleDepiction(drawingSurface))
                {
                    width = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    height = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
                    if (!IsHorizontalVector(ydirF, drawingSurface)) //ydirFがdrawingSurface水平軸か垂直か判定
                    {
                        Calc.Swap(ref width, ref height);
                    }
                }

                var partsInfo = this.PartsAlignmentInfo;
                if (Point.IsParallel(partsInfo.Normal, this.get_ChainedItem(1).Normal) == false)
                {
                    Calc.Swap(ref width, ref height);
                }

                double scale;
                if (isSingle == true)
                {
                    scale = this.get_SingleScale(drawingSurface.ViewportID);
                }
                else
                {
                    scale = 1;
                }

                // The box's lower face is centred width/2 × scale out along YVector and faces
                // along YVector, so the box stands on the side of the duct. For example, width 500
                // at scale 1 centres it 250 out. SFD draws it with line paint.
                var box = new Cube();
                box.Depth = scale * offsetAxisZ;
                var hoffsetVec = this.PartsAlignmentInfo.YVector * (width * 0.5) * scale;
                var basePoint = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;
                box.ShapeOfLower.Center = basePoint + hoffsetVec;
                box.ShapeOfLower.Width = scale * 300;
                box.ShapeOfLower.Height = scale * 200;
                box.ShapeOfLower.Normal = this.PartsAlignmentInfo.YVector;
                box.ShapeOfLower.Vector = this.PartsAlignmentInfo.Vector;
                if (this.DisplayType == "SFD")
                {
                    box.Paint = PaintFlags.Line;
                }

                result.Add("box", box);
            }
            //基本グループプリミティブに付加グループプリミティブを合わせて返す

            return result;
        }

        //角丸
        protected Primitives.Primitives GetPrimitives2(IDrawingSurface drawingSurface, bool isSingle,bool isReverse)
        {
            // Adds an arm (key line2) with a cylinder at its end (key weight) beside the duct. The
            // arm's direction is the alignment normal tilted 45° about YVector, the other way when
            // isReverse is set.
            var result = new Primitives.Primitives();
            Primitives.Primitives prims;
            if (this.IsShowCenterLine())
            {
                prims = this.GetPrimitivesCircleBase(drawingSurface, isReverse);
            }
            else
            {
                prims = this.GetPrimitivesBase(drawingSurface, isSingle, isReverse);
            }

            foreach (var key in prims.Keys)
            {
                result.Add("damper" + key, prims[key]);
            }

            if (this.IsDispVane(drawingSurface))
            {
                var width = this.ChainedItem1Value1;
                var height = this.ChainedItem1Value2;
                if (isSingle && this.SingleLineSetting.VertialDuctPaperSize &&
                    this.canSingleDepiction(drawingSurface))
                {
                    width = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    height = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                    var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
                    if (!IsHorizontalVector(ydirF, drawingSurface)) //ydirFがdrawingSurface水平軸か垂直か判定
                    {
                        Calc.Swap(ref width, ref height);
                    }
                }

                var partsInfo = this.PartsAlignmentInfo;
                if (Point.IsParallel(partsInfo.Normal, this.get_ChainedItem(1).Normal) == false)
                {
                    Calc.Swap(ref width, ref height);
                }

                double scale;
                if (isSingle == true)
                {
                    scale = this.get_SingleScale(drawingSurface.ViewportID);
                }
                else
                {
                    scale = 1;
                }

                double arcOfs = 1;
                if (isReverse == true)
                {
                    arcOfs = -1;
                }

                // The tilted direction is flipped when its Z is clearly negative, so the arm never
                // points downward.
                var matrix2 = Matrix.RotationV(this.PartsAlignmentInfo.YVector, arcOfs * 45);
                var dir2 = this.PartsAlignmentInfo.Normal * matrix2;
                var dr2 = dir2.Z;
                if (dr2 < 0 && Calc.IsNearZero(dr2) == false)
                {
                    dir2.op_MultiplicationAssignment(-1);
                }

                // The arm starts (width/2 + 40) × scale out along YVector from the centre, pulled
                // back 50 × scale along the tilt, and runs 150 × scale along the tilt. With width
                // 500 at scale 1 it starts 290 out and ends 100 past that side point. The
                // cylinder, radius 25 and depth 75 times scale, sits on the arm's end facing along
                // the tilt.
                var handleVec = dir2 * 50 * scale;
                var hoffsetVec = this.PartsAlignmentInfo.YVector * (width * 0.5 + 40) * scale;
                var basePoint = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;
                var p1 = basePoint + hoffsetVec - handleVec;
                var line1 = new Primitives.Line();
                line1.Shape.S = p1;
                var p2 = dir2 * 150 * scale;
                var p3 = p1 + p2;
                line1.Shape.E = p3;

                result.Add("line2", line1);
                var cyl = new Cylinder();
                cyl.Depth = scale * 75;
                cyl.ShapeOfLower.Center = line1.Shape.E;
                cyl.ShapeOfLower.Radius = scale * 25;
                cyl.ShapeOfLower.Normal = dir2;
                cyl.ShapeOfLower.Vector = this.PartsAlignmentInfo.YVector;
                result.Add("weight", cyl);
            }
            //基本グループプリミティブに付加グループプリミティブを合わせて返す

            return result;
        }

        /// <summary>
        /// Builds the rectangular body: flanges and an open box in double-line form, or the
        /// single-line vane mark in single-line form. When IsDispVane holds, it adds the vane cross
        /// line and vane rectangles.
        /// </summary>
        protected Primitives.Primitives GetPrimitivesBase(IDrawingSurface drawingSurface, bool isSingle,bool isReverse)
        {
            var result = new Primitives.Primitives();

            var scale = 1.0;

            //視線方向が座標軸に沿っていない場合はTrue
            var viewVector = Point.ZVector * drawingSurface.TransformReverseMatrix;
            // The view counts as oblique when none of the view vector's components is near ±1,
            // that is, when the view is not along X, Y or Z. On oblique views, the vane flags are
            // left off the cross line and the double-line vanes.
            var isObliqueView = false;
            if (Calc.IsNearValue(1, System.Math.Abs(viewVector.X)) == false &&
                Calc.IsNearValue(1, System.Math.Abs(viewVector.Y)) == false)
            {
                if (Calc.IsNearValue(1, System.Math.Abs(viewVector.Z)) == false)
                {
                    isObliqueView = true;
                }
            }

            //入力のサイズ
            var width = this.ChainedItem1Value1;
            var height = this.ChainedItem1Value2;
            if (this.SingleLineSetting.VertialDuctPaperSize && this.canSingleDepiction(drawingSurface))
            {
                width = this.GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
                height = this.GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;
                var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
                if (!IsHorizontalVector(ydirF, drawingSurface)) //ydirFがdrawingSurface水平軸か垂直か判定
                {
                    Calc.Swap(ref width, ref height);
                }
            }

            var partsInfo = this.PartsAlignmentInfo;
            if (Point.IsParallel(partsInfo.Normal, this.get_ChainedItem(1).Normal) == false)
            {
                Calc.Swap(ref width, ref height);
            }

            // Double-line form: flanges at both ends, then a cube with hidden end faces spanning
            // between the flanges. Example: end 2 length 250 and flange lengths 40 and 40 give a
            // body depth of 170, starting 40 in from end 1. The body uses end 1's raw Value1 and
            // Value2, not the possibly swapped width and height.
            if (isSingle == false)
            {
                Flange.Create(result, "FlangeS", this, this.get_ChainedItem(1), drawingSurface);
                Flange.Create(result, "FlangeE", this, this.get_ChainedItem(2), drawingSurface);

                var len1 = 0.0;
                var w1 = 0.0;
                var h1 = 0.0;
                this.GetFlangeSize(this.get_ChainedItem(1), ref len1, ref w1, ref h1);
                var len2 = 0.0;
                var w2 = 0.0;
                var h2 = 0.0;
                this.GetFlangeSize(this.get_ChainedItem(2), ref len2, ref w2, ref h2);


                var body = new Cube();
                body.HideShapeOfLower = true;
                body.HideShapeOfUpper = true;
                body.Depth = this.get_ChainedItem(2).Length - len1 - len2;
                var offsetVec = this.get_ChainedItem(1).Vector * len1;
                var p1 = this.get_ChainedItem(1).Point - offsetVec;
                body.ShapeOfLower.Center = p1;
                var normalVec = -this.get_ChainedItem(1).Vector;
                body.ShapeOfLower.Normal = normalVec;
                var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
                body.ShapeOfLower.Vector = ydirF;
                body.ShapeOfLower.Width = this.ChainedItem1Value1;
                body.ShapeOfLower.Height = this.ChainedItem1Value2;
                result.Add("duct", body);
            }
            else
            {
                // Single-line form: scale becomes the viewport's single scale. An end whose vector
                // points the same way as the view vector and that is not a single edge symbol
                // marks the part as continuous, and then the single-line vane mark is skipped.
                scale = this.get_SingleScale(drawingSurface.ViewportID);

                var suspectcontinuous = false;

                ContainerNode foundnode = null;
                var items = this.items;
                if (items != null && items.Count > 0)
                {
                    foreach (var key in this.items.Dictionary.Keys)
                    {
                        var isOpposite = false;
                        var vec = this.items[key].Vector;
                        if (viewVector.IsParallel(vec, ref isOpposite) == true && isOpposite == false)
                        {
                            var chainedItem = this.GetChainedItem(key);
                            suspectcontinuous =
                                this.IsSingleEdgeSymbol(chainedItem, drawingSurface, ref foundnode) == false;
                        }
                    }
                }

                if (suspectcontinuous == false)
                {
                    // The mark is built from a copy of end 1 whose vector is flipped to point
                    // along the view, together with the viewport's singleVanes flag. Its keys get
                    // the suffix S.
                    var ev = this.get_ChainedItem(1);
                    var ti = new ChainedItem();
                    ti.Copy(ev);
                    if (viewVector.ComponentsOfVector(ti.Vector) < 0)
                    {
                        ti.Vector.Reverse();
                    }

                    var vps = new double[] { };
                    var singledisphandle = this.GetPrimitivesSingleVMark(ti, this[drawingSurface.BaseViewportID],
                        drawingSurface, vps);

                    foreach (var key in singledisphandle.Keys)
                    {
                        result.Add(key + "S", singledisphandle[key]);
                    }
                }
            }

            if (this.IsDispVane(drawingSurface))
            {
                // The vane cross line passes through the middle of the part along the alignment
                // YVector, reaching (width/2 + 50) × scale to either side; for example, 300 each
                // way for width 500 at scale 1.
                var line = new Primitives.Line();
                var basePoint = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;

                var offsetVec2 = this.PartsAlignmentInfo.YVector * (width * 0.5 + 50) * scale;
                var p11 = basePoint + offsetVec2;
                line.Shape.S = p11;
                var offsetVec3 = this.PartsAlignmentInfo.YVector * (width * 0.5 + 50) * scale;
                var p21 = basePoint - offsetVec3;
                line.Shape.E = p21; //0°固定

                if (isObliqueView == false)
                {
                    SetVaneFlag(line);
                }

                result.Add("line", line);

                //Linetype 0=または「あり（実線）」に関しては 実線
                //Lintype =１または「あり（破線）」に関しては 破線
                var vanePenPattern = 0;

                // Single-line vanes are always solid with height factor 1.5. Double-line vanes
                // follow Lines, and any text other than the two known ones leaves the pattern at
                // 0, which skips every vane rectangle.
                var ys = 1.5;
                if (isSingle == true)
                {
                    vanePenPattern = (short)PenPatterns.SolidLine;
                    ys = 1.5;
                }
                else
                {
                    if (this.Lines == "あり(実線)")
                    {
                        vanePenPattern = (short)PenPatterns.SolidLine;
                    }
                    else if (this.Lines == "あり(破線)")
                    {
                        vanePenPattern = (short)PenPatterns.BrokenLine;
                    }
                    else
                    {
                        vanePenPattern = 0;
                    }

                    ys = 1;
                }

                var dir = 1.0;
                if (isReverse == true)
                {
                    dir = -1.0;
                }

                // Vanes are tilted 45° about YVector, the other way when isReverse is set.
                var matrix = Matrix.RotationV(this.PartsAlignmentInfo.YVector, dir * -45);
                var normal = this.PartsAlignmentInfo.Normal * matrix;

                if (vanePenPattern != 0)
                {
                    {
                        // The first vane is centred on the part, 0.8 × width wide and 0.3 × height
                        // × factor high. For width 500 and height 300 that gives 400 × 90 in
                        // double-line form, or 400 × 135 × scale in single-line form.
                        var vane1 = new Primitives.Rectangle();
                        vane1.Shape.Center = basePoint;
                        vane1.Shape.Width = width * 0.8 * scale;
                        vane1.Shape.Height = height * 0.3 * ys * scale;

                        vane1.Shape.Vector = this.PartsAlignmentInfo.YVector;
                        vane1.Shape.Normal = normal;
                        var vanepen = (short)vanePenPattern;
                        vane1.PenPattern = vanepen;

                        if (isObliqueView == false || isSingle == true)
                        {
                            SetVaneFlag(vane1);
                        }

                        result.Add("vane1", vane1);

                        // Double-line form adds two more vanes offset ±0.3 × height along the
                        // alignment normal. They carry no scale factor, since scale stays 1.0 in
                        // the double-line path.
                        if (isSingle != true)
                        {
                            {
                                var vane2 = new Primitives.Rectangle();
                                var offsetNormalVec2 = this.PartsAlignmentInfo.Normal * height * 0.3;
                                var pp2 = basePoint + offsetNormalVec2;
                                vane2.Shape.Center = pp2;
                                vane2.Shape.Width = width * 0.8;
                                vane2.Shape.Height = height * 0.3;
                                vane2.Shape.Vector = this.PartsAlignmentInfo.YVector;
                                vane2.Shape.Normal = normal;
                                vane2.PenPattern = vanepen;

                                if (isObliqueView == false)
                                {
                                    SetVaneFlag(vane2);
                                }

                                result.Add("vane2", vane2);
                            }

                            {
                                var vane3 = new Primitives.Rectangle();
                                var offsetNormalVec = this.PartsAlignmentInfo.Normal * height * 0.3;
                                var pp = basePoint - offsetNormalVec;
                                vane3.Shape.Center = pp;
                                vane3.Shape.Width = width * 0.8;
                                vane3.Shape.Height = height * 0.3;
                                vane3.Shape.Vector = this.PartsAlignmentInfo.YVector;
                                vane3.Shape.Normal = normal;
                                vane3.PenPattern = vanepen;

                                if (isObliqueView == false)
                                {
                                    SetVaneFlag(vane3);
                                }

                                result.Add("vane3", vane3);
                            }
                        }
                    }
                }
            }
            //基本グループプリミティブに付加グループプリミティブを合わせて返す

            return result;
        }

        /// <summary>
        /// Round body: a closed cylinder of depth end 2's Length. Its diameter is end 1's Value2,
        /// or Value1 for circular types or a near-zero Value2, and is replaced by the single-line
        /// pipe size under the paper-size setting.
        /// </summary>
        protected Primitives.Primitives GetPrimitivesCircleBase(IDrawingSurface drawingSurface, bool isReverse)
        {
            var result = new Primitives.Primitives();
            var width = this.get_ChainedItem(1).Size.Value2;
            if ((this.get_ChainedItem(1).Size.IsCircleDuctType()) || (Calc.IsNearZero(this.get_ChainedItem(1).Size.Value2)))
            {
                width = this.get_ChainedItem(1).Size.Value1;
            }

            if (this.SingleLineSetting.VertialDuctPaperSize && this.canSingleDepiction(drawingSurface))
            {
                width = this.GetVerticalPipeSingleSize(drawingSurface) / drawingSurface.TransformScale;
            }
            //▲▲▼▼
            var body = new Cylinder();
            body.HideShapeOfLower = false;
            body.HideShapeOfUpper = false;
            body.Depth = this.get_ChainedItem(2).Length;
            body.ShapeOfLower.Center = this.get_ChainedItem(1).Point;
            var normalVec = -this.get_ChainedItem(1).Vector;
            body.ShapeOfLower.Normal = normalVec;
            var ydirF = this.get_ChainedItem(1).YVector; //Y軸チェインベクトルを取ってくる
            body.ShapeOfLower.Vector = ydirF;
            var r = width * 0.5;
            body.ShapeOfLower.Radius = r;
            result.Add("duct", body);

            // プリミィブ（平面）を複合させたダンパーの翼表現を作るためのフラグ

            var suspectcontinuous = false;

            // Obliqueness here is tested on the surface Z axis passed through TransformMatrix, not
            // through the reverse matrix as in GetPrimitivesBase. An oblique view leaves the vane
            // flags off.
            var matrix = drawingSurface.TransformMatrix;
            var point = Point.ZVector * matrix;
            if (!Calc.IsNearValue(1, System.Math.Abs(point.X)) && !Calc.IsNearValue(1, System.Math.Abs(point.Y)))
            {
                if (!Calc.IsNearValue(1, System.Math.Abs(point.Z)))
                {
                    suspectcontinuous = true;
                }
            }

            //▲▲▼▼
            var vec = this.PartsAlignmentInfo.YVector * 50;
            // The line's centre is first shifted 50 along YVector, and then ±(r + 50) is applied,
            // so the line runs from r + 100 out on one side to r out on the other. For example, r
            // 200 gives +300 to -200.
            var center = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5 + vec;
            var line1 = new Primitives.Line();
            var PVec = this.PartsAlignmentInfo.YVector * (r + 50.0);
            var p1 = center + PVec;//点を求める
            line1.Shape.S = p1;
            var PVec2 = this.PartsAlignmentInfo.YVector * (r + 50.0);
            var p2 = center - PVec2;
            line1.Shape.E = p2;
            if (suspectcontinuous == false)
            {
                SetVaneFlag(line1);
            }

            result.Add("line", line1);

            var penPattern = 0;
            if (this.Lines == "あり(実線)")
            {
                penPattern = (short)PenPatterns.SolidLine;
            }
            else if (this.Lines == "あり(破線)")
            {
                penPattern = (short)PenPatterns.BrokenLine;
            }

            if (penPattern != 0)
            {
                double dir = 1;
                if (isReverse == true)
                {
                    dir = -1;
                }

                var matrix2 = Matrix.RotationV(this.PartsAlignmentInfo.YVector, dir * -45);
                var normal = this.PartsAlignmentInfo.Normal * matrix2;

                // w is the axial length of a vane disc tilted 45° (cos 45° × diameter). If w is
                // less than the body depth, the vane is a circle of radius r. Otherwise it is an
                // ellipse whose tilted radius is depth / cos 45° / 2, so its axial extent equals
                // the depth. Example: diameter 400 and depth 250 give w ≈ 282.8 > 250, so YRadius
                // ≈ 176.8.
                var w = System.Math.Cos(Angle.ToRadian(45)) * width;

                if (w < body.Depth)
                {
                    var circle = new Primitives.Circle();
                    var center2 = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;
                    circle.Shape.Center = center2;
                    circle.Shape.Radius = r;
                    circle.Shape.Vector = this.PartsAlignmentInfo.YVector;
                    circle.Shape.Normal = normal;
                    circle.PenPattern = (short)penPattern;
                    if (suspectcontinuous == false)
                    {
                        SetVaneFlag(circle);
                    }

                    result.Add("vane", circle);
                }
                else
                {
                    var sqlength = body.Depth;
                    w = sqlength / System.Math.Cos(Angle.ToRadian(45));
                    var ellipse = new Primitives.Ellipse();
                    var center2 = (this.get_ChainedItem(1).Point + this.get_ChainedItem(2).Point) * 0.5;
                    ellipse.Shape.Center = center2;
                    ellipse.Shape.XRadius = r;
                    ellipse.Shape.YRadius = w * 0.5;
                    ellipse.Shape.Vector = this.PartsAlignmentInfo.YVector;
                    ellipse.Shape.Normal = normal;
                    ellipse.PenPattern = (short)penPattern;
                    if (suspectcontinuous == false)
                    {
                        SetVaneFlag(ellipse);
                    }

                    result.Add("vane", ellipse);
                }
            }

            // Centre-line primitives are appended last, after the vane.
            this.GetCenterLinePrimitives(result, drawingSurface);
            return result;
        }

        /// プリミティブのプロダクトでなく、反転フラグを返す
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool GetPrimitivesReverse(ContainerNode thisNode)
        {
            // A missing node gives false. A node whose movement is reversed gives true regardless
            // of the property; otherwise PrimitivesReverse decides.
            if (thisNode != null)
            {
                if (thisNode.Movement.ReverseFlag == true)
                {
                    return true;
                }
                else
                {
                    return this.PrimitivesReverse;
                }
            }
            else
            {
                return false;
            }
        }

        /// "単線"Damper用用の追加文字のプリミティブを作成する
        public Primitives.Primitive GetPrimitivesSingleText(IDrawingSurface drawingSurface)
        {
            // Builds the UsersCode text for single-line marks. It returns null for an empty code,
            // for a non-positive text size (slot 7, or the DuctPartsTextSize setting with 100 as
            // its default), or for a part seen end-on.
            var text = new Primitives.Text();

            if (this.UsersCode != null && this.UsersCode.Length != 0)
            {
                //文字高さとマージン
                double size;
                if (this.Data.Count > 7)
                {
                    size = (double)this.get_Data(7);
                }
                else
                {
                    size = this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0);
                }

                if (size <= 0)
                {
                    return null;
                }

                //描画タイプ
                text.Normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                text.Vector = Point.XVector * drawingSurface.TransformReverseMatrix;
                // The part vector is projected onto the surface with Z dropped to give the text
                // direction. A projection shorter than 0.001 means the part points straight at the
                // viewer.
                var view = this.Vector * drawingSurface.TransformMatrix;
                view.Z = 0;
                if (view.Length() < .001)
                {
                    return null;
                }

                // The text direction is reversed when it points down (X near 0 and Y below -0.001)
                // or left (X below -0.001). The anchor moves half a mark size from the midpoint
                // against the alignment vector in those cases, and along it otherwise.
                view = view.UnitVector();

                var ve = drawingSurface.TransformReverseMatrix;
                var vex = view * ve;
                text.Vector = vex;

                //x向きチェック用
                if ((Calc.IsNearZero(view.X) == true) && (view.Y < -.001))
                {
                    text.Vector.op_MultiplicationAssignment(-1);
                    var datay = base.PartsAlignmentInfo.Vector * this.GetMarkSize(drawingSurface) * 0.5;
                    var basePoint = (this.items[1].Point + this.items[2].Point) * 0.5 - datay;
                    text.Point = basePoint;
                }
                else
                {
                    {
                        if (view.X < -.001)
                        {
                            text.Vector.op_MultiplicationAssignment(-1);
                            var dataX = base.PartsAlignmentInfo.Vector * this.GetMarkSize(drawingSurface) * 0.5;
                            var basePoint = (this.items[1].Point + this.items[2].Point) * 0.5 - dataX;
                            text.Point = basePoint;
                        }
                        else
                        {
                            var dataOther = base.PartsAlignmentInfo.Vector * this.GetMarkSize(drawingSurface) * 0.5;
                            var basePoint = (this.items[1].Point + this.items[2].Point) * 0.5 + dataOther;
                            text.Point = basePoint;
                        }
                    }
                }

                //描画
                text.TypeOfText = ValleLia.Primitives.Text.DrawingType.XY;
                text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                var setting = default(ValleLia.Drawing.Text.Setting);
                setting.FamilyName = "ＭＳ ゴシック";
                setting.Fitting = (ValleLia.Drawing.Text.Alignment)0;
                setting.Position = (ValleLia.Drawing.Text.Alignment)0;
                setting.Scaling = false;
                setting.Size = size;
                setting.String = this.UsersCode;
                setting.Magnification = 1;
                text.Setting = setting;
                return text;
            }

            return null;
        }

        /// 羽根のプリミティブに設定する塗りつぶしパターンや表示条件を設定する
        protected void SetVaneFlag(Primitives.Primitive prim)
        {
            // Fills the shape as an enclosed area and sets one fixed combination of show/hide and
            // hidden-line flags. The vane line, vane rectangles, circle and ellipse in this class
            // all use it when it is applied.
            prim.Paint = PaintFlags.EnclosedArea;
            prim.NoneShowPart = false;
            prim.NoneHidePart = true;
            prim.HideShowPart = false;

            prim.HL_NoneHiddenLine = false;
            prim.HL_NoneHideMesh = false;
            prim.HL_NoneGapHideMesh = false;
            prim.HL_NoneCrossLineMesh = false;

            prim.HL_NoneHideMeshInEntity = true;
            prim.HL_NoneCrossLineMeshInEntity = true;
            prim.HL_NotHiddenInEntity = true;
        }

        #endregion

        #region インターフェース IDordeNoExport 
        
        public virtual Point DordeNoBasePoint
        {
            get
            {
                // External references add ExternalBasePoint to BasePoint.
                Point result;
                if (this.IsExternal)
                {
                    Point external = base.ExternalBasePoint;
                    result = this.BasePoint + external;
                }
                else
                {
                    result = this.BasePoint;
                }

                return result;
            }
        }

        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the Documents export type yields data. Slots 0, 1, 3 and 4 of the ten are
            // filled with GUID, appellation, purpose name (empty without a purpose) and floor
            // name; the rest stay null.
            if (type != IDordeNoExport.DordeNoExportType.Documents)
            {
                return null;
            }
            string[] data = new string[10];
            data[0] = base.GUID;
            data[1] = this.Appellation;
            Purpose purpose = GetPurpose();
            if (purpose != null)
            {
                data[3] = purpose.Name;
            }
            else
            {
                data[3] = "";
            }
            data[4] = this.BaseFloorName;
            return data;
        }
        #endregion 



        /// マークを常に表示する。
        [return: MarshalAs(UnmanagedType.U1)]public override bool IsShowSingleMark()
        {
            return true;
        }

        /// 経路箇所での記号方向反転
        [return: MarshalAs(UnmanagedType.U1)]public override bool IsReverseRouteEntity()
        {
            return true;
        }

        /// 単線時用垂直表示するか
        ///  垂直表示する場合
        [return: MarshalAs(UnmanagedType.U1)]public override bool IsVerticalSingleDisp()
        {
            // Rectangular dampers report vertical single-line display; round ones do not.
            if (this.IsShowCenterLine() == true)
            {
                return false;
            }

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]public override bool IsSizeSwap()
        {
            // Size swapping follows end 1, and a damper without end 1 never swaps. When it holds,
            // Duct_W and Duct_H in GetParameter and SetParameter, and W and H in FormatedSizeOld,
            // trade places.
            var chain = this.get_ChainedItem(1);
            if (chain != null)
            {
                return chain.IsSizeSwap(chain);
            }

            return false;
        }

        /// ダンパーのスポット系パーツをスポットに置き換えるときに受け渡すパラメータ情報。
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Collects the parameters SetSpotPartsParameters reads back: shape and fixed sizes,
            // UsersCode, and each damper value only when GetParameter supplies it. DamperType is
            // stored under the key DisplayType, the key SetSpotPartsParameters reads into the
            // display type.
            var @params = new SettingsProvider();
            var value = (string)null;

            //要素チェック（矩型、丸形）
            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                // Two rectangular ends give Rect with Duct_W and Duct_H; any other combination,
                // mixed ends included, gives Circle with Duct_Phi. Sizes are read with the
                // FixedSizePropertyKey prefix.
                if (this.get_ChainedItem(1).Size.IsRectDuctType() && this.get_ChainedItem(2).Size.IsRectDuctType())
                {
                    @params.set_String("形状", "Rect");

                    if (this.GetParameter(FixedSizePropertyKey + "Duct_W", ref value))
                    {
                        @params.set_String("Duct_W", value);
                    }

                    if (this.GetParameter(FixedSizePropertyKey + "Duct_H", ref value))
                    {
                        @params.set_String("Duct_H", value);
                    }
                }
                else
                {
                    @params.set_String("形状", "Circle");

                    if (this.GetParameter(FixedSizePropertyKey + "Duct_Phi", ref value))
                    {
                        @params.set_String("Duct_Phi", value);
                    }
                }
            }

            ////ダンパーのパラメータ
            {
                var keyName = "UsersCode";
                @params.set_String(keyName, this.UsersCode);
            }

            if (this.GetParameter("DamperType", ref value))
            {
                @params.set_String("DisplayType", value);
            }

            if (this.GetParameter("Length", ref value))
            {
                @params.set_String("Length", value);
            }

            if (this.GetParameter("Lines", ref value))
            {
                @params.set_String("Lines", value);
            }

            if (this.GetParameter("DisplayMark", ref value))
            {
                @params.set_String("DisplayMark", value);
            }

            if (this.GetParameter("StaticPressureWingsType", ref value))
            {
                @params.set_String("StaticPressureWingsType", value);
            }

            return @params;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Missing keys fall back to 300 × 300 for rectangular sizes and 400 for round ones.
            ChainedItems items;
            ChainedItem chain1;
            ChainedItem chain2;
            var shape = @params.GetString("形状", "Rect");
            var height = @params.GetDouble("Duct_H", 300);
            var width = @params.GetDouble("Duct_W", 300);
            var phi = @params.GetDouble("Duct_Phi", 400);
            // Without ends, two are created at the alignment point, end 2 being a copy of end 1
            // with the opposite vector, and SetChainedItem(chains) then places end 2. That
            // placement uses the Length held at this moment, because the Length from @params is
            // stored only further down.
            if (this.ChainedItems.Count == 0)
            {
                items = new ChainedItems();
                //矩形と丸も入れるから
                chain1 = new ChainedItem();
                chain1.Size = new Size();
                if (shape == "Rect")
                {
                    chain1.Size.Category = "矩形ダクト系";
                    chain1.Size.Value1 = width;
                    chain1.Size.Value2 = height;
                }
                else
                {
                    chain1.Size.Category = "スパイラルダクト系";
                    chain1.Size.Value1 = phi;
                    chain1.Size.Value2 = phi;
                }

                chain1.Vector = - this.PartsAlignmentInfo.Vector;
                chain1.Normal = this.PartsAlignmentInfo.Normal;
                chain1.No = 1;
                chain1.Point = this.PartsAlignmentInfo.Point;
                chain1.ConnectEnd = true;

                chain2 = new ChainedItem();
                chain2.Copy(chain1);
                chain2.Vector = this.PartsAlignmentInfo.Vector;
                chain2.No = 2;
                chain2.ConnectEnd = true;

                items.Add(chain1);
                items.Add(chain2);
                this.SetChainedItem(items);
            }
            else
            {
                // With ends already present, sizes change only when isSetSize is true, and only
                // for the shape texts Rect and Circle.
                if (isSetSize)
                {
                    if (shape == "Rect")
                    {
                        this.SetParameter("Duct_W", width.ToString());
                        this.SetParameter("Duct_H", height.ToString());
                    }
                    else if (shape == "Circle")
                    {
                        this.SetParameter("Duct_Phi", phi.ToString());
                    }
                }
            }

            // Defaults are VD type and mark, solid vane lines, Length 250 and no mark. Code is
            // kept equal to UsersCode and Name is cleared. The wings-type default follows the same
            // VD/MD rule as ConvertDamperWingsType09010000.
            this.UsersCode = @params.GetString("UsersCode", "VD");
            this.DisplayType = @params.GetString("DisplayType", "VD");
            this.Lines = @params.GetString("Lines", "あり(実線)");
            this.Length = @params.GetDouble("Length", 250);
            this.Code = this.UsersCode;
            this.Name = "";
            this.DisplayMark = @params.GetBoolean("DisplayMark", false);
            var defName = "RectDamper.1";
            if (this.UsersCode == "VD" || this.UsersCode == "MD")
            {
                defName = "RectDamper.2";
            }
            this.StaticPressureWingsType = @params.GetString("StaticPressureWingsType", defName);
        }

        /// 計算用のパーツファイルパスの取得
        public override string GetSymbolPartsPath()
        {
            // Design symbols defer to the base. Otherwise a 記号 property that is set, not ―, and
            // parses to a non-empty ID wins. Failing that, SFD and FD use the fire-damper symbol
            // and every other type uses the general damper symbol.
            if (this.IsDesignSymbol() == true)
            {
                return base.GetSymbolPartsPath();
            }

            var partsId1 = this.GetPropertyValue("記号");
            if (string.IsNullOrEmpty(partsId1) == false && partsId1 != "―")
            {
                var id = new PartsID(partsId1);
                if (id.IsEmpty() == false)
                {
                    return this.GetPartsLanguageSymbolPartsPath(id.FullID);
                }
            }

            if (this.DisplayType == "SFD")
            {
                return this.GetPartsLanguageSymbolPartsPath(PartsID.GetFireDamperSymbolPartsID().FullID);
            }

            if (this.DisplayType == "FD")
            {
                return this.GetPartsLanguageSymbolPartsPath(PartsID.GetFireDamperSymbolPartsID().FullID);
            }

            return this.GetPartsLanguageSymbolPartsPath(PartsID.GetDamperSymbolPartsID().FullID);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool IsReviceChainedItemNormal()
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsUseT16()
        {
            return false;
        }

        //ファブリケーション情報操作関連
        public override string FabricateDuctUnitSizeText
        {
            get
            {
                // UsersCode directly followed by the size text, for example VD500W×300H 250L. The
                // result is empty when no size text is available.
                string damperSizeText = this.DamperSizeWithoutUsersCode;
                if (!string.IsNullOrEmpty(damperSizeText))
                {
                    string damperText = this.UsersCode + damperSizeText;
                    return damperText;
                }

                return damperSizeText;
            }
        }

        /// パラメータ変更時のコンテナノードの処理方法を返す
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            // Height on a vertical part always remakes with a move. Otherwise the base decides;
            // where the base would remake unconditionally, Length and the VerticalHeight names
            // (plain or _Flow) are changed to a remake with a move.
            if (name == "Height" && this.IsVerticalParts())
            {
                return ContainerNode.WorkFlag.RemakeMove;
            }

            var workFlag = base.GetContainerNodeWorkFlag(name);
            if (workFlag != ContainerNode.WorkFlag.RemakeUnconditional)
            {
                return workFlag;
            }

            if (name == "Length" || name == "VerticalHeight1" || name == "VerticalHeight2" ||
                name == "VerticalHeight1_Flow" || name == "VerticalHeight2_Flow")
            {
                workFlag = ContainerNode.WorkFlag.RemakeMove;
            }

            return workFlag;
        }

        /// CEQ出力の書式を作成する
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // Fills fixed positions of the base CEQ format, which must hold at least 37 fields,
            // and returns null when the base gives none. The chains are swapped first when the
            // export info marks this entity as reversed, so every field below uses the export
            // order.
            var format = this.GetCEQFormatBase(ceqFile);
            if (format == null)
            {
                return null;
            }

            var chains = this.GetCEQExportChains(ceqFile);
            if (ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].Reverse)
            {
                var chain = chains[1];
                chains[1] = chains[2];
                chains[2] = chain;
            }

            int damperCode;
            // The mark text is mapped to the CEQ damper code, the inverse of the FG switch in
            // CEQDuct_SetParameter. The FD variants with a suffix share code 2, and unknown marks
            // give 0.
            switch (this.UsersCode)
            {
                case "VD":
                    damperCode = 1;
                    break;
                case "FD":
                case "FD(耐食)":
                case "FD(耐腐蚀)":
                case "FD(Corrosion resistance)":
                    damperCode = 2;
                    break;
                case "FVD":
                    damperCode = 3;
                    break;
                case "MD":
                    damperCode = 4;
                    break;
                case "CD":
                    damperCode = 5;
                    break;
                case "PD":
                    damperCode = 6;
                    break;
                case "SFD":
                    damperCode = 7;
                    break;
                case "HFD":
                    damperCode = 8;
                    break;
                case "PFD":
                    damperCode = 9;
                    break;
                case "SFMD":
                    damperCode = 10;
                    break;
                default:
                    damperCode = 0;
                    break;
            }

            // Rectangular: fields 4 and 5 are 6 and 1, followed by WA and HA. When the absolute
            // Point.Valvavan of end 1's normal and the part Normal exceeds cos 45° (about 0.707),
            // W and H are written as they are; otherwise they are swapped. Round: fields 4 and 5
            // are 16 and 1, then the diameter, and FG and FGH each move one field earlier.
            if (chains[1].Item.Size.Type == SizeType.RectDuct)
            {
                format[4] = "6";
                format[5] = "1";
                if (System.Math.Abs(Point.Valvavan(chains[1].Item.Normal, this.Normal)) > System.Math.Cos(System.Math.PI / 4))
                {
                    format[6] = "WA=" + chains[1].Item.Size.W;
                    format[7] = "HA=" + chains[1].Item.Size.H;
                }
                else
                {
                    format[6] = "WA=" + chains[1].Item.Size.H;
                    format[7] = "HA=" + chains[1].Item.Size.W;
                }

                format[8] = "FG=" + damperCode;
                format[9] = "FGH=0";
            }
            else
            {
                format[4] = "16";
                format[5] = "1";
                format[6] = "DA=" + chains[1].Item.Size.Value1;
                format[7] = "FG=" + damperCode;
                format[8] = "FGH=0";
                format[9] = "0";
            }

            // Fields 10 to 21 are always 0.
            for (var i = 10; i <= 21; i++)
            {
                format[i] = "0";
            }

            format[22] = this.GetCEQFormatDuctIntegratedInfo(ceqFile);
            format[23] = this.GetCEQFormatDuctMaterial(ceqFile);
            format[24] = "";
            format[25] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID);
            // File version 2 locates the part by the midpoint of the ends; other versions use the
            // first export end.
            if (ceqFile.FileVersion == 2)
            {
                var center = (chains[1].Item.Point + chains[2].Item.Point) / 2;
                format[26] = this.GetCEQPoint(ceqFile, center);
            }
            else
            {
                format[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
            }

            format[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
            format[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
            format[29] = "0";
            format[30] = "0";
            // The direction is the unit vector from the first to the second export end, so a
            // reversed entity exports the opposite direction.
            var direction = chains[2].Item.Point - chains[1].Item.Point;
            var unitDirection = direction.UnitVector();
            format[31] = unitDirection.ToCEQString();
            var yVector = this.YVector;
            format[32] = yVector.ToCEQString();
            format[33] = this.GetCEQPurposeCode(ceqFile);
            format[34] = this.GetCEQAirVolume();
            format[35] = this.GetCEQConnectedMethodFormat(chains[1], chains[2], null, null);
            // Damper's GetDuctThickness override returns 0.0, so this field is 0,0,0.
            format[36] = this.GetDuctThickness() + ",0,0";
            return format;
        }

        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // reverse is only ever set to true here: when the previous node is end 1's node and
            // this call is for a parent, or when it is end 2's node and this call is not.
            // Otherwise the incoming value is kept. The two nodes are returned in end order,
            // swapped when reverse holds.
            var chains = this.GetCEQNodeChains();
            if (nodeBefore != null)
            {
                var node1 = chains[1].Node;
                if (node1 != null && node1.ID == nodeBefore.ID)
                {
                    if (isParent)
                    {
                        reverse = true;
                    }
                }
                else
                {
                    var node2 = chains[2].Node;
                    if (node2 != null && node2.ID == nodeBefore.ID && !isParent)
                    {
                        reverse = true;
                    }
                }
            }

            var nodes = new ContainerNode[2];
            if (!reverse)
            {
                nodes[0] = chains[1].Node;
                nodes[1] = chains[2].Node;
            }
            else
            {
                nodes[0] = chains[2].Node;
                nodes[1] = chains[1].Node;
            }

            return nodes;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsCEQJunction()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsQuestionParts()
        {
            // Missing either end makes the damper a question part; otherwise a kinked pair of ends
            // does.
            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                return this.IsKinkChainedItem(this.ChainedItems);
            }

            return true;
        }

        /// 静圧計算の結果を取得する
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetStaticPressureResults(ContainerNode node, ContainerNode beforeNode, ContainerNode nextNode, bool reverseFlow, StaticPressureResults results)
        {
            // Adds one parts result named ダンパー with a loss coefficient and always returns true.
            base.GetStaticPressureResults(node, beforeNode, nextNode, reverseFlow, results);
            results.ObjectType = StaticPressureResults.ObjectTypes.Parts;
            var result = this.CreatePressureResult(node, beforeNode, nextNode, reverseFlow);
            result.ResultType = StaticPressureResult.ResultTypes.Parts;
            result.ObjectName = "ダンパー";

            var coefficients = ValleLia.Application.CalculationTables.PressureLossCoefficients;
            if (this.IsShowCenterLine() == false)
            {
                // Rectangular: the wings type starts as single blade (1) and becomes parallel (2)
                // or opposed (3) by slot 9, with a size limit taken from the matching table entry
                // or 250. The checked dimension is H when end 1's YVector is parallel to the
                // part's YVector, W otherwise, and a dimension at or below the limit falls back to
                // single blade. Example: RectDamper.2 with limit 250 and H 200 gives wingsType 1.
                double wingsType = 1;
                double limitSize = 250;
                if (this.StaticPressureWingsType == "RectDamper.1")
                {
                    wingsType = 2;
                    if (coefficients.ContainsKey("RectDamper_Parallel"))
                    {
                        limitSize = coefficients["RectDamper_Parallel"].Value;
                    }
                }
                else if (this.StaticPressureWingsType == "RectDamper.2")
                {
                    wingsType = 3;
                    if (coefficients.ContainsKey("RectDamper_Facing"))
                    {
                        limitSize = coefficients["RectDamper_Facing"].Value;
                    }
                }

                if (this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Size != null)
                {
                    double size;
                    var chainYVector = this.get_ChainedItem(1).YVector;
                    if (chainYVector.IsParallel(this.YVector))
                    {
                        size = this.get_ChainedItem(1).Size.H;
                    }
                    else
                    {
                        size = this.get_ChainedItem(1).Size.W;
                    }

                    if (size <= limitSize)
                    {
                        wingsType = 1;
                    }
                }

                // The coefficient is column 0 of the RectDamper row that GetNearRowIndex finds
                // nearest to wingsType, and the remark names the chosen wing form.
                var table = coefficients["RectDamper"];
                if (table != null)
                {
                    var column = 0;
                    var row = table.GetNearRowIndex(wingsType, ref column);
                    result.Coefficient = table.Values[row][0];
                    if (wingsType == 2)
                    {
                        result.Remark = "平行翼 θ=0°";
                    }
                    else if (wingsType == 3)
                    {
                        result.Remark = "対向翼 θ=0°";
                    }
                    else
                    {
                        result.Remark = "1枚羽根 θ=0°";
                    }
                }
            }
            else
            {
                // Round dampers use the single CircleDamper value when that entry exists;
                // otherwise no coefficient or remark is set here.
                if (coefficients.ContainsKey("CircleDamper"))
                {
                    var table = coefficients["CircleDamper"];
                    result.Coefficient = table.Value;
                    result.Remark = "1枚羽根 θ=0°";
                }
            }

            // Rubber points are set only when at least two come back.
            var rubberPoints = this.GetStaticPressureResultRubberPointsForShapeTypeS(node, beforeNode, nextNode);
            if (rubberPoints.Count >= 2)
            {
                result.RubberS = rubberPoints[0];
                result.RubberE = rubberPoints[1];
            }

            results.Add(result);
            return true;
        }

        public override string GetSymbolScaleKey()
        {
            return "ダンパー類";
        }

        public override FabricateDuctUnit GetFabricateDuctUnit()
        {
            return new FabricateDuctUnitOfDamper(this);
        }

        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
        {
            // Each row is (name, value, text). The orientation uses LROfDamper. When that is None,
            // it falls back to the sign of the YVector component along the perpendicular of end
            // 1's vector, with zero or positive counting as left.
            var list = new List<Tuple<string, string, string>>();
            list.Add(new Tuple<string, string, string>("部材ID", "209", this.EntityName + " " + this.UsersCode));

            var valueList = ValleLia.Application.ValueLists["DamperType"];
            var displayType = this.DisplayType;
            list.Add(new Tuple<string, string, string>("形状", displayType, valueList.get_NameOfValue(displayType)));

            var leftRight = this.LROfDamper;
            if (leftRight == LeftRight.Left)
            {
                list.Add(new Tuple<string, string, string>("向き", "L", "左向き"));
            }
            else if (leftRight == LeftRight.Right)
            {
                list.Add(new Tuple<string, string, string>("向き", "R", "右向き"));
            }
            else
            {
                var vertical = this.get_ChainedItem(1).Vector.Vertical();
                if (Point.ComponentsOfVector(this.YVector, vertical) >= 0)
                {
                    list.Add(new Tuple<string, string, string>("向き", "L", "左向き"));
                }
                else
                {
                    list.Add(new Tuple<string, string, string>("向き", "R", "右向き"));
                }
            }

            return list;
        }

        public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
        {
            var list = new List<Tuple<string, string, string>>();
            // W and H are end 1's Value1 and Value2 without any size swap, and L is Length.
            list.Add(new Tuple<string, string, string>("W", this.get_ChainedItem(1).Size.Value1.ToString(), ""));
            list.Add(new Tuple<string, string, string>("H", this.get_ChainedItem(1).Size.Value2.ToString(), ""));
            list.Add(new Tuple<string, string, string>("L", this.Length.ToString(), ""));
            return list;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsAutoInterpolateMark()
        {
            return true;
        }

        public override string EntityType
        {
            get { return EntityTypeName; }
        }

        public override string ToolTipMessage
        {
            get
            {
                // Outside plan mode, the text starts with the floor name and the signed height
                // with mm removed; for example, floor 1F and height 2500 give 1F+2500. The
                // additional message always follows, and the debug text is added only when
                // extended tool-tip info is enabled.
                string message = "";
                if (!ValleLia.Application.PlanMode)
                {
                    message = this.GetPropertyText(ValleLia.Application.PropertyInfos["Route.BaseFloorName"]);
                    var heightText = this.GetPropertyText(ValleLia.Application.PropertyInfos["Route.Height"], "a").Replace("mm", "");
                    if (StringConvert.ToDouble(heightText) >= 0)
                    {
                        message += "+" + heightText;
                    }
                    else
                    {
                        message += heightText;
                    }

                    message = message.Replace("mm", "");
                    message += this.GetFabricateToolTipText();
                }

                message += this.GetAddToolTipMessage();
                if (ValleLia.Application.PartsOptionSettings.ExtendedInfoToolTip)
                {
                    message += this.GetDebugToolTipMessage();
                }

                return message;
            }
        }

        public override bool EnableAggregate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public override string DuctShapeType
        {
            get
            {
                // 角 when both ends are rectangular, 丸 when neither is, 角丸 when they are mixed, and
                // null without both ends.
                if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
                {
                    if (this.get_ChainedItem(1).Size.IsRectDuctType() && this.get_ChainedItem(2).Size.IsRectDuctType())
                    {
                        return "角";
                    }

                    if (!this.get_ChainedItem(1).Size.IsRectDuctType() && !this.get_ChainedItem(2).Size.IsRectDuctType())
                    {
                        return "丸";
                    }

                    return "角丸";
                }

                return null;
            }
        }

        /// 集計データを取得する
        public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // A null aggregate file still produces data, while a file without the Damper group key
            // produces none. Each call yields one record counting this damper once (Value 1).
            if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Damper"))
            {
                return null;
            }

            var datas = new AggregateData[1];
            var data = new AggregateDataPipeDuct();
            datas[0] = data;
            data.AssortGroup = this.GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
            var layer = this.FindLayer(this.LayerID);
            var layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            data.Layer = layerName;
            data.GroupKey = "Damper";
            data.Floor = this.BaseFloorAggregate;
            var purpose = this.GetPurpose();
            // A missing purpose fills 未設定 for both names, an empty purpose key and order 0.
            data.SystemPurpose = purpose == null ? "未設定" : purpose.DisplayPurposeType;
            data.Purpose = purpose == null ? "未設定" : purpose.Name;
            data.PurposeKey = purpose == null ? "" : purpose.Category + "|" + purpose.PurposeType;
            data.PurposeOrder = purpose == null ? 0 : ValleLia.Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
            if (this.IsDesignSymbol())
            {
                data.Item = this.DesignSymbolName;
            }
            else
            {
                data.Item = this.UsersCode;
            }

            // Size text examples: rectangular 500×300×250L, round 400φ×250L, unfixed [サイズ未定]×250L.
            // The length prefers ToolTipLength.
            string lengthText = null;
            if (!this.GetParameter("ToolTipLength", ref lengthText))
            {
                lengthText = Calc.Round(this.Length, 0).ToString();
            }

            if (this.UnfixedSize)
            {
                data.Size = "[サイズ未定]" + "×" + lengthText + "L";
            }
            else if (this.IsShowCenterLine())
            {
                data.Size = this.get_DuctW(1) + "φ×" + lengthText + "L";
            }
            else
            {
                data.Size = this.get_DuctW(1) + "×" + this.get_DuctH(1) + "×" + lengthText + "L";
            }

            this.SetAggregateCustomPropertyZoneData(arg, data);
            data.FullID = this.PartsID.FullID;
            data.Insulation = this.GetAggregateInsulation();
            data.Value = 1;
            return datas;
        }

        public override DbEntity Clone()
        {
            var damper = new Damper();
            damper.Copy(this);
            return damper;
        }

        public override void Copy(DbEntity sourceEntity)
        {
            // After the base copy, the vane list is rebuilt entry by entry from the source, so the
            // two dampers never share one list. A source that is not a Damper leaves the list as
            // it was.
            base.Copy(sourceEntity);
            var source = sourceEntity as Damper;
            if (source != null)
            {
                if (this.singleVanes == null)
                {
                    this.singleVanes = new List<uint>();
                }
                else
                {
                    this.singleVanes.Clear();
                }

                if (source.singleVanes != null)
                {
                    foreach (var id in source.singleVanes)
                    {
                        this.singleVanes.Add(id);
                    }
                }
            }
        }

        public override void Read(DictionaryReader reader)
        {
            // Data is reset to a ten-slot default first, and each key present in the reader
            // overwrites its slot, so data lacking keys still ends with all ten slots. These
            // defaults differ from InitializeData's: mark shown, a fixed name, and text size 100
            // instead of the drawing setting.
            base.Read(reader);
            short noteColor = 0;
            this.data = DuctParts.GetDataList(new object[]
            {
                "VD", "VD", "風量調整ダンパー", "VD", 250.0, "あり(実線)", true, 100.0, noteColor, "RectDamper.2"
            });

            var text = "";
            var number = 0.0;
            var note = false;
            if (reader.ReadString("Code", ref text))
            {
                this.data[0] = text;
            }

            if (reader.ReadString("UsersCode", ref text))
            {
                this.data[1] = text;
            }

            if (reader.ReadString("Name", ref text))
            {
                this.data[2] = text;
            }

            if (reader.ReadString("DisplayType", ref text))
            {
                this.data[3] = text;
            }

            if (reader.ReadDouble("Length", ref number))
            {
                this.data[4] = number;
            }

            if (reader.ReadString("Lines", ref text))
            {
                this.data[5] = text;
            }

            if (reader.ReadBoolean("Note", ref note))
            {
                this.data[6] = note;
            }

            if (reader.ReadDouble("NoteSize", ref number))
            {
                this.data[7] = number;
            }

            if (reader.ReadInt16("NoteColor", ref noteColor))
            {
                this.data[8] = noteColor;
            }

            if (reader.ReadString("StaticPressureWingsType", ref text))
            {
                this.data[9] = text;
            }

            // The vane list is read as a count followed by IDs under SingleVanes.0 up to
            // SingleVanes.(count-1), the keys Write produces.
            this.singleVanes = new List<uint>();
            var count = 0;
            reader.ReadInt32("SingleVanes.Count", ref count);
            for (var i = 0; i < count; i++)
            {
                uint id = 0;
                reader.ReadID("SingleVanes." + i, ref id);
                this.singleVanes.Add(id);
            }
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            // Slots are written only when present and non-null, except Note, NoteSize and
            // NoteColor. Those always get a value, falling back to false or the drawing settings,
            // so Read finds them even when Data is short.
            if (this.data.Count > 0 && this.data[0] != null)
            {
                writer.WriteString("Code", (string)this.data[0]);
            }

            if (this.data.Count > 1 && this.data[1] != null)
            {
                writer.WriteString("UsersCode", (string)this.data[1]);
            }

            if (this.data.Count > 2 && this.data[2] != null)
            {
                writer.WriteString("Name", (string)this.data[2]);
            }

            if (this.data.Count > 3 && this.data[3] != null)
            {
                writer.WriteString("DisplayType", (string)this.data[3]);
            }

            if (this.data.Count > 4 && this.data[4] != null)
            {
                writer.WriteDouble("Length", (double)this.data[4]);
            }

            if (this.data.Count > 5 && this.data[5] != null)
            {
                writer.WriteString("Lines", (string)this.data[5]);
            }

            if (this.data.Count > 6 && this.data[6] != null)
            {
                writer.WriteBoolean("Note", (bool)this.data[6]);
            }
            else
            {
                writer.WriteBoolean("Note", false);
            }

            if (this.data.Count > 7 && this.data[7] != null)
            {
                writer.WriteDouble("NoteSize", (double)this.data[7]);
            }
            else
            {
                writer.WriteDouble("NoteSize", this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0));
            }

            if (this.data.Count > 8 && this.data[8] != null)
            {
                writer.WriteInt16("NoteColor", (short)this.data[8]);
            }
            else
            {
                writer.WriteInt16("NoteColor", this.DrawingSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", (short)0));
            }

            if (this.data.Count > 9 && this.data[9] != null)
            {
                writer.WriteString("StaticPressureWingsType", (string)this.data[9]);
            }

            // IDs use the same SingleVanes.i keys Read expects, followed by the count. A null list
            // writes a count of 0.
            if (this.singleVanes != null)
            {
                for (var i = 0; i < this.singleVanes.Count; i++)
                {
                    writer.WriteID("SingleVanes." + i, this.singleVanes[i]);
                }

                writer.WriteInt32("SingleVanes.Count", this.singleVanes.Count);
            }
            else
            {
                writer.WriteInt32("SingleVanes.Count", 0);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // Names are resolved in this order: Height, Height_Meter and BaseFloorName first, then
            // the size texts and insert lengths, then the base class, then the damper names below.
            // A name the base class handles never reaches the damper-specific branches.
            var result = false;
            var parameterName = StringConvert.GetParameterName(name);
            var nameWithoutUnit = PartsEntity.GetParameterNameWithoutUnit(name);
            var unfixedSizeText = this.GetUnfixedSizeText(ref name);

            // For a vertical part, Height reports the lower end: heights 3000 at end 1 and 2500 at
            // end 2 give 2500. Height_Meter uses the same rule and multiplies by 0.001.
            if (name == "Height")
            {
                result = true;
                short no = 1;
                if (this.IsVerticalParts() && this.get_Height(1) > this.get_Height(2))
                {
                    no = 2;
                }

                value = Calc.RoundEntity(this.get_Height(no)).ToString();
            }
            else if (name == "Height_Meter")
            {
                result = true;
                short no = 1;
                if (this.IsVerticalParts() && this.get_Height(1) > this.get_Height(2))
                {
                    no = 2;
                }

                value = (Calc.RoundEntity(this.get_Height(no)) * 0.001).ToString();
            }
            else if (name == "BaseFloorName")
            {
                result = true;
                value = this.get_BaseFloorName(1);
            }
            else
            {
                if (name == "OldFormatedSize")
                {
                    value = this.FormatedSize;
                    return true;
                }

                if (name == "FormatedSize")
                {
                    value = this.FormatedSize;
                    return true;
                }

                // Insert lengths prefer the stored property, then the end's current insert length,
                // then 0.
                if (nameWithoutUnit == "差込み代①")
                {
                    string insertLength = null;
                    if (this.TryGetPropertyValue(nameWithoutUnit, ref insertLength))
                    {
                        value = insertLength;
                    }
                    else if (this.get_ChainedItem(1) != null)
                    {
                        value = this.get_ChainedItem(1).InsertLength.ToString();
                    }
                    else
                    {
                        value = "0";
                    }

                    return true;
                }

                if (nameWithoutUnit == "差込み代②")
                {
                    string insertLength = null;
                    if (this.TryGetPropertyValue(nameWithoutUnit, ref insertLength))
                    {
                        value = insertLength;
                    }
                    else if (this.get_ChainedItem(2) != null)
                    {
                        value = this.get_ChainedItem(2).InsertLength.ToString();
                    }
                    else
                    {
                        value = "0";
                    }

                    return true;
                }

                if (base.GetParameter(name, ref value))
                {
                    return true;
                }
            }

            if (name == "DamperType")
            {
                result = true;
                value = this.DisplayType;
            }
            else if (name == "DamperMarkText")
            {
                result = true;
                value = this.UsersCode;
            }
            else if (name == "Length" || name == "Length_L")
            {
                result = true;
                value = this.Length.ToString();
            }
            else if (name == "ToolTipLength")
            {
                result = true;
                value = Calc.Round(this.Length, 0).ToString();
            }
            else if (name == "Lines")
            {
                result = true;
                value = this.Lines;
            }
            else if (name == "StaticPressureWingsType")
            {
                result = true;
                value = this.StaticPressureWingsType;
            }
            else if (name == "Duct_W")
            {
                // Duct_W and Duct_H trade places when IsSizeSwap holds. Both read ends 1 and 2
                // through GetDuctW or GetDuctH together with the unfixed-size text.
                result = true;
                if (this.IsSizeSwap())
                {
                    value = this.GetDuctH(unfixedSizeText, new short[] { 1, 2 });
                }
                else
                {
                    value = this.GetDuctW(unfixedSizeText, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_H")
            {
                result = true;
                if (this.IsSizeSwap())
                {
                    value = this.GetDuctW(unfixedSizeText, new short[] { 1, 2 });
                }
                else
                {
                    value = this.GetDuctH(unfixedSizeText, new short[] { 1, 2 });
                }
            }
            else if (name == "Duct_Phi")
            {
                result = true;
                value = this.GetDuctPhi(unfixedSizeText, new short[] { 1, 2 });
            }
            else if (name == "TopHeight")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeight(1)).ToString();
            }
            else if (name == "BottomHeight")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeight(1)).ToString();
            }
            else if (name == "TopHeight_Meter")
            {
                result = true;
                value = (Calc.RoundEntity(this.get_TopHeight(1)) * 0.001).ToString();
            }
            else if (name == "BottomHeight_Meter")
            {
                result = true;
                value = (Calc.RoundEntity(this.get_BottomHeight(1)) * 0.001).ToString();
            }
            else if (name == "Height1")
            {
                result = true;
                value = Calc.RoundEntity(this.get_Height(1)).ToString();
            }
            else if (name == "Height2")
            {
                result = true;
                value = Calc.RoundEntity(this.get_Height(2)).ToString();
            }
            else if (name == "VerticalHeight1")
            {
                result = true;
                value = Calc.RoundEntity(this.get_Height(1)).ToString();
            }
            else if (name == "VerticalHeight2")
            {
                result = true;
                value = Calc.RoundEntity(this.get_Height(2)).ToString();
            }
            else if (name == "TopHeight1")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeight(1)).ToString();
            }
            else if (name == "TopHeight2")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeight(2)).ToString();
            }
            else if (name == "BottomHeight1")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeight(1)).ToString();
            }
            else if (name == "BottomHeight2")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeight(2)).ToString();
            }
            else if (name == "TopHeightWithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeightWithInsulation(1)).ToString();
            }
            else if (name == "BottomHeightWithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeightWithInsulation(1)).ToString();
            }
            else if (name == "TopHeight1WithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeightWithInsulation(1)).ToString();
            }
            else if (name == "TopHeight2WithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_TopHeightWithInsulation(2)).ToString();
            }
            else if (name == "BottomHeight1WithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeightWithInsulation(1)).ToString();
            }
            else if (name == "BottomHeight2WithInsulation")
            {
                result = true;
                value = Calc.RoundEntity(this.get_BottomHeightWithInsulation(2)).ToString();
            }
            else if (name == "BaseFloorName1")
            {
                result = true;
                value = this.get_BaseFloorName(1);
            }
            else if (name == "BaseFloorName2")
            {
                result = true;
                value = this.get_BaseFloorName(2);
            }
            else if (name == "Flange_w")
            {
                result = true;
                var len = 0.0;
                var w = 0.0;
                var h = 0.0;
                this.GetFlangeSize(this.get_ChainedItem(1), ref len, ref w, ref h);
                value = len.ToString();
            }
            else if (name == "Flange_t")
            {
                // Flange_t is a fixed 3, while Flange_w and Flange_h come from the length and
                // width GetFlangeSize gives for end 1.
                result = true;
                value = "3";
            }
            else if (name == "Flange_h")
            {
                result = true;
                var len = 0.0;
                var w = 0.0;
                var h = 0.0;
                this.GetFlangeSize(this.get_ChainedItem(1), ref len, ref w, ref h);
                value = w.ToString();
            }
            else if (name == "AngleOfDamper")
            {
                result = true;
                value = this.AngleOfDamper.ToString();
            }
            else if (name == "LROfDamper")
            {
                result = true;
                if (this.LROfDamper == LeftRight.None)
                {
                    value = string.Empty;
                }
                else if (this.LROfDamper == LeftRight.Left)
                {
                    value = "左";
                }
                else
                {
                    value = "右";
                }
            }
            else if (name == "PartsReverse")
            {
                result = true;
                value = this.PartsAlignmentInfo.ReverseX.ToString();
            }
            else if (name == "DisplayMark")
            {
                result = true;
                value = this.DisplayMark.ToString();
            }
            else if (name == "MarkTextSize")
            {
                // Mark text size and colour come from slots 7 and 8 when present, otherwise from
                // the drawing settings with defaults 100 and 0.
                result = true;
                if (this.Data.Count > 7)
                {
                    value = ((double)this.get_Data(7)).ToString();
                }
                else
                {
                    value = this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0).ToString();
                }
            }
            else if (name == "MarkTextColor")
            {
                result = true;
                if (this.Data.Count > 8)
                {
                    value = ((short)this.get_Data(8)).ToString();
                }
                else
                {
                    value = this.DrawingSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", (short)0).ToString();
                }
            }
            else if (name == "PartsSubSetCode")
            {
                result = true;
                value = this.UsersCode;
            }
            else if (name == "Height1_Flow")
            {
                // The _Flow names swap ends by flow direction: without reversed flow, Height1_Flow
                // reads Height2, and with reversed flow it reads Height1. Every other _Flow pair
                // follows the same rule, here and in SetParameter.
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "Height1" : "Height2", ref value);
            }
            else if (name == "Height2_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "Height2" : "Height1", ref value);
            }
            else if (name == "VerticalHeight1_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "VerticalHeight1" : "VerticalHeight2", ref value);
            }
            else if (name == "VerticalHeight2_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "VerticalHeight2" : "VerticalHeight1", ref value);
            }
            else if (name == "TopHeight1_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "TopHeight1" : "TopHeight2", ref value);
            }
            else if (name == "TopHeight2_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "TopHeight2" : "TopHeight1", ref value);
            }
            else if (name == "BottomHeight1_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BottomHeight1" : "BottomHeight2", ref value);
            }
            else if (name == "BottomHeight2_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BottomHeight2" : "BottomHeight1", ref value);
            }
            else if (name == "TopHeight1WithInsulation_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "TopHeight1WithInsulation" : "TopHeight2WithInsulation", ref value);
            }
            else if (name == "TopHeight2WithInsulation_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "TopHeight2WithInsulation" : "TopHeight1WithInsulation", ref value);
            }
            else if (name == "BottomHeight1WithInsulation_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BottomHeight1WithInsulation" : "BottomHeight2WithInsulation", ref value);
            }
            else if (name == "BottomHeight2WithInsulation_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BottomHeight2WithInsulation" : "BottomHeight1WithInsulation", ref value);
            }
            else if (name == "BaseFloorName1_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BaseFloorName1" : "BaseFloorName2", ref value);
            }
            else if (name == "BaseFloorName2_Flow")
            {
                result = true;
                this.GetParameter(this.IsReverseFlowDirection() ? "BaseFloorName2" : "BaseFloorName1", ref value);
            }
            else if (parameterName == "OnLineTopCenter")
            {
                // The OnLine names carry numeric arguments read by GetParameterBracketToDouble
                // (index 0, plus index 1 for the ridge position). They, the UpperPoint and
                // LowerPoint names and MiddlePoint are the names CreateSearchPoints uses.
                // MeasureMove resolves them here and parses the result as a point.
                result = true;
                value = this.get_OnLineTopCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineBottomCenter")
            {
                result = true;
                value = this.get_OnLineBottomCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineRightCenter")
            {
                result = true;
                value = this.get_OnLineRightCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineLeftCenter")
            {
                result = true;
                value = this.get_OnLineLeftCenter(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLine")
            {
                result = true;
                value = this.get_OnLine(StringConvert.GetParameterBracketToDouble(name, 0)).ToString();
            }
            else if (parameterName == "OnLineRidge")
            {
                result = true;
                var angle = StringConvert.GetParameterBracketToDouble(name, 0);
                var position = StringConvert.GetParameterBracketToDouble(name, 1);
                value = this.get_OnLineRidge(angle, position).ToString();
            }
            else if (parameterName == "UpperPoint1")
            {
                // UpperPoint1 to 4 read the circumference of the lower end at 0, 90, 180 and 270
                // degrees, and LowerPoint1 to 4 read that of the upper end. CreateSearchPoints
                // uses the same pairing.
                result = true;
                value = this.get_OnLineCircumOfLower(0).ToString();
            }
            else if (parameterName == "UpperPoint2")
            {
                result = true;
                value = this.get_OnLineCircumOfLower(90).ToString();
            }
            else if (parameterName == "UpperPoint3")
            {
                result = true;
                value = this.get_OnLineCircumOfLower(180).ToString();
            }
            else if (parameterName == "UpperPoint4")
            {
                result = true;
                value = this.get_OnLineCircumOfLower(270).ToString();
            }
            else if (parameterName == "LowerPoint1")
            {
                result = true;
                value = this.get_OnLineCircumOfUpper(0).ToString();
            }
            else if (parameterName == "LowerPoint2")
            {
                result = true;
                value = this.get_OnLineCircumOfUpper(90).ToString();
            }
            else if (parameterName == "LowerPoint3")
            {
                result = true;
                value = this.get_OnLineCircumOfUpper(180).ToString();
            }
            else if (parameterName == "LowerPoint4")
            {
                result = true;
                value = this.get_OnLineCircumOfUpper(270).ToString();
            }
            else if (parameterName == "MiddlePoint")
            {
                result = true;
                value = this.CenterLinePoint.ToString();
            }
            else if (parameterName == "SingleVanes")
            {
                // SingleVanes reports the flag for the current viewport.
                result = true;
                value = this[this.CurrentViewportID].ToString();
            }
            else if (name == "DamperSizeWithoutUsersCode")
            {
                result = true;
                value = this.DamperSizeWithoutUsersCode;
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // Resolution mirrors GetParameter: Height and the insert lengths come first, then the
            // base class, then the damper names. The result stays false for names that none of
            // these handle.
            var result = false;
            var nameWithoutUnit = PartsEntity.GetParameterNameWithoutUnit(name);
            // Height uses the same lower-end rule as GetParameter. Vertical parts move the
            // container node by the difference and other parts move BasePoint by it. Example:
            // current 2800 and new 3000 move the part up 200.
            if (name == "Height")
            {
                result = true;
                short no = 1;
                if (this.IsVerticalParts())
                {
                    if (this.get_Height(1) > this.get_Height(2))
                    {
                        no = 2;
                    }

                    this.NodeMoveOnlyContainer(new Point(0, 0, StringConvert.ToDouble(value) - this.get_Height(no)));
                }
                else
                {
                    var height = this.get_Height(1);
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - height);
                }
            }
            else if (nameWithoutUnit == "差込み代①")
            {
                // Insert lengths are stored as properties with unit mm, and the matching end's
                // insert length is updated at once.
                this.SetPropertyValue(nameWithoutUnit, value, "mm", PartsDataTypes.ReadWrite);
                var chain = this.GetChainedItem(1);
                if (chain != null)
                {
                    chain.InsertLength = StringConvert.ToDouble(value);
                    this.UpdateChainedItem(chain);
                }

                result = true;
            }
            else if (nameWithoutUnit == "差込み代②")
            {
                this.SetPropertyValue(nameWithoutUnit, value, "mm", PartsDataTypes.ReadWrite);
                var chain = this.GetChainedItem(2);
                if (chain != null)
                {
                    chain.InsertLength = StringConvert.ToDouble(value);
                    this.items.Update(chain);
                }

                result = true;
            }
            else
            {
                if (base.SetParameter(name, value))
                {
                    return true;
                }

                // Height names shift BasePoint in Z by the new value minus the current value at
                // the named end; the VerticalHeight names move the container node instead.
                if (name == "TopHeight")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeight(1));
                }
                else if (name == "BottomHeight")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeight(1));
                }
                else if (name == "Height1")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_Height(1));
                }
                else if (name == "Height2")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_Height(2));
                }
                else if (name == "VerticalHeight1")
                {
                    result = true;
                    this.NodeMoveOnlyContainer(new Point(0, 0, StringConvert.ToDouble(value) - this.get_Height(1)));
                }
                else if (name == "VerticalHeight2")
                {
                    result = true;
                    this.NodeMoveOnlyContainer(new Point(0, 0, StringConvert.ToDouble(value) - this.get_Height(2)));
                }
                else if (name == "TopHeight1")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeight(1));
                }
                else if (name == "TopHeight2")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeight(2));
                }
                else if (name == "BottomHeight1")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeight(1));
                }
                else if (name == "BottomHeight2")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeight(2));
                }
                else if (name == "TopHeightWithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(1));
                }
                else if (name == "BottomHeightWithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(1));
                }
                else if (name == "TopHeight1WithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(1));
                }
                else if (name == "TopHeight2WithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_TopHeightWithInsulation(2));
                }
                else if (name == "BottomHeight1WithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(1));
                }
                else if (name == "BottomHeight2WithInsulation")
                {
                    result = true;
                    this.BasePoint = this.BasePoint + new Point(0, 0, StringConvert.ToDouble(value) - this.get_BottomHeightWithInsulation(2));
                }
                else if (name == "DamperType")
                {
                    result = true;
                    this.DisplayType = value;
                }
                else if (name == "DamperMarkText")
                {
                    result = true;
                    this.UsersCode = value;
                }
                else if (name == "Lines")
                {
                    result = true;
                    this.Lines = value;
                }
                else if (name == "StaticPressureWingsType")
                {
                    result = true;
                    this.StaticPressureWingsType = value;
                }
                else if (name == "Length" || name == "Length_L")
                {
                    result = true;
                    this.Length = StringConvert.ToDouble(value);
                }
                else if (name == "PartsReverse")
                {
                    var info = this.PartsAlignmentInfo;
                    info.ReverseX = StringConvert.ToBoolean(value);
                    this.PartsAlignmentInfo = info;
                }
                else if (name == "AddEdgeLength1")
                {
                    result = true;
                    // Both edge additions lengthen the part by the given amount; for example,
                    // Length 250 with 50 gives 300. Near-zero amounts change nothing.
                    var addLength = StringConvert.ToDouble(value);
                    if (!Calc.IsNearZero(addLength))
                    {
                        this.Length = this.Length + addLength;
                    }
                }
                else if (name == "AddEdgeLength2")
                {
                    result = true;
                    var addLength = StringConvert.ToDouble(value);
                    if (!Calc.IsNearZero(addLength))
                    {
                        this.Length = this.Length + addLength;
                    }
                }
                else if (name == "Duct_W")
                {
                    result = true;
                    if (this.IsSizeSwap())
                    {
                        this.SetDuctH(value, new short[] { 1, 2 });
                    }
                    else
                    {
                        this.SetDuctW(value, new short[] { 1, 2 });
                    }
                }
                else if (name == "Duct_H")
                {
                    result = true;
                    if (this.IsSizeSwap())
                    {
                        this.SetDuctW(value, new short[] { 1, 2 });
                    }
                    else
                    {
                        this.SetDuctH(value, new short[] { 1, 2 });
                    }
                }
                else if (name == "Duct_Phi")
                {
                    result = true;
                    this.SetDuctPhi(value, new short[] { 1, 2 });
                }
                else if (name == "AngleOfDamper")
                {
                    result = true;
                    this.AngleOfDamper = StringConvert.ToDouble(value);
                }
                else if (name == "DisplayMark")
                {
                    result = true;
                    this.DisplayMark = StringConvert.ToBoolean(value);
                }
                else if (name == "MarkTextSize")
                {
                    // Slot 7 must stay at index 7, so a six-entry list first gets a false mark
                    // flag. MarkTextColor likewise pads a seven-entry list with the default text
                    // size before appending slot 8.
                    result = true;
                    if (this.Data.Count > 7)
                    {
                        this.set_DataOnly(7, StringConvert.ToDouble(value));
                    }
                    else
                    {
                        if (this.Data.Count == 6)
                        {
                            this.Data.Add(false);
                        }

                        this.Data.Add(StringConvert.ToDouble(value));
                    }
                }
                else if (name == "MarkTextColor")
                {
                    result = true;
                    if (this.Data.Count > 8)
                    {
                        this.set_DataOnly(8, StringConvert.ToInt16(value));
                    }
                    else
                    {
                        if (this.Data.Count == 7)
                        {
                            this.Data.Add(this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0));
                        }

                        this.Data.Add(StringConvert.ToInt16(value));
                    }
                }
                else if (name == "Height1_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "Height1" : "Height2", value);
                }
                else if (name == "Height2_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "Height2" : "Height1", value);
                }
                else if (name == "VerticalHeight1_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "VerticalHeight1" : "VerticalHeight2", value);
                }
                else if (name == "VerticalHeight2_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "VerticalHeight2" : "VerticalHeight1", value);
                }
                else if (name == "TopHeight1_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "TopHeight1" : "TopHeight2", value);
                }
                else if (name == "TopHeight2_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "TopHeight2" : "TopHeight1", value);
                }
                else if (name == "BottomHeight1_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "BottomHeight1" : "BottomHeight2", value);
                }
                else if (name == "BottomHeight2_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "BottomHeight2" : "BottomHeight1", value);
                }
                else if (name == "TopHeight1WithInsulation_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "TopHeight1WithInsulation" : "TopHeight2WithInsulation", value);
                }
                else if (name == "TopHeight2WithInsulation_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "TopHeight2WithInsulation" : "TopHeight1WithInsulation", value);
                }
                else if (name == "BottomHeight1WithInsulation_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "BottomHeight1WithInsulation" : "BottomHeight2WithInsulation", value);
                }
                else if (name == "BottomHeight2WithInsulation_Flow")
                {
                    result = true;
                    this.SetParameter(this.IsReverseFlowDirection() ? "BottomHeight2WithInsulation" : "BottomHeight1WithInsulation", value);
                }
                else if (name == "SingleVanes")
                {
                    // SingleVanes toggles the current viewport's entry through the indexer.
                    result = true;
                    this[this.CurrentViewportID] = StringConvert.ToBoolean(value);
                }
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            return base.CheckParameters(errs);
        }

        /// プロパティIDの一覧を取得する
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Starts from the base list, drops Parts.名称 and adds the damper entries. It then shows
            // Duct_Phi for round parts, or Duct_W, Duct_H, wings type and single vanes for
            // rectangular ones.
            var ids = base.GetPropertyIDs(arg);
            if (ids.Contains("Parts.名称"))
            {
                ids.Remove("Parts.名称");
            }

            ids.Add("Duct.DisplayMark");
            ids.Add("Duct.MarkTextSize");
            ids.Add("Duct.MarkTextColor");
            ids.Add("Duct.DamperType");
            ids.Add("Duct.DamperMarkText");
            ids.Add("Duct.Length_L");
            ids.Add("Duct.Lines");
            ids.Add("Route.AngleOfDamper");
            ids.Add("Route.LROfDamper");
            ids.Add("Geometry.PartsReverse");
            if (this.IsShowCenterLine())
            {
                ids.Remove("Route.Duct_W");
                ids.Remove("Route.Duct_H");
                ids.Add("Route.Duct_Phi");
            }
            else
            {
                ids.Remove("Route.Duct_Phi");
                ids.Add("Route.Duct_W");
                ids.Add("Route.Duct_H");
                ids.Add("Duct.StaticPressureWingsType");
                ids.Add("SingleMark.SingleVanes");
            }

            // Level parts with equal end sizes get Top and Bottom height, plus insulation variants
            // when insulated. Other parts get per-end _Flow entries, with VerticalHeight entries
            // for vertical parts. Both ends must exist.
            if (Calc.IsNearValue(this.get_ChainedItem(1).Point.Z, this.get_ChainedItem(2).Point.Z) &&
                this.get_ChainedItem(1).Size.IsEquals(this.get_ChainedItem(2).Size, Size.GetSizeTable(this.DocumentSettings)))
            {
                ids.Add("Route.TopHeight");
                ids.Add("Route.BottomHeight");
                if (!Calc.IsNearZero(this.InsulationThickness))
                {
                    ids.Add("Route.TopHeightWithInsulation");
                    ids.Add("Route.BottomHeightWithInsulation");
                }
            }
            else
            {
                ids.Add("Route.BaseFloorName1_Flow");
                ids.Add("Route.BaseFloorName2_Flow");
                if (this.IsVerticalParts())
                {
                    ids.Add("Route.VerticalHeight1_Flow");
                    ids.Add("Route.VerticalHeight2_Flow");
                }
                else
                {
                    ids.Add("Route.Height1_Flow");
                    ids.Add("Route.Height2_Flow");
                    ids.Add("Route.TopHeight1_Flow");
                    ids.Add("Route.TopHeight2_Flow");
                    ids.Add("Route.BottomHeight1_Flow");
                    ids.Add("Route.BottomHeight2_Flow");
                    if (!Calc.IsNearZero(this.InsulationThickness))
                    {
                        ids.Add("Route.TopHeight1WithInsulation_Flow");
                        ids.Add("Route.TopHeight2WithInsulation_Flow");
                        ids.Add("Route.BottomHeight1WithInsulation_Flow");
                        ids.Add("Route.BottomHeight2WithInsulation_Flow");
                    }
                }
            }

            // The insert-length entries appear only when end 1 has a male insert, and each is
            // added only once.
            if (this.get_ChainedItem(1).InsertTypeName == "オス")
            {
                if (!ids.Contains("Parts.ParameterWithUnit_差込み代①[mm]"))
                {
                    ids.Add("Parts.ParameterWithUnit_差込み代①[mm]");
                }

                if (!ids.Contains("Parts.ParameterWithUnit_差込み代②[mm]"))
                {
                    ids.Add("Parts.ParameterWithUnit_差込み代②[mm]");
                }
            }

            return this.UnionExternalPartsPropertyIDs(ids);
        }

        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // IDs found in the replacement dictionary are remapped, and the others are removed. i
            // is stepped back after a removal, so the entry that moved into that index is checked
            // too.
            base.ReplacedEntityID(info);
            if (this.singleVanes != null)
            {
                var containsCopyViewport = false;
                for (var i = 0; i < this.singleVanes.Count; i++)
                {
                    if (this.singleVanes[i] == info.CopyViewportID)
                    {
                        containsCopyViewport = true;
                    }

                    uint newID;
                    if (info.Dictionary.TryGetValue(this.singleVanes[i], out newID))
                    {
                        this.singleVanes[i] = newID;
                    }
                    else
                    {
                        this.singleVanes.RemoveAt(i);
                        i--;
                    }
                }

                // When a viewport copy is involved, the viewports sharing its name follow the copy
                // viewport's flag: all are added when the copy viewport's ID was in the list, and
                // all are removed otherwise. That check uses the IDs as they were before
                // remapping.
                if (info.CopyViewportID != 0)
                {
                    if (containsCopyViewport)
                    {
                        foreach (var id in info.ViewportSameNameIDs)
                        {
                            if (id != 0 && !this.singleVanes.Contains(id))
                            {
                                this.singleVanes.Add(id);
                            }
                        }
                    }
                    else
                    {
                        foreach (var id in info.ViewportSameNameIDs)
                        {
                            if (id != 0)
                            {
                                for (var i = this.singleVanes.Count - 1; i >= 0; i--)
                                {
                                    if (this.singleVanes[i] == id)
                                    {
                                        this.singleVanes.RemoveAt(i);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public override string GetExpSelGroup()
        {
            return this.EntityType + "\\" + this.UsersCode;
        }

        public override string GetExpSelItem()
        {
            // The item key adds Length and end 1's sizes, for example EntityType\VD\250\500\300
            // for a rectangular damper, or a single size for a round one.
            var item = this.EntityType + "\\" + this.UsersCode + "\\" + this.Length;
            if (this.get_ChainedItem(1) != null)
            {
                if (this.get_ChainedItem(1).Size.IsRectDuctType())
                {
                    item += "\\" + this.get_ChainedItem(1).Size.Value1;
                    item += "\\" + this.get_ChainedItem(1).Size.Value2;
                }
                else
                {
                    item += "\\" + this.get_ChainedItem(1).Size.Value1;
                }
            }

            return item;
        }

        /// 検索点を作成する
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Returns null without both ends. End 1's vector is taken in surface coordinates. When
            // IsNearXY does not hold for it, line search points are added: the axis for
            // single-line, ridges plus axis for round parts, and four face centre lines for
            // rectangular parts. When it holds and the part is round, eight rim points are added.
            // MiddlePoint is added in every non-null case.
            var points = base.CreateSearchPoints(drawingSurface);
            var item1 = this.items[1];
            var item2 = this.items[2];
            if (item1 != null && item2 != null)
            {
                var vector = this.get_ChainedItem(1).Vector;
                if (drawingSurface != null)
                {
                    vector = vector * drawingSurface.TransformMatrix;
                }

                if (!vector.IsNearXY())
                {
                    if (this.canSingleDepiction(drawingSurface))
                    {
                        points.AddOnLine("OnLine", item1.Point, item2.Point, drawingSurface);
                    }
                    else if (this.IsShowCenterLine())
                    {
                        // The ridge angle is where the surface-vertical direction lies around the
                        // axis, measured by Plane.GetAngle. The two ridge lines lie at that
                        // rounded angle and 180° further.
                        var ydir = item1.YVector;
                        if (drawingSurface != null)
                        {
                            var viewVector = item1.Vector * drawingSurface.TransformMatrix;
                            ydir = viewVector.Vertical();
                            ydir = ydir * drawingSurface.TransformReverseMatrix;
                        }

                        var angle = Plane.GetAngle(Point.Empty, item1.Vector, item1.YVector, ydir);
                        angle = Angle.Revise360(angle);
                        var angle2 = Angle.Revise360(angle + 180);
                        angle = Calc.Round(angle);
                        angle2 = Calc.Round(angle2);
                        var ridge1 = new ValleLia.Math.Line(this.get_OnLineCircumOfLower(angle), this.get_OnLineCircumOfUpper(angle));
                        points.AddOnLine(PrmName.get_OnLineRidges(angle), ridge1, drawingSurface);
                        var ridge2 = new ValleLia.Math.Line(this.get_OnLineCircumOfLower(angle2), this.get_OnLineCircumOfUpper(angle2));
                        points.AddOnLine(PrmName.get_OnLineRidges(angle2), ridge2, drawingSurface);
                        points.AddOnLine("OnLine", item1.Point, item2.Point, drawingSurface);
                    }
                    else
                    {
                        // The top and bottom lines are offset half of Value2 along end 1's normal,
                        // and the right and left lines half of Value1 along its YVector.
                        var normalOffset = item1.Normal * item1.Size.Value2 * 0.5;
                        points.AddOnLine("OnLineTopCenter", item1.Point + normalOffset, item2.Point + normalOffset, drawingSurface);
                        points.AddOnLine("OnLineBottomCenter", item1.Point - normalOffset, item2.Point - normalOffset, drawingSurface);
                        var yOffset = item1.YVector * item1.Size.Value1 * 0.5;
                        points.AddOnLine("OnLineRightCenter", item1.Point + yOffset, item2.Point + yOffset, drawingSurface);
                        points.AddOnLine("OnLineLeftCenter", item1.Point - yOffset, item2.Point - yOffset, drawingSurface);
                    }
                }
                else if (this.IsShowCenterLine())
                {
                    points.AddPoint("UpperPoint1", this.get_OnLineCircumOfLower(0), drawingSurface);
                    points.AddPoint("UpperPoint2", this.get_OnLineCircumOfLower(90), drawingSurface);
                    points.AddPoint("UpperPoint3", this.get_OnLineCircumOfLower(180), drawingSurface);
                    points.AddPoint("UpperPoint4", this.get_OnLineCircumOfLower(270), drawingSurface);
                    points.AddPoint("LowerPoint1", this.get_OnLineCircumOfUpper(0), drawingSurface);
                    points.AddPoint("LowerPoint2", this.get_OnLineCircumOfUpper(90), drawingSurface);
                    points.AddPoint("LowerPoint3", this.get_OnLineCircumOfUpper(180), drawingSurface);
                    points.AddPoint("LowerPoint4", this.get_OnLineCircumOfUpper(270), drawingSurface);
                }

                points.AddPoint("MiddlePoint", this.CenterLinePoint, drawingSurface);
                return points;
            }

            return null;
        }

        public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
        {
            // The copy viewport takes over the source viewport's flag: its own entry is removed,
            // and re-added only when the source is flagged.
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            this.Backup(BackupHiddenLinesMode.NoUpdate);
            if (this.singleVanes != null)
            {
                if (this.singleVanes.Contains(copyViewportID))
                {
                    this.singleVanes.Remove(copyViewportID);
                }

                if (this.singleVanes.Contains(sourceViewportID))
                {
                    this.singleVanes.Add(copyViewportID);
                }
            }
        }

        /// 整列用の点を取得する
        public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
        {
            // Design symbols use the base. Items are tagged with the end number (1 or 2), or 0 for
            // a middle or shared point. Single-line depiction gives only the midpoint. The other
            // branches read viewport.Normal, so they need a non-null viewport.
            if (this.IsDesignSymbol())
            {
                return base.GetAlignmentItems(viewport, alignmentKey, alignmentHeight);
            }

            if (this.get_ChainedItem(1) != null && this.get_ChainedItem(2) != null)
            {
                var alignmentItems = new SpotCreateAlignmentItems();
                var p1 = this.get_ChainedItem(1).Point;
                var p2 = this.get_ChainedItem(2).Point;
                if (viewport != null && this.canSingleDepiction(viewport))
                {
                    alignmentItems.AddItem(0, (p1 + p2) * 0.5);
                }
                else
                {
                    var ydir = this.get_ChainedItem(2).YVector;
                    var vector = this.get_ChainedItem(2).Vector;
                    var normal = this.get_ChainedItem(2).Normal;
                    var viewNormal = viewport.Normal;
                    var halfWidth = this.get_ChainedItem(1).Size.Value1 * 0.5;
                    var halfHeight = this.get_ChainedItem(1).Size.Value2 * 0.5;
                    // Part not perpendicular to the view: for Top the base point is p1 when p1 -
                    // p2 points along the view normal, p2 otherwise. Bottom applies the test the
                    // other way round, and any other setting uses the midpoint. Side, centre and
                    // top/bottom points follow, plus four corners for rectangular parts.
                    if (!viewNormal.IsVertical(vector))
                    {
                        Point basePoint;
                        int no;
                        if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                        {
                            var diff = p1 - p2;
                            if (diff.ComponentsOfVector(viewNormal) > 0)
                            {
                                basePoint = p1;
                                no = 1;
                            }
                            else
                            {
                                basePoint = p2;
                                no = 2;
                            }
                        }
                        else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                        {
                            var diff = p2 - p1;
                            if (diff.ComponentsOfVector(viewNormal) > 0)
                            {
                                basePoint = p1;
                                no = 1;
                            }
                            else
                            {
                                basePoint = p2;
                                no = 2;
                            }
                        }
                        else
                        {
                            basePoint = (p1 + p2) * 0.5;
                            no = 0;
                        }

                        alignmentItems.AddItem(no, basePoint - ydir * halfWidth);
                        alignmentItems.AddItem(no, basePoint + ydir * halfWidth);
                        alignmentItems.AddItem(no, basePoint);
                        alignmentItems.AddItem(no, basePoint + normal * halfHeight);
                        alignmentItems.AddItem(no, basePoint - normal * halfHeight);
                        if (!this.IsShowCenterLine())
                        {
                            alignmentItems.AddItem(no, basePoint - ydir * halfWidth + normal * halfHeight);
                            alignmentItems.AddItem(no, basePoint + ydir * halfWidth + normal * halfHeight);
                            alignmentItems.AddItem(no, basePoint - ydir * halfWidth - normal * halfHeight);
                            alignmentItems.AddItem(no, basePoint + ydir * halfWidth - normal * halfHeight);
                        }
                    }
                    else
                    {
                        // Part perpendicular to the view: points at each end and the midpoint are
                        // offset for Top or Bottom. The offset is half the height along the part
                        // normal, or half the width along YVector when the normal is perpendicular
                        // to the view, turned toward the view normal. If both directions are
                        // perpendicular to the view, no items are added.
                        var partsNormal = this.Normal;
                        if (!partsNormal.IsVertical(viewNormal))
                        {
                            var upNormal = this.Normal;
                            if (upNormal.ComponentsOfVector(viewNormal) < 0)
                            {
                                upNormal.Reverse();
                            }

                            var offset = Point.Empty;
                            if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                            {
                                offset = upNormal * halfHeight;
                            }
                            else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                            {
                                offset = -upNormal * halfHeight;
                            }

                            alignmentItems.AddItem(2, p2 + ydir * halfWidth + offset);
                            alignmentItems.AddItem(2, p2 - ydir * halfWidth + offset);
                            alignmentItems.AddItem(2, p2 + offset);
                            alignmentItems.AddItem(0, (p1 + p2) * 0.5 + offset);
                            alignmentItems.AddItem(1, p1 + ydir * halfWidth + offset);
                            alignmentItems.AddItem(1, p1 - ydir * halfWidth + offset);
                            alignmentItems.AddItem(1, p1 + offset);
                        }
                        else
                        {
                            var partsYVector = this.YVector;
                            if (!partsYVector.IsVertical(viewNormal))
                            {
                                var upYVector = this.YVector;
                                if (upYVector.ComponentsOfVector(viewNormal) < 0)
                                {
                                    upYVector.Reverse();
                                }

                                var offset = Point.Empty;
                                if (alignmentHeight == SpotCreateAlignmentHeights.Top)
                                {
                                    offset = upYVector * halfWidth;
                                }
                                else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
                                {
                                    offset = -upYVector * halfWidth;
                                }

                                alignmentItems.AddItem(2, p2 + normal * halfHeight + offset);
                                alignmentItems.AddItem(2, p2 - normal * halfHeight + offset);
                                alignmentItems.AddItem(2, p2 + offset);
                                alignmentItems.AddItem(0, (p1 + p2) * 0.5 + offset);
                                alignmentItems.AddItem(1, p1 + normal * halfHeight + offset);
                                alignmentItems.AddItem(1, p1 - normal * halfHeight + offset);
                                alignmentItems.AddItem(1, p1 + offset);
                            }
                        }
                    }
                }

                return alignmentItems.ToArray();
            }

            return null;
        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Failed parameter checks give no trackers, and single-line depiction gets only the
            // base trackers. Otherwise offset, sub-move and axis-modify trackers are appended.
            if (!this.CheckParameters(default(StringCollection)))
            {
                return null;
            }

            var trackers = base.CreateTrackers(drawingSurface);
            if (trackers == null)
            {
                trackers = new Trackers();
            }

            if (this.canSingleDepiction(drawingSurface))
            {
                return trackers;
            }

            this.OffsetPipeCreateTracker(trackers, drawingSurface);
            var subMoveTracker = this.CreateSubMoveTracker(drawingSurface);
            if (subMoveTracker != null)
            {
                trackers.Add(subMoveTracker);
            }

            var axisTrackers = this.CreateModifyOnAxisTrackers(drawingSurface);
            if (axisTrackers != null && axisTrackers.Count > 0)
            {
                foreach (var tracker in axisTrackers.List)
                {
                    trackers.Add(tracker);
                }
            }

            return trackers;
        }

        #region インターフェース IModifyOnAxis

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Moves and resizes the part from two named points resolved through GetParameter. It
            // fails when the names are the same, when a point is unavailable, or when the measure
            // axis is not the modified axis.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }

            this.Backup();

            var result = (string)null;
            if (this.GetParameter(arg.BasePointName, ref result) == false)
            {
                return false;
            }

            var p1 = Point.Parse(result);
            if (this.GetParameter(arg.MovePointName, ref result) == false)
            {
                return false;
            }

            var p2 = Point.Parse(result);

            var mvc = this.Vector;
            var mnc = this.Normal;

            if (arg.GetAxisType(mnc, mvc) != MeasureArg.AxisTypes.ModifiedAxis)
            {
                return false;
            }

            // The part is modelled as a rectangle Length long along Vector and Value1 high along
            // Normal, centred at BasePoint + half Length along Vector - half Value1 along Normal.
            // Example: BasePoint (0,0,0), Vector X, Normal Z, Length 250 and Value1 500 give
            // centre (125,0,-250).
            var rect = new ValleLia.Math.Rectangle();
            {
                var w = this.Normal * this.get_ChainedItem(1).Size.Value1 * 0.5;
                var h = this.Vector * this.Length * 0.5;
                var cp = this.BasePoint + h - w;
                rect.Center = cp;
            }
            rect.Width = this.Length;
            rect.Height = this.get_ChainedItem(1).Size.Value1;
            rect.Normal = this.Normal;
            rect.Vector = this.Vector;

            if (arg.MeasureMoveRectangle(ref rect, p1, p2) != true)
            {
                return false;
            }

            // After MeasureMoveRectangle changes the rectangle, the same formula run backwards
            // gives the new base point. For example, centre (150,0,-250) and width 300 give
            // (0,0,0), so there is no move and Length becomes 300.
            var formerPoint = this.BasePoint;

            var sz = this.get_ChainedItem(1).Size;

            var offset = this.Normal * sz.Value1 * 0.5;
            var hs = this.Vector * rect.Width * 0.5;
            var movevec = rect.Center - hs + offset - formerPoint;

            // Only a part in a container is moved and resized. Without a container the method
            // still returns true after the Backup call.
            var cont = this.FindEntity(this.ContainerID) as Container;
            if (cont != null)
            {
                var es = new DbEntities();
                es.Add(this);

                cont.MoveContainer(es, movevec);
                this.Length = rect.Width;

                cont.ReplaceContainer(this.ID, ContainerNode.WorkFlag.ReloadMovement);
            }

            return true;
        }

        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.ModifyOnAxisPoint(arg);
        }

        #endregion

        /// 引数のビューポートの矩形領域（ClipBox）に含まれるかどうかを返す
        /// ビューポート
        /// 含まれる場合True
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            var result = false;

            // Only the midpoint of the ends is tested, so a part whose midpoint is outside counts
            // as outside even if it reaches into the clip box.
            var center = (this.items[1].Point + this.items[2].Point) * 0.5;
            result = viewport.ClipBox.Intersects(center);

            return result;
        }

        /// 階の表示範囲に含まれるかどうかを調べる
        /// ビューポート
        /// 含まれるときtrue
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsFloorRange(Viewport viewport)
        {
            var result = false;

            // The floor-range test likewise uses only the midpoint.
            var center = (this.items[1].Point + this.items[2].Point) * 0.5;
            result = this.IntersectsFloorRange(viewport, center);

            return result;
        }

        /// エリア生成用の顕著な違いを持つ部材とはtrueを返す
        /// IsNearShapeForOverlapEntityに帰着しない対象
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShape(Entity entity)
        {
            {
                // Another Damper counts as near only if the base check agrees and the mark text
                // (slot 1), display type (slot 3) and length (slot 4, within tolerance) match.
                // Each slot is compared only when this damper has it, and the other damper must
                // then have it too.
                var ductViewEntity = entity as Damper;
                if (ductViewEntity == null)
                {
                    return false;
                }

                if (base.IsNearShape(entity) == false)
                {
                    return false;
                }

                if (this.Data.Count > 1)
                {
                    if ((string)this.get_Data(1) != (string)ductViewEntity.get_Data(1))
                    {
                        return false;
                    }
                }

                if (this.Data.Count > 3)
                {
                    if ((string)this.get_Data(3) != (string)ductViewEntity.get_Data(3))
                    {
                        return false;
                    }
                }

                if (this.Data.Count > 4)
                {
                    var v = (double)ductViewEntity.get_Data(4);
                    if (Calc.IsNearValue((double)this.get_Data(4), v) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override PointArray GetBasePointForOverlapEntity()
        {
            // Both end points, moved by ExternalBasePoint for external references.
            var array = new PointArray();

            var v = this.get_ChainedItem(1).Point;
            array.Add(v);
            v = this.get_ChainedItem(2).Point;
            array.Add(v);

            //外部参照であるか
            if (this.IsExternal)
            {
                var movepoint = this.ExternalBasePoint;
                array.Move(movepoint);
            }

            return array;
        }


        /// エリア生成用の顕著な違いを持つ部材とはtrueを返す
        /// 比較する同一種部材
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            {
                // Makes the same slot comparisons as IsNearShape, after the overlap variant of the
                // base check.
                var ductViewEntity = dbEntity as Damper;
                if (ductViewEntity == null)
                {
                    return false;
                }

                if (base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) == false)
                {
                    return false;
                }

                if (this.Data.Count > 1)
                {
                    if ((string)this.get_Data(1) != (string)ductViewEntity.get_Data(1))
                    {
                        return false;
                    }
                }

                if (this.Data.Count > 3)
                {
                    if ((string)this.get_Data(3) != (string)ductViewEntity.get_Data(3))
                    {
                        return false;
                    }
                }

                if (this.Data.Count > 4)
                {
                    var v = (double)ductViewEntity.get_Data(4);
                    if (Calc.IsNearValue((double)this.get_Data(4), v) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Passes a null surface to the two-argument overload.
            return this.IsNearShapeForOverlapEntity(dbEntity, null);
        }


        /// 作業図チェック:防火区画貫通処理機器と重なり合っている
        /// result
        /// 貫通図処理機器と重なり合っている場合はtrue
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCheckModeFireCompartmentColor(ref System.Drawing.Color color)
        {
            // Loads the penetration settings on every call. The first item whose damper code
            // equals UsersCode sets the PenetratedFireDamper check colour and returns true; with
            // no match, the colour stays Color.Empty and the result is false.
            color = System.Drawing.Color.Empty;

            var settings = new FireCompartmentPenetrationSettings();
            settings.Load(ValleLia.Application.Settings);
            if (settings != null)
            {
                foreach (var item in settings.Items)
                {
                    var matchCode = item.Penetration.Damper;
                    if (this.UsersCode == matchCode)
                    {
                        var crs = this.CheckModeSetting.CheckFireCompartmentColors;
                        color = crs[(int)BlueprintCheckFiltersFireProtect.PenetratedFireDamper];
                        return true;
                    }
                }
            }

            return false;
        }

        /// 並びを吸着させるための境界ボックスを作る
        public override Box GetAlignmentBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            // The box is aligned with the part's Normal and Vector and grown from the part's own
            // primitives. In double-line drawing only keys starting with damperduct count, meaning
            // the body renamed by GetPrimitives0, 1 or 2, so flanges, handles and vanes are left
            // out. In single-line drawing everything except text counts.
            var box = new Box();
            {
                {
                    box.Normal = this.Normal;
                    box.Vector = this.Vector;
                    box.Center = this.BasePoint;

                    var prims = this.GetPrimitives(drawingSurface);
                    if (prims != null)
                    {
                        Point point;
                        var top = true;
                        foreach (var key in prims.Keys)
                        {
                            var prim = prims[key];
                            if (this.canSingleDepiction(drawingSurface) == false)
                            {
                                if (!key.StartsWith("damperduct"))
                                {
                                    continue;
                                }
                            }
                            //単線図のtextは除く
                            else
                            {
                                if (typeof(Primitives.Text).IsInstanceOfType(prim))
                                {
                                    continue;
                                }
                            }

                            var bq = prim.GetBoundingBox(box.Normal, box.Vector);
                            // The first counted primitive sets the centre, and then all eight
                            // corners of each primitive's box expand it. With nothing counted, the
                            // box stays centred on BasePoint.
                            if (top == true)
                            {
                                box.Center = bq.Center;
                                top = false;
                            }

                            for (var i = 0; i < 8; ++i)
                            {
                                point = bq.get_Edge(i);
                                box.ExpandArea(point);
                            }
                        }
                    }
                }
            }
            return box;
        }

        /// プロパティを初期化する
        public override void InitializeData()
        {
            // Fresh defaults: VD type and mark, empty name, Length 250, solid vane lines, mark
            // hidden, text size and colour from the drawing settings, and opposed wings. The vane
            // list is replaced by an empty one.
            this.Data = DuctParts.GetDataList(new object[]
            {
                "VD", "VD", "", "VD", 250.0, "あり(実線)", false /* note*/,
                this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0) /* NoteScale*/,
                this.DrawingSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", (short)0)/* NoteColor*/,
                "RectDamper.2"
            });
            this.singleVanes = new List<uint>();
        }

        /// ダクトパーツの厚を取得
        public override double GetDuctThickness()
        {
            // Dampers report no duct thickness; GetCEQFormat writes this value into its thickness
            // field.
            return 0.0;
        }

        public Primitive GetPrimitiveAlignmentMark(IDrawingSurface drawingSurface)
        {
            // Builds the UsersCode mark text, coloured by slot 8 or the DuctPartsTextColor
            // setting. It returns null for an empty code or a non-positive size.
            var text = new Primitives.Text();

            if (this.UsersCode != null && this.UsersCode.Length != 0)
            {
                //文字高さとマージン
                double size;
                if (this.Data.Count > 7)
                {
                    size = (double)this.get_Data(7);
                }
                else
                {
                    size = this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100.0);
                }

                if (size <= 0)
                {
                    return null;
                }

                //色
                short color;
                if (this.Data.Count > 8)
                {
                    color = (short)this.get_Data(8);
                }
                else
                {
                    color = this.DrawingSettings.GetInt16("StaticSettings.Facility.DuctPartsTextColor", (short)0);
                }

                var tp1 = new Point();
                var tp2 = new Point();
                var dirC = new Point();
                var dirNC = new Point();
                Point dir;
                dir = this.get_ChainedItem(1).Vector;
                var v = drawingSurface.TransformMatrix;
                var np = dir * v;

                // When end 1's vector lies in the surface plane (IsNearXY after the transform),
                // the mark is drawn only on Floorplan and Shaft surfaces. It is placed at end 2
                // shifted half of Value1 along end 2's YVector and oriented along end 2.
                if (np.IsNearXY())
                {
                    if (drawingSurface.Type != DrawingSurfaceType.Floorplan &&
                        drawingSurface.Type != DrawingSurfaceType.Shaft)
                    {
                        return null;
                    }
                    else
                    {
                        var point2 = this.get_ChainedItem(2).YVector * this.get_ChainedItem(2).Size.Value1 * 0.5;
                        var ap1 = this.get_ChainedItem(2).Point + point2;
                        text.Point = ap1;
                        text.Normal = this.get_ChainedItem(2).Normal;
                        text.Vector = this.get_ChainedItem(2).Vector;
                        text.TypeOfText = ValleLia.Primitives.Text.DrawingType.XY;
                        text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                        var setting = default(ValleLia.Drawing.Text.Setting);
                        setting.FamilyName = "ＭＳ ゴシック";
                        setting.Fitting = (ValleLia.Drawing.Text.Alignment)4;
                        setting.Position = (ValleLia.Drawing.Text.Alignment)2;
                        setting.Scaling = false;
                        setting.Size = size;
                        setting.String = this.UsersCode;
                        setting.Magnification = 1;
                        text.Setting = setting;
                        text.PenColor = color;
                        return text;
                    }
                }

                {
                    // Otherwise the text faces the viewer and anchors on one end: the one higher
                    // on screen when both ends share a screen X, else the one further right.
                    text.Normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                    tp1 = this.get_ChainedItem(1).Point * drawingSurface.TransformMatrix;
                    tp2 = this.get_ChainedItem(2).Point * drawingSurface.TransformMatrix;
                    dirC = this.get_ChainedItem(1).Normal * drawingSurface.TransformMatrix;
                    dirNC = this.get_ChainedItem(1).YVector * drawingSurface.TransformMatrix;
                    var chx2 = tp2.X;
                    var chx1 = tp1.X;

                    if (Calc.IsNearValue(chx1, chx2))
                    {
                        if (tp1.Y > tp2.Y)
                        {
                            text.Point = this.get_ChainedItem(1).Point;
                        }
                        else
                        {
                            text.Point = this.get_ChainedItem(2).Point;
                        }

                        // Whichever of end 1's YVector and normal appears longer on screen decides
                        // the offset: half of Value1 along YVector, or half of Value2 along the
                        // normal. Its sign comes from that direction's screen X in the shared-X
                        // case and from its screen Y otherwise.
                        if (dirC.LengthXY() < dirNC.LengthXY())
                        {
                            if (dirNC.X > 0)
                            {
                                var dir3 = this.get_ChainedItem(1).YVector * this.ChainedItem1Value1 * 0.5;

                                text.Point.op_SubtractionAssignment(dir3);
                            }
                            else
                            {
                                var dir4 = this.get_ChainedItem(1).YVector * this.ChainedItem1Value1 * 0.5;

                                text.Point.op_AdditionAssignment(dir4);
                            }
                        }
                        else
                        {
                            if (dirC.X > 0)
                            {
                                var dir1 = this.get_ChainedItem(1).Normal * this.ChainedItem1Value2 * 0.5;
                                text.Point.op_SubtractionAssignment(dir1);
                            }
                            else
                            {
                                var dir2 = this.get_ChainedItem(1).Normal * this.ChainedItem1Value2 * 0.5;
                                text.Point.op_AdditionAssignment(dir2);
                            }
                        }
                    }
                    else
                    {
                        if (chx1 > chx2)
                        {
                            text.Point = this.get_ChainedItem(1).Point;
                        }
                        else
                        {
                            text.Point = this.get_ChainedItem(2).Point;
                        }

                        if (dirC.LengthXY() < dirNC.LengthXY())
                        {
                            if (dirNC.Y < 0)
                            {
                                var dir0 = this.get_ChainedItem(1).YVector * this.ChainedItem1Value1 * 0.5;
                                text.Point.op_SubtractionAssignment(dir0);
                            }
                            else
                            {
                                var ydir = this.get_ChainedItem(1).YVector * this.ChainedItem1Value1 * 0.5;
                                text.Point.op_AdditionAssignment(ydir);
                            }
                        }
                        else
                        {
                            if (dirC.Y < 0)
                            {
                                var dir00 = this.get_ChainedItem(1).Normal * this.ChainedItem1Value2 * 0.5;
                                text.Point.op_SubtractionAssignment(dir00);
                            }
                            else
                            {
                                var dir11 = this.get_ChainedItem(1).Normal * this.ChainedItem1Value2 * 0.5;
                                text.Point.op_AdditionAssignment(dir11);
                            }
                        }
                    }
                }
                // The text runs along end 1's vector and is flipped depending on where its YVector
                // points on screen. It always flips for x ≥ 0 and y ≤ 0. For x > 0 and y > 0 it
                // flips only when x exceeds y × tan 75° (about 3.73), and for x < 0 and y < 0 only
                // when |x| is below |y| × tan 75°. Example: a screen YVector of (4,1) is flipped
                // because 4 > 3.73.
                text.Vector = dir;
                var ca = drawingSurface.TransformMatrix;
                var view = text.YVector * ca;

                var vex = view.X;
                var vey = view.Y;

                var slopexy = System.Math.Tan(Angle.ToRadian(75)); //傾き
                if (vex >= 0 && vey <= 0)
                {
                    text.Vector.op_MultiplicationAssignment(-1);
                }
                else if (vex > 0 && vey > 0)
                {
                    var slopeyx1 = System.Math.Abs(vey) * slopexy; //右　上　傾き75°
                    if (System.Math.Abs(vex) > slopeyx1)
                    {
                        text.Vector.op_MultiplicationAssignment(-1);
                    }
                }
                else if (vex < 0 && vey < 0)
                {
                    var slopeyx2 = System.Math.Abs(vey) * slopexy; //右　下　傾き75°
                    if (System.Math.Abs(vex) < slopeyx2)
                    {
                        text.Vector.op_MultiplicationAssignment(-1);
                    }
                }

                text.TypeOfText = ValleLia.Primitives.Text.DrawingType.XY;
                text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
                var st = default(ValleLia.Drawing.Text.Setting);
                st.FamilyName = "ＭＳ ゴシック";
                st.Fitting = (ValleLia.Drawing.Text.Alignment)4;
                st.Position = (ValleLia.Drawing.Text.Alignment)2;
                st.Scaling = false;
                st.Size = size;
                st.String = this.UsersCode;
                st.Magnification = 1;
                text.Setting = st;
                text.PenColor = color;
                return text;
            }

            return null;
        }

        /// <summary>
        /// None marks a side that could not be determined.
        /// </summary>
        private enum LeftRight
        {
            None = 0,
            Left,
            Right,
        }

        private LeftRight GetDuctLROfDamper(FacilityEntity route)
        {
            // Decides the side against the route's flow vector: both the flow vector and the
            // part's YVector are moved into a local frame and then compared.
            var d = route.FlowDispRouteVector;
            bool r = false;
            var z = this.YVector;

            var xVec = new Point();
            var yVec = new Point();
            // Frame choice: vertical parts use global X and Y. For other parts, a flow with
            // near-zero Z uses Z and X as the axes, and any other flow uses X × flow and flow ×
            // that, the latter turned to point up.
            if (IsVerticalParts())
            {
                xVec = Point.XVector;
                yVec = Point.YVector;
            }
            else
            {
                //dは水平か
                if (Calc.IsNearZero(d.Z) == true)
                {
                    yVec = Point.XVector;
                    xVec = Point.ZVector;
                }
                else//dは垂直
                {
                    yVec = Point.Cross(Point.XVector, d).UnitVector();
                    xVec = Point.Cross(d, yVec).UnitVector();
                    if (xVec.Z < 0)
                    {
                        xVec.op_MultiplicationAssignment(-1);
                    }
                }
            }
            //ローカル座標に変換
            var mat = Matrix.ToPlane(xVec, yVec);
            d = d * mat;
            z = z * mat;
            var p = Point.ZVector;
            // A YVector along local Z is decided by the flag IsParallel returns by ref, which
            // GetPrimitivesBase names isOpposite. Vertical parts give Right when that flag differs
            // from whether the flow goes down, and Left otherwise. Other parts give Left when the
            // flag is set and Right otherwise. In all other cases IsLeftVectorXY of the flow
            // against the YVector decides.
            if (z.IsParallel(p, ref r) == true)
            {
                if (IsVerticalParts() == true)
                {
                    bool result;
                    if (route.FlowDispRouteVector.Z < 0) result = true; else result = false;
                    if (result != r ) return LeftRight.Right;
                    return LeftRight.Left;
                }
                else
                {
                    return r ? LeftRight.Left : LeftRight.Right;
                }
            }
            else if (d.IsLeftVectorXY(z) == true)
            {
                return LeftRight.Left;
            }

            return LeftRight.Right;
        }
    }
}
