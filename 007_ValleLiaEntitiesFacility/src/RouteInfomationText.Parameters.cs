/*
 * Reads and writes the settings of a route information text entity as name/value string pairs,
 * validates them, and lists which setting names the property UI and the parameter-link feature
 * expose. GetParameter, SetParameter and SetPointParameter always try the base class first and
 * handle only the names it rejects. An unknown name returns false, so callers can tell it was not
 * consumed. Several setters go on to refresh derived state after the assignment: alignment,
 * auto-adjustment, lead-line order or decoration spacing. The two list builders and the validator
 * branch on the text kind (cell number, circuit number, blink partition, wiring length), so the
 * names offered match the settings each kind actually uses.
 */
using System;
using System.Collections.Specialized;

using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Drawing.Text;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管情報文字の情報を格納するクラスです。
	/// </summary>
	public partial class RouteInfomationText : ValleLia.Entities.CommonEntity ,
		IMove , IRotate , IScale, IReverse , ICreatePrimitiveList , IModifyOnAxis ,
		IModifyPoint , IModifyAngle , IDeleteRange , ICopyToClipboard , IBaseFloorName , ILinkExternalEntity
		, IAddPoint , IDeletePoint
	{
		#region パラメータ

		// ---------------------------------------------
		/// <summary>
		/// 登録されたパラメータを返します
		/// </summary>
		public override bool GetParameter( string name, ref string value )
		{
			// パラメータを返す
			if ( base.GetParameter(name,ref value) ) return true;

			// Each matched branch only assigns value and falls through to the shared return true
			// at the end; only the final else returns false.
			if ( name == "Normal" )
			{
				value = this.Normal.ToString();
			}
			else if ( name == "Vector" )
			{
				value = this.Vector.ToString();
			}
			else if ( name == "YVector" )
			{
				value = this.YVector.ToString();
			}
			else if ( name == "PenColor" )
			{
				value = this.PenColor.ToString();
			}
			else if ( name == "PenWidth" )
			{
				value = this.PenWidth.ToString();
			}
			else if ( name == "PenPattern" )
			{
				value = this.PenPattern.ToString();
			}
			else if ( name == "CGColor" )
			{
				value = this.CGColor.ToString();
			}
			else if ( name == "Tentative" )
			{
				value = this.Tentative.ToString();
			}
			else if ( name == "String" )
			{
				value = this.String;
			}
			else if ( name == "StringFormat" )
			{
				value = this.StringFormat;
			}
			else if ( name == "RouteInfomationText" )
			{
				// The composed display text starts from StringFormat, not from String, after
				// slope-symbol conversion; circuit number text then gets its non-empty sub strings
				// appended.
				value = StringConvert.ConvertSlopeSymbol( this.StringFormat );

				#region 配線番号文字の時はsubStringを配線文字列に追加

				// Non-empty sub strings are joined with spaces inside one bracket pair. For
				// example, with sub string 1 empty, 2 = "A" and 3 = "B", the result is the
				// converted format followed by "[A B]"; with all three empty, nothing is appended.
				if ( this.IsCircuitNumberText() )
				{
					// Counts the sub strings written so far; zero means the opening bracket has
					// not been emitted yet, so the next non-empty one must open it.
					int subStringCount = 0;

					#region 補助文字列１

					string subString1 = SubStringText;
					if ( !string.IsNullOrEmpty(subString1) )
					{
						value += "[" + subString1;
						++subStringCount;
					}

					#endregion

					#region 補助文字列２

					string subString2 = SubString2Text;
					if ( !string.IsNullOrEmpty(subString2) )
					{
						if ( 0 < subStringCount )
							value += " " + subString2;
						else
							value += "[" + subString2;
						++subStringCount;
					}

					#endregion

					#region 補助文字３

					string subString3 = SubString3Text;
					if ( !string.IsNullOrEmpty(subString3) )
					{
						if ( 0 < subStringCount )
							value += " " + subString3;
						else
							value += "[" + subString3;
						++subStringCount;
					}

					#endregion

					// The closing bracket is added only when at least one sub string opened the
					// bracket.
					if ( 0 < subStringCount )
						value += "]";
				}

				#endregion
			}
			else if ( name == "RouteInfoBaseFloorName" )
			{
				value = this.CustomizedBaseFloorName;
			}
			else if ( name == "FontName" )
			{
				value = this.FontName;
			}
			else if ( name == "Bold" )
			{
				value = this.Bold.ToString();
			}
			else if ( name == "Italic" )
			{
				value = this.Italic.ToString();
			}
			else if ( name == "Placement" )
			{
				value = this.Placement.ToString();
			}
			else if ( name == "Size" )
			{
				value = this.Size.ToString();
			}
			else if ( name == "FontRatio" )
			{
				// FontRatio is held as a fraction but exposed as a percentage: a stored 0.8 reads
				// as "80". SetParameter divides by 100 to reverse this.
				value = (this.FontRatio * 100.0d).ToString();
			}
			else if ( name == "ScaleModePaper" )
			{
				value = this.ScaleModePaper.ToString();
			}
			else if ( name == "StandardScale" )
			{
				value = this.StandardScale.ToString();
			}
			else if ( name == "Decoration" )
			{
				value = this.Decoration.ToString();
			}
			else if ( name == "DecorationSize" )
			{
				value = this.DecorationSize.ToString();
			}
			else if ( name == "TextType" )
			{
				value = this.TextType.ToString();
			}
			else if ( name == "Angle" )
			{
				value = this.Angle.ToString();
			}
			else if ( name == "OffsetAngle" )
			{
				value = this.OffsetAngle.ToString();
			}
			else if ( name == "Lateral" )
			{
				value = this.Lateral.ToString();
			}
			else if ( name == "CharVacancy" )
			{
				value = this.CharVacancy.ToString();
			}
			else if ( name == "LineVacancy" )
			{
				value = this.LineVacancy.ToString();
			}
			else if ( name == "HorizontalMargin" )
			{
				value = this.HorizontalMargin.ToString();
			}
			else if ( name == "VerticalMargin" )
			{
				value = this.VerticalMargin.ToString();
			}
			else if ( name == "BaseAlignmentEx" )
			{
				// A manually set alignment reads back as the alignment name plus ":Manualed"; an
				// automatic one reads back as an empty string. SetParameter parses the same colon
				// form.
				value = this.BaseAlignment.ToString();
				if ( this.BaseAlignmentManualed )
					value += ":" + "Manualed";
				else
					value = "";
			}
			else if ( name == "BaseAlignmentExHideAuto" )
			{
				// The variant used by circuit number and blink partition text always reports the
				// plain alignment name, with no manual marker and no blanking.
				value = this.BaseAlignment.ToString();
			}
			else if ( name == "Background" )
			{
				value = this.Background.ToString();
			}
			else if ( name == "BaseAngleMode" )
			{
				value = this.BaseAngleMode.ToString();
			}
			else if ( name == "BaseAngleMode_WiringLength" )
			{
				// WiringLength は System / Manual
				if ( this.BaseAngleMode != BaseAngleModeType.Manual )
				{
					// Every mode other than Manual reads back as System, so the wiring-length view
					// offers only two choices. SetParameter maps System back to a concrete mode.
					value = BaseAngleModeType.System.ToString();
				}
				else
				{
					value = BaseAngleModeType.Manual.ToString();
				}
			}
			else if ( name == "DuctLead" )
			{
				value = this.DuctLead.ToString();
			}
			else if ( name == "ReversePosition" )
			{
				value = this.ReversePosition.ToString();
			}
			else if ( name == "HaveLine" )
			{
				value = this.HaveLine.ToString();
			}
			else if ( name == "ArrowType" )
			{
				value = this.ArrowType.ToString();
			}
			else if ( name == "ArrowL" )
			{
				value = this.ArrowL.ToString();
			}
			else if ( name == "ArrowW" )
			{
				value = this.ArrowW.ToString();
			}
			else if ( name == "ArrowD" )
			{
				value = this.ArrowD.ToString();
			}
			else if ( name == "BasePoint" )
			{
				value = this.BasePoint.ToString();
			}
			else if ( name == "Offset" )
			{
				value = this.Offset.ToString();
			}
			else if ( name == "AutoResizeOfOffset" )
			{
				value = this.AutoResizeOfOffset.ToString();
			}
			else if ( name == "TextPositionLocked" )
			{
				value = this.TextPositionLocked.ToString();
			}
			else if ( name == "AutoExtendedDecoration" )
			{
				// The key "AutoExtendedDecoration" maps to the IsAutoExtendedDecoration property.
				value = this.IsAutoExtendedDecoration.ToString();
			}
			else if ( name == "ExtendedDecoration" )
			{
				value = this.ExtendedDecoration.ToString();
			}
			else if ( name == "ExtendedDecorationSizeW" )
			{
				value = this.ExtendedDecorationSizeW.ToString();
			}
			else if ( name == "ExtendedDecorationSizeH" )
			{
				value = this.ExtendedDecorationSizeH.ToString();
			}
			else if ( name == "ExtendedDecorationSize" )
			{
				value = this.ExtendedDecorationSize.ToString();
			}
			else if ( name == "ExtendedDecorationSpace" )
			{
				value = this.ExtendedDecorationSpace.ToString();
			}
			else if ( name == "SubStringSize" )
			{
				value = this.SubStringSize.ToString();
			}
			else if ( name == "SubString2Size" )
			{
				value = this.SubString2Size.ToString();
			}
			else if ( name == "SubString3Size" )
			{
				value = this.SubString3Size.ToString();
			}
			else if ( name == "SubStringOffsetX" )
			{
				value = this.SubStringOffsetX.ToString();
			}
			else if ( name == "SubStringOffsetY" )
			{
				value = this.SubStringOffsetY.ToString();
			}
			else if ( name == "SubStringFormat" )
			{
				value = this.SubStringFormat;
			}
			else if ( name == "SubString2Format" )
			{
				value = this.SubString2Format;
			}
			else if ( name == "SubString3Format" )
			{
				value = this.SubString3Format;
			}
			else if ( name == "SubString2OffsetX" )
			{
				value = this.SubString2OffsetX.ToString();
			}
			else if ( name == "SubString2OffsetY" )
			{
				value = this.SubString2OffsetY.ToString();
			}
			else if ( name == "SubString3OffsetX" )
			{
				value = this.SubString3OffsetX.ToString();
			}
			else if ( name == "SubString3OffsetY" )
			{
				value = this.SubString3OffsetY.ToString();
			}
			else if ( name == "ExtendedDecorationForBlinkPartition" )
			{
				value = this.ExtendedDecorationForBlinkPartition.ToString();
			}
			else
			{
				// Leaves value as this method received it and reports that the name was not
				// handled.
				return false;
			}
			
			return true;
		}


		// ---------------------------------------------
		/// <summary>
		/// 登録されたパラメータを設定します
		/// </summary>
		public override bool SetParameter( string name, string value )
		{
			// A name the base class accepts stops here, so a branch below with the same name would
			// never run.
			if ( base.SetParameter(name,value) ) return true;

			// Normal, Vector, YVector, String and RouteInfomationText are readable above but have
			// no branch here, so setting them returns false unless the base class takes them.
			if ( name == "PenColor" )
			{
				PenColor = StringConvert.ToInt16( value );
			}
			else if ( name == "PenWidth" )
			{
				PenWidth = StringConvert.ToInt16( value );
			}
			else if ( name == "PenPattern" )
			{
				PenPattern = StringConvert.ToInt16( value );
			}
			else if ( name == "CGColor" )
			{
				CGColor = StringConvert.ToUInt32( value );
			}
			else if ( name == "Tentative" )
			{
				Tentative = StringConvert.ToBoolean( value );
			}
			else if ( name == "StringFormat" )
			{
				StringFormat = value;
			}
			else if ( name == "RouteInfoBaseFloorName" )
			{
				CustomizedBaseFloorName = value;
			}
			else if ( name == "FontName" )
			{
				FontName = value;
			}
			else if ( name == "Bold" )
			{
				Bold = StringConvert.ToBoolean( value );
			}
			else if ( name == "Italic" )
			{
				Italic = StringConvert.ToBoolean( value );
			}
			else if ( name == "Placement" )
			{
				Placement = StringConvert.ToEnum<Alignment>( value );
			}
			else if ( name == "Size" )
			{
				Size = StringConvert.ToDouble( value );
			}
			else if ( name == "FontRatio" )
			{
				// Converts the percentage back to a fraction: "80" is stored as 0.8.
				FontRatio = StringConvert.ToDouble( value ) * 0.01d;
			}
			else if ( name == "ScaleModePaper" )
			{
				ScaleModePaper = StringConvert.ToBoolean( value );
			}
			else if ( name == "StandardScale" )
			{
				StandardScale = StringConvert.ToDouble( value );
			}
			else if ( name == "Decoration" )
			{
				Decoration = StringConvert.ToEnum<ValleLia.Primitives.Text.DecorationType>( value );
			}
			else if ( name == "DecorationSize" )
			{
				DecorationSize = StringConvert.ToDouble( value );
			}
			else if ( name == "TextType" )
			{
				TextType = StringConvert.ToEnum<ValleLia.Primitives.Text.DrawingType>( value );
			}
			else if ( name == "Angle" )
			{
				Angle = StringConvert.ToDouble( value );
			}
			else if ( name == "OffsetAngle" )
			{
				OffsetAngle = StringConvert.ToDouble( value );
			}
			else if ( name == "Lateral" )
			{
				Lateral = StringConvert.ToBoolean( value );
			}
			else if ( name == "CharVacancy" )
			{
				CharVacancy = StringConvert.ToDouble( value );
			}
			else if ( name == "LineVacancy" )
			{
				LineVacancy = StringConvert.ToDouble( value );
			}
			else if ( name == "HorizontalMargin" )
			{
				HorizontalMargin = StringConvert.ToDouble( value );
			}
			else if ( name == "VerticalMargin" )
			{
				VerticalMargin = StringConvert.ToDouble( value );
			}
			else if ( name == "BaseAlignmentEx" || name == "BaseAlignmentExHideAuto" )
			{
				// The value has the form produced by GetParameter, an alignment name optionally
				// followed by ":Manualed". An empty string yields one empty element, which is then
				// passed to the enum conversion as values[0].
				string[] values = value.Split( new char[] { ':' } );
				BaseAlignment = StringConvert.ToEnum<Alignment>( values[0] );
				// For circuit number and blink partition text, only the alignment is stored; the
				// manual flag, the alignment update and the auto-adjust request are skipped.
				if ( !IsCircuitNumberText() && !IsBlinkPartitionText() )
				{
					// 配線文字と中継内部部屋番号文字以外を対象
					BaseAlignmentManualed
						= values.Length >= 2 && values[1] == "Manualed";
					// The manual flag must be set before UpdateAlignment runs; afterwards
					// AutoAdjustment is raised so the changed layout is applied.
					UpdateAlignment();
					AutoAdjustment = true;
				}
			}
			else if ( name == "Background" )
			{
				Background = StringConvert.ToBoolean( value );
			}
			else if ( name == "BaseAngleMode" )
			{
				BaseAngleMode = StringConvert.ToEnum<BaseAngleModeType>( value );
				// After the mode changes, alignment is recomputed, auto-adjustment is requested
				// and lead lines are re-sorted, in that order.
				UpdateAlignment();
				AutoAdjustment = true;
				SortLeadLineEntity();
			}
			else if ( name == "BaseAngleMode_WiringLength" )
			{
				// WiringLength への渡しは System と Manual
				if ( StringConvert.ToEnum<BaseAngleModeType>( value ) == BaseAngleModeType.Manual )
				{
					// Manual is kept as is. Any other value, normally System, becomes Vector for
					// flow, above or under text and Base for everything else. GetParameter reports
					// both of these as System, so the round trip stays consistent.
					BaseAngleMode = BaseAngleModeType.Manual;
				}
				else
				{
					BaseAngleMode
						= IsDispFlowText() || IsAboveText() || IsUnderText()
						? BaseAngleModeType.Vector : BaseAngleModeType.Base;
				}
				UpdateAlignment();
				AutoAdjustment = true;
				SortLeadLineEntity();
			}
			else if ( name == "DuctLead" )
			{
				DuctLead = StringConvert.ToEnum<DuctLeadType>( value );
			}
			else if ( name == "ReversePosition" )
			{
				ReversePosition = StringConvert.ToBoolean( value );
			}
			else if ( name == "HaveLine" )
			{
				HaveLine = StringConvert.ToBoolean( value );
			}
			else if ( name == "ArrowType" )
			{
				ArrowType = StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>( value );
			}
			else if ( name == "ArrowL" )
			{
				ArrowL = StringConvert.ToSingle( value );
			}
			else if ( name == "ArrowW" )
			{
				ArrowW = StringConvert.ToSingle( value );
			}
			else if ( name == "ArrowD" )
			{
				ArrowD = StringConvert.ToSingle( value );
			}
			else if ( name == "BasePoint" )
			{
				// The text must parse as a Point; the parse result is assigned as a whole.
				Point value1 = Point.Parse( value );
				BasePoint = value1;
			}
			else if ( name == "Offset" )
			{
				Point value1 = Point.Parse( value );
				Offset = value1;
			}
			else if ( name == "AutoResizeOfOffset" )
			{
				AutoResizeOfOffset = StringConvert.ToBoolean( value );
			}
			else if ( name == "TextPositionLocked" )
			{
				TextPositionLocked = StringConvert.ToBoolean( value );
			}
			else if ( name == "AutoExtendedDecoration" )
			{
				IsAutoExtendedDecoration = StringConvert.ToBoolean( value );
			}
			else if ( name == "ExtendedDecoration" )
			{
				ExtendedDecoration
					= StringConvert.ToEnum<ExtendedDecorationType>( value );
				// Each setter for extended decoration type, size or spacing recomputes the
				// decoration space right after assigning, so the derived spacing follows the new
				// value.
				UpdateExtendedDecorationSpace();
			}
			else if ( name == "ExtendedDecorationSize" )
			{
				ExtendedDecorationSize = StringConvert.ToDouble( value );
				UpdateExtendedDecorationSpace();
			}
			else if ( name == "ExtendedDecorationSizeW" )
			{
				ExtendedDecorationSizeW = StringConvert.ToDouble( value );
				UpdateExtendedDecorationSpace();
			}
			else if ( name == "ExtendedDecorationSizeH" )
			{
				ExtendedDecorationSizeH = StringConvert.ToDouble( value );
				UpdateExtendedDecorationSpace();
			}
			else if ( name == "ExtendedDecorationSpace" )
			{
				ExtendedDecorationSpace = StringConvert.ToDouble( value );
				UpdateExtendedDecorationSpace();
			}
			else if ( name == "SubStringSize" )
			{
				SubStringSize = StringConvert.ToDouble( value );
			}
			else if ( name == "SubString2Size" )
			{
				SubString2Size = StringConvert.ToDouble( value );
			}
			else if ( name == "SubString3Size" )
			{
				SubString3Size = StringConvert.ToDouble( value );
			}
			else if ( name == "SubStringOffsetX" )
			{
				SubStringOffsetX = StringConvert.ToDouble( value );
			}
			else if ( name == "SubStringOffsetY" )
			{
				SubStringOffsetY = StringConvert.ToDouble( value );
			}
			else if ( name == "SubStringFormat" )
			{
				SubStringFormat = value;
			}
			else if ( name == "SubString2Format" )
			{
				SubString2Format = value;
			}
			else if ( name == "SubString3Format" )
			{
				SubString3Format = value;
			}
			else if ( name == "SubString2OffsetX" )
			{
				SubString2OffsetX = StringConvert.ToDouble( value );
			}
			else if ( name == "SubString2OffsetY" )
			{
				SubString2OffsetY = StringConvert.ToDouble( value );
			}
			else if ( name == "SubString3OffsetX" )
			{
				SubString3OffsetX = StringConvert.ToDouble( value );
			}
			else if ( name == "SubString3OffsetY" )
			{
				SubString3OffsetY = StringConvert.ToDouble( value );
			}
			else if ( name == "ExtendedDecorationForBlinkPartition" )
			{
				ExtendedDecorationForBlinkPartition
					= StringConvert.ToEnum<ExtendedDecorationTypeForBlinkPartition>( value );
				UpdateExtendedDecorationSpace();
			}
			else
			{
				return false;
			}
			
			return true;
		}

		/// -------------------------------------
		/// <summary>
		/// ポイントパラメータを設定します
		/// </summary>
		public override bool SetPointParameter( string name , string value )
		{
			// Extra work runs only when the base class accepted the point parameter; a rejected
			// name returns false untouched.
			if( base.SetPointParameter( name , value ) )
			{
				if( name == "Offset" )
				{
					// Offset が変更されたら Offsetの情報の更新を行えるようにする
					ModifyPointArg args = new ModifyPointArg();
					// An empty name and an empty vector make ModifyPoint move nothing. The call,
					// followed by AfterModifyPoint, runs the usual post-edit processing so state
					// derived from Offset is rebuilt.
					args.Name = "";
					args.Vector = Point.Empty;
					this.ModifyPoint( args );
					this.AfterModifyPoint();
				}
				return true;
			}
			return false;
		}

		// --------------------------------------
		/// <summary>
		/// パラメータのデータを検証
		/// </summary>
		/// <param name="errs"></param>
		/// <returns></returns>
		public override bool CheckParameters( StringCollection errs )
		{
			// Checks form a single else-if chain: Size first, then FontRatio, then the
			// kind-specific sizes. At most one failure is detected and one message added per call.
			// When errs is null, only the boolean result reports the failure.
			bool flg = true;

			if( 0 >= this.Size )
			{
				flg = false;
				if( errs != null ) errs.Add( "サイズに0以下の数値は指定できません" );
			}
			else if( 0 >= this.FontRatio )
			{
				flg = false;
				if( errs != null ) errs.Add( "縦横比に0以下の数値は指定できません" );
			}

			#region 配線番号文字のとき限定検証

			else if ( IsCircuitNumberText() )
			{
				#region 横長形、矢野型、やじり型(字図用)

				// Decoration types that are neither circle nor triangle need both a width and a
				// height. The height is checked only when the width is already positive.
				if ( !IsCircleExtendedDecorationType()
					 && !IsTriangleExtendedDecorationType() )
				{
					// 横長形、矢野型、やじり型(字図用)のとき
					if ( 0 >= ExtendedDecorationSizeW )
					{
						flg = false;
						if ( errs != null )
							errs.Add( "横に0以下の数値は指定できません" );
					}
					else if ( 0 >= ExtendedDecorationSizeH )
					{
						flg = false;
						if ( errs != null )
							errs.Add( "縦に0以下の数値は指定できません" );
					}
				}

				#endregion

				#region 円もしくは三角

				else
				{
					// 円もしくは三角のとき
					if ( 0 >= ExtendedDecorationSize )
					{
						flg = false;
						if ( errs != null )
							errs.Add( "直径、もしくは半径に0以下の数値は指定できません" );
					}
				}

				#endregion
			}

			#endregion

			#region 中継内部部屋番号文字のとき限定検証

			else if ( IsBlinkPartitionText() )
			{
				#region 円形のとき

				// Both blink partition shapes validate the same ExtendedDecorationSize value; only
				// the message differs: diameter/radius for the circle, horizontal for the line
				// type.
				if ( IsCircleExtendedDecorationTypeForBlinkPartition() )
				{
					if ( 0 >= ExtendedDecorationSize )
					{
						flg = false;
						if ( errs != null )
							errs.Add( "直径、もしくは半径に0以下の数値は指定できません" );
					}
				}

				#endregion

				#region 横線タイプのとき

				else
				{
					if ( 0 >= ExtendedDecorationSize )
					{
						flg = false;
						if ( errs != null )
							errs.Add( "横に0以下の数値は指定できません" );
					}
				}

				#endregion
			}
			
			#endregion

			// Keeps this instance reachable until validation has finished.
			GC.KeepAlive( this );
			return flg;
		}

		// ---------------------------------------------
		/// <summary>
		/// parameter link を利用できる項目を返します
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Adds "Group.Name" entries to the base list. The part after the dot is the name that
			// GetParameter and SetParameter handle.
			StringCollection col = base.GetParameterNamesOfParameterLink();

			col.Add( "Design.PenColor" );
			col.Add( "Design.PenWidth" );
			col.Add( "Design.PenPattern" );
			col.Add( "Design.CGColor" );

			col.Add( "Text.StringFormat" );
			col.Add( "Text.FontName" );
			col.Add( "Text.Bold" );
			col.Add( "Text.Italic" );
			// Placement is not offered for cell number or circuit number text.
			if ( !this.IsCellNumberText()
				 && !this.IsCircuitNumberText() )
			{
				col.Add( "Text.Placement" );
			}
			col.Add( "Text.Size" );
			col.Add( "Text.FontRatio" );
			col.Add( "Text.ScaleModePaper" );
			// StandardScale is offered only when the text is not scaled in paper mode.
			if ( ScaleModePaper == false )
			{
				col.Add( "Text.StandardScale" );
			}
			if ( !this.IsCellNumberText()
				 && !this.IsCircuitNumberText()
				 && !IsBlinkPartitionText() )
			{
				// Plain decoration settings apply only to ordinary text; circuit number and blink
				// partition text use the extended decoration settings instead.
				col.Add( "Text.Decoration" );
				col.Add( "Text.DecorationSize" );
			}
			else if ( this.IsCircuitNumberText() )
			{
				col.Add( "Text.AutoExtendedDecoration" );
				col.Add( "Text.ExtendedDecoration" );
				// A circle takes one size. Any other non-None type takes a width, plus a height
				// unless it is a triangle. A dual-line type also exposes its spacing.
				if ( this.IsCircleExtendedDecorationType() )
				{
					col.Add( "Text.ExtendedDecorationSize" );
				}
				else if ( this.ExtendedDecoration != ExtendedDecorationType.None )
				{
					col.Add( "Text.ExtendedDecorationSizeW" );
					if ( !this.IsTriangleExtendedDecorationType() )
					{
						col.Add( "Text.ExtendedDecorationSizeH" );
					}
				}
				if ( this.IsDualLineExtendedDecorationType() )
				{
					col.Add( "Text.ExtendedDecorationSpace" );
				}
				col.Add( "Text.SubStringSize" );
				col.Add( "Text.SubString2Size" );
				col.Add( "Text.SubString3Size" );
				col.Add( "Text.SubStringOffsetX" );
				col.Add( "Text.SubStringOffsetY" );
			}
			else if ( IsBlinkPartitionText() )
			{
				col.Add( "Text.ExtendedDecorationForBlinkPartition" );
				if ( IsCircleExtendedDecorationType() )
				{
					col.Add( "Text.ExtendedDecorationSize" );
				}
			}
			// OffsetAngle is offered for every text kind; the margin and vacancy settings below
			// are for ordinary text only.
			col.Add( "Paragraph.OffsetAngle" );
			if ( !this.IsCellNumberText()
				 && !this.IsCircuitNumberText()
				 && !this.IsBlinkPartitionText() )
			{
				col.Add( "Paragraph.LineVacancy" );
				col.Add( "Paragraph.CharVacancy" );
				col.Add( "Paragraph.VerticalMargin" );
				col.Add( "Paragraph.HorizontalMargin" );
			}
			// Chooses the alignment key whose format SetParameter handles for this kind: the full
			// manual-aware form for ordinary text, the hidden-auto form otherwise.
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				// 配線文字と中継内部部屋番号文字以外を対象
				col.Add( "Paragraph.BaseAlignmentEx" );
			}
			else
			{
				col.Add( "Paragraph.BaseAlignmentExHideAuto" );
			}
			col.Add( "Paragraph.Background" );
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				// 配線文字と中継内部部屋番号文字以外を対象
				if ( this.IsWiringLengthText() )
				{
					col.Add( "Paragraph.BaseAngleMode_WiringLength" );
				}
				else
				{
					col.Add( "Paragraph.BaseAngleMode" );
				}
			}
			col.Add( "Paragraph.ReversePosition" );
			// Lead-line and arrow settings do not apply to circuit number or blink partition text.
			// DuctLead is further limited to texts linked to a pipe.
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				col.Add( "PulledLine.HaveLine" );
				col.Add( "PulledLine.ArrowType" );
				col.Add( "PulledLine.ArrowW" );
				col.Add( "PulledLine.ArrowL" );
				col.Add( "PulledLine.ArrowD" );
				if ( this.IsLinkedPipe() )
				{
					col.Add( "PulledLine.DuctLead" );
				}
			}
			// The geometry entries are added for every text kind, after all conditional groups.
			col.Add( "Geometry.BasePoint" );
			col.Add( "Geometry.Offset" );
			col.Add( "Geometry.AutoResizeOfOffset" );

			GC.KeepAlive( this );
			return col;
		}

		/// <summary>
		/// Builds the property list shown for editing. It follows the same kind rules as the
		/// parameter-link list but adds Tentative, the composed display text, the floor name when
		/// enabled, TextPositionLocked, Normal and Vector. It leaves out StringFormat and
		/// AutoResizeOfOffset.
		/// </summary>
		public override StringCollection GetPropertyIDs( GetPropertyIDsArg arg )
		{
			StringCollection col = base.GetPropertyIDs( arg );

			col.Add( "Design.PenColor" );
			col.Add( "Design.PenWidth" );
			col.Add( "Design.PenPattern" );
			col.Add( "Design.Tentative" );
			col.Add( "Design.CGColor" );

			// The composed text from GetParameter is listed here. SetParameter has no branch for
			// this name, so it is read-only unless the base class handles it.
			col.Add( "Text.RouteInfomationText" );
			// The base floor name entry appears only when this text reports that the floor name
			// can be used.
			if( this.IsRouteInfoBaseFloorNameEnable() )
			{
				col.Add( "Text.RouteInfoBaseFloorName" );
			}
			col.Add( "Text.FontName" );
			col.Add( "Text.Bold" );
			col.Add( "Text.Italic" );
			// Unlike the parameter-link list, Placement is also hidden for blink partition text
			// here.
			if ( !this.IsCellNumberText()
				 && !this.IsCircuitNumberText()
				 && !this.IsBlinkPartitionText() )
			{
				col.Add( "Text.Placement" );
			}
			col.Add( "Text.Size" );
			col.Add( "Text.FontRatio" );
			col.Add( "Text.ScaleModePaper" );
			if ( ScaleModePaper == false )
			{
				col.Add( "Text.StandardScale" );
			}
			// Whether plain decoration is shown is decided by IsShowDecorationProperty rather than
			// by the inline kind test used in the parameter-link list.
			if ( this.IsShowDecorationProperty() )
			{
				col.Add( "Text.Decoration" );
				col.Add( "Text.DecorationSize" );
			}
			else if ( this.IsCircuitNumberText() )
			{
				col.Add( "Text.AutoExtendedDecoration" );
				col.Add( "Text.ExtendedDecoration" );
				if ( this.IsCircleExtendedDecorationType() )
				{
					col.Add( "Text.ExtendedDecorationSize" );
				}
				else if ( this.ExtendedDecoration != ExtendedDecorationType.None )
				{
					col.Add( "Text.ExtendedDecorationSizeW" );
					if ( !this.IsTriangleExtendedDecorationType() )
					{
						col.Add( "Text.ExtendedDecorationSizeH" );
					}
				}
				if ( this.IsDualLineExtendedDecorationType() )
				{
					col.Add( "Text.ExtendedDecorationSpace" );
				}
				col.Add( "Text.SubStringSize" );
				col.Add( "Text.SubString2Size" );
				col.Add( "Text.SubString3Size" );
				col.Add( "Text.SubStringOffsetX" );
				col.Add( "Text.SubStringOffsetY" );
			}
			else if ( IsBlinkPartitionText() )
			{
				col.Add( "Text.ExtendedDecorationForBlinkPartition" );
				// For blink partition text, the single size entry appears only for the circular
				// blink-partition decoration type.
				if ( IsCircleExtendedDecorationTypeForBlinkPartition() )
				{
					col.Add( "Text.ExtendedDecorationSize" );
				}
			}
			col.Add( "Paragraph.OffsetAngle" );
			if ( !this.IsCellNumberText()
				 && !this.IsCircuitNumberText()
				 && !this.IsBlinkPartitionText() )
			{
				col.Add( "Paragraph.LineVacancy" );
				col.Add( "Paragraph.CharVacancy" );
				col.Add( "Paragraph.VerticalMargin" );
				col.Add( "Paragraph.HorizontalMargin" );
			}
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				// 配線文字と中継内部部屋番号文字以外を対象
				col.Add( "Paragraph.BaseAlignmentEx" );
			}
			else
			{
				col.Add( "Paragraph.BaseAlignmentExHideAuto" );
			}
			col.Add( "Paragraph.Background" );
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				// 配線文字と中継内部部屋番号文字以外を対象
				if ( this.IsWiringLengthText() )
				{
					col.Add( "Paragraph.BaseAngleMode_WiringLength" );
				}
				else
				{
					col.Add( "Paragraph.BaseAngleMode" );
				}
			}
			col.Add( "Paragraph.ReversePosition" );
			// TextPositionLocked is listed only here, not in the parameter-link list, though both
			// Get and Set handle it.
			col.Add( "Paragraph.TextPositionLocked" );
			if ( !this.IsCircuitNumberText() && !this.IsBlinkPartitionText() )
			{
				col.Add( "PulledLine.HaveLine" );
				col.Add( "PulledLine.ArrowType" );
				col.Add( "PulledLine.ArrowW" );
				col.Add( "PulledLine.ArrowL" );
				col.Add( "PulledLine.ArrowD" );
				if ( this.IsLinkedPipe() )
				{
					col.Add( "PulledLine.DuctLead" );
				}
			}
			col.Add( "Geometry.BasePoint" );
			col.Add( "Geometry.Offset" );
			// Normal and Vector have getters above but no setters in this file, so editing them
			// depends on the base class.
			col.Add( "Geometry.Normal" );
			col.Add( "Geometry.Vector" );

			// Keeps this instance reachable until the list is complete.
			GC.KeepAlive( this );
			return col;
		}
	
		#endregion
	}
}
