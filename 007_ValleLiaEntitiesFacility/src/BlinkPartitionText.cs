using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Calc = ValleLia.Math.Calc;
using Circle = ValleLia.Primitives.Circle;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// The editing interfaces listed here act on the single primitive. Move, ModifyPoint and the
	/// link methods mostly adjust Offset or BasePoint, so the label stays tied to its anchor
	/// entity; Rotate, Scale and Reverse transform the primitive about the argument's base point.
	/// </summary>
	public class BlinkPartitionText : RouteInfomationText, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyPoint, IDeleteRange, ICopyToClipboard, IModifyMoveWithAuxiliary
	{
		/// <summary>
		/// The one Text primitive that owns the base point, offset, vectors, pen attributes and
		/// font Setting. Most public properties read and write it directly, Copy, Read and Write
		/// carry it whole, and drawing always works on a copy of it so that per-surface orientation
		/// never changes it.
		/// </summary>
		private Text primitive;
		/// <summary>
		/// Linkage-encoded format from which the display string is derived. The StringFormat setter
		/// splits it with StringConvert.DivStringFormat into link name, entity ID, property ID,
		/// parameter type and value fields, then stores it joined back with the link names filled
		/// in.
		/// </summary>
		private String stringFormat;
		/// <summary>
		/// Template containing EntityIDKey. GetStringFormat repeats it once per lead entity, with
		/// the key replaced by that entity's ID, and joins the copies with the configured
		/// separator.
		/// </summary>
		private String originFormat;
		/// <summary>
		/// IDs of the linked entities. The first one is the base link entity used by
		/// GetBaseLinkEntity, CheckFloorRange and Move. It stays null until AddLeadLineEntity runs
		/// or Read finds LeadIDs true, and GetPrimitiveList draws nothing while it is null or
		/// empty.
		/// </summary>
		private List<UInt32> leadLineEntIDs;
		private Boolean positionLink;
		/// <summary>
		/// When true, SetBasePointNoTextMove shifts Offset by the base point's change so that base
		/// plus offset stays put, and IsRouteCreateTentative returns false.
		/// </summary>
		private Boolean textPositionLocked;
		/// <summary>
		/// While this flag is false, the StringFormat setter deletes and recreates the TextLink
		/// linkage items from the format. While it is true, the setter only maps each segment to an
		/// existing TextLink item with the same target ID. The attribute keeps it out of
		/// serialization, and Write does not store it either.
		/// </summary>
		[NonSerialized]
		private Boolean stopLinkUpdate;
		/// <summary>
		/// Makes GetDispVector reverse the display vector after the upside-down correction, so the
		/// text runs the other way along its line.
		/// </summary>
		private Boolean reversePosition;
		/// <summary>
		/// Marks a provisional label. GetPrimitiveList draws nothing for it on print surfaces and
		/// in Output_Shading_Pather mode, CreateDrawEntity returns null in Naked_Shading_Pather
		/// mode and otherwise uses pen color 1000, and IsRouteCreateTentative requires it.
		/// </summary>
		private Boolean tentative;
		/// <summary>
		/// Extra rotation, normalized by Angle.Revise. GetDispVector applies it about the display
		/// normal as the last step, and the column layout applies its negative to each cell's text
		/// unless KeepTextVector is set.
		/// </summary>
		private Double offsetAngle;
		/// <summary>
		/// Selects the decoration. Circle1 and Circle2 draw one or two circles sized by
		/// extendedDecorationSizeW. Parenthesis1 to Parenthesis6 wrap the string in a bracket pair.
		/// The remaining values draw neither.
		/// </summary>
		private ExtendedDecorationTypeForBlinkPartition extendedDecorationForBlinkPartition;
		/// <summary>
		/// Width of the decoration frame, default 6. Circle types also use it as the diameter
		/// through ExtendedDecorationSize, so a circle of size 6 has radius 3 before scaling.
		/// </summary>
		private Double extendedDecorationSizeW;
		/// <summary>
		/// Height of the decoration frame for non-circle types, default 6. Circle types ignore it
		/// and use the width for both sides.
		/// </summary>
		private Double extendedDecorationSizeH;
		/// <summary>
		/// Gap between the two rings of Circle2, and the inward margin used when fitting text into
		/// Circle2; default 0.5. UpdateExtendedDecorationSpace keeps it at no more than a sixth of
		/// the decoration size.
		/// </summary>
		private Double extendedDecorationSpace;
		/// <summary>
		/// When true and the display string contains at least one comma, each comma-separated part
		/// becomes its own cell on a grid; a string without a comma is drawn the normal way.
		/// </summary>
		private Boolean columnDisplay;
		/// <summary>
		/// Requested column count, default 2. ColumnNumber never reports less than 1, and the
		/// layout uses fewer columns when there are fewer parts than columns.
		/// </summary>
		private Int32 columnNumber;
		/// <summary>
		/// Makes the grid fill from the last column back toward the first, instead of starting at
		/// the first column.
		/// </summary>
		private Boolean isBlinkPartitionReverse;
		/// <summary>
		/// When false, each column cell's text is turned by -OffsetAngle about its own anchor, so
		/// the letters cancel the offset rotation while the grid keeps its place.
		/// </summary>
		private Boolean keepTextVector;
		/// <summary>
		/// Manual per-cell displacements in display-plane coordinates, keyed by viewport ID, with 0
		/// as the shared entry used when a viewport has none of its own. Each PointArray holds one
		/// point per cell, in cell order. The column layout creates it zeroed, and
		/// ModifyMoveWithAuxiliary edits it.
		/// </summary>
		private Dictionary<UInt32, PointArray> blinkPartitionOffsets;
		/// <summary>
		/// Selects which corner, edge midpoint or center of the text sits on the anchor. It also
		/// decides whether GetStringFormat joins the lead entities in reverse (for the three
		/// right-side values) and how the decoration frame and the column grid are shifted.
		/// </summary>
		private Alignment baseAlignment;

		/// <summary>
		/// Starts with a centered, scaling Text, an empty format, no lead entities, no decoration,
		/// a 6 by 6 decoration frame with 0.5 spacing, and two columns with column display off.
		/// </summary>
		public BlinkPartitionText()
		{
			Text text = new Text();
			primitive = text;
			// The Setting is read into a local, changed and assigned back to primitive.Setting.
			// Every font property below follows this pattern rather than writing through
			// primitive.Setting's members in place.
			Setting setting = text.Setting;
			setting.Scaling = true;
			setting.Fitting = Alignment.Center;
			setting.Position = Alignment.Center;
			primitive.Setting = setting;
			this.stringFormat = "";
			this.baseAlignment = Alignment.Center;
			this.leadLineEntIDs = null;
			this.positionLink = false;
			this.extendedDecorationForBlinkPartition = ExtendedDecorationTypeForBlinkPartition.None;
			this.extendedDecorationSizeW = 6.0;
			this.extendedDecorationSizeH = 6.0;
			this.extendedDecorationSpace = 0.5;
			this.columnDisplay = false;
			this.columnNumber = 2;
			this.isBlinkPartitionReverse = false;
			this.keepTextVector = false;
		}

		/// <summary>
		/// Behavior depends only on the numeric value.
		/// IsCircleExtendedDecorationTypeForBlinkPartition tests Circle1 and Circle2, and the
		/// bracket switches test Parenthesis1 to Parenthesis6. The aliases Circle, DoubleCircle and
		/// CrossLine share values with those members and behave identically; Square to Star fall
		/// into neither group.
		/// </summary>
		public enum ExtendedDecorationTypeForBlinkPartition : int
		{
			None = 0,
			Circle1 = 1,
			Circle2 = 2,
			Parenthesis1 = 3,
			Parenthesis2 = 4,
			Parenthesis3 = 5,
			Parenthesis4 = 6,
			Parenthesis5 = 7,
			Parenthesis6 = 8,
			// The names the route text's decorations are converted under (013's conversion to a
			// blink partition text) and the electric commands (002) read. A circle and a double
			// circle are Circle1 and Circle2; the other shapes are kept with the text and draw no
			// decoration here.
			Circle = Circle1,
			DoubleCircle = Circle2,
			Square = 9,
			Triangle = 10,
			Diamond = 11,
			Hexagon = 12,
			DoubleSquare = 13,
			Star = 14,
			// The blink partition command's default: the partition's own cross lines and no
			// decoration besides.
			CrossLine = None,
		}

		/// <summary>
		/// Baseline direction of the text, stored on the primitive. The equality test before Backup
		/// means assigning the current value records nothing.
		/// </summary>
		public override Point Vector
		{
			get { return primitive.Vector; }
			set
			{
				try
				{
					// An unchanged value returns here before Backup, so no state is recorded for a
					// no-op assignment.
					if (this.Vector == value)
						return;

					this.Backup();
					primitive.Vector = value;
				}
				finally
				{
					// GC.KeepAlive(this) keeps the entity reachable until this point. Putting it
					// in finally, a form used across the class, runs it on every return path,
					// including an early return.
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Plane normal of the text, stored on the primitive. GetDispVector replaces it per surface
		/// when drawing, so this stored value mainly matters for surface-less calls and for
		/// shading.
		/// </summary>
		public override Point Normal
		{
			get { return primitive.Normal; }
			set
			{
				try
				{
					if (this.Normal == value)
						return;

					this.Backup();
					primitive.Normal = value;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Read-only and derived by the primitive from its vectors; change Vector or Normal
		/// instead.
		/// </summary>
		public override Point YVector
		{
			get
			{
				try
				{
					return primitive.YVector;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Delegates to the base link entity, which is the first lead entity. It returns false when
		/// there are no lead entities, when the entity is missing, or when it isn't an Entity.
		/// </summary>
		public override bool CheckFloorRange
		{
			get
			{
				try
				{
					// GetBaseLinkEntity looks up leadLineEntIDs[0] only; any later lead entities
					// are not consulted here.
					Entity baseLinkEntity = GetBaseLinkEntity() as Entity;

					if (baseLinkEntity == null)
						return false;

					return baseLinkEntity.CheckFloorRange;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// The pen and CG color properties pass straight through to the primitive. Circle
		/// decorations copy these values in CreateExtendedDecorationForBlinkPartition, so changing
		/// them here also recolors the rings on the next draw.
		/// </summary>
		public override short PenColor
		{
			get { return primitive.PenColor; }
			set
			{
				if (this.PenColor != value)
				{
					this.Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get { return primitive.PenWidth; }
			set
			{
				if (this.PenWidth != value)
				{
					this.Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get { return primitive.PenPattern; }
			set
			{
				if (this.PenPattern != value)
				{
					this.Backup();
					primitive.PenPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get { return primitive.CGColor; }
			set
			{
				if (this.CGColor != value)
				{
					this.Backup();
					primitive.CGColor = value;
				}
			}
		}

		/// <summary>
		/// The displayed string as last computed, with the linked values filled in and empty
		/// brackets removed by ReviceString. It has no setter; it changes through the StringFormat
		/// setter, BaseAlignment, UpdateString, UpdateDisplayText and NotifyDeletedLinkage.
		/// </summary>
		public override String String
		{
			get
			{
				try
				{
					return primitive.Setting.String;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Assigning a format splits it into segments, renews the TextLink linkage items, refreshes
		/// each linked value from its target, stores the rejoined format and sets the display
		/// string from the value column.
		/// </summary>
		public override String StringFormat
		{
			get { return stringFormat; }
			set
			{
				try
				{
					// An unchanged format returns before Backup and before the cell offsets are
					// cleared, so reassigning the same text keeps any manual cell moves.
					if (this.StringFormat == value)
						return;

					// Cell offsets are indexed by part, so the offsets are cleared before the text
					// is rebuilt.
					this.Backup();

					// 文字位置情報のクリアを行う
					if (blinkPartitionOffsets != null)
						blinkPartitionOffsets.Clear();

					// DivStringFormat fills five parallel collections with one entry per segment:
					// link name, target entity ID, property ID, parameter type and current value
					// text. Every loop below indexes all five with the same i.
					StringCollection textAry = new StringCollection();
					StringCollection entityIDAry = new StringCollection();
					StringCollection propertyIDAry = new StringCollection();
					StringCollection parameterTypeAry = new StringCollection();
					StringCollection stringAry = new StringCollection();
					StringConvert.DivStringFormat(value, textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

					if (stopLinkUpdate == false)
					{
						// 連携中である場合には、文章に含まれていない先頭が「TextLink」のリンク情報を全て削除する
						// （文章の変更によって内容が変わり使用しなくなったリンク情報が残る可能性あり）
						for (int ii = this.CountLinkageItem() - 1; ii >= 0; --ii)
						{
							LinkageItem linkItem = this.GetLinkageItem(ii);
							if (linkItem != null && linkItem.Name.StartsWith("TextLink"))
								this.DeleteLinkageItem(linkItem.Name);
						}
					}

					// n counts the links actually created, so the names from PrmName.get_TextLinks
					// are numbered 0, 1, 2 in segment order, skipping segments without a
					// resolvable target. Example: segments targeting 12, nothing, 40 get the names
					// for n = 0 and n = 1.
					int n = 0;
					for (int i = 0; i < textAry.Count; i++)
					{
						// 連携先の図形を取得する
						DbEntity linkTarget = null;
						// A segment with an empty entity ID keeps linkTarget null. In the rebuild
						// branch that means no linkage item is added and its link-name field keeps
						// whatever DivStringFormat produced.
						if (string.IsNullOrEmpty(entityIDAry[i]) == false)
							linkTarget = this.FindEntity(StringConvert.ToUInt32(entityIDAry[i]));

						// 連携を行う場合
						if (stopLinkUpdate == false)
						{
							if (linkTarget != null)
							{
								// The segment's link-name field is overwritten with the new name,
								// so the rejoined format refers to the linkage item added on the
								// next line, and UpdateString and NotifyDeletedLinkage can find
								// the segment by that name later.
								string linkName = PrmName.get_TextLinks(n);
								textAry[i] = linkName;
								this.AddLinkageItem(linkName, linkTarget, null, null);

								++n;

							}
						}
						// 連携を行わない場合
						else
						{
							// Without a rebuild, the segment adopts the name of an existing
							// TextLink item with the same target ID. The loop runs from the last
							// item to the first and overwrites on each match, so when several
							// match, the lowest index wins.
							for (int ii = this.CountLinkageItem() - 1; ii >= 0; --ii)
							{
								LinkageItem linkItem = this.GetLinkageItem(ii);
								if (linkItem != null && linkItem.Name.StartsWith("TextLink") && linkItem.ID == StringConvert.ToUInt32(entityIDAry[i]))
									textAry[i] = linkItem.Name;
							}
						}

						// IsChangeLinkageValue looks the link up by name and, when the item and
						// its target resolve, recomputes the value from the target's property.
						// Only the value is copied back here, so the name, ID, property and type
						// fields keep what the lines above set.
						string linkageName = textAry[i];
						if (linkageName != null)
						{
							String entityIDStr = entityIDAry[i];
							String propertyIDStr = propertyIDAry[i];
							String parameterTypeStr = parameterTypeAry[i];
							String valueStr = stringAry[i];

							if (this.IsChangeLinkageValue(ref linkageName, ref entityIDStr, ref propertyIDStr, ref parameterTypeStr, ref valueStr))
								stringAry[i] = valueStr;
						}
					}
					// stringFormat keeps the link names and IDs, while the display string below is
					// built from the value column alone; the format is the source, and
					// Setting.String is derived from it.
					stringFormat = StringConvert.JoinStringFormat(textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

					Setting setting = primitive.Setting;
					// ReviceString removes empty ASCII and full-width parenthesis pairs, so a
					// segment whose linked value came out empty leaves no bare brackets. Example:
					// "Line ()" becomes "Line ".
					setting.String = this.ReviceString(StringConvert.JoinStringFormat(stringAry));
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// A new alignment rebuilds the display text, because GetStringFormat reverses the order of
		/// the lead entities for right-side alignments. The primitive's Setting.Position is not
		/// changed here; GetBlinkPartitionTextPrimitive applies the alignment to the drawn copy.
		/// </summary>
		public override Alignment BaseAlignment
		{
			get { return baseAlignment; }
			set
			{
				try
				{
					if (this.BaseAlignment != value)
					{
						this.Backup();

						// 基準位置を設定
						baseAlignment = value;
						// 表示文字を変更
						Setting setting = primitive.Setting;
						// GetDisplayText works from a freshly generated format but doesn't store
						// it; stringFormat keeps its previous order until CreateStringFormat or
						// the StringFormat setter runs.
						setting.String = this.GetDisplayText();
						primitive.Setting = setting;
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Reports whether the stored offset follows the display scale. With that mode on, the
		/// primitive stores the offset multiplied by the surface's TransformScale.
		/// </summary>
		public override Boolean AutoResizeOfOffset
		{
			get { return primitive.OffsetIsScaling; }
			set
			{
				try
				{
					if (this.AutoResizeOfOffset != value)
					{
						this.Backup();
						primitive.OffsetIsScaling = value;
						if (OwnerDrawingSurface != null)
						{
							Double scale = OwnerDrawingSurface.TransformScale;
							// Toggling converts the stored offset between the two conventions.
							// With scale 2 and offset (3,0), turning the mode on stores (6,0) and
							// turning it off divides back to (3,0). A scale of 1 needs no change,
							// and a scale of 0 is skipped to avoid dividing by zero.
							if (scale != 1 && scale != 0)
							{
								if (value == true)
									primitive.Offset *= scale;
								else
									primitive.Offset /= scale;
							}
						}
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Changing the drawing type records a Backup. For User type it then lays the text in the
		/// XY plane while keeping its heading.
		/// </summary>
		public override Text.DrawingType TextType
		{
			get { return primitive.TypeOfText; }
			set
			{
				try
				{
					if (this.TextType != value)
					{
						this.Backup();
						primitive.TypeOfText = value;

						// ユーザー指定の場合、XY平面方向に正立させる
						Text prm = primitive;
						if (prm.TypeOfText == Text.DrawingType.User)
						{
							// The XY heading is captured before the vectors are reset, because
							// resetting Vector to XVector would lose it; the normal and vector are
							// then rotated by that angle about Z.
							Double angle = prm.Vector.AngleXY();
							prm.Normal = Point.ZVector;
							prm.Vector = Point.XVector;
							primitive.Normal.RotateZ(angle);
							primitive.Vector.RotateZ(angle);
						}
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Paper mode is encoded as StandardScale 0, so this property is derived and has no field
		/// of its own.
		/// </summary>
		public override Boolean ScaleModePaper
		{
			get { return StandardScale == 0 ? true : false; }
			set
			{
				try
				{
					if (this.ScaleModePaper != value)
					{
						this.Backup();

						Viewport viewport = this.CurrentViewport;

						// Turning paper mode off picks StandardScale = 1 / TransformScale of the
						// current viewport, for example 0.01 gives 100; with no viewport it falls
						// back to 1. The StandardScale setter then rescales the font to match.
						if (value == true)
							StandardScale = 0;
						else if (viewport != null)
							StandardScale = 1 / viewport.TransformScale;
						else
							StandardScale = 1;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Returns 1 whenever the Setting isn't scaling, whatever primitive.StandardScale holds;
		/// only a scaling Setting exposes the stored value, which is 0 in paper mode.
		/// </summary>
		public override Double StandardScale
		{
			get
			{
				try
				{
					Setting oldsetting = primitive.Setting;
					if (!oldsetting.Scaling)
						return 1;

					return primitive.StandardScale;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			// Changing the scale resizes the font Setting, the edge-mark size and the decoration
			// size, so that the text keeps its drawn size under the new scale. It returns early
			// only when the Setting is already scaling and the value is equal.
			set
			{
				try
				{
					Setting oldsetting = primitive.Setting;
					if (oldsetting.Scaling == true &&
						primitive.StandardScale == value)
						return;

					this.Backup();

					Viewport viewport = this.CurrentViewport;

					Setting setting = primitive.Setting;
					// A non-scaling Setting is first switched to scaling. A paper target then
					// scales the font by the viewport's TransformScale. A model target scales the
					// mark and decoration by 1 / (TransformScale * value) and the font by 1 /
					// value. Example: TransformScale 0.01 and value 100 give a viewScale of 1 and
					// a font scale of 0.01.
					if (setting.Scaling == false)
					{
						Setting setting2 = primitive.Setting;
						setting2.Scaling = true;
						primitive.Setting = setting2;

						if (value == 0)
						{
							Setting setting3 = primitive.Setting;
							setting3.Scale(viewport.TransformScale);
							primitive.Setting = setting3;
						}
						else if (viewport != null)
						{
							Double viewScale = 1 / (viewport.TransformScale * value);

							ValleLia.Drawing.EdgeMark.Size size = primitive.MarkSize;
							size.Scale((float)viewScale);
							primitive.MarkSize = size;

							Text primitiveText = primitive;
							primitiveText.DecorationSize *= viewScale;

							Setting setting4 = primitive.Setting;
							setting4.Scale(1 / value);
							primitive.Setting = setting4;
						}
					}
					else if (this.StandardScale != 0 && viewport != null)
					{
						Double viewScale;
						// Going to paper, the factor is TransformScale * oldScale; otherwise it is
						// oldScale / newScale. Example: from 100 to 50 the factor is 2, so the
						// font, the mark and the decoration all double; from 100 to paper with
						// TransformScale 0.01 the factor is 1.
						if (value == 0)
							viewScale = viewport.TransformScale * StandardScale;
						else
							viewScale = StandardScale / value;

						Setting setting5 = primitive.Setting;
						setting5.Scale(viewScale);
						primitive.Setting = setting5;

						ValleLia.Drawing.EdgeMark.Size size = primitive.MarkSize;
						size.Scale((float)viewScale);
						primitive.MarkSize = size;

						Text primitiveText = primitive;
						primitiveText.DecorationSize *= viewScale;
					}

					// The new value is stored after the rescale, because the branches above read
					// the old value through this.StandardScale.
					primitive.StandardScale = value;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// The font properties from here down to VerticalMargin share one shape: compare with the
		/// current value, call Backup, then copy the Setting out, change one field and assign it
		/// back.
		/// </summary>
		public override String FontName
		{
			get
			{
				try
				{
					return primitive.Setting.FamilyName;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.FontName == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.FamilyName = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Boolean Italic
		{
			get
			{
				try
				{
					return primitive.Setting.Italic;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.Italic == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.Italic = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Boolean Bold
		{
			get
			{
				try
				{
					return primitive.Setting.Bold;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.Bold == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.Bold = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Character size in Setting.Size. CheckParameters rejects values of 0 or less.
		/// </summary>
		public override Double Size
		{
			get
			{
				try
				{
					return primitive.Setting.Size;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.Size == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.Size = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// FontRatio is Setting.Magnification. GetParameter reports it times 100 and SetParameter
		/// divides by 100, so 120 means 1.2. The circle fitting resets magnification to this value
		/// before shrinking it.
		/// </summary>
		public override Double FontRatio
		{
			get
			{
				try
				{
					return primitive.Setting.Magnification;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.FontRatio == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.Magnification = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Double CharVacancy
		{
			get
			{
				try
				{
					return primitive.Setting.Space;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.CharVacancy == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.Space = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Double LineVacancy
		{
			get
			{
				try
				{
					return primitive.Setting.LineSpace;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.LineVacancy == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.LineSpace = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Double HorizontalMargin
		{
			get
			{
				try
				{
					return primitive.Setting.LeftRightMargin;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.HorizontalMargin == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.LeftRightMargin = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		public override Double VerticalMargin
		{
			get
			{
				try
				{
					return primitive.Setting.TopBottomMargin;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.VerticalMargin == value)
						return;

					this.Backup();
					Setting setting = primitive.Setting;
					setting.TopBottomMargin = value;
					primitive.Setting = setting;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// The angle is the XY-plane heading of the text's Vector.
		/// </summary>
		public override Double Angle
		{
			get
			{
				try
				{
					return primitive.Vector.AngleXY();
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.Angle == value)
						return;

					this.Backup();

					// ユーザー指定の場合、XY平面方向の角度を基準に回転させる
					if (this.TextType == Text.DrawingType.User)
					{
						// For User type the vector is rebuilt from the X axis rotated by the
						// target angle, so any tilt out of the XY plane is dropped.
						Point xVec = Point.XVector;
						xVec.RotateZ(value);
						primitive.Vector = xVec;
					}
					// 上記以外の場合、現在の角度との差分だけ回転させる
					else
					{
						// Otherwise vector and normal are both rotated about Z by the difference.
						// Going from 30 to 45 rotates each by 15, which keeps any tilt out of the
						// XY plane.
						Double offsetAngle = value - this.Angle;
						primitive.Vector.RotateZ(offsetAngle);
						primitive.Normal.RotateZ(offsetAngle);
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Extra rotation applied by GetDispVector and, negated, by the column text rotation.
		/// </summary>
		public override Double OffsetAngle
		{
			get
			{
				return offsetAngle;
			}
			set
			{
				// The value is normalized by Angle.Revise before the comparison, so two inputs
				// that revise to the same angle don't trigger Backup.
				value = ValleLia.Math.Angle.Revise(value);
				if (this.OffsetAngle == value)
					return;

				this.Backup();
				offsetAngle = value;
			}
		}

		/// <summary>
		/// Besides the primitive's own use of it, CreateCuttingSpacesForExport2D returns null
		/// unless this is set, so only backgrounded labels cut space in a 2D export.
		/// </summary>
		public override Boolean Background
		{
			get { return primitive.Background; }
			set
			{
				try
				{
					if (this.Background != value)
					{
						this.Backup();
						primitive.Background = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Provisional flag. It changes how the label is drawn, printed and treated by
		/// IsRouteCreateTentative, not its geometry.
		/// </summary>
		public override Boolean Tentative
		{
			get { return tentative; }
			set
			{
				try
				{
					if (this.Tentative != value)
					{
						this.Backup();
						tentative = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// The getter reads primitive.BasePoint, while the setter writes primitive.Point.
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				try
				{
					return primitive.BasePoint;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
			set
			{
				try
				{
					if (this.BasePoint == value)
						return;

					this.Backup();
					primitive.Point = value;
					// After moving, UpdateString(null) re-evaluates every linked segment, since a
					// null or empty name matches all segments, so values that depend on position
					// are refreshed.
					this.UpdateString(null);
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Offset of the drawn text from the base point, stored on the primitive.
		/// </summary>
		public override Point Offset
		{
			get { return primitive.Offset; }
			set
			{
				try
				{
					if (this.Offset == value)
						return;

					this.Backup();

					// オフセットが表示縮尺に従う場合には、オフセットを縮尺に応じて再計算

					IDrawingSurface drawingSurface = OwnerDrawingSurface;
					// When AutoResizeOfOffset is on and the entity has an owner surface, the input
					// is multiplied by TransformScale before it is stored, the same convention the
					// AutoResizeOfOffset setter uses.
					if (AutoResizeOfOffset && drawingSurface != null)
						value *= drawingSurface.TransformScale;

					primitive.Offset = value;
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Returns the field itself rather than a copy, so a caller sees later changes; it may be
		/// null.
		/// </summary>
		public override List<UInt32> LeadLineEntIDs
		{
			get { return leadLineEntIDs; }
		}

		/// <summary>
		/// Template the display format is generated from.
		/// </summary>
		public override String OriginFormat
		{
			get { return originFormat; }
			set
			{
				try
				{
					if (this.OriginFormat == value)
						return;

					this.Backup();
					originFormat = value;
					// Setting the template immediately regenerates StringFormat through
					// CreateStringFormat. That rebuilds the TextLink items and, when the format
					// changes, clears the cell offsets.
					this.CreateStringFormat();
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Read by GetDispVector, which reverses the display vector when this is set.
		/// </summary>
		public override Boolean ReversePosition
		{
			get { return reversePosition; }
			set
			{
				try
				{
					if (this.ReversePosition != value)
					{
						this.Backup();
						reversePosition = value;
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Read by SetBasePointNoTextMove and IsRouteCreateTentative.
		/// </summary>
		public override Boolean TextPositionLocked
		{
			get { return textPositionLocked; }
			set
			{
				try
				{
					if (this.textPositionLocked != value)
					{
						this.Backup();
						textPositionLocked = value;
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Always reports EntityType; assignments are ignored.
		/// </summary>
		public override String EntityTypeName
		{
			get { return this.EntityType; }
			set
			{
			}
		}

		/// <summary>
		/// Changing the type doesn't adjust the spacing itself; SetParameter follows it with
		/// UpdateExtendedDecorationSpace.
		/// </summary>
		public ExtendedDecorationTypeForBlinkPartition ExtendedDecorationForBlinkPartition
		{
			get { return extendedDecorationForBlinkPartition; }
			set
			{
				try
				{
					if (this.ExtendedDecorationForBlinkPartition != value)
					{
						this.Backup();
						extendedDecorationForBlinkPartition = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Alias of ExtendedDecorationSizeW: both read and write extendedDecorationSizeW, which
		/// circle decorations use as the diameter.
		/// </summary>
		public override Double ExtendedDecorationSize
		{
			get { return extendedDecorationSizeW; }
			set
			{
				try
				{
					if (this.ExtendedDecorationSizeW != value)
					{
						this.Backup();
						extendedDecorationSizeW = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Frame width for bracket and plain types, and the diameter for circles.
		/// </summary>
		public override Double ExtendedDecorationSizeW
		{
			get { return extendedDecorationSizeW; }
			set
			{
				try
				{
					if (this.ExtendedDecorationSizeW != value)
					{
						this.Backup();
						extendedDecorationSizeW = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Frame height; only non-circle types use it, in GetDisplayExtendedDecorationRectangle and
		/// UpdateExtendedDecorationSpace.
		/// </summary>
		public override Double ExtendedDecorationSizeH
		{
			get { return extendedDecorationSizeH; }
			set
			{
				try
				{
					if (this.ExtendedDecorationSizeH != value)
					{
						this.Backup();
						extendedDecorationSizeH = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Ring gap and fitting margin. The setter stores any value; the sixth-of-size limit is
		/// applied only when UpdateExtendedDecorationSpace is called.
		/// </summary>
		public override Double ExtendedDecorationSpace
		{
			get { return extendedDecorationSpace; }
			set
			{
				try
				{
					if (this.ExtendedDecorationSpace != value)
					{
						this.Backup();
						extendedDecorationSpace = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Switches between single text and grid layout.
		/// </summary>
		public Boolean ColumnDisplay
		{
			get { return columnDisplay; }
			set
			{
				try
				{
					if (this.ColumnDisplay != value)
					{
						this.Backup();
						columnDisplay = value;
						// Turning column display off discards the stored cell offsets; turning it
						// on keeps any that exist, and the next layout creates a zeroed shared
						// entry if none exist.
						if (columnDisplay == false && blinkPartitionOffsets != null)
							blinkPartitionOffsets.Clear();
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Column count for the grid.
		/// </summary>
		public Int32 ColumnNumber
		{
			// Clamped to at least 1, and the setter compares against this clamped value. Example:
			// stored 2, assign 0: 0 is stored and the getter reports 1.
			get { return System.Math.Max(1, columnNumber); }
			set
			{
				try
				{
					if (this.ColumnNumber != value)
					{
						this.Backup();
						columnNumber = value;
						// Changing the column count discards the stored cell offsets.
						if (blinkPartitionOffsets != null)
							blinkPartitionOffsets.Clear();
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Switches the grid fill order.
		/// </summary>
		public Boolean IsBlinkPartitionReverse
		{
			get { return isBlinkPartitionReverse; }
			set
			{
				try
				{
					if (this.IsBlinkPartitionReverse != value)
					{
						this.Backup();
						isBlinkPartitionReverse = value;
						if (blinkPartitionOffsets != null)
							blinkPartitionOffsets.Clear();
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Unlike the other column options, changing this keeps the cell offsets.
		/// </summary>
		public Boolean KeepTextVector
		{
			get { return keepTextVector; }
			set
			{
				try
				{
					if (this.KeepTextVector != value)
					{
						this.Backup();
						keepTextVector = value;
					}
				}
				finally
				{
				}
			}
		}

		/// <summary>
		/// Builds the base-point tracker. The layout ID, viewport ID, tracker name, base point and
		/// picked point go into a pipe-separated info string that is passed with the command name
		/// to CreateBasicTracker; a null basic tracker returns null.
		/// </summary>
		protected override Tracker CreateModifyRouteInfomationTracker(IDrawingSurface drawingSurface, String name, Point BasePoint, Point point, Point displayPoint)
		{
			// 編集情報
			String trackerInfo = string.Format(
				"TrackerInfo|{0}|{1}|{2}|{3}|{4}",
				drawingSurface.LayoutID,
				drawingSurface.ViewportID,
				name,
				BasePoint,
				point);

			// The command name and the info string travel with the tracker.
			Tracker tracker = CreateBasicTracker(drawingSurface, displayPoint, "Cmd.Facility.RouteInfomationModifyPoint", trackerInfo);
			if (tracker == null)
				return null;

			// Blue marker, ModifyPoint cursor and Normal mode.
			tracker.ClientColorNo = SystemColorNo.Blue;
			tracker.CursorName = "ModifyPoint";
			tracker.Mode = TrackerMode.Normal;

			return tracker;
		}

		////////////////////////////////////////////////////////////////////////////////
		// IDrawable の実装
		////////////////////////////////////////////////////////////////////////////////

		protected PrimitiveList GetPrimitiveList(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, Boolean noSymbolOffset)
		{
			// Builds the drawable primitives for one surface. A tentative label on a print surface
			// or in Output_Shading_Pather mode yields an empty list; so does a label with no lead
			// entities. Otherwise the list holds a reoriented copy of the primitive, plus a
			// decoration or the column cells.
			PrimitiveList list = new PrimitiveList();
			// The empty branch is what leaves tentative labels out of printed and shading-path
			// output.
			if (Tentative == true && drawingSurface != null &&
				(drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Output_Shading_Pather ||
				drawingSurface.Type == DrawingSurfaceType.Print))
			{
			}
			else
			{
				// A label with no lead entities draws nothing; AddLeadLineEntity is what makes it
				// visible.
				if (leadLineEntIDs != null && leadLineEntIDs.Count > 0)
				{
					Point offset = Offset;
					Point basePoint = BasePoint + offset;
					Point normal = Point.ZVector;
					if (drawingSurface != null)
					{
						Matrix matrix = drawingSurface.TransformMatrix;
						basePoint *= matrix;
						matrix = drawingSurface.TransformReverseMatrix;
						normal *= matrix;

						if (drawingSurface.Type == DrawingSurfaceType.Shading3D)
						{
							normal = Normal;
						}
					}

					// Vector and normal come from GetDispVector, so the copy reads upright on this
					// surface. With no surface, the stored vectors are used.
					Point vector = this.Vector;
					Point normal2 = this.Normal;
					if (drawingSurface != null)
					{
						this.GetDispVector(drawingSurface, ref vector, ref normal2);
					}

					// まず表示用テキストを作成
					Text dispText = new Text();
					// The drawn text is a copy, so the per-surface orientation never changes the
					// stored primitive. HaveLine is switched off on the copy only.
					dispText.Copy(primitive);
					dispText.Vector = vector;
					dispText.Normal = normal2;
					dispText.HaveLine = false;

					// The column path is taken only when ColumnDisplay is on; it still falls back
					// to the single path when the string has no comma.
					if (this.ColumnDisplay)
						this.CreateBlinkPartitionTextForColumnDisplay(dispText, list, drawingSurface, createSettings, noSymbolOffset);
					else
					{
						// 基本図形による情報を表示
						dispText = this.GetBlinkPartitionTextPrimitive(dispText, drawingSurface, createSettings);

						// 装飾図形を作成
						this.CreateExtendedDecorationForBlinkPartition(list, drawingSurface, createSettings);

						// 文字図形を作成
						list.Add(dispText);
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Drawing entry point: no shading settings, and cell offsets are applied and created as
		/// needed.
		/// </summary>
		public override PrimitiveList GetPrimitiveList(IDrawingSurface drawingSurface)
		{
			return this.GetPrimitiveList(drawingSurface, null, false);
		}

		/// <summary>
		/// ブリンク区画の情報を囲う装飾図形の矩形を取得する
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="createSettings"></param>
		/// <returns></returns>
		protected override Rectangle GetDisplayExtendedDecorationRectangle(IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			// Computes the decoration frame in model units. It is centered on the anchor (point
			// plus offset) and, for edge alignments, shifted by half its size so that its matching
			// edge or corner sits on the anchor.
			Rectangle rec = new Rectangle();
			rec.Vector = Vector;
			rec.Normal = Normal;
			// The frame takes the same display orientation as the text, so it is drawn on the same
			// side and turned the same way.
			if (drawingSurface != null)
				this.GetDispVector(drawingSurface, ref rec.Vector, ref rec.Normal);

			// 表示倍率を取得
			Double baseScale = 1;
			// Paper mode turns paper sizes into model sizes by dividing by the surface scale, or
			// by the CG base scale on shading surfaces; model mode multiplies by StandardScale.
			// Example: size 6 at TransformScale 0.01 in paper mode gives a 600-unit frame, and
			// StandardScale 50 in model mode gives 300.
			if (this.ScaleModePaper == true && drawingSurface != null)
			{
				if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
				{
					if (drawingSurface.TransformScale != 0)
						baseScale = 1 / drawingSurface.TransformScale;
				}
				else
				{
					ShadingDrawingSurface shadingDrawingSurface = drawingSurface as ShadingDrawingSurface;
					if (shadingDrawingSurface != null)
					{
						Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
						if (baseScaleOfCG != 0)
							baseScale = 1 / baseScaleOfCG;
					}
				}
			}
			else
				baseScale = this.StandardScale;

			// 囲み線の大きさを設定
			// 円形の囲み線であれば、直径を縦横に設定
			if (IsCircleExtendedDecorationTypeForBlinkPartition())
			{
				// A circle uses the width for both sides, so the frame is square and its height
				// equals the diameter.
				rec.Width = ExtendedDecorationSize * baseScale;
				rec.Height = ExtendedDecorationSize * baseScale;
			}
			// それ以外であれば、設定された横幅と高さを設定
			else
			{
				rec.Width = ExtendedDecorationSizeW * baseScale;
				rec.Height = ExtendedDecorationSizeH * baseScale;
			}

			// 文字と囲み線の中央を一致させる
			Point point = primitive.Point + Offset;
			// The anchor is the primitive's point plus Offset, the same place the text is drawn.
			rec.Center = point;

			// The parts are split on ASCII commas only; the full-width separator that
			// GetStringFormat may insert doesn't split.
			String[] splitText = primitive.Setting.String.Split(new char[] { ',' });

			// In column display with two or more parts, the frame stays centered; the column
			// layout positions each cell itself.
			if (ColumnDisplay && splitText.Length >= 2)
			{
			}
			else
			{
				// 囲み線の基準位置の横軸側は文字基準位置の横軸側と常に一致させる
				if (this.BaseAlignment == Alignment.LeftTop ||
					this.BaseAlignment == Alignment.Left ||
					this.BaseAlignment == Alignment.LeftBottom)
				{
					// Left-side alignments move the center half a width along the vector, and the
					// right-side alignments move it back. With width 6, LeftTop moves +3 along
					// Vector and -3 along YVector, which puts the frame's left-top corner on the
					// anchor.
					rec.Center += rec.Vector * rec.Width * 0.5;
				}

				if (this.BaseAlignment == Alignment.RightTop ||
					this.BaseAlignment == Alignment.Right ||
					this.BaseAlignment == Alignment.RightBottom)
				{
					rec.Center -= rec.Vector * rec.Width * 0.5;
				}

				// 囲み線の基準位置の縦軸側は文字基準位置の縦軸側と常に一致させる
				if (this.BaseAlignment == Alignment.LeftTop ||
					this.BaseAlignment == Alignment.Top ||
					this.BaseAlignment == Alignment.RightTop)
				{
					// The vertical shift mirrors the horizontal one: top alignments move the
					// center against YVector and bottom alignments along it, by half the height.
					rec.Center -= rec.YVector * rec.Height * 0.5;
				}

				if (this.BaseAlignment == Alignment.LeftBottom ||
					this.BaseAlignment == Alignment.Bottom ||
					this.BaseAlignment == Alignment.RightBottom)
				{
					rec.Center += rec.YVector * rec.Height * 0.5;
				}
			}

			GC.KeepAlive(this);
			return rec;
		}

		/// <summary>
		/// 情報の表示用となる文字図形を取得する
		/// </summary>
		/// <param name="sourceText"></param>
		/// <returns></returns>
		protected override Text GetBlinkPartitionTextPrimitive(Text sourceText, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			// 結果として返す文字図形のクローン
			Text dispText = sourceText.Clone() as Text;

			// For circles, the text is centered in the frame and shrunk until its height fits the
			// circle's chord. Other types keep their size and get a bracket pair and the base
			// alignment.
			if (IsCircleExtendedDecorationTypeForBlinkPartition())
			{
				// 囲み線の作成
				Rectangle rec = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings);

				// 囲み線の枠内に収める文字の取得
				// 文字を収める囲み線の幅には余白が含まれるため、最低でも幅の取得と
				// 余白も考慮しながら文字の拡大率の調整を行う。
				Setting setting = dispText.Setting;
				// Spacing and margins are zeroed and the magnification reset to FontRatio before
				// GetEdge, so the measurement is the bare glyph extent at full size.
				setting.LineSpace = 0;
				setting.LeftRightMargin = 0;
				setting.TopBottomMargin = 0;
				setting.Magnification = this.FontRatio;
				setting.Space = 0;
				setting.Position = Alignment.Center;
				dispText.Setting = setting;
				Point[] priEdge = dispText.GetEdge(drawingSurface);
				Double width = priEdge[1].Distance(priEdge[2]);
				Double height = priEdge[0].Distance(priEdge[1]);

				// The frame width is the fallback allowance when the type matches neither circle
				// case.
				Double expectationWidth = rec.Width;
				Double baseScale = 1;
				// On shading surfaces this scale comes from createSettings.Scale, while the frame
				// used BaseScaleOfCG; both come from the same document scale when called from
				// CreateShadingEntity.
				if (this.ScaleModePaper == true && drawingSurface != null)
				{
					if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
					{
						if (drawingSurface.TransformScale != 0)
							baseScale = 1 / drawingSurface.TransformScale;
					}
					else if (createSettings != null)
					{
						Double scale = createSettings.Scale;
						if (scale != 0)
							baseScale = 1 / scale;
					}
				}
				else
					baseScale = this.StandardScale;
				Double minimumSpace = this.extendedDecorationSpace * baseScale;
				switch (this.ExtendedDecorationForBlinkPartition)
				{
					// Chord of the circle at half the text's extent from the center line. Diameter
					// 6 (radius 3) and extent 4 give 2 * sqrt(9 - 4) ≈ 4.47; an extent as wide as
					// the circle gives 0.
					case ExtendedDecorationTypeForBlinkPartition.Circle1:
						{
							// 囲み線の直径から文字の幅を求める
							Double radius = (this.ExtendedDecorationSize * baseScale * 0.5);
							Double width2 = width * 0.5;
							if (radius > width2)
								expectationWidth = System.Math.Sqrt(radius * radius - width2 * width2) * 2;
							else
								expectationWidth = 0;
						}
						break;

					// Same chord, inside the inner ring: the radius is reduced by the spacing
					// first, so 3 - 0.5 = 2.5 and extent 4 give 2 * sqrt(6.25 - 4) = 3.0.
					case ExtendedDecorationTypeForBlinkPartition.Circle2:
						{
							// 円囲みの枠線の余白から文字の幅を求める
							Double radius = (this.ExtendedDecorationSize * baseScale * 0.5) - minimumSpace;
							Double width2 = width * 0.5;
							if (radius > width2)
								expectationWidth = System.Math.Sqrt(radius * radius - width2 * width2) * 2;
							else
								expectationWidth = 0;
						}
						break;
				}


				// 文字を枠内に収める
				if (height > expectationWidth)
				{
					// Magnification is only ever reduced, in proportion: height 5 against an
					// allowance of 3.0 multiplies it by 0.6. Results below 0.2 are raised to 0.2.
					Double magnification = setting.Magnification * (expectationWidth / height);
					setting.Magnification = magnification;
					if (magnification < 0.2)
						setting.Magnification = 0.2;
				}

				// The offset moves the text's point to the frame center, so the frame's alignment
				// shift carries the text with it and both stay concentric.
				Point offset = rec.Center - dispText.Point;
				dispText.Offset = offset;
				dispText.Setting = setting;
			}
			else
			{
				// 通常の括弧
				Setting setting = dispText.Setting;
				// Non-circle types: the bracket pair is added around the whole string, including
				// any commas, and the copy takes BaseAlignment as its position.
				switch (this.ExtendedDecorationForBlinkPartition)
				{
					case ExtendedDecorationTypeForBlinkPartition.None:
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis1:
						setting.String = "[" + setting.String + "]";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis2:
						setting.String = "「" + setting.String + "」";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis3:
						setting.String = "【" + setting.String + "】";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis4:
						setting.String = "（" + setting.String + "）";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis5:
						setting.String = "〈" + setting.String + "〉";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis6:
						setting.String = "≪" + setting.String + "≫";
						break;
				}

				// The stored primitive keeps Center; only the drawn copy gets the alignment.
				setting.Position = this.BaseAlignment;
				dispText.Setting = setting;
			}
			GC.KeepAlive(this);
			return dispText;
		}

		/// <summary>
		/// ブリンク区画の情報の装飾図形を生成する
		/// </summary>
		/// <param name="primitiveList"></param>
		/// <param name="drawingSurface"></param>
		protected override void CreateExtendedDecorationForBlinkPartition(PrimitiveList primitiveList, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
		{
			// Circle types add one ring (Circle1) or an outer and an inner ring (Circle2). Other
			// types add nothing here, because their brackets are part of the string.
			if (IsCircleExtendedDecorationTypeForBlinkPartition())
			{
				// 囲み線を取得
				Rectangle rec = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings);
				// A frame of near-zero width or height produces no rings, so a zero size doesn't
				// draw a degenerate circle.
				if (Calc.IsNearZero(rec.Width) == false && Calc.IsNearZero(rec.Height) == false)
				{
					// The same paper-or-model scale as the frame, needed here only to size the
					// Circle2 gap.
					Double baseScale = 1;
					if (this.ScaleModePaper == true && drawingSurface != null)
					{
						if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
						{
							if (drawingSurface.TransformScale != 0)
								baseScale = 1 / drawingSurface.TransformScale;
						}
						else
						{
							ShadingDrawingSurface shadingDrawingSurface = drawingSurface as ShadingDrawingSurface;
							if (shadingDrawingSurface != null)
							{
								Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
								if (baseScaleOfCG != 0)
									baseScale = 1 / baseScaleOfCG;
							}
						}
					}
					else
						baseScale = this.StandardScale;

					// 円形の囲み線を作成
					if (this.IsCircleExtendedDecorationTypeForBlinkPartition())
					{
						// The outer ring takes the frame's plane and direction, so it turns with
						// the text.
						Circle primitive1 = new Circle();
						primitive1.Shape.Normal = rec.Normal;
						primitive1.Shape.Vector = rec.Vector;
						primitive1.Shape.Center = rec.Center;
						// The radius is half the frame height, which for circles equals half of
						// ExtendedDecorationSize times the scale.
						Double radius = rec.Height * 0.5;
						primitive1.Shape.Radius = radius;
						primitiveList.Add(primitive1);

						// 二重円の場合
						if (this.ExtendedDecorationForBlinkPartition == ExtendedDecorationTypeForBlinkPartition.Circle2)
						{
							// 余白分だけ内側の円図形を作成
							Double minimumSpace = this.extendedDecorationSpace * baseScale;
							Circle primitive2 = new Circle();
							primitive2.Shape.Normal = rec.Normal;
							primitive2.Shape.Vector = rec.Vector;
							primitive2.Shape.Center = rec.Center;
							// The inner radius is the outer radius minus the scaled spacing; Abs
							// keeps it positive when the spacing exceeds the radius.
							primitive2.Shape.Radius = System.Math.Abs(radius - minimumSpace);

							// 囲み線になるように図形生成
							primitiveList.Add(primitive2);
						}
					}


					// 最後に、全ての装飾図形に線属性を適用させる
					foreach (Primitive item in primitiveList)
					{
						// Every primitive in the list passed in takes this entity's pen and CG
						// attributes, including any the caller added beforehand.
						item.SetPenColor(this.PenColor);
						item.SetPenPattern(this.PenPattern);
						item.SetPenWidth(this.PenWidth);
						item.SetCGColor(this.CGColor);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ブリンク区画の表示用文字と装飾図形を作成する（列表示モード）
		/// </summary>
		/// <param name="dispText">文字図形</param>
		/// <param name="primitiveList">作成した図形の格納先</param>
		/// <param name="drawingSurface">描画面オブジェクト</param>
		/// <param name="createSettings">3D画像作成の引数</param>
		/// <param name="noSymbolOffset">シンボル移動を考慮しない場合にはTrue</param>
		/// <returns></returns>
		protected void CreateBlinkPartitionTextForColumnDisplay(Text dispText, PrimitiveList primitiveList, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, Boolean noSymbolOffset)
		{
			// 表示用文字の作成の際には、カンマごとに図形を生成するため、カンマを
			// 基に配列化
			Text textprim = dispText.Clone() as Text;
			// A string without an ASCII comma falls back to the single-text path, even in column
			// mode; two or more parts clear the list and build cells instead.
			String[] splitText = textprim.Setting.String.Split(new char[] { ',' });

			// 列表示モードであっても、表示する文字が複数の区画による文章でない場合には通常の
			// 表示を行う
			if (splitText.Length < 2)
			{
				// 基本図形による情報を表示
				dispText = this.GetBlinkPartitionTextPrimitive(dispText, drawingSurface, createSettings);

				// 装飾図形を作成
				this.CreateExtendedDecorationForBlinkPartition(primitiveList, drawingSurface, createSettings);

				// 文字図形を作成
				primitiveList.Add(dispText);
			}
			else
			{
				// 全体表示モードにおける表示用プリミティブ
				primitiveList.Clear();

				// ブリンク区画の表示文字を基に列表示の文字を作成する
				if (IsCircleExtendedDecorationTypeForBlinkPartition())
					primitiveList.AddRange(this.CreateCircleTextForColumnDisplay(splitText, textprim, drawingSurface, createSettings, noSymbolOffset));
				else
					primitiveList.AddRange(this.CreateParenthesisTextForColumnDisplay(splitText, textprim, drawingSurface, noSymbolOffset));
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// プリミティブの配列を基に、高さと幅が最大値の矩形の境界情報を取得する。
		/// </summary>
		/// <param name="decoratedText"></param>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		protected Box GetMaxRangeText(Primitive[] decoratedText, IDrawingSurface drawingSurface)
		{
			// Unions the bounding boxes of all bracketed parts in the display frame, and then
			// squares the result to its larger side, so every grid cell gets the same pitch.
			// Example: 8 wide and 3 tall becomes 8 by 8. An empty array returns an empty Box.
			Viewport vp = drawingSurface as Viewport;
			Box maxrange = new Box();
			Point vector = this.Vector;
			Point normal = this.Normal;
			if (drawingSurface != null)
				this.GetDispVector(drawingSurface, ref vector, ref normal);

			// The first box seeds the union; the later ones expand it by their edges.
			for (int i = 0; i < decoratedText.Length; i++)
			{
				Box range = decoratedText[i].GetBoundingBox(normal, vector);
				if (i == 0)
					maxrange = range;
				else
					maxrange.ExpandArea(range.GetEdges());
			}

			// 表示倍率が設定されている場合、矩形の幅が文字と合わないため調整する
			if (this.StandardScale == 0)
			{
				// With StandardScale 0 (paper mode), the size is divided by the viewport's Scale,
				// or by BaseScaleOfCG on a shading surface, before squaring.
				if (vp != null)
				{
					maxrange.Width = (1 / vp.Scale) * maxrange.Width;
					maxrange.Height = (1 / vp.Scale) * maxrange.Height;
				}
				else
				{
					ShadingDrawingSurface shadingDrawingSurface = drawingSurface as ShadingDrawingSurface;
					if (shadingDrawingSurface != null)
					{
						Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
						if (baseScaleOfCG != 0)
						{
							maxrange.Width = maxrange.Width * (1 / baseScaleOfCG);
							maxrange.Height = (1 / shadingDrawingSurface.BaseScaleOfCG) * maxrange.Height;
						}
					}
				}
			}

			// 高さと幅を比較し、大きい方に高さと幅を合わせる
			Double width = maxrange.Width;
			Double height = maxrange.Height;

			// Squaring makes the column and row pitch equal.
			if (width < height)
				maxrange.Width = height;
			else
				maxrange.Height = width;

			return maxrange;
		}

		/// <summary>
		/// ブリンク区画の配置基本点を基に、装飾文字を移動する
		/// </summary>
		/// <param name="primitiveList"></param>
		/// <param name="maxColumn">列数</param>
		/// <param name="maxRow">行数</param>
		/// <param name="drawingSurface"></param>
		protected void CorrectPositionByPlacement(PrimitiveList primitiveList, Int32 maxColumn, Int32 maxRow, IDrawingSurface drawingSurface)
		{
			// 全ての図形と配置位置の基本点を囲む矩形を求める
			Point vector = this.Vector;
			// Grows a frame from the anchor over every cell, then moves all cells by one shift
			// vector chosen by BaseAlignment.
			Point normal = this.Normal;
			if (drawingSurface != null)
				this.GetDispVector(drawingSurface, ref vector, ref normal);
			// The frame starts centered on the anchor (base point plus offset), so the anchor is
			// part of the extent.
			Box maxFrame = new Box();
			maxFrame.Vector = vector;
			maxFrame.Normal = normal;
			Point offset = this.Offset;
			Point point = this.BasePoint + offset;
			maxFrame.Center = point;

			// Texts with StandardScale 0 are measured through the surface, and through
			// BaseScaleOfCG on shading surfaces, so their boxes match how they are drawn; the
			// other primitives use their plain bounding box.
			for (int colunit = 0; colunit < primitiveList.Count; colunit++)
			{
				Box colFrame = new Box();
				Text text = primitiveList[colunit] as Text;

				// 倍率が設定されている場合、矩形のサイズが文字と合わないため調整する
				if (text != null && text.StandardScale == 0)
				{
					colFrame = text.GetBoundingBox(drawingSurface);

					ShadingDrawingSurface shadingDrawingSurface = drawingSurface as ShadingDrawingSurface;
					if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Shading3D &&
						shadingDrawingSurface != null)
					{
						Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
						if (baseScaleOfCG != 0)
							colFrame = text.GetBoundingBox(drawingSurface, baseScaleOfCG);
					}
				}
				else
					colFrame = primitiveList[colunit].GetBoundingBox();

				maxFrame.ExpandArea(colFrame.GetEdges());
			}

			// 1区画分の中央へ移動する量を求める
			Point pointV = Point.Empty;
			// Half a cell along each axis moves the first cell from its corner placement to its
			// center.
			Point vecWidth = maxFrame.YVector * (maxFrame.Height / maxRow) * 0.5;
			pointV += vecWidth;

			Point vecHeight = maxFrame.Vector * (maxFrame.Width / maxColumn) * 0.5;
			pointV += vecHeight;

			// 基準位置に応じて、文字が矩形の基準位置側に配置されるように寄せる
			switch (this.BaseAlignment)
			{
				// The vertical share subtracts half the frame height for middle alignments and the
				// full height for top alignments; bottom alignments subtract nothing. Example: a
				// 12 by 8 frame with 2 columns, 2 rows and Center gives 3 along the vector plus 2
				// along YVector, minus 6 and minus 4, so the shift is (-3, -2).
				case Alignment.Left:
				case Alignment.Center:
				case Alignment.Right:
					Point vecMiddle = maxFrame.YVector * maxFrame.Height * 0.5;
					pointV -= vecMiddle;
					break;
				case Alignment.LeftTop:
				case Alignment.Top:
				case Alignment.RightTop:
					Point vecTop = maxFrame.YVector * maxFrame.Height;
					pointV -= vecTop;
					break;
			}
			switch (this.BaseAlignment)
			{
				// The horizontal share subtracts half the width for the centered alignments and
				// the full width for the right ones; left alignments subtract nothing.
				case Alignment.Bottom:
				case Alignment.Center:
				case Alignment.Top:
					Point vecCenter = maxFrame.Vector * maxFrame.Width * 0.5;
					pointV -= vecCenter;
					break;
				case Alignment.RightBottom:
				case Alignment.Right:
				case Alignment.RightTop:
					Point vecRight = maxFrame.Vector * maxFrame.Width;
					pointV -= vecRight;
					break;
			}

			// 全ての図形を移動させる
			for (int colUnit = 0; colUnit < primitiveList.Count; colUnit++)
			{
				// One vector moves every primitive, so the grid keeps its shape and only its
				// placement against the anchor changes.
				primitiveList[colUnit].Move(pointV);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ブリンク区画の配置基本点を基に、装飾文字を移動する
		/// </summary>
		/// <param name="decoratedTexts"></param>
		/// <param name="maxColumn">列数</param>
		/// <param name="maxRow">行数</param>
		/// <param name="drawingSurface"></param>
		protected void CorrectPositionByPlacement(Dictionary<int, List<PrimitiveList>> decoratedTexts, Int32 maxColumn, Int32 maxRow, IDrawingSurface drawingSurface)
		{
			// 全ての囲み線と配置位置の基本点を囲む矩形を求める
			Point vector = this.Vector;
			// Same placement for the circle layout, but the frame grows only over Circle
			// primitives, so the text inside each ring doesn't affect the shift.
			Point normal = this.Normal;
			if (drawingSurface != null)
				this.GetDispVector(drawingSurface, ref vector, ref normal);
			Box maxFrame = new Box();
			maxFrame.Vector = vector;
			maxFrame.Normal = normal;
			Point offset = this.Offset;
			Point point = this.BasePoint + offset;
			maxFrame.Center = point;
			// Each cell key holds two lists, decoration and text, and only the rings in them are
			// measured.
			foreach (Int32 unit in decoratedTexts.Keys)
			{
				List<PrimitiveList> plistList = decoratedTexts[unit];
				for (int row = 0; row < plistList.Count; row++)
				{
					PrimitiveList plist = plistList[row];
					for (int colunit = 0; colunit < plist.Count; colunit++)
					{
						Circle text = plist[colunit] as Circle;
						if (text != null)
						{
							Box colFrame = text.GetBoundingBox();
							maxFrame.ExpandArea(colFrame.GetEdges());
						}
					}
				}
			}

			// 1区画分の中央へ移動する量を求める
			Point pointV = Point.Empty;
			// From here the shift is computed exactly as in the list overload, and then applied to
			// every primitive of every cell.
			Point vecWidth = maxFrame.YVector * (maxFrame.Height / maxRow) * 0.5;
			pointV += vecWidth;

			Point vecHeight = maxFrame.Vector * (maxFrame.Width / maxColumn) * 0.5;
			pointV += vecHeight;

			// 基準位置に応じて、文字が矩形の基準位置側に配置されるように寄せる
			switch (this.BaseAlignment)
			{
				case Alignment.Left:
				case Alignment.Center:
				case Alignment.Right:
					Point vecMiddle = maxFrame.YVector * maxFrame.Height * 0.5;
					pointV -= vecMiddle;
					break;
				case Alignment.LeftTop:
				case Alignment.Top:
				case Alignment.RightTop:
					Point vecTop = maxFrame.YVector * maxFrame.Height;
					pointV -= vecTop;
					break;
			}
			switch (this.BaseAlignment)
			{
				case Alignment.Bottom:
				case Alignment.Center:
				case Alignment.Top:
					Point vecCenter = maxFrame.Vector * maxFrame.Width * 0.5;
					pointV -= vecCenter;
					break;
				case Alignment.RightBottom:
				case Alignment.Right:
				case Alignment.RightTop:
					Point vecRight = maxFrame.Vector * maxFrame.Width;
					pointV -= vecRight;
					break;
			}

            // 全ての図形を移動させる
            foreach (Int32 unit in decoratedTexts.Keys)
            {
                List<PrimitiveList> plistList = decoratedTexts[unit];
                for (int row = 0; row < plistList.Count; row++)
                {
                    PrimitiveList plist = plistList[row];
                    for (int colunit = 0; colunit < plist.Count; colunit++)
                    {
						plist[colunit].Move(pointV);
					}
                }
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 円囲み表示による列表示の文字生成
		/// </summary>
		/// <param name="textAry"></param>
		/// <param name="textprim"></param>
		/// <param name="drawingSurface"></param>
		/// <param name="createSettings"></param>
		/// <param name="noSymbolOffset"></param>
		/// <returns></returns>
		protected PrimitiveList CreateCircleTextForColumnDisplay(String[] textAry, Text textprim, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, Boolean noSymbolOffset)
		{
			// 区画ごとの囲み線と文字図形
			Dictionary<int, List<PrimitiveList>> decoratedTexts = new Dictionary<int, List<PrimitiveList>>();

			// The viewport, when there is one, supplies the measuring plane, the rotation normal
			// and the key for the cell offsets.
			Viewport viewport = drawingSurface as Viewport;

			// 囲み線の作成と、囲み線全体の範囲の取得
			PrimitiveList decorationlist = new PrimitiveList();
			// One decoration set is built once and cloned into every cell. The union of its boxes
			// (decoratedTextMax) becomes the grid pitch.
			this.CreateExtendedDecorationForBlinkPartition(decorationlist, drawingSurface, createSettings);
			Box decoratedTextMax = new Box();
			// Boxes are measured in the viewport's plane when drawing to a viewport, and in the
			// default frame otherwise.
			foreach (Primitive item in decorationlist)
			{
				Box range = new Box();
				if (viewport != null)
				{
					Point normal = viewport.Normal;
					Point vec = viewport.Vector;
					range = item.GetBoundingBox(normal, vec);
				}
				else
					range = item.GetBoundingBox();

				if (decoratedTextMax.IsEmpty())
					decoratedTextMax = range;
				else
					decoratedTextMax.ExpandArea(range.GetEdges());
			}

			// The frame rectangle supplies the center that every cell's text is offset to before
			// the grid move, so all cells start concentric with the single decoration.
			Rectangle decoratedTextMax2 = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings);

			// 表示用の文字を枠内に収めるための処理（倍率の取得と文字数に応じた倍率の設定）
			Setting setting = textprim.Setting;
			// The template's spacing and margins are zeroed once, outside the loop; the string and
			// the magnification are set anew for each part.
			setting.LineSpace = 0;
			setting.LeftRightMargin = 0;
			setting.TopBottomMargin = 0;
			setting.Magnification = this.FontRatio;
			setting.Space = 0;
			setting.Position = Alignment.Center;

			// Set only for 3D shading surfaces; it later divides the measured extent and sets the
			// paper scale.
			ShadingDrawingSurface shadingDrawingSurface = null;
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Shading3D)
				shadingDrawingSurface = drawingSurface as ShadingDrawingSurface;

			// textIndex keys the cells 0, 1, 2 in part order; the placement loops walk these keys
			// in that order.
			int textIndex = 0;
			if (textAry.Length > 0)
			{
				for (int i = 0; i < textAry.Length; i++)
				{
					// Each part is measured at full FontRatio and fitted into the ring by the same
					// chord rule as the single-text path.
					Double expectationWidth = decoratedTextMax2.Width;
					List<PrimitiveList> plists = new List<PrimitiveList>();
					setting.String = textAry[i];
					setting.Magnification = this.FontRatio;
					textprim.Setting = setting;
					Point[] priEdge = textprim.GetEdge(drawingSurface);
					Double width = priEdge[1].Distance(priEdge[2]);
					Double height = priEdge[0].Distance(priEdge[1]);

					// The half-chord input is the measured extent, divided by BaseScaleOfCG on
					// shading surfaces so that it is in the same units as the scaled ring.
					Double expectationHeight = width;
					if (shadingDrawingSurface != null)
					{
						Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
						if (baseScaleOfCG != 0)
							expectationHeight = (1 / baseScaleOfCG) * width;
					}

					// Paper-or-model scale for this cell's ring size, computed as in the frame
					// method.
					Double baseScale = 1;
					if (this.ScaleModePaper == true && drawingSurface != null)
					{
						if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
						{
							if (drawingSurface.TransformScale != 0)
								baseScale = 1 / drawingSurface.TransformScale;
						}
						else if (shadingDrawingSurface != null)
						{
							Double baseScaleOfCG = shadingDrawingSurface.BaseScaleOfCG;
							if (baseScaleOfCG != 0)
								baseScale = 1 / baseScaleOfCG;
						}
					}
					else
						baseScale = this.StandardScale;
					Double minimumSpace = this.extendedDecorationSpace * baseScale;
					switch (this.ExtendedDecorationForBlinkPartition)
					{
						// Chord at half the part's extent, as in GetBlinkPartitionTextPrimitive;
						// for example radius 3 and extent 4 give about 4.47.
						case ExtendedDecorationTypeForBlinkPartition.Circle1:
							{
								// 囲み線の直径から文字の幅を求める
								Double radius = (this.ExtendedDecorationSize * baseScale * 0.5);
								Double width2 = expectationHeight * 0.5;
								if (radius > width2)
									expectationWidth = System.Math.Sqrt(radius * radius - width2 * width2) * 2;
								else
									expectationWidth = 0;
							}
							break;

						// Inner-ring chord: the radius is reduced by the spacing, so 2.5 and
						// extent 4 give 3.0.
						case ExtendedDecorationTypeForBlinkPartition.Circle2:
							{
								// 円囲みの枠線の余白から文字の幅を求める
								Double radius = (this.ExtendedDecorationSize * baseScale * 0.5) - minimumSpace;
								Double width2 = expectationHeight * 0.5;
								if (radius > width2)
									expectationWidth = System.Math.Sqrt(radius * radius - width2 * width2) * 2;
								else
									expectationWidth = 0;
							}
							break;
					}


					// 文字を枠内に収める
					if (height > expectationWidth)
					{
						// The same one-way shrink with a floor of 0.2 as in the single-text path.
						Double magnification = setting.Magnification * (expectationWidth / height);
						setting.Magnification = magnification;
						if (magnification < 0.2)
							setting.Magnification = 0.2;
					}

					// setting is shared between iterations, and its magnification is reset for
					// each partition before measuring.
					textprim.Setting = setting;

					// Each cell's text is centered on the frame center before the grid move.
					Point offset = decoratedTextMax2.Center - textprim.Point;
					textprim.Offset = offset;

					// Index 0 of a cell holds the cloned rings and index 1 a clone of the fitted
					// text. The clone matters because textprim is reused for the next part.
					PrimitiveList primlist1 = new PrimitiveList();
					primlist1.AddRange(decorationlist.Clone());
					plists.Add(primlist1);
					PrimitiveList primlist2 = new PrimitiveList();
					primlist2.Add(textprim.Clone());
					plists.Add(primlist2);
					// Cells are keyed by their part index, and the placement loops look them up by
					// colunit.
					decoratedTexts[textIndex] = plists;
					textIndex++;
				}
			}

			// 上記で作成した枠を基に、列数、行数を変更させて最終的な位置を算出する
			int colunit = 0;
			Double vecunit = 0;
			// The grid uses min(ColumnNumber, parts) columns and parts / columns rounded up by
			// Calc.RoundUp as rows: 5 parts in 2 columns gives 3 rows, and 1 part in 2 columns
			// gives 1 column and 1 row.
			Int32 maxcolumn = ColumnNumber;
			Int32 maxrow = textAry.Length;

			// ブリンク区画の数が列数より少ない場合は、区画の数を列数とする
			if (textAry.Length < this.ColumnNumber)
				maxcolumn = textAry.Length;

			maxrow = (Int32)Calc.RoundUp((Double)textAry.Length / maxcolumn, 0);

			// Reverse fills the last column first. With 5 parts and 2 columns, cells 0 to 2 go to
			// column 1 and cells 3 and 4 to column 0, each column starting at row offset 0.
			if (IsBlinkPartitionReverse == true)
			{
				for (int j = maxcolumn - 1, rest = j - maxcolumn; j >= 0; j--, rest--)
				{
					// 全ての区画を配置済みの場合は終了
					if (colunit >= decoratedTexts.Count)
						break;

					// The column position is the pitch times the column index, so column 1 is one
					// cell width along the vector.
					vecunit = decoratedTextMax.Width * j;

					Double subvecunit = 0;
					Int32 row = 0;
					// c starts at j - maxcolumn and steps back by maxcolumn, and the column stops
					// once parts + c drops below 0. For 5 parts, column 1 runs c = -1, -3, -5 (3
					// cells) and column 0 runs c = -2, -4 (2 cells).
					for (int c = rest; row < maxrow && colunit < decoratedTexts.Count && textAry.Length + c >= 0; c -= maxcolumn)
					{
						Point vecsubunit = decoratedTextMax.YVector * subvecunit;
						Point vecMove = decoratedTextMax.Vector * vecunit + vecsubunit;

						// 対象の区画の図形を移動させる。
						if (decoratedTexts.ContainsKey(colunit) == false)
							break;

						List<PrimitiveList> plists = decoratedTexts[colunit];
						for (int row2 = 0; row2 < plists.Count; row2++)
						{
							PrimitiveList prm2 = plists[row2];
							for (int idx1 = 0; idx1 < prm2.Count; ++idx1)
								prm2[idx1].Move(vecMove);
						}

						colunit++;
						subvecunit = decoratedTextMax.Height + subvecunit;
						row++;
					}
				}
			}
			else
			{
				// The forward fill is column-major. With 5 parts and 2 columns, cells 0 to 2 stack
				// in column 0 and cells 3 and 4 in column 1; each next cell is placed one cell
				// height further along YVector.
				for (int j = 0; j < maxcolumn && colunit < decoratedTexts.Count; j++)
				{
					Double subvecunit = 0;
					Int32 row = 0;
					// A column stops when parts - c - j - 1 < 0. For 5 parts, column 0 takes c =
					// 0, 2, 4 and column 1 takes c = 0, 2, stopping at c = 4 where 5 - 4 - 1 - 1
					// is negative.
					for (int c = 0; row < maxrow && colunit < decoratedTexts.Count && textAry.Length - c - j - 1 >= 0; c += maxcolumn)
					{
						Point vecsubunit = decoratedTextMax.YVector * subvecunit;
						Point vecMove = decoratedTextMax.Vector * vecunit + vecsubunit;

						// 対象の区画の図形を移動させる。
						if (decoratedTexts.ContainsKey(colunit) == false)
							break;

						List<PrimitiveList> plists = decoratedTexts[colunit];
						for (int row2 = 0; row2 < plists.Count; row2++)
						{
							PrimitiveList prm2 = plists[row2];
							for (int idx1 = 0; idx1 < prm2.Count; ++idx1)
								prm2[idx1].Move(vecMove);
						}

						colunit++;
						subvecunit = decoratedTextMax.Height + subvecunit;
						row++;
					}

					// The column position advances by one pitch after each column.
					vecunit = decoratedTextMax.Width + vecunit;
				}
			}

			// 定位置情報の文字を回転
			if (this.KeepTextVector == false)
			{
				// 向きを変更する文字の回転行列を作成
				Matrix baseMatrix;
				// The rotation axis is the viewport normal, or Z without a viewport.
				if (viewport != null)
					baseMatrix = Matrix.RotationV(viewport.Normal, -this.OffsetAngle);
				else
					baseMatrix = Matrix.RotationV(Point.ZVector, -this.OffsetAngle);

				// いったんオフセットと基本位置を戻す
				foreach (Int32 unit3 in decoratedTexts.Keys)
				{
					List<PrimitiveList> plists = decoratedTexts[unit3];
					for (int row = 0; row < plists.Count; row++)
					{
						PrimitiveList prm2 = plists[row];
						for (int idx1 = 0; idx1 < prm2.Count; ++idx1)
						{
							// Only Text primitives are turned. Each is moved so that its anchor
							// (base point plus this label's offset) is at the origin, rotated by
							// -OffsetAngle and moved back, so it turns in place while its ring
							// stays put.
							Text prm3 = prm2[idx1] as Text;
							if (prm3 != null)
							{
								Point offset = this.Offset;
								Point bpoint = prm3.BasePoint + offset;
								Point vecside = -bpoint;
								prm3.Move(vecside);
								prm3.Rotate(baseMatrix);
								prm3.Move(bpoint);
							}
						}
					}
				}
			}

			// The grid is aligned to the anchor before any stored offsets are added, so the
			// offsets are relative to the aligned layout.
			this.CorrectPositionByPlacement(decoratedTexts, maxcolumn, maxrow, drawingSurface);

			if (noSymbolOffset == false)
			{
				// シンボル移動量の情報を変更する
				Boolean moved = false;
				// Stored offsets are looked up first under the viewport's own ID (the base
				// viewport's ID for a viewport bar), and only for non-external entities. Otherwise
				// the shared entry 0 is used, and failing that a zeroed entry 0 is created.
				if (this.blinkPartitionOffsets != null && viewport != null && this.IsExternal == false)
				{
					// ビューポート固有の文字位置情報を基本文字の位置を基に修正
					UInt32 viewportID = viewport.ID;
					if (viewport.IsViewportBar)
						viewportID = viewport.BaseViewportIDOfViewportBar;
					if (blinkPartitionOffsets.ContainsKey(viewportID))
					{
						Int32 auxPatternRow = 0; // 区画の番号
						// auxPatternRow is the cell number and picks the offset for that cell.
						PointArray offsets = blinkPartitionOffsets[viewportID];

						Point vector = this.Vector;
						Point normal = this.Normal;
						if (drawingSurface != null)
							this.GetDispVector(drawingSurface, ref vector, ref normal);
						// Offsets are stored in display-plane coordinates; Matrix.FromPlane turns
						// them into model vectors before they are applied.
						Matrix matrix = Matrix.FromPlane(normal, vector);

						// The cell counter advances once per cell, after its lists, so a cell's
						// ring and text move by the same offset. Cells beyond the array's length
						// stay where the layout put them.
						foreach (Int32 unit4 in decoratedTexts.Keys)
						{
							List<PrimitiveList> plists = decoratedTexts[unit4];
							for (int row = 0; row < plists.Count && auxPatternRow < offsets.Count; row++)
							{
								PrimitiveList primitiveList = plists[row];
								for (int idx2 = 0; idx2 < primitiveList.Count; ++idx2)
								{
									Point off = offsets[auxPatternRow] * matrix;
									primitiveList[idx2].Move(off);
								}
							}
							++auxPatternRow;
						}

						// A viewport-specific entry takes precedence, so the shared entry is
						// skipped for this viewport.
						moved = true;
					}
				}

				if (moved == false)
				{
					// 共通文字の位置情報を基本文字の位置を基に修正
					if (this.blinkPartitionOffsets != null && this.blinkPartitionOffsets.ContainsKey(0))
					{
						// Shared offsets are applied the same way as viewport-specific ones, one
						// per cell.
						Int32 auxPatternRow = 0; // 区画の番号
						PointArray offsets = blinkPartitionOffsets[0];

						Point vector = this.Vector;
						Point normal = this.Normal;
						if (drawingSurface != null)
							this.GetDispVector(drawingSurface, ref vector, ref normal);
						Matrix matrix = Matrix.FromPlane(normal, vector);

						foreach (Int32 unit5 in decoratedTexts.Keys)
						{
							List<PrimitiveList> plists = decoratedTexts[unit5];
							for (int row = 0; row < plists.Count && auxPatternRow < offsets.Count; row++)
							{
								PrimitiveList primitiveList = plists[row];
								for (int idx3 = 0; idx3 < primitiveList.Count; ++idx3)
								{
									Point off = offsets[auxPatternRow] * matrix;
									primitiveList[idx3].Move(off);
								}
							}
							++auxPatternRow;
						}
					}
					// ビューポート固有の文字位置情報と共通文字位置情報が用意されていない場合
					else
					{
						// With no usable entry, the dictionary is reset to a single zeroed shared
						// entry, replacing any entries for other viewports. This is what enables
						// the per-cell trackers in CreateTrackers.
						if (this.blinkPartitionOffsets == null)
							this.blinkPartitionOffsets = new Dictionary<uint, PointArray>();

						// 全ての登録を削除して文字位置情報を作成
						this.blinkPartitionOffsets.Clear();
						// One zero point per Text primitive. Each cell holds exactly one text, so
						// the array length equals the cell count.
						PointArray offsets = new PointArray();
						foreach (Int32 unit6 in decoratedTexts.Keys)
						{
							List<PrimitiveList> plists = decoratedTexts[unit6];
							for (int row = 0; row < plists.Count; row++)
							{
								PrimitiveList primitiveList = plists[row];
								for (int colunit2 = 0; colunit2 < primitiveList.Count; ++colunit2)
								{
									// Counting Text rather than all primitives keeps the rings
									// from adding extra entries.
									if (primitiveList[colunit2] is Text)
									{
										Point point1 = Point.Empty;
										offsets.Add(point1);
									}
								}
							}
						}

						// Key 0 is the shared entry that every viewport without its own entry
						// falls back to.
						this.blinkPartitionOffsets[0] = offsets;
					}
				}
			}

			// 取得した図形を格納して返す
			PrimitiveList list = new PrimitiveList();
			// Output order is cell by cell, rings before text. GetAuxiliaryPoint and
			// CreateTrackers number the Text primitives in this order.
			foreach (Int32 unit7 in decoratedTexts.Keys)
			{
				List<PrimitiveList> plists = decoratedTexts[unit7];
				for (int row = 0; row < plists.Count; row++)
				{
					PrimitiveList primitiveList = plists[row];
					list.AddRange(primitiveList);
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// 括弧による列表示の文字生成
		/// </summary>
		/// <param name="textAry"></param>
		/// <param name="textprim"></param>
		/// <param name="drawingSurface"></param>
		/// <param name="noSymbolOffset"></param>
		/// <returns></returns>
		protected PrimitiveList CreateParenthesisTextForColumnDisplay(String[] textAry, Text textprim, IDrawingSurface drawingSurface, Boolean noSymbolOffset)
		{
			// 列表示モードの出力用
			PrimitiveList list = new PrimitiveList();

			// 区画ごとの文字図形
			Primitive[] decoratedText = new Primitive[textAry.Length];

			// The viewport, when there is one, supplies the plane for the cell rectangle, the
			// rotation normal and the offset key.
			Viewport viewport = drawingSurface as Viewport;

			int textIndex = 0;
			// Each part gets its own clone of the template, with its string replaced by the part
			// wrapped in the selected bracket pair, or by the bare part for None.
			while (textIndex < textAry.Length)
			{
				// 文字を括弧で囲む
				Text dtext = textprim.Clone() as Text;
				dtext.GetBasePoint();
				decoratedText[textIndex] = dtext;
				Setting setting = dtext.Setting;
				switch (this.ExtendedDecorationForBlinkPartition)
				{
					case ExtendedDecorationTypeForBlinkPartition.None:
						setting.String = textAry[textIndex];
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis1:
						setting.String = "[" + textAry[textIndex] + "]";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis2:
						setting.String = "「" + textAry[textIndex] + "」";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis3:
						setting.String = "【" + textAry[textIndex] + "】";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis4:
						setting.String = "（" + textAry[textIndex] + "）";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis5:
						setting.String = "〈" + textAry[textIndex] + "〉";
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parenthesis6:
						setting.String = "≪" + textAry[textIndex] + "≫";
						break;
				}
				dtext.Setting = setting;

				textIndex++;
			}

			// 描画した図形から最大範囲を求める
			Box range = GetMaxRangeText(decoratedText, drawingSurface);
			// The pitch rectangle is taken in the viewport's plane, or in the Z plane without a
			// viewport.
			Rectangle decoratedTextMax = new Rectangle();
			if (viewport != null)
			{
				Point normal = viewport.Normal;
				decoratedTextMax = range.GetRectangle(normal);
			}
			else
			{
				Point normal = Point.ZVector;
				decoratedTextMax = range.GetRectangle(normal);
			}

			// 上記で作成した枠を基に、列数、行数を変更させて最終的な位置を算出する
			int colunit = 0;
			Double vecunit = 0;
			// Columns and rows are derived as in the circle layout: min(ColumnNumber, parts)
			// columns and the part count divided by that, rounded up, as rows.
			Int32 maxcolumn = ColumnNumber;
			Int32 maxrow = textAry.Length;

			// ブリンク区画の数が列数より少ない場合は、区画の数を列数とする
			if (textAry.Length < this.ColumnNumber)
				maxcolumn = textAry.Length;

			maxrow = (Int32)Calc.RoundUp((Double)textAry.Length / maxcolumn, 0);

			// Reverse fill follows the same stepping as the circle layout, and the list is built
			// in placement order, which here equals part order.
			if (IsBlinkPartitionReverse == true)
			{
				for (int i = maxcolumn - 1, rest = i - maxcolumn; i >= 0; i--, rest--)
				{
					// 全ての区画を配置済みの場合は終了
					if (colunit >= decoratedText.Length)
						break;

					vecunit = decoratedTextMax.Width * i;

					Double subvecunit = 0;
					Int32 row = 0;
					for (int d = rest; row < maxrow && colunit < decoratedText.Length && textAry.Length + d >= 0; d -= maxcolumn)
					{
						Point vecsubunit = decoratedTextMax.YVector * subvecunit;
						Point vecMove = decoratedTextMax.Vector * vecunit + vecsubunit;
						// Each text moves from the shared anchor to its grid slot; the list
						// receives it in the same order.
						decoratedText[colunit].Move(vecMove);

						list.Add(decoratedText[colunit]);

						colunit++;
						subvecunit = decoratedTextMax.Height + subvecunit;

						row++;
					}
				}
			}
			else
			{
				// Forward fill is column-major, as in the circle layout: with 5 parts and 2
				// columns, column 0 takes parts 0 to 2 and column 1 takes parts 3 and 4.
				for (int i = 0; i < maxcolumn && colunit < decoratedText.Length; i++)
				{
					Double subvecunit = 0;
					Int32 row = 0;
					for (int d = 0; row < maxrow && colunit < decoratedText.Length && textAry.Length - i - d - 1 >= 0; d += maxcolumn)
					{
						Point vecsubunit = decoratedTextMax.YVector * subvecunit;
						Point vecMove = decoratedTextMax.Vector * vecunit + vecsubunit;
						decoratedText[colunit].Move(vecMove);

						list.Add(decoratedText[colunit]);

						colunit++;
						subvecunit = decoratedTextMax.Height + subvecunit;

						row++;
					}

					vecunit = decoratedTextMax.Width + vecunit;
				}
			}

			// 定位置情報の文字を回転
			if (this.KeepTextVector == false)
			{
				// 向きを変更する文字の回転行列を作成
				Matrix baseMatrix;
				if (viewport != null)
					baseMatrix = Matrix.RotationV(viewport.Normal, -this.OffsetAngle);
				else
					baseMatrix = Matrix.RotationV(Point.ZVector, -this.OffsetAngle);

				// いったんオフセットと基本位置を戻す
				for (int i = 0; i < list.Count; i++)
				{
					// Every entry here is a Text, so each is turned in place about its anchor by
					// -OffsetAngle.
					Text dtext = list[i] as Text;
					Point offset = this.Offset;
					Point bpoint = dtext.BasePoint + offset;
					Point vecside = -bpoint;
					dtext.Move(vecside);
					dtext.Rotate(baseMatrix);
					dtext.Move(bpoint);
				}
			}

			// The grid is aligned to the anchor before the stored offsets are added.
			this.CorrectPositionByPlacement(list, maxcolumn, maxrow, drawingSurface);

			if (noSymbolOffset == false)
			{
				// シンボル移動量の情報を変更する
				Boolean moved = false;
				// The offset lookup order matches the circle layout: the viewport's own entry,
				// then the shared entry 0, then a new zeroed entry 0.
				if (blinkPartitionOffsets != null && viewport != null && this.IsExternal == false)
				{
					// ビューポート固有の文字位置情報を基本文字の位置を基に修正
					UInt32 viewportID = viewport.ID;
					if (viewport.IsViewportBar)
						viewportID = viewport.BaseViewportIDOfViewportBar;
					if (blinkPartitionOffsets.ContainsKey(viewportID))
					{
						// Here there is one offset per list entry, in list order, because each
						// cell is one text.
						PointArray offsets = blinkPartitionOffsets[viewportID];

						Int32 auxPatternRow = 0; // 区画の番号

						Point vector = this.Vector;
						Point normal = this.Normal;
						if (drawingSurface != null)
							this.GetDispVector(drawingSurface, ref vector, ref normal);
						Matrix matrix = Matrix.FromPlane(normal, vector);

						// Each stored offset is turned from display-plane into model coordinates
						// and then applied to its cell.
						for (int i = 0; i < list.Count; i++)
						{
							Point off = offsets[auxPatternRow] * matrix;
							list[i].Move(off);
							++auxPatternRow;
						}

						moved = true;
					}
				}

				if (moved == false)
				{
					// 共通文字の位置情報を基本文字の位置を基に修正
					if (blinkPartitionOffsets != null && blinkPartitionOffsets.ContainsKey(0))
					{
						PointArray offsets = blinkPartitionOffsets[0];

						Int32 auxPatternRow = 0; // 区画の番号

						Point vector = this.Vector;
						Point normal = this.Normal;
						if (drawingSurface != null)
							this.GetDispVector(drawingSurface, ref vector, ref normal);
						Matrix matrix = Matrix.FromPlane(normal, vector);

						for (int i = 0; i < list.Count; i++)
						{
							Point off = offsets[auxPatternRow] * matrix;
							list[i].Move(off);
							++auxPatternRow;
						}
					}
					// ビューポート固有の文字位置情報と共通文字位置情報が用意されていない場合
					else
					{
						// The dictionary is created on first use and reset to a single zeroed
						// shared entry.
						if (this.blinkPartitionOffsets == null)
							this.blinkPartitionOffsets = new Dictionary<UInt32, PointArray>();

						// 全ての登録を削除して文字位置情報を作成
						this.blinkPartitionOffsets.Clear();
						PointArray offsets = new PointArray();
						// One zero point per cell, in list order.
						for (int i = 0; i < list.Count; ++i)
						{
							Point point1 = Point.Empty;
							offsets.Add(point1);
						}

						this.blinkPartitionOffsets[0] = offsets;
					}
				}
			}

			GC.KeepAlive(this);
			return list;
		}

		public override Point[] GetEdge(IDrawingSurface drawingSurface)
		{
			// Returns the corners of the label's bounding box projected onto the viewport plane.
			// It returns null without a surface and the corners of an empty Rectangle for a
			// surface that isn't a Viewport.
			if (drawingSurface == null)
				return null;

			Viewport viewport = drawingSurface as Viewport;
			Box box = this.GetBoundingBox();

			Rectangle rect = new Rectangle();
			if (viewport != null)
			{
				Point normal = viewport.Normal;
				rect = box.GetRectangle(normal);
			}

			// CreateSearchPoints and ModifyPoint read these as 0 left-bottom, 1 right-bottom, 2
			// right-top and 3 left-top.
			Point[] edges = rect.Edges;

			GC.KeepAlive(this);
			return edges;
		}

		/// <summary>
		/// 経路作成時の仮の文字であるかどうかを判定する。
		/// </summary>
		/// <returns></returns>
		public override Boolean IsRouteCreateTentative(UInt32 newID)
		{
			// True only for an unlocked tentative label with no offset whose RouteInfomationLink
			// uses the parameter OnLine[0.5]. With a non-zero newID it also examines the route
			// section the linked entity sits in.
			if (this.Tentative == false || this.TextPositionLocked == true)
				return false;

			// Any offset means the label was placed deliberately, so it no longer counts as
			// provisional.
			Point offset = Offset;
			if (offset.IsNear() == false)
				return false;

			LinkageItem linkItem = GetLinkageItem("RouteInfomationLink");
			if (linkItem == null || linkItem.Parameter1 != "OnLine[0.5]")
				return false;

			// newID 0, as used by the parameterless overload, skips the section check and returns
			// true. A base entity that is missing, isn't a FacilityEntity or isn't on a route also
			// ends in true.
			if (newID != 0)
			{

				// 連携先図形が経路上にあるか
				FacilityEntity baseEntity = FindEntity(linkItem.ID) as FacilityEntity;
				if (baseEntity != null)
				{
					Container container = baseEntity.GetContainer();
					ContainerNode node = baseEntity.GetContainerNode();

					if (container != null && node != null && node.IsRoute())
					{
						// 区間内の節点を取得
						List<ContainerNode> nodes = container.GetNodes_ToCutLengthNode(node);
						// Sections with fewer than three nodes return true without any end checks.
						if (nodes != null && nodes.Count >= 3)
						{
							// 区間内に新たに作成した節点が存在した場合
							for (int i = 0; i < nodes.Count; ++i)
							{
								// A section containing the newly created node makes the label
								// provisional.
								if (newID == nodes[i].ID)
									return true;
							}

							// 先端かどうか
							ContainerNode containerNode = nodes[0];
							// Otherwise the result is false when either end node has one parent or
							// branch in total and ID 0, or when its movement is a junction;
							// sections that pass both end checks return true.
							if (containerNode != null)
							{
								if ((containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1 && containerNode.ID == 0) ||
									containerNode.Movement.IsJunction())
								{
									return false;
								}
							}

							// 終端かどうか
							containerNode = nodes[nodes.Count - 1];
							if (containerNode != null)
							{
								if ((containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1 && containerNode.ID == 0) ||
									containerNode.Movement.IsJunction())
								{
									return false;
								}
							}

							return true;
						}
						else
							return true;
					}
				}
			}

			return true;
		}

		public override Boolean IsRouteCreateTentative()
		{
			// Checks the tentative state without the section check.
			return this.IsRouteCreateTentative(0);
		}

		protected override Point GetBasePoint(IDrawingSurface drawingSurface)
		{
			try
			{
				// Tracker and rotation anchor: the base point plus the stored offset, the same for
				// every surface.
				return primitive.BasePoint + primitive.Offset;
			}
			finally
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字説明のベクトルを求める。
		/// </summary>
		/// <param name="normal">描画面に垂直な方向ベクトル</param>
		/// <param name="vector">描画面におけるベクトル</param>
		/// <returns></returns>
		public override void GetDispVector(IDrawingSurface drawingSurface, ref Point vector, ref Point normal)
		{
			// Derives the on-surface text direction. Non-shading surfaces take the normal from the
			// view's Z mapped back to model space; shading surfaces and surface-less calls keep a
			// normal made perpendicular to Vector. The vector is then flattened, flipped so the
			// text never reads upside down, flipped again for ReversePosition, and finally rotated
			// by OffsetAngle.
			Matrix m1 = Matrix.Identity;
			Matrix m2 = Matrix.Identity;

			if (drawingSurface != null)
			{
				m1 = drawingSurface.TransformMatrix;
				m2 = drawingSurface.TransformReverseMatrix;
			}

			vector = this.Vector;
			// TransformReverseMatrix carries the view's Z axis back into model space, giving the
			// normal of the viewing plane.
			if (drawingSurface != null && drawingSurface.Type != DrawingSurfaceType.Shading3D)
				normal = Point.ZVector * m2; // Viewport（＝描画面）のNormalはPoint.ZVector固定
			else
			{
				if (drawingSurface != null)
					normal = Point.ZVector;
				else
					normal = this.Normal;

				// The normal is made perpendicular to Vector by removing its component along
				// Vector (from ComponentsOfVector) and renormalizing; a normal parallel to Vector
				// is first replaced by Z.
				if (normal.IsVertical(Vector) == false)
				{
					if (normal.IsParallel(Vector) == true)
						normal = Point.ZVector;
					normal -= Vector * (normal.ComponentsOfVector(Vector));
					normal = normal.UnitVector();
				}
			}

			// VectorがZ軸に平行なら、描画面のX軸、Z軸を基に向きを決める。
			Boolean fixedVector = false;
			// When Vector points straight into the screen, a fixed direction replaces it: the
			// view's X and Z on flat surfaces, and Z with normal -Y on shading surfaces. The
			// upside-down flips are then skipped.
			if (drawingSurface != null)
			{
				Matrix m = drawingSurface.TransformMatrix;
				Point vecCheck = this.Vector * m;

				if (vecCheck.IsParallel(Point.ZVector))
				{
					if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
					{
						vector = Point.XVector * m2;
						normal = Point.ZVector * m2;
					}
					else
					{
						vector = Point.ZVector;
						normal = -Point.YVector;
					}
					fixedVector = true;
				}
				else if (drawingSurface.Type != DrawingSurfaceType.Shading3D)
				{
					// In view coordinates Z is dropped before unitizing, so a tilted vector lies
					// in the screen plane and the text isn't foreshortened.
					vector *= m1;
					vector.Z = 0;
					vector = vector.UnitVector() * m2;
				}
			}

			if (fixedVector == false)
			{
				// check is the text's up direction, Cross(normal, vector), in view coordinates. Up
				// pointing right and down (X >= 0, Y <= 0) always flips the vector.
				Point check = Point.Cross(normal, vector) * m1;
				// tan 75° ≈ 3.73 sets how far from the axes the flip zones reach.
				Double tangent = System.Math.Tan(ValleLia.Math.Angle.ToRadian(75));

				// 文字が逆さまに表示されないように向きを反転する
				if (check.X >= 0 && check.Y <= 0)
					vector *= -1;
				else if (check.X > 0 && check.Y > 0)
				{
					// Up in the upper right flips only when it lies within 15° of +X, that is when
					// X > 3.73·Y; for example (1, 0.2) flips because 1 > 0.75.
					if (System.Math.Abs(check.X) > System.Math.Abs(check.Y) * tangent)
						vector *= -1;
				}
				else if (check.X < 0 && check.Y < 0)
				{
					// Up in the lower left flips when it lies within 75° of straight down, that is
					// when |X| < 3.73·|Y|. Up in the upper left never flips.
					if (System.Math.Abs(check.X) < System.Math.Abs(check.Y) * tangent)
						vector *= -1;
				}

				if (drawingSurface != null &&
					drawingSurface.Type == DrawingSurfaceType.Shading3D)
				{
					// On shading surfaces, a further flip happens when the up direction dips below
					// horizontal by more than 0.001 in Z.
					Point off = Point.Cross(normal, vector);
					if (off.Z < -0.001)
						vector *= -1;
				}

				// 配置位置を逆にする場合は、ベクトルを反対側にする
				if (this.ReversePosition)
					vector *= -1;
			}

			// OffsetAngle is applied last, after all flips and also to fixed vectors, so it always
			// rotates from the upright direction.
			vector.RotateV(normal, this.OffsetAngle);

			GC.KeepAlive(this);
		}

		public override EntityInfo.CategoryTypes GetLinkedEntityCategoryType()
		{
			// Unknown when there is no base link entity; otherwise the base entity's own category.
			DbEntity baseEntity = GetBaseLinkEntity();
			if (baseEntity == null)
				return EntityInfo.CategoryTypes.Unknown;

			try
			{
				return baseEntity.EntityCategoryType;
			}
			finally
			{
				GC.KeepAlive(this);
			}
		}

		public override DbEntity GetBaseLinkEntity()
		{
			// Only the first lead ID is used. An empty or null list gives null, and so does an ID
			// whose entity no longer exists.
			if (leadLineEntIDs == null || leadLineEntIDs.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}

			try
			{
				return FindEntity(leadLineEntIDs[0]);
			}
			finally
			{
				GC.KeepAlive(this);
			}
		}

		public override DbEntitiesDictionary GetLinkEntities()
		{
			// Holds at most one entity, the base link entity, keyed by its ExternalID.
			DbEntitiesDictionary entities = new DbEntitiesDictionary();
			DbEntity baseLinkEntity = GetBaseLinkEntity();
			if (baseLinkEntity != null)
				entities.Add(baseLinkEntity.ExternalID, baseLinkEntity);
			GC.KeepAlive(this);
			return entities;
		}

		public override Boolean IsCircleExtendedDecorationTypeForBlinkPartition()
		{
			// Only Circle1 and Circle2 count, and the aliases that share their values with them.
			switch (this.extendedDecorationForBlinkPartition)
			{
				case ExtendedDecorationTypeForBlinkPartition.Circle1:
				case ExtendedDecorationTypeForBlinkPartition.Circle2:
					return true;
			}

			return false;
		}

		public override Boolean IsTopSideBaseAlignment()
		{
			// The four side tests each group the three alignments on one side. Center is in none
			// of them, Left and Right are neither top nor bottom, and Top and Bottom are neither
			// left nor right.
			if (this.BaseAlignment != Alignment.LeftTop &&
				this.BaseAlignment != Alignment.Top &&
				this.BaseAlignment != Alignment.RightTop)
				return false;

			return true;
		}

		public override Boolean IsBottomSideBaseAlignment()
		{
			if (this.BaseAlignment != Alignment.LeftBottom &&
				this.BaseAlignment != Alignment.Bottom &&
				this.BaseAlignment != Alignment.RightBottom)
				return false;

			return true;
		}

		public override Boolean IsLeftSideBaseAlignment()
		{
			if (this.BaseAlignment != Alignment.LeftTop &&
				this.BaseAlignment != Alignment.Left &&
				this.BaseAlignment != Alignment.LeftBottom)
				return false;

			return true;
		}

		public override Boolean IsRightSideBaseAlignment()
		{
			if (this.BaseAlignment != Alignment.RightTop &&
				this.BaseAlignment != Alignment.Right &&
				this.BaseAlignment != Alignment.RightBottom)
				return false;

			return true;
		}

		protected override Boolean IsChangeLinkageValue(ref String linkName, ref String entityID, ref String propertyID, ref String parameterType, ref String value)
		{
			if (String.IsNullOrEmpty(propertyID))
			{
				GC.KeepAlive(this);
				return IsChangeLinkageValueRevice(ref linkName, ref entityID, ref propertyID, ref parameterType, ref value);
			}

			return IsChangeLinkageValueRevice(ref linkName, ref entityID, ref propertyID, ref parameterType, ref value);
		}

		protected override Boolean IsChangeLinkageValueRevice(ref String linkName, ref String entityID, ref String propertyID, ref String parameterType, ref String value)
		{
			// Computes fresh field values in the log_ copies. A missing link item or target nulls
			// the name, entity ID, property ID and parameter type but keeps the value text. A live
			// target sets the ID from the link and, when the property ID resolves, the value from
			// the target's property text.
			String log_linkName = linkName;
			String log_entityID = entityID;
			String log_propertyID = propertyID;
			String log_parameterType = parameterType;
			String log_value = value;

			// The lookup is by linkage name, so segments whose name isn't a registered item are
			// turned into plain text.
			LinkageItem linkItem = this.GetLinkageItem(linkName);
			if (linkItem == null)
			{
				log_linkName = null;
				log_entityID = null;
				log_propertyID = null;
				log_parameterType = null;
			}
			else
			{
				DbEntity linkTarget = this.FindEntity(linkItem.ID);
				if (linkTarget == null)
				{
					log_linkName = null;
					log_entityID = null;
					log_propertyID = null;
					log_parameterType = null;
				}
				else
				{
					// The ID is taken from the link item, so a segment that still held an old ID
					// picks up the current target: a format saying 7 with a link to 12 becomes
					// "12", and the method returns true.
					log_entityID = linkItem.ID.ToString();

					// An unknown property ID leaves the value text unchanged.
					PropertyInfo pi = Application.PropertyInfos.FindInfo(propertyID);
					if (pi != null)
						log_value = linkTarget.GetPropertyText(pi, parameterType);
				}
			}

			// The method reports false when nothing differs. Only then are the ref fields left
			// untouched; otherwise all five are written back together.
			if (log_linkName == linkName &&
				log_entityID == entityID &&
				log_propertyID == propertyID &&
				log_parameterType == parameterType &&
				log_value == value)
			{
				GC.KeepAlive(this);
				return false;
			}
			else
			{
				linkName = log_linkName;
				entityID = log_entityID;
				propertyID = log_propertyID;
				parameterType = log_parameterType;
				value = log_value;

				return true;
			}
		}

		protected override Double GetTextWidth(Text textPrim)
		{
			// Width of the laid-out text, Range.Width times CharacterWidth / 1000. It returns 0
			// before any line has been laid out.
			if (textPrim.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return 0;
			}

			try
			{
				Double charwidth = textPrim.DrawingData.CharacterWidth / 1000;
				return textPrim.DrawingData.Range.Width * charwidth;
			}
			finally
			{
				GC.KeepAlive(this);
			}
		}

		protected override UInt32 GetLayerID(UInt32 id)
		{
			// Reads the LayerID parameter of the given entity. It returns 0 when the entity is
			// missing or the parameter is absent or empty.
			String layerid = null;

			DbEntity ent = FindEntity(id);
			if (ent == null)
				return 0;

			layerid = "";
			if (ent.GetParameter("LayerID", ref layerid) == true)
				if (string.IsNullOrEmpty(layerid) == false)
				{
					try
					{
						return StringConvert.ToUInt32(layerid);
					}
					finally
					{
						GC.KeepAlive(this);
					}
				}

			GC.KeepAlive(this);
			return 0;
		}

		public override void SetCharVacancy(Double totalWidth, Double viewScale)
		{
			// Spreads the difference between a target width and the current text width over the
			// gaps of the widest line. It does nothing before layout.
			if (primitive.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 表示拡大が設定されている場合、図形を基本に整える
			if (primitive.DrawingData.Scaling == true)
			{
				// A paper-mode target is multiplied by viewScale, and a model-mode target is
				// divided by StandardScale, so it is compared in the same units as the laid-out
				// range.
				if (primitive.StandardScale == 0)
					totalWidth = totalWidth * viewScale;
				else
					totalWidth = (1 / primitive.StandardScale) * totalWidth;
			}

			// Current width, computed as in GetTextWidth.
			Double charwidth = primitive.DrawingData.CharacterWidth / 1000;
			Double defWidth = primitive.DrawingData.Range.Width * charwidth;

			Int32 maxwidthindex = 0;
			// Picks the first line with the largest width; with ties, the earlier line wins.
			for (Int32 i = 1; i < primitive.DrawingData.LineWidths.Count; i++)
				if (primitive.DrawingData.LineWidths[i].Width > primitive.DrawingData.LineWidths[maxwidthindex].Width)
					maxwidthindex = i;

			LineWidth lineWidth = primitive.DrawingData.LineWidths[maxwidthindex];

			// Gaps are the characters of that line minus one.
			Int32 ecount = lineWidth.Count - 1;

			// Example: target 50, current 44 and a widest line of 4 characters give 3 gaps, so
			// CharVacancy rises by 2. A one-character line puts the whole difference on the single
			// character, since the division is skipped for zero gaps.
			Double charvacancy = totalWidth - defWidth;
			if (ecount > 0)
				charvacancy /= ecount;

			// Goes through the CharVacancy property, so the change gets its own Backup.
			CharVacancy += charvacancy;
		}

		public override void SetFontRatio(Double totalWidth, Double viewScale)
		{
			// Stretches the widest line so that the whole text reaches the target width, by
			// scaling FontRatio.
			if (primitive.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 表示拡大が設定されている場合、図形を基本に整える
			if (primitive.DrawingData.Scaling == true)
			{
				if (primitive.StandardScale == 0)
					totalWidth = totalWidth * viewScale;
				else
					totalWidth = (1 / primitive.StandardScale) * totalWidth;
			}

			// basewidth is the whole laid-out width, scaled as in GetTextWidth.
			Double charwidth = primitive.DrawingData.CharacterWidth / 1000;
			Double basewidth = primitive.DrawingData.Range.Width * charwidth;

			Int32 maxwidthindex = 0;
			for (Int32 i = 1; i < primitive.DrawingData.LineWidths.Count; i++)
				if (primitive.DrawingData.LineWidths[i].Width > primitive.DrawingData.LineWidths[maxwidthindex].Width)
					maxwidthindex = i;

			// The widest line's characters are summed from Ranges, starting at StartIndex, to get
			// that line's width.
			Int32 startIndex = primitive.DrawingData.LineWidths[maxwidthindex].StartIndex;
			Int32 ecount = primitive.DrawingData.LineWidths[maxwidthindex].Count;

			Double charwidthBase = 0;
			for (Int32 i = 0; i < ecount; i++)
				charwidthBase += primitive.DrawingData.Ranges[i + startIndex].Width * charwidth;

			// A zero-width line can't be stretched, so the method returns without change.
			if (charwidthBase == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 全体の幅と最大行の幅の差を縦横比に反映
			Double mag = (totalWidth - basewidth + charwidthBase) / charwidthBase;
			// mag = (target - whole width + line width) / line width. With a whole width of 44, a
			// line width of 40 and a target of 50, mag = 46 / 40 = 1.15. A mag of 0 or less leaves
			// FontRatio unchanged.
			if (mag <= 0)
				return;

			// Goes through the FontRatio property, so the change is backed up.
			FontRatio *= mag;
		}

		public override Alignment GetAlignment(IDrawingSurface drawingSurface)
		{
			// Unlinked labels report BaseAlignment. Linked labels report Bottom when offset from
			// the anchor and Center otherwise, whatever BaseAlignment holds.
			Alignment baseAlignment = this.BaseAlignment;
			if (this.GetBaseLinkEntity() == null)
			{
				return baseAlignment;
			}

			Point off = Offset;
			Alignment r;
			if (off.IsEmpty() == false)
				r = Alignment.Bottom;
			else
				r = Alignment.Center;

			GC.KeepAlive(this);
			return r;
		}

		/// <summary>
		/// リンク先の図形IDを置き換える
		/// </summary>
		/// <param name="oldID"></param>
		/// <param name="newID"></param>
		/// <param name="linkIDOnly"></param>
		public override void ReplaceLinkID(UInt32 oldID, UInt32 newID, Boolean linkIDOnly)
		{
			// Ignored for zero IDs and for a new ID that isn't an Entity in this database.
			if (oldID == 0 || newID == 0)
				return;

			Entity newEntity = FindEntity(newID) as Entity;
			if (newEntity == null)
				return;

			// Backup happens before the old ID is searched, so it is recorded even when the label
			// doesn't reference oldID.
			this.Backup();

			if (leadLineEntIDs != null && leadLineEntIDs.Contains(oldID) == true)
			{
				// Only the first occurrence of oldID is replaced, in place, so the lead order is
				// kept.
				leadLineEntIDs[leadLineEntIDs.IndexOf(oldID)] = newID;

				// Unless only the link ID should change, the format is regenerated with the new ID
				// and the RouteInfomationLink is pointed at the new entity through
				// UpdateLinkPoint.
				if (linkIDOnly == false)
				{
					this.CreateStringFormat();
					Point point = this.BasePoint;
					UpdateLinkPoint(newEntity, point);
				}
			}
			else
				GC.KeepAlive(this);
		}

		public override void ReplaceLinkID(UInt32 oldID, UInt32 newID)
		{
			// Full replacement: ID, format and anchor link.
			this.ReplaceLinkID(oldID, newID, false);
		}

		/// <summary>
		/// リンク図形の基準位置を文字の基準位置に反映する。
		/// </summary>
		/// <returns></returns>
		public Boolean UpdateLinkEntity()
		{
			// Called when the RouteInfomationLink fires. It moves the base point to the linked
			// entity's BasePoint parameter, keeping the visible text still when TextPositionLocked
			// is set. It returns false when the link is absent, has ID 0 or its target isn't a
			// FacilityEntity.
			LinkageItem linkItem = this.GetLinkageItem("RouteInfomationLink");
			if (linkItem != null)
			{
				UInt32 entID = linkItem.ID;
				if (entID != 0)
				{
					FacilityEntity ent = FindEntity(entID) as FacilityEntity;
					if (ent == null)
						return false;

					String entIDStr = null;

					// リンク図形の基準位置を取得する
					entIDStr = null;
					// A target without a BasePoint parameter leaves the base point unchanged, but
					// the method still returns true.
					if (ent.GetParameter("BasePoint", ref entIDStr))
					{
						Point basePoint = Point.Parse(entIDStr);
						this.SetBasePointNoTextMove(basePoint);
					}

					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		public override Boolean SetBasePointNoTextMove(Point newPoint)
		{
			// Moves the base point and reports whether it actually moved.
			Point orgPoint = BasePoint;

			// 文字位置が固定されている場合、文字が動かないようにオフセットを調整する
			if (TextPositionLocked == true)
			{
				// With the position locked, the offset absorbs the move: base (10,0) and offset
				// (0,0) moved to (12,0) give offset (-2,0), so base plus offset stays at (10,0).
				Point base_ = this.BasePoint - newPoint;
				Point offset = this.Offset + base_;
				this.Offset = offset;
			}

			// The BasePoint setter also calls UpdateString(null), so the linked values are
			// refreshed after the move.
			this.BasePoint = newPoint;
			Boolean diff =
					this.BasePoint.IsNear(orgPoint) == false;
			GC.KeepAlive(this);
			return diff;
		}

		public override void UpdateLinkPoint(DbEntity ent, Point selectPoint)
		{
			// Registers the RouteInfomationLink to ent's BasePoint parameter; entities that aren't
			// FacilityEntity are skipped.
			if (ent != null)
			{
				FacilityEntity ent2 = ent as FacilityEntity;
				if (ent2 != null)
				{
					// Re-adding under the same name points the anchor link at ent; NotifyLinkage
					// later routes its changes to UpdateLinkEntity.
					this.AddLinkageItem("RouteInfomationLink", ent2, "BasePoint", null);
				}
			}
		}

		public override void UpdateLinkPoint(Point selectPoint)
		{
			// Re-registers the anchor link to the current base link entity.
			DbEntity baseLinkEntity = this.GetBaseLinkEntity();
			this.UpdateLinkPoint(baseLinkEntity, selectPoint);
		}

		public override void SetOffset(Point selectPoint, Double angle, IDrawingSurface drawingSurface, Point xVector)
		{
			// The order matters. The base point is first set to the pick and the link is
			// registered; then the base moves to the entity's route-information point, and Offset
			// takes the remaining gap so that base plus offset lands on the pick.
			FacilityEntity baseLinkEntity = this.GetBaseLinkEntity() as FacilityEntity;
			if (baseLinkEntity != null)
			{
				// 選択位置を基本位置としてリンクを追加
				this.BasePoint = selectPoint;
				this.AddLinkageItem("RouteInfomationLink", baseLinkEntity, "BasePoint", null);

				// リンク先の基本位置を文字の基本位置とし、選択位置との差をオフセットに設定
				Point newBasePoint = ((IRouteInfomation)baseLinkEntity).GetRouteInfomationBasePoint(false);
				// Example: pick (5,5) and route point (2,1) give offset (3,4).
				this.BasePoint = newBasePoint;
				Point orgPoint = this.BasePoint;
				Point offset = selectPoint - orgPoint;
				this.Offset = offset;

				GC.KeepAlive(this);
			}
		}

		public override void SetOffset(Point selectPoint)
		{
			// Same steps as the overload above, without its extra arguments.
			FacilityEntity baseLinkEntity = this.GetBaseLinkEntity() as FacilityEntity;
			if (baseLinkEntity != null)
			{
				// 初期選択位置を文字の基本位置から現在選択した位置になるように基本位置とオフセットを設定
				this.BasePoint = selectPoint;

				// リンク追加
				this.AddLinkageItem("RouteInfomationLink", baseLinkEntity, "BasePoint", null);
				Point newBasePoint = ((IRouteInfomation)baseLinkEntity).GetRouteInfomationBasePoint(false);
				this.BasePoint = newBasePoint;
				Point orgPoint = this.BasePoint;
				Point offset = selectPoint - orgPoint;
				this.Offset = offset;

				GC.KeepAlive(this);
			}
		}

		public override void AddLeadLineEntity(UInt32 externalID, UInt32 id, Point @base)
		{
			// Only entities of this database (externalID 0) can become lead entities.
			if (externalID != 0)
				return;

			// Backup and the offset reset run before the ID is validated, so a zero or duplicate
			// ID still leaves the cell offsets cleared.
			this.Backup();

			if (this.blinkPartitionOffsets != null)
				this.blinkPartitionOffsets.Clear();

			// The list is created on first use, which also makes Write store LeadIDs as true from
			// now on.
			if (this.leadLineEntIDs == null)
				this.leadLineEntIDs = new List<UInt32>();
			if (id == 0 || leadLineEntIDs.Contains(id) == true)
				return;

			{
				// リンク元の図形が存在する場合、参照リンクを追加
				DbEntity baseEnt = this.FindEntity(id);
				if (baseEnt != null)
				{
					// The ID is added only when the entity exists; the label then moves to that
					// entity's base point, the format is regenerated to include it, and the anchor
					// link is registered.
					this.leadLineEntIDs.Add(id);

					// The label's base point follows the newly added entity, not the first lead
					// entity as in the other overload.
					Point pp = baseEnt.GetBasePoint();
					this.BasePoint = pp;
					this.CreateStringFormat();

					this.AddLinkageItem("RouteInfomationLink", baseEnt, "BasePoint", null);
				}
				else
					GC.KeepAlive(this);
			}
		}

		public override void AddLeadLineEntity(UInt32 externalID, UInt32 id)
		{
			// Same checks and reset as the overload above, but the base point comes from the first
			// lead entity rather than from the new one.
			if (externalID != 0)
				return;

			this.Backup();

			if (this.blinkPartitionOffsets != null)
				this.blinkPartitionOffsets.Clear();

			if (this.leadLineEntIDs == null)
				this.leadLineEntIDs = new List<UInt32>();
			if (id == 0 || leadLineEntIDs.Contains(id) == true)
				return;

			// Only an existing Entity is accepted; a missing ID just keeps the entity alive and
			// changes nothing else.
			Entity entity = this.FindEntity(id) as Entity;

			if (entity != null)
			{
				this.leadLineEntIDs.Add(id);

				FacilityEntity entity2;

				// For a facility entity with chained items 1 and 2, the base is their midpoint;
				// otherwise it is the entity's BasePoint. Example: chained points (0,0) and (4,2)
				// give (2,1).
				Entity entity3 = this.FindEntity(this.leadLineEntIDs[0]) as Entity;
				if (entity3 != null)
				{
					entity2 = entity3 as FacilityEntity;
					if (entity2 != null)
					{
						if (entity2.get_ChainedItem(1) != null &&
							entity2.get_ChainedItem(2) != null)
						{
							Point ChainAssumedBase = (entity2.get_ChainedItem(1).Point + entity2.get_ChainedItem(2).Point) * 0.5;
							this.BasePoint = ChainAssumedBase;
						}
						else
						{
							Point location = entity3.BasePoint;
							this.BasePoint = location;
						}
					}
					else
					{
						Point p = entity3.BasePoint;
						this.BasePoint = p;
					}
				}

				this.CreateStringFormat();
				// The anchor link is registered to the newly added entity, even though the base
				// point came from the first one.
				this.AddLinkageItem("RouteInfomationLink", entity, "BasePoint", null);
			}
			else
				GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定した名前を含む連携部分を置換する
		/// </summary>
		/// <param name="title"></param>
		/// <param name="replacetext"></param>
		public override void ReplaceFormat(String title, String replacetext)
		{
			// Replaces each {#Link#}...{#/Link#} block that contains title with replacetext,
			// repeating until title no longer occurs or lies outside a block.
			this.Backup();

			String originFormat = this.OriginFormat;

			while (true)
			{
				// Each pass searches from the start again, so it relies on the replacement
				// removing this occurrence of title.
				Int32 titleIndex = originFormat.IndexOf(title);
				if (titleIndex < 0)
					break;

				// The block start is the last opening tag before title, and the block end is the
				// first closing tag after it.
				Int32 linkIndex = originFormat.LastIndexOf("{#Link#}", titleIndex);
				Int32 linkIndex2 = originFormat.IndexOf("{#/Link#}", titleIndex);

				if (linkIndex >= 0 && linkIndex2 >= 0)
				{
					// 9 is the length of "{#/Link#}", so the closing tag is removed together with
					// the block.
					originFormat = originFormat.Remove(linkIndex, linkIndex2 - linkIndex + 9);
					originFormat = originFormat.Insert(linkIndex, replacetext);
				}
				else
					break;
			}

			// Assigning through the property regenerates StringFormat and the links from the
			// edited template.
			this.OriginFormat = originFormat;
		}

		/// <summary>
		/// 連携による文章の変更を取得・文章を反映（表示上の文字列のみ）
		/// </summary>
		/// <param name="linkageName"></param>
		public override void UpdateString(String linkageName)
		{
			// 連携先変更情報を文字格納配列に反映する
			StringCollection textAry = new StringCollection();
			// Re-reads the linked values for segments named linkageName, or for all segments when
			// it is null or empty. Each changed segment immediately updates its five fields,
			// stringFormat and Setting.String, and clears the cell offsets when the visible string
			// changed.
			StringCollection entityIDAry = new StringCollection();
			StringCollection propertyIDAry = new StringCollection();
			StringCollection parameterTypeAry = new StringCollection();
			StringCollection stringAry = new StringCollection();
			StringConvert.DivStringFormat(StringFormat, textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

			// 変更のあった連携リンク情報を基に文章を修正
			for (int i = 0; i < stringAry.Count; i++)
			{
				String linkageName2 = textAry[i];
				if (linkageName2 != null)
				{
					// An empty name matches every segment; NotifyLinkage passes the specific
					// TextLink name, and the BasePoint setter passes null.
					if (linkageName2 == linkageName || String.IsNullOrEmpty(linkageName))
					{
						String entityIDW = entityIDAry[i];
						String propertyIDW = propertyIDAry[i];
						String parameterTypeW = parameterTypeAry[i];

						String valueW;
						valueW = stringAry[i];
						// All five fields are written back, so a missing target turns the segment
						// into plain text in the stored format.
						if (this.IsChangeLinkageValue(ref linkageName2, ref entityIDW, ref propertyIDW, ref parameterTypeW, ref valueW))
						{
							textAry[i] = linkageName2;
							entityIDAry[i] = entityIDW;
							propertyIDAry[i] = propertyIDW;
							parameterTypeAry[i] = parameterTypeW;
							stringAry[i] = valueW;

							// Backup runs once per changed segment, before any state changes for
							// that segment.
							this.Backup();

							stringFormat = StringConvert.JoinStringFormat(textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

							Setting basicsetting = primitive.Setting;
							// 文字の変更があった場合にはブリンク区画の文字位置情報を破棄する
							String revString = this.ReviceString(StringConvert.JoinStringFormat(stringAry));
							// Offsets are dropped only when the visible text differs, so a
							// refreshed ID with the same value keeps the manual cell moves.
							if (basicsetting.String != revString)
							{
								if (this.blinkPartitionOffsets != null)
									this.blinkPartitionOffsets.Clear();
							}
							basicsetting.String = revString;

							primitive.Setting = basicsetting;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 元の書式から文章の書式を作成して反映する
		/// </summary>
		public override void CreateStringFormat()
		{
			// Regenerates the format from the template and assigns it through the StringFormat
			// setter, which rebuilds the TextLink items and refreshes the values.
			this.Backup();
			StringFormat = this.GetStringFormat();
		}

		public override void UpdateDisplayText()
		{
			// Recomputes Setting.String from the template without touching stringFormat or the
			// linkage items.
			this.Backup();

			Setting setting = primitive.Setting;
			setting.String = this.GetDisplayText();
			primitive.Setting = setting;

			GC.KeepAlive(this);
		}

		public override void UpdateExtendedDecorationSpace()
		{
			// Keeps the spacing at no more than a sixth of the decoration size. A diameter of 6
			// allows up to 1; a spacing of 1.5 with diameter 6 becomes RoundEntity(1).
			if (this.IsCircleExtendedDecorationTypeForBlinkPartition())
			{
				Double circleScale = this.ExtendedDecorationSpace * 6;
				if (circleScale > this.ExtendedDecorationSize)
					this.ExtendedDecorationSpace = Calc.RoundEntity(this.ExtendedDecorationSize / 6);
			}
			else
			{
				// Non-circle types use the smaller of width and height: a 6 by 3 frame caps the
				// spacing at 0.5.
				Double sizeMin = System.Math.Min(this.ExtendedDecorationSizeW, this.ExtendedDecorationSizeH);
				if ((this.ExtendedDecorationSpace * 6) > sizeMin)
					this.ExtendedDecorationSpace = Calc.RoundEntity(sizeMin / 6);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds snap candidates around the column cells for the auxiliary move: each text's
		/// anchor plus eight neighbors one step away along the display vector, its perpendicular
		/// and the diagonals. Duplicates are removed.
		/// </summary>
		public PointArray GetAuxiliaryPoint(IDrawingSurface drawingSurface)
		{
			// 補助点の取得
			PointArray picksUpPoints1 = new PointArray();

			PointArray edges;

			// 表示中の各文字の位置を取得する
			PrimitiveList decoratedTextsList = this.CreatePrimitiveList();
			// Anchors are read from a fresh primitive list, in the cell order the layout produced.
			for (int i = 0; i < decoratedTextsList.Count; ++i)
			{
				Text text = decoratedTextsList[i] as Text;
				if (text != null)
				{
					Point basePoint = text.BasePoint;
					Point off = text.Offset;
					basePoint += off;
					picksUpPoints1.Add(basePoint);
				}
			}

			// The edge copy keeps the original anchors while new points are appended to
			// picksUpPoints1.
			edges = picksUpPoints1.Clone();

			if (picksUpPoints1.Count > 1)
			{
				Point ipoint = edges[0];
				// 文字間の長さ
				Point second = edges[1] - ipoint;
				// The step is the distance between the first two anchors, roughly one cell pitch.
				// The vector is used as GetDispVector returned it, while its perpendicular is
				// normalized.
				Double distance = second.Length();
				Point vector = this.Vector;
				Point normal = this.Normal;
				if (drawingSurface != null)
					this.GetDispVector(drawingSurface, ref vector, ref normal);
				// Cross(vector, normal) gives the direction across the text line for the vertical
				// neighbors.
				Point vector_v = Point.Cross(vector, normal);
				Point vector_h = vector_v.UnitVector();

				for (int i = 0; i < edges.Count; ++i)
				{
					Point normal10 = vector * distance;
					Point pick10 = edges[i] + normal10;
					picksUpPoints1.Add(pick10);

					Point normal9 = vector * distance;
					Point pick9 = edges[i] - normal9;
					picksUpPoints1.Add(pick9);

					Point normal8 = vector_h * distance;
					Point pick8 = edges[i] + normal8;
					picksUpPoints1.Add(pick8);

					Point normal7 = vector_h * distance;
					Point pick7 = edges[i] - normal7;
					picksUpPoints1.Add(pick7);

					Point normal6 = vector_h * distance;
					Point normal5 = vector * distance;
					Point pick6 = edges[i] + normal5 + normal6;
					picksUpPoints1.Add(pick6);

					Point normal4 = vector_h * distance;
					Point normal3 = vector * distance;
					Point pick5 = edges[i] + normal3 - normal4;
					picksUpPoints1.Add(pick5);

					Point normal2 = vector_h * distance;
					Point normal11 = vector * distance;
					Point pick4 = edges[i] - normal11 + normal2;
					picksUpPoints1.Add(pick4);

					Point normal1 = vector_h * distance;
					Point normal0 = vector * distance;
					Point pick3 = edges[i] - normal0 - normal1;
					picksUpPoints1.Add(pick3);
				}
			}
			else if (edges.Count > 0)
			{
				// With a single text, the whole label box is used as the step. With no text at all
				// no extra points are added.
				Box box = this.GetBoundingBox();
				// With a single text, the label box width and height are the steps; with no text
				// at all only the anchors are returned, and the list is empty.
				Point vec_box = box.Vector * box.Width;
				Point pick1 = edges[0] + vec_box;
				picksUpPoints1.Add(pick1);

				Point vec_box1 = box.Vector * box.Width;
				Point pick2 = edges[0] - vec_box1;
				picksUpPoints1.Add(pick2);

				Point vec_yv = box.YVector * box.Height;
				Point pick3 = edges[0] + vec_yv;
				picksUpPoints1.Add(pick3);

				Point vec_yv1 = box.YVector * box.Height;
				Point pick4 = edges[0] - vec_yv1;
				picksUpPoints1.Add(pick4);

				Point vec_yv2 = box.YVector * box.Height;
				Point vec_box2 = box.Vector * box.Width;
				Point pick5 = edges[0] + vec_box2 + vec_yv2;
				picksUpPoints1.Add(pick5);

				Point vec_yv3 = box.YVector * box.Height;
				Point vec_box3 = box.Vector * box.Width;
				Point pick6 = edges[0] + vec_box3 - vec_yv3;
				picksUpPoints1.Add(pick6);

				Point vec_yv4 = box.YVector * box.Height;
				Point vec_box4 = box.Vector * box.Width;
				Point pick7 = edges[0] - vec_box4 + vec_yv4;
				picksUpPoints1.Add(pick7);

				Point vec_yv5 = box.YVector * box.Height;
				Point vec_box5 = box.Vector * box.Width;
				Point pick8 = edges[0] - vec_box5 - vec_yv5;
				picksUpPoints1.Add(pick8);
			}

			// 重複点を取り除く
			picksUpPoints1.RemoveSamePoint();

			GC.KeepAlive(this);
			return picksUpPoints1;
		}

		public override Boolean IsBlinkPartitionText()
		{
			return true;
		}

		public void ClearBlinkPartitionOffsets()
		{
			// Clears the cell offsets; with no dictionary, it neither backs up nor creates one.
			if (this.blinkPartitionOffsets != null)
			{
				this.Backup();
				this.blinkPartitionOffsets.Clear();

				GC.KeepAlive(this);
			}
		}

		////////////////////////////////////////////////////////////////////////////////
		// private
		////////////////////////////////////////////////////////////////////////////////

		private String GetStringFormat()
		{
			// Expands the template into the format. It returns "" for an empty template and the
			// current StringFormat when no lead entity exists.
			String title = EntityIDKey;
			String srcFormat = this.StringFormat;
			String changedFormat;

			if (String.IsNullOrEmpty(this.OriginFormat))
			{
				GC.KeepAlive(this);
				return "";
			}

			// The first existing lead entity only triggers the expansion. The copies are then
			// built for every lead ID, including any that no longer resolve, and the loop breaks.
			if (this.leadLineEntIDs != null && this.leadLineEntIDs.Count > 0)
			{
				foreach (UInt32 eid in this.leadLineEntIDs)
				{
					if (this.FindEntity(eid) == null)
						continue;

					changedFormat = "";

					String reviceString = "StaticSettings.Facility.RouteInfomationSeparater";
					// The separator comes from the application settings, with "、" as the default.
					String sep = ValleLia.Application.Settings.GetString(reviceString, "、");
					// 右寄せの場合は逆順に並べる
					if (this.BaseAlignment == Alignment.RightTop ||
						this.BaseAlignment == Alignment.Right ||
						this.BaseAlignment == Alignment.RightBottom)
					{
						// Right alignments join in reverse. With IDs 3 and 5, the copies for 5 and
						// 3 are joined in that order; left and center alignments join 3 then 5.
						for (int i = this.leadLineEntIDs.Count - 1; i >= 0; i--)
						{
							if (string.IsNullOrEmpty(changedFormat) == false)
								changedFormat += sep;

							// Each copy is the whole template with EntityIDKey replaced by one
							// lead ID.
							changedFormat += originFormat.Replace(title, this.leadLineEntIDs[i].ToString());
						}
					}
					else
					{
						for (int i = 0; i < this.leadLineEntIDs.Count; i++)
						{
							if (string.IsNullOrEmpty(changedFormat) == false)
								changedFormat += sep;

							changedFormat += originFormat.Replace(title, this.leadLineEntIDs[i].ToString());
						}
					}

					// With several lead entities, newlines become spaces so the joined text stays
					// on one line.
					if (this.leadLineEntIDs.Count > 1)
					{
						changedFormat = changedFormat.Replace("\n", " ");
					}

					srcFormat = changedFormat;

					break;
				}
			}

			GC.KeepAlive(this);
			return srcFormat;

		}

		private String GetDisplayText()
		{
			// Uses the same field walk as the StringFormat setter's no-rebuild mode, but on a
			// fresh GetStringFormat result, and it stores nothing. Segments adopt existing
			// TextLink names by target ID, and their values are refreshed.
			String linkageName = null;

			String srcFormat = this.GetStringFormat();

			StringCollection textAry = new StringCollection();
			StringCollection entityIDAry = new StringCollection();
			StringCollection propertyIDAry = new StringCollection();
			StringCollection parameterTypeAry = new StringCollection();
			StringCollection stringAry = new StringCollection();
			StringConvert.DivStringFormat(srcFormat, textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

			for (int i = 0; i < textAry.Count; i++)
			{
				// As in the setter, the lowest-index matching TextLink item supplies the name.
				for (int ii = this.CountLinkageItem() - 1; ii >= 0; --ii)
				{
					LinkageItem linkItem = this.GetLinkageItem(ii);
					if (linkItem != null && linkItem.Name.StartsWith("TextLink") && linkItem.ID == StringConvert.ToUInt32(entityIDAry[i]))
						textAry[i] = linkItem.Name;
				}

				linkageName = textAry[i];
				if (linkageName != null)
				{
					String entityIDStr = entityIDAry[i];
					String propertyIDStr = propertyIDAry[i];
					String parameterTypeStr = parameterTypeAry[i];
					String valueStr = stringAry[i];

					if (this.IsChangeLinkageValue(ref linkageName, ref entityIDStr, ref propertyIDStr, ref parameterTypeStr, ref valueStr))
						stringAry[i] = valueStr;
				}
			}

			// Empty parentheses are stripped, the same as for the stored display string.
			String revRetString = this.ReviceString(StringConvert.JoinStringFormat(stringAry));

			GC.KeepAlive(this);
			return revRetString;
		}

		protected override void RemoveOtherRouteInfomation(DbEntity ent, String param1)
		{
			// Deletes other labels of this class linked to ent that share this label's offset and
			// viewport name and carry a RouteInfomationLink whose first parameter is param1; an
			// empty param1 matches any.
			List<UInt32> ids = ent.GetLinkedList();
			if (ids == null)
			{
				GC.KeepAlive(this);
				return;
			}

			// Nothing happens when ent has no linked list.
			foreach (UInt32 id in ids)
			{
				BlinkPartitionText bt = this.FindEntity(id) as BlinkPartitionText;
				if (bt == null)
					continue;

				// 連携情報を探す
				for (Int32 k = bt.CountLinkageItem() - 1; k >= 0; --k)
				{
					// Only linkage items whose names start with RouteInfomationLink qualify a
					// label for deletion.
					LinkageItem linkItem = bt.GetLinkageItem(k);
					if (linkItem == null || linkItem.Name.StartsWith("RouteInfomationLink") == false)
						continue;

					Point offset = this.Offset;
					if (bt.Offset == offset &&
						this.ViewportName == bt.ViewportName &&
						(String.IsNullOrEmpty(param1) || linkItem.Parameter1 == param1))
					{
						// At most one deletion per label; the scan moves to the next linked ID
						// afterwards.
						bt.Delete();
						break;
					}
				}
			}

			GC.KeepAlive(this);
		}

		protected override String ReviceString(String value)
		{
			// Only exact "()" and "（）" pairs are removed; brackets holding spaces stay.
			String revString = value.Replace("()", "");
			revString = revString.Replace("（）", "");

			GC.KeepAlive(this);
			return revString;
		}

		public override String EntityType
		{
			// Type name that EntityTypeName reports and IsNearShapeForOverlapEntity compares.
			get { return "Facility.BlinkPartitionText.BlinkPartitionText"; }
		}

		public override Boolean NotSearchForShadingOfViewportBar
		{
			// These labels are never searched when producing shading for a viewport bar.
			get { return true; }
		}

		public override Int32 SortNoForExport2D
		{
			// Fixed export sort position among the entity types.
			get { return 4; }
		}

		public override DbEntity Clone()
		{
			// A fresh instance filled through Copy, so the clone has its own Text, its own lead
			// list and its own offset arrays.
			BlinkPartitionText ent = new BlinkPartitionText();
			ent.Copy(this);
			return ent;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			// The base state is copied first, then this class's fields.
			base.Copy(sourceEntity);
			BlinkPartitionText sourceText = sourceEntity as BlinkPartitionText;
			if (sourceText != null)
			{
				// The source primitive is copied into this label's existing Text, so its own
				// primitive is kept rather than shared.
				primitive.Copy(sourceText.primitive);
				stringFormat = sourceText.stringFormat;
				originFormat = sourceText.originFormat;

				// The lead IDs are copied into a new list, so editing the clone's leads doesn't
				// affect the source.
				if (sourceText.leadLineEntIDs == null)
					leadLineEntIDs = null;
				else
				{
					leadLineEntIDs = new List<UInt32>();
					leadLineEntIDs.AddRange(sourceText.leadLineEntIDs);
				}

				positionLink = sourceText.positionLink;
				tentative = sourceText.tentative;
				reversePosition = sourceText.reversePosition;
				offsetAngle = sourceText.offsetAngle;
				textPositionLocked = sourceText.textPositionLocked;
				extendedDecorationSizeW = sourceText.extendedDecorationSizeW;
				extendedDecorationSizeH = sourceText.extendedDecorationSizeH;
				extendedDecorationSpace = sourceText.extendedDecorationSpace;
				extendedDecorationForBlinkPartition = sourceText.extendedDecorationForBlinkPartition;
				columnDisplay = sourceText.columnDisplay;
				columnNumber = sourceText.columnNumber;
				isBlinkPartitionReverse = sourceText.isBlinkPartitionReverse;
				keepTextVector = sourceText.keepTextVector;

				// Each offset array is cloned. When the source has no offsets, this label's
				// existing ones are left as they are.
				if (sourceText.blinkPartitionOffsets != null)
				{
					if (blinkPartitionOffsets == null)
						blinkPartitionOffsets = new Dictionary<uint, PointArray>();
					blinkPartitionOffsets.Clear();
					foreach (UInt32 id in sourceText.blinkPartitionOffsets.Keys)
						blinkPartitionOffsets[id] = sourceText.blinkPartitionOffsets[id].Clone();
				}

				baseAlignment = sourceText.baseAlignment;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			// Reads the keys written by Write, in the same order.
			base.Read(reader);
			primitive.Read(reader, "Primitive.");
			reader.ReadString("StringFormat", ref stringFormat);
			reader.ReadBoolean("Tentative", ref tentative);
			reader.ReadString("OriginFormat", ref originFormat);

			// LeadIDs false restores a null list, which keeps the label undrawn until
			// AddLeadLineEntity runs.
			Boolean hasIDs = false;
			reader.ReadBoolean("LeadIDs", ref hasIDs);
			if (hasIDs == false)
				leadLineEntIDs = null;
			else
			{
				leadLineEntIDs = new List<UInt32>();
				Int32 count = 0;
				reader.ReadInt32("Count", ref count);
				UInt32 id = 0;
				// IDs are read through ReadID from keys "LeadID.0" to "LeadID.<Count-1>".
				for (Int32 i = 0; i < count; i++)
				{
					reader.ReadID("LeadID." + i, ref id);
					leadLineEntIDs.Add(id);
				}
			}

			reader.ReadBoolean("PositionLink", ref positionLink);
			reader.ReadBoolean("ReversePosition", ref reversePosition);
			reader.ReadDouble("OffsetAngle", ref offsetAngle);
			reader.ReadBoolean("TextPositionLocked", ref textPositionLocked);
			reader.ReadDouble("ExtendedDecorationSizeW", ref extendedDecorationSizeW);
			reader.ReadDouble("ExtendedDecorationSizeH", ref extendedDecorationSizeH);
			reader.ReadDouble("ExtendedDecorationSpace", ref extendedDecorationSpace);
			reader.ReadEnum<ExtendedDecorationTypeForBlinkPartition>("ExtendedDecorationForBlinkPartition", ref extendedDecorationForBlinkPartition);
			reader.ReadBoolean("ColumnDisplay", ref columnDisplay);
			reader.ReadInt32("ColumnNumber", ref columnNumber);
			reader.ReadBoolean("IsBlinkPartitionReverse", ref isBlinkPartitionReverse);
			reader.ReadBoolean("KeepTextVector", ref keepTextVector);

			// The dictionary is cleared only when the stored count is positive; a count of 0
			// leaves any offsets already in memory.
			Int32 blinkPartitionOffsetCount = 0;
			reader.ReadInt32("BlinkPartitionOffsetCount", ref blinkPartitionOffsetCount);
			if (blinkPartitionOffsetCount > 0)
			{
				if (blinkPartitionOffsets == null)
					blinkPartitionOffsets = new Dictionary<uint, PointArray>();
				blinkPartitionOffsets.Clear();
			}
			for (Int32 ii = 0; ii < blinkPartitionOffsetCount; ++ii)
			{
				UInt32 blinkPartitionOffsetKey = 0;
				reader.ReadUInt32("BlinkPartitionOffset.Key" + ii, ref blinkPartitionOffsetKey);
				// The first entry for a key wins; a later entry with the same key is skipped.
				if (!blinkPartitionOffsets.ContainsKey(blinkPartitionOffsetKey))
				{
					Int32 blinkPartitionOffsetCount2 = 0;
					reader.ReadInt32("BlinkPartitionOffsetCount" + ii, ref blinkPartitionOffsetCount2);
					var blinkPartitionOffsetPtAry2 = new PointArray();
					for (Int32 iBlinkPartitionOffsetCount2 = 0; iBlinkPartitionOffsetCount2 < blinkPartitionOffsetCount2; ++iBlinkPartitionOffsetCount2)
					{
						Point blinkPartitionOffset2 = new Point();
						reader.ReadPoint("BlinkPartitionOffset.Center." + ii + "." + iBlinkPartitionOffsetCount2, ref blinkPartitionOffset2);
						blinkPartitionOffsetPtAry2.Add(blinkPartitionOffset2);
					}
					blinkPartitionOffsets[blinkPartitionOffsetKey] = blinkPartitionOffsetPtAry2;
				}
			}

			// BaseAlignment is read last, matching its position in Write.
			reader.ReadEnum<Alignment>("BaseAlignment", ref baseAlignment);

			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			// Writes the base state, the primitive under the "Primitive." prefix, then this
			// class's fields under fixed keys that Read expects.
			base.Write(writer);
			primitive.Write(writer, "Primitive.");
			writer.WriteString("StringFormat", stringFormat);
			writer.WriteBoolean("Tentative", tentative);
			writer.WriteString("OriginFormat", originFormat);

			// LeadIDs records whether the list exists, so an empty list and a null list round-trip
			// differently.
			Boolean ids = (this.leadLineEntIDs != null);
			writer.WriteBoolean("LeadIDs", ids);
			if (ids == true)
			{
				writer.WriteInt32("Count", this.leadLineEntIDs.Count);
				for (Int32 i = 0; i < this.leadLineEntIDs.Count; i++)
					writer.WriteID("LeadID." + i, this.leadLineEntIDs[i]);
			}

			writer.WriteBoolean("PositionLink", positionLink);
			writer.WriteBoolean("ReversePosition", reversePosition);
			writer.WriteDouble("OffsetAngle", offsetAngle);
			writer.WriteBoolean("TextPositionLocked", textPositionLocked);
			writer.WriteDouble("ExtendedDecorationSizeW", extendedDecorationSizeW);
			writer.WriteDouble("ExtendedDecorationSizeH", extendedDecorationSizeH);
			writer.WriteDouble("ExtendedDecorationSpace", extendedDecorationSpace);
			writer.WriteEnum<ExtendedDecorationTypeForBlinkPartition>("ExtendedDecorationForBlinkPartition", extendedDecorationForBlinkPartition);
			writer.WriteBoolean("ColumnDisplay", columnDisplay);
			writer.WriteInt32("ColumnNumber", columnNumber);
			writer.WriteBoolean("IsBlinkPartitionReverse", isBlinkPartitionReverse);
			writer.WriteBoolean("KeepTextVector", keepTextVector);

			// Offsets are written as a count and then, per entry, a key, a point count and the
			// points, numbered in dictionary enumeration order. Nothing is written when the
			// dictionary is null.
			if (this.blinkPartitionOffsets != null)
			{
				writer.WriteInt32("BlinkPartitionOffsetCount", blinkPartitionOffsets.Count);
				Int32 bpCount = 0;
				foreach (UInt32 blinkPartitionOffsetKey in this.blinkPartitionOffsets.Keys)
				{
					writer.WriteUInt32("BlinkPartitionOffset.Key" + bpCount, blinkPartitionOffsetKey);
					PointArray blinkPartitionOffsetPtAry = this.blinkPartitionOffsets[blinkPartitionOffsetKey];
					writer.WriteInt32("BlinkPartitionOffsetCount" + bpCount, blinkPartitionOffsetPtAry.Count);
					for (Int32 iBp = 0; iBp < blinkPartitionOffsetPtAry.Count; ++iBp)
					{
						Point blinkPartitionOffset = blinkPartitionOffsetPtAry[iBp];
						writer.WritePoint("BlinkPartitionOffset.Center." + bpCount + "." + iBp, blinkPartitionOffset);
					}
					++bpCount;
				}
			}
			
			// Written last, after the offsets, matching Read.
			writer.WriteEnum<Alignment>("BaseAlignment", baseAlignment);

			GC.KeepAlive(this);
		}

		public override Boolean GetParameter(String name, ref String value)
		{
			// Base parameters take precedence. Both StringFormat and RouteInfomationText return
			// the format; NumberOfColumns and ColumnReverse map to ColumnNumber and
			// IsBlinkPartitionReverse.
			if (base.GetParameter(name, ref value) == true)
				return true;

			if (name == "Normal")
			{
				Point p = this.Normal;
				value = p.ToString();
			}
			else if (name == "Vector")
			{
				Point p = this.Vector;
				value = p.ToString();
			}
			else if (name == "YVector")
			{
				Point p = this.YVector;
				value = p.ToString();
			}
			else if (name == "PenColor")
			{
				Int16 p = this.PenColor;
				value = p.ToString();
			}
			else if (name == "PenWidth")
			{
				Int16 p = this.PenWidth;
				value = p.ToString();
			}
			else if (name == "PenPattern")
			{
				Int16 p = this.PenPattern;
				value = p.ToString();
			}
			else if (name == "CGColor")
			{
				UInt32 p = this.CGColor;
				value = p.ToString();
			}
			else if (name == "Tentative")
			{
				Boolean p = this.Tentative;
				value = p.ToString();
			}
			else if (name == "String")
			{
				value = this.String;
			}
			else if (name == "StringFormat")
			{
				value = this.StringFormat;
			}
			else if (name == "RouteInfomationText")
			{
				value = this.StringFormat;
			}
			else if (name == "FontName")
			{
				value = this.FontName;
			}
			else if (name == "Bold")
			{
				Boolean p = this.Bold;
				value = p.ToString();
			}
			else if (name == "Italic")
			{
				Boolean p = this.Italic;
				value = p.ToString();
			}
			else if (name == "Size")
			{
				Double p = this.Size;
				value = p.ToString();
			}
			else if (name == "FontRatio")
			{
				// Reported as a percentage: a ratio of 1.2 reads as 120.
				Double p = this.FontRatio * 100;
				value = p.ToString();
			}
			else if (name == "ScaleModePaper")
			{
				Boolean p = this.ScaleModePaper;
				value = p.ToString();
			}
			else if (name == "StandardScale")
			{
				Double p = this.StandardScale;
				value = p.ToString();
			}
			else if (name == "TextType")
			{
				value = this.TextType.ToString();
			}
			else if (name == "Angle")
			{
				Double p = this.Angle;
				value = p.ToString();
			}
			else if (name == "OffsetAngle")
			{
				Double p = this.OffsetAngle;
				value = p.ToString();
			}
			else if (name == "CharVacancy")
			{
				Double p = this.CharVacancy;
				value = p.ToString();
			}
			else if (name == "LineVacancy")
			{
				Double p = this.LineVacancy;
				value = p.ToString();
			}
			else if (name == "HorizontalMargin")
			{
				Double p = this.HorizontalMargin;
				value = p.ToString();
			}
			else if (name == "VerticalMargin")
			{
				Double p = this.VerticalMargin;
				value = p.ToString();
			}
			else if (name == "BaseAlignmentExHideAuto")
			{
				// Reports the alignment name alone, while SetParameter also accepts a suffix after
				// a colon.
				value = this.BaseAlignment.ToString();
			}
			else if (name == "Background")
			{
				Boolean p = this.Background;
				value = p.ToString();
			}
			else if (name == "ReversePosition")
			{
				Boolean p = this.ReversePosition;
				value = p.ToString();
			}
			else if (name == "BasePoint")
			{
				Point p = this.BasePoint;
				value = p.ToString();
			}
			else if (name == "Offset")
			{
				Point p = this.Offset;
				value = p.ToString();
			}
			else if (name == "AutoResizeOfOffset")
			{
				Boolean p = this.AutoResizeOfOffset;
				value = p.ToString();
			}
			else if (name == "TextPositionLocked")
			{
				Boolean p = this.TextPositionLocked;
				value = p.ToString();
			}
			else if (name == "ExtendedDecorationSizeW")
			{
				Double p = this.ExtendedDecorationSizeW;
				value = p.ToString();
			}
			else if (name == "ExtendedDecorationSizeH")
			{
				Double p = this.ExtendedDecorationSizeH;
				value = p.ToString();
			}
			else if (name == "ExtendedDecorationSize")
			{
				Double p = this.ExtendedDecorationSize;
				value = p.ToString();
			}
			else if (name == "ExtendedDecorationSpace")
			{
				Double p = this.ExtendedDecorationSpace;
				value = p.ToString();
			}
			else if (name == "ExtendedDecorationForBlinkPartition")
			{
				value = this.ExtendedDecorationForBlinkPartition.ToString();
			}
			else if (name == "ColumnDisplay")
			{
				Boolean p = this.ColumnDisplay;
				value = p.ToString();
			}
			else if (name == "NumberOfColumns")
			{
				Int32 p = this.ColumnNumber;
				value = p.ToString();
			}
			else if (name == "ColumnReverse")
			{
				Boolean p = this.IsBlinkPartitionReverse;
				value = p.ToString();
			}
			else if (name == "KeepTextVector")
			{
				Boolean p = this.KeepTextVector;
				value = p.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		public override Boolean SetParameter(String name, String value)
		{
			// Base parameters take precedence. Normal, Vector, YVector, String and
			// RouteInfomationText are read-only here, since they have no branch.
			if (base.SetParameter(name, value) == true)
				return true;

			else if (name == "PenColor")
				this.PenColor = StringConvert.ToInt16(value);
			else if (name == "PenWidth")
				this.PenWidth = StringConvert.ToInt16(value);
			else if (name == "PenPattern")
				this.PenPattern = StringConvert.ToInt16(value);
			else if (name == "CGColor")
				this.CGColor = StringConvert.ToUInt32(value);
			else if (name == "Tentative")
				this.Tentative = StringConvert.ToBoolean(value);
			else if (name == "StringFormat")
				StringFormat = value;
			else if (name == "FontName")
				this.FontName = value;
			else if (name == "Bold")
				this.Bold = StringConvert.ToBoolean(value);
			else if (name == "Italic")
				this.Italic = StringConvert.ToBoolean(value);
			else if (name == "Size")
				this.Size = StringConvert.ToDouble(value);
			else if (name == "FontRatio")
				this.FontRatio = StringConvert.ToDouble(value) * 0.01;
			else if (name == "ScaleModePaper")
				this.ScaleModePaper = StringConvert.ToBoolean(value);
			else if (name == "StandardScale")
				this.StandardScale = StringConvert.ToDouble(value);
			else if (name == "TextType")
				this.TextType = StringConvert.ToEnum<Text.DrawingType>(value);
			else if (name == "Angle")
				this.Angle = StringConvert.ToDouble(value);
			else if (name == "OffsetAngle")
				this.OffsetAngle = StringConvert.ToDouble(value);
			else if (name == "CharVacancy")
				this.CharVacancy = StringConvert.ToDouble(value);
			else if (name == "LineVacancy")
				this.LineVacancy = StringConvert.ToDouble(value);
			else if (name == "HorizontalMargin")
				this.HorizontalMargin = StringConvert.ToDouble(value);
			else if (name == "VerticalMargin")
				this.VerticalMargin = StringConvert.ToDouble(value);
			else if (name == "BaseAlignmentExHideAuto")
			{
				// Only the part before the first colon is parsed, so "LeftTop:x" sets LeftTop.
				String[] vs = value.Split(':');
				this.BaseAlignment = StringConvert.ToEnum<Alignment>(vs[0]);
			}
			else if (name == "Background")
				this.Background = StringConvert.ToBoolean(value);
			else if (name == "ReversePosition")
				this.ReversePosition = StringConvert.ToBoolean(value);
			else if (name == "BasePoint")
			{
				Point p = Point.Parse(value);
				this.BasePoint = p;
			}
			else if (name == "Offset")
			{
				Point p = Point.Parse(value);
				this.Offset = p;
			}
			else if (name == "AutoResizeOfOffset")
				this.AutoResizeOfOffset = StringConvert.ToBoolean(value);
			else if (name == "TextPositionLocked")
				this.TextPositionLocked = StringConvert.ToBoolean(value);

			else if (name == "ExtendedDecorationSize")
			{
				// Each decoration change is followed by UpdateExtendedDecorationSpace, so the
				// spacing stays within a sixth of the new size.
				this.ExtendedDecorationSize = StringConvert.ToDouble(value);
				this.UpdateExtendedDecorationSpace();
			}
			else if (name == "ExtendedDecorationSizeW")
			{
				this.ExtendedDecorationSizeW = StringConvert.ToDouble(value);
				this.UpdateExtendedDecorationSpace();
			}
			else if (name == "ExtendedDecorationSizeH")
			{
				this.ExtendedDecorationSizeH = StringConvert.ToDouble(value);
				this.UpdateExtendedDecorationSpace();
			}
			else if (name == "ExtendedDecorationSpace")
			{
				this.ExtendedDecorationSpace = StringConvert.ToDouble(value);
				this.UpdateExtendedDecorationSpace();
			}
			else if (name == "ExtendedDecorationForBlinkPartition")
			{
				this.ExtendedDecorationForBlinkPartition = StringConvert.ToEnum<BlinkPartitionText.ExtendedDecorationTypeForBlinkPartition>(value);
				this.UpdateExtendedDecorationSpace();
			}
			else if (name == "ColumnDisplay")
				this.ColumnDisplay = StringConvert.ToBoolean(value);
			else if (name == "NumberOfColumns")
				this.ColumnNumber = StringConvert.ToInt32(value);
			else if (name == "ColumnReverse")
				this.IsBlinkPartitionReverse = StringConvert.ToBoolean(value);
			else if (name == "KeepTextVector")
				this.KeepTextVector = StringConvert.ToBoolean(value);
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
        }

        public override Boolean CheckParameters(StringCollection errs)
        {
            // Size and FontRatio are checked in an else-if chain, so at most one of those two
            // messages appears. The decoration size check runs separately.
            Boolean ret = true;

            // The messages are user-facing text added to errs; a null errs only suppresses them.
            if (this.Size <= 0)
            {
                ret = false;
                if (errs != null)
                    errs.Add("サイズに0以下の数値は指定できません");
            }
            else if (this.FontRatio <= 0)
            {
                ret = false;
                if (errs != null)
                    errs.Add("縦横比に0以下の数値は指定できません");
            }

            // 囲み線がサイズをもつ場合、0以下のサイズは禁止
            if (IsCircleExtendedDecorationTypeForBlinkPartition())
            {
                // Both branches test ExtendedDecorationSize, the width; they differ only in the
                // message.
                if (this.ExtendedDecorationSize <= 0)
                {
                    ret = false;
                    if (errs != null)
                        errs.Add("直径、もしくは半径に0以下の数値は指定できません");
                }
            }
            else
            {
                if (ExtendedDecorationSize <= 0)
                {
                    ret = false;
                    if (errs != null)
                        errs.Add("横に0以下の数値は指定できません");
                }
            }

            GC.KeepAlive(this);
            return ret;
        }

        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // StandardScale is listed only in model mode, the decoration size only for circle
            // types, and the column options only while column display is on.
            StringCollection list = base.GetParameterNamesOfParameterLink();

            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Design.CGColor");
            list.Add("Text.StringFormat");
            list.Add("Text.FontName");
            list.Add("Text.Bold");
            list.Add("Text.Italic");
            list.Add("Text.Size");
            list.Add("Text.FontRatio");
            list.Add("Text.ScaleModePaper");
            if (this.ScaleModePaper == false)
                list.Add("Text.StandardScale");
            list.Add("Text.ExtendedDecorationForBlinkPartition");
            if (this.IsCircleExtendedDecorationTypeForBlinkPartition())
                list.Add("Text.ExtendedDecorationSize");
            list.Add("Paragraph.OffsetAngle");
            list.Add("Paragraph.BaseAlignmentExHideAuto");
            list.Add("Paragraph.Background");
            list.Add("Paragraph.ReversePosition");
            list.Add("Paragraph.ColumnDisplay");
            if (this.ColumnDisplay)
            {
                list.Add("Paragraph.NumberOfColumns");
                list.Add("Paragraph.ColumnReverse");
                list.Add("Paragraph.KeepTextVector");
            }
            list.Add("Geometry.BasePoint");
            list.Add("Geometry.Offset");
            list.Add("Geometry.AutoResizeOfOffset");

            GC.KeepAlive(this);
            return list;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Differs from the parameter-link names: it adds Tentative, TextPositionLocked, Normal
            // and Vector, uses RouteInfomationText for the format, and omits AutoResizeOfOffset.
            StringCollection list = base.GetPropertyIDs(arg);

            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Design.Tentative");
            list.Add("Design.CGColor");
            list.Add("Text.RouteInfomationText");
            list.Add("Text.FontName");
            list.Add("Text.Bold");
            list.Add("Text.Italic");
            list.Add("Text.Size");
            list.Add("Text.FontRatio");
            list.Add("Text.ScaleModePaper");
            if (this.ScaleModePaper == false)
                list.Add("Text.StandardScale");
            list.Add("Text.ExtendedDecorationForBlinkPartition");
            if (this.IsCircleExtendedDecorationTypeForBlinkPartition())
                list.Add("Text.ExtendedDecorationSize");
            list.Add("Paragraph.OffsetAngle");
            list.Add("Paragraph.BaseAlignmentExHideAuto");
            list.Add("Paragraph.Background");
            list.Add("Paragraph.ReversePosition");
            list.Add("Paragraph.TextPositionLocked");
            list.Add("Paragraph.ColumnDisplay");
            if (this.ColumnDisplay)
            {
                list.Add("Paragraph.NumberOfColumns");
                list.Add("Paragraph.ColumnReverse");
                list.Add("Paragraph.KeepTextVector");
            }
            list.Add("Geometry.BasePoint");
            list.Add("Geometry.Offset");
            list.Add("Geometry.Normal");
            list.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return list;
        }

        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // Remaps IDs after entities were copied or renumbered: the link segment IDs, the lead
            // IDs, and the cell offsets of the copy-source viewport.
            base.ReplacedEntityID(info);

            // 文章に含まれる連携先の図形IDを置き換える
            StringCollection textAry = new StringCollection();
            StringCollection entityIDAry = new StringCollection();
            StringCollection propertyIDAry = new StringCollection();
            StringCollection parameterTypeAry = new StringCollection();
            StringCollection stringAry = new StringCollection();
            StringConvert.DivStringFormat(StringFormat, textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

            for (int i = 0; i < stringAry.Count; i++)
            {
                String linkageName = textAry[i];
                if (linkageName != null)
                {
                    // A linked segment whose target wasn't remapped gets ID "0", so it no longer
                    // points at the original entity.
                    UInt32 entityID = StringConvert.ToUInt32(entityIDAry[i]);
                    if (info.Dictionary.ContainsKey(entityID))
                    {
                        UInt32 id2 = info.Dictionary[entityID];
                        entityIDAry[i] = id2.ToString();
                    }
                    else
                        entityIDAry[i] = "0";
                }
            }
            stringFormat = StringConvert.JoinStringFormat(textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

            List<UInt32> list = this.leadLineEntIDs;
            if (list != null)
            {
                // Lead IDs missing from the map are removed; the index steps back after RemoveAt
                // so the next ID isn't skipped.
                for (Int32 iList = 0; iList < list.Count; ++iList)
                {
                    if (info.Dictionary.ContainsKey(leadLineEntIDs[iList]))
                        this.leadLineEntIDs[iList] = info.Dictionary[leadLineEntIDs[iList]];
                    else
                    {
                        this.leadLineEntIDs.RemoveAt(iList);
                        --iList;
                    }
                }
            }

            // コピー元ビューポートの文字位置情報を同名のビューポートへ複製する
            if (this.blinkPartitionOffsets != null)
            {
                // The copy-source viewport's offsets, or the shared entry 0 when it has none, are
                // copied to every same-named viewport except ID 0.
                UInt32 src_viewportID = info.CopyViewportID;
                if (src_viewportID != 0)
                {
                    PointArray dst_offsets = null;
                    if (this.blinkPartitionOffsets.ContainsKey(src_viewportID))
                        dst_offsets = blinkPartitionOffsets[info.CopyViewportID].Clone();
                    if (dst_offsets == null)
                    {
                        if (blinkPartitionOffsets.ContainsKey(0))
                            dst_offsets = blinkPartitionOffsets[0].Clone();
                    }

                    if (dst_offsets != null)
                    {
                        foreach (UInt32 copyViewportID in info.ViewportSameNameIDs)
                        {
                            if (copyViewportID == 0)
                                continue;

                            // The same cloned array is stored under each target ID;
                            // ModifyMoveWithAuxiliary clones before editing, so later edits don't
                            // carry across viewports.
                            this.blinkPartitionOffsets[copyViewportID] = dst_offsets;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        public override Boolean IsExpSelText()
        {
            return true;
        }

        public override Double GetExpSelTextScale()
        {
            // Reports StandardScale, which is 0 in paper mode.
            return StandardScale;
        }

        public override Double GetExpSelTextSize()
        {
            return Size;
        }

        public override Boolean IsDrawFloorRange(Viewport viewport)
        {
            // Unlinked labels always draw. Otherwise the label is hidden whenever its base entity
            // is hidden and always shown in plan views; for facility entities it is shown only
            // when its base point lies in the shaft clip.
            Entity baseEntity = GetBaseLinkEntity() as Entity;
            if (baseEntity == null)
                return true;

            if (baseEntity.IsDrawFloorRange(viewport) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A viewport normal parallel to Z is a plan view.
            Point ZVector = Point.ZVector;
            Point normal = viewport.Normal;

            // 平面表示の場合は常に表示する
            if (normal.IsParallel(ZVector))
            {
                GC.KeepAlive(this);
                return true;
            }

            // シャフトクリップ範囲である場合
            FacilityEntity fEnt = baseEntity as FacilityEntity;
            if (fEnt != null)
            {
                Point basePoint = BasePoint;
                Boolean result = fEnt.IsIntersectsShaftClip(viewport, basePoint);
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return true;
        }

        public override Boolean NotifyLinkage(String linkageName, DbEntity senderEntity, String parameter1, String parameter2)
        {
            // The base class handles its own linkages first.
            if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
                return true;

            // A TextLink change re-reads just that segment's value.
            if (linkageName.StartsWith("TextLink"))
            {
                this.UpdateString(linkageName);
                return true;
            }
            else if (linkageName.StartsWith("RouteInfomationLink"))
            {
                // An anchor change moves the base point to the target's point, and Backup records
                // the state after the move.
                this.UpdateLinkEntity();
                this.Backup();
                return true;
            }

            return false;
        }

        public override Boolean NotifyDeletedLinkage(String linkageName, DbEntity senderEntity, String parameter1, String parameter2)
        {
            // Handles a linked entity going away; the base class gets the first chance.
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
                return true;

            // A deleted TextLink turns the first matching segment into plain text: its name, ID,
            // property and type are nulled, and its last value stays in the string.
            if (linkageName.StartsWith("TextLink"))
            {
                StringCollection textAry = new StringCollection();
                StringCollection entityIDAry = new StringCollection();
                StringCollection propertyIDAry = new StringCollection();
                StringCollection parameterTypeAry = new StringCollection();
                StringCollection stringAry = new StringCollection();
                StringConvert.DivStringFormat(StringFormat, textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

                for (int i = 0; i < textAry.Count; i++)
                {
                    String linkageName2 = textAry[i];
                    if (linkageName2 != null && linkageName2 == linkageName)
                    {
                        textAry[i] = null;
                        entityIDAry[i] = null;
                        propertyIDAry[i] = null;
                        parameterTypeAry[i] = null;
                        break;
                    }
                }

                this.Backup();

                // The format is rewritten even when no segment matched, and the display string is
                // rebuilt from the values.
                stringFormat = StringConvert.JoinStringFormat(textAry, entityIDAry, propertyIDAry, parameterTypeAry, stringAry);

                Setting basicsetting = primitive.Setting;
                basicsetting.String = this.ReviceString(StringConvert.JoinStringFormat(stringAry));
                primitive.Setting = basicsetting;

                GC.KeepAlive(this);
                return true;
            }
            else if (linkageName == "RouteInfomationLink")
            {
                // The exact name RouteInfomationLink deletes the label itself. This check comes
                // before the prefix check, so other names starting with it are only detached.
                this.Delete();
                return true;
            }
            else if (linkageName.StartsWith("RouteInfomationLink"))
            {
                // Other RouteInfomationLink names remove the sender from the lead IDs, first
                // occurrence only.
                this.Backup();

                if (leadLineEntIDs != null && leadLineEntIDs.Count > 0)
                {
                    for (Int32 idIndex = 0; idIndex < this.leadLineEntIDs.Count; ++idIndex)
                    {
                        if (this.leadLineEntIDs[idIndex] != senderEntity.ID)
                            continue;

                        this.leadLineEntIDs.RemoveAt(idIndex);
                        break;
                    }
                }
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        // 矩形を返す
        public override System.Drawing.RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // Union of the drawn primitives' ranges; (0,0,-1,-1) when nothing is drawn.
            System.Drawing.RectangleF retRect = new System.Drawing.RectangleF(0, 0, -1, -1);

            PrimitiveList primitives = this.GetPrimitiveList(drawingSurface);
            Boolean b2 = true;
            // The first range seeds the union and the later ones are merged with RectangleF.Union.
            foreach (Primitive primitive in primitives)
            {
                if (b2)
                {
                    retRect = primitive.GetDrawRange(drawingSurface);
                    b2 = false;
                }
                else
                {
                    System.Drawing.RectangleF rect = primitive.GetDrawRange(drawingSurface);
                    retRect = System.Drawing.RectangleF.Union(retRect, rect);
                }
            }

            GC.KeepAlive(this);
            return retRect;
        }

        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Drawing path: it returns null when the base class produces no draw entity.
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
                return null;

            // Tentative labels are dropped entirely in Naked_Shading_Pather mode.
            if (this.Tentative == true && drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Naked_Shading_Pather)
            {
                GC.KeepAlive(this);
                return null;
            }

            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                checkColor = this.GetDisplayCheckColor();
                // In entity-tree check mode, an unset entity takes the folder color of its first
                // lead entity when the tree classifies it as BlinkPartition.
                if (checkColor == ValleLia.Application.SystemColors.CheckModeUnsetEntity
                    && this.CheckModeSetting.IsEntityTreeCheckMode())
                {
                    ValleLia.Drawing.EntityTreePanel entityTreePanel;
                    if (this.IsExternal)
                        entityTreePanel = ((ValleLia.Drawing.Document)Database.ParentDatabase.Document).EntityTreePanel;
                    else
                        entityTreePanel = ((ValleLia.Drawing.Document)Database.Document).EntityTreePanel;

                    if (entityTreePanel.IsClassificationEntityTreeCheckModeLinkedEntity("BlinkPartition"))
                    {
                        UInt32 externalIdW = 0;
                        if (this.IsExternal)
                            externalIdW = this.ExternalID;

                        UInt32 itemColor = 0;
                        // The external ID is 0 for local entities, so the folder is looked up in
                        // this document's tree.
                        if (entityTreePanel.GetFolderColor(externalIdW, this.leadLineEntIDs[0], ref itemColor))
                            checkColor = System.Drawing.Color.FromArgb((Int32)itemColor);
                    }
                }
            }

            // Check mode overrides every primitive's color; otherwise tentative labels use pen
            // color 1000 and normal labels keep their own pens.
            foreach (Primitive primitive in this.GetPrimitiveList(drawingSurface))
            {
                if (this.CheckMode == true)
                {
                    primitive.SetPenColor(checkColor);
                }
                else if (this.Tentative == true)
                {
                    primitive.SetPenColor((Int16)1000);
                }

                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            // 文字列データ描画図形を文字列データ描画へ変換する
            drawEntity.GdiItemIntoTextItem();

            GC.KeepAlive(this);
            return drawEntity;
        }

        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Snap points: the base point, the four corners, the edge midpoints and the center.
            SearchPoints searchPoints = new SearchPoints();

            // 基準点と、外形の四隅、各辺の中点、中央をスナップ点とする

            Point basePoint = this.BasePoint;
            searchPoints.AddPoint(OSnapType.Apparent, "BasePoint", basePoint, drawingSurface);

            // Without a surface GetEdge returns null and only the base point is offered; for a
            // non-viewport surface the corners are those of an empty rectangle.
            Point[] edges = this.GetEdge(drawingSurface);
            if (edges != null)
            {
                searchPoints.AddPoint(OSnapType.Apparent, "LeftBottomPoint", edges[0], drawingSurface);
                searchPoints.AddPoint(OSnapType.Apparent, "RightBottomPoint", edges[1], drawingSurface);
                searchPoints.AddPoint(OSnapType.Apparent, "RightTopPoint", edges[2], drawingSurface);
                searchPoints.AddPoint(OSnapType.Apparent, "LeftTopPoint", edges[3], drawingSurface);
                Point topSideCenterPoint = (edges[2] + edges[3]) * 0.5;
                searchPoints.AddPoint(OSnapType.Apparent, "TopPoint", topSideCenterPoint, drawingSurface);
                Point undersideCenterPoint = (edges[0] + edges[1]) * 0.5;
                searchPoints.AddPoint(OSnapType.Apparent, "BottomPoint", undersideCenterPoint, drawingSurface);
                Point leftSideCenterPoint = (edges[0] + edges[3]) * 0.5;
                searchPoints.AddPoint(OSnapType.Apparent, "LeftPoint", leftSideCenterPoint, drawingSurface);
                Point rightSideCenterPoint = (edges[1] + edges[2]) * 0.5;
                searchPoints.AddPoint(OSnapType.Apparent, "RightPoint", rightSideCenterPoint, drawingSurface);
                Point centerPoint = (edges[0] + edges[2]) * 0.5;
                searchPoints.AddPoint(OSnapType.Apparent, "CenterPoint", centerPoint, drawingSurface);
            }

            GC.KeepAlive(this);
            return searchPoints;
        }

        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Creates the base-point tracker, a rotate tracker and, in column display, one move
            // tracker per cell.
            Trackers trackers = new Trackers();

            // 基準点の移動トラッカー
            Tracker bastPointTracker;
            // The trackers sit at base plus offset, where the text is drawn.
            Point modifyBasePointA = this.GetBasePoint(drawingSurface);
            Point basePoint = this.BasePoint;

            bastPointTracker = this.CreateModifyRouteInfomationTracker(drawingSurface, "BasePointA", basePoint, modifyBasePointA, modifyBasePointA);
            trackers.Add(bastPointTracker);

            // The rotate tracker is added only when one could be created.
            Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, modifyBasePointA, 90);
            if (rotateTracker != null)
                trackers.Add(rotateTracker);

            // 列表示の場合、文字ごとの移動トラッカーを作成する
            if (ColumnDisplay && drawingSurface != null && blinkPartitionOffsets != null)
            {
                // 表示面がビューポートの場合のみ作成する
                Viewport viewport = drawingSurface as Viewport;
                // Per-cell trackers are created only on ordinary viewports that have their own
                // offsets or the shared entry 0.
                if (viewport != null && viewport.IsViewportBar == false)
                {
                    // 現在対象ビューポートの位置情報か共通設定の位置情報が登録されている場合のみ作成する
                    if (blinkPartitionOffsets.ContainsKey(viewport.ID) ||
                        blinkPartitionOffsets.ContainsKey(0))
                    {
                        PrimitiveList decoratedTextsList = this.CreatePrimitiveList();

                        // Cells are numbered from 1 in list order; ModifyMoveWithAuxiliary reads
                        // the number back and uses index n - 1.
                        Int32 auxTrackerCount = 1;
                        for (int i = 0; i < decoratedTextsList.Count; ++i)
                        {
                            Text text = decoratedTextsList[i] as Text;
                            if (text != null)
                            {
                                Point point = text.BasePoint + text.Offset;
                                // Each tracker sits on a cell's drawn position, its base point
                                // plus offset.
                                Tracker atracker = this.CreateModifyMoveWithAuxiliaryPointMoveTracker(drawingSurface, "ReplacementTextPoint(" + auxTrackerCount + ")", point, point);
                                if (atracker != null)
                                    trackers.Add(atracker);

                                ++auxTrackerCount;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return trackers;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, Single gap)
        {
            // These labels produce no hidden-line entity.
            return null;
        }

        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Shading path: it returns null when the base produces no entity.
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
                return null;

            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (this.CheckMode)
            {
                checkColor = this.GetDisplayCheckColor();
            }

            // シェーディング表示用の拡大率による影響を受けない表示となるように文字の図形を調整する
            ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
            // A temporary surface carries the document scale as BaseScaleOfCG, so paper-mode text
            // and rings are sized for the shading scale.
            drawingSurface.BaseScaleOfCG = shadingDocument.Settings.Scale;
            // The shading settings are passed through, so circle fitting uses their Scale.
            PrimitiveList primitiveList = this.GetPrimitiveList(drawingSurface, shadingDocument.Settings, false);

            // シェーディング表示用の拡大率に合わせた調整を行った文字と要素線の描画
            if (primitiveList != null)
            {
                foreach (Primitive primitive in primitiveList)
                {
                    if (this.CheckMode == true)
                        primitive.SetCGColor(checkColor);

                    primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
                }
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }

        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Export path: the drawn primitives, recolored in check mode.
            ExportPrimitives primitives = base.CreateBasicExportPrimitives(drawingSurface);
            if (primitives == null)
                return null;

            primitives.AddRange(this.GetPrimitiveList(drawingSurface));

            // The check color applies to every exported primitive, including those the base class
            // added.
            if (CheckMode)
            {
                System.Drawing.Color checkColor = this.GetDisplayCheckColor();
                foreach (Primitive primitive in primitives)
                {
                    primitive.SetPenColor(checkColor);
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }

        public override Box GetBoundingBox()
        {
            // Unions the primitives generated with noSymbolOffset true, so the box ignores manual
            // cell moves and measuring never creates offset entries.
            Point vector = this.Vector;
            Point normal = this.Normal;
            if (this.OwnerDrawingSurface != null)
                this.GetDispVector(this.OwnerDrawingSurface, ref vector, ref normal);
            Box newRange = new Box();
            newRange.Vector = vector;
            newRange.Normal = normal;

            // The owner surface orients the box; without one the stored vectors are used.
            PrimitiveList list = this.GetPrimitiveList(this.OwnerDrawingSurface, null, true);
            for (int i = 0; i < list.Count; i++)
            {
                Box rng = list[i].GetBoundingBox();
                // The first box's center seeds the union.
                if (i == 0)
                    newRange.Center = rng.Center;

                newRange.ExpandArea(rng.GetEdges());
            }

            // 倍率が設定されている場合、矩形の幅が文字と合わないため調整する
            if (this.StandardScale == 0 && this.OwnerDrawingSurface != null)
            {
                // In paper mode, width and height are divided by TransformScale: a scale of 0.5
                // doubles them.
                Double baseScale2 = 1 / this.OwnerDrawingSurface.TransformScale;
                newRange.Height = newRange.Height * baseScale2;

                Double baseScale = 1 / this.OwnerDrawingSurface.TransformScale;
                newRange.Width = newRange.Width * baseScale;
            }

            GC.KeepAlive(this);
            return newRange;
        }

        public override bool GetCopyToClipboard(CopyToClipboardArg arg)
        {
            // Copies the displayed string, not the format.
            arg.Text = this.String;

            GC.KeepAlive(this);
            return true;
        }

        public override Boolean IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Two labels overlap only when they match in type, viewport, string and every display
            // setting. Doubles are compared with Calc.IsNearValue, and base points with external
            // offsets added.
            BlinkPartitionText otherEntity = dbEntity as BlinkPartitionText;
            if (otherEntity == null)
                return false;

            // Each test that fails returns false at once, so the order only affects speed.
            if (this.EntityType != otherEntity.EntityType)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ViewportName != otherEntity.ViewportName)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.String != otherEntity.String)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.BaseAlignment != otherEntity.BaseAlignment)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.AutoResizeOfOffset != otherEntity.AutoResizeOfOffset)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.TextType != otherEntity.TextType)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ScaleModePaper != otherEntity.ScaleModePaper)
            {
                GC.KeepAlive(this);
                return false;
            }

            // StandardScale is compared only in model mode, since it is 0 in paper mode.
            if (this.ScaleModePaper == false && !Calc.IsNearValue(this.StandardScale, otherEntity.StandardScale))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.FontName != otherEntity.FontName)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Italic != otherEntity.Italic)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Bold != otherEntity.Bold)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.Size, otherEntity.Size))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.FontRatio, otherEntity.FontRatio))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.CharVacancy, otherEntity.CharVacancy))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.LineVacancy, otherEntity.LineVacancy))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.HorizontalMargin, otherEntity.HorizontalMargin))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.VerticalMargin, otherEntity.VerticalMargin))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.OffsetAngle, otherEntity.OffsetAngle))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Background != otherEntity.Background)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Tentative != otherEntity.Tentative)
            {
                GC.KeepAlive(this);
                return false;
            }

            // External labels compare in host coordinates by adding their ExternalBasePoint.
            Point bp1 = this.BasePoint;
            Point bp2 = otherEntity.BasePoint;
            if (this.IsExternal)
            {
                Point off = this.ExternalBasePoint;
                bp1 += off;
            }
            if (otherEntity.IsExternal)
            {
                Point off = otherEntity.ExternalBasePoint;
                bp2 += off;
            }
            if (!bp1.IsNear(bp2))
            {
                GC.KeepAlive(this);
                return false;
            }

            Point off2 = otherEntity.Offset;
            Point off3 = this.Offset;
            if (!off3.IsNear(off2))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ReversePosition != otherEntity.ReversePosition)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.TextPositionLocked != otherEntity.TextPositionLocked)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ExtendedDecorationForBlinkPartition != otherEntity.ExtendedDecorationForBlinkPartition)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ColumnDisplay != otherEntity.ColumnDisplay)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.ColumnNumber != otherEntity.ColumnNumber)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.IsBlinkPartitionReverse != otherEntity.IsBlinkPartitionReverse)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.KeepTextVector != otherEntity.KeepTextVector)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Offsets are compared only when both labels have a dictionary: same count, same keys,
            // and arrays that are near.
            if (this.blinkPartitionOffsets != null)
            {
                Dictionary<UInt32, PointArray> otherBlinkPartitionOffsets = otherEntity.blinkPartitionOffsets;
                if (otherBlinkPartitionOffsets != null)
                {
                    if (this.blinkPartitionOffsets.Count != otherBlinkPartitionOffsets.Count)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    foreach (UInt32 viewportID in this.blinkPartitionOffsets.Keys)
                    {
                        if (!otherEntity.blinkPartitionOffsets.ContainsKey(viewportID))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        if (!this.blinkPartitionOffsets[viewportID].IsNear(otherBlinkPartitionOffsets[viewportID]))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public override void CopyViewportInfo(UInt32 sourceViewportID, UInt32 copyViewportID)
        {
            // Copies the source viewport's offsets to the new viewport as an independent clone.
            base.CopyViewportInfo(sourceViewportID, copyViewportID);
            // Backup uses the mode that backs up only visible state.
            base.Backup(BackupHiddenLinesMode.OnlyBackupVisible);

            // 文字位置情報をコピー
            if (this.blinkPartitionOffsets != null && this.blinkPartitionOffsets.ContainsKey(sourceViewportID))
            {
                // Only a viewport-specific entry is copied; the shared entry 0 already serves any
                // viewport without one.
                PointArray offsetAry = this.blinkPartitionOffsets[sourceViewportID].Clone();
                this.blinkPartitionOffsets[copyViewportID] = offsetAry;
            }

            GC.KeepAlive(this);
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // ICreatePrimitiveList の実装
        //

        public override PrimitiveList CreatePrimitiveList()
        {
            // Independent clones of the primitives drawn on the owner surface, including cell
            // offsets, so callers can move them freely.
            PrimitiveList origList = this.GetPrimitiveList(this.OwnerDrawingSurface);
            PrimitiveList newList = new PrimitiveList();
            if (origList != null)
            {
                foreach (Primitive prim in origList)
                {
                    newList.Add(prim.Clone());
                }
            }

            GC.KeepAlive(this);
            return newList;
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IMove の実装
        //

        public override void Move(MoveArg arg)
        {
            // Moves the label with the primitive or through Offset, depending on whether its
            // anchor moves too.
            this.Backup();

            // The first lead entity decides whether the label moves with its anchor.
            UInt32 leadEntityID = 0;
            if (this.LeadLineEntIDs != null && this.LeadLineEntIDs.Count > 0)
                leadEntityID = this.LeadLineEntIDs[0];

            // リンク先の図形と一緒に移動する場合は、文字自体を移動する
            if (arg.Entities == null && arg.AllowMoveByOffset == false ||
                arg.Entities != null && arg.Entities.Contains(leadEntityID) == true)
            {
                // The primitive itself moves when the lead entity is part of the moved set, or
                // when no set is given and moves by offset aren't allowed.
                this.primitive.Move(arg.MoveVector);
            }
            else
            {
                // Otherwise only Offset changes, so the label stays attached to its anchor and
                // drifts away from it.
                Point offset = this.Offset;

                // オフセットが無い場合、文字の上下の基準位置に合わせてオフセットを設定する
				if (Calc.IsNearZero(offset.Length()) && this.CurrentViewport != null)
				{
					// With no offset yet, top- and bottom-aligned labels first take an offset
					// equal to the up-direction distance from the base point to the text's top
					// corner 2 or bottom corner 0.
					Point[] edge = this.GetEdge(this.CurrentViewport);
					Point vector10 = new Point();
					Point normal10 = new Point();
					this.GetDispVector(this.CurrentViewport, ref vector10, ref normal10);
					// Cross(normal, vector) is the on-screen up direction, the same one
					// GetDispVector tests.
					Point yVector = Point.Cross(normal10, vector10);

					if (this.IsTopSideBaseAlignment())
					{
						Point tbase = this.BasePoint;
						// Only the up component of the corner's displacement is kept, so the label
						// doesn't jump sideways.
						Point offTop = edge[2] - tbase;
						Point newOffTop = yVector * offTop.ComponentsOfVector(yVector);
						Point newTpOffset = this.Offset + newOffTop;
						this.Offset = newTpOffset;

					}
					else if (this.IsBottomSideBaseAlignment())
					{
						Point bbase = this.BasePoint;
						Point offBottom = edge[0] - bbase;
						Point newOffBottom = yVector * offBottom.ComponentsOfVector(yVector);
						Point newBmOffset = this.Offset + newOffBottom;
						this.Offset = newBmOffset;
					}
				}

				// The move vector is then added to the offset.
				Point off = this.Offset + arg.MoveVector;
				this.Offset = off;
            }

            GC.KeepAlive(this);
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IRotate の実装
        //

        public override void Rotate(RotateArg arg)
        {
            // Rotates the primitive about arg.BasePoint: move it to the origin, rotate, move back.
            this.Backup();

            // The offset and the cell offsets are not rotated here.
            Point minusBasePoint = -arg.BasePoint;
            this.primitive.Move(minusBasePoint);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IScale の実装
        //

        public override void Scale(ScaleArg arg)
        {
            // Scales the primitive about arg.BasePoint with the same move, transform and move-back
            // pattern as Rotate.
            this.Backup();

            Point minusBasePoint = -arg.BasePoint;
            this.primitive.Move(minusBasePoint);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }

        ///////////////////////////////////////////////////////////////////////////////
        //
        // IReverse の実装
        //

        public override void Reverse(ReverseArg arg)
        {
            // Mirrors the primitive's point and offset across the chosen axes about arg.BasePoint.
            this.Backup();

            Point minusBasePoint = -arg.BasePoint;
            this.primitive.Move(minusBasePoint);
            // Only the point and the offset are mirrored; the vectors are left unchanged.
            this.primitive.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Offset.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IModifyPoint の実装
        //

        // 文字の位置をオフセットで移動する
        public override void ModifyPoint(ModifyPointArg arg)
        {
            // Drags the text by changing Offset.
            this.Backup();

            // オフセットが表示縮尺に従う場合には、移動量を縮尺に応じて変換
            IDrawingSurface drawingSurface = OwnerDrawingSurface;
            Point vector = arg.Vector;
            // The drag is scaled by TransformScale when the offset follows display scale.
            if (AutoResizeOfOffset && drawingSurface != null)
                vector *= drawingSurface.TransformScale;

            // ユーザー指定の場合、移動量を描画面の座標系に変換
            if (this.TextType == Text.DrawingType.User && drawingSurface != null)
            {
                // User-type text is dragged in surface coordinates, so the drag is transformed by
                // the surface matrix.
                Matrix transformMatrix = drawingSurface.TransformMatrix;
                vector *= transformMatrix;
            }

            // オフセットの調整
            Point offset = this.Offset;
            // オフセットが無い初期状態の場合
            if (offset.IsEmpty())
            {
                // With no offset yet, the offset is set so that the point named by BaseAlignment
                // lands at that point plus the drag. Example: LeftBottom uses corner 0, and Center
                // uses the midpoint of corners 0 and 2.
                Point[] edges = this.GetEdge(drawingSurface);
                if (edges != null && edges.Length >= 4)
                {
                    // 基準位置を変数に格納する
                    Point matchPosition = new Point();
                    switch (this.BaseAlignment)
                    {
                        case Alignment.LeftBottom:
                            matchPosition = edges[0];
                            break;

                        case Alignment.Bottom:
                            matchPosition = (edges[0] + edges[1]) * 0.5;
                            break;

                        case Alignment.RightBottom:
                            matchPosition = edges[1];
                            break;

                        case Alignment.Left:
                            matchPosition = (edges[3] + edges[0]) * 0.5;
                            break;

                        case Alignment.Center:
                            matchPosition = (edges[0] + edges[2]) * 0.5;
                            break;

                        case Alignment.Right:
                            matchPosition = (edges[1] + edges[2]) * 0.5;
                            break;

                        case Alignment.LeftTop:
                            matchPosition = edges[3];
                            break;

                        case Alignment.Top:
                            matchPosition = (edges[2] + edges[3]) * 0.5;
                            break;

                        case Alignment.RightTop:
                            matchPosition = edges[2];
                            break;
                    }

                    // 基準位置に移動量を加算し、基本点との差をオフセットに設定
                    Point basePoint = this.BasePoint;
                    // Offset = aligned point + drag - base point, so the first drag makes the
                    // text's aligned point follow the cursor.
                    Point off = matchPosition + vector - basePoint;
                    this.Offset = off;
                }
            }
            // オフセットが既に設定されている場合、移動量を加算
            else
            {
                // Later drags add to the existing offset.
                Point off = this.Offset + vector;
                this.Offset = off;
            }

            GC.KeepAlive(this);
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IModifyMoveWithAuxiliary の実装
        //

        public virtual void ModifyMoveWithAuxiliary(ModifyMoveWithAuxiliaryArg arg)
        {
            // Moves one column cell. It requires a current viewport ID, maps the drag into the
            // display plane, and writes the cell's new offset.
            if (CurrentViewportID != 0)
            {
                this.Backup();

                Point vector = Vector;
                Point normal = Normal;
                GetDispVector(CurrentViewport, ref vector, ref normal);
                // Matrix.ToPlane turns the model drag into display-plane coordinates, matching
                // FromPlane in the layout.
                Matrix matrix = Matrix.ToPlane(normal, vector);

                // 共通表示の場合は、移動した文字位置情報を共通の位置情報として登録する
                if (arg.IsCommonView == true)
                {
                    Point pointBase = new Point();
                    // The number in the tracker name's parentheses, as in ReplacementTextPoint(3),
                    // minus 1 gives the offset index, here 2.
                    Int32 blinkPartitionNumber = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) - 1;
                    UInt32 viewportWorkID = CurrentViewportID;
                    if (CurrentViewport != null && CurrentViewport.IsViewportBar)
                        viewportWorkID = CurrentViewport.BaseViewportIDOfViewportBar;
                    if (blinkPartitionOffsets.ContainsKey(viewportWorkID))
                    {
                        PointArray movedPtAry = blinkPartitionOffsets[CurrentViewportID].Clone();
                        if (movedPtAry.Count > blinkPartitionNumber)
                        {
                            pointBase = movedPtAry[blinkPartitionNumber];
                            // In a common view, all other entries are cleared and the moved array
                            // becomes the shared entry 0, so every viewport shows the move.
                            blinkPartitionOffsets.Clear();
                            Point moveVector = arg.MoveOffset * matrix;
                            Point moveBase = pointBase + moveVector;
                            movedPtAry[blinkPartitionNumber] = moveBase;
                            blinkPartitionOffsets[0] = movedPtAry;
                        }
                    }
                    else
                    {
                        PointArray movedPtAry0 = blinkPartitionOffsets[0].Clone();
                        if (movedPtAry0.Count > blinkPartitionNumber)
                        {
                            pointBase = movedPtAry0[blinkPartitionNumber];
                            blinkPartitionOffsets.Clear();
                            Point moveVector = arg.MoveOffset * matrix;
                            Point moveBase = pointBase + moveVector;
                            movedPtAry0[blinkPartitionNumber] = moveBase;
                            blinkPartitionOffsets[0] = movedPtAry0;
                        }
                    }
                }
                // 固有表示の場合は、移動した文字位置情報をビューポート固有の位置情報として登録する
                else
                {
                    // A viewport-specific move stores the moved array under the current viewport
                    // ID and leaves the shared entry as it was.
                    Int32 blinkPartitionNumber = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) - 1;
                    Point pointBase = new Point();
                    UInt32 viewportWorkID = this.CurrentViewportID;
                    if (this.CurrentViewport != null && this.CurrentViewport.IsViewportBar)
                        viewportWorkID = this.CurrentViewport.BaseViewportIDOfViewportBar;
                    if (blinkPartitionOffsets.ContainsKey(viewportWorkID))
                    {
                        PointArray movedPtAry = blinkPartitionOffsets[CurrentViewportID].Clone();
                        if (movedPtAry.Count > blinkPartitionNumber)
                        {
                            pointBase = movedPtAry[blinkPartitionNumber];
                            Point moveVector = arg.MoveOffset * matrix;
                            Point moveBase = pointBase + moveVector;
                            movedPtAry[blinkPartitionNumber] = moveBase;
                            blinkPartitionOffsets[CurrentViewportID] = movedPtAry;
                        }
                    }
                    else
                    {
                        PointArray movedPtAry0 = blinkPartitionOffsets[0].Clone();
                        if (movedPtAry0.Count > blinkPartitionNumber)
                        {
                            pointBase = movedPtAry0[blinkPartitionNumber];
                            Point moveVector = arg.MoveOffset * matrix;
                            Point moveBase = pointBase + moveVector;
                            movedPtAry0[blinkPartitionNumber] = moveBase;
                            blinkPartitionOffsets[this.CurrentViewportID] = movedPtAry0;
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        //
        // IExport2D の実装
        //

        public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
        {
            // Only backgrounded labels cut space in a 2D export; each drawn text contributes one
            // polygon from its corners.
            if (this.Background == false)
                return null;

            PointArray pointArray;
            Point vec;
            Matrix matrix;
            Text text;

            CuttingSpacesForExport2D cuttingSpaces = new CuttingSpacesForExport2D();

            // Only Text primitives are outlined, so decoration rings add no cut area.
            PrimitiveList primitives = this.GetPrimitiveList(drawingSurface);
            if (primitives != null)
            {
                foreach (Primitive p in primitives)
                {
                    text = p as Text;
                    if (text != null)
                    {
                        Point[] edges = text.GetEdge(drawingSurface);
                        if (edges != null)
                        {
                            pointArray = new PointArray();

                            for (int i = 0; i < edges.Length; ++i)
                            {
                                // Corners are shifted by the export's external base point, then
                                // transformed by the surface matrix, scaled and offset into the
                                // surface's output coordinates.
                                Point pt = edges[i] + export2DSettings.ExternalBasePoint;

                                // ビューポートを基に座標変換を行う
                                if (drawingSurface != null)
                                {
                                    matrix = drawingSurface.TransformMatrix;
                                    pt *= matrix;
                                    pt *= drawingSurface.TransformScale;
                                    vec = drawingSurface.TransformOffset;
                                    pt += vec;
                                }

                                pointArray.Add(pt);
                            }

                            // One polygon per text, added in drawing order.
                            cuttingSpaces.Add(pointArray);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return cuttingSpaces;
        }
    }
}
