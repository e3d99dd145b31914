/*
 * The framework-facing half of the connecting-port entity: persistence, named parameters, property
 * lists, drawing, trackers and geometric edits. Read and Write use matching key names and
 * prefixes. A boolean flag is written ahead of the Y arrow so that a reader knows whether its keys
 * follow. GetParameter and SetParameter offer the base class the name first, then handle this
 * entity's names as strings. Drawing adds the point marker, up to two arrows tilted to fit the
 * view, and a circled-number label. Move, Rotate and Reverse apply the same transform to the point
 * and to each arrow so they stay together.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using static System.Collections.Specialized.StringDictionary;
using static ValleLia.Databases.DbEntity;
using static ValleLia.Math.Plane;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    public partial class ConnectingPort
        : CommonEntity
    {
        // ========== プロパティ ==========

        /// <summary>実体別名を返す。</summary>
        public override string EntityType
        {
            // A fixed identifier for this entity kind, which is independent of any instance state.
            get { return @"General.ConnectingPort.ConnectingPort"; }
        }

        /// <summary>ツールチップメッセージを返す。</summary>
        public override string ToolTipMessage
        {
            get
            {
                string rc = "";

                // Outside debug mode the tooltip is an empty string.
                if (Application.Debug)
                {
                    Math.Point p = this.Point;
                    rc = string.Format("基準点( {0} )", p.ToString());

                    // The vector line is added only when Vector is not Empty.
                    if (!this.Vector.IsEmpty())
                    {
                        Math.Point v = this.Vector;
                        rc += "\n" + string.Format("ベクトル( {0} )", v.ToString());
                    }
                }

                GC.KeepAlive(this);
                return rc;
            }
        }

        // ========== メソッド ==========

        /// <summary>複製を作って返す。</summary>
        public override DbEntity Clone()
        {
            // The constructor creates all sub-primitives, including a Y arrow, before Copy
            // overwrites them with the source's values.
            ConnectingPort clone = new ConnectingPort();
            clone.Copy(this);
            return clone;
        }

        /// <summary>同じ型のオブジェクトの内容を自分にコピーする。</summary>
        /// <param name="sourceEntity">ソースとなるエンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // When the source is not a ConnectingPort, only the base-class state is copied.
            if (sourceEntity is ConnectingPort source)
            {
                this.point.Copy(source.point);
                this.lineArrowed.Copy(source.lineArrowed);
                // A source without a Y arrow leaves this entity without one too; the other methods
                // guard against a null Y arrow.
                if (source.lineArrowedY != null)
                    this.lineArrowedY.Copy(source.lineArrowedY);
                else
                    this.lineArrowedY = null;

                // Fields are assigned directly rather than through setters, so Backup() is not
                // called and the port-number and size range checks do not apply.
                this.length = source.length;
                this.connectingPortNo = source.connectingPortNo;
                this.connectingPortSize = source.connectingPortSize;
                this.ductMode = source.ductMode;
                this.singleMode = source.singleMode;
            }
        }

        /// <summary>読込み</summary>
        /// <param name="reader">ディクショナリリーダ</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            this.point.Read(reader, "Point.");
            this.lineArrowed.Read(reader, "LineArrowed.");

            // The flag starts false. When the key says false, the Y arrow created by the
            // constructor is left as it is rather than set to null.
            bool hasLineArrowedY = false;
            reader.ReadBoolean("LineArrowedY", ref hasLineArrowedY);
            if (hasLineArrowedY)
                this.lineArrowedY.Read(reader, "LineArrowedY.");

            // These values are read into the fields directly, without range checks. A stored
            // PortNo of 0, for example, stays 0, and CreateDrawEntity then draws no label.
            reader.ReadDouble("Length", ref this.length);
            reader.ReadInt32("PortNo", ref this.connectingPortNo);
            reader.ReadDouble("PortSize", ref this.connectingPortSize);
            reader.ReadBoolean("DuctMode", ref this.ductMode);
            reader.ReadBoolean("SingleMode", ref this.singleMode);

            GC.KeepAlive(this);
        }

        /// <summary>書出し</summary>
        /// <param name="writer">ディクショナリライター</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            this.point.Write(writer, "Point.");
            this.lineArrowed.Write(writer, "LineArrowed.");

            // The flag must come before the Y arrow's keys because Read uses it to decide whether
            // to read the "LineArrowedY." keys.
            if (this.lineArrowedY != null)
            {
                writer.WriteBoolean("LineArrowedY", true);
                this.lineArrowedY.Write(writer, "LineArrowedY.");
            }
            else
            {
                writer.WriteBoolean("LineArrowedY", false);
            }

            // These key names must match the ones Read uses.
            writer.WriteDouble("Length", this.length);
            writer.WriteInt32("PortNo", this.connectingPortNo);
            writer.WriteDouble("PortSize", this.connectingPortSize);
            writer.WriteBoolean("DuctMode", this.ductMode);
            writer.WriteBoolean("SingleMode", this.singleMode);

            GC.KeepAlive(this);
        }

        /// <summary>パラメータ取得</summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">値（戻り値）</param>
        /// <returns>名前がパラメータ名として有効な場合はtrue、無効な場合はfalseを返す。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // 親クラス
            if (base.GetParameter(name, ref value) == true)
                return true;

            // When no name matches, the method returns false and value is left untouched.
            bool rc = false;

            // Design.PenColor(色)
            if (name == "PenColor")
            {
                rc = true;
                value = this.PenColor.ToString();
            }
            // Design.PenWidth(線幅)
            else if (name == "PenWidth")
            {
                rc = true;
                value = this.PenWidth.ToString();
            }
            // Design.PenPattern(線種)
            else if (name == "PenPattern")
            {
                rc = true;
                value = this.PenPattern.ToString();
            }
            // Geometry.Point(点)
            else if (name == "Point")
            {
                // "Point", both CenterPoint names and both BasePoint names all return the same
                // location; the NoRound variants are formatted exactly like the others here.
                rc = true;
                Math.Point v = this.Point;
                value = v.ToString();
            }
            // Geometry.CenterPoint(中心点)
            else if (name == "CenterPoint" || name == "CenterPointNoRound")
            {
                rc = true;
                Math.Point v = this.Point;
                value = v.ToString();
            }
            // Geometry.BasePoint(基点)
            else if (name == "BasePoint" || name == "BasePointNoRound")
            {
                rc = true;
                Math.Point v = this.Point;
                value = v.ToString();
            }
            // Parts.ConnectingPortNo(接続口No)
            else if (name == "ConnectingPortNo")
            {
                rc = true;
                value = this.ConnectingPortNo.ToString();
            }
            // Shape.Length(長さ)
            else if (name == "Length")
            {
                rc = true;
                double v = this.Length;
                value = v.ToString();
            }
            // Parts.DuctMode(ダクトモード)
            else if (name == "DuctMode")
            {
                rc = true;
                bool v = this.DuctMode;
                value = v.ToString();
            }
            // Parts.SingleMode(一方向モード)
            else if (name == "SingleMode")
            {
                rc = true;
                bool v = this.SingleMode;
                value = v.ToString();
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>パラメータ設定</summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">値</param>
        /// <returns>名前がパラメータ名として有効な場合はtrue、無効な場合はfalseを返す。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // 親クラス
            if (base.SetParameter(name, value) == true)
                return true;

            // Unlike GetParameter, there is no "Point" branch here, so "Point" returns false
            // unless the base class handles it.
            bool rc = false;

            // Design.PenColor(色)
            if (name == "PenColor")
            {
                rc = true;
                // Values go through the property setters, so Backup() runs and equal values change
                // nothing, yet the method still returns true.
                this.PenColor = StringConvert.ToInt16(value);
            }
            // Design.PenWidth(線幅)
            else if (name == "PenWidth")
            {
                rc = true;
                this.PenWidth = StringConvert.ToInt16(value);
            }
            // Design.PenPattern(線種)
            else if (name == "PenPattern")
            {
                rc = true;
                this.PenPattern = StringConvert.ToInt16(value);
            }
            // Geometry.CenterPoint(中心点)
            else if (name == "CenterPoint" || name == "CenterPointNoRound")
            {
                rc = true;
                Math.Point v = Math.Point.Parse(value);
                this.Point = v;
            }
            // Geometry.BasePoint(基点)
            else if (name == "BasePoint" || name == "BasePointNoRound")
            {
                rc = true;
                Math.Point v = Math.Point.Parse(value);
                this.Point = v;
            }
            // Parts.ConnectingPortNo(接続口No)
            else if (name == "ConnectingPortNo")
            {
                int s = StringConvert.ToInt32(value);
                // This is the one branch that returns false for a recognised name whose value is
                // out of range. Other branches return true even when their setter ignores the
                // value, such as a negative Length being compared and stored as it is.
                if (1 <= s && s <= 20)
                {
                    rc = true;
                    this.ConnectingPortNo = s;
                }
            }
            // Shape.Length(長さ)
            else if (name == "Length")
            {
                rc = true;
                this.Length = StringConvert.ToDouble(value);
            }
            // Parts.DuctMode(ダクトモード)
            else if (name == "DuctMode")
            {
                rc = true;
                this.DuctMode = StringConvert.ToBoolean(value);
            }
            // Parts.SingleMode(一方向モード)
            else if (name == "SingleMode")
            {
                rc = true;
                this.SingleMode = StringConvert.ToBoolean(value);
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>パラメータ名リストを返す。</summary>
        /// <returns>パラメータ名リスト</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Category-prefixed names are appended after the base list. CenterPoint is listed
            // here, but neither NoRound variant is.
            StringCollection rc = base.GetParameterNamesOfParameterLink();

            //  [Design] 分類
            rc.Add("Design.PenColor");          // 色
            rc.Add("Design.PenWidth");          // 線幅
            rc.Add("Design.PenPattern");        // 線種

            //  [Geometry] 分類
            rc.Add("Geometry.BasePoint");       // 基点

            //  [部材] 分類
            rc.Add("Parts.ConnectingPortNo");   // 接続口No

            //  [Shape] 分類
            rc.Add("Shape.Length");             // 長さ

            //  [Geometry] 分類
            rc.Add("Geometry.CenterPoint");     // 中心点

            //  [部材] 分類
            rc.Add("Parts.DuctMode");           // ダクトモード
            rc.Add("Parts.SingleMode");         // 一方向モード

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>プロパティ識別子リストを返す。</summary>
        /// <param name="arg">プロパティ識別子リスト取得引数</param>
        /// <returns>プロパティ識別子リスト</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection rc = base.GetPropertyIDs(arg);

            // ◆ [Design] 分類
            {
                rc.Add("Design.PenColor");          // 色
                rc.Add("Design.PenWidth");          // 線幅
                rc.Add("Design.PenPattern");        // 線種
            }

            // ◆ [Geometry] 分類
            {
                // BasePointNoRound is offered only with the office license plus the debug switch,
                // or with the parts option. When offered, it comes before BasePoint.
                if ((Application.Info.OfficeLicense && Application.get_Debug("[部材]タブの表示"))
                    || Application.Info.PartsOption)
                    rc.Add("Geometry.BasePointNoRound");
                rc.Add("Geometry.BasePoint");       // 基点
            }

            // ◆ [部材] 分類
            {
                rc.Add("Parts.ConnectingPortNo");   // 接続口No
            }

            // ◆ [Shape] 分類
            {
                rc.Add("Shape.Length");             // 長さ
            }

            // ◆ [部材] 分類
            {
                rc.Add("Parts.DuctMode");           // ダクトモード
                rc.Add("Parts.SingleMode");         // 一方向モード
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>プロパティ取得状態を返す。</summary>
        /// <param name="propertyID">プロパティ識別子</param>
        /// <returns>プロパティ取得状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            // Any state the base class decides is returned at once. IDs not matched below keep
            // None.
            PropertyState rc = base.GetPropertyState(propertyID);
            if (rc != PropertyState.None)
                return rc;

            // ◆ [Design] 分類
            if (propertyID == "Design.PenColor")            // 色
                rc = PropertyState.Normal;

            else if (propertyID == "Design.PenWidth")       // 線幅
                rc = PropertyState.Normal;

            else if (propertyID == "Design.PenPattern")     // 線種
                rc = PropertyState.Normal;

            // ◆ [Geometry] 分類
            else if (propertyID == "Geometry.BasePoint")    // 基点
                rc = PropertyState.Normal;

            else if (propertyID == "Geometry.BasePointNoRound")   // 基点(非丸め)
                rc = PropertyState.Normal;

            // ◆ [部材] 分類
            else if (propertyID == "Parts.ConnectingPortNo")  // 接続口No
                rc = PropertyState.Normal;

            // ◆ [Shape] 分類
            else if (propertyID == "Shape.Length")            // 長さ
                rc = PropertyState.Normal;

            // ◆ [部材] 分類
            else if (propertyID == "Parts.DuctMode")        // ダクトモード
                rc = PropertyState.Normal;

            else if (propertyID == "Parts.SingleMode")      // 一方向モード
                rc = PropertyState.Normal;

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>描画実体を作って返す。</summary>
        /// <param name="drawingSurface">作図面</param>
        /// <returns>描画実体を返す。処理を中止した場合はnullを返す。</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // A null basic draw entity stops drawing, and null is returned to the caller.
            DrawEntity rc = CreateBasicDrawEntity(drawingSurface);
            if (rc == null)
                return null;

            // チェックモード色取得
            Color checkColor = new Color();
            // The check color is fetched once and reused for the point, the arrows and the label.
            if (this.CheckMode == true)
                checkColor = GetDisplayCheckColor();

            // 点
            if (this.CheckMode == true)
            {
                // In check mode a clone of the point is recolored, so the stored point keeps its
                // own pen color.
                Primitive p = this.point.Clone();
                p.SetPenColor(checkColor);
                p.AddDrawItemsToDrawEntity(rc, drawingSurface);
            }
            else
            {
                this.point.AddDrawItemsToDrawEntity(rc, drawingSurface);
            }

            // ベクトル
            if (this.singleMode == false)
            {
                // 元座標系の単位Z方向のベクトルを作図面の座標系に変換(Z方向ベクトル)
                Matrix tr = drawingSurface.TransformReverseMatrix;
                // None of the arrow drawing runs in single mode, leaving only the point and the
                // label. An arrow whose vector is parallel to vz is skipped because the rotation
                // axis Cross(vz, vector) used below would then be zero.
                Math.Point vz = Math.Point.ZVector * tr;

                {
                    if (vz.IsParallel(this.lineArrowed.Vector) == false)
                    {
                        if (Calc.IsNearZero(this.lineArrowed.Vector.Length()) == false)
                        {
                            LineArrowedPlane ep = this.lineArrowed;

                            // The stored length is divided by the surface scale. For example, a
                            // length of 10 at TransformScale 2 gives 5 here and 2.5 for the Y
                            // arrow.
                            ep.Length = this.length / drawingSurface.TransformScale;

                            // Rotating the vector 90 degrees about Cross(vz, vector) gives a
                            // normal that lies in the plane of vz and the arrow and is
                            // perpendicular to the arrow.
                            Matrix m = Matrix.RotationV(Math.Point.Cross(vz, ep.Vector), 90);
                            Math.Point v = ep.Vector * m;
                            ep.Normal = v;

                            if (this.CheckMode == true)
                                ep.SetPenColor(checkColor);
                            ep.AddDrawItemsToDrawEntity(rc, drawingSurface);
                        }
                    }
                }

                // The Y arrow is drawn only in duct mode, even though it may exist otherwise.
                if (this.lineArrowedY != null && this.ductMode == true)
                {
                    if (vz.IsParallel(this.lineArrowedY.Vector) == false)
                    {
                        if (Calc.IsNearZero(this.lineArrowed.Vector.Length()) == false)
                        {
                            LineArrowedPlane ep = this.lineArrowedY;

                            // The Y arrow uses half of the scaled length, matching the ratio the
                            // Length setter keeps.
                            ep.Length = this.length / drawingSurface.TransformScale * 0.5;

                            Matrix m = Matrix.RotationV(Math.Point.Cross(vz, ep.Vector), 90);
                            Math.Point v = ep.Vector * m;
                            ep.Normal = v;

                            if (this.CheckMode == true)
                                ep.SetPenColor(checkColor);
                            ep.AddDrawItemsToDrawEntity(rc, drawingSurface);
                        }
                    }
                }
            }

            // 文字列
            if (this.ConnectingPortNo > 0 && this.ConnectingPortNo <= 20)
            {
                // The label is drawn only for port numbers 1..20, which is the same range the
                // setter enforces.
                ValleLia.Drawing.Text.Setting ts = new ValleLia.Drawing.Text.Setting();
                ts.FamilyName = "ＭＳ Ｐゴシック";
                ts.Scaling = true;
                double s = this.connectingPortSize;
                // Zero or negative sizes, including the constructor's -1, fall back to 5.
                if (s <= 0)
                {
                    ts.Size = 5;
                }
                else
                {
                    ts.Size = s;
                }
                ts.Magnification = 1.0;
                ts.Position = ValleLia.Drawing.Text.Alignment.Left;
                // The index is zero-based. For example, port number 3 gives index 2, which selects
                // the third circled numeral.
                int no = this.ConnectingPortNo-1;
                ts.String = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".Substring(no, 1);

                TextItem elem = new TextItem();
                // In check mode the pen comes from the custom color table; otherwise it uses the
                // entity's PenColor.
                if (this.CheckMode == true)
                    elem.PenColor = Application.CustomColors.GetPenColor(checkColor);
                else
                    elem.PenColor = this.PenColor;

                Matrix m = drawingSurface.TransformMatrix;
                // The point is transformed into surface coordinates, multiplied by the surface
                // scale, and placed with a rotation of 0.
                Math.Point p = this.Point * m * drawingSurface.TransformScale;
                PointF pf = (PointF)p;
                elem.Set(ts.CreateDrawingData(), pf, 0, (float)drawingSurface.TransformScale);
                rc.AddTextItem(elem);
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>検索点リストを作って返す。</summary>
        /// <param name="drawingSurface">対象とする作図面</param>
        /// <returns>検索点リスト</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // There is one search point, at the port location.
            SearchPoints rc = new SearchPoints();

            // 基準点
            Math.Point bp = this.Point;
            rc.AddPoint("BasePoint", bp, drawingSurface);

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>トラッカリストを作って返す。</summary>
        /// <param name="drawingSurface">対象とする作図面</param>
        /// <returns>トラッカリスト</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers rc = new Trackers();

            Matrix m = drawingSurface.TransformMatrix;

            // 回転トラッカ
            {
                // The rotation tracker's angle comes from the main vector after it has been
                // transformed to the surface. If that vector is parallel to Z, the Y vector is
                // tried instead. If both are parallel to Z, no rotation tracker is added.
                Math.Point v = this.Vector * m * drawingSurface.TransformScale;
                Math.Point v2 = Math.Point.ZVector;
                if (v.IsParallel(v2) == false)
                {
                    Math.Point p = this.Point;
                    Tracker t = CreateRotateTracker(drawingSurface, p, v.AngleXY());
                    rc.Add(t);
                }
                else
                {
                    Math.Point v3 = this.YVector * m * drawingSurface.TransformScale;
                    Math.Point v4 = Math.Point.ZVector;
                    if (v3.IsParallel(v4) == false)
                    {
                        Math.Point p = this.Point;
                        Tracker t = CreateRotateTracker(drawingSurface, p, v3.AngleXY());
                        rc.Add(t);
                    }
                }

            }

            // 移動トラッカ
            {
                // A move tracker at the port point is always added.
                Math.Point p = this.Point;
                Tracker t = CreateMoveTracker(drawingSurface, p);
                rc.Add(t);
            }

            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>隠し実体を作って返す。</summary>
        /// <param name="drawingSurface">作図面</param>
        /// <param name="gap">隠し実体が形状よりはみ出す大きさ</param>
        /// <returns>隠し実体</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // This entity provides no hidden entity.
            return null;
        }

        /// <summary>バウンディングボックスを返す。</summary>
        public override Box GetBoundingBox()
        {
            // Only the point is measured, so the arrows and the label do not widen the box.
            Box rc = this.point.GetBoundingBox();
            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>指定クリップボックスに交差するか判定する。</summary>
        /// <param name="clipBox">対象とするクリップボックス</param>
        /// <returns>判定結果</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // The clip test uses only the point's location.
            bool rc = clipBox.Intersects(this.point.Location);
            GC.KeepAlive(this);
            return rc;
        }

        // ========== 関数 ==========

        /// <summary>移動</summary>
        public virtual void Move(MoveArg arg)
        {
            // All sub-primitives move by the same vector; the Y arrow moves only when it exists.
            Backup();

            this.point.Move(arg.MoveVector);

            this.lineArrowed.Move(arg.MoveVector);

            if (this.lineArrowedY != null)
                this.lineArrowedY.Move(arg.MoveVector);

            GC.KeepAlive(this);
        }

        /// <summary>回転</summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();

            {
                // Each part is shifted by -BasePoint, transformed, and shifted back. The rotation
                // therefore happens about arg.BasePoint rather than the origin, and the same three
                // steps are applied to each part.
                Math.Point p = -arg.BasePoint;
                this.lineArrowed.Move(p);
                this.lineArrowed.Rotate(arg.RotateMatrix);
                this.lineArrowed.Move(arg.BasePoint);
            }

            if (this.lineArrowedY != null)
            {
                Math.Point p = -arg.BasePoint;
                this.lineArrowedY.Move(p);
                this.lineArrowedY.Rotate(arg.RotateMatrix);
                this.lineArrowedY.Move(arg.BasePoint);
            }

            {
                Math.Point p = -arg.BasePoint;
                this.point.Move(p);
                this.point.Rotate(arg.RotateMatrix);
                this.point.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }

        /// <summary>反転</summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();

            {
                // Reversing uses the same shift, transform and shift-back pattern as Rotate, so
                // the mirror passes through arg.BasePoint.
                Math.Point p = -arg.BasePoint;
                this.lineArrowed.Move(p);
                this.lineArrowed.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.lineArrowed.Move(arg.BasePoint);
            }

            if (this.lineArrowedY != null)
            {
                Math.Point p = -arg.BasePoint;
                this.lineArrowedY.Move(p);
                this.lineArrowedY.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.lineArrowedY.Move(arg.BasePoint);
            }

            {
                Math.Point p = -arg.BasePoint;
                this.point.Move(p);
                this.point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                this.point.Move(arg.BasePoint);
            }

            GC.KeepAlive(this);
        }

        /// <summary>プリミティブリストを作って返す。</summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            // The list holds clones in a fixed order: the point, then the main arrow, then the Y
            // arrow when one exists. The Y arrow is included whatever the duct mode, unlike in
            // drawing.
            PrimitiveList rc = new PrimitiveList();

            {
                Primitive p = this.point.Clone();
                rc.Add(p);
            }

            {
                Primitive p = this.lineArrowed.Clone();
                rc.Add(p);
            }

            if (this.lineArrowedY != null)
            {
                Primitive p = this.lineArrowedY.Clone();
                rc.Add(p);
            }

            GC.KeepAlive(this);
            return rc;
        }

    }
}
