/*
 * Defines an angle dimension that keeps five primitives in step: an arc with arrowheads whose
 * start and end points are the measured points, a text label, two extension lines, and an extra
 * arc. The extra arc is drawn when the label sits outside the measured sweep. Property setters
 * call Backup before changing anything, write the value into the primitives, and then rebuild the
 * dependent geometry through SetDragLine and SetText. The entity can move between model and paper
 * coordinates by passing every primitive through the owning surface or the current viewport
 * transform. StandardScale decides whether label and arrow sizes follow the paper or a fixed model
 * scale. The drawing, shading and export paths work on clones and scale marks and offsets for each
 * surface, so the stored shapes stay as they are.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Color = System.Drawing.Color;
using DummyPoint = ValleLia.Primitives.Point;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Primitives.Text;
using TextAlignment = ValleLia.Drawing.Text.Alignment;
using TextSetting = ValleLia.Drawing.Text.Setting;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// Angle measure entity. Center, radius, normal, vector, start angle and sweep are all read
	/// from the arc shape in primitiveArc, and the label and drag lines are placed from that arc.
	/// Any change to the arc must therefore be followed by SetDragLine and SetText, and the
	/// property setters below do this in that order.
	/// </summary>
	[Serializable]
	public class AngleMeasure : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IModifyAngle, IModifyOnAxis, IModifyOnPlane, IDeleteRange, ICopyToClipboard
	{
		#region プライベートフィールド

		/// <summary>
		/// Arc with end marks. Its S and E points are the two measured points, and most geometric
		/// getters read directly from its Shape.
		/// </summary>
		private ArcArrowedPlane
			primitiveArc;

		/// <summary>
		/// Label primitive. SetText recomputes its Point from TextPoint and builds the displayed
		/// string in its Setting; that Setting also holds font, size, magnification, spacing and
		/// margins.
		/// </summary>
		private Primitives.Text
			primitiveText;

		/// <summary>
		/// Extension lines. Each runs from a drag point (S) to one end of the arc (E). OffsetS
		/// holds the negated Offset and OffsetE holds Gap, and both lines always get the same two
		/// values from the setters.
		/// </summary>
		private LineOffset
			primitiveDragLine0,
			primitiveDragLine1;

		/// <summary>
		/// Arc that shares center, radius, normal and vector with primitiveArc. SetAdditionalArc
		/// recomputes its start and sweep so it reaches from the measured sweep to the label
		/// whenever the label lies outside that sweep.
		/// </summary>
		private Primitives.Arc
			primitiveAdditionalArc;

		/// <summary>
		/// Label color. Zero means the label follows PenColor; any other value is a fixed label
		/// color that PenColor changes leave as it is.
		/// </summary>
		private short
			textColor;

		/// <summary>
		/// Label offset from the arc middle, measured along Vector (X) and YVector (Y). TextPoint
		/// reads and writes these two values.
		/// </summary>
		private double
			textDistanceX,
			textDistanceY;

		/// <summary>
		/// When hideText is set, CreateDrawEntity adds no label and CreateTrackers makes no text
		/// handles.
		/// </summary>
		private bool
			hideText,
			textLowerSide;

		/// <summary>
		/// Number of decimal places Value passes to Calc.Round when it formats SweepAngle.
		/// </summary>
		private int
			textDigitNumber;

		/// <summary>
		/// Label text shown instead of the computed angle while manualed is true.
		/// </summary>
		private string
			textString;

		/// <summary>
		/// When true, the label shows textString as typed and no prefix or suffix is added.
		/// </summary>
		private bool
			manualed;

		/// <summary>
		/// Text placed before and after the computed value. Both are ignored for manual labels.
		/// </summary>
		private string
			prefixString,
			suffixString;

		/// <summary>
		/// Signed distance from each measured point, along DragVector0 or DragVector1, to its drag
		/// point. The sign also chooses the direction used by the offset points.
		/// </summary>
		private double
			dragLength0,
			dragLength1;

		/// <summary>
		/// dispAdditionalArc is read and written with the other flags, but SetAdditionalArc
		/// overwrites it each time CreateDrawEntity runs.
		/// </summary>
		private bool
			hideDrag0,
			hideDrag1,
			dispAdditionalArc;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Creates empty primitives and sets the label to draw as a surface billboard. The label is
		/// horizontal, has scaling on, and has a ScalingReviseNumber of zero.
		/// </summary>
		public AngleMeasure()
		{
			primitiveArc = new ArcArrowedPlane();
			primitiveText = new Primitives.Text();
			primitiveDragLine0 = new LineOffset();
			primitiveDragLine1 = new LineOffset();
			primitiveAdditionalArc = new Primitives.Arc();

			primitiveText.TypeOfText = Primitives.Text.DrawingType.BillboardSurface;
			// The setting is read, changed and assigned back. Every font property below follows
			// the same pattern so the change reaches primitiveText.
			TextSetting setting = primitiveText.Setting;
			setting.Vertical = false;
			setting.Scaling = true;
			setting.ScalingReviseNumber = 0;
			primitiveText.Setting = setting;
		}

		#endregion

		#region パブリックプロパティ

		/// <summary>
		/// True when the entity is not in model space. Setting it converts all stored geometry
		/// between model and paper coordinates. The setter does nothing when the value is
		/// unchanged, so a repeated assignment never transforms the geometry twice.
		/// </summary>
		public bool PaperModel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return !IsModel; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (PaperModel == value)
					return;

				Backup();

				// Model to paper: each shape is multiplied by the surface matrix, then by its
				// TransformScale, then shifted by its offset. The model branch below undoes these
				// steps in reverse order.
				if (value)
				{
					// ペーパー状態にする
					IDrawingSurface drawingSurface = OwnerDrawingSurface;
					if (drawingSurface != null)
					{
						// With a fixed StandardScale, label and mark sizes are model units, so
						// they are multiplied by TransformScale*StandardScale to become paper
						// sizes. For example, TransformScale 0.01 and StandardScale 100 give a
						// factor of 1. In paper-scale mode (0) the sizes are left unchanged.
						if (StandardScale != 0)
						{
							double scale = drawingSurface.TransformScale * StandardScale;
							TextSetting setting = primitiveText.Setting;
							setting.Scale(scale);
							primitiveText.Setting = setting;

							float markScale = (float) scale;
							primitiveText.MarkSize.Scale(markScale);
							primitiveArc.MarkSize.Scale(markScale);

							primitiveDragLine0.OffsetS *= scale;
							primitiveDragLine0.OffsetE *= scale;
							primitiveDragLine1.OffsetS *= scale;
							primitiveDragLine1.OffsetE *= scale;
						}

						// Drag lengths are plain distances along the drag vectors, so only the
						// scale applies to them, not the rotation or offset.
						dragLength0 *= drawingSurface.TransformScale;
						dragLength1 *= drawingSurface.TransformScale;

						primitiveArc.Shape *= drawingSurface.TransformMatrix;
						primitiveArc.Shape *= drawingSurface.TransformScale;
						primitiveArc.Shape.Move(drawingSurface.TransformOffset);

						primitiveText.Point *= drawingSurface.TransformMatrix;
						primitiveText.Point *= drawingSurface.TransformScale;
						primitiveText.Point += drawingSurface.TransformOffset;

						primitiveDragLine0.Shape *= drawingSurface.TransformMatrix;
						primitiveDragLine0.Shape *= drawingSurface.TransformScale;
						primitiveDragLine0.Shape.Move(drawingSurface.TransformOffset);

						primitiveDragLine1.Shape *= drawingSurface.TransformMatrix;
						primitiveDragLine1.Shape *= drawingSurface.TransformScale;
						primitiveDragLine1.Shape.Move(drawingSurface.TransformOffset);

						primitiveAdditionalArc.Shape *= drawingSurface.TransformMatrix;
						primitiveAdditionalArc.Shape *= drawingSurface.TransformScale;
						primitiveAdditionalArc.Shape.Move(drawingSurface.TransformOffset);
					}

					// Once on paper, the label switches to paper-scale mode; ScaleModePaper then
					// reads true.
					primitiveText.StandardScale = 0.0;

					// Paper geometry is tied to the current layout through LayoutID.
					LayoutID = CurrentLayoutID;
				}
				else
				{
					// モデル状態にする
					Viewport currentViewport = CurrentViewport;
					// Paper to model needs a viewport for the reverse transform. With no viewport,
					// the geometry, LayoutID and ViewportName all stay as they are.
					if (currentViewport != null)
					{
						// ビューポート有
						dragLength0 *= (1.0 / currentViewport.TransformScale);

						dragLength1 *= (1.0 / currentViewport.TransformScale);

						// The offset is removed first, then the reverse matrix is applied, then
						// 1/Scale, mirroring the order of the paper branch.
						primitiveArc.Shape.Move(-currentViewport.TransformOffset);
						primitiveArc.Shape *= currentViewport.TransformReverseMatrix;
						primitiveArc.Shape *= (1.0 / currentViewport.Scale);

						primitiveText.Point += -currentViewport.TransformOffset;
						primitiveText.Point *= currentViewport.TransformReverseMatrix;
						primitiveText.Point *= (1.0 / currentViewport.Scale);

						primitiveDragLine0.Shape.Move(-currentViewport.TransformOffset);
						primitiveDragLine0.Shape *= currentViewport.TransformReverseMatrix;
						primitiveDragLine0.Shape *= (1.0 / currentViewport.Scale);

						primitiveDragLine1.Shape.Move(-currentViewport.TransformOffset);
						primitiveDragLine1.Shape *= currentViewport.TransformReverseMatrix;
						primitiveDragLine1.Shape *= (1.0 / currentViewport.Scale);

						primitiveAdditionalArc.Shape.Move(-currentViewport.TransformOffset);
						primitiveAdditionalArc.Shape *= currentViewport.TransformReverseMatrix;
						primitiveAdditionalArc.Shape *= (1.0 / currentViewport.Scale);

						// LayoutID 0 together with the viewport's name marks the entity as model
						// geometry seen through that viewport.
						LayoutID = 0;
						ViewportName = currentViewport.Name;
					}
				}
			}
		}

		/// <summary>
		/// Plane normal of the arc. Setting it copies the value to the label and the extra arc,
		/// then rebuilds the drag lines and the label in the new plane.
		/// </summary>
		public Math.Point Normal
		{
			get { return primitiveArc.Shape.Normal; }

			set
			{
				if (Normal == value)
					return;

				Backup();

				primitiveArc.Shape.Normal = value;
				primitiveText.Normal = value;
				primitiveAdditionalArc.Shape.Normal = value;
				SetDragLine();
				SetText();
			}
		}

		/// <summary>
		/// In-plane X direction of the arc. It is shared with the label and the extra arc, and used
		/// with YVector to place the label.
		/// </summary>
		public Math.Point Vector
		{
			get { return primitiveArc.Shape.Vector; }

			set
			{
				if (Vector == value)
					return;

				Backup();

				primitiveArc.Shape.Vector = value;
				primitiveText.Vector = value;
				primitiveAdditionalArc.Shape.Vector = value;
				SetDragLine();
				SetText();
			}
		}

		/// <summary>
		/// Second in-plane axis, read from the arc shape. TextPoint, ModifyOnPlane and
		/// GetBoundingBox pair it with Vector as the plane's Y direction.
		/// </summary>
		public Math.Point YVector
		{
			get { return primitiveArc.Shape.YVector; }
		}

		/// <summary>
		/// The getter reads the arc. The setter colors the arc, both drag lines and the extra arc,
		/// and colors the label only while TextColor is 0, so a fixed label color is kept.
		/// </summary>
		public override short PenColor
		{
			get { return primitiveArc.PenColor; }

			set
			{
				if (PenColor != value)
				{
					Backup();

					primitiveArc.PenColor = value;
					primitiveDragLine0.PenColor = value;
					primitiveDragLine1.PenColor = value;
					primitiveAdditionalArc.PenColor = value;
					if (textColor == 0)
						primitiveText.PenColor = value;
				}
			}
		}

		/// <summary>
		/// Width, pattern and CG color are applied to all five primitives, the label included. The
		/// getters read the arc only.
		/// </summary>
		public override short PenWidth
		{
			get { return primitiveArc.PenWidth; }

			set
			{
				if (PenWidth != value)
				{
					Backup();

					primitiveArc.PenWidth = value;
					primitiveText.PenWidth = value;
					primitiveDragLine0.PenWidth = value;
					primitiveDragLine1.PenWidth = value;
					primitiveAdditionalArc.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get { return primitiveArc.PenPattern; }

			set
			{
				if (PenPattern != value)
				{
					Backup();

					primitiveArc.PenPattern = value;
					primitiveText.PenPattern = value;
					primitiveDragLine0.PenPattern = value;
					primitiveDragLine1.PenPattern = value;
					primitiveAdditionalArc.PenPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get { return primitiveArc.CGColor; }

			set
			{
				if (CGColor != value)
				{
					Backup();

					primitiveArc.CGColor = value;
					primitiveText.CGColor = value;
					primitiveDragLine0.CGColor = value;
					primitiveDragLine1.CGColor = value;
					primitiveAdditionalArc.CGColor = value;
				}
			}
		}

		/// <summary>
		/// The base floor is used only while the entity is in model space.
		/// </summary>
		public override bool UsedBaseFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return IsModel; }
		}

		/// <summary>
		/// Only the flag changes. The line geometry is still kept up to date, so showing the line
		/// again needs no recomputation.
		/// </summary>
		public bool HideDrag0
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return hideDrag0; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (HideDrag0 != value)
				{
					Backup();
					hideDrag0 = value;
				}
			}
		}

		public bool HideDrag1
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return hideDrag1; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (HideDrag1 != value)
				{
					Backup();
					hideDrag1 = value;
				}
			}
		}

		/// <summary>
		/// Changing either label distance moves the label through SetText.
		/// </summary>
		public double TextDistanceX
		{
			get { return textDistanceX; }

			set
			{
				if (TextDistanceX != value)
				{
					Backup();
					textDistanceX = value;
					SetText();
				}
			}
		}

		public double TextDistanceY
		{
			get { return textDistanceY; }

			set
			{
				if (TextDistanceY != value)
				{
					Backup();
					textDistanceY = value;
					SetText();
				}
			}
		}

		/// <summary>
		/// Changing the decimal count rebuilds the label string through SetText.
		/// </summary>
		public int DigitNumber
		{
			get { return textDigitNumber; }

			set
			{
				if (DigitNumber != value)
				{
					Backup();
					textDigitNumber = value;
					SetText();
				}
			}
		}

		public string FontName
		{
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.FamilyName;
			}

			set
			{
				if (FontName == value)
					return;

				Backup();

				TextSetting setting = primitiveText.Setting;
				setting.FamilyName = value;
				primitiveText.Setting = setting;
			}
		}

		public bool Bold
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.Bold;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Bold == value)
					return;

				Backup();

				TextSetting setting = primitiveText.Setting;
				setting.Bold = value;
				primitiveText.Setting = setting;
			}
		}

		public bool Italic
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.Italic;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Italic == value)
					return;

				Backup();

				TextSetting setting = primitiveText.Setting;
				setting.Italic = value;
				primitiveText.Setting = setting;
			}
		}

		/// <summary>
		/// Setting 0 returns the label to the current PenColor; any other value colors the label
		/// directly.
		/// </summary>
		public short TextColor
		{
			get { return textColor; }

			set
			{
				if (textColor != value)
				{
					Backup();

					textColor = value;
					if (value == 0)
						primitiveText.PenColor = PenColor;
					else
						primitiveText.PenColor = value;
				}
			}
		}

		/// <summary>
		/// CheckParameters rejects a size of zero or less.
		/// </summary>
		public double FontSize
		{
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.Size;
			}

			set
			{
				if (FontSize != value)
				{
					Backup();

					TextSetting setting = primitiveText.Setting;
					setting.Size = value;
					primitiveText.Setting = setting;
				}
			}
		}

		/// <summary>
		/// Stored as a magnification factor. GetParameter and SetParameter show it as a percent.
		/// </summary>
		public double FontRatio
		{
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.Magnification;
			}

			set
			{
				if (FontRatio != value)
				{
					Backup();

					TextSetting setting = primitiveText.Setting;
					setting.Magnification = value;
					primitiveText.Setting = setting;
				}
			}
		}

		public double CharVacancy
		{
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.Space;
			}

			set
			{
				if (CharVacancy != value)
				{
					Backup();

					TextSetting setting = primitiveText.Setting;
					setting.Space = value;
					primitiveText.Setting = setting;
				}
			}
		}

		public double VerticalMargin
		{
			get
			{
				TextSetting setting = primitiveText.Setting;
				return setting.TopBottomMargin;
			}

			set
			{
				if (VerticalMargin != value)
				{
					Backup();

					TextSetting setting = primitiveText.Setting;
					setting.TopBottomMargin = value;
					primitiveText.Setting = setting;
				}
			}
		}

		/// <summary>
		/// Also decides whether CreateCuttingSpacesForExport2D produces a region around the label.
		/// </summary>
		public bool Background
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return primitiveText.Background; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Background != value)
				{
					Backup();

					primitiveText.Background = value;
				}
			}
		}

		/// <summary>
		/// True when StandardScale is 0. Turning it off sets StandardScale to 1/TransformScale of
		/// the current viewport, or to 1.0 without one; a viewport at TransformScale 0.02 gives 50.
		/// The StandardScale setter then rescales the existing sizes.
		/// </summary>
		public bool ScaleModePaper
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (StandardScale == 0.0); }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (ScaleModePaper != value)
				{
					Backup();

					Viewport currentViewport = CurrentViewport;
					if (value == true)
						StandardScale = 0.0;
					else if (currentViewport != null)
						StandardScale = 1.0 / currentViewport.TransformScale;
					else
						StandardScale = 1.0;
				}
			}
		}

		/// <summary>
		/// Zero means sizes follow the paper; a nonzero value is a fixed model scale. On change,
		/// label, decoration, mark and drag offset sizes are rescaled, but only when the old value
		/// is nonzero and a current viewport exists.
		/// </summary>
		public double StandardScale
		{
			get { return primitiveText.StandardScale; }

			set
			{
				if (primitiveText.StandardScale == value)
					return;

				Backup();

				Viewport viewport = CurrentViewport;
				if (StandardScale != 0 && viewport != null)
				{
					double scale;
					// Going to paper mode multiplies by TransformScale*old scale. Between two
					// fixed scales the ratio old/new applies, so going from 100 to 50 doubles
					// every size.
					if (value == 0)
						scale = viewport.TransformScale * StandardScale;
					else
						scale = StandardScale / value;
					TextSetting setting = primitiveText.Setting;
					setting.Scale(scale);
					primitiveText.Setting = setting;

					float markScale = (float) scale;
					primitiveText.MarkSize.Scale(markScale);
					primitiveText.DecorationSize *= scale;
					primitiveArc.MarkSize.Scale(markScale);
					primitiveDragLine0.OffsetS *= scale;
					primitiveDragLine0.OffsetE *= scale;
					primitiveDragLine1.OffsetS *= scale;
					primitiveDragLine1.OffsetE *= scale;
				}

				// Stored last, because the rescale above reads the old StandardScale.
				primitiveText.StandardScale = value;
			}
		}

		/// <summary>
		/// While manual, returns textString. Otherwise returns SweepAngle rounded by Calc.Round to
		/// DigitNumber places, followed by a degree sign and with no affixes.
		/// </summary>
		public string Value
		{
			get
			{
				if (manualed == true)
					return textString;

				int digitNumber = textDigitNumber;
				string s = Calc.Round(SweepAngle, digitNumber).ToString();
				string unitString = "°";

				return s + unitString;
			}

			set
			{
				if (textString == value)
					return;

				Backup();

				if (Manualed != false)
					textString = value;
				else
				{
					SweepAngle = StringConvert.ToDouble(value);
					SetDragLine();
				}

				SetText();
			}
		}

		public bool HideText
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return hideText; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (HideText != value)
				{
					Backup();

					hideText = value;
					SetText();
				}
			}
		}

		/// <summary>
		/// Switching mode rebuilds the label. textString is kept, so turning manual mode back on
		/// restores the earlier text.
		/// </summary>
		public bool Manualed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return manualed; }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Manualed != value)
				{
					Backup();

					manualed = value;
					SetText();
				}
			}
		}

		/// <summary>
		/// True when the label type is BillboardPaper. False selects BillboardSurface, which is the
		/// constructor default.
		/// </summary>
		public bool Billboard
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (primitiveText.TypeOfText == Primitives.Text.DrawingType.BillboardPaper); }

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (Billboard != value)
				{
					Backup();

					Primitives.Text.DrawingType type;
					if (value == false)
						type = Primitives.Text.DrawingType.BillboardSurface;
					else
						type = Primitives.Text.DrawingType.BillboardPaper;
					primitiveText.TypeOfText = type;
					SetText();
				}
			}
		}

		/// <summary>
		/// Both arcs share the radius. The drag lines and label follow because their points are
		/// derived from the arc.
		/// </summary>
		public double Radius
		{
			get { return primitiveArc.Shape.Radius; }

			set
			{
				if (Radius != value)
				{
					Backup();

					primitiveArc.Shape.Radius = value;
					primitiveAdditionalArc.Shape.Radius = value;
					SetDragLine();
					SetText();
				}
			}
		}

		/// <summary>
		/// The getter brings the angle into the 0-360 range with Angle.Revise360. The setter keeps
		/// the end fixed: with start 30 and sweep 60 (end 90), setting 50 leaves end 90 and gives
		/// sweep 40.
		/// </summary>
		public double StartAngle
		{
			get { return Angle.Revise360(primitiveArc.Shape.StartAngle); }

			set
			{
				if (StartAngle != value)
				{
					Backup();
					
					// EndAngle is read before the start moves, because it is computed from
					// StartAngle and would shift with it.
					double endAngle = EndAngle;

					primitiveArc.Shape.StartAngle = Angle.Revise(value);

					EndAngle = endAngle;
					SetDragLine();
					SetText();
				}
			}
		}

		/// <summary>
		/// Start plus sweep, wrapped once it passes 360. Backup happens inside SweepAngle, and only
		/// when the sweep actually changes.
		/// </summary>
		public double EndAngle
		{
			get
			{
				if (StartAngle + SweepAngle > 360)
					return Angle.Revise360(StartAngle + SweepAngle);
				else
					return (StartAngle + SweepAngle);
			}

			set
			{
				// Values outside 0-360 are wrapped first. If the end lies before the start, 360 is
				// added so the sweep stays positive: start 300 and end 30 give 390 - 300 = 90.
				double revisedValue = value;
				if (value > 360 || value < 0)
					revisedValue = Angle.Revise360(value);
				if (StartAngle > revisedValue)
					revisedValue += 360;
				SweepAngle = revisedValue - StartAngle;
				SetDragLine();
				SetText();
			}
		}

		/// <summary>
		/// Only the arc sweep is stored. The end angle, the second measured point and the label all
		/// follow from it.
		/// </summary>
		public double SweepAngle
		{
			get { return primitiveArc.Shape.SweepAngle; }

			set
			{
				if (SweepAngle != value)
				{
					Backup();

					primitiveArc.Shape.SweepAngle = value;
					SetDragLine();
					SetText();
				}
			}
		}

		public EdgeMark.Type ArrowTypeS
		{
			get { return primitiveArc.MarkTypeS; }

			set
			{
				if (ArrowTypeS != value)
				{
					Backup();

					primitiveArc.MarkTypeS = value;
				}
			}
		}

		public EdgeMark.Type ArrowTypeE
		{
			get { return primitiveArc.MarkTypeE; }

			set
			{
				if (ArrowTypeE != value)
				{
					Backup();

					primitiveArc.MarkTypeE = value;
				}
			}
		}

		/// <summary>
		/// Arrow length, width and diameter live in the arc's MarkSize. PaperModel and
		/// StandardScale rescale these sizes through MarkSize.Scale.
		/// </summary>
		public float ArrowL
		{
			get { return primitiveArc.MarkSize.Length; }

			set
			{
				if (ArrowL != value)
				{
					Backup();

					primitiveArc.MarkSize.Length = value;
				}
			}
		}

		public float ArrowW
		{
			get { return primitiveArc.MarkSize.Width; }

			set
			{
				if (ArrowW != value)
				{
					Backup();

					primitiveArc.MarkSize.Width = value;
				}
			}
		}

		public float ArrowD
		{
			get { return primitiveArc.MarkSize.Diameter; }

			set
			{
				if (ArrowD != value)
				{
					Backup();

					primitiveArc.MarkSize.Diameter = value;
				}
			}
		}

		public double Gap
		{
			get { return primitiveDragLine0.OffsetE; }

			set
			{
				if (Gap != value)
				{
					Backup();

					primitiveDragLine0.OffsetE = value;
					primitiveDragLine1.OffsetE = value;
				}
			}
		}

		/// <summary>
		/// Stored negated as OffsetS on both lines, so Offset 2 becomes OffsetS -2 and reads back
		/// as 2.
		/// </summary>
		public double Offset
		{
			get { return primitiveDragLine0.OffsetS * -1.0; }

			set
			{
				if (Offset != value)
				{
					Backup();

					double offset = value * -1.0;
					primitiveDragLine0.OffsetS = offset;
					primitiveDragLine1.OffsetS = offset;
				}
			}
		}

		/// <summary>
		/// A new drag length moves the drag point, so both lines are rebuilt.
		/// </summary>
		public double DragLength0
		{
			get { return dragLength0; }

			set
			{
				if (DragLength0 != value)
				{
					Backup();

					dragLength0 = value;
					SetDragLine();
				}
			}
		}

		public double DragLength1
		{
			get { return dragLength1; }

			set
			{
				if (DragLength1 != value)
				{
					Backup();

					dragLength1 = value;
					SetDragLine();
				}
			}
		}

		/// <summary>
		/// Unit vector from the measured point toward the center. A positive drag length therefore
		/// places the drag point inside the arc, toward the center.
		/// </summary>
		public Math.Point DragVector0
		{
			get
			{
				Math.Point point1 = MeasurePoint0;
				Math.Point point2 = CenterPoint - point1;
				return point2.UnitVector();
			}
		}

		public Math.Point DragVector1
		{
			get
			{
				Math.Point point1 = MeasurePoint1;
				Math.Point point2 = CenterPoint - point1;
				return point2.UnitVector();
			}
		}

		/// <summary>
		/// The arc's start point. Setting it moves the whole entity by the difference instead of
		/// editing a single point.
		/// </summary>
		public override Math.Point BasePoint
		{
			get { return primitiveArc.Shape.S; }

			set
			{
				if (BasePoint == value)
					return;

				Math.Point vector = value - BasePoint;
				Move(vector);
			}
		}

		/// <summary>
		/// Sets the center of both arcs, then rebuilds the drag lines and the label from the new
		/// arc.
		/// </summary>
		public Math.Point CenterPoint
		{
			get { return primitiveArc.Shape.Center; }

			set
			{
				if (CenterPoint == value)
					return;

				Backup();

				primitiveArc.Shape.Center = value;
				primitiveAdditionalArc.Shape.Center = value;
				SetDragLine();
				SetText();
			}
		}

		/// <summary>
		/// The measured points are the arc's start and end. They have no setters and change only
		/// with the arc's angles, radius or center.
		/// </summary>
		public Math.Point MeasurePoint0
		{
			get { return primitiveArc.Shape.S; }
		}

		public Math.Point MeasurePoint1
		{
			get { return primitiveArc.Shape.E; }
		}

		/// <summary>
		/// The measured point plus DragVector0 times DragLength0. With the measured point at
		/// (10,0), the center at the origin and length 3, this gives (7,0).
		/// </summary>
		public Math.Point DragPoint0
		{
			get
			{
				Math.Point point = DragVector0 * DragLength0;
				return (primitiveArc.Shape.S + point);
			}
		}

		public Math.Point DragPoint1
		{
			get
			{
				Math.Point point = DragVector1 * DragLength1;
				return (primitiveArc.Shape.E + point);
			}
		}

		/// <summary>
		/// Point beyond the drag point by Offset, used as the offset tracker handle. It lies away
		/// from the center when the drag length is non-negative and toward it when the length is
		/// negative.
		/// </summary>
		public Math.Point get_OffsetPoint0(IDrawingSurface drawingSurface)
		{
			Math.Point point;
			if (dragLength0 < 0)
				point = DragVector0;
			else
				point = -DragVector0;
			// The distance is Offset*StandardScale in fixed-scale mode and Offset/TransformScale
			// in paper mode. Plain Offset is used when there is no surface or its scale is zero.
			if (drawingSurface != null && drawingSurface.TransformScale != 0)
			{
				if (StandardScale != 0)
				{
					Math.Point point2 = point * Offset * StandardScale;
					return (DragPoint0 + point2);
				}

				Math.Point point1 = point * Offset / drawingSurface.TransformScale;
				return (DragPoint0 + point1);
			}

			Math.Point point3 = point * Offset;
			return (DragPoint0 + point3);
		}

		/// <summary>
		/// Same calculation as get_OffsetPoint0 for the second drag line, exposed as an indexer
		/// named OffsetPoint1.
		/// </summary>
		[IndexerName("OffsetPoint1")]
		public Math.Point this[IDrawingSurface drawingSurface]
		{
			get
			{
				Math.Point point1;
				if (dragLength1 < 0.0)
					point1 = DragVector1;
				else
					point1 = -DragVector1;
				
				if (drawingSurface != null && drawingSurface.TransformScale != 0.0)
				{
					if (StandardScale != 0.0)
					{
						Math.Point point3 = point1 * Offset * StandardScale;
						
						return (DragPoint1 + point3);
					}

					Math.Point point11 = point1 * Offset / drawingSurface.TransformScale;

					return (DragPoint1 + point11);
				}

				Math.Point point2 = point1 * Offset;
				return (DragPoint1 + point2);
			}
		}

		/// <summary>
		/// Arc middle plus textDistanceX along Vector and textDistanceY along YVector. The label
		/// primitive itself sits slightly beyond this point; see SetText.
		/// </summary>
		public Math.Point TextPoint
		{
			get
			{
				Math.Point middle = primitiveArc.Shape.Middle;
				middle += Vector * textDistanceX;
				middle += YVector * textDistanceY;
				return middle;
			}

			set
			{
				if (TextPoint == value)
					return;

				Backup();

				// Maps the offset from the arc middle into plane coordinates, and stores its X and
				// Y as the two label distances.
				Matrix matrix = Matrix.ToPlane(Normal, Vector);
				Math.Point middle = primitiveArc.Shape.Middle;
				Math.Point point = (value - middle) * matrix;
				TextDistanceX = point.X;
				TextDistanceY = point.Y;
				SetText();
			}
		}

		public Math.Point MeasureMiddlePoint
		{
			get { return primitiveArc.Shape.Middle; }
		}

		/// <summary>
		/// Prefix and suffix changes rebuild the label, but they show only on computed labels.
		/// </summary>
		public string PrefixString
		{
			get { return prefixString; }

			set
			{
				if (PrefixString == value)
					return;

				Backup();

				prefixString = value;
				SetText();
			}
		}

		public string SuffixString
		{
			get { return suffixString; }

			set
			{
				if (SuffixString == value)
					return;

				Backup();

				suffixString = value;
				SetText();
			}
		}

		/// <summary>
		/// Manual labels never get affixes. Otherwise the prefix and suffix wrap Value when
		/// withAffix is set and they are not empty.
		/// </summary>
		public string GetMeasureValue([MarshalAs(UnmanagedType.U1)] bool withAffix)
		{
			if (Manualed)
				return Value;

			if (withAffix)
			{
				string retValue = Value;
				if (!string.IsNullOrEmpty(PrefixString))
					retValue = PrefixString + retValue;
				if (!string.IsNullOrEmpty(SuffixString))
					retValue = retValue + SuffixString;
				return retValue;
			}
			else
				return Value;
		}

		/// <summary>
		/// Switches to paper-scale mode without the rescale that assigning StandardScale = 0 would
		/// do.
		/// </summary>
		public void SetScaleModePaperNoRevise()
		{
			Backup();

			primitiveText.StandardScale = 0.0;
		}

		/// <summary>
		/// Clears both affixes on computed labels; manual labels keep theirs.
		/// </summary>
		public void ConvertAffixTo2023()
		{
			if (Manualed)
				return;

			Backup();

			PrefixString = "";
			SuffixString = "";
		}

		#endregion

		#region パブリックメソッド

		public override string EntityType
		{
			get { return "General.AngleMeasure.AngleMeasure"; }
		}

		public override bool NotSearchForShadingOfViewportBar
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return true; }
		}

		/// <summary>
		/// A new entity gets every primitive and field through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			AngleMeasure angleMeasure = new AngleMeasure();
			angleMeasure.Copy(this);
			return angleMeasure;
		}

		/// <summary>
		/// Base state is copied first, and the rest only when the source is an AngleMeasure.
		/// Primitives are copied into this entity's existing instances rather than replaced.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			AngleMeasure measure = sourceEntity as AngleMeasure;

			if (measure != null)
			{
				primitiveArc.Copy(measure.primitiveArc);
				primitiveAdditionalArc.Copy(measure.primitiveAdditionalArc);
				primitiveText.Copy(measure.primitiveText);
				primitiveDragLine0.Copy(measure.primitiveDragLine0);
				primitiveDragLine1.Copy(measure.primitiveDragLine1);

				textDistanceX = measure.textDistanceX;
				textDistanceY = measure.textDistanceY;
				hideText = measure.hideText;
				textLowerSide = measure.textLowerSide;
				textDigitNumber = measure.textDigitNumber;
				textString = measure.textString;
				manualed = measure.manualed;
				prefixString = measure.prefixString;
				suffixString = measure.suffixString;
				dragLength0 = measure.dragLength0;
				dragLength1 = measure.dragLength1;
				hideDrag0 = measure.hideDrag0;
				hideDrag1 = measure.hideDrag1;
				dispAdditionalArc = measure.dispAdditionalArc;
				textColor = measure.textColor;
			}
		}

		/// <summary>
		/// Each primitive is read under its own key prefix, which must match the prefix used in
		/// Write.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			primitiveArc.Read(reader, "Arc.");
			primitiveText.Read(reader, "Text.");
			primitiveDragLine0.Read(reader, "DragLine0.");
			primitiveDragLine1.Read(reader, "DragLine1.");
			primitiveAdditionalArc.Read(reader, "AdditionalArc.");
			byte bits = 0;
			reader.ReadDouble("TextDistanceX", ref textDistanceX);
			reader.ReadDouble("TextDistanceY", ref textDistanceY);
			reader.ReadInt32 ("TextDigitNumber", ref textDigitNumber);
			reader.ReadString("TextString", ref textString);
			reader.ReadString("PrefixString", ref prefixString);
			reader.ReadString("SuffixString", ref suffixString);
			// ReadInt16 reports whether TextColor was found. If not, the color is derived: a label
			// colored like PenColor gets 0 (follow), any other label keeps its own color as a
			// fixed value.
			if (!reader.ReadInt16("TextColor", ref textColor))
			{
				// バージョン違いで存在しないくなるので

				short textPenColor = primitiveText.PenColor;
				if (textPenColor == PenColor)
					textColor = 0;
				else
					textColor = textPenColor;
			}
			reader.ReadDouble("DragLength0", ref dragLength0);
			reader.ReadDouble("DragLength1", ref dragLength1);
			reader.ReadByte  ("Bits", ref bits);
			// Six flags come from one byte: 0x01 hideText, 0x02 textLowerSide, 0x04 manualed, 0x08
			// hideDrag0, 0x10 hideDrag1, 0x20 dispAdditionalArc.
			hideText = ((bits & 0x01) != 0 ? true : false);
			textLowerSide = (((bits & 0x02) >> 1) != 0 ? true : false);
			manualed = (((bits & 0x04) >> 2) != 0 ? true : false);
			hideDrag0 = (((bits & 0x08) >> 3) != 0 ? true : false);
			hideDrag1 = (((bits & 0x10) >> 4) != 0 ? true : false);
			dispAdditionalArc = (((bits & 0x20) >> 5) != 0 ? true : false);
		}

		/// <summary>
		/// Writes the same keys and prefixes Read expects. The flag byte uses the same masks as
		/// Read and is written last.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			primitiveArc.Write(writer, "Arc.");
			primitiveText.Write(writer, "Text.");
			primitiveDragLine0.Write(writer, "DragLine0.");
			primitiveDragLine1.Write(writer, "DragLine1.");
			primitiveAdditionalArc.Write(writer, "AdditionalArc.");
			byte bits = 0;
			bits = (byte)(hideText == false ? bits : bits | 0x01);
			bits = (byte)(textLowerSide == false ? bits : bits | 0x02);
			bits = (byte)(manualed == false ? bits : bits | 0x04);
			bits = (byte)(hideDrag0 == false ? bits : bits | 0x08);
			bits = (byte)(hideDrag1 == false ? bits : bits | 0x10);
			bits = (byte)(dispAdditionalArc == false ? bits : bits | 0x20);
			writer.WriteDouble("TextDistanceX", textDistanceX);
			writer.WriteDouble("TextDistanceY", textDistanceY);
			writer.WriteInt32 ("TextDigitNumber", textDigitNumber);
			writer.WriteString("TextString", textString);
			writer.WriteString("PrefixString", prefixString);
			writer.WriteString("SuffixString", suffixString);
			writer.WriteInt16 ("TextColor", textColor);
			writer.WriteDouble("DragLength0", dragLength0);
			writer.WriteDouble("DragLength1", dragLength1);
			writer.WriteByte  ("Bits", bits);
		}

		/// <summary>
		/// Base parameters take precedence. Each known name then maps to a property formatted with
		/// ToString; FontRatio is reported as a percent, so 0.5 reads as 50. Unknown names return
		/// false and leave value as it was.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
				return true;
			else if (name == "PaperModel")
				value = PaperModel.ToString();
			else if (name == "TextDistanceX")
				value = TextDistanceX.ToString();
			else if (name == "TextDistanceY")
				value = TextDistanceY.ToString();
			else if (name == "DigitNumber")
				value = DigitNumber.ToString();
			else if (name == "FontName")
				value = FontName;
			else if (name == "Bold")
				value = Bold.ToString();
			else if (name == "Italic")
				value = Italic.ToString();
			else if (name == "TextColor")
				value = TextColor.ToString();
			else if (name == "FontSize")
				value = FontSize.ToString();
			else if (name == "FontRatio")
				value = (FontRatio * 100).ToString();
			else if (name == "ScaleModePaper")
				value = ScaleModePaper.ToString();
			else if (name == "StandardScale")
				value = StandardScale.ToString();
			else if (name == "CharVacancy")
				value = CharVacancy.ToString();
			else if (name == "VerticalMargin")
				value = VerticalMargin.ToString();
			else if (name == "Background")
				value = Background.ToString();
			else if (name == "Billboard")
				value = Billboard.ToString();
			else if (name == "Value")
				value = Value;
			else if (name == "HideText")
				value = HideText.ToString();
			else if (name == "TextPoint")
				value = TextPoint.ToString();
			else if (name == "Normal")
				value = Normal.ToString();
			else if (name == "Vector")
				value = Vector.ToString();
			else if (name == "YVector")
				value = YVector.ToString();
			else if (name == "BasePoint")
				value = BasePoint.ToString();
			else if (name == "CenterPoint")
				value = CenterPoint.ToString();
			else if (name == "MeasurePoint0")
				value = MeasurePoint0.ToString();
			else if (name == "MeasurePoint1")
				value = MeasurePoint1.ToString();
			else if (name == "DragPoint0")
				value = DragPoint0.ToString();
			else if (name == "DragPoint1")
				value = DragPoint1.ToString();
			else if (name == "Radius")
				value = Radius.ToString();
			else if (name == "StartAngle")
				value = StartAngle.ToString();
			else if (name == "EndAngle")
				value = EndAngle.ToString();
			else if (name == "SweepAngle")
				value = SweepAngle.ToString();
			else if (name == "PenPattern")
				value = PenPattern.ToString();
			else if (name == "PenWidth")
				value = PenWidth.ToString();
			else if (name == "PenColor")
				value = PenColor.ToString();
			else if (name == "CGColor")
				value = CGColor.ToString();
			else if (name == "ArrowTypeS")
				value = ((EdgeMark.Type) ArrowTypeS).ToString();
			else if (name == "ArrowTypeE")
				value = ((EdgeMark.Type) ArrowTypeE).ToString();
			else if (name == "ArrowL")
				value = ArrowL.ToString();
			else if (name == "ArrowW")
				value = ArrowW.ToString();
			else if (name == "ArrowD")
				value = ArrowD.ToString();
			else if (name == "Gap")
				value = Gap.ToString();
			else if (name == "Offset")
				value = Offset.ToString();
			else if (name == "DragLength0")
				value = DragLength0.ToString();
			else if (name == "DragLength1")
				value = DragLength1.ToString();
			else if (name == "HideDrag0")
				value = HideDrag0.ToString();
			else if (name == "HideDrag1")
				value = HideDrag1.ToString();
			else if (name == "HideText")
				value = HideText.ToString();
			else if (name == "MeasureMiddlePoint")
				value = MeasureMiddlePoint.ToString();
			else if (name == "Manualed")
				value = Manualed.ToString();
			else if (name == "PrefixString")
				value = PrefixString;
			else if (name == "SuffixString")
				value = SuffixString;
			else
				return false;

			return true;
		}

		/// <summary>
		/// Mirror of GetParameter. Strings are parsed with StringConvert or Point.Parse and
		/// assigned through the properties, so each change gets the same Backup and rebuild as a
		/// direct assignment. FontRatio divides the percent by 100.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
				return true;
			else if (name == "PaperModel")
				PaperModel = StringConvert.ToBoolean(value);
			else if (name == "TextDistanceX")
				TextDistanceX = StringConvert.ToDouble(value);
			else if (name == "TextDistanceY")
				TextDistanceY = StringConvert.ToDouble(value);
			else if (name == "DigitNumber")
				DigitNumber = StringConvert.ToInt32(value);
			else if (name == "FontName")
				FontName = value;
			else if (name == "Bold")
				Bold = StringConvert.ToBoolean(value);
			else if (name == "Italic")
				Italic = StringConvert.ToBoolean(value);
			else if (name == "TextColor")
				TextColor = StringConvert.ToInt16(value);
			else if (name == "FontSize")
				FontSize = StringConvert.ToDouble(value);
			else if (name == "FontRatio")
				FontRatio = StringConvert.ToDouble(value) * 0.01;
			else if (name == "ScaleModePaper")
				ScaleModePaper = StringConvert.ToBoolean(value);
			else if (name == "StandardScale")
				StandardScale = StringConvert.ToDouble(value);
			else if (name == "CharVacancy")
				CharVacancy = StringConvert.ToDouble(value);
			else if (name == "VerticalMargin")
				VerticalMargin = StringConvert.ToDouble(value);
			else if (name == "Background")
				Background = StringConvert.ToBoolean(value);
			else if (name == "Billboard")
				Billboard = StringConvert.ToBoolean(value);
			else if (name == "Value")
				Value = value;
			else if (name == "HideText")
				HideText = StringConvert.ToBoolean(value);
			else if (name == "TextPoint")
			{
				Math.Point point = Math.Point.Parse(value);
				TextPoint = point;
			}
			else if (name == "Normal")
			{
				Math.Point point = Math.Point.Parse(value);
				Normal = point;
			}
			else if (name == "Vector")
			{
				Math.Point point = Math.Point.Parse(value);
				Vector = point;
			}
			else if (name == "BasePoint")
			{
				Math.Point point = Math.Point.Parse(value);
				BasePoint = point;
			}
			else if (name == "CenterPoint")
			{
				Math.Point point = Math.Point.Parse(value);
				CenterPoint = point;
			}
			else if (name == "Radius")
				Radius = StringConvert.ToDouble(value);
			else if (name == "StartAngle")
				StartAngle = StringConvert.ToDouble(value);
			else if (name == "EndAngle")
				EndAngle = StringConvert.ToDouble(value);
			else if (name == "SweepAngle")
				SweepAngle = StringConvert.ToDouble(value);
			else if (name == "PenPattern")
				PenPattern = StringConvert.ToInt16(value);
			else if (name == "PenWidth")
				PenWidth = StringConvert.ToInt16(value);
			else if (name == "PenColor")
				PenColor = StringConvert.ToInt16(value);
			else if (name == "CGColor")
				CGColor = StringConvert.ToUInt32(value);
			else if (name == "ArrowTypeS")
				ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(value);
			else if (name == "ArrowTypeE")
				ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(value);
			else if (name == "ArrowL")
				ArrowL = StringConvert.ToSingle(value);
			else if (name == "ArrowW")
				ArrowW = StringConvert.ToSingle(value);
			else if (name == "ArrowD")
				ArrowD = StringConvert.ToSingle(value);
			else if (name == "Gap")
				Gap = StringConvert.ToDouble(value);
			else if (name == "Offset")
				Offset = StringConvert.ToDouble(value);
			else if (name == "DragLength0")
				DragLength0 = StringConvert.ToDouble(value);
			else if (name == "DragLength1")
				DragLength1 = StringConvert.ToDouble(value);
			else if (name == "HideDrag0")
				HideDrag0 = StringConvert.ToBoolean(value);
			else if (name == "HideDrag1")
				HideDrag1 = StringConvert.ToBoolean(value);
			else if (name == "HideText")
				HideText = StringConvert.ToBoolean(value);
			else if (name == "Manualed")
				Manualed = StringConvert.ToBoolean(value);
			else if (name == "PrefixString")
				PrefixString = value;
			else if (name == "SuffixString")
				SuffixString = value;
			else
				return false;

			return true;
		}

		/// <summary>
		/// Only the first failure is reported: FontRatio is checked only when FontSize passes. Null
		/// errs still yields the result.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			bool retValue = true;
			if (FontSize <= 0)
			{
				retValue = false;
				if (errs != null)
					errs.Add("サイズに0以下の数値は指定できません");
			}
			else if (FontRatio <= 0)
			{
				retValue = false;
				if (errs != null)
					errs.Add("縦横比に0以下の数値は指定できません");
			}

			return retValue;
		}

		/// <summary>
		/// Names offered for parameter linking, grouped by category prefix. StandardScale is listed
		/// only in fixed-scale mode.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection retParameterNames = base.GetParameterNamesOfParameterLink();
			retParameterNames.Add("Common.PaperModel");
			retParameterNames.Add("Design.PenColor");
			retParameterNames.Add("Design.PenWidth");
			retParameterNames.Add("Design.PenPattern");
			retParameterNames.Add("Design.CGColor");
			retParameterNames.Add("Basic.Value");
			retParameterNames.Add("Basic.Manualed");
			retParameterNames.Add("Shape.Gap");
			retParameterNames.Add("Shape.Offset");
			retParameterNames.Add("Arrow.ArrowTypeS");
			retParameterNames.Add("Arrow.ArrowTypeE");
			retParameterNames.Add("Arrow.ArrowW");
			retParameterNames.Add("Arrow.ArrowL");
			retParameterNames.Add("Arrow.ArrowD");
			retParameterNames.Add("MeasureValue.FontName");
			retParameterNames.Add("MeasureValue.Bold");
			retParameterNames.Add("MeasureValue.Italic");
			retParameterNames.Add("MeasureValue.TextColor");
			retParameterNames.Add("MeasureValue.FontRatio");
			retParameterNames.Add("MeasureValue.ScaleModePaper");
			if (ScaleModePaper == false)
				retParameterNames.Add("MeasureValue.StandardScale");
			retParameterNames.Add("MeasureValue.FontSize");
			retParameterNames.Add("MeasureValue.DigitNumber");
			retParameterNames.Add("MeasureValue.CharVacancy");
			retParameterNames.Add("MeasureValue.VerticalMargin");
			retParameterNames.Add("MeasureValue.Background");
			retParameterNames.Add("MeasureValue.Billboard");
			retParameterNames.Add("Geometry.BasePoint");
			retParameterNames.Add("Display.HideDrag0");
			retParameterNames.Add("Display.HideDrag1");
			retParameterNames.Add("Display.HideText");

			return retParameterNames;
		}

		/// <summary>
		/// Same list as for parameter linking, plus the affixes for computed labels and Normal and
		/// Vector, which GetPropertyState marks read-only.
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection retParameterNames = base.GetPropertyIDs(arg);
			retParameterNames.Add("Common.PaperModel");
			retParameterNames.Add("Design.PenColor");
			retParameterNames.Add("Design.PenWidth");
			retParameterNames.Add("Design.PenPattern");
			retParameterNames.Add("Design.CGColor");
			retParameterNames.Add("Basic.Value");
			retParameterNames.Add("Basic.Manualed");
			retParameterNames.Add("Shape.Gap");
			retParameterNames.Add("Shape.Offset");
			retParameterNames.Add("Arrow.ArrowTypeS");
			retParameterNames.Add("Arrow.ArrowTypeE");
			retParameterNames.Add("Arrow.ArrowW");
			retParameterNames.Add("Arrow.ArrowL");
			retParameterNames.Add("Arrow.ArrowD");
			retParameterNames.Add("MeasureValue.FontName");
			retParameterNames.Add("MeasureValue.Bold");
			retParameterNames.Add("MeasureValue.Italic");
			retParameterNames.Add("MeasureValue.TextColor");
			retParameterNames.Add("MeasureValue.FontRatio");
			retParameterNames.Add("MeasureValue.ScaleModePaper");
			if (ScaleModePaper == false)
				retParameterNames.Add("MeasureValue.StandardScale");
			retParameterNames.Add("MeasureValue.FontSize");
			retParameterNames.Add("MeasureValue.DigitNumber");
			retParameterNames.Add("MeasureValue.CharVacancy");
			retParameterNames.Add("MeasureValue.VerticalMargin");
			retParameterNames.Add("MeasureValue.Background");
			retParameterNames.Add("MeasureValue.Billboard");
			if (Manualed == false)
			{
				retParameterNames.Add("MeasureValue.PrefixString");
				retParameterNames.Add("MeasureValue.SuffixString");
			}
			retParameterNames.Add("Geometry.BasePoint");
			retParameterNames.Add("Geometry.Normal");
			retParameterNames.Add("Geometry.Vector");
			retParameterNames.Add("Display.HideDrag0");
			retParameterNames.Add("Display.HideDrag1");
			retParameterNames.Add("Display.HideText");

			return retParameterNames;
		}

		/// <summary>
		/// Only IDs the base leaves at None are resolved here; unknown IDs stay None.
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState retPropertyState = base.GetPropertyState(propertyID);
			if (retPropertyState == PropertyState.None)
			{
				if (propertyID == "Common.PaperModel")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Design.PenColor")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Design.PenWidth")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Design.PenPattern")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Design.CGColor")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Basic.Value")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Basic.Manualed")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Shape.Gap")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Shape.Offset")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Arrow.ArrowTypeS")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Arrow.ArrowTypeE")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Arrow.ArrowW")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Arrow.ArrowL")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Arrow.ArrowD")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.FontName")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.Bold")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.Italic")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.TextColor")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.FontRatio")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.ScaleModePaper")
				{
					// ScaleModePaper can be edited only in model space. StandardScale is hidden
					// (None) while paper-scale mode is on.
					if (IsModel == false)
						retPropertyState = PropertyState.ReadOnly;
					else
						retPropertyState = PropertyState.Normal;
				}
				else if (propertyID == "MeasureValue.StandardScale")
				{
					if (ScaleModePaper == false)
						retPropertyState = PropertyState.Normal;
					else
						retPropertyState = PropertyState.None;
				}
				else if (propertyID == "MeasureValue.FontSize")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.DigitNumber")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.CharVacancy")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.VerticalMargin")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.Background")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.Billboard")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.PrefixString")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "MeasureValue.SuffixString")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Geometry.BasePoint")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Geometry.Normal")
					retPropertyState = PropertyState.ReadOnly;
				else if (propertyID == "Geometry.Vector")
					retPropertyState = PropertyState.ReadOnly;
				else if (propertyID == "Display.HideDrag0")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Display.HideDrag1")
					retPropertyState = PropertyState.Normal;
				else if (propertyID == "Display.HideText")
					retPropertyState = PropertyState.Normal;
			}

			return retPropertyState;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelText()
		{
			return true;
		}

		public override double GetExpSelTextScale()
		{
			return StandardScale;
		}

		public override double GetExpSelTextSize()
		{
			return FontSize;
		}

		/// <summary>
		/// Builds the display items from clones where sizes or colors change, so scaling for one
		/// surface never alters stored geometry.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
				return null;

			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				Math.Point point1 = primitiveArc.Shape.Normal * transformMatrix;
				// When the transformed normal has a near-zero Z, the plane is seen edge-on, and
				// only a dummy point at BasePoint is drawn.
				if (Calc.IsNearZero(point1.Z) == true)
				{
					DummyPoint dummyPoint = new DummyPoint();
					Math.Point  point2 = BasePoint;
					dummyPoint.Location = point2;
					dummyPoint.AddDrawItemsToDummyPoint(drawEntity, drawingSurface);
					return drawEntity;
				}
			}

			Color checkColor = new Color();
			if (CheckMode == true)
				checkColor = GetDisplayCheckColor();

			ArcArrowedPlane arcArrowedPlane = (primitiveArc.Clone() as ArcArrowedPlane);
			// In fixed-scale mode, marks are scaled by TransformScale*StandardScale for this
			// surface.
			if (StandardScale != 0)
				arcArrowedPlane.MarkSize.Scale((float)(drawingSurface.TransformScale * StandardScale));
			if (CheckMode == true)
				arcArrowedPlane.SetPenColor(checkColor);
			arcArrowedPlane.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			// SetAdditionalArc must run before the dispAdditionalArc check, because it recomputes
			// that flag from the current label corners. Its view scale is 1/StandardScale or the
			// surface TransformScale.
			if (StandardScale != 0)
				SetAdditionalArc(1.0 / StandardScale);
			else
				SetAdditionalArc(drawingSurface.TransformScale);
			if (dispAdditionalArc == true)
			{
				Primitives.Arc additionalArc = (primitiveAdditionalArc.Clone() as Primitives.Arc);
				if (CheckMode  == true)
					additionalArc.SetPenColor(checkColor);
				additionalArc.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			if (hideText == false)
			{
				// A paper billboard on a paper layout is drawn as a surface billboard.
				if (Billboard == true && drawingSurface.Type == DrawingSurfaceType.PaperLayout)
				{
					Primitives.Text surfaceText = (primitiveText.Clone() as Primitives.Text);
					surfaceText.TypeOfText = Primitives.Text.DrawingType.BillboardSurface;
					if (CheckMode == true)
						surfaceText.SetPenColor(checkColor);
					surfaceText.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
				else if (Billboard == true)
				{
					// Elsewhere a paper billboard is laid flat with world X as its vector and
					// world Z as its normal.
					Primitives.Text billboardText = (primitiveText.Clone() as Primitives.Text);
					Math.Point   point1 = Math.Point.XVector;
					billboardText.Vector = point1;
					Math.Point   point2 = Math.Point.ZVector;
					billboardText.Normal = point2;
					if (CheckMode == true)
						billboardText.SetPenColor(checkColor);
					billboardText.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
				else
				{
					// The plain label draws the stored primitive unless a check color needs a
					// recolored copy.
					Primitives.Text plainText = primitiveText;
					if (CheckMode == true)
					{
						plainText = (primitiveText.Clone() as Primitives.Text);
						plainText.SetPenColor(checkColor);
					}
					plainText.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}

			// Drag line offsets get the same per-surface factor as the marks.
			if (hideDrag0 == false)
			{
				LineOffset lineOffset = (primitiveDragLine0.Clone() as LineOffset);
				if (StandardScale != 0)
				{
					lineOffset.OffsetS *= drawingSurface.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.TransformScale * StandardScale;
				}
				if (CheckMode == true)
					lineOffset.SetPenColor(checkColor);
				lineOffset.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			if (hideDrag1 == false)
			{
				LineOffset lineOffset = (primitiveDragLine1.Clone() as LineOffset);
				if (StandardScale != 0)
				{
					lineOffset.OffsetS *= drawingSurface.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.TransformScale * StandardScale;
				}
				if (CheckMode == true)
					lineOffset.SetPenColor(checkColor);
				lineOffset.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			return drawEntity;
		}

		/// <summary>
		/// Edge-on planes give no snap points. The DragPoint entries use the measured points and
		/// appear only for visible lines.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints points = new SearchPoints();

			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				Math.Point point = primitiveArc.Shape.Normal * transformMatrix;
				if (Calc.IsNearZero(point.Z))
					return points;
			}

			Math.Point baseP = CenterPoint;
			points.AddPoint("BasePoint", baseP, drawingSurface);
			Math.Point p = MeasurePoint0;
			points.AddPoint("MeasurePoint0", p, drawingSurface);
			Math.Point point1 = MeasurePoint1;
			points.AddPoint("MeasurePoint1", point1, drawingSurface);
			if (HideDrag0 == false)
			{
				Math.Point point2 = MeasurePoint0;
				points.AddPoint("DragPoint0", point2, drawingSurface);
			}
			if (HideDrag1 == false)
			{
				Math.Point point2 = MeasurePoint1;
				points.AddPoint("DragPoint1", point2, drawingSurface);
			}

			return points;
		}

		/// <summary>
		/// Handles are added in this order: two text handles, the radius handle, the offset
		/// handles, two angle handles, rotate, then move.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers retTrackers = new Trackers();

			if (drawingSurface != null)
			{
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				Math.Point point = primitiveArc.Shape.Normal * transformMatrix;
				if (Calc.IsNearZero(point.Z))
					return retTrackers;
			}

			if (HideText == false)
			{
				Math.Point[] point;
				if (Billboard == true)
				{
					Primitives.Text billboardText = (primitiveText.Clone() as Primitives.Text);
					Math.Point   point2 = Math.Point.XVector;
					billboardText.Vector = point2;
					Math.Point   point3 = Math.Point.ZVector;
					billboardText.Normal = point3;
					point = billboardText.GetEdge(drawingSurface);
				}
				else
					point = primitiveText.GetEdge(drawingSurface);

				// Text handles sit at the midpoints of the label edges 0-3 and 1-2, and move the
				// label in the entity plane through ModifyOnPlane.
				Tracker tracker = CreateModifyOnPlaneTracker(drawingSurface, "MeasureTextPoint",
					(point[0] + point[3]) / 2.0,
					(point[0] + point[3]) / 2.0, Normal, Vector);
				retTrackers.Add(tracker);
				tracker = CreateModifyOnPlaneTracker(drawingSurface, "MeasureTextPoint",
					(point[1] + point[2]) / 2.0,
					(point[1] + point[2]) / 2.0, Normal, Vector);
				retTrackers.Add(tracker);
			}

			// The radius handle sits at the arc middle and slides radially; ModifyOnAxis turns the
			// drag into a radius change.
			Math.Point baseP = MeasureMiddlePoint;
			Math.Point moveV = (MeasureMiddlePoint - CenterPoint).UnitVector();
			Tracker tracker1 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "MeasureMiddlePoint",
				baseP, baseP, moveV);
			retTrackers.Add(tracker1);

			if (HideDrag0 == false)
			{
				// Offset handles slide along the direction from the measured point toward the
				// center and change only that line's drag length.
				baseP = get_OffsetPoint0(drawingSurface);
				moveV = (MeasurePoint0 - CenterPoint).UnitVector() * -1.0;
				tracker1 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "OffsetPoint(0)",
					baseP, baseP, moveV);
				retTrackers.Add(tracker1);
			}

			if (HideDrag1 == false)
			{
				baseP = this[drawingSurface];
				moveV = (MeasurePoint1 - CenterPoint).UnitVector() * -1.0;
				tracker1 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "OffsetPoint(1)",
					baseP, baseP, moveV);
				retTrackers.Add(tracker1);
			}

			// Angle handles turn about the center in the arc plane, and ModifyAngle applies the
			// angle.
			tracker1 = CreateModifyAngleTracker(drawingSurface, "MeasurePoint0",
				MeasurePoint0, CenterPoint, Normal,
				(MeasurePoint0 - CenterPoint).UnitVector(), 0.0);
			retTrackers.Add(tracker1);

			tracker1 = CreateModifyAngleTracker(drawingSurface, "MeasurePoint1",
				MeasurePoint1, CenterPoint, Normal,
				(MeasurePoint1 - CenterPoint).UnitVector(), 0.0);
			retTrackers.Add(tracker1);

			// Rotate and move handles both use BasePoint, the arc start.
			double angle = GetRotateTrackerAngle(Normal, Vector, null);
			tracker1 = CreateRotateTracker(drawingSurface, BasePoint, angle);
			retTrackers.Add(tracker1);

			tracker1 = CreateMoveTracker(drawingSurface, BasePoint);
			retTrackers.Add(tracker1);

			return retTrackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			return null;
		}

		/// <summary>
		/// Returns nothing when measures are turned off in the shading settings. Unlike drawing,
		/// the label, both drag lines and the extra arc are always added here, whatever the hide
		/// flags say.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			if (shadingDocument.Settings.CreateMeasure == false)
				return null;

			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
				return null;

			Color checkColor = new Color();
			if (CheckMode == true)
				checkColor = GetDisplayCheckColor();

			ArcArrowedPlane arcArrowedPlane = (primitiveArc.Clone() as ArcArrowedPlane);
			// Fixed-scale sizes use Settings.Scale*StandardScale instead of a surface scale.
			if (StandardScale != 0)
			{
				double scale = shadingDocument.Settings.Scale;
				arcArrowedPlane.MarkSize.Scale((float) (StandardScale * scale));
			}
			if (CheckMode == true)
				arcArrowedPlane.SetCGColor(checkColor);
			arcArrowedPlane.AddShadingItemsToShadingEntity(shadingEntity,
				shadingDocument.Settings);

			if (Billboard == true)
			{
				Primitives.Text text = (primitiveText.Clone() as Primitives.Text);
				text.TypeOfText = Primitives.Text.DrawingType.BillboardSurface;
				if (CheckMode == true)
					text.SetCGColor(checkColor);
				text.AddShadingItemsToShadingEntity(shadingEntity,
					shadingDocument.Settings);
			}
			else
			{
				Primitives.Text text = primitiveText;
				if (CheckMode == true)
				{
					text = (primitiveText.Clone() as Primitives.Text);
					if (CheckMode == true)
						text.SetCGColor(checkColor);
				}
				text.AddShadingItemsToShadingEntity(shadingEntity,
					shadingDocument.Settings);
			}

			LineOffset lineOffset = (primitiveDragLine0.Clone() as LineOffset);
			if (StandardScale != 0)
			{
				double scale = shadingDocument.Settings.Scale * StandardScale;
				lineOffset.OffsetS *= scale;

				scale = shadingDocument.Settings.Scale * StandardScale;
				lineOffset.OffsetE *= scale;
			}
			if (CheckMode == true)
				lineOffset.SetCGColor(checkColor);
			lineOffset.AddShadingItemsToShadingEntity(shadingEntity,
					shadingDocument.Settings);


			lineOffset = (primitiveDragLine1.Clone() as LineOffset);
			if (StandardScale != 0)
			{
				double scale = shadingDocument.Settings.Scale * StandardScale;
				lineOffset.OffsetS *= scale;

				scale = shadingDocument.Settings.Scale * StandardScale;
				lineOffset.OffsetE *= scale;
			}
			if (CheckMode == true)
				lineOffset.SetCGColor(checkColor);
			lineOffset.AddShadingItemsToShadingEntity(shadingEntity,
				shadingDocument.Settings);

			Primitives.Arc arc = primitiveAdditionalArc;
			if (CheckMode == true)
			{
				arc = (primitiveAdditionalArc.Clone() as Primitives.Arc);
				arc.SetCGColor(checkColor);
			}
			arc.AddShadingItemsToShadingEntity(shadingEntity,
				shadingDocument.Settings);

			return shadingEntity;
		}

		/// <summary>
		/// Points are projected into the plane with Matrix.ToPlane and collected through AddXSort
		/// and AddYSort. The first and last entries then give the X and Y extremes for width and
		/// height. The label is not included.
		/// </summary>
		public override Box GetBoundingBox()
		{
			Math.Point p;
			Matrix matrix;
			int angle;
			double value, angle2, angle3, angle4;
			Math.Point  point1, point2, point3, point4, point5, point6, point7, point8;
			Box box = new Box();

			// ベクトルの方向になるように面を立てる
			Math.Point v = Vector;
			matrix = Matrix.ToPlane(Normal, v);

			// 図形の座標を二次元方向に格上げ
			PointArray yPoints = new PointArray();
			PointArray xPoints = new PointArray();
			p = new Math.Point();

			p = primitiveArc.Shape.S * matrix;
			yPoints.AddXSort(p);
			xPoints.AddYSort(p);
			p = primitiveArc.Shape.Middle * matrix;
			yPoints.AddXSort(p);
			xPoints.AddYSort(p);
			p = primitiveArc.Shape.E * matrix;
			yPoints.AddXSort(p);
			xPoints.AddYSort(p);

			angle = 0;

			// The arc points at 0, 90, 180 and 270 degrees are added only when IsRangeAngle
			// reports that they lie on the arc, so bulges past the end points still count.
			do
			{
				angle2 = angle;
				if (primitiveArc.IsRangeAngle(angle2) == true)
				{
					p = primitiveArc.Shape.GetPointInCircumference(angle2) * matrix;

					yPoints.AddXSort(p);
					xPoints.AddYSort(p);
				}
				angle = angle + 90;
			} while (angle < 360);

			if (dispAdditionalArc == true)
			{
				p = primitiveAdditionalArc.Shape.S * matrix;
				yPoints.AddXSort(p);
				xPoints.AddYSort(p);
				p = primitiveAdditionalArc.Shape.Middle * matrix;
				yPoints.AddXSort(p);
				xPoints.AddYSort(p);
				p = primitiveAdditionalArc.Shape.E * matrix;
				yPoints.AddXSort(p);
				xPoints.AddYSort(p);

				angle = 0;

				do
				{
					angle3 = angle;
					if (primitiveAdditionalArc.IsRangeAngle(angle3) == true)
					{
						p = primitiveAdditionalArc.Shape.GetPointInCircumference(angle3) * matrix;

						yPoints.AddXSort(p);
						xPoints.AddYSort(p);
					}
					angle = angle + 90;
				} while (angle < 360);
			}

			p = DragPoint0 * matrix;
			yPoints.AddXSort(p);
			xPoints.AddYSort(p);

			p = DragPoint1 * matrix;
			yPoints.AddXSort(p);
			xPoints.AddYSort(p);
			box.Normal = Normal;
			box.Vector = Vector;
			box.Width = System.Math.Abs(yPoints[0].X - yPoints[yPoints.Count - 1].X);
			box.Height = System.Math.Abs(xPoints[0].Y - xPoints[xPoints.Count - 1].Y);
			box.Depth = 0;

			// The center starts at DragPoint0 and adds half of each extreme's offset from it along
			// Vector and YVector, landing on the midpoint. X extremes 2 and 10 with the drag point
			// at 4 give 4 + (2-4)/2 + (10-4)/2 = 6.
			Math.Point o = DragPoint0 * matrix;

			box.Center = DragPoint0;
			point1 = yPoints[0];
			point2 = Vector;
			angle4 = o.X;
			point3 = point2 * ((point1.X - angle4) * 0.5);
			box.Center += point3;
			point4 = yPoints[yPoints.Count - 1];
			point5 = Vector;
			point6 = point5 * ((point4.X - angle4) * 0.5);
			box.Center += point6;
			point7 = xPoints[0];
			point8 = YVector;
			value = o.Y;
			point6 = point8 * ((point7.Y - value) * 0.5);
			box.Center += point6;
			Math.Point point9 = xPoints[xPoints.Count - 1];
			point8 = YVector;
			point3 = point8 * ((point9.Y - value) * 0.5);
			box.Center += point3;

			return box;
		}

		/// <summary>
		/// The clip test checks the arc and both drag lines; the label and the extra arc are not
		/// tested.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			ArcArrowedPlane arcArrowedPlane = primitiveArc;
			if ((arcArrowedPlane != null) && clipBox.Intersects(arcArrowedPlane.Shape))
				return true;
			LineOffset lineOffset0 = primitiveDragLine0;
			if ((lineOffset0 != null) && clipBox.Intersects(lineOffset0.Shape))
				return true;
			LineOffset lineOffset1 = primitiveDragLine1;
			if ((lineOffset1 != null) && clipBox.Intersects(lineOffset1.Shape))
				return true;
			return false;
		}

		/// <summary>
		/// Exports clones of all five primitives. Check mode recolors every exported primitive at
		/// the end.
		/// </summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives primitives = CreateBasicExportPrimitives(drawingSurface);
			if (primitives == null)
				return null;

			ArcArrowedPlane arcArrowedPlane = (primitiveArc.Clone() as ArcArrowedPlane);
			if (StandardScale != 0)
			{
				// On a paper layout with a base viewport, fixed-scale sizes use that viewport's
				// TransformScale instead of the surface's.
				if (drawingSurface.Type == DrawingSurfaceType.PaperLayout &&
					drawingSurface.BaseViewport != null)
				{
					arcArrowedPlane.MarkSize.Scale((float)
						(drawingSurface.BaseViewport.TransformScale * StandardScale));
				}
				else
				{
					arcArrowedPlane.MarkSize.Scale((float)
						(drawingSurface.TransformScale * StandardScale));
				}
			}
			primitives.Add(arcArrowedPlane);

			Primitives.Arc additionalArc = (primitiveAdditionalArc.Clone() as Primitives.Arc);
			primitives.Add(additionalArc);

			Primitives.Text text = (primitiveText.Clone() as Primitives.Text);
			// Billboard labels are laid flat with world X and Z, except on paper layouts.
			if (Billboard == true &&
				drawingSurface.Type != DrawingSurfaceType.PaperLayout)
			{
				Math.Point   point1 = Math.Point.XVector;
				text.Vector = point1;
				Math.Point   point2 = Math.Point.ZVector;
				text.Normal = point2;
			}
			primitives.Add(text);
			
			LineOffset lineOffset = (primitiveDragLine0.Clone() as LineOffset);
			if (StandardScale != 0)
			{
				if (drawingSurface.Type == DrawingSurfaceType.PaperLayout &&
					drawingSurface.BaseViewport != null)
				{
					lineOffset.OffsetS *= drawingSurface.BaseViewport.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.BaseViewport.TransformScale * StandardScale;
				}
				else
				{
					lineOffset.OffsetS *= drawingSurface.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.TransformScale * StandardScale;
				}
			}
			primitives.Add(lineOffset);

			lineOffset = (primitiveDragLine1.Clone() as LineOffset);
			if (StandardScale != 0)
			{
				if (drawingSurface.Type == DrawingSurfaceType.PaperLayout &&
					drawingSurface.BaseViewport != null)
				{
					lineOffset.OffsetS *= drawingSurface.BaseViewport.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.BaseViewport.TransformScale * StandardScale;
				}
				else
				{
					lineOffset.OffsetS *= drawingSurface.TransformScale * StandardScale;
					lineOffset.OffsetE *= drawingSurface.TransformScale * StandardScale;
				}
			}
			primitives.Add(lineOffset);

			if (CheckMode == true)
			{
				Color checkColor = GetDisplayCheckColor();
				foreach (Primitive primitive1 in primitives)
					primitive1.SetPenColor(checkColor);
			}
			return primitives;
		}

		/// <summary>
		/// Only labels with a background produce a cutting region. The four label corners are
		/// shifted by the export base point and, with a surface, mapped through its matrix, scale
		/// and offset in that order.
		/// </summary>
		public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(
			IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
		{
			if (Background == false)
				return null;

			CuttingSpacesForExport2D cuttingSpaces = new CuttingSpacesForExport2D();
			Math.Point[] buf = primitiveText.GetEdge(drawingSurface);
			PointArray points = new PointArray();
			for (int i = 0; i < buf.Length; i++)
			{
				Math.Point   point = buf[i] + export2DSettings.ExternalBasePoint;
				if (drawingSurface != null)
				{
					Matrix matrix = drawingSurface.TransformMatrix;
					point *= matrix;
					point *= drawingSurface.TransformScale;
					Math.Point point2 = drawingSurface.TransformOffset;
					point += point2;
				}
				points.Add(point);
			}
			cuttingSpaces.Add(points);

			return cuttingSpaces;
		}

		/// <summary>
		/// Moves all five primitives by the same vector. The public transforms call it around their
		/// own steps.
		/// </summary>
		private void Move(Math.Point moveVector)
		{
			Backup();

			primitiveArc.Move(moveVector);
			primitiveAdditionalArc.Move(moveVector);
			primitiveText.Move(moveVector);
			primitiveDragLine0.Move(moveVector);
			primitiveDragLine1.Move(moveVector);
		}

		public virtual void Move(MoveArg arg)
		{
			Backup();
			Move(arg.MoveVector);
		}

		/// <summary>
		/// Shifts the base point to the origin, rotates every primitive, then shifts back, so
		/// rotation is about arg.BasePoint.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			Math.Point movePoint = -arg.BasePoint;
			Move(movePoint);
			primitiveArc.Rotate(arg.RotateMatrix);
			primitiveAdditionalArc.Rotate(arg.RotateMatrix);
			primitiveText.Rotate(arg.RotateMatrix);
			primitiveDragLine0.Rotate(arg.RotateMatrix);
			primitiveDragLine1.Rotate(arg.RotateMatrix);
			Move(arg.BasePoint);
		}

		/// <summary>
		/// Scales about arg.BasePoint in the same shift, scale and shift-back order.
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			Math.Point movePoint = -arg.BasePoint;
			Move(movePoint);
			primitiveArc.Scale(arg.Scale);
			primitiveAdditionalArc.Scale(arg.Scale);
			primitiveText.Scale(arg.Scale);
			primitiveDragLine0.Scale(arg.Scale);
			primitiveDragLine1.Scale(arg.Scale);
			Move(arg.BasePoint);
		}

		/// <summary>
		/// Mirrors about arg.BasePoint. The label uses ReversePosition while the other primitives
		/// use Reverse.
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			Math.Point movePoint = -arg.BasePoint;
			Move(movePoint);
			primitiveArc.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitiveAdditionalArc.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitiveText.ReversePosition(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitiveDragLine0.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitiveDragLine1.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			Move(arg.BasePoint);
		}

		/// <summary>
		/// Returns clones of all five primitives, including the extra arc whatever its display
		/// flag.
		/// </summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();

			primitiveList.Add(primitiveArc.Clone());
			primitiveList.Add(primitiveAdditionalArc.Clone());
			primitiveList.Add(primitiveText.Clone());
			primitiveList.Add(primitiveDragLine0.Clone());
			primitiveList.Add(primitiveDragLine1.Clone());

			return primitiveList;
		}

		/// <summary>
		/// Label drag: X moves along Vector and Y along YVector. Each step goes through TextPoint,
		/// so the distances and the label refresh each time.
		/// </summary>
		public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
		{
			Backup();

			if (arg.Name == "MeasureTextPoint")
			{
				Math.Point point1 = Vector * arg.XValue;
				Math.Point point2 = TextPoint + point1;
				TextPoint = point2;
				point1 = YVector * arg.YValue;
				point2 = TextPoint + point1;
				TextPoint = point2;
			}
		}

		/// <summary>
		/// The radius grows by the drag, limited by Calc.GetAboveMinimumValue, and both drag
		/// lengths grow by the same amount so the drag points stay put. With radius 10 and length 4
		/// the point is 6 from the center; a drag of 2 gives 12 and 6, still 6.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();

			if (arg.Name == "MeasureMiddlePoint")
			{
				double   value = arg.Value;
				Radius = Calc.GetAboveMinimumValue(false, Radius, value);
				DragLength0 += value;
				DragLength1 += value;
				HideDrag0 = Calc.IsNearZero(DragLength0);
				HideDrag1 = Calc.IsNearZero(DragLength1);
			}
			else
			{
				// An offset handle changes only its own drag length. A length that becomes near
				// zero hides that line.
				if (arg.Name == "OffsetPoint(0)")
				{
					double   value = arg.Value;
					DragLength0 += value;
					HideDrag0 = Calc.IsNearZero(DragLength0);
				}
				else if (arg.Name == "OffsetPoint(1)")
				{
					double   value = arg.Value;
					DragLength1 += value;
					HideDrag1 = Calc.IsNearZero(DragLength1);
				}
			}
		}

		/// <summary>
		/// MeasurePoint0 changes StartAngle while the end stays fixed. For example, start 30 and
		/// end 90 dragged by 20 give start 50 and sweep 40.
		/// </summary>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			Backup();

			if (arg.Name == "MeasurePoint0")
			{
				double value = arg.Angle;
				StartAngle += value;
				double sweepAngle;
				if (StartAngle < EndAngle)
					sweepAngle = EndAngle - StartAngle;
				else
				{
					double wrappedEnd = EndAngle + 360;
					double wrappedSweep = wrappedEnd - StartAngle;
					sweepAngle = wrappedSweep;
				}
				// If the remaining sweep is 0.01 or less, the start is pulled back to end minus
				// 0.01, keeping a minimal arc. MeasurePoint1 does the same on EndAngle.
				if (sweepAngle <= 0.01)
					StartAngle = EndAngle - 0.01;
			}
			else if (arg.Name == "MeasurePoint1")
			{
				double value = arg.Angle;
				EndAngle += value;
				double sweepAngle;
				if (StartAngle < EndAngle)
					sweepAngle = EndAngle - StartAngle;
				else
				{
					double wrappedEnd2 = EndAngle + 360;
					double wrappedSweep2 = wrappedEnd2 - StartAngle;
					sweepAngle = wrappedSweep2;
				}
				if (sweepAngle <= 0.01)
					EndAngle = StartAngle + 0.01;
			}
		}

		/// <summary>
		/// Copies Value, without affixes, as the clipboard text.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetCopyToClipboard(CopyToClipboardArg arg)
		{
			arg.Text = Value;
			return true;
		}

		/// <summary>
		/// Places the label, builds its string and chooses an alignment from the direction of the
		/// arc middle.
		/// </summary>
		private void SetText()
		{
			Backup();

			// The label is pushed outward from the center by 1/TransformScale of the owner
			// surface, or by 1 without one; TransformScale 0.5 pushes it 2 units.
			double viewScale = 1.0;
			if (OwnerDrawingSurface != null)
				viewScale = 1.0 / OwnerDrawingSurface.TransformScale;
			Math.Point   point1 = CenterPoint;
			Math.Point point2 = TextPoint - point1;
			Math.Point point3 = (point2.UnitVector() * viewScale);
			Math.Point  point4 = TextPoint + point3;

			primitiveText.Point = point4;

			TextSetting setting = primitiveText.Setting;
			// Manual labels ignore the affixes; computed labels wrap Value with any non-empty
			// prefix and suffix.
			if (Manualed)
				setting.String = Value;
			else
			{
				string str = "";
				if (!string.IsNullOrEmpty(PrefixString))
					str = str + PrefixString;
				str = str + Value;
				if (!string.IsNullOrEmpty(SuffixString))
					str = str + SuffixString;
				setting.String = str;
			}

			// The alignment comes from the mid-angle, start plus half the sweep. Right, Top, Left
			// and Bottom cover 20-degree bands around 0, 90, 180 and 270, and the diagonal
			// alignments fill the gaps between them. Start 30 with sweep 60 gives 60, which is
			// RightTop.
			double sweepAngle = SweepAngle / 2.0;
			double angle = Angle.Revise360(StartAngle + sweepAngle);
			if (angle < 10 || angle >= 350)
				setting.Position = TextAlignment.Right;
			else if (angle < 80)
				setting.Position = TextAlignment.RightTop;
			else if (angle < 100)
				setting.Position = TextAlignment.Top;
			else if (angle < 170)
				setting.Position = TextAlignment.LeftTop;
			else if (angle < 190)
				setting.Position = TextAlignment.Left;
			else if (angle < 260)
				setting.Position = TextAlignment.LeftBottom;
			else if (angle < 280)
				setting.Position = TextAlignment.Bottom;
			else
				setting.Position = TextAlignment.RightBottom;
			
			primitiveText.Setting = setting;
		}

		/// <summary>
		/// Each drag line runs from its drag point to the matching arc end. Call this after any
		/// change to the arc or the drag lengths.
		/// </summary>
		private void SetDragLine()
		{
			Backup();

			Math.Point   point1 = DragPoint0;
			primitiveDragLine0.Shape.S = (point1);
			point1 = DragPoint1;
			primitiveDragLine1.Shape.S = (point1);
			Math.Point   point2 = primitiveArc.Shape.S;
			primitiveDragLine0.Shape.E = (point2);
			point2 = primitiveArc.Shape.E;
			primitiveDragLine1.Shape.E = point2;
		}

		/// <summary>
		/// Resets the extra arc to zero sweep, then checks the four label corners. For each corner
		/// outside the measured sweep, it asks GetAdditionalArc for an arc reaching it and keeps
		/// the widest one found.
		/// </summary>
		private void SetAdditionalArc(double viewScale)
		{
			Math.Point[] points = GetTextEdge(viewScale);
			primitiveAdditionalArc.Shape.SweepAngle = 0.0;
			double startAngle = 0.0;
			double sweepAngle = 0.0;
			dispAdditionalArc = false;
			for (int i = 0; i < 4; i++)
			{
				double angle = primitiveAdditionalArc.Shape.GetAngle(points[i]);
				// A corner already inside the sweep adds nothing. dispAdditionalArc ends true only
				// if at least one corner lay outside.
				if (GetAdditionalArc(angle, ref startAngle, ref sweepAngle) == false)
					continue;

				Primitives.Arc arc = primitiveAdditionalArc;
				if (arc.Shape.SweepAngle < sweepAngle)
				{
					arc.Shape.SweepAngle = sweepAngle;
					primitiveAdditionalArc.Shape.StartAngle = startAngle;
				}
				dispAdditionalArc = true;
			}
		}

		/// <summary>
		/// Turns the label's local edge coordinates into world points. Each X and Y is scaled along
		/// the label's Vector and YVector by 1/viewScale and added to the label point.
		/// </summary>
		private Math.Point[] GetTextEdge(double viewScale)
		{
			Math.Point[] buf = primitiveText.GetEdge(viewScale);
			Math.Point   point1 = primitiveText.Vector / viewScale;
			Math.Point   point2 = primitiveText.YVector / viewScale;
			for (int i = 0; i < 4; i++)
			{
				Math.Point  point3 = point2 * buf[i].Y;
				Math.Point  point4 = point1 * buf[i].X;
				Math.Point  point5 = primitiveText.Point + point4 + point3;
				buf[i] = point5;
			}

			return buf;
		}

		/// <summary>
		/// Angles before StartAngle get 360 added so they are compared on the same turn as the
		/// sweep.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetAdditionalArc(double angle, ref double startAngle, ref double sweepAngle)
		{
			double angle2, angle3;

			if (angle < StartAngle)
				angle = angle + 360;

			// For an angle outside the sweep, the extension starts at the closer end. Before the
			// start it runs from the angle to StartAngle; otherwise it runs from EndAngle to the
			// angle. The method returns false when the angle is already covered.
			if (Angle.IsInRange(StartAngle, SweepAngle, angle) == false)
			{
				angle2 = Angle.Revise360(StartAngle - angle);
				angle3 = Angle.Revise360(angle - EndAngle);
				if (System.Math.Abs(angle2) < System.Math.Abs(angle3))
				{
					startAngle = angle;
					sweepAngle = Angle.GetSweepAngle(angle, StartAngle);
				}
				else
				{
					startAngle = EndAngle;
					sweepAngle = Angle.GetSweepAngle(EndAngle, angle);
				}

				return true;
			}

			return false;
		}
		#endregion
	}
}
