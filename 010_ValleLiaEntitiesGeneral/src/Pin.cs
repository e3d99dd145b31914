/*
 * Implements a pin entity that draws as a small triangular marker anchored at one base point and
 * can be tied to another entity through a "Marker" linkage. Every state change to the pen fields,
 * colour, visibility flag and base point goes through a property setter that calls Backup before
 * overwriting the field, while Copy and Read fill the fields directly. Drawing runs
 * CreateDrawEntity through GetPrimitives, which sizes the triangle and label from display settings
 * divided by the surface scale so they keep a constant on-screen size. Shading instead builds
 * billboards sized from ShadingSettings. Linkage notifications recolour the pin when its marker's
 * condition changes and delete it when the marker is deleted; visibility and the shown number are
 * read live from the linked marker.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    [Serializable]
    public class Pin : CommonEntity, IMove, IRotate, IReverse, IDeleteRange, IMarker
    {
        /// <summary>
        /// Single anchor of the pin; drawing, shading, search points, trackers, the bounding box
        /// and every transform work from this point alone.
        /// </summary>
        private Math.Point basePoint;
        /// <summary>
        /// Palette index for 2D drawing; Read checks it with Colors.IsEnableIndex when it derives
        /// cgColor from it.
        /// </summary>
        private short penColor;
        private short penWidth;
        private short penPattern;
        /// <summary>
        /// Packed ARGB value used as the colour of the shading face and label; Read derives it from
        /// penColor when the stored data has no CGColor key.
        /// </summary>
        private uint cgColor;
        /// <summary>
        /// Whether the "No.n" label is drawn; it has an effect only while MarkerNo is not -1.
        /// </summary>
        private bool isVisibleMarkerNo;

        public Pin() { }

        /// <summary>
        /// Each setter compares with the current value first, so assigning an equal value skips
        /// Backup, and a changed value is backed up before the field is overwritten.
        /// </summary>
        public override short PenColor
        {
            get { return this.penColor; }
            set
            {
                if (this.PenColor != value)
                {
                    Backup();
                    this.penColor = value;
                }
            }
        }

        public override short PenWidth
        {
            get { return this.penWidth; }
            set
            {
                if (this.PenWidth != value)
                {
                    Backup();
                    this.penWidth = value;
                }
            }
        }

        public override short PenPattern
        {
            get { return this.penPattern; }
            set
            {
                if (this.PenPattern != value)
                {
                    Backup();
                    this.penPattern = value;
                }
            }
        }

        public override uint CGColor
        {
            get { return this.cgColor; }
            set
            {
                if (this.CGColor != value)
                {
                    Backup();
                    this.cgColor = value;
                }
            }
        }

        /// <summary>
        /// Pin width in screen units, read on every access from the settings key below with a
        /// fallback of 10; GetPrimitives divides it by the surface scale.
        /// </summary>
        public virtual double Width
        {
            get
            {
                string key = "MarkerPanel.MarkerDispSettingsDlg.PinWidthValueBox.Value";
                double value = this.Settings.GetDouble(key, 10);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// Pin height in screen units, fallback 25; it also sets the vertical position of the
        /// marker-number label.
        /// </summary>
        public virtual double Height
        {
            get
            {
                string key = "MarkerPanel.MarkerDispSettingsDlg.PinHeightValueBox.Value";
                double value = this.Settings.GetDouble(key, 25);
                GC.KeepAlive(this);
                return value;
            }
        }

        public override Math.Point BasePoint
        {
            get { return this.basePoint; }
            set
            {
                // Equal points return early so that no Backup is taken for a no-op assignment.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                this.basePoint = value;
            }
        }

        public override string EntityType
        {
            // Fixed type identifier for this entity kind.
            get { return "General.Marker.Pin"; }
        }

        public override bool UsedBaseFloor
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        public override bool NotSearchForShadingOfViewportBar
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        /// <summary>
        /// True only while a "Marker" linkage item exists; it does not check that the linked entity
        /// still exists.
        /// </summary>
        public virtual bool IsMarkerShape
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                LinkageItem markerLinkage = GetLinkageItem("Marker");
                return (markerLinkage != null ? true : false);
            }
        }

        /// <summary>
        /// Visible by default: an unlinked pin, or one whose linked ID does not resolve to an
        /// IMarker, reports true, and otherwise the pin follows the linked marker's visibility.
        /// </summary>
        public virtual bool IsVisible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (!this.IsMarkerShape)
                {
                    return true;
                }

                // The linkage is non-null here because IsMarkerShape was checked just above.
                LinkageItem markerLinkage = GetLinkageItem("Marker");
                IMarker markerEntity = FindEntity(markerLinkage.ID) as IMarker;

                if (markerEntity == null)
                {
                    return true;
                }

                bool value = markerEntity.IsVisible;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// Returns -1 as the "no number" value when there is no linkage or the linked entity is not
        /// an IMarker; GetPrimitives, GetParameter and CreateShadingEntity all test for -1.
        /// </summary>
        public virtual int MarkerNo
        {
            get
            {
                if (!this.IsMarkerShape)
                {
                    return -1;
                }

                LinkageItem markerLinkage = GetLinkageItem("Marker");
                IMarker markerEntity = FindEntity(markerLinkage.ID) as IMarker;

                if (markerEntity == null)
                {
                    return -1;
                }

                int value = markerEntity.MarkerNo;
                GC.KeepAlive(this);
                return value;
            }
        }


        public virtual bool IsVisibleMarkerNo
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.isVisibleMarkerNo; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.IsVisibleMarkerNo != value)
                {
                    Backup();
                    this.isVisibleMarkerNo = value;
                }
            }
        }

        /// <summary>
        /// Label size in screen units (fallback 10); GetPrimitives divides it by the surface scale,
        /// so the text keeps a fixed on-screen size.
        /// </summary>
        public double MarkerNoTextSize
        {
            get
            {
                string key = "MarkerPanel.MarkerDispSettingsDlg.TextSizeValueBox.Value";
                double value = this.Settings.GetDouble(key, 10);
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// Builds the 2D symbol in model space from screen-space sizes: filled triangle, outline
        /// triangle and an optional number label.
        /// </summary>
        private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            double scale = drawingSurface.TransformScale;
            PrimitiveList primitives = new PrimitiveList();

            // Edge vectors are computed in screen units (size / scale) and then mapped back
            // through the reverse matrix. With Width 10, Height 25 and scale 2, xv is (5, 12.5)
            // and yv is (0, 12.5) before the matrix, so the triangle always faces the viewer.
            Math.Point xv = new Math.Point();
            xv.X = this.Width / scale;
            xv.Y = this.Height / scale;
            xv *= drawingSurface.TransformReverseMatrix;

            Math.Point yv = new Math.Point();
            yv.X = 0;
            yv.Y = this.Height / scale;
            yv *= drawingSurface.TransformReverseMatrix;

            // Filled triangle BasePoint, BasePoint+xv, BasePoint+yv; AlwaysPaint is set on this
            // primitive only.
            Primitives.PaintArea sp1 = new Primitives.PaintArea();
            Math.Point p1 = this.BasePoint;
            sp1.Points.Add(p1);
            p1 = this.BasePoint + xv;
            sp1.Points.Add(p1);
            p1 = this.BasePoint + yv;
            sp1.Points.Add(p1);
            sp1.IsSplines.Add(false);
            sp1.IsSplines.Add(false);
            sp1.IsSplines.Add(false);
            sp1.Paint = PaintFlags.Area;
            sp1.PenColor = this.PenColor;
            sp1.PenWidth = this.PenWidth;
            sp1.PenPattern = this.PenPattern;
            sp1.AlwaysPaint = true;
            primitives.Add(sp1);

            // Frame vertices are pushed further out by about one screen unit. With Width 10,
            // Height 25 and scale 2, xv2 is ((0.4+1)/2, 0.5) = (0.7, 0.5) and yv2 is (-0.5, 0.5);
            // the base vertex stays shared with the fill.
            double width = this.Width;
            double offset = 1.0 / scale;
            Math.Point xv2 = new Math.Point();
            xv2.X = (width / this.Height + 1) / scale;
            xv2.Y = offset;
            xv2 *= drawingSurface.TransformReverseMatrix;
            Math.Point yv2 = new Math.Point();
            yv2.X = -1.0 / scale;
            yv2.Y = offset;
            yv2 *= drawingSurface.TransformReverseMatrix;

            // Outline triangle drawn with PaintFlags.Frame, using the same pen settings as the
            // fill.
            Primitives.PaintArea sp2 = new Primitives.PaintArea();
            Math.Point p2 = this.BasePoint;
            sp2.Points.Add(p2);
            p2 = this.BasePoint + xv + xv2;
            sp2.Points.Add(p2);
            p2 = this.BasePoint + yv + yv2;
            sp2.Points.Add(p2);
            sp2.IsSplines.Add(false);
            sp2.IsSplines.Add(false);
            sp2.IsSplines.Add(false);
            sp2.Paint = PaintFlags.Frame;
            sp2.PenColor = this.PenColor;
            sp2.PenWidth = this.PenWidth;
            sp2.PenPattern = this.PenPattern;
            primitives.Add(sp2);

            // The label needs both the visibility flag and a resolved marker number; MarkerNo is
            // read twice, and each read resolves the linkage again.
            if (this.IsVisibleMarkerNo && this.MarkerNo != -1)
            {
                ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                setting.FamilyName = "Arial";
                // Scaling is off and the size is divided by scale so the text keeps a constant
                // screen size, matching the triangle.
                setting.Scaling = false;
                setting.Size = this.MarkerNoTextSize / drawingSurface.TransformScale;
                setting.Magnification = 1.0;
                setting.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
                setting.String = "No." + this.MarkerNo;

                ValleLia.Primitives.Text text = new ValleLia.Primitives.Text();
                text.Setting = setting;
                text.Background = true;
                text.PenColor = this.PenColor;
                text.PenPattern = this.PenPattern;
                text.PenWidth = this.PenWidth;

                Math.Point vector = Math.Point.XVector;
                text.Vector = vector;
                Math.Point normal = Math.Point.ZVector;
                text.Normal = normal;

                // The text starts along X with a Z normal and is then turned by the reverse matrix
                // so it reads parallel to the screen.
                Matrix matrix = drawingSurface.TransformReverseMatrix;
                text.Rotate(matrix);

                // The label's left-top corner sits at the third frame vertex, the top of the
                // outline.
                Math.Point point = this.BasePoint + yv + yv2;
                text.Point = point;
                primitives.Add(text);
            }

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Returns the linked marker's ID, or 0 when there is no "Marker" linkage.
        /// </summary>
        public uint GetLinkageMarkerID()
        {
            LinkageItem linkage = GetLinkageItem("Marker");

            if (linkage != null)
            {
                return linkage.ID;
            }

            return 0;
        }

        /// <summary>
        /// Creates a new Pin and fills it through Copy, so the clone gets the base state and all
        /// Pin fields.
        /// </summary>
        public override DbEntity Clone()
        {
            Pin entity = new Pin();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so no Backup is taken; a
        /// source that is not a Pin copies only the base state.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            Pin entity = sourceEntity as Pin;
            if (entity != null)
            {
                this.basePoint = entity.basePoint;
                this.penColor = entity.penColor;
                this.penWidth = entity.penWidth;
                this.penPattern = entity.penPattern;
                this.cgColor = entity.cgColor;
                this.isVisibleMarkerNo = entity.isVisibleMarkerNo;
            }
        }

        /// <summary>
        /// Keys must match those in Write; each ReadXxx fills its field by reference.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadPoint("BasePoint", ref this.basePoint);
            reader.ReadInt16("PenColor", ref this.penColor);
            reader.ReadInt16("PenWidth", ref this.penWidth);
            reader.ReadInt16("PenPattern", ref this.penPattern);

            // When the CGColor key is absent, the colour is derived from the pen colour's palette
            // entry, or set to 0 for an invalid index. For example, an entry whose Color is opaque
            // red gives ToArgb() = -65536, which the uint cast turns into 0xFFFF0000.
            if (!reader.ReadUInt32("CGColor", ref this.cgColor))
            {
                int index = this.penColor;

                if (Colors.IsEnableIndex(index))
                {
                    index = this.penColor;
                    this.cgColor = (uint)Colors[index].Color.ToArgb();
                }
                else
                {
                    this.cgColor = 0;
                }
            }

            reader.ReadBoolean("IsVisibleMarkerNo", ref this.isVisibleMarkerNo);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the same keys that Read expects, including CGColor, so a saved pin never takes
        /// the fallback path on reload.
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WritePoint("BasePoint", this.basePoint);
            writer.WriteInt16("PenColor", this.penColor);
            writer.WriteInt16("PenWidth", this.penWidth);
            writer.WriteInt16("PenPattern", this.penPattern);
            writer.WriteUInt32("CGColor", this.cgColor);
            writer.WriteBoolean("IsVisibleMarkerNo", this.isVisibleMarkerNo);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the base answer first; Pin names are matched after StringConvert.GetParameterName
        /// normalises the name. Unknown names return false with value unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            string pName = StringConvert.GetParameterName(name);
            if (pName == "PenColor")
            {
                short z = this.PenColor;
                value = z.ToString();
            }
            else if (pName == "PenWidth")
            {
                short z = this.PenWidth;
                value = z.ToString();
            }
            else if (pName == "PenPattern")
            {
                short z = this.PenPattern;
                value = z.ToString();
            }
            else if (pName == "CGColor")
            {
                uint z = this.CGColor;
                value = z.ToString();
            }
            else if (pName == "MarkerNo")
            {
                // A pin without a resolvable marker reports an empty string rather than "-1".
                if (this.MarkerNo != -1)
                {
                    int z = this.MarkerNo;
                    value = z.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if (pName == "IsVisibleMarkerNo")
            {
                bool z = this.IsVisibleMarkerNo;
                value = z.ToString();
            }
            else if (pName == "BasePoint")
            {
                Math.Point z = this.BasePoint;
                value = z.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches the raw name and assigns through the property setters, so changed values are
        /// backed up. MarkerNo has no branch because it comes from the linked marker, so it returns
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }

            if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "IsVisibleMarkerNo")
            {
                this.IsVisibleMarkerNo = StringConvert.ToBoolean(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point z = Math.Point.Parse(value);
                this.BasePoint = z;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts from the base list, removes the viewport name, and adds the marker properties
        /// only while a marker linkage exists.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection list = base.GetPropertyIDs(arg);
            list.Remove("Common.ViewportName");
            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Design.CGColor");

            if (this.IsMarkerShape)
            {
                list.Add("Marker.MarkerNo");
                list.Add("Marker.IsVisibleMarkerNo");
            }

            list.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Common.ViewportName is always hidden; any other non-None state from the base is kept,
        /// and Pin's own states apply only where the base returned None. Design properties are
        /// read-only, the marker number is read-only when linked, the label toggle is editable when
        /// linked, and both are hidden otherwise.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            DbEntity.PropertyState state = base.GetPropertyState(propertyID);

            if (propertyID == "Common.ViewportName")
            {
                state = DbEntity.PropertyState.None;
            }
            else if (state != DbEntity.PropertyState.None)
            {
            }
            else if (propertyID == "Design.PenColor") { state = DbEntity.PropertyState.ReadOnly; }
            else if (propertyID == "Design.PenWidth") { state = DbEntity.PropertyState.ReadOnly; }
            else if (propertyID == "Design.PenPattern") { state = DbEntity.PropertyState.ReadOnly; }
            else if (propertyID == "Design.CGColor") { state = DbEntity.PropertyState.ReadOnly; }
            else if (propertyID == "Marker.MarkerNo")
            {
                state = (this.IsMarkerShape == false) ? DbEntity.PropertyState.None : DbEntity.PropertyState.ReadOnly;
            }
            else if (propertyID == "Marker.IsVisibleMarkerNo")
            {
                state = (this.IsMarkerShape == false) ? DbEntity.PropertyState.None : DbEntity.PropertyState.Normal;
            }
            else if (propertyID == "Geometry.BasePoint") { state = DbEntity.PropertyState.Normal; }

            GC.KeepAlive(this);
            return state;
        }

        /// <summary>
        /// Handles "MarkerConditionChanged" only after the base declines. parameter1 is compared
        /// with the names of the MarkerComment.ConditionTypes values, and any other text resets
        /// both colours to 0; the method returns true for every parameter1 once the linkage name
        /// matches.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            if (linkageName == "MarkerConditionChanged")
            {
                if (parameter1 == MarkerComment.ConditionTypes.Success.ToString())
                {
                    // Sets a palette index together with a matching opaque ARGB colour for the
                    // shaded view; both go through the setters, so each is backed up only if it
                    // changes.
                    this.PenColor = 150;
                    Color color = Color.FromArgb(255, 0, 127, 255);
                    this.CGColor = (uint)color.ToArgb();
                }
                else if (parameter1 == MarkerComment.ConditionTypes.Fail.ToString())
                {
                    this.PenColor = 1;
                    Color color = Color.FromArgb(255, 255, 0, 0);
                    this.CGColor = (uint)color.ToArgb();
                }
                else if (parameter1 == MarkerComment.ConditionTypes.Warning.ToString())
                {
                    this.PenColor = 40;
                    Color color = Color.FromArgb(255, 255, 191, 0);
                    this.CGColor = (uint)color.ToArgb();
                }
                else
                {
                    this.PenColor = 0;
                    this.CGColor = 0;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// When the linked marker is deleted, the pin backs itself up and then deletes itself, so
        /// it never outlives its marker.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return true;
            }

            if (linkageName == "Marker")
            {
                Backup();
                Delete();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base check runs first, and the pin is then hidden whenever its linked marker is
        /// hidden.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            if (!base.IsDraw(drawingSurface))
            {
                return false;
            }

            return (this.IsVisible ? true : false);
        }

        /// <summary>
        /// Returns null when the base cannot create a draw entity. In check mode every primitive is
        /// recoloured with the check colour before its draw items are added.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity de = this.CreateBasicDrawEntity(drawingSurface);

            if (de == null)
            {
                return null;
            }

            foreach (Primitive p in this.GetPrimitives(drawingSurface))
            {
                if (base.CheckMode)
                {
                    Color color = base.GetDisplayCheckColor();
                    p.SetPenColor(color);
                }

                p.AddDrawItemsToDrawEntity(de, drawingSurface);
            }

            de.SymbolDraw = true;
            GC.KeepAlive(this);
            return de;
        }

        /// <summary>
        /// Only the base point is offered as a search point.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Math.Point p1 = this.BasePoint;
            searchPoints.AddPoint("BasePoint", p1, drawingSurface);
            GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// Mirrors IsDraw: base shading check first, then the linked marker's visibility.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsShading(Viewport viewport)
        {
            if (!base.IsShading(viewport))
            {
                return false;
            }

            return (this.IsVisible ? true : false);
        }

        /// <summary>
        /// Builds camera-facing billboards anchored at BasePoint, sized from ShadingSettings rather
        /// than the screen-unit settings used by GetPrimitives.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);

            if (shadingEntity == null)
            {
                return null;
            }

            Math.Point pa;
            Math.Point sv;
            Math.Point yv;
            Math.Point p;
            Math.Point basePoint;

            // xyz is left unset, rect gives (w, h) and notation gives (0, h), so the face has the
            // same shape as the 2D fill (base, width-and-height corner, top).
            Math.Point xyz = new Math.Point();
            Math.Point rect = new Math.Point();
            Math.Point notation = new Math.Point();

            double w = Application.ShadingSettings.PinSizeW;
            double h = Application.ShadingSettings.PinSizeH;
            double size = Application.ShadingSettings.PinTextSize;

            ShadingFaceItem shadingFaceItem = new ShadingFaceItem();
            shadingFaceItem.Color = this.CGColor;
            rect.X = w;
            rect.Y = h;
            notation.X = 0;
            notation.Y = h;

            pa = Math.Point.Empty + (xyz);
            shadingFaceItem.AddVertex(pa);

            p = Math.Point.Empty + (rect);
            shadingFaceItem.AddVertex(p);

            basePoint = Math.Point.Empty + (notation);
            shadingFaceItem.AddVertex(basePoint);

            // One triangle over the three vertices in insertion order.
            shadingFaceItem.AddTriangle(0, 1, 2);

            Math.Point point = this.BasePoint;
            shadingEntity.AddBillboard(shadingFaceItem, point);
            // The label uses the same condition as GetPrimitives; here Scaling is on and the size
            // comes from ShadingSettings.PinTextSize.
            if (this.MarkerNo != -1 && this.IsVisibleMarkerNo)
            {
                ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
                setting.FamilyName = "Arial";
                setting.Scaling = true;
                setting.Size = size;
                setting.Magnification = 1.0;
                setting.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
                setting.String = "No." + this.MarkerNo;

                ShadingTextItem shadingTextItem = new ShadingTextItem();
                shadingTextItem.Color = this.CGColor;
                shadingTextItem.DrawingData = setting.CreateDrawingData();

                // The text sits at the triangle's top vertex (0, h) in billboard space, oriented
                // by the X and Y vectors.
                Math.Point point2 = Math.Point.Empty + (notation);
                shadingTextItem.Point = point2;
                yv = Math.Point.XVector;
                shadingTextItem.XVector = yv;
                sv = Math.Point.YVector;
                shadingTextItem.YVector = sv;
                shadingTextItem.Scale = 1.0f;
                shadingTextItem.Vertical = false;

                Math.Point point3 = this.BasePoint;
                shadingEntity.AddBillboard(shadingTextItem, point3);
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }

        /// <summary>
        /// Always reports an intersection, so clip-box culling never excludes the pin.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsMarginClip(Viewport viewport)
        {
            return false;
        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Tracker tracker = base.CreateMoveTracker(drawingSurface, this.BasePoint);
            trackers.Add(tracker);
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// A 0.001 square of zero depth centred on the base point, so the extents reflect only the
        /// anchor and not the screen-sized symbol.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box box = new Box();
            box.Width = 0.001;
            box.Height = 0.001;
            box.Depth = 0;
            Math.Point point = this.BasePoint;
            box.Center = point;
            Math.Point point1 = Math.Point.ZVector;
            box.Normal = point1;
            Math.Point point2 = Math.Point.XVector;
            box.Vector = point2;
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// Translates the anchor by the move vector.
        /// </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            Math.Point basePoint = this.BasePoint + arg.MoveVector;
            this.BasePoint = basePoint;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Rotates about arg.BasePoint by translating to the pivot, multiplying by the matrix and
        /// translating back. For anchor (2,0), pivot (1,0) and a matrix that turns X onto Y: (1,0)
        /// becomes (0,1), which becomes (1,1).
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            Math.Point a = -arg.BasePoint;
            Math.Point point = this.BasePoint + a;
            this.BasePoint = point;
            Math.Point point1 = this.BasePoint * arg.RotateMatrix;
            this.BasePoint = point1;
            Math.Point point2 = this.BasePoint + arg.BasePoint;
            this.BasePoint = point2;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors the anchor about arg.BasePoint on each axis whose flag is set, using a local
        /// copy so the setter runs once.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            Math.Point point1 = this.BasePoint;
            point1 -= arg.BasePoint;
            point1.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            point1 += arg.BasePoint;
            this.BasePoint = point1;
        }

        /// <summary>
        /// On Undo, a non-external pin whose MarkerPanel exists asks the panel to hide its rubber;
        /// other events do nothing here.
        /// </summary>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            if (arg == DatabaseEventArg.Undo)
            {
                if ((!this.IsExternal && this.MarkerPanel != null))
                {
                    this.MarkerPanel.HideRubber();
                }
            }
            GC.KeepAlive(this);
        }
    }
}
