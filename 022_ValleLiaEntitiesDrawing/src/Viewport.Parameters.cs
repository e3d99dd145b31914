/*
 * Maps the viewport's settings to and from string-named parameters, checks them, lists their
 * property IDs, and supplies the viewport's drawing, snapping and database hooks. GetParameter and
 * SetParameter first offer the name to the base class, then match it against a fixed chain of
 * branches. Values are written with ToString and read back with StringConvert or Point.Parse.
 * Settings that move the view also save the offset from the current scroll position. The database
 * hooks prune hidden and shown entity IDs that no longer resolve when a file opens, and keep the
 * database's viewport registry and layout lists in step. The external-link queries scan four
 * collections whose keys carry an external ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using Application = ValleLia.Application;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Drawing
{
	/// <summary>
	/// ビューポート
	/// </summary>
	public partial class Viewport : SystemEntity, ILinkExternalEntity
	{
		#region パラメータ

		/// <summary>
		/// 基準面の名前(パラメータ "BasePlane" の値)
		/// </summary>
		public string BasePlaneName
		{
			// Reads through View, so View and its BasePlane must be set before this is queried;
			// the BasePlane parameter of GetParameter depends on it.
			get { return this.View.BasePlane.ToString(); }
		}


		/// <summary>
		/// パラメータを取得する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter( string name,ref string value )
		{
			// The base class handles common names first; a true result there wins, and names from
			// either level return false when unknown.
			if( base.GetParameter( name,ref value ) )
				return true;

			// ret stays false when no branch matches, telling the caller the name is unknown here;
			// value is then left exactly as the caller passed it in.
			bool ret = false;

			// Names are matched with case-sensitive ordinal equality, so "layoutid" or "LayoutId"
			// falls through every branch and yields false.
			if (name == "LayoutID")
			{
				ret = true;
				value = this.LayoutID.ToString();
			}
			else if (name == "Name")
			{
				ret = true;
				value = this.Name;
			}
			else if (name == "NameForProperty")
			{
				ret = true;
				// Reads as empty while dependOnLayout is set; in that state the name is exposed
				// only through the DependOnLayout parameter below.
				if( this.dependOnLayout )
				{
					value = "";
				}
				else
				{
					value = this.Name;
				}
			}
			else if (name == "DependOnLayout")
			{
				// Example: with dependOnLayout set and Name "Plan", value becomes "Plan {0}"; with
				// it clear, value is "".
				ret = true;
				// When the name depends on the layout, the name is returned with a " {0}"
				// placeholder appended for later formatting; otherwise empty.
				if( this.dependOnLayout )
					value = this.Name + " {0}";
				else
					value = "";
			}
			else if (name == "RangeX")
			{
				ret = true;
				// The range, margin, location and size values are floats (SetParameter parses them
				// with ToSingle), each written with its default ToString.
				value = this.RangeX.ToString();
			}
			else if (name == "RangeY")
			{
				ret = true;
				value = this.RangeY.ToString();
			}
			else if (name == "RangeWidth")
			{
				ret = true;
				value = this.RangeWidth.ToString();
			}
			else if (name == "RangeHeight")
			{
				ret = true;
				value = this.RangeHeight.ToString();
			}
			else if (name == "MarginLeft")
			{
				ret = true;
				value = this.MarginLeft.ToString();
			}
			else if (name == "MarginTop")
			{
				ret = true;
				value = this.MarginTop.ToString();
			}
			else if (name == "MarginRight")
			{
				ret = true;
				value = this.MarginRight.ToString();
			}
			else if (name == "MarginBottom")
			{
				ret = true;
				value = this.MarginBottom.ToString();
			}
			else if (name == "LocationX")
			{
				ret = true;
				value = this.LocationX.ToString();
			}
			else if (name == "LocationY")
			{
				ret = true;
				value = this.LocationY.ToString();
			}
			else if (name == "SizeWidth")
			{
				ret = true;
				value = this.SizeWidth.ToString();
			}
			else if (name == "SizeHeight")
			{
				ret = true;
				value = this.SizeHeight.ToString();
			}
			else if (name == "ViewName")
			{
				ret = true;
				value = this.ViewName;
			}
			else if (name == "Direction")
			{
				ret = true;
				value = ((double)(this.Direction)).ToString();
			}
			else if (name == "Elevation")
			{
				ret = true;
				value = ((double)(this.Elevation)).ToString();
			}
			else if (name == "Rotate")
			{
				ret = true;
				value = this.Rotate.ToString();
			}
			else if (name == "Scale")
			{
				ret = true;
				value = this.Scale.ToString();
			}
			else if (name == "ScaleDenominator")
			{
				ret = true;
				value = this.ScaleDenominator.ToString();
			}
			else if (name == "Offset")
			{
				ret = true;
				// Offset and Center are Points written with Point's own ToString; SetParameter
				// parses the same names with Point.Parse.
				value = this.Offset.ToString();
			}
			else if (name == "Center")
			{
				ret = true;
				value = this.Center.ToString();
			}
			else if (name == "EnabledGrid")
			{
				ret = true;
				value = this.EnabledGrid.ToString();
			}
			else if (name == "GridPitchPaperMode")
			{
				ret = true;
				value = this.GridPitchPaperMode.ToString();
			}
			else if (name == "GridPitch")
			{
				ret = true;
				value = this.GridPitch.ToString();
			}
			else if (name == "GridOrigin")
			{
				ret = true;
				value = this.GridOrigin.ToString();
			}
			else if (name == "BasePlane")
			{
				ret = true;
				// Goes through BasePlaneName and has no matching branch in SetParameter, so
				// BasePlane can be read by name but not written.
				value = this.BasePlaneName;
			}
			else if (name == "EnabledPlanBasePoint")
			{
				ret = true;
				value = this.EnabledPlanBasePoint.ToString();
			}
			else if (name == "EnabledFloorHeightLine")
			{
				ret = true;
				value = this.EnabledFloorHeightLine.ToString();
			}
			else if (name == "Lock")
			{
				ret = true;
				value = this.Lock.ToString();
			}
			else if (name == "NonBackground")
			{
				ret = true;
				value = this.NonBackground.ToString();
			}
			else if (name == "AutoHiddenLine")
			{
				ret = true;
				value = this.AutoHiddenLine.ToString();
			}
			else if (name == "BaseAlignment")
			{
				ret = true;
				// The cast makes the enum member's name, not its number, the written text;
				// SetParameter parses it back with ToEnum.
				value = ((Viewport.Alignment)this.BaseAlignment).ToString();
			}
			else if (name == "PlanBasePoint")
			{
				// PlanBasePoint always reports the origin, whatever the viewport holds, and has no
				// setter branch.
				ret = true;
				ValleLia.Math.Point t = new ValleLia.Math.Point( 0.0,0.0,0.0 );
				value = t.ToString();
			}
			else if( name == "ViewportNames" )
			{
				ret = true;
				// The text is passed through unchanged in both directions; no parsing or checking
				// happens at this level.
				value = this.ReferenceViewportNames;
			}
			else if (name == "HideEntityCount")
			{
				ret = true;
				// HideEntityCount and ShowEntityCount are read-only: SetParameter has no branch
				// for them, and GetPropertyIDs lists them only in debug mode.
				value = this.HideEntityCount.ToString();
			}
			else if (name == "ShowEntityCount")
			{
				ret = true;
				value = this.ShowEntityCount.ToString();
			}
			else if (name == "EnablePrint")
			{
				ret = true;
				value = this.EnablePrint.ToString();
			}
			else if (name == "FramePenColor")
			{
				ret = true;
				value = this.FramePenColor.ToString();
			}
			else if (name == "FramePenWidth")
			{
				ret = true;
				value = this.FramePenWidth.ToString();
			}
			else if (name == "FramePenPattern")
			{
				ret = true;
				value = this.FramePenPattern.ToString();
			}
			else if (name == "EnableViewportNamePrint")
			{
				ret = true;
				value = this.EnableViewportNamePrint.ToString();
			}
			else if (name == "ViewportNamePrint")
			{
				ret = true;
				// Cast to the drawing enum so the member name is written; the setter branch parses
				// with ToEnum of the same type.
				value = ((ValleLia.Drawing.ViewportNamePrintType)this.ViewportNamePrint).ToString();
			}
			else if (name == "ViewportNamePosition")
			{
				ret = true;
				// The value is cast to the text alignment enum for the same reason, so a
				// read-then-write round trip passes a member name.
				value = ((ValleLia.Drawing.Text.Alignment)this.ViewportNamePosition).ToString();
			}
			else if (name == "ViewportNameColor")
			{
				ret = true;
				value = this.ViewportNameColor.ToString();
			}
			else if (name == "ViewportNameFontName")
			{
				ret = true;
				value = this.ViewportNameFontName;
			}
			else if (name == "ViewportNameSize")
			{
				ret = true;
				value = this.ViewportNameSize.ToString();
			}
			else if (name == "ViewportNameFontRatio")
			{
				ret = true;
				value = this.ViewportNameFontRatio.ToString();
			}
			else if (name == "ViewportNameBold")
			{
				ret = true;
				value = this.ViewportNameBold.ToString();
			}
			else if (name == "ViewportNameItalic")
			{
				ret = true;
				value = this.ViewportNameItalic.ToString();
			}
			else if (name == "ViewportNameDecoration")
			{
				ret = true;
				// DecorationType comes from the statically imported Text primitive; its member
				// name is what gets written.
				value = ((DecorationType)this.ViewportNameDecoration).ToString();
			}
			else if (name == "ViewportNameMargin")
			{
				ret = true;
				value = this.ViewportNameMargin.ToString();
			}

			// Keeps this object reachable until the end of the method.
			GC.KeepAlive( this );

			return ret;
		}

		/// <summary>
		/// パラメータを設定する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name,string value)
		{
			// A name handled by the base class never reaches the branches below, so a base
			// parameter with the same name shadows any entry here.
			if( base.SetParameter( name,value ) )
				return true;

			// Stays false for unknown names, including the read-only ones GetParameter reports:
			// BasePlane, PlanBasePoint, DependOnLayout and the two entity counts.
			bool ret = false;

			if (name == "LayoutID")
			{
				ret = true;
				// Values are converted and assigned with no range check here; limits such as the
				// scale rule are enforced only by CheckParameters.
				this.LayoutID = StringConvert.ToUInt32(value);
			}
			else if (name == "Name")
			{
				ret = true;
				this.Name = value;
			}
			else if (name == "NameForProperty")
			{
				// NameForProperty writes the same Name field; reading it back returns an empty
				// string while dependOnLayout is set.
				ret = true;
				// Writing NameForProperty while dependOnLayout is set still changes Name, even
				// though reading NameForProperty back returns "".
				this.Name = value;
			}
			else if (name == "RangeX")
			{
				ret = true;
				this.RangeX = StringConvert.ToSingle(value);
			}
			else if (name == "RangeY")
			{
				ret = true;
				this.RangeY = StringConvert.ToSingle(value);
			}
			else if (name == "RangeWidth")
			{
				ret = true;
				this.RangeWidth = StringConvert.ToSingle(value);
			}
			else if (name == "RangeHeight")
			{
				ret = true;
				this.RangeHeight = StringConvert.ToSingle(value);
			}
			else if (name == "MarginLeft")
			{
				ret = true;
				this.MarginLeft = StringConvert.ToSingle(value);
			}
			else if (name == "MarginTop")
			{
				ret = true;
				this.MarginTop = StringConvert.ToSingle(value);
			}
			else if (name == "MarginRight")
			{
				ret = true;
				this.MarginRight = StringConvert.ToSingle(value);
			}
			else if (name == "MarginBottom")
			{
				ret = true;
				this.MarginBottom = StringConvert.ToSingle(value);
			}
			else if (name == "LocationX")
			{
				ret = true;
				this.LocationX = StringConvert.ToSingle(value);
			}
			else if (name == "LocationY")
			{
				ret = true;
				this.LocationY = StringConvert.ToSingle(value);
			}
			else if (name == "SizeWidth")
			{
				ret = true;
				this.SizeWidth = StringConvert.ToSingle(value);
			}
			else if (name == "SizeHeight")
			{
				ret = true;
				this.SizeHeight = StringConvert.ToSingle(value);
			}
			else if (name == "ViewName")
			{
				// Every view-changing setting (view name, direction, elevation, rotation, scale,
				// offset, center, lock) is followed by SaveOffsetByCurrentScrollPosition, so each
				// new value is applied before the offset is saved.
				ret = true;
				this.ViewName = value;
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Direction")
			{
				ret = true;
				this.Direction = StringConvert.ToDouble(value);
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Elevation")
			{
				ret = true;
				this.Elevation = StringConvert.ToDouble(value);
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Rotate")
			{
				ret = true;
				this.Rotate = StringConvert.ToDouble(value);
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Scale")
			{
				ret = true;
				this.Scale = StringConvert.ToDouble(value);
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "ScaleDenominator")
			{
				ret = true;
				this.ScaleDenominator = StringConvert.ToDouble(value);
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Offset")
			{
				ret = true;
				// The value is parsed into a local Point first, so the text from a GetParameter
				// read of Offset can be fed back here unchanged.
				Point t = ValleLia.Math.Point.Parse(value);
				this.Offset = t;
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "Center")
			{
				ret = true;
				Point t = ValleLia.Math.Point.Parse(value);
				this.Center = t;
				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "EnabledGrid")
			{
				ret = true;
				// Grid, display, frame-print and name-print settings leave the view where it is,
				// so these branches skip the offset save.
				this.EnabledGrid = StringConvert.ToBoolean(value);
			}
			else if (name == "GridPitchPaperMode")
			{
				ret = true;
				this.GridPitchPaperMode =StringConvert.ToBoolean(value);
			}
			else if (name == "GridPitch")
			{
				ret = true;
				this.GridPitch = StringConvert.ToDouble(value);
			}
			else if (name == "GridOrigin")
			{
				ret = true;
				Point t = ValleLia.Math.Point.Parse(value);
				// GridOrigin is parsed like Offset and Center but, as a display setting, triggers
				// no offset save.
				this.GridOrigin = t;
			}
			else if (name == "EnabledPlanBasePoint")
			{
				ret = true;
				this.EnabledPlanBasePoint = StringConvert.ToBoolean(value);
			}
			else if (name == "EnabledFloorHeightLine")
			{
				ret = true;
				this.EnabledFloorHeightLine = StringConvert.ToBoolean(value);
			}
			else if (name == "Lock")
			{
				ret = true;
				this.Lock = StringConvert.ToBoolean(value);

				this.SaveOffsetByCurrentScrollPosition();
			}
			else if (name == "NonBackground")
			{
				ret = true;
				this.NonBackground = StringConvert.ToBoolean(value);
			}
			else if (name == "AutoHiddenLine")
			{
				ret = true;
				this.AutoHiddenLine = StringConvert.ToBoolean(value);
			}
			else if (name == "BaseAlignment")
			{
				ret = true;
				// Parsed by member name; the text GetParameter writes for BaseAlignment is the
				// form expected here.
				this.BaseAlignment = StringConvert.ToEnum<Alignment>(value);
			}
			else if( name == "ViewportNames" )
			{
				ret = true;
				this.ReferenceViewportNames = value;
			}
			else if (name == "EnablePrint")
			{
				ret = true;
				this.EnablePrint = StringConvert.ToBoolean(value);
			}
			else if (name == "FramePenColor")
			{
				ret = true;
				// Pen color, width and pattern, and the name color further down, are parsed as
				// 16-bit integers to match their stored type.
				this.FramePenColor = StringConvert.ToInt16(value);
			}
			else if (name == "FramePenWidth")
			{
				ret = true;
				this.FramePenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "FramePenPattern")
			{
				ret = true;
				this.FramePenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "EnableViewportNamePrint")
			{
				ret = true;
				this.EnableViewportNamePrint = StringConvert.ToBoolean(value);
			}
			else if (name == "ViewportNamePrint")
			{
				ret = true;
				this.ViewportNamePrint = StringConvert.ToEnum<ValleLia.Drawing.ViewportNamePrintType>(value);
			}
			else if (name == "ViewportNamePosition")
			{
				ret = true;
				this.ViewportNamePosition = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(value);
			}
			else if (name == "ViewportNameColor")
			{
				ret = true;
				this.ViewportNameColor = StringConvert.ToInt16(value);
			}
			else if (name == "ViewportNameFontName")
			{
				ret = true;
				this.ViewportNameFontName = value;
			}
			else if (name == "ViewportNameSize")
			{
				ret = true;
				// Name size, font ratio and margin are doubles with no sign or range check at this
				// level.
				this.ViewportNameSize = StringConvert.ToDouble(value);
			}
			else if (name == "ViewportNameFontRatio")
			{
				ret = true;
				this.ViewportNameFontRatio = StringConvert.ToDouble(value);
			}
			else if (name == "ViewportNameBold")
			{
				ret = true;
				this.ViewportNameBold = StringConvert.ToBoolean(value);
			}
			else if (name == "ViewportNameItalic")
			{
				ret = true;
				this.ViewportNameItalic = StringConvert.ToBoolean(value);
			}
			else if (name == "ViewportNameDecoration")
			{
				ret = true;
				this.ViewportNameDecoration = StringConvert.ToEnum<DecorationType>(value);
			}
			else if (name == "ViewportNameMargin")
			{
				ret = true;
				this.ViewportNameMargin = StringConvert.ToDouble(value);
			}
			
			GC.KeepAlive( this );

			return ret;
		}

		//パラメータエラーチェック用
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			// ret starts true and is only ever cleared, so any failure makes the whole result
			// false while each failure adds its own message.
			bool ret = true;
			// Name rules apply only when the viewport does not depend on its layout, matching
			// NameForProperty reading as empty in that case. Only the first name error is
			// reported; scale is checked independently.
			if (!this.dependOnLayout)
			{
				// Examples: "" fails the first test, "A,B" the second, "A|B" the third; "A,|B"
				// reports only the comma error because the tests are chained.
				if (string.IsNullOrEmpty(this.name))
				{
					ret = false;
					// errs may be null, in which case the method only returns the verdict.
					if( errs != null )
						errs.Add("名前に空文字列は指定できません");
				}
				else if (this.name.IndexOf(',') >= 0)
				{
					ret = false;
					if( errs != null )
						errs.Add("名前に','は使用できません");
				}
				else if (this.name.IndexOf('|') >= 0)
				{
					ret = false;
					if( errs != null )
						errs.Add("名前に'|'は使用できません");
				}
			}

			// Infinity and NaN fail every ordered comparison, so they are tested explicitly; a NaN
			// scale would otherwise pass the check against MinimumScale.
			if( double.IsInfinity(this.scale) || double.IsNaN(this.scale) || ( this.scale < MinimumScale ) )
			{
				// The comparison is strict, so a scale exactly equal to MinimumScale passes;
				// anything below it, or infinite, or NaN fails.
				ret = false;
				if( errs != null )
					errs.Add("縮尺に０以下の数値は指定できません");
			}

			GC.KeepAlive( this );

			return ret;
		}

		#region パラメータＩＤ

		public override StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
		{
			// Appends to the base class's list, so base IDs come first. Each entry is a category,
			// a dot, and a name GetParameter accepts. Names such as LayoutID, Name, Scale, Offset,
			// the Range values and AutoHiddenLine can be read and written but get no ID here.
			StringCollection ids = base.GetPropertyIDs(arg);

			ids.Add("Viewport.NameForProperty");
			ids.Add("Viewport.DependOnLayout");
			ids.Add("Viewport.ScaleDenominator");
			ids.Add("Viewport.ViewName");
			ids.Add("Viewport.Direction");
			ids.Add("Viewport.Elevation");
			ids.Add("Viewport.Rotate");
			ids.Add("Viewport.BasePlane");
			ids.Add("Viewport.Center");
			ids.Add("Viewport.ViewportNames");

			ids.Add("Display.EnabledGrid");
			ids.Add("Display.GridPitchPaperMode");
			ids.Add("Display.GridPitch");
			ids.Add("Display.GridOrigin");
			ids.Add("Display.EnabledPlanBasePoint");
			ids.Add("Display.EnabledFloorHeightLine");

			ids.Add("Viewport.Lock");
			ids.Add("Viewport.NonBackground");

			ids.Add("FramePrint.EnablePrint");
			ids.Add("FramePrint.FramePenColor");
			ids.Add("FramePrint.FramePenWidth");
			ids.Add("FramePrint.FramePenPattern");
			ids.Add("FramePrint.EnableViewportNamePrint");
			ids.Add("FramePrint.ViewportNamePrint");
			ids.Add("FramePrint.ViewportNamePosition");
			ids.Add("FramePrint.ViewportNameColor");
			ids.Add("FramePrint.ViewportNameFontName");
			ids.Add("FramePrint.ViewportNameSize");
			ids.Add("FramePrint.ViewportNameFontRatio");
			ids.Add("FramePrint.ViewportNameBold");
			ids.Add("FramePrint.ViewportNameItalic");
			ids.Add("FramePrint.ViewportNameDecoration");
			ids.Add("FramePrint.ViewportNameMargin");

			ids.Add("ViewportPlacement.BaseAlignment");
			ids.Add("ViewportPlacement.LocationX");
			ids.Add("ViewportPlacement.LocationY");
			ids.Add("ViewportPlacement.SizeWidth");
			ids.Add("ViewportPlacement.SizeHeight");

			ids.Add("ViewportMargin.MarginTop");
			ids.Add("ViewportMargin.MarginBottom");
			ids.Add("ViewportMargin.MarginLeft");
			ids.Add("ViewportMargin.MarginRight");

			// The entity-count properties are listed only in debug mode.
			if(ValleLia.Application.Debug)
			{
				// The IDs for these two read-only counts appear only when the application's Debug
				// flag is on.
				ids.Add("ViewportClip.HideEntityCount");
				ids.Add("ViewportClip.ShowEntityCount");
			}

			GC.KeepAlive( this );

			return ids;
		}

		#endregion

		#endregion

		#region Virtual関数

		//指定した図面の描画対象か
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsDraw(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Viewports draw only on layout (sheet) surfaces, and only on the one whose layout ID matches.
			if( drawingSurface.Type != ValleLia.Drawing.DrawingSurfaceType.Layout )
			{
				GC.KeepAlive(this);
				return false;
			}

			// Example: a layout surface with LayoutID 5 draws a viewport whose layoutID is 5 and
			// skips one whose layoutID is 3; model surfaces never draw viewports.
			UInt32 layID = this.layoutID;
			return (drawingSurface.LayoutID == layID);
		}

		//描画範囲取得
		public override RectangleF GetDrawRange(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Every surface gets the same stored range; the surface argument is not consulted.
			return this.range;
		}

		//描画用図形作成
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// External viewports produce no draw entity.
			if(this.IsExternal)
			{
				// Callers must therefore accept a null draw entity for external viewports.
				return null;
			}

			// The entity is tagged with this viewport's ID and object and put on the default draw
			// layer before any content is added.
			ValleLia.Drawing.DrawEntity drawEntity = new ValleLia.Drawing.DrawEntity();
			drawEntity.ID = this.ID;
			drawEntity.Entity = this;
			drawEntity.DrawLayer = ValleLia.Drawing.DrawLayers.DefaultDrawLayer;

			// When printing with frame or name printing enabled, frame primitives are drawn; in
			// every other case only the range is registered so the viewport can still be
			// hit-tested.
			if ( drawingSurface.CreateDrawEntityMode == ValleLia.Drawing.CreateDrawEntityMode.Print )
			{
				if( this.EnablePrint || this.EnableViewportNamePrint )
				{
					// The frame primitives are drawn even when only name printing is on; which
					// primitives come back for each flag combination is decided by
					// GetFramePrimitives.
					foreach( Primitive pri in this.GetFramePrimitives() )
					{
						pri.AddDrawItemsToDrawEntity( drawEntity,drawingSurface );
					}
				}
				else
				{
					//描画対象外の矩形
					drawEntity.AddSearchRange(range);
				}
			}
			else
			{
				//描画対象外の矩形
				drawEntity.AddSearchRange(range);
			}

			GC.KeepAlive( this );

			return drawEntity;
		}

		//近接点作成
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.SearchPoints searchPoints = new ValleLia.Drawing.SearchPoints();

			Point point1;
			Point point2;
			Point point3;
			Point point4;

			// Both lists stay empty unless CreateHollowEdgePoints fills them from the hollow
			// ranges; their emptiness later decides whether plain rectangle snaps are added.
			Point2DArrayArray searchRanges = new Point2DArrayArray();

			Point2DArrayArray searchRanges2 = new Point2DArrayArray();

			//中抜きの部分の近接点作成
			List<RectangleF> myHollowrangeList = this.hollowRangeList;
			if( myHollowrangeList != null )
			{
				ValleLia.Drawing.Viewport.CreateHollowEdgePoints( this.range,myHollowrangeList,searchRanges,searchRanges2 );
			}

			// The edge list is added as one more entry of searchRanges2 before passing both to the
			// hollow-edge point builder.
			searchRanges2.Add( searchRanges );

			// Points along the collected edges are registered under the names PassPoint and
			// OnLine; this call runs even when both lists are empty.
			ValleLia.Drawing.SearchPoints disruptionPoints = ValleLia.Drawing.Viewport.CreateSearchPointsForHollowEdge( drawingSurface,searchRanges2,new ValleLia.Math.Point(), 0, new Matrix(), "PassPoint","OnLine",false );
			searchPoints.Add( disruptionPoints );

			//中抜きされていない場合
			if( searchRanges.Count == 0 )
			{
				// Example: range (10, 20, 100, 50) gives corners (10,20), (110,20), (10,70) and
				// (110,70); the names treat Y + Height as the top.
				point1 = new Point( range.X, range.Y, 0.0 );
				// Cast to double before adding so the corner sums are computed in double precision
				// rather than float.
				point2 = new Point( (double)range.X + range.Width, range.Y, 0.0 );
				point3 = new Point( range.X, (double)range.Y + range.Height, 0.0 );
				point4 = new Point( (double)range.X + range.Width, (double)range.Y + range.Height, 0.0 );

				searchPoints.AddPoint("LeftBottomPoint", point1,drawingSurface);
				searchPoints.AddPoint("RightBottomPoint", point2,drawingSurface);
				searchPoints.AddPoint("LeftTopPoint", point3,drawingSurface);
				searchPoints.AddPoint("RightTopPoint", point4,drawingSurface);

				// The four edges join the corners in pairs, so snapping to any point along the
				// frame works without hollow cut-outs.
				searchPoints.AddOnLine("OnLineTop",point3,point4,drawingSurface);
				searchPoints.AddOnLine("OnLineLeft",point1,point3,drawingSurface);
				searchPoints.AddOnLine("OnLineBottom",point1,point2,drawingSurface);
				searchPoints.AddOnLine("OnLineRight",point2,point4,drawingSurface);
			}

			GC.KeepAlive( this );

			return searchPoints;
		}

		#endregion

		#region データベース

		//データベースから参照されている事を記録する時
		public override void AddToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg)
		{
			// Only when a file is opened are the hidden and shown ID lists filtered. An ID is kept
			// only if FindEntity still resolves it, and order is preserved. Example: {3, 7, 9}
			// with entity 7 gone becomes {3, 9}.
			if( arg == ValleLia.Databases.DbEntity.DatabaseEventArg.OpenFile )
			{
				if (this.hideEntityIDs != null)
				{
					// A fresh collection replaces the old one, rather than items being removed
					// from the list while the foreach enumerates it.
					UInt32Collection tmpcol = new UInt32Collection();

					foreach(uint hideEntityID in this.hideEntityIDs)
					{
						if( this.FindEntity(hideEntityID) != null )
						{
							tmpcol.Add(hideEntityID);
						}
					}

					this.hideEntityIDs = tmpcol;
				}

				if (this.showEntityIDs != null)
				{
					UInt32Collection tmpcol = new UInt32Collection();

					foreach(uint showEntityID in this.showEntityIDs)
					{
						if( this.FindEntity(showEntityID) != null )
						{
							tmpcol.Add(showEntityID);
						}
					}

					this.showEntityIDs = tmpcol;
				}
			}

			// The viewport is re-registered with the database on every add event, whatever the
			// argument, after any pruning above.
			this.ResetDatabaseViewport();
		}

		//データベースから取り除かれる時
		public override void RemoveToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg)
		{
			// The database's viewport entry for this ID is detached from its layout's list and has
			// its draw entities cleared before the entry itself is removed below.
			var viewport = this.Database.Viewports[ID];
			if( viewport != null )
			{
				// A layoutID of 0 is treated as no owning layout, so no layout lookup is made.
				if( this.layoutID != 0 )
				{
					// A missing layout is skipped silently; the registry entry's draw entities are
					// still cleared below.
					ValleLia.Drawing.Layout layout = this.Database.Layouts[ this.layoutID ];

					if( layout != null )
					{
						uint removeViewportID = viewport.ID;
						// The layout list holds viewport IDs, so the entry is removed by ID rather
						// than by object.
						layout.ViewportList.Remove( removeViewportID );
					}
				}

				viewport.ClearDrawEntity();
			}

			// Shading that depends on this viewport is marked for update while the viewport ID is
			// still registered; the removal follows.
			this.Database.SetUpdateShadingEntityByViewport( this.ID );

			// Removing from Viewports runs even when the lookup above found nothing.
			this.Database.Viewports.Remove( this.ID );

			GC.KeepAlive( this );
		}

		//データベースに再利用される時
		public override void RestoreToDatabaseEvent(ValleLia.Databases.DbEntity.DatabaseEventArg arg)
		{
			// Re-registers the viewport the same way AddToDatabaseEvent does, but without the
			// OpenFile pruning of hidden and shown IDs.
			this.ResetDatabaseViewport();
		}

		#endregion

		#region 回転対応

		/// <summary>
		/// 指定IDの外部図面に関連する図形を所有するか
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsLinkingExternalEntity(uint externalID)
		{
			// The cheap emptiness check runs first so the per-ID scans below are skipped when
			// nothing links externally.
			if (!this.IsLinkingExternalEntity())
			{
				return false;
			}

			// Each collection is read once into a local before being null-checked and scanned.
			var tmphideExternalEntityIDs = this.hideExternalEntityIDs;
			if (tmphideExternalEntityIDs != null)
			{
				foreach (var entityKey in tmphideExternalEntityIDs)
				{
					// Returns at the first key whose ExternalID matches; the order of the four
					// scans affects only how soon it returns, not the result.
					if (entityKey.ExternalID == externalID)
					{
						GC.KeepAlive( this );

						return true;
					}
				}
			}

			var tmpshowExternalEntityIDs = this.showExternalEntityIDs;
			if (tmpshowExternalEntityIDs != null)
			{
				foreach (var entityKey in tmpshowExternalEntityIDs)
				{
					if (entityKey.ExternalID == externalID)
					{
						GC.KeepAlive( this );

						return true;
					}
				}
			}

			// For the two dictionaries only the keys carry the external ID.
			var tmpexternalDoubleSingleStatus = this.externalDoubleSingleStatus;
			if (tmpexternalDoubleSingleStatus != null)
			{
				foreach (var entityKey in tmpexternalDoubleSingleStatus.Keys)
				{
					if (entityKey.ExternalID == externalID)
					{
						GC.KeepAlive( this );

						return true;
					}
				}
			}

			var tmpearchiBaseExternalEntities = this.externalArchiBaseLineSettings;
			if (tmpearchiBaseExternalEntities != null)
			{
				foreach (var entityKey in tmpearchiBaseExternalEntities.Keys)
				{
					if (entityKey.ExternalID == externalID)
					{
						GC.KeepAlive( this );

						return true;
					}
				}
			}

			// Reached when some collection has entries but none of their keys refer to this
			// externalID.
			return false;
		}

		//外部図面に依存した図形があるかどうかのフラグ
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsLinkingExternalEntity()
		{
			// True as soon as any of the four collections is non-null and non-empty; null and
			// empty count the same.
			var tmphideExternalEntityIDs = this.hideExternalEntityIDs;
			if (tmphideExternalEntityIDs != null && tmphideExternalEntityIDs.Count > 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			var tmpshowExternalEntityIDs = this.showExternalEntityIDs;
			if (tmpshowExternalEntityIDs != null && tmpshowExternalEntityIDs.Count > 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			var tmpexternalDoubleSingleStatus = this.externalDoubleSingleStatus;
			if (tmpexternalDoubleSingleStatus != null && tmpexternalDoubleSingleStatus.Count > 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			var tmpexternalArchiBaseLineSettings = this.externalArchiBaseLineSettings;
			if (tmpexternalArchiBaseLineSettings != null && tmpexternalArchiBaseLineSettings.Count > 0)
			{
				GC.KeepAlive(this);
				return true;
			}

			// False only when all four collections are null or empty.
			return false;
		}

		#endregion
	}
}
