/*
 * Wraps one text primitive as a drawing entity and exposes its settings, leader line and text
 * links as properties. Almost every setter returns early when the value is unchanged, calls
 * Backup, then writes to the primitive, so each real change gets one backup record. The text can
 * hold links to other entities' properties: stringFormat stores the segments,
 * StringConvert.DivStringFormat and JoinStringFormat split and rebuild it, and linkage items named
 * from PrmName.get_TextLinks tie each linked segment to its entity. Moving between paper and model
 * space, switching scale modes and changing the text type all transform the primitive through the
 * owning surface or the current viewport. Editing operations rebuild the leader as absolute points
 * and pass them to ChangeOffsets, which stores them as relative offsets.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Point = ValleLia.Math.Point;
using DrawingType = ValleLia.Primitives.Text.DrawingType;
using TextAlignment = ValleLia.Drawing.Text.Alignment;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 文字図形クラスです。
	/// </summary>
	[Serializable()]
	public class Text : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IAddPoint, IDeletePoint, IMarker
	{
		/// <summary>
		/// 文字図形プリミティブです。
		/// </summary>
		private ValleLia.Primitives.Text primitive;

		/// <summary>
		/// 文字列の書式情報です。
		/// </summary>
		private string stringFormat;

		/// <summary>
		/// 変更状態です。
		/// </summary>
		private bool IsModified;

		/// <summary>
		/// 文字端合わせ位置自動変更フラグです。
		/// </summary>
		private bool alignmentAuto;


		/// <summary>
		/// Textクラスのインスタンスを初期化します。
		/// </summary>
		public Text()
		{
			// A new entity starts with Scaling switched on, so StandardScale reads the primitive's
			// own value instead of the fixed 1 returned when Scaling is off. stringFormat starts
			// empty, so HasLinkText, GetLinkTextEntityIDs and
			// ContainsCellNamePropertiesAndCell2024 report no links until a format is set.
			primitive = new ValleLia.Primitives.Text();
			ValleLia.Drawing.Text.Setting setting = primitive.Setting;
			setting.Scaling = true;
			primitive.Setting = setting;
			stringFormat = "";
		}


		#region プロパティ
		/// <summary>
		/// 自動拡大縮小の有無を取得設定します。
		/// </summary>
		private bool AutoResize
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				// GC.KeepAlive keeps this entity reachable up to this point. The same call appears
				// before most returns in this class and never changes a value.
				GC.KeepAlive(this);
				return setting.Scaling;
			}
			set
			{
				// ■値の確認
				if (AutoResize == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				double transformScale;
				ValleLia.Drawing.IDrawingSurface drawingSurface;
				// ■拡大縮小変更
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				// Scaling is switched first. The block below then rescales size, spacing and
				// margins by the owning surface's scale so that the text's dimensions follow the
				// new mode.
				setting.Scaling = value;
				primitive.Setting = setting;
				// ■大きさの調整
				drawingSurface = this.OwnerDrawingSurface;
				if (drawingSurface != null)
				{
					transformScale = drawingSurface.TransformScale;
					// A surface scale of 1 needs no change, and a scale of 0 would zero the values
					// or divide by zero, so both cases are skipped.
					if (transformScale != 1 && transformScale != 0)
					{
						if (value)
						{
							// Turning scaling on multiplies each value by the surface scale and
							// turning it off divides by it, so switching twice returns the same
							// numbers. Example: scale 0.5 and Size 4 give 2 when switched on, and
							// 2 becomes 4 again when switched off. Each property setter records
							// its own backup.
							Size = Size * transformScale;
							CharVacancy = CharVacancy * transformScale;
							LineVacancy = LineVacancy * transformScale;
							HorizontalMargin = HorizontalMargin * transformScale;
							VerticalMargin = VerticalMargin * transformScale;
						}
						else
						{
							Size = Size / transformScale;
							CharVacancy = CharVacancy / transformScale;
							LineVacancy = LineVacancy / transformScale;
							HorizontalMargin = HorizontalMargin / transformScale;
							VerticalMargin = VerticalMargin / transformScale;
						}
					}
				}
			}
		}

		/// <summary>
		/// 用紙座標に属するかどうか取得設定します。
		/// </summary>
		public bool PaperModel
		{
			// Paper membership is the inverse of the base class IsModel flag. The setter moves the
			// primitive between the current viewport's model coordinates and paper coordinates. It
			// also adjusts the scale mode so that the text keeps a consistent size.
			get { return !IsModel; }
			set
			{
				// ■値の確認
				if (PaperModel == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Viewport currentViewport;
				ValleLia.Drawing.IDrawingSurface drawingSurface;
				ValleLia.Drawing.Text.Setting setting;
				ValleLia.Drawing.EdgeMark.Size markSize;
				double markScale;
				double decorationSize;
				// ■用紙尺度変更
				if (AutoResize == false)
				{
					// This step applies only when Scaling is off. Going to paper sets
					// StandardScale to 0, which runs the StandardScale setter and turns Scaling
					// on. Going to model turns Scaling on directly, but only when a current
					// viewport exists.
					if (value == true)
					{
						// 追加用紙固定
						StandardScale = 0;
					}
					else
					{
						// 現在ビュー用紙固定を解除
						if (CurrentViewport != null)
						{
							setting = primitive.Setting;
							setting.Scaling = true;
							primitive.Setting = setting;
						}
					}
				}
				// Model to paper. The primitive goes through the owning surface's scale, rotation
				// and translation in that order, and is then bound to the current layout. Without
				// a surface no transform runs, but the scale reset and the LayoutID below still
				// apply.
				if (value == true)
				{
					// 追加用紙固定
					drawingSurface = OwnerDrawingSurface;
					if (drawingSurface != null)
					{
						// A non-zero StandardScale first scales the setting and decoration size by
						// that scale. The marker size is scaled by the surface scale times
						// StandardScale. Example: surface scale 0.01 with StandardScale 100 gives
						// a factor of 1, so the marks keep their size.
						if (StandardScale != 0)
						{
							markScale = drawingSurface.TransformScale * StandardScale;
							setting = primitive.Setting;
							setting.Scale(StandardScale);
							primitive.Setting = setting;
							decorationSize = primitive.DecorationSize;
							primitive.DecorationSize = StandardScale * decorationSize;
							markSize = primitive.MarkSize;
							markSize.Scale((float)markScale);
							primitive.MarkSize = markSize;
						}
						// 引出し線ありで 引出し線の選択されている側を大きさを変える時
						if (primitive.HaveLine && this.AutoResizeOfOffset)
						{
							// When offsets scale with the surface, they are divided by the surface
							// scale before the primitive.Scale call below multiplies the primitive
							// by that scale.
							primitive.TransformOffsets(1 / drawingSurface.TransformScale);
						}
						// 大きさ調整
						primitive.Scale(drawingSurface.TransformScale);
						// 回転
						primitive.Rotate(drawingSurface.TransformMatrix);
						// 移動
						primitive.Move(drawingSurface.TransformOffset);
						// ■文字タイプによる座標変換
						if (TextType == DrawingType.Flat)
						{
							// Flat text has its offsets multiplied by the surface's reverse matrix
							// after the rotation. This matches the frame that ChangeOffsets and
							// the tracker code assume for flat offsets.
							primitive.TransformOffsets(drawingSurface.TransformReverseMatrix);
						}

						// In paper scale mode (StandardScale 0) the text setting and decoration
						// size are divided by the surface scale. Example: a surface scale of 0.01
						// multiplies them by 1 / 0.01 = 100.
						if (StandardScale == 0)
						{
							setting = primitive.Setting;
							setting.Scale(1 / drawingSurface.TransformScale);
							primitive.Setting = setting;
							primitive.DecorationSize = primitive.DecorationSize * (1 / drawingSurface.TransformScale);
						}
					}
					// Paper text always ends with a primitive StandardScale of 0, whether or not a
					// surface was available.
					primitive.StandardScale = 0d;

					// LayoutID comes from the base class's CurrentLayoutID. The model branch below
					// clears LayoutID to 0 and records the viewport name instead.
					LayoutID = CurrentLayoutID;
				}
				else
				{
					// 現在ビュー用紙固定を解除
					currentViewport = CurrentViewport;
					// Paper to model. Without a current viewport nothing moves. With one, the
					// steps run in the reverse order of the paper branch: flat offsets through the
					// viewport matrix, translation by minus the viewport offset, reverse rotation,
					// then scaling by 1 / viewport scale.
					if (currentViewport != null)
					{
						// ■文字タイプによる座標変換
						if (TextType == DrawingType.Flat)
						{
							primitive.TransformOffsets(currentViewport.TransformMatrix);
						}
						// 移動
						primitive.Move(-currentViewport.TransformOffset);
						// 回転
						primitive.Rotate(currentViewport.TransformReverseMatrix);
						// 大きさ調整
						primitive.Scale(1 / currentViewport.TransformScale);
						// The text setting and decoration size are multiplied by the viewport
						// scale after the geometry was scaled by its reciprocal. Example: viewport
						// scale 0.02 scales the geometry by 50 and the setting and decoration by
						// 0.02.
						setting = primitive.Setting;
						setting.Scale(currentViewport.TransformScale);
						primitive.Setting = setting;
						decorationSize = primitive.DecorationSize;
						primitive.DecorationSize = currentViewport.TransformScale * decorationSize;
						// 引出し線ありで 引出し線の選択されている側を大きさを変える時
						if (primitive.HaveLine && this.AutoResizeOfOffset)
						{
							// Leader offsets that scale with the surface are multiplied by the
							// viewport scale. The paper branch divides them by the same factor.
							primitive.TransformOffsets(currentViewport.TransformScale);
						}

						// A fixed StandardScale divides the setting by the viewport scale once
						// more, so the multiplication above cancels out for fixed-scale text.
						if (StandardScale != 0)
						{
							setting = primitive.Setting;
							setting.Scale(1 / currentViewport.TransformScale);
							primitive.Setting = setting;
						}
						LayoutID = 0;
						ViewportName = currentViewport.Name;
					}
				}
			}
		}

		/// <summary>
		/// ベクトル方向を取得設定します。
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			get { return primitive.Vector; }
			// The remaining simple setters follow one pattern: compare with the current value,
			// return without calling Backup when equal, call Backup, then write to the primitive.
			// Setting a value equal to the current one therefore records nothing.
			set
			{
				// ■値の確認
				if (Vector == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.Vector = value;
			}
		}

		/// <summary>
		/// 面法線ベクトルを取得設定します。
		/// </summary>
		public ValleLia.Math.Point Normal
		{
			get
			{
				return primitive.Normal;
			}
			set
			{
				// ■値の確認
				if (Normal == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.Normal = value;
			}
		}

		/// <summary>
		/// 方向を示すベクトルをこの文字図形の向きを考慮して取得します。
		/// </summary>
		public Math.Point YVector
		{
			// The Y vector is read-only here. The trackers, ModifyOnAxis and the overlap
			// comparison use it as the axis along which the text height runs.
			get
			{
				Math.Point ret = primitive.YVector;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 文字列図形の線色番号を取得設定します。
		/// </summary>
		public override short PenColor
		{
			get { return primitive.PenColor; }
			set
			{
				// ■値の確認
				if (PenColor == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.PenColor = value;
			}
		}

		/// <summary>
		/// 線の太さを取得設定します。
		/// </summary>
		public override short PenWidth
		{
			get { return primitive.PenWidth; }
			set
			{
				// ■値の確認
				if (PenWidth == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.PenWidth = value;
			}
		}

		/// <summary>
		/// 線種を取得設定します。
		/// </summary>
		public override short PenPattern
		{
			get { return primitive.PenPattern; }
			set
			{
				// ■値の確認
				if (PenPattern == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.PenPattern = value;
			}
		}

		/// <summary>
		/// 描画色を取得設定します。
		/// </summary>
		public override uint CGColor
		{
			get { return primitive.CGColor; }
			set
			{
				// ■値の確認
				if (primitive.CGColor == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.CGColor = value;
			}
		}

		/// <summary>
		/// フロアを考慮して描画するかどうか取得します。
		/// </summary>
		public override bool UsedBaseFloor
		{
			// Only model text (IsModel true) reports that the base floor is used. Paper text never
			// does.
			get
			{
				return IsModel;
			}
		}

		/// <summary>
		/// 文字列を取得します。
		/// </summary>
		public string String
		{
			// The displayed text has no setter. It changes through StringFormat, SetPrimitive,
			// Read and the link methods below, each of which rebuilds setting.String from the
			// segment texts.
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.String;
			}
		}

		/// <summary>
		/// 文字列の書式情報を取得設定します。
		/// </summary>
		public string StringFormat
		{
			get { return this.stringFormat; }
			set
			{
				// ■値の確認
				if (StringFormat == value) return;
				// ■逆復帰用の記憶
				Backup();

				// The format is split into five parallel collections with one entry per segment:
				// link name, entity ID, property ID, property parameter and text. An index refers
				// to the same segment in all five.
				StringCollection linkNames = new StringCollection();
				StringCollection entityIDs = new StringCollection();
				StringCollection propertyIDs = new StringCollection();
				StringCollection propertyParameters = new StringCollection();
				StringCollection strings = new StringCollection();

				StringConvert.DivStringFormat(value, linkNames, entityIDs, propertyIDs, propertyParameters, strings);

				// 既存のリンク削除
				for (int i = CountLinkageItem() - 1; i >= 0; i--)
				{
					// Every linkage item whose name starts with TextLink is removed. The loop
					// walks from the last index down so that a deletion does not shift items it
					// has not yet visited.
					var item = GetLinkageItem(i);
					if (item != null && item.Name.StartsWith("TextLink") == true)
					{
						DeleteLinkageItem(item.Name);
					}
				}

				// count numbers only the links actually created, so names from
				// PrmName.get_TextLinks are consecutive from 0 even when segments are skipped.
				int count = 0;

				for (int i = 0; i < linkNames.Count; i++)
				{
					// Plain segments have a null link name and are skipped. A segment whose entity
					// is not found keeps its old link name in the format but gets no linkage item.
					if (linkNames[i] == null) continue;

					ValleLia.Databases.DbEntity entity = FindEntity(StringConvert.ToUInt32(entityIDs[i]));
					if (entity == null) continue;

					string linkName = PrmName.get_TextLinks(count);
					linkNames[i] = linkName;
					AddLinkageItem(linkName, entity, null, null);

					count++;
				}

				// stringFormat keeps link names, IDs, properties and texts. setting.String
				// receives only the joined texts, so the drawn string and the stored format always
				// describe the same segments.
				stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.String = StringConvert.JoinStringFormat(strings);
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字端合わせ位置が自動かどうか取得設定します。
		/// </summary>
		public bool BaseAlignmentAuto
		{
			// The automatic-alignment flag lives only on this entity, not in the primitive. Copy,
			// Read and Write carry it, the last two under the key AlignmentAuto.
			get { return this.alignmentAuto; }
			set
			{
				// ■値の確認
				if (BaseAlignmentAuto == value) return;
				// ■逆復帰用の記憶
				Backup();

				this.alignmentAuto = value;
			}
		}

		/// <summary>
		/// 文字端合わせ位置を取得設定します。
		/// </summary>
		public ValleLia.Drawing.Text.Alignment BaseAlignment
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Position;
			}
			set
			{
				// ■値の確認
				if (BaseAlignment == value) return;
				// ■逆復帰用の記憶
				Backup();

				// The left-bottom point on the owning surface is taken before Position changes and
				// written back afterwards, so changing the alignment keeps that point where it
				// was.
				var surface = OwnerDrawingSurface;
				ValleLia.Math.Point savedPoint = primitive.GetAlignmentLeftBottomPoint(surface);
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Position = value;
				primitive.Setting = setting;
				// The point is not restored while a leader edit is running. HaveLine and
				// IsModified are both true only inside the ChangeOffsets calls made by Angle,
				// Offset, ModifyPoint, AddPoint and DeletePoint. In that case the new offsets
				// alone decide the position.
				if (HaveLine == false || IsModified == false)
				{
					primitive.SetAlignmentLeftBottomPoint(surface, savedPoint);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 座標の拡大指定の有無を取得設定します。
		/// </summary>
		public bool AutoResizeOfOffset
		{
			get { return primitive.OffsetIsScaling; }
			set
			{
				// ■値の確認
				if (AutoResizeOfOffset == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変更
				primitive.OffsetIsScaling = value;
				// Without a surface the scale counts as 1 and the offsets are left unchanged.
				// Turning the flag on multiplies the stored offsets by the surface scale, and
				// turning it off divides by it. Example: scale 0.5 turns an offset of 10 into 5,
				// and back into 10.
				var drawingSurface = OwnerDrawingSurface;
				double sc = drawingSurface != null ? drawingSurface.TransformScale : 1;
				if (sc != 1 && sc != 0)
				{
					if (value == true)
					{
						// オフセットの拡大
						primitive.TransformOffsets(sc);
					}
					else
					{
						primitive.TransformOffsets(1 / sc);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 拡大縮小指定を取得設定します。
		/// </summary>
		public bool ScaleModePaper
		{
			// Paper scale mode means StandardScale is 0. StandardScale reads 1 whenever Scaling is
			// off, so text with Scaling off reports false here.
			get { return StandardScale == 0 ? true : false; }
			set
			{
				// ■値の確認
				if (ScaleModePaper == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Viewport currentViewport;

				currentViewport = CurrentViewport;
				// Switching to fixed scale chooses 1 / viewport scale, for example 100 for a 0.01
				// viewport, or 1 without a viewport. The StandardScale setter then rescales the
				// setting, the marks and the decoration to the new value.
				if (value == true)
				{
					StandardScale = 0;
				}
				else
				{
					if (currentViewport != null)
					{
						StandardScale = 1 / currentViewport.TransformScale;
					}
					else
					{
						StandardScale = 1;
					}
				}
			}
		}

		/// <summary>
		/// 基準尺度を取得設定します。
		/// </summary>
		public double StandardScale
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				// With Scaling off the text is fixed to paper size, and the scale reads 1
				// regardless of the primitive's stored value.
				if (setting.Scaling == false)
				{
					GC.KeepAlive(this);
					return 1; //用紙固定（文字の大きさ固定）
				}
				var type = primitive.StandardScale;
				GC.KeepAlive(this);
				return type;
			}
			set
			{
				// ■値の確認
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				// The early return applies only when Scaling is on and the stored value already
				// matches. With Scaling off the setter always continues, because it must first
				// turn Scaling on.
				if (setting.Scaling != false && primitive.StandardScale == value)
				{
					return;
				}
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Viewport currentViewport;
				double df;
				ValleLia.Drawing.Text.Setting st;
				ValleLia.Drawing.EdgeMark.Size edge;
				ValleLia.Drawing.Text.Setting fdf;
				ValleLia.Drawing.Text.Setting st1;
				ValleLia.Drawing.Text.Setting stt;
				ValleLia.Drawing.EdgeMark.Size ees;
				ValleLia.Drawing.Text.Setting str;

				currentViewport = CurrentViewport;

				// Case one: Scaling off. Scaling is turned on first. With a viewport, value 0
				// scales the setting by the viewport scale. Any other value scales the marks and
				// decoration by 1 / (viewport scale × value) and the setting by 1 / value.
				// Example: viewport 0.01 and value 100 give df = 1, so the marks stay the same
				// while the setting shrinks by 100.
				st1 = primitive.Setting;
				if (st1.Scaling == false)
				{
					// 用紙固定 ⇒ 拡大 or 追加用紙固定
					stt = primitive.Setting;
					stt.Scaling = true;
					primitive.Setting = stt;
					if (currentViewport != null)
					{
						if (value == 0)
						{
							st = primitive.Setting;
							st.Scale(currentViewport.TransformScale);
							primitive.Setting = st;
						}
						else
						{
							df = 1 / (currentViewport.TransformScale * value);
							edge = primitive.MarkSize;
							edge.Scale((float)df);
							primitive.MarkSize = edge;
							primitive.DecorationSize = primitive.DecorationSize * df;
							str = primitive.Setting;
							str.Scale(1 / value);
							primitive.Setting = str;
						}
					}
				}
				else
				{
					// Case two: Scaling on. Nothing is rescaled unless the current scale is
					// non-zero and a viewport exists. Moving to 0 uses df = viewport scale × old
					// scale; any other value uses df = old / new. Example: old 100 and new 50 give
					// df 2, which doubles the setting, marks and decoration.
					if (StandardScale != 0 && currentViewport != null)
					{
						// 変更 ⇒ 変更 or 追加用紙固定
						if (value == 0)
						{
							df = currentViewport.TransformScale * StandardScale;
						}
						else
						{
							df = StandardScale / value;
						}
						fdf = primitive.Setting;
						fdf.Scale(df);
						primitive.Setting = fdf;
						ees = primitive.MarkSize;
						ees.Scale((float)df);
						primitive.MarkSize = ees;
						primitive.DecorationSize = primitive.DecorationSize * df;
					}
				}
				// The new value is stored last, after the rescaling above, because that rescaling
				// reads the old value through the StandardScale getter.
				primitive.StandardScale = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字図形のタイプを取得設定します。
		/// </summary>
		public ValleLia.Primitives.Text.DrawingType TextType
		{
			get
			{
				// ■図面種類
				return primitive.TypeOfText;
			}
			set
			{
				// ■値の確認
				if (TextType == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Math.Matrix matrix;

				// Offsets and vectors are converted only when a current viewport exists. Without
				// one, only the type changes and the geometry stays as stored.
				if (CurrentViewport != null)
				{
					// To flat: the angle is read first, while it is still measured the elevation
					// way. Vector and normal are reset to the X and Z axes, the offsets are mapped
					// into the base plane and their Z is cleared. The angle is then restored only
					// if the viewport normal is parallel to the new Z normal; otherwise it becomes
					// 0.
					if (value == DrawingType.Flat)
					{
						// 立面図 ⇒ 平面図
						// 座標変換
						matrix = ValleLia.Math.Matrix.ToPlane(CurrentViewport.BasePlaneNormal, CurrentViewport.BasePlaneVector);
						// ベクトル等の座標変換
						double fd = Angle;
						ValleLia.Math.Point vector = ValleLia.Math.Point.XVector;
						primitive.Vector = vector;
						ValleLia.Math.Point normal = ValleLia.Math.Point.ZVector;
						primitive.Normal = normal;
						primitive.TransformOffsets(matrix);
						primitive.ZClearOffsets();

						primitive.TypeOfText = DrawingType.Flat;

						ValleLia.Math.Point point1 = CurrentViewport.Normal;
						if (point1.IsParallel(primitive.Normal))
						{
							Angle = fd;
						}
						else
						{
							Angle = 0;
						}
					}
					else
					{
						// 平面図 ⇒ 立面図
						primitive.ZClearOffsets();

						// 座標変換
						matrix = ValleLia.Math.Matrix.FromPlane(CurrentViewport.BasePlaneNormal, CurrentViewport.BasePlaneVector);
						// To elevation: Z was cleared first. Normal, vector and offsets are then
						// mapped out of the base plane with FromPlane before the type changes.
						primitive.Normal.op_MultiplicationAssignment(matrix);
						primitive.Vector.op_MultiplicationAssignment(matrix);
						primitive.TransformOffsets(matrix);

						primitive.TypeOfText = value;
					}
				}
				else
				{
					primitive.TypeOfText = value;
				}
			}
		}

		/// <summary>
		/// 所属する文字列が縦書きかどうか取得設定します。
		/// </summary>
		public bool Lateral
		{
			get
			{
				// Lateral maps to setting.Vertical. SetCharVacancy, SetFontRatio, GetTextWidth and
				// SetBaseAlignmentByPlacement branch on it, measuring heights instead of widths.
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Vertical;
			}
			set
			{
				// ■値の確認
				if (Lateral == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Vertical = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 所属する文字列が割付位置を取得設定します。
		/// </summary>
		public ValleLia.Drawing.Text.Alignment Placement
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Fitting;
			}
			set
			{
				// ■値の確認
				if (Placement == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Fitting = value;
				primitive.Setting = setting;
				// After the placement changes, text without a leader whose alignment is automatic
				// recomputes BaseAlignment from its current position.
				if (HaveLine == false && BaseAlignmentAuto == true)
				{
					SetBaseAlignmentByPos();
				}
			}
		}

		/// <summary>
		/// 文字のフォント名を取得設定します。
		/// </summary>
		public string FontName
		{
			get
			{
				// ■プリミティブからフォント名取得
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.FamilyName;
			}
			set
			{
				// ■値の確認
				if (FontName == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへフォント名設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.FamilyName = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字図形が斜体かどうかを取得設定します。
		/// </summary>
		public bool Italic
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Italic;
			}
			set
			{
				// ■値の確認
				if (Italic == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Italic = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字図形が太字かどうかを取得設定します。
		/// </summary>
		public bool Bold
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Bold;
			}
			set
			{
				// ■値の確認
				if (Bold == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Bold = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字の高さを取得設定に設定します。
		/// </summary>
		public double Size
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Size;
			}
			set
			{
				// ■値の確認
				if (Size == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ文字の高さ設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Size = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字の横縦比を取得設定します。
		/// </summary>
		public double FontRatio
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Magnification;
			}
			set
			{
				// ■値の確認
				if (FontRatio == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ文字の横縦比設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Magnification = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字間隔を取得設定します。
		/// </summary>
		public double CharVacancy
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.Space;
			}
			set
			{
				// ■値の確認
				if (CharVacancy == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ文字間隔設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.Space = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 行送りを取得設定します。
		/// </summary>
		public double LineVacancy
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.LineSpace;
			}
			set
			{
				// ■値の確認
				if (LineVacancy == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ行送り設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.LineSpace = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 左右のマージンを取得設定します。
		/// </summary>
		public double HorizontalMargin
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.LeftRightMargin;
			}
			set
			{
				// ■値の確認
				if (HorizontalMargin == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ近接マージン設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.LeftRightMargin = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 上下のマージンを取得設定します。
		/// </summary>
		public double VerticalMargin
		{
			get
			{
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				GC.KeepAlive(this);
				return setting.TopBottomMargin;
			}
			set
			{
				// ■値の確認
				if (VerticalMargin == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プリミティブへ間隔マージン設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.TopBottomMargin = value;
				primitive.Setting = setting;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字図形の回転角度を取得設定します。
		/// </summary>
		public double Angle
		{
			get
			{
				// ■変数宣言
				ValleLia.Math.Matrix matrix;
				// ■文字図形タイプが立面図の場合
				if (TextType == DrawingType.Elevation && CurrentViewport != null)
				{
					// ■平面ベクトルに変換
					matrix = ValleLia.Math.Matrix.ToPlane(CurrentViewport.BasePlaneNormal, CurrentViewport.BasePlaneVector);
					// Elevation text with a viewport measures its angle in the viewport's base
					// plane: the vector is mapped by ToPlane and its XY angle is taken. Otherwise
					// the primitive vector's XY angle is used directly. Both results pass through
					// Calc.RoundEntity.
					ValleLia.Math.Point point = Vector * matrix;
					// ■角度を返却
					double ret = Calc.RoundEntity(point.AngleXY());
					GC.KeepAlive(this);
					return ret;
				}
				// ■そのまま角度を取れるとき
				double ret1 = Calc.RoundEntity(primitive.Vector.AngleXY());
				GC.KeepAlive(this);
				return ret1;
			}
			set
			{
				// ■値の確認
				if (Angle == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Math.PointArray offsets;
				ValleLia.Math.Matrix rmt;
				double deff;
				ValleLia.Math.Matrix mtx;
				ValleLia.Drawing.IDrawingSurface drawingSurface;
				ValleLia.Math.Point point2;

				// ■文字図形タイプが立面図の場合
				if (TextType == DrawingType.Elevation && CurrentViewport != null)
				{
					// ■角度を平面座標系から見たものに直す
					mtx = ValleLia.Math.Matrix.ToPlane(CurrentViewport.BasePlaneNormal, CurrentViewport.BasePlaneVector);
					// Elevation text rotates by the difference from the current angle. Vector and
					// normal are taken into the base plane, turned about Z by value minus Angle,
					// and brought back through FromPlane. Example: a current angle of 30 and a
					// value of 90 turn both by 60.
					ValleLia.Math.Point rf = primitive.Vector * mtx;
					ValleLia.Math.Point normal = primitive.Normal * mtx;

					// ■角度を文字プリミティブにセット
					deff = value - Angle;
					rf.RotateZ(deff);
					normal.RotateZ(deff);

					// ■元の座標系へ戻す
					rmt = ValleLia.Math.Matrix.FromPlane(CurrentViewport.BasePlaneNormal, CurrentViewport.BasePlaneVector);
					rf.op_MultiplicationAssignment(rmt);
					normal.op_MultiplicationAssignment(rmt);
					primitive.Vector = rf;
					primitive.Normal = normal;
				}
				else
				{
					// ■そのまま値を指定できるとき
					point2 = ValleLia.Math.Point.XVector;
					// Other text starts from the X axis and is rotated by the absolute value, so
					// the resulting angle does not depend on the old one. The normal is left
					// unchanged.
					point2.RotateZ(value);
					primitive.Vector = point2;
				}

				// With a leader, the line points are recomputed and fed back through
				// ChangeOffsets, so the offsets and automatic alignment follow the new angle.
				// IsModified is set around the call so that the alignment setters do not restore
				// the old left-bottom point.
				if (HaveLine == true)
				{
					// 引出し線ありで 引出し線の選択されている側の角度による影響を変更するため

					drawingSurface = OwnerDrawingSurface;
					offsets = primitive.GetLinePoints(drawingSurface);
					if (offsets != null && offsets.Count > 0)
					{
						IsModified = true;
						ChangeOffsets(offsets);
						IsModified = false;
					}
				}
			}
		}

		/// <summary>
		/// 文章の飾り罫を取得設定します。
		/// </summary>
		public ValleLia.Primitives.Text.DecorationType Decoration
		{
			get
			{
				return primitive.Decoration;
			}
			set
			{
				// ■値の確認
				if (this.Decoration == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.IDrawingSurface drawingSurface;
				ValleLia.Math.Point lastOffset;
				// ■飾り罫変更
				drawingSurface = OwnerDrawingSurface;
				// The left-bottom point is saved before the decoration changes. After the change,
				// the first-line basis is updated and, if alignment is automatic, the alignment is
				// recomputed from the last offset in plane terms. The saved point is restored last
				// in every case, so the box does not move.
				ValleLia.Math.Point savedPoint = primitive.GetAlignmentLeftBottomPoint(drawingSurface);
				primitive.Decoration = value;
				primitive.UpdateBasedOnFirstLine();
				if (BaseAlignmentAuto == true)
				{
					lastOffset = primitive.GetLastOffset();
					SetBaseAlignment(lastOffset, true);
				}
				primitive.SetAlignmentLeftBottomPoint(drawingSurface, savedPoint);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 背景を取得設定します。
		/// </summary>
		public bool Background
		{
			get
			{
				return primitive.Background;
			}
			set
			{
				// ■値の確認
				if (Background == value) return;
				// ■逆復帰用の記憶
				Backup();

				primitive.Background = value;
			}
		}

		/// <summary>
		/// 飾り罫が無い場合に飾り罫サイズを引出し線に合わせるかどうかを取得設定します。
		/// </summary>
		public bool DecorationNoneIsBasedOnFirstLine
		{
			get
			{
				return primitive.DecorationNoneIsBasedOnFirstLine;
			}
			set
			{
				// ■値の確認
				if (primitive.DecorationNoneIsBasedOnFirstLine == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.IDrawingSurface drawingSurface;

				// ■飾り罫有りの時
				if (primitive.Decoration != ValleLia.Primitives.Text.DecorationType.None)
				{
					// For any decoration other than None the flag is stored without repositioning.
					// Only the None case below recomputes and restores the position.
					primitive.DecorationNoneIsBasedOnFirstLine = value;
					GC.KeepAlive(this);
					return;
				}

				// ■飾り外罫の座標系を保存
				drawingSurface = OwnerDrawingSurface;
				ValleLia.Math.Point savedPoint = primitive.GetAlignmentLeftBottomPoint(drawingSurface);

				// ■プロパティ変更
				primitive.DecorationNoneIsBasedOnFirstLine = value;
				primitive.UpdateBasedOnFirstLine();

				// As in the BaseAlignment setter, the left-bottom point is not restored during a
				// leader edit (HaveLine and IsModified both true).
				if (HaveLine == false || IsModified == false)
				{
					primitive.SetAlignmentLeftBottomPoint(drawingSurface, savedPoint);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 飾り罫のサイズを取得設定します。
		/// </summary>
		public double DecorationSize
		{
			get
			{
				return primitive.DecorationSize;
			}
			set
			{
				// ■値の確認
				if (this.DecorationSize == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■プロパティ変更
				primitive.DecorationSize = value;
			}
		}

		/// <summary>
		/// 引出し線形式であるかどうかを取得設定します。
		/// </summary>
		public bool HaveLine
		{
			get
			{
				return primitive.HaveLine;
			}
			set
			{
				// ■値の確認
				if (HaveLine == value) return;
				// ■逆復帰用の記憶
				Backup();

				// Removing the leader saves the left-bottom point, clears the offsets with
				// SetOffsets(null) and restores the point, so the text stays where it was drawn.
				// The first-line flag is turned off. Adding a leader turns that flag on. In both
				// cases EnableUnderlineAdjust follows the new value.
				if (value == false)
				{
					var surface = OwnerDrawingSurface;
					ValleLia.Math.Point atPoint = primitive.GetAlignmentLeftBottomPoint(surface);
					primitive.HaveLine = false;
					DecorationNoneIsBasedOnFirstLine = false;
					primitive.SetOffsets(null);
					primitive.SetAlignmentLeftBottomPoint(surface, atPoint);
				}
				else
				{
					primitive.HaveLine = value;
					DecorationNoneIsBasedOnFirstLine = true;
				}

				primitive.EnableUnderlineAdjust = value;
			}
		}

		/// <summary>
		/// 引出し線数を取得設定します。
		/// </summary>
		public int HaveLineCount
		{
			get
			{
				// Returns the number of offsets from GetOffsets. The result is 0 when there is no
				// leader or the array is null.
				if (HaveLine)
				{
					ValleLia.Math.PointArray ret = GetOffsets();
					if (ret != null)
					{
						int ret1 = ret.Count;
						GC.KeepAlive(this);
						return ret1;
					}
				}
				GC.KeepAlive(this);
				return 0;
			}
		}

		/// <summary>
		/// 矢線の形式を取得設定します。
		/// </summary>
		public EdgeMark.Type ArrowType
		{
			get
			{ return primitive.MarkType; }
			set
			{
				// ■値の確認
				if (primitive.MarkType == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				primitive.MarkType = value;
			}
		}

		/// <summary>
		/// 矢線の長さを取得設定します。
		/// </summary>
		public float ArrowL
		{
			get
			{ return primitive.MarkSize.Length; }
			set
			{
				// ■値の確認
				if (primitive.MarkSize.Length == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.EdgeMark.Size markSize = primitive.MarkSize;
				// The mark size is read, changed and assigned back as a whole, the same way the
				// setting is handled throughout this class.
				markSize.Length = value;
				primitive.MarkSize = markSize;
			}
		}

		/// <summary>
		/// 矢線の幅を取得設定します。
		/// </summary>
		public float ArrowW
		{
			get
			{ return primitive.MarkSize.Width; }
			set
			{
				// ■値の確認
				if (primitive.MarkSize.Width == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.EdgeMark.Size markSize = primitive.MarkSize;
				markSize.Width = value;
				primitive.MarkSize = markSize;
			}
		}

		/// <summary>
		/// 矢線の直径を取得設定します。
		/// </summary>
		public float ArrowD
		{
			get { return primitive.MarkSize.Diameter; }
			set
			{
				// ■値の確認
				if (primitive.MarkSize.Diameter == value) return;
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				ValleLia.Drawing.EdgeMark.Size markSize = primitive.MarkSize;
				markSize.Diameter = value;
				primitive.MarkSize = markSize;
			}
		}

		/// <summary>
		/// 文字列の基点位置を取得します。
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				Math.Point ret = primitive.BasePoint;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// ■値の確認
				if (BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				// ■逆復帰用の記憶
				Backup();

				primitive.Point = value;
			}
		}

		/// <summary>
		/// 文字の報告点からの座標を取得設定します。
		/// </summary>
		public ValleLia.Math.Point Offset
		{
			get { return primitive.Offset; }
			set
			{
				// ■値の確認
				if (Offset == value)
				{
					GC.KeepAlive(this);
					return;
				}
				// ■逆復帰用の記憶
				Backup();

				var surface = OwnerDrawingSurface;
				if (AutoResizeOfOffset && surface != null)
				{
					// Offset passed in world units is stored times the surface scale when
					// auto-resize is on, to match how ChangeOffsets stores offsets. Without a
					// surface the scale counts as 1.
					value.op_MultiplicationAssignment(surface.TransformScale);
				}
				primitive.SetOffset(value);
				// A non-empty offset means the text has a leader, so HaveLine is turned on.
				// RealOffset does the same by testing X, Y and Z against exactly 0 instead of
				// using IsNear.
				if (!value.IsNear(Math.Point.Empty)
					&& !HaveLine)
				{
					HaveLine = true;
				}

				// With a leader, the line points are rebuilt from the primitive and passed back
				// through ChangeOffsets, the same step the Angle setter runs.
				if (HaveLine == true)
				{
					// 引出し線ありで 引出し線の選択されている側の角度による影響を変更するため

					surface = OwnerDrawingSurface;
					var offsets = primitive.GetLinePoints(surface);
					if (offsets != null && offsets.Count > 0)
					{
						IsModified = true;
						ChangeOffsets(offsets);
						IsModified = false;
					}
				}
			}
		}

		/// <summary>
		/// 文字の報告点からの座標を取得設定します。
		/// </summary>
		public ValleLia.Math.Point RealOffset
		{
			get { return primitive.Offset; }
			// Unlike Offset, this setter stores the value exactly as given, with no surface
			// scaling. The Offset entry in SetParameter writes through this setter.
			set
			{
				// ■値の確認
				if (Offset == value)
				{
					GC.KeepAlive(this);
					return;
				}
				// ■逆復帰用の記憶
				Backup();
				// ■変数宣言
				primitive.SetOffset(value);
				if (value.X != 0 || value.Y != 0 || value.Z != 0)
				{
					if (HaveLine == false)
					{
						HaveLine = true;
					}
				}
				if (HaveLine == true)
				{
					// 引出し線ありで 引出し線の選択されている側の角度による影響を変更するため
					ValleLia.Math.PointArray offsets;
					var surface = OwnerDrawingSurface;
					offsets = primitive.GetLinePoints(surface);
					if (offsets != null && offsets.Count > 0)
					{
						IsModified = true;
						ChangeOffsets(offsets);
						IsModified = false;
					}
				}
			}
		}

		/// <summary>
		/// マーカー図形であるかどうかを取得値です。
		/// </summary>
		public virtual bool IsMarkerShape
		{
			get
			{
				// A marker shape is text that has a linkage item named Marker. IsVisible and
				// MarkerNo read the entity behind that item.
				return GetLinkageItem("Marker") != null;
			}
		}

		/// <summary>
		/// 可視であるかどうかを取得します。
		/// </summary>
		public virtual bool IsVisible
		{
			get
			{
				// Text that is not a marker is always visible. Marker text whose linked entity is
				// missing or is not an IMarker is also visible. Otherwise visibility comes from
				// the marker entity.
				if (IsMarkerShape == false) return true;

				var linkageItem = GetLinkageItem("Marker");

				var marker = FindEntity(linkageItem.ID) as IMarker;
				if (marker == null) return true;
				var ret = marker.IsVisible;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// マーカー番号を取得します。
		/// </summary>
		public virtual int MarkerNo
		{
			get
			{
				// -1 means no marker number. GetParameter turns it into an empty string.
				if (IsMarkerShape == false) return -1;

				var linkageItem = GetLinkageItem("Marker");

				var marker = FindEntity(linkageItem.ID) as IMarker;
				if (marker == null) return -1;
				var ret = marker.MarkerNo;
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 文字列の端合わせ位置情報を取得設定します。
		/// </summary>
		private string BaseAlignmentEx
		{
			get
			{
				// Automatic alignment gives an empty string. Manual alignment gives the alignment
				// name followed by :Manualed, for example LeftTop:Manualed.
				string ret = "";
				if (BaseAlignmentAuto == false)
				{
					string manual = ":Manualed";
					ret = BaseAlignment.ToString() + manual;
				}
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Any value whose second colon-separated part is not Manualed, including a value
				// with no colon, means automatic, and the alignment is recomputed from the
				// position. Only Manualed values parse the first part as an Alignment.
				string[] strs = value.Split(':');
				BaseAlignmentAuto = (strs.Length < 2) || (strs[1] != "Manualed");
				if (BaseAlignmentAuto == false)
				{
					BaseAlignment = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(strs[0]);
				}
				else
				{
					SetBaseAlignmentByPos();
				}
			}
		}
		#endregion

		#region 先にプロパティ設定のデータコピーを行うことが必須なメソッド
		/// <summary>
		/// 文字位置の情報を取得設定します。
		/// </summary>
		/// <param name="linkName">リンクネーム</param>
		/// <param name="entityID">エンティティID</param>
		/// <param name="propertyID">プロパティID</param>
		/// <param name="parameterType">パラメータタイプ</param>
		/// <param name="value">値</param>
		/// <returns>状態が変更ならTrue、そうでないならFalseを返却</returns>
		protected bool SetChangeLinkageValue(ref string linkName, ref string entityID, ref string propertyID, ref string parameterType, ref string value)
		{
			// 可変変数
			var reLinkName = linkName;
			// The method works on copies, so the ref arguments change only when something differs.
			// A missing linkage item or entity sets link, ID, property and parameter to null,
			// which turns the segment into plain text that keeps its last value. Otherwise the
			// entity ID and freshly read property text replace the old ones.
			var reEntityID = entityID;
			var rePropertyID = propertyID;
			var reParameterType = parameterType;
			var reValue = value;

			// 文字位置の情報を再取得
			LinkageItem item = GetLinkageItem(reLinkName);
			if (item == null)
			{
				reLinkName = null;
				reEntityID = null;
				rePropertyID = null;
				reParameterType = null;
				//reValue は意図的に元の値を返す

			}
			else
			{
				ValleLia.Databases.DbEntity entity = FindEntity(item.ID);
				if (entity == null)
				{
					reLinkName = null;
					reEntityID = null;
					rePropertyID = null;
					reParameterType = null;
					//reValue は意図的に元の値を返す

				}
				else
				{
					// The new text is read from the linked entity using the property info
					// registered for propertyID and the given parameter type. The link name is
					// kept.
					reEntityID = item.ID.ToString();
					string type = parameterType;
					string info = propertyID;
					reValue = entity.GetPropertyText(ValleLia.Application.PropertyInfos[info], type);
				}
			}
			// 文字位置の情報を再取得 ここまで

			// 文字位置の変更
			if (reLinkName == linkName && reEntityID == entityID && rePropertyID == propertyID && reParameterType == parameterType && reValue == value)
			{
				// When all five values match the inputs, the method returns false and leaves every
				// ref argument unchanged, so callers can skip rebuilding the format.
				GC.KeepAlive(this);
				return false;
			}

			linkName = reLinkName;
			entityID = reEntityID;
			propertyID = rePropertyID;
			parameterType = reParameterType;
			value = reValue;

			return true;
		}
		#endregion

		/// <summary>
		/// 文字端合わせ位置を文字の割付位置から判断して設定を行います。
		/// </summary>
		public void SetBaseAlignmentByPlacement()
		{
			// Horizontal text anchors at the top on the placement side: Left gives LeftTop, Center
			// gives Top, Right gives RightTop. Lateral text anchors on the right, moving down with
			// the placement: Left gives RightTop, Center gives Right, Right gives RightBottom.
			// Other placements leave BaseAlignment unchanged.
			if (Lateral == false)
			{
				if (TextAlignment.Left == Placement)
				{
					BaseAlignment = TextAlignment.LeftTop;
				}
				else if (TextAlignment.Center == Placement)
				{
					BaseAlignment = TextAlignment.Top;
				}
				else if (TextAlignment.Right == Placement)
				{
					BaseAlignment = TextAlignment.RightTop;
				}
			}
			else
			{
				if (TextAlignment.Left == Placement)
				{
					BaseAlignment = TextAlignment.RightTop;
				}
				else if (TextAlignment.Center == Placement)
				{
					BaseAlignment = TextAlignment.Right;
				}
				else if (TextAlignment.Right == Placement)
				{
					BaseAlignment = TextAlignment.RightBottom;
				}
			}
		}

		/// <summary>
		/// 文字図形の枠線(矩形)を取得します。（引出し線を含みます）
		/// </summary>
		public ValleLia.Math.Point[] GetEdge(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Externally framed text measures the primitive returned by GetFrameExternalPrimitive;
			// other text measures its own primitive. CreateSearchPoints names the four results
			// left-bottom, right-bottom, right-top and left-top in that order.
			if (IsFrameExternal)
			{
				var ret = GetFrameExternalPrimitive(drawingSurface).GetEdge(drawingSurface);
				GC.KeepAlive(this);
				return ret;
			}

			ValleLia.Math.Point[] ret1 = primitive.GetEdge(drawingSurface);
			GC.KeepAlive(this);
			return ret1;
		}

		/// <summary>
		/// 横幅から文字間隔を求めます。
		/// </summary>
		public void SetCharVacancy(double totalWidth, double viewScale)
		{
			// ■値の確認
			if (primitive.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// ■変数宣言
			int index;
			double vacancy;

			// ■拡大縮小
			if (primitive.DrawingData.Scaling == true)
			{
				// With Scaling on, the target width is converted to text units: multiplied by
				// viewScale in paper scale mode, otherwise divided by StandardScale. Example: 50
				// at StandardScale 100 becomes 0.5.
				if (primitive.StandardScale == 0)
				{
					totalWidth = totalWidth * viewScale;
				}
				else
				{
					totalWidth = (1 / primitive.StandardScale) * totalWidth;
				}
			}

			// ■文字列の横幅(ミリ）⇒文字数×文字の高さ×0.001
			double ratio = primitive.DrawingData.CharacterWidth / 1000d;
			double stringWidth = primitive.DrawingData.Range.Width * ratio;

			if (Lateral == true)
			{
				ratio = primitive.DrawingData.CharacterHeight / 1000d;
				stringWidth = primitive.DrawingData.Range.Height * ratio;
			}
			// The loop finds the line with the largest Width and keeps the first one when widths
			// are equal.
			int maxIndex = 0;
			index = 1;
			if (1 < primitive.DrawingData.LineWidths.Count)
			{
				do
				{
					var lineWidth = primitive.DrawingData.LineWidths[index];
					var numLineWidth = primitive.DrawingData.LineWidths[maxIndex];
					if ((double)lineWidth.Width > (double)numLineWidth.Width)
					{
						maxIndex = index;
					}
					index = index + 1;
				} while (index < primitive.DrawingData.LineWidths.Count);
			}
			// ■文字間隔を求めて設定
			var lineWidths = primitive.DrawingData.LineWidths[maxIndex];
			// The difference between target and measured width is shared over the gaps between the
			// widest line's characters (count − 1) and added to the current spacing. Example:
			// target 20, measured 14 and 4 characters give 6 / 3 = 2 more spacing. A one-character
			// line takes the whole difference of 6.
			var widthCount = lineWidths.Count - 1;//文字数 - 1
			vacancy = totalWidth - stringWidth;
			if (widthCount > 0)
			{
				vacancy = vacancy / widthCount;
			}
			CharVacancy += vacancy;
		}

		/// <summary>
		/// 横幅から横縦比によって文字図形の横縦比を求めます。
		/// </summary>
		public void SetFontRatio(double totalWidth, double viewScale)
		{
			// ■値の確認
			if (primitive.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return;
			}
			// ■変数宣言
			int glyphIndex, remaining;
			double glyphWidthSum;
			ValleLia.Drawing.Text.LineWidth lineWidth;
			ValleLia.Drawing.Text.LineWidth numLineWidth;
			ValleLia.Drawing.Text.LineWidth lineWidth1;

			// ■拡大縮小
			if (primitive.DrawingData.Scaling)
			{
				// The target width is converted in the same way as in SetCharVacancy before any
				// measuring.
				if (primitive.StandardScale == 0d)
				{
					totalWidth = totalWidth * viewScale;
				}
				else
				{
					totalWidth = (1d / primitive.StandardScale) * totalWidth;
				}
			}

			// ■文字列の横幅(ミリ）⇒文字数×文字の高さ×0.001
			double ratio = primitive.DrawingData.CharacterWidth / 1000d;
			double stringWidth = primitive.DrawingData.Range.Width * ratio;
			if (Lateral == true)
			{
				ratio = primitive.DrawingData.CharacterHeight / 1000d;
				stringWidth = primitive.DrawingData.Range.Height * ratio;
			}

			// ■最大文字数の行を取得
			var widestLine = 0;
			var lineIndex = 1;
			if (1 < primitive.DrawingData.LineWidths.Count)
			{
				do
				{
					lineWidth = primitive.DrawingData.LineWidths[lineIndex];
					numLineWidth = primitive.DrawingData.LineWidths[widestLine];
					if ((double)lineWidth.Width > (double)numLineWidth.Width)
					{
						widestLine = lineIndex;
					}
					lineIndex = lineIndex + 1;
				} while (lineIndex < primitive.DrawingData.LineWidths.Count);
			}
			// ■文字列の横幅を求める
			lineWidth1 = primitive.DrawingData.LineWidths[widestLine];

			int startIndex = lineWidth1.StartIndex;

			lineWidth = primitive.DrawingData.LineWidths[widestLine];
			int count = lineWidth.Count;
			// Adds up the scaled widths (heights for Lateral text) of the widest line's glyphs,
			// starting at its StartIndex and covering Count glyphs. A zero sum leaves the ratio
			// unchanged.
			glyphWidthSum = 0;
			if (0 < count)
			{
				glyphIndex = startIndex;
				remaining = count;
				do
				{
					if (Lateral)
					{
						glyphWidthSum = primitive.DrawingData.Ranges[glyphIndex].Height * ratio + glyphWidthSum;
					}
					else
					{
						glyphWidthSum = primitive.DrawingData.Ranges[glyphIndex].Width * ratio + glyphWidthSum;

					}
					glyphIndex = glyphIndex + 1;
					remaining = remaining - 1;
				} while ((uint)remaining > 0u);

				if (glyphWidthSum != 0)
				{
					// Only the glyph widths of the widest line (glyphWidthSum) are stretched. Example:
					// target 20, text 15, glyphs 10 give (20 - 15 + 10) / 10 = 1.5. A ratio of
					// zero or less is ignored.
					double magnification = (totalWidth - stringWidth + glyphWidthSum) / glyphWidthSum;
					if (magnification <= 0d)
					{
						return;
					}
					FontRatio = FontRatio * magnification;
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字列の横幅を取得します。
		/// </summary>
		public double GetTextWidth()
		{
			// ■値の確認
			if (primitive.DrawingData.LineWidths.Count <= 0)
			{
				GC.KeepAlive(this);
				return 0;
			}
			// ■文字列の横幅(ミリ）⇒文字数×文字の高さ×0.001
			double ratio = primitive.DrawingData.CharacterWidth / 1000d;
			double stringWidth = primitive.DrawingData.Range.Width * ratio;
			if (Lateral == true)
			{
				ratio = primitive.DrawingData.CharacterHeight / 1000d;
				stringWidth = primitive.DrawingData.Range.Height * ratio;
			}
			// ■最後に返却処理
			GC.KeepAlive(this);
			return stringWidth;
		}

		/// <summary>
		/// 文字幅の情報から描画すべき文字列を取得します。
		/// </summary>
		public string GetLineBreakString(double width)
		{
			string ret = primitive.GetLineBreakString(width);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 文字図形のプリミティブを設定します。
		/// </summary>
		public void SetPrimitive(ValleLia.Primitives.Text prim)
		{
			// ■逆復帰用の記憶
			Backup();

			// The primitive is copied first. StringFormat is then set from the copied plain
			// string; if that differs from the current format, the StringFormat setter deletes the
			// existing TextLink items and reparses the string.
			primitive.Copy(prim);
			StringFormat = prim.Setting.String;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 最終オフセットから求めた文字端合わせ位置と現在の位置を比較し、
		/// 文字端合わせ位置が自動かどうかを補完します。
		/// </summary>
		public void UpconvertBaseAlignmentTo2016()
		{
			// BaseAlignment  BaseAlignmentAuto  属性の補完を行います
			ValleLia.Drawing.Text.Alignment alignment = TextAlignment.LeftBottom;
			// The automatic flag is inferred. It becomes true only when the alignment computed
			// from the last offset equals the stored one. If no alignment can be computed, the
			// flag is left as it is.
			var lastOffset = primitive.GetLastOffset();
			if (GetBaseAlignment(lastOffset, true, ref alignment))
			{
				var isEqual = BaseAlignment == alignment;
				BaseAlignmentAuto = isEqual;
			}
		}

		/// <summary>
		/// 図枠、番号、名称いずれか＋セル２０２４の構成なのかを判定取り出します。
		/// </summary>
		public bool ContainsCellNamePropertiesAndCell2024()
		{
			if (string.IsNullOrEmpty(StringFormat))
			{
				GC.KeepAlive(this);
				return false;
			}

			// Only segments whose property ID is one of the six listed are examined. The method
			// returns true at the first such segment whose entity is found and has a type starting
			// with Facility.Cell. An empty format returns false without parsing.
			var components = StringConvert.DivStringFormat(StringFormat);
			foreach (var component in components)
			{
				if (component.PropertyID != "FormatedString.FormatedSize"
					&& component.PropertyID != "Parts.名称"
					&& component.PropertyID != "Aggregate.AggregateItem"
					&& component.PropertyID != "Common.Appellation"
					&& component.PropertyID != "Parts.CellKindKey"
					&& component.PropertyID != "Parts.CellNameKey")
				{
					continue;
				}

				var entity = FindEntity(StringConvert.ToUInt32(component.EntityID));
				if (entity == null) continue;
				var cellEntityType = "Facility.Cell";
				if (entity.EntityType.StartsWith(cellEntityType) == true)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 角度によって文字端合わせ位置を返します。
		/// </summary>
		/// <param name="angle">基準角度</param>
		/// <param name="alignment">該当のAlignment情報</param>
		public bool GetBaseAlignment(double angle, ref ValleLia.Drawing.Text.Alignment alignment)
		{
			// Without a leader the angle is ignored and the anchor is the bottom of the placement
			// side: right placements give RightBottom, the middle column gives Bottom, and
			// everything else gives LeftBottom. This branch always succeeds.
			if (HaveLine == false)
			{
				// 引出し線なし

				if (Placement == TextAlignment.RightTop || Placement == TextAlignment.Right || Placement == TextAlignment.RightBottom)
				{
					alignment = TextAlignment.RightBottom;
				}
				else if (Placement == TextAlignment.Top || Placement == TextAlignment.Center || Placement == TextAlignment.Bottom)
				{
					alignment = TextAlignment.Bottom;
				}
				else
				{
					alignment = TextAlignment.LeftBottom;
				}
				return true;
			}

			// 引出し線あり
			bool ret = false;
			// With a leader the answer depends on the decoration. For None, angles near 90 give
			// Bottom and near 270 give Top; other angles in [0,90) or (270,360] give Left, and
			// (90,270) gives Right. Example: 45 gives Left. None always returns true, even when no
			// range matched.
			if (Decoration == ValleLia.Primitives.Text.DecorationType.None)
			{
				ret = true;
				if (ValleLia.Math.Angle.IsNear(angle, 90d))
				{
					alignment = TextAlignment.Bottom;
				}
				else if (ValleLia.Math.Angle.IsNear(angle, 270d))
				{
					alignment = TextAlignment.Top;
				}
				else if (angle >= 0 && angle < 90 || angle > 270 && angle <= 360)
				{
					alignment = TextAlignment.Left;
				}
				else if (angle > 90 && angle < 270)
				{
					alignment = TextAlignment.Right;
				}
			}
			else if (Decoration == ValleLia.Primitives.Text.DecorationType.Underline)
			{
				// Underline chooses only LeftBottom or RightBottom. An angle of exactly 90 or 270
				// matches neither range and returns false.
				if (angle >= 0 && angle < 90 || angle > 270 && angle <= 360)
				{
					ret = true;
					alignment = TextAlignment.LeftBottom;
				}
				else if (angle > 90 && angle < 270)
				{
					ret = true;
					alignment = TextAlignment.RightBottom;
				}
			}
			else if (Decoration == ValleLia.Primitives.Text.DecorationType.Outer ||
					Decoration == ValleLia.Primitives.Text.DecorationType.Enclose ||
					Decoration == ValleLia.Primitives.Text.DecorationType.SideLine ||
					Decoration == ValleLia.Primitives.Text.DecorationType.Square)
			{
				// The four boxed styles always anchor at the centre, whatever the angle.
				ret = true;
				alignment = TextAlignment.Center;
			}
			else if (Decoration == ValleLia.Primitives.Text.DecorationType.OuterUnderline ||
					Decoration == ValleLia.Primitives.Text.DecorationType.Enclosure ||
					Decoration == ValleLia.Primitives.Text.DecorationType.SquareCut)
			{
				// The last three styles snap angles near 0, 90, 180 and 270 to the matching side
				// and use the corner of the quadrant otherwise. Example: 135 gives RightBottom and
				// 300 gives LeftTop.
				if (ValleLia.Math.Angle.IsNear(angle, 0d))
				{
					ret = true;
					alignment = TextAlignment.Left;
				}
				else if (ValleLia.Math.Angle.IsNear(angle, 90d))
				{
					ret = true;
					alignment = TextAlignment.Bottom;
				}
				else if (ValleLia.Math.Angle.IsNear(angle, 180d))
				{
					ret = true;
					alignment = TextAlignment.Right;
				}
				else if (ValleLia.Math.Angle.IsNear(angle, 270d))
				{
					ret = true;
					alignment = TextAlignment.Top;
				}
				else if (angle > 0 && angle < 90)
				{
					ret = true;
					alignment = TextAlignment.LeftBottom;
				}
				else if (angle > 90 && angle < 180)
				{
					ret = true;
					alignment = TextAlignment.RightBottom;
				}
				else if (angle > 180 && angle < 270)
				{
					ret = true;
					alignment = TextAlignment.RightTop;
				}
				else if (angle > 270 && angle < 360)
				{
					ret = true;
					alignment = TextAlignment.LeftTop;
				}
			}
			// Other decorations, and angles that no range above matched for Underline or the last
			// three styles, return false with alignment unchanged.
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 指定座標から見て文字端合わせ位置を返します。
		/// </summary>
		/// <param name="offSet">オフセットベクトル</param>
		/// <param name="planeOnly">立面図平面の２Ｄ情報で比較する場合はtrue。Z成分も扱う場合はfalse。</param>
		/// <param name="alignment">文字端合わせ位置の値</param>
		/// <returns>端合わせ位置を求められたかどうか</returns>
		public bool GetBaseAlignment(ValleLia.Math.Point offSet, bool planeOnly, ref ValleLia.Drawing.Text.Alignment alignment)
		{
			ValleLia.Math.Matrix matrix;
			// The angle is the offset's XY direction measured from the text vector and folded into
			// 0–360 by Angle.Revise360. Elevation text maps both vectors into the surface frame
			// first. Flat text maps only the offset, and only when planeOnly is false. Example:
			// vector at 30° and offset at 120° give 90.
			Math.Point point = this.Vector;

			ValleLia.Drawing.IDrawingSurface surface = OwnerDrawingSurface;
			if (surface != null)
			{
				if (this.TextType == DrawingType.Elevation)
				{
					matrix = surface.TransformMatrix;
					point.op_MultiplicationAssignment(matrix);

					matrix = surface.TransformMatrix;
					offSet.op_MultiplicationAssignment(matrix);
				}
				else if (planeOnly == false)
				{
					matrix = surface.TransformMatrix;
					offSet.op_MultiplicationAssignment(matrix);
				}
			}

			double ret = ValleLia.Math.Angle.Revise360(offSet.AngleXY() - point.AngleXY());
			GC.KeepAlive(this);
			return GetBaseAlignment(ret, ref alignment);
		}

		/// <summary>
		/// 文字位置から文字端合わせ位置を返します。
		/// </summary>
		/// <param name="alignment">文字端合わせ位置の値</param>
		/// <returns>端合わせ位置を求められたかどうか</returns>
		public bool GetBaseAlignmentByPos(ref ValleLia.Drawing.Text.Alignment alignment)
		{
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;

			// The reference point is the centre of the text edge. Framed external text uses the
			// edge of its substituted primitive.
			var points = new ValleLia.Math.PointArray();
			var textPrim = primitive;
			if (IsFrameExternal)
			{
				textPrim = GetFrameExternalPrimitive(drawingSurface);
			}
			points.Add(textPrim.GetTextEdge(drawingSurface));
			ValleLia.Math.Point center = points.CenterPoint;

			ValleLia.Math.Point point = BasePoint;
			var offsets = GetOffsets();
			// With more than one offset, the base point is shifted by Offset minus the last
			// offset; for flat text that shift is first turned back by the reverse matrix. The
			// vector from the shifted point to the text centre then chooses the alignment.
			if (offsets.Count > 1)
			{
				var lastPoint = offsets.LastPoint;
				// 基点から最終点までの長さ
				var delta = this.Offset - lastPoint;
				if (this.TextType == DrawingType.Flat)
				{
					var matrix = drawingSurface.TransformReverseMatrix;
					delta.op_MultiplicationAssignment(matrix);
				}
				point.op_AdditionAssignment(delta);
			}
			ValleLia.Math.Point ofset = center - point;

			bool ret = GetBaseAlignment(ofset, false, ref alignment);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 角度によって文字端合わせ位置を設定します。
		/// </summary>
		public void SetBaseAlignment(double angle)
		{
			// Each Set variant writes BaseAlignment and sets BaseAlignmentAuto to true only when
			// the matching Get succeeds. Otherwise nothing changes.
			ValleLia.Drawing.Text.Alignment adOffset = TextAlignment.LeftBottom;

			if (GetBaseAlignment(angle, ref adOffset))
			{
				this.BaseAlignment = adOffset;
				this.BaseAlignmentAuto = true;
			}
		}

		/// <summary>
		/// 指定座標から見て文字端合わせ位置を設定します。
		/// </summary>
		public void SetBaseAlignment(ValleLia.Math.Point offSet, bool planeOnly)
		{
			var alignment = TextAlignment.LeftBottom;
			if (GetBaseAlignment(offSet, planeOnly, ref alignment))
			{
				BaseAlignment = alignment;
				BaseAlignmentAuto = true;
			}
		}

		/// <summary>
		/// 文字位置から文字端合わせ位置を設定します。
		/// </summary>
		public void SetBaseAlignmentByPos()
		{
			ValleLia.Drawing.Text.Alignment alignment = TextAlignment.LeftBottom;
			if (GetBaseAlignmentByPos(ref alignment))
			{
				BaseAlignment = alignment;
				BaseAlignmentAuto = true;
			}
		}

		/// <summary>
		/// オフセットの拡大指定を除外して拡大縮小を行います。
		/// </summary>
		public void ScaleExcludingAutoResizeOfOffset(ScaleArg arg)
		{
			// ■逆復帰用の記憶
			Backup();

			// The primitive is moved so that arg.BasePoint sits at the origin, scaled without the
			// offset-scaling rule, and moved back, so arg.BasePoint stays fixed. Scale below does
			// the same with primitive.Scale.
			ValleLia.Math.Point basePoint = -arg.BasePoint;
			primitive.Move(basePoint);
			primitive.ScaleExcludingOffsetIsScaling(arg.Scale);
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// オフセット座標を指定倍率変更するメソッド
		/// </summary>
		/// <param name="scale">倍率</param>
		public void ScaleOffsets(double scale)
		{
			// ■逆復帰用の記憶
			Backup();

			// Only the leader offsets are multiplied by the factor; the base point and the text
			// size stay the same.
			primitive.TransformOffsets(scale);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 変形させずに基準尺度を用紙尺度に設定します。
		/// </summary>
		public void SetScaleModePaperNoRevise()
		{
			Backup();
			// Unlike ScaleModePaper, this writes 0 straight to the primitive and skips the
			// StandardScale setter's rescaling of setting, marks and decoration.
			primitive.StandardScale = 0;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字の報告点を順に並べた座標を取得します。
		/// </summary>
		public ValleLia.Math.PointArray GetOffsets()
		{
			var ret = primitive.GetOffsets();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 文字の報告点を順に並べた座標を設定します。
		/// </summary>
		/// <param name="offsets">文字の報告点の配列</param>
		public void SetOffsets(ValleLia.Math.PointArray offsets)
		{
			// ■値の確認は無い
			// ■逆復帰用の記憶
			Backup();
			// There is no equality check, so every call records a backup. ChangeOffsets ends here
			// after moving the first point into BasePoint.
			primitive.SetOffsets(offsets);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字図形のリンクさせているエンティティを新しいエンティティへ変更します。
		/// </summary>
		/// <param name="oldEntity">リンクさせているエンティティ</param>
		/// <param name="newEntity">置き換えるエンティティ</param>
		public void ReplaceTextLinkageEntity(ValleLia.Databases.DbEntity oldEntity, ValleLia.Databases.DbEntity newEntity)
		{
			// A null old entity does nothing. A null new entity is passed on to the ID overload,
			// which then unlinks every matching segment.
			if (oldEntity == null) return;
			ReplaceTextLinkageEntity(oldEntity.ID, newEntity);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字図形のリンクさせているエンティティを新しいエンティティへ変更します。
		/// </summary>
		/// <param name="oldEntityID">リンクさせているエンティティID</param>
		/// <param name="newEntity">置き換えるエンティティ</param>
		public void ReplaceTextLinkageEntity(uint oldEntityID, ValleLia.Databases.DbEntity newEntity)
		{
			// Replacing an entity with itself returns before Backup, so nothing is recorded.
			if (newEntity != null && newEntity.ID == oldEntityID)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			string entityID = oldEntityID.ToString();

			// ■ 作り直し ■
			var linkNames = new StringCollection();
			var entityIDs = new StringCollection();
			var propertyIDs = new StringCollection();
			var propertyParameters = new StringCollection();
			var strings = new StringCollection();

			StringConvert.DivStringFormat(stringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);

			for (int i = 0; i < linkNames.Count; i++)
			{
				// Only segments whose entity ID text equals the old ID are changed. If the new
				// entity has the segment's property (state not None), the linkage item is
				// recreated under the same name for the new entity and the text is read again.
				// Otherwise the item is deleted and the segment becomes plain text that keeps its
				// last value.
				if (entityIDs[i] != entityID) continue;

				if (newEntity != null && newEntity.GetPropertyState(propertyIDs[i]) != ValleLia.Databases.DbEntity.PropertyState.None)
				{
					var item = GetLinkageItem(linkNames[i]);
					DeleteLinkageItem(item.Name);
					AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
					entityIDs[i] = newEntity.ID.ToString();
					strings[i] = newEntity.GetPropertyText(ValleLia.Application.PropertyInfos[propertyIDs[i]], propertyParameters[i]);
				}
				else
				{
					DeleteLinkageItem(linkNames[i]);
					linkNames[i] = null;
					entityIDs[i] = null;
					propertyIDs[i] = null;
					propertyParameters[i] = null;
				}
			}

			// ■設定
			stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			ValleLia.Drawing.Text.Setting setting = primitive.Setting;
			setting.String = StringConvert.JoinStringFormat(strings);
			primitive.Setting = setting;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 文字図形のリンクさせているエンティティを新しいエンティティへ変更します。
		/// </summary>
		/// <param name="oldEntityID">リンクさせているエンティティID</param>
		/// <param name="newEntityID">置き換えるエンティティID</param>
		public void ReplaceTextLinkageEntity(uint oldEntityID, uint newEntityID)
		{
			// Equal IDs return at once. If FindEntity yields null for the new ID, the overload
			// above unlinks the matching segments.
			if (oldEntityID == newEntityID) return;
			ReplaceTextLinkageEntity(oldEntityID, FindEntity(newEntityID));
		}

		/// <summary>
		/// リンクされた文字であるかどうか取得します。
		/// </summary>
		/// <returns></returns>
		public bool HasLinkText()
		{
			if (string.IsNullOrEmpty(StringFormat))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Returns true as soon as any segment has a non-empty link name. An empty format
			// returns false without parsing.
			foreach (var formatItem in StringConvert.DivStringFormat(StringFormat))
			{
				if (string.IsNullOrEmpty(formatItem.LinkName)) continue;

				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// リンクテキスト参照中のエンティティIDの配列でリストで返します。
		/// </summary>
		public List<uint> GetLinkTextEntityIDs()
		{
			var ret = new List<uint>();
			if (!string.IsNullOrEmpty(StringFormat))
			{
				foreach (var formatItem in StringConvert.DivStringFormat(StringFormat))
				{
					// Segments without a link name or entity ID are skipped, and an ID that
					// converts to 0 is dropped. The list keeps the order in which IDs are first
					// seen and holds no duplicates.
					if (null == formatItem.LinkName || null == formatItem.EntityID) continue;

					var entityID = StringConvert.ToUInt32(formatItem.EntityID);
					if (0 == entityID) continue;

					if (false == ret.Contains(entityID))
					{
						ret.Add(entityID);
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// リンクテキスト情報を更新します。
		/// </summary>
		public void UpdateLinkText()
		{
			// ■変数宣言
			StringCollection linkNames = new StringCollection();
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection propertyParameters = new StringCollection();
			StringCollection strings = new StringCollection();
			int index;
			string str, linkName = null, entityID = null, propertyID = null, propertyParameter = null, value = null;

			// ■文字位置情報の作成とリンク生成
			StringConvert.DivStringFormat(stringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			// Every segment is checked again through SetChangeLinkageValue. The loop count comes
			// from the strings collection, and a segment is written back only when that call
			// reports a change.
			index = 0;
			if (0 < strings.Count)
			{
				do
				{
					linkName = linkNames[index];
					entityID = entityIDs[index];
					propertyID = propertyIDs[index];
					propertyParameter = propertyParameters[index];
					value = strings[index];
					if (SetChangeLinkageValue(ref linkName, ref entityID, ref propertyID, ref propertyParameter, ref value) == true)
					{
						linkNames[index] = linkName;
						entityIDs[index] = entityID;
						propertyIDs[index] = propertyID;
						propertyParameters[index] = propertyParameter;
						strings[index] = value;
					}
					index = index + 1;
				} while (index < strings.Count);
			}

			// ■設定
			str = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			// Backup and the new format are applied only when the rebuilt format differs from the
			// stored one, so a refresh that finds nothing new records no backup.
			if (str != stringFormat)
			{
				// ■逆復帰用の記憶
				Backup();
				stringFormat = str;
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.String = StringConvert.JoinStringFormat(strings);
				primitive.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定プロパティのテキストリンクを解除して通常の文字にします。
		/// </summary>
		/// <param name="type">対象とするエンティティの型。nullの場合は型を問わない</param>
		/// <param name="propertyIDs">対象とするプロパティID</param>
		public void ConvertTextLinkToPlaneText(System.Type type, IEnumerable<string> propertyIDs)
		{
			if (this.HasLinkText() == false)
			{
				GC.KeepAlive(this);
				return;
			}

			// Each requested property ID is widened to all IDs that PropertyInfos.FindSameIDs
			// groups with it.
			HashSet<string> theSet = new HashSet<string>();
			foreach (var propertyID in propertyIDs)
			{
				foreach (var theID in ValleLia.Application.PropertyInfos.FindSameIDs(propertyID))
				{
					theSet.Add(theID);
				}
			}

			bool replaceDone = false;
			var formatComponent = StringConvert.DivStringFormat(this.StringFormat);
			foreach (var format in formatComponent)
			{
				// With a type filter, a segment counts only when its entity is found and its
				// runtime type equals type exactly; subclasses do not match.
				if (type != null)
				{
					var entity = FindEntity(StringConvert.ToUInt32(format.EntityID));
					if (entity == null || entity.GetType() != type) continue;
				}

				// Clearing LinkName makes the segment plain text that keeps its last value. The
				// StringFormat setter then deletes all TextLink items and recreates links for the
				// segments that are still linked.
				if (string.IsNullOrEmpty(format.PropertyID) == false
					&& theSet.Contains(format.PropertyID) == true
					&& format.LinkName != null)
				{
					// ■テキストリンク状態解除
					format.LinkName = null;
					replaceDone = true;
				}
			}
			if (replaceDone == true)
			{
				this.StringFormat = StringConvert.JoinStringFormat(formatComponent);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定プロパティのテキストリンクを解除して通常の文字にします。
		/// </summary>
		/// <param name="propertyIDs">対象とするプロパティID</param>
		public void ConvertTextLinkToPlaneText(IEnumerable<string> propertyIDs)
		{
			this.ConvertTextLinkToPlaneText(null, propertyIDs);
		}

		/// <summary>
		/// プロパティから文字端合わせ位置を設定します。
		/// </summary>
		private void SetBaseAlignmentForProperty(string value)
		{
			// Auto is switched off before the alignment is written, so an alignment set as a
			// property is always manual.
			BaseAlignmentAuto = false;
			BaseAlignment = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(value);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティ名を付加した文字実体を取得します。
		/// </summary>
		private ValleLia.Primitives.Text GetPrimitiveAddedPropertyName(ValleLia.Primitives.Text textPrim, string stringFormat)
		{
			// ■変数宣言
			bool ret = false;
			StringCollection linkNames = new StringCollection();
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection propertyParameters = new StringCollection();
			StringCollection strings = new StringCollection();

			// ■文字位置情報の作成
			StringConvert.DivStringFormat(stringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			var index = 0;
			if (0 < linkNames.Count)
			{
				do
				{
					// A linked segment with an empty value shows its property name in braces; for
					// example, a property named Width shows {Width}. If the property info is not
					// found, the segment stays empty.
					if (linkNames[index] != null && string.IsNullOrEmpty(strings[index]))
					{
						ret = true;
						// 値が無いためプロパティ名を表示する
						var propertyInfo = ValleLia.Application.PropertyInfos.FindInfo(propertyIDs[index]);
						if (propertyInfo != null)
						{
							string str = "{" + propertyInfo.Name;
							var bracket = "}";
							strings[index] = str + bracket;
						}
					}
					index = index + 1;
				} while (index < linkNames.Count);
			}

			// The primitive is cloned in every case. Only when a placeholder was added does the
			// clone receive the new string.
			var printerSource = textPrim.Clone() as ValleLia.Primitives.Text;
			if (ret && printerSource != null)
			{
				// ■文字列の設定変更
				ValleLia.Drawing.Text.Setting setting = printerSource.Setting;
				setting.String = StringConvert.JoinStringFormat(strings);
				printerSource.Setting = setting;
				GC.KeepAlive(this);
				return printerSource;
			}
			return printerSource;
		}

		private bool IsAddedPropertyName(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Placeholders are shown only in the Auto or Summary draw modes, and only when the
			// text belongs to the space opposite the drawing mode: paper text in Model mode, or
			// model text in Paper mode. Framed external text checks the parent database's mode.
			if (null != drawingSurface)
			{
				if (drawingSurface.CreateDrawEntityMode == ValleLia.Drawing.CreateDrawEntityMode.Auto ||
					drawingSurface.CreateDrawEntityMode == ValleLia.Drawing.CreateDrawEntityMode.Summary)
				{
					var drawingMode = this.IsFrameExternal ? this.Database.ParentDatabase.DrawingMode : this.Database.DrawingMode;

					if (drawingMode == ValleLia.Drawing.DrawingMode.Model && this.IsModel == false || drawingMode == ValleLia.Drawing.DrawingMode.Paper && this.IsModel == true)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// エンティティの種類を表示します。
		/// </summary>
		public override string EntityType
		{
			get { return "General.Text.Text"; }
		}

		/// <summary>
		/// ビューポート枠のシェーディング検索の対象外かどうかを取得します。
		/// </summary>
		public override bool NotSearchForShadingOfViewportBar
		{
			get { return true; }
		}

		/// <summary>
		/// エクスポート2D時の描画並びのインデックスの番号を取得します。
		/// </summary>
		public override int SortNoForExport2D
		{
			get { return 4; }
		}

		#region ◆パブリックメソッド
		/// <summary>
		/// エンティティを複製します。
		/// </summary>
		public override ValleLia.Databases.DbEntity Clone()
		{
			// Builds an empty Text and copies into it, so all copy logic is in Copy.
			ValleLia.Entities.General.Text prototype = new ValleLia.Entities.General.Text();
			prototype.Copy(this);
			return prototype;
		}

		/// <summary>
		/// エンティティをコピーします。
		/// </summary>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			// Base data is copied first. The text fields are copied only when the source is a
			// Text; any other entity type supplies just the base part.
			base.Copy(sourceEntity);

			var sourceText = sourceEntity as Text;
			if (sourceText != null)
			{
				primitive.Copy(sourceText.primitive);
				stringFormat = sourceText.stringFormat;
				alignmentAuto = sourceText.alignmentAuto;
			}
		}

		/// <summary>
		/// 読み込みを行います。
		/// </summary>
		public override void Read(ValleLia.Tools.DictionaryReader reader)
		{
			base.Read(reader);
			// Read and Write handle the same items in the same order: base data, primitive, then
			// StringFormat and AlignmentAuto.
			primitive.Read(reader, "");

			reader.ReadString("StringFormat", ref stringFormat);
			reader.ReadBoolean("AlignmentAuto", ref alignmentAuto);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 書き込みを行います。
		/// </summary>
		public override void Write(ValleLia.Tools.DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer, "");

			writer.WriteString("StringFormat", stringFormat);
			writer.WriteBoolean("AlignmentAuto", alignmentAuto);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティを取得します。
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			// ■有効値を満たしている場合
			if (base.GetParameter(name, ref value) == true)
			{
				return true;
			}
			// ■変数宣言
			int textAlignment;
			int decorationType;
			int shapeType;

			// Names the base class did not handle are matched here. Values are written as text,
			// enums by name, and FontRatio as a percentage.
			if (name == "Normal")
			{
				Math.Point normal = this.Normal;
				value = normal.ToString();
			}
			else if (name == "Vector")
			{
				Math.Point vector = this.Vector;
				value = vector.ToString();
			}
			else if (name == "YVector")
			{
				Math.Point vector = this.YVector;
				value = vector.ToString();
			}
			else if (name == "PaperModel")
			{
				var isPaper = PaperModel;
				value = isPaper.ToString();
			}
			else if (name == "PenColor")
			{
				value = this.PenColor.ToString();
			}
			else if (name == "PenWidth")
			{
				value = this.PenWidth.ToString();
			}
			else if (name == "PenPattern")
			{
				value = this.PenPattern.ToString();
			}
			else if (name == "CGColor")
			{
				value = this.CGColor.ToString();
			}
			else if (name == "String")
			{
				value = String;
			}
			else if (name == "StringFormat")
			{
				value = StringFormat;
			}
			else if (name == "FontName")
			{
				value = this.FontName;
			}
			else if (name == "Bold")
			{
				value = Bold.ToString();
			}
			else if (name == "Italic")
			{
				value = Italic.ToString();
			}
			else if (name == "Placement")
			{
				textAlignment = (int)Placement;
				value = ((ValleLia.Drawing.Text.Alignment)textAlignment).ToString();
			}
			else if (name == "Size")
			{
				value = this.Size.ToString();
			}
			else if (name == "FontRatio")
			{
				// FontRatio is shown as a percentage; for example, 1.2 becomes 120. SetParameter
				// multiplies by 0.01 to reverse this.
				value = (FontRatio * 100).ToString();
			}
			else if (name == "ScaleModePaper")
			{
				var scaleModePaper = ScaleModePaper;
				value = scaleModePaper.ToString();
			}
			else if (name == "StandardScale")
			{
				double standardScale = this.StandardScale;
				value = standardScale.ToString();
			}
			else if (name == "Decoration")
			{
				decorationType = (int)Decoration;
				value = ((ValleLia.Primitives.Text.DecorationType)decorationType).ToString();
			}
			else if (name == "DecorationSize")
			{
				var decorationSize = this.DecorationSize;
				value = decorationSize.ToString();
			}
			else if (name == "TextType")
			{
				shapeType = (int)TextType;
				value = ((ValleLia.Primitives.Text.DrawingType)shapeType).ToString();
			}
			else if (name == "Angle")
			{
				double textAngle = this.Angle;
				value = textAngle.ToString();
			}
			else if (name == "Lateral")
			{
				var isLateral = Lateral;
				value = isLateral.ToString();
			}
			else if (name == "CharVacancy")
			{
				double charVacancy = this.CharVacancy;
				value = charVacancy.ToString();
			}
			else if (name == "LineVacancy")
			{
				double lineVacancy = this.LineVacancy;
				value = lineVacancy.ToString();
			}
			else if (name == "HorizontalMargin")
			{
				double horizontalMargin = this.HorizontalMargin;
				value = horizontalMargin.ToString();
			}
			else if (name == "VerticalMargin")
			{
				double verticalMargin = this.VerticalMargin;
				value = verticalMargin.ToString();
			}
			else if (name == "BaseAlignment")
			{
				textAlignment = (int)BaseAlignment;
				value = ((ValleLia.Drawing.Text.Alignment)textAlignment).ToString();
			}
			else if (name == "BaseAlignmentEx")
			{
				value = this.BaseAlignmentEx;
			}
			else if (name == "Background")
			{
				bool background = this.Background;
				value = background.ToString();
			}
			else if (name == "HaveLine")
			{
				bool hasLine = this.HaveLine;
				value = hasLine.ToString();
			}
			else if (name == "ArrowType")
			{
				short arrowType = (short)ArrowType;
				var strArrowType = ((EdgeMark.Type)arrowType).ToString();
				value = strArrowType;
			}
			else if (name == "ArrowL")
			{
				float length = this.ArrowL;
				value = length.ToString();
			}
			else if (name == "ArrowW")
			{
				float height = this.ArrowW;
				value = height.ToString();
			}
			else if (name == "ArrowD")
			{
				float radius = this.ArrowD;
				value = radius.ToString();
			}
			else if (name == "DecorationNoneIsBasedOnFirstLine")
			{
				bool isBased = this.DecorationNoneIsBasedOnFirstLine;
				value = isBased.ToString();
			}
			else if (name == "MarkerNo")
			{
				value = MarkerNo == -1 ? "" : MarkerNo.ToString();
			}
			else if (name == "BasePoint")
			{
				Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if (name == "Offset")
			{
				// The Offset parameter reports RealOffset, the stored value without surface
				// scaling, and SetParameter writes it back through RealOffset.
				Math.Point basePoint = this.RealOffset;
				value = basePoint.ToString();
			}
			else if (name == "AutoResizeOfOffset")
			{
				var isScale = AutoResizeOfOffset;
				value = isScale.ToString();
			}
			else
			{
				// Unknown names return false and leave value unchanged.
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// プロパティを設定します。
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			// ■処理を行った場合
			if (base.SetParameter(name, value))
			{
				return true;
			}

			// The base class is asked first, and a name it handles never reaches these branches.
			if (name == "PaperModel")
			{
				PaperModel = StringConvert.ToBoolean(value);
			}
			else if (name == "PenColor")
			{
				PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "CGColor")
			{
				CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "StringFormat")
			{
				StringFormat = value;
			}
			else if (name == "FontName")
			{
				FontName = value;
			}
			else if (name == "Bold")
			{
				Bold = StringConvert.ToBoolean(value);
			}
			else if (name == "Italic")
			{
				Italic = StringConvert.ToBoolean(value);
			}
			else if (name == "Placement")
			{
				Placement = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(value);
			}
			else if (name == "Size")
			{
				Size = StringConvert.ToDouble(value);
			}
			else if (name == "FontRatio")
			{
				// The percentage from GetParameter is converted back; for example, 120 becomes
				// 1.2.
				FontRatio = StringConvert.ToDouble(value) * 0.01;
			}
			else if (name == "ScaleModePaper")
			{
				ScaleModePaper = StringConvert.ToBoolean(value);
			}
			else if (name == "StandardScale")
			{
				StandardScale = StringConvert.ToDouble(value);
			}
			else if (name == "Decoration")
			{
				Decoration = StringConvert.ToEnum<ValleLia.Primitives.Text.DecorationType>(value);
			}
			else if (name == "DecorationSize")
			{
				DecorationSize = StringConvert.ToDouble(value);
			}
			else if (name == "TextType")
			{
				TextType = StringConvert.ToEnum<ValleLia.Primitives.Text.DrawingType>(value);
			}
			else if (name == "Angle")
			{
				Angle = StringConvert.ToDouble(value);
			}
			else if (name == "Lateral")
			{
				Lateral = StringConvert.ToBoolean(value);
			}
			else if (name == "CharVacancy")
			{
				CharVacancy = StringConvert.ToDouble(value);
			}
			else if (name == "LineVacancy")
			{
				LineVacancy = StringConvert.ToDouble(value);
			}
			else if (name == "HorizontalMargin")
			{
				HorizontalMargin = StringConvert.ToDouble(value);
			}
			else if (name == "VerticalMargin")
			{
				VerticalMargin = StringConvert.ToDouble(value);
			}
			else if (name == "BaseAlignment")
			{
				// BaseAlignment goes through SetBaseAlignmentForProperty, which also switches
				// automatic alignment off. BaseAlignmentEx can set either mode.
				SetBaseAlignmentForProperty(value);
			}
			else if (name == "BaseAlignmentEx")
			{
				BaseAlignmentEx = value;
			}
			else if (name == "Background")
			{
				Background = StringConvert.ToBoolean(value);
			}
			else if (name == "HaveLine")
			{
				HaveLine = StringConvert.ToBoolean(value);
			}
			else if (name == "ArrowType")
			{
				ArrowType = StringConvert.ToEnum<EdgeMark.Type>(value);
			}
			else if (name == "ArrowL")
			{
				ArrowL = StringConvert.ToSingle(value);
			}
			else if (name == "ArrowW")
			{
				ArrowW = StringConvert.ToSingle(value);
			}
			else if (name == "ArrowD")
			{
				ArrowD = StringConvert.ToSingle(value);
			}
			else if (name == "DecorationNoneIsBasedOnFirstLine")
			{
				DecorationNoneIsBasedOnFirstLine = StringConvert.ToBoolean(value);
			}
			else if (name == "BasePoint")
			{
				Math.Point basePoint = Math.Point.Parse(value);
				BasePoint = basePoint;
			}
			else if (name == "Offset")
			{
				Math.Point offset = Math.Point.Parse(value);
				RealOffset = offset;
			}
			else if (name == "AutoResizeOfOffset")
			{
				AutoResizeOfOffset = StringConvert.ToBoolean(value);
			}

			else
			{
				// Names with no entry here, including the read-only String, YVector, Normal,
				// Vector and MarkerNo, return false.
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// プロパティの正当性を検証します。
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
			var ret = true;

			// Only the first failing rule adds a message: size first, then ratio, then empty text.
			// An empty displayed string passes when a format exists.
			if (this.Size <= 0)
			{
				ret = false;
				if (errs != null) errs.Add("サイズに0以下の数値は指定できません");
			}
			else if (this.FontRatio <= 0)
			{
				ret = false;
				if (errs != null) errs.Add("縦横比に0以下の数値は指定できません");
			}
			else if (string.IsNullOrEmpty(String))
			{
				if (false == string.IsNullOrEmpty(StringFormat))
				{
					ret = true;
				}
				else
				{
					ret = false;
					if (errs != null) errs.Add("空文字は設定できません");
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// パラメータリンクのプロパティ名を取得します。
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Builds the same list as GetPropertyIDs except for MarkerNo, Normal and Vector.
			// StandardScale is listed only outside paper scale mode.
			var stringCollection = base.GetParameterNamesOfParameterLink();

			stringCollection.Add("Common.PaperModel");

			stringCollection.Add("Design.PenColor");
			stringCollection.Add("Design.PenWidth");
			stringCollection.Add("Design.PenPattern");
			stringCollection.Add("Design.CGColor");

			stringCollection.Add("Text.StringFormat");
			stringCollection.Add("Text.FontName");
			stringCollection.Add("Text.Bold");
			stringCollection.Add("Text.Italic");
			stringCollection.Add("Text.Placement");
			stringCollection.Add("Text.Size");
			stringCollection.Add("Text.FontRatio");
			stringCollection.Add("Text.ScaleModePaper");

			if (false == ScaleModePaper)
			{
				stringCollection.Add("Text.StandardScale");
			}

			stringCollection.Add("Text.Decoration");
			stringCollection.Add("Text.DecorationSize");

			stringCollection.Add("Paragraph.TextType");
			stringCollection.Add("Paragraph.Angle");
			stringCollection.Add("Paragraph.Lateral");
			stringCollection.Add("Paragraph.LineVacancy");
			stringCollection.Add("Paragraph.CharVacancy");
			stringCollection.Add("Paragraph.VerticalMargin");
			stringCollection.Add("Paragraph.HorizontalMargin");
			stringCollection.Add("Paragraph.BaseAlignmentEx");
			stringCollection.Add("Paragraph.Background");

			stringCollection.Add("PulledLine.HaveLine");
			stringCollection.Add("PulledLine.ArrowType");
			stringCollection.Add("PulledLine.ArrowW");
			stringCollection.Add("PulledLine.ArrowL");
			stringCollection.Add("PulledLine.ArrowD");
			stringCollection.Add("PulledLine.DecorationNoneIsBasedOnFirstLine");

			stringCollection.Add("Geometry.BasePoint");
			stringCollection.Add("Geometry.Offset");
			stringCollection.Add("Geometry.AutoResizeOfOffset");
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// プロパティのタイプ名を取得します。
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Marker.MarkerNo is added only for marker shapes, and Normal and Vector end the
			// geometry group.
			var stringCollection = base.GetPropertyIDs(arg);
			stringCollection.Add("Common.PaperModel");

			stringCollection.Add("Design.PenColor");
			stringCollection.Add("Design.PenWidth");
			stringCollection.Add("Design.PenPattern");
			stringCollection.Add("Design.CGColor");

			stringCollection.Add("Text.StringFormat");
			stringCollection.Add("Text.FontName");
			stringCollection.Add("Text.Bold");
			stringCollection.Add("Text.Italic");
			stringCollection.Add("Text.Placement");
			stringCollection.Add("Text.Size");
			stringCollection.Add("Text.FontRatio");
			stringCollection.Add("Text.ScaleModePaper");

			if (false == ScaleModePaper)
			{
				stringCollection.Add("Text.StandardScale");
			}

			stringCollection.Add("Text.Decoration");
			stringCollection.Add("Text.DecorationSize");

			stringCollection.Add("Paragraph.TextType");
			stringCollection.Add("Paragraph.Angle");
			stringCollection.Add("Paragraph.Lateral");
			stringCollection.Add("Paragraph.LineVacancy");
			stringCollection.Add("Paragraph.CharVacancy");
			stringCollection.Add("Paragraph.VerticalMargin");
			stringCollection.Add("Paragraph.HorizontalMargin");
			stringCollection.Add("Paragraph.BaseAlignmentEx");
			stringCollection.Add("Paragraph.Background");

			stringCollection.Add("PulledLine.HaveLine");
			stringCollection.Add("PulledLine.ArrowType");
			stringCollection.Add("PulledLine.ArrowW");
			stringCollection.Add("PulledLine.ArrowL");
			stringCollection.Add("PulledLine.ArrowD");
			stringCollection.Add("PulledLine.DecorationNoneIsBasedOnFirstLine");

			if (this.IsMarkerShape == true)
			{
				stringCollection.Add("Marker.MarkerNo");
			}

			stringCollection.Add("Geometry.BasePoint");
			stringCollection.Add("Geometry.Offset");
			stringCollection.Add("Geometry.AutoResizeOfOffset");
			stringCollection.Add("Geometry.Normal");
			stringCollection.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// エンティティIDの関係改変に対応します。
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
			// ■変数宣言
			int index;
			uint id;
			StringCollection linkNames = new StringCollection();
			StringCollection entityIDs = new StringCollection();
			StringCollection propertyIDs = new StringCollection();
			StringCollection propertyParameters = new StringCollection();
			StringCollection strings = new StringCollection();

			// ■文字位置情報の作成
			StringConvert.DivStringFormat(StringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			// Linked segments are remapped through info.Dictionary. Drawing-info segments on paper
			// text and document-setting segments fall back to the default layout or the default
			// document settings when their ID is not mapped. Either kind is skipped entirely when
			// its replace flag is off.
			bool isReplaced = false;
			var count = 0;
			for (index = 0; index < strings.Count; index++)
			{
				if (linkNames[index] == null) continue;

				id = StringConvert.ToUInt32(entityIDs[index]);
				// An ID of 0 is skipped and the segment is left as it is.
				if (id <= 0) continue;

				var drawInfoHeader = "DrawingInfo.";
				// 図面情報参照で、用紙に属する場合
				if (propertyIDs[index].StartsWith(drawInfoHeader) == true && PaperModel == true)
				{
					if (info.ReplaceLayout == false) continue;

					uint sourceID;
					if (info.Dictionary.ContainsKey(id) == true)
					{
						sourceID = info.Dictionary[id];
						entityIDs[index] = sourceID.ToString();
					}
					else
					{
						sourceID = info.DefaultLayout;
						entityIDs[index] = sourceID.ToString();
					}
					isReplaced = true;
				}
				else
				{
					var drawingConfig = "DocumentInfo.";
					var systemConfig = "DocumentSystemInfo.";
					// 設定情報参照
					if (propertyIDs[index].StartsWith(drawingConfig) || propertyIDs[index].StartsWith(systemConfig))
					{
						if (info.ReplaceDocumentSettings == false) continue;

						uint sourceID;
						if (info.Dictionary.ContainsKey(id) == true)
						{
							sourceID = info.Dictionary[id];
							entityIDs[index] = sourceID.ToString();
						}
						else
						{
							sourceID = info.DefaultDocumentSettings;
							entityIDs[index] = sourceID.ToString();
						}

						isReplaced = true;
					}
					else
					{
						// Any other segment takes its mapped ID, or becomes plain text when its ID
						// is not in the dictionary. It counts as replaced and skips the text
						// refresh below.
						if (info.Dictionary.ContainsKey(id) == true)
						{
							var sourceID = info.Dictionary[id];
							entityIDs[index] = sourceID.ToString();
						}
						else
						{
							linkNames[index] = null;
						}
						isReplaced = true;
						continue;
					}
				}

				// For the two fallback kinds, the text is read again from the new entity, or
				// emptied when that entity is not found. Each found entity gets a new link,
				// numbered from 0.
				var propertyInfo = ValleLia.Application.PropertyInfos[propertyIDs[index]];
				var entity = FindEntity(StringConvert.ToUInt32(entityIDs[index]));
				var @string = "";

				if (entity != null)
				{
					@string = entity.GetPropertyText(propertyInfo, propertyParameters[index]);
				}

				strings[index] = @string;

				if (entity != null)
				{
					// ■リンク生成
					string linkName = PrmName.get_TextLinks(count);
					linkNames[index] = linkName;
					AddLinkageItem(linkName, entity, null, null);
					count++;
				}
			}

			// Nothing is rebuilt and no backup is recorded unless at least one segment was
			// replaced.
			if (isReplaced)
			{
				//  ■作り直し
				Backup();
				stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);

				// ■文字列の設定
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.String = StringConvert.JoinStringFormat(strings);
				primitive.Setting = setting;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クリック選択で即座に単独テキスト編集状態を可能にするかどうかを判定取得します。
		/// </summary>
		/// <returns>可能ならtrue、不可能ならfalse</returns>
		public override bool IsExpSelText()
		{
			return true;
		}

		/// <summary>
		/// クリック選択で即座に単独テキスト編集状態を可能にする場合の文字の倍率を取得します。
		/// </summary>
		/// <returns></returns>
		public override double GetExpSelTextScale()
		{
			// The edit scale is StandardScale, which reads 1 for text fixed to paper.
			return StandardScale;
		}

		/// <summary>
		/// クリック選択で即座に単独テキスト編集状態を可能にする場合の文字のサイズを取得します。
		/// </summary>
		/// <returns></returns>
		public override double GetExpSelTextSize()
		{
			return Size;
		}

		/// <summary>
		/// リンケージをした通知を受けたことを知らせます。
		/// </summary>
		/// <param name="linkageName">リンケージ名</param>
		/// <param name="senderEntity">通知を送ったエンティティ</param>
		/// <param name="parameter1">パラメータ１</param>
		/// <param name="parameter2">パラメータ２</param>
		/// <returns>処理したかどうかがtrue、しなかったかどうかがfalse</returns>
		public override bool NotifyLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2)
		{
			// ■変数宣言
			int index;
			bool found;
			string linkName;
			string entityID;
			StringCollection linkNames;
			StringCollection entityIDs;
			StringCollection propertyIDs;
			StringCollection propertyParameters;
			StringCollection strings;
			string propertyID;
			string propertyParameter;
			string value;
			// The base class is asked first. Any name starting with TextLink is claimed (true is
			// returned) even when no segment carries that name.
			if (base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
			{
				return true;
			}
			else if (linkageName.StartsWith("TextLink") == true)
			{
				// ■変数初期化
				linkName = null;
				entityID = null;
				propertyID = null;
				propertyParameter = null;
				value = null;
				linkNames = new StringCollection();
				entityIDs = new StringCollection();
				propertyIDs = new StringCollection();
				propertyParameters = new StringCollection();
				strings = new StringCollection();
				// ■文字位置情報の作成
				StringConvert.DivStringFormat(this.StringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
				index = 0;
				found = false;
				// Finds the first segment whose link name matches the notification.
				if (0 < strings.Count)
				{
					do
					{
						linkName = linkNames[index];
						if (linkName != null && linkName == linkageName)
						{
							found = true;
							break;
						}
						index = index + 1;
					} while (index < strings.Count);
				}

				if (found)
				{
					// The matching segment is checked again. Only a change rebuilds the format and
					// records a backup.
					entityID = entityIDs[index];
					propertyID = propertyIDs[index];
					propertyParameter = propertyParameters[index];
					value = strings[index];
					// ■文字位置の情報を再取得
					if (SetChangeLinkageValue(ref linkName, ref entityID, ref propertyID, ref propertyParameter, ref value) == true)
					{
						linkNames[index] = linkName;
						entityIDs[index] = entityID;
						propertyIDs[index] = propertyID;
						propertyParameters[index] = propertyParameter;
						strings[index] = value;

						// ■逆復帰用の記憶
						Backup();
						// ■書式設定
						stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
						ValleLia.Drawing.Text.Setting setting = primitive.Setting;
						setting.String = StringConvert.JoinStringFormat(strings);
						primitive.Setting = setting;
					}
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// リンケージをしたエンティティが削除されたことへの通知を受けたことを知らせます。
		/// </summary>
		/// <param name="linkageName">リンケージ名</param>
		/// <param name="senderEntity">通知を送ったエンティティ</param>
		/// <param name="parameter1">パラメータ１</param>
		/// <param name="parameter2">パラメータ２</param>
		/// <returns>処理したかどうかがtrue、しなかったかどうかがfalse</returns>
		public override bool NotifyDeletedLinkage(string linkageName, ValleLia.Databases.DbEntity senderEntity, string parameter1, string parameter2)
		{
			// ■変数宣言
			int index;
			string linkName;
			StringCollection linkNames;
			StringCollection entityIDs;
			StringCollection propertyIDs;
			StringCollection propertyParameters;
			StringCollection strings;
			if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2) == true)
			{
				return true;
			}
			else if (linkageName.StartsWith("TextLink") == true)
			{
				// ■変数初期化
				linkNames = new StringCollection();
				entityIDs = new StringCollection();
				propertyIDs = new StringCollection();
				propertyParameters = new StringCollection();
				strings = new StringCollection();
				// ■文字位置情報の作成
				StringConvert.DivStringFormat(this.StringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
				// The segment for the deleted link loses its link, ID, property and parameter but
				// keeps its text, so the last value stays as plain text. The format is rebuilt and
				// a backup recorded even when no segment matched.
				index = 0;
				if (0 < linkNames.Count)
				{
					do
					{
						linkName = linkNames[index];
						if (linkName != null && linkName == linkageName)
						{
							linkNames[index] = null;
							entityIDs[index] = null;
							propertyIDs[index] = null;
							propertyParameters[index] = null;
							break;
						}
						index = index + 1;
					} while (index < linkNames.Count);
				}
				// ■逆復帰用の記憶
				Backup();
				// ■設定
				stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
				ValleLia.Drawing.Text.Setting setting = primitive.Setting;
				setting.String = StringConvert.JoinStringFormat(strings);
				primitive.Setting = setting;
				GC.KeepAlive(this);
				return true;
			}
			else if (linkageName == "Marker")
			{
				// ■逆復帰用の記憶
				Backup();
				// ■削除処理
				this.Delete();
				// When the Marker link is lost, the text records a backup, deletes itself and
				// reports the notice as handled.
				return true;
			}
			return false;
		}

		/// <summary>
		/// 描画するかどうかを取得設定します。
		/// </summary>
		public override bool IsDraw(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Drawing also requires IsVisible, so the text of a hidden marker is not drawn.
			if (base.IsDraw(drawingSurface) == false) return false;
			var ret = IsVisible ? true : false;
			return ret;
		}

		/// <summary>
		/// ドロー図形描画用の領域情報を取得します。
		/// </summary>
		public override System.Drawing.RectangleF GetDrawRange(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			var ret = primitive.GetDrawRange(drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ドロー図形を生成します。
		/// </summary>
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			var drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) return null;
			var plimitive = this.primitive;
			// Elevation text whose normal, mapped to the surface, has near-zero Z is seen edge-on.
			// In that case only a point at BasePoint is added to the draw entity.
			if (plimitive.TypeOfText == DrawingType.Elevation && null != drawingSurface)
			{
				var normal = plimitive.Normal;
				var matixForSuface = drawingSurface.TransformMatrix;
				// 投影した時に面が垂直になる場合には、文字を描画しない。
				normal.op_MultiplicationAssignment(matixForSuface);
				if (Calc.IsNearZero(normal.Z) == true)
				{
					// ダミーの点を使って描画する方法
					var dummyPoint = new ValleLia.Primitives.Point();
					var projectionPoint = this.BasePoint;
					dummyPoint.Location = projectionPoint;
					dummyPoint.AddDrawItemsToDummyPoint(drawEntity, drawingSurface);
					GC.KeepAlive(this);
					return drawEntity;
				}
			}

			ValleLia.Primitives.Text text;
			// Choosing the primitive: check mode uses a clone recoloured with the check colour,
			// framed external text uses the substituted primitive, and otherwise the text's own
			// primitive is used. Each may receive property-name placeholders when
			// IsAddedPropertyName holds.
			if (this.CheckMode == true)
			{
				if (IsAddedPropertyName(drawingSurface))
				{
					var prmtText = this.primitive;
					text = GetPrimitiveAddedPropertyName(prmtText, StringFormat);
				}
				else
				{
					text = primitive.Clone() as ValleLia.Primitives.Text;
				}
				if (text != null)
				{
					var color = GetDisplayCheckColor();
					text.SetPenColor(color);
				}
			}
			else if (IsFrameExternal)
			{
				string stringFormat = null;
				text = GetFrameExternalPrimitive(drawingSurface, ref stringFormat);

				if (IsAddedPropertyName(drawingSurface))
				{
					text = GetPrimitiveAddedPropertyName(text, stringFormat);
				}
			}
			else
			{
				if (IsAddedPropertyName(drawingSurface))
				{
					var thePrimitive = this.primitive;
					text = GetPrimitiveAddedPropertyName(thePrimitive, StringFormat);
				}
				else
				{
					text = primitive;
				}
			}

			// A null text adds nothing, but GdiItemIntoTextItem still runs on the draw entity.
			if (text != null)
			{
				text.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			drawEntity.GdiItemIntoTextItem();
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// スナップを作成します。
		/// </summary>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			var ret = new ValleLia.Drawing.SearchPoints();
			// Edge-on text gets no snaps. Only elevation normals are mapped through the surface;
			// flat normals are tested as stored.
			if (drawingSurface != null)
			{
				// 投影した時に面が垂直になる場合にはスナップを作成しない
				var textPrimitive = this.primitive;
				var normal = textPrimitive.Normal;
				if (textPrimitive.TypeOfText == DrawingType.Elevation)
				{
					var matrix = drawingSurface.TransformMatrix;
					normal.op_MultiplicationAssignment(matrix);
				}
				if (Calc.IsNearZero(normal.Z) == true)
				{
					GC.KeepAlive(this);
					return ret;
				}
			}

			// 引出し線の検出
			ValleLia.Math.PointArray offsets = primitive.GetLinePoints(drawingSurface);
			// Each leader point after the first becomes a tip snap and each segment an on-line
			// snap, both named by index starting at 1.
			int segmentIndex = 1;
			if (1 < offsets.Count)
			{
				do
				{
					var point = offsets[segmentIndex];
					ret.AddPoint(ValleLia.Tools.OSnapType.Tip, PrmName.get_PassPoints(segmentIndex), point, drawingSurface);
					var point1 = offsets[segmentIndex - 1];
					var point2 = offsets[segmentIndex];
					var line = new ValleLia.Math.Line(point2, point1);

					ret.AddOnLine(PrmName.get_OnLines(segmentIndex), line, drawingSurface);

					segmentIndex = segmentIndex + 1;
				} while (segmentIndex < offsets.Count);
			}
			// Then come the base point, the four corners, the four side midpoints, and the centre
			// taken as the midpoint of the diagonal from corner 0 to corner 2.
			var basePoint = BasePoint;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "BasePoint", basePoint, drawingSurface);

			// ■矩形位置の検出
			var edge = GetEdge(drawingSurface);
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "LeftBottomPoint", edge[0], drawingSurface);
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "RightBottomPoint", edge[1], drawingSurface);
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "RightTopPoint", edge[2], drawingSurface);
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "LeftTopPoint", edge[3], drawingSurface);
			var topPoint = (edge[2] + edge[3]) * 0.5;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "TopPoint", topPoint, drawingSurface);
			var bottomPoint = (edge[0] + edge[1]) * 0.5;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "BottomPoint", bottomPoint, drawingSurface);
			var leftPoint = (edge[0] + edge[3]) * 0.5;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "LeftPoint", leftPoint, drawingSurface);
			var rightPoint = (edge[1] + edge[2]) * 0.5;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "RightPoint", rightPoint, drawingSurface);
			var centerPoint = (edge[0] + edge[2]) * 0.5;
			ret.AddPoint(ValleLia.Tools.OSnapType.Tip, "CenterPoint", centerPoint, drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// トラッカーを作成します。
		/// </summary>
		public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			var ret = new ValleLia.Drawing.Trackers();
			if (drawingSurface != null)
			{
				// 投影した時に面が垂直になる場合にはトラッカーを作成しない
				var textPrimitive = this.primitive;
				var normal = textPrimitive.Normal;
				if (textPrimitive.TypeOfText == DrawingType.Elevation)
				{
					var matrix = drawingSurface.TransformMatrix;
					normal.op_MultiplicationAssignment(matrix);
				}
				if (Calc.IsNearZero(normal.Z) == true)
				{
					GC.KeepAlive(this);
					return ret;
				}
			}

			// 文字回転操作
			var edge = this.GetEdge(drawingSurface);
			var vector = Vector;
			var yVector = YVector;
			var normal2 = Normal;
			// Flat text has its vector, Y vector and normal multiplied by the surface's reverse
			// matrix before they are used for the grips.
			if (drawingSurface != null && TextType == DrawingType.Flat)
			{
				var matrix = drawingSurface.TransformReverseMatrix;
				vector.op_MultiplicationAssignment(matrix);

				matrix = drawingSurface.TransformReverseMatrix;
				yVector.op_MultiplicationAssignment(matrix);

				matrix = drawingSurface.TransformReverseMatrix;
				normal2.op_MultiplicationAssignment(matrix);
			}

			var point1 = BasePoint;
			ValleLia.Drawing.Tracker tracker = base.CreateRotateTracker(drawingSurface, point1, base.GetRotateTrackerAngle(normal2, vector, drawingSurface));
			ret.Add(tracker);

			if (HaveLine == true)
			{
				// 引出し線あり
				var bottomCenter = (edge[0] + edge[1]) * 0.5;
				var center = (edge[0] + edge[2]) * 0.5;
				var leftCenter = (edge[0] + edge[3]) * 0.5;
				var leftBottom = edge[0];
				var leftTop = edge[3];
				var rightCenter = (edge[1] + edge[2]) * 0.5;
				var rightBottom = edge[1];
				var rightTop = edge[2];
				var topCenter = (edge[2] + edge[3]) * 0.5;

				// 文字端合わせ位置による角度変更
				if (BaseAlignment == TextAlignment.LeftBottom)
				{
					// The angle grip sits on the side opposite the anchor and pivots on the
					// anchor, using -vector when the anchor is on the right. Other alignments
					// produce no angle grip.
					tracker = base.CreateModifyAngleTracker(drawingSurface, "RightBottomPoint", rightBottom, leftBottom, normal2, vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.RightBottom)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftBottomPoint", leftBottom, rightBottom, normal2, -vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.RightTop)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftTopPoint", leftTop, rightTop, normal2, -vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.LeftTop)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "RightTopPoint", rightTop, leftTop, normal2, vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.Left)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftBottomPoint", rightCenter, leftCenter, normal2, vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.Right)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "LeftBottomPoint", leftCenter, rightCenter, normal2, -vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.Bottom)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "RightBottomPoint", rightBottom, bottomCenter, normal2, vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.Top)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "RightTopPoint", rightTop, topCenter, normal2, vector, 0d);
				}
				else if (BaseAlignment == TextAlignment.Center)
				{
					tracker = base.CreateModifyAngleTracker(drawingSurface, "RightPoint", rightCenter, center, normal2, vector, 0d);
				}
				else
				{
					tracker = null;
				}
				ret.Add(tracker);

				ValleLia.Math.PointArray linePoints = primitive.GetLinePoints(drawingSurface);

				if (linePoints != null && linePoints.Count > 1)
				{
					// The text end of the leader is BasePoint plus Offset, with the auto scale and
					// the flat rotation reversed. ModifyPoint, AddPoint and DeletePoint rebuild it
					// the same way.
					var offset = this.Offset;
					if (this.AutoResizeOfOffset)
					{
						offset.op_DivisionAssignment(drawingSurface.TransformScale);
					}
					if (TextType == DrawingType.Flat)
					{
						var reverseMatrix = drawingSurface.TransformReverseMatrix;
						offset.op_MultiplicationAssignment(reverseMatrix);
					}
					var basePoint = this.BasePoint + offset;

					// A 24-unit vector is rotated to the direction of the first leader segment on
					// the surface, rounded, and used as the grip's screen offset. Example: a
					// segment pointing along +Y gives a width of 0 and a height of -24.
					var drawingUnitPoint = new ValleLia.Math.Point(24, 0, 0);
					var matrix = drawingSurface.TransformMatrix;
					var secondLinePoint = linePoints[1];
					var direction = (linePoints[0] - secondLinePoint) * matrix;
					var angle1 = direction.AngleXY();
					drawingUnitPoint.RotateZ(angle1);
					drawingUnitPoint.Round(0);

					// A two-point leader pairs the first point with the text end. Longer leaders
					// pair it with its neighbouring point instead.
					if (linePoints.Count == 2)
					{
						var lineBtm = linePoints[0];
						tracker = base.CreateModifyOffsetTracker(drawingSurface, "BasePoint", lineBtm, basePoint);
					}
					else
					{
						var firstPoint = linePoints[1];
						var secondPoint = linePoints[0];
						tracker = base.CreateModifyOffsetTracker(drawingSurface, "BasePoint", secondPoint, firstPoint);
					}
					if (null != tracker)
					{
						tracker.Mode = ValleLia.Drawing.TrackerMode.Modify;
						tracker.Type = ValleLia.Drawing.TrackerType.Related;
						tracker.Offset.Width = (int)drawingUnitPoint.X;
						tracker.Offset.Height = (int)(-drawingUnitPoint.Y);
						ret.Add(tracker);
					}

					// For two points, the BasePointA grip pairs the text end with the first point.
					// For longer leaders, its command also carries |AddBasePoint| and the
					// second-to-last point.
					if (linePoints.Count == 2)
					{
						var secondPoint = linePoints[linePoints.Count - 2];
						tracker = base.CreateModifyOffsetTracker(drawingSurface, "BasePointA", basePoint, secondPoint);
						if (tracker != null)
						{
							tracker.Mode = ValleLia.Drawing.TrackerMode.Modify;
							ret.Add(tracker);
						}
					}
					else
					{
						tracker = base.CreateModifyOffsetTracker(drawingSurface, "BasePointA", basePoint, basePoint);
						if (tracker != null)
						{
							var point = linePoints[linePoints.Count - 2];
							var str = "|AddBasePoint|";
							var string_0 = tracker.Command;
							tracker.Command = string_0 + (str + point.ToString());
							tracker.Mode = ValleLia.Drawing.TrackerMode.Modify;
							ret.Add(tracker);
						}
					}

					// For each segment there is a midpoint grip; for each inner point there is
					// also a pass-point grip, marked Related.
					var index = 1;
					if (1 < linePoints.Count)
					{
						do
						{
							var firstPoint = linePoints[index];
							var lastPoint = linePoints[index - 1];
							var line1 = new ValleLia.Math.Line(lastPoint, firstPoint);
							var middle = line1.Middle;

							tracker = base.CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassCenterPoints(index), middle, middle);
							if (tracker != null)
							{
								tracker.Mode = ValleLia.Drawing.TrackerMode.Modify;
								tracker.ClientColorNo = ValleLia.Tools.SystemColorNo.GripColorEnd;
								ret.Add(tracker);
							}
							if (index < linePoints.Count - 1)
							{
								var lastPoint1 = linePoints[index - 1];
								var firstPoint1 = linePoints[index];
								tracker = base.CreateModifyOffsetTracker(drawingSurface, PrmName.get_PassPoints(index), firstPoint1, lastPoint1);
								if (tracker != null)
								{
									tracker.Type = ValleLia.Drawing.TrackerType.Related;
									ret.Add(tracker);
								}
							}
							index = index + 1;
						} while (index < linePoints.Count);
					}

					// Insert-mode grips follow: delete at the base point, add at the base point
					// with |false| and the first point in the command, then add at each segment
					// midpoint and delete at each inner point.
					var firstPoint0 = linePoints[0];
					var lastPoint2 = linePoints[0];
					tracker = base.CreateDeletePointTracker(drawingSurface, "BasePoint", lastPoint2, firstPoint0);
					if (tracker != null)
					{
						tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
						ret.Add(tracker);
					}
					var firstPoint2 = linePoints[0];
					var lastPoint3 = linePoints[0];

					tracker = base.CreateAddPointTracker(drawingSurface, "BasePoint", lastPoint3, firstPoint2);
					if (tracker != null)
					{
						tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
						var point = linePoints[0];
						var str = "|false|";
						var string_0 = tracker.Command;
						tracker.Command = string_0 + (str + point.ToString());

						tracker.Offset.Width = (int)drawingUnitPoint.X;
						tracker.Offset.Height = (int)(-drawingUnitPoint.Y);
						ret.Add(tracker);
					}

					var index1 = 1;
					if (1 < linePoints.Count)
					{
						do
						{
							var firstPoint = linePoints[index1];
							var lastPoint = linePoints[index1 - 1];
							var line1 = new ValleLia.Math.Line(lastPoint, firstPoint);

							var firstPoint1 = linePoints[index1 - 1];
							var position = line1.Middle;
							tracker = base.CreateAddPointTracker(drawingSurface, PrmName.get_PassCenterPoints(index1), position, firstPoint1);
							if (tracker != null)
							{
								tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
								ret.Add(tracker);
							}

							if (index1 < linePoints.Count - 1)
							{
								var lastPoint1 = linePoints[index1];
								var firstPoint3 = linePoints[index1];

								tracker = base.CreateDeletePointTracker(drawingSurface, PrmName.get_PassPoints(index1), firstPoint3, lastPoint1);
								if (tracker != null)
								{
									tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
									ret.Add(tracker);
								}
							}

							index1 = index1 + 1;
						} while (index1 < linePoints.Count);
					}
				}
			}
			else
			{
				// 引出し線なし
				var basePoint = BasePoint;
				// Without a leader, a single add-point grip at BasePoint is offered. Its screen
				// offset points halfway between -vector and yVector.
				var basePoint2 = BasePoint;
				tracker = base.CreateAddPointTracker(drawingSurface, "BasePoint", basePoint2, basePoint);
				if (tracker != null)
				{
					tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;

					var offset = BasePoint;
					var str = "|false|";
					var string_0 = tracker.Command;
					tracker.Command = string_0 + (str + offset.ToString());
					var point2 = (-vector + yVector) / 2;
					var rotateTrackerAngle = base.GetRotateTrackerAngle(normal2, point2, drawingSurface);

					var point3 = new ValleLia.Math.Point(24, 0, 0);
					point3.RotateZ(rotateTrackerAngle);
					point3.Round(0);
					tracker.Offset.Width = (int)point3.X;
					tracker.Offset.Height = (int)(-point3.Y);

					ret.Add(tracker);
				}
			}

			// Four axis grips sit at the side midpoints and drag along yVector, -vector, -yVector
			// and vector. ModifyOnAxis handles them by their names.
			var axisPoint = (edge[2] + edge[3]) * 0.5;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "TopPoint", axisPoint, axisPoint, yVector);
			if (tracker != null)
			{
				tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
			}
			ret.Add(tracker);

			axisPoint = (edge[3] + edge[0]) * 0.5;
			var vector5 = vector * -1d;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", axisPoint, axisPoint, vector5);
			if (tracker != null)
			{
				tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
			}
			ret.Add(tracker);

			axisPoint = (edge[0] + edge[1]) * 0.5;
			var vector6 = yVector * -1d;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPoint", axisPoint, axisPoint, vector6);
			if (tracker != null)
			{
				tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
			}
			ret.Add(tracker);

			axisPoint = (edge[1] + edge[2]) * 0.5;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "RightPoint", axisPoint, axisPoint, vector);
			if (tracker != null)
			{
				tracker.Mode = ValleLia.Drawing.TrackerMode.Insert;
			}
			ret.Add(tracker);

			var movePoint = BasePoint;
			tracker = base.CreateMoveTextTracker(drawingSurface, movePoint, HaveLine);
			ret.Add(tracker);

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 隠線エンティティを作成します。
		/// </summary>
		public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
		{
			// Text produces no hidden-line entity.
			return null;
		}

		/// <summary>
		/// シェーディングで描画するかどうかを取得します。
		/// </summary>
		public override bool IsShading(ValleLia.Drawing.Viewport viewport)
		{
			if (base.IsShading(viewport) == false) return false;
			var ret = IsVisible ? true : false;
			return ret;
		}

		/// <summary>
		/// シェーディングエンティティを作成します。
		/// </summary>
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			var shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) return null;

			// Check mode shades a clone recoloured with SetCGColor; otherwise the primitive itself
			// is shaded.
			if (CheckMode == true)
			{
				var text = primitive.Clone();
				var color = GetDisplayCheckColor();
				text.SetCGColor(color);
				text.AddShadingItemsToShadingEntity(shadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ValleLia.Tools.ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}

		/// <summary>
		/// 外形の包含矩形情報を取得します。
		/// </summary>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			var ret = primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 当たり判定専用の大きさの包含矩形を取得します。
		/// </summary>
		public override ValleLia.Math.Box GetAlignmentBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// The hit-test box passes the surface to the primitive, while GetBoundingBox above
			// does not.
			var ret = primitive.GetBoundingBox(drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// ビューポートに表示されるかどうかを取得します。
		/// </summary>
		public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
		{
			// Marker shapes always count as inside. Other text is tested by BasePoint alone, not
			// by its extent.
			if (this.IsMarkerShape == true) return true;

			var ret = clipBox.Intersects(BasePoint);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 図形が枠の外にあるかどうかを取得します。
		/// </summary>
		/// <returns>外側ならTrue、そうでないならFalseを返却</returns>
		public override bool IsMarginClip(ValleLia.Drawing.Viewport viewport)
		{
			// マーカー図形は枠外として扱わない
			if (this.IsMarkerShape == true) return false;
			return base.IsMarginClip(viewport);
		}

		/// <summary>
		/// 切断領域を作成します。
		/// </summary>
		public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(ValleLia.Drawing.IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
		{
			// 背景が無い場合は切断領域を作成しない
			if (!this.Background)
			{
				return null;
			}

			var cuttingSpacesForExport2D = new CuttingSpacesForExport2D();
			var edges = this.GetEdge(drawingSurface);

			var points = new ValleLia.Math.PointArray();

			if (0 < edges.Length)
			{
				var i = 0;
				do
				{
					// Each edge corner is shifted by the external base point. With a surface, it
					// is then rotated, scaled and translated, in the same order the paper
					// conversion uses.
					var originalPoint = edges[i] + export2DSettings.ExternalBasePoint;
					if (drawingSurface != null)
					{
						var matrix = drawingSurface.TransformMatrix;
						originalPoint.op_MultiplicationAssignment(matrix);
						originalPoint.op_MultiplicationAssignment(drawingSurface.TransformScale);
						var translationPoint = drawingSurface.TransformOffset;
						originalPoint.op_AdditionAssignment(translationPoint);
					}
					points.Add(originalPoint);
					i = i + 1;
				} while (i < edges.Length);
			}

			cuttingSpacesForExport2D.Add(points);
			GC.KeepAlive(this);
			return cuttingSpacesForExport2D;
		}

		/// <summary>
		/// 重なっているエンティティと形状が一致するかどうかを取得します。
		/// </summary>
		public override bool IsNearShapeForOverlapEntity(ValleLia.Databases.DbEntity dbEntity)
		{
			// Returns false at the first difference. Floating values are compared with
			// Calc.IsNearValue and points with IsNear. StandardScale is compared only outside
			// paper scale mode, DecorationSize only with a decoration, arrow sizes only with an
			// arrow type, and leader counts only with a leader.
			var text = dbEntity as Text;
			if (text == null) return false;

			if (EntityType != text.EntityType)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (ViewportName != text.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}

			var point = Vector;
			if (!point.IsNear(text.Vector))
			{
				GC.KeepAlive(this);
				return false;
			}
			var normal = Normal;
			if (!normal.IsNear(text.Normal))
			{
				GC.KeepAlive(this);
				return false;
			}
			var yVector = YVector;
			if (!yVector.IsNear(text.YVector))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (PaperModel != text.PaperModel)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (String != text.String)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (BaseAlignment != text.BaseAlignment)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (AutoResizeOfOffset != text.AutoResizeOfOffset)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (TextType != text.TextType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (ScaleModePaper != text.ScaleModePaper)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!ScaleModePaper && !Calc.IsNearValue(StandardScale, text.StandardScale))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Lateral != text.Lateral)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Placement != text.Placement)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (FontName != text.FontName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Italic != text.Italic)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Bold != text.Bold)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(Size, text.Size))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(FontRatio, text.FontRatio))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(CharVacancy, text.CharVacancy))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(LineVacancy, text.LineVacancy))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(HorizontalMargin, text.HorizontalMargin))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(VerticalMargin, text.VerticalMargin))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(Angle, text.Angle))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Decoration != text.Decoration)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Decoration != ValleLia.Primitives.Text.DecorationType.None &&
				!Calc.IsNearValue(DecorationSize, text.DecorationSize))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (Background != text.Background)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (HaveLine != text.HaveLine)
			{
				GC.KeepAlive(this);
				return false;
			}

			var point2 = BasePoint;
			var basePoint2 = text.BasePoint;
			// External entities are compared by their base point plus their external base point.
			if (this.IsExternal)
			{
				var basePoint = ExternalBasePoint;
				point2.op_AdditionAssignment(basePoint);
			}
			if (text.IsExternal)
			{
				var basePoint = text.ExternalBasePoint;
				basePoint2.op_AdditionAssignment(basePoint);
			}
			if (!point2.IsNear(basePoint2))
			{
				GC.KeepAlive(this);
				return false;
			}


			if (HaveLine == true)
			{
				if (HaveLineCount != text.HaveLineCount)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			if (ArrowType != text.ArrowType)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (ArrowType != ValleLia.Drawing.EdgeMark.Type.None)
			{
				if (!Calc.IsNearValue(ArrowL, text.ArrowL))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (!Calc.IsNearValue(ArrowW, text.ArrowW))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (!Calc.IsNearValue(ArrowD, text.ArrowD))
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}
		#endregion

		#region ◇サブルーチン
		/// <summary>
		/// 外部部品プロパティを持つエンティティへのテキストリンクを解除します。
		/// </summary>
		public void ConvertEntityLinkedExternalPropertyTo2023()
		{
			if (this.HasLinkText() == false)
			{
				GC.KeepAlive(this);
				return;
			}

			// Links to PartsEntity targets that have external parts properties become plain text.
			// All components, changed or not, are joined again in order and passed to StringFormat
			// only when something changed.
			bool replaceDone = false;
			var formatComponents = new List<StringConvert.FormatComponent>();
			foreach (var format in StringConvert.DivStringFormat(this.StringFormat))
			{
				if (format.LinkName != null)
				{
					var id = StringConvert.ToUInt32(format.EntityID);
					var entityBase = this.FindEntity(id) as PartsEntity;
					if (entityBase != null
						&& entityBase.HasExternalPartsProperty() == true)
					{
						// ■テキストリンク状態解除
						format.LinkName = null;
						replaceDone = true;
					}
				}
				formatComponents.Add(format);
			}
			if (replaceDone == true)
			{
				this.StringFormat = StringConvert.JoinStringFormat(formatComponents);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 移動を行います。
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■移動
			primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 回転を行います。
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■変数宣言
			ValleLia.Math.Matrix matrix;
			Math.Point point;
			Math.Point point1;
			Math.Point point4;
			// ■原点へ移して計算
			point4 = -arg.BasePoint;
			// Rotation works about the origin: the primitive is moved by -BasePoint, rotated, and
			// moved back at the end.
			primitive.Move(point4);

			// With TextLock, the vector and normal before rotation are captured in a plane frame.
			// TextLockRotate then flips the text if its facing or reading direction reversed.
			if (arg.TextLock)
			{
				// ■文字固定。回転ベクトルと垂直平面に座標系を変換してから
				// 移動したい回転を行い、最後に元の面に戻す。

				matrix = new ValleLia.Math.Matrix();
				point = new Math.Point();
				point1 = new Math.Point();


				// Flat text on a surface rotates in the surface frame through RotateFlatPrimitive,
				// and elevation text rotates the primitive directly. A preset TextLockMatrix makes
				// the before-vectors the plain X and Z axes.
				if (TextType == DrawingType.Flat && OwnerDrawingSurface != null)
				{
					// 文字タイプが平面図の場合
					//ベクトルを座標変換
					matrix = ValleLia.Math.Matrix.ToPlane(Normal, Vector);
					point = Vector * matrix;
					point1 = Normal * matrix;

					RotateFlatPrimitive(arg);
				}
				else
				{
					// 文字タイプが立面図である場合
					if (arg.EnabledTextLockMatrix == true)
					{
						// 先に文字固定の行列が設定されている場合
						matrix = arg.TextLockMatrix;
						point = Math.Point.XVector;
						point1 = Math.Point.ZVector;
					}
					else
					{
						// 通常の計算
						matrix = ValleLia.Math.Matrix.ToPlane(arg.TextNormal, arg.TextVector);
						point = Vector * matrix;
						point1 = Normal * matrix;
					}
					primitive.Rotate(arg.RotateMatrix);
				}

				TextLockRotate(matrix, point, point1, false);
			}
			else
			{
				if (TextType == DrawingType.Flat && OwnerDrawingSurface != null)
				{
					// 文字を固定しない回転
					// 文字タイプが平面図である場合
					RotateFlatPrimitive(arg);
				}
				else
				{
					// 文字タイプが立面図である場合
					primitive.Rotate(arg.RotateMatrix);
				}
			}

			// ■元の場所に戻す
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 平面図の文字を描画面の座標系で回転します。
		/// </summary>
		private void RotateFlatPrimitive(RotateArg arg)
		{
			ValleLia.Math.Matrix matrix;

			// Offsets, normal and vector are taken out of the surface frame, rotated and put back,
			// with the primitive rotation in between.
			matrix = OwnerDrawingSurface.TransformReverseMatrix;
			primitive.TransformOffsets(matrix);

			matrix = OwnerDrawingSurface.TransformReverseMatrix;
			primitive.Normal.op_MultiplicationAssignment(matrix);

			matrix = OwnerDrawingSurface.TransformReverseMatrix;
			primitive.Vector.op_MultiplicationAssignment(matrix);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Normal.op_MultiplicationAssignment(arg.RotateMatrix);
			primitive.Vector.op_MultiplicationAssignment(arg.RotateMatrix);

			matrix = OwnerDrawingSurface.TransformMatrix;
			primitive.TransformOffsets(matrix);

			matrix = OwnerDrawingSurface.TransformMatrix;
			primitive.Normal.op_MultiplicationAssignment(matrix);

			matrix = OwnerDrawingSurface.TransformMatrix;
			primitive.Vector.op_MultiplicationAssignment(matrix);
			// When Normal.IsNearXY is false, the normal is set to +Z or −Z by the sign of its Z.
			// The vector is then flattened into XY and normalised, or set to X when IsNearXY holds
			// for it.
			if (primitive.Normal.IsNearXY() == false)
			{
				if (primitive.Normal.Z >= 0)
				{
					primitive.Normal = Math.Point.ZVector;
				}
				else
				{
					primitive.Normal = (-Math.Point.ZVector);
				}
				if (primitive.Vector.IsNearXY() == true)
				{
					primitive.Vector = Math.Point.XVector;
				}
				else
				{
					Math.Point vector = primitive.Vector;
					vector.Z = 0;
					var unitVec = vector.UnitVector();
					primitive.Vector = unitVec;
				}
			}
		}

		/// <summary>
		/// 拡大縮小を行います。
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■変数宣言
			ValleLia.Math.Point moveVector;
			// ■原点へ移して拡大縮小
			moveVector = -arg.BasePoint;
			primitive.Move(moveVector);

			// Scaling happens about arg.BasePoint, which is first moved to the origin and then
			// moved back.
			primitive.Scale(arg.Scale);

			// ■元の場所に戻す
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 反転を行います。
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			// ■元に戻せる状態に記憶
			Backup();

			// ■変数宣言
			Math.Point point;
			Math.Point point1;
			Math.Point point2;
			ValleLia.Math.Matrix matrix;
			Math.Point point3;
			Math.Point point4;

			// ■原点に座標の移動
			point4 = -arg.BasePoint;
			primitive.Move(point4);

			// Flat text is mirrored and then gets its normal rebuilt as the cross product of the
			// mirrored vector and the mirrored Y vector. Elevation text is mirrored directly. With
			// TextLock, TextLockRotate runs afterwards with the identity matrix and isReverse set
			// to true.
			if (arg.TextLock)
			{
				// 図形を固定
				matrix = ValleLia.Math.Matrix.Identity;

				point2 = Vector;
				point1 = Normal;

				if (TextType == DrawingType.Flat) // 立面図以外
				{
					primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);


					point = primitive.YVector;

					primitive.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

					point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

					point3 = Math.Point.Cross(primitive.Vector, point);

					primitive.Normal = point3;
				}
				else
				{
					primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}

				TextLockRotate(matrix, point2, point1, true);
			}
			else
			{
				if (TextType == DrawingType.Flat) // 立面図以外
				{
					primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

					point = primitive.YVector;

					primitive.Vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

					point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

					point2 = Math.Point.Cross(primitive.Vector, point);

					primitive.Normal = point2;
				}
				else
				{
					primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
			}

			// ■元の場所にオフセット
			primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図形列を生成し返却します。
		/// </summary>
		public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
		{
			ValleLia.Primitives.PrimitiveList primitiveList = new ValleLia.Primitives.PrimitiveList();
			// The list holds one clone of the primitive, which GetExportPrimitives iterates over.
			primitiveList.Add(primitive.Clone());
			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>
		/// DXF/SVG等の出力対象の図形を取得します。
		/// </summary>
		public override ValleLia.Primitives.ExportPrimitives GetExportPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			var export = base.CreateBasicExportPrimitives(drawingSurface);
			// ■値の確認
			if (export == null) return null;
			// ■変数宣言
			System.Drawing.Color nextColor = new System.Drawing.Color();
			ValleLia.Primitives.Primitive checkPrimitive;
			ValleLia.Primitives.Text frameText;

			if (CheckMode == true)
			{
				// With zone properties on, the check colour is taken at CheckModePoint.
				if (this.EnableZoneProperty)
				{
					var point = CheckModePoint;
					nextColor = GetDisplayCheckColor(point);
				}
				else
				{
					nextColor = GetDisplayCheckColor();
				}
			}

			foreach (var thePrimitive in CreatePrimitiveList())
			{
				if (CheckMode == true)
				{
					checkPrimitive = thePrimitive.Clone();
					checkPrimitive.SetPenColor(nextColor);
					export.Add(checkPrimitive);
				}
				else
				{
					// Framed external text exports its substituted primitive instead of the clone,
					// and only when that primitive's string is not empty.
					if (this.IsFrameExternal)
					{
						frameText = GetFrameExternalPrimitive(drawingSurface);
						var setting = frameText.Setting;
						if (!string.IsNullOrEmpty(setting.String))
						{
							export.Add(frameText);
						}
					}
					else
					{
						export.Add(thePrimitive);
					}
				}
			}
			GC.KeepAlive(this);
			return export;
		}

		/// <summary>
		/// 座標を指定軸、指定量だけ座標を変更します。
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■変数宣言
			ValleLia.Drawing.IDrawingSurface drawingSurface;
			ValleLia.Math.Matrix matrix;
			double length;
			double value;
			ValleLia.Math.Point adOffset;
			ValleLia.Math.Point offset;
			ValleLia.Math.Point xVector;
			ValleLia.Math.Point yVector;
			ValleLia.Math.Point[] edge;

			drawingSurface = OwnerDrawingSurface;
			edge = GetEdge(drawingSurface);
			xVector = Vector;
			yVector = YVector;
			if (drawingSurface != null && TextType == DrawingType.Flat)
			{
				// 文字タイプが平面図の場合の座標変換
				matrix = drawingSurface.TransformReverseMatrix;
				xVector.op_MultiplicationAssignment(matrix);

				matrix = drawingSurface.TransformReverseMatrix;
				yVector.op_MultiplicationAssignment(matrix);
			}

			adOffset = new ValleLia.Math.Point();

			// Height change: length is the right side (edge 1 to 2), and value is the new size
			// from Calc.GetAboveMinimumValue, doubled when the drag starts from the centre. The
			// primitive scales its height by value / length.
			if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
			{
				// ■高さの変更
				length = (edge[1] - edge[2]).Length();
				if (arg.basePointIsCenter)
				{
					value = Calc.GetAboveMinimumValue(false, length, arg.Value * 2);
				}
				else
				{
					value = Calc.GetAboveMinimumValue(false, length, arg.Value);
				}

				primitive.ScaleY(value / length);
				// The anchor decides the shift. Top anchors move up by the growth when the top
				// grip is dragged, bottom anchors move down when the bottom grip is, and middle
				// anchors move half each way; centre drags use half. Example: height 10 to 14 with
				// LeftBottom and BottomPoint shifts by −4 along yVector.
				if (BaseAlignment == TextAlignment.LeftTop ||
					BaseAlignment == TextAlignment.Top ||
					BaseAlignment == TextAlignment.RightTop)
				{
					if (arg.basePointIsCenter)
					{
						adOffset = yVector * (value - length) * 0.5;
					}
					else if (arg.Name == "TopPoint")
					{
						adOffset = yVector * (value - length);
					}
				}
				else if (BaseAlignment == TextAlignment.LeftBottom ||
				   BaseAlignment == TextAlignment.Bottom ||
				   BaseAlignment == TextAlignment.RightBottom)
				{
					if (arg.basePointIsCenter)
					{
						adOffset = yVector * (value - length) * (-0.5);
					}
					else if (arg.Name == "BottomPoint")
					{
						adOffset = yVector * (value - length) * (-1);
					}
				}
				else
				{
					if (!arg.basePointIsCenter)
					{
						if (arg.Name == "TopPoint")
						{
							adOffset = yVector * (value - length) * 0.5;
						}
						else
						{
							adOffset = yVector * (value - length) * (-0.5);
						}
					}
				}
			}
			else if (arg.Name == "LeftPoint" || arg.Name == "RightPoint")
			{
				// ■横幅の変更
				length = (edge[0] - edge[1]).Length();
				// Width change mirrors the height case, using the bottom side (edge 0 to 1),
				// xVector and the left and right anchors.
				if (arg.basePointIsCenter)
				{
					value = Calc.GetAboveMinimumValue(false, length, arg.Value * 2);
				}
				else
				{
					value = Calc.GetAboveMinimumValue(false, length, arg.Value);
				}

				primitive.ScaleX(value / length);
				if (BaseAlignment == TextAlignment.LeftTop ||
					BaseAlignment == TextAlignment.Left ||
					BaseAlignment == TextAlignment.LeftBottom)
				{
					if (arg.basePointIsCenter)
					{
						adOffset = xVector * (value - length) * (-0.5);
					}
					else if (arg.Name == "LeftPoint")
					{
						adOffset = xVector * (value - length) * (-1);
					}
				}
				else if (BaseAlignment == TextAlignment.RightTop ||
						 BaseAlignment == TextAlignment.Right ||
						 BaseAlignment == TextAlignment.RightBottom)
				{
					if (arg.basePointIsCenter)
					{
						adOffset = xVector * (value - length) * 0.5;
					}
					else if (arg.Name == "RightPoint")
					{
						adOffset = xVector * (value - length);
					}
				}
				else
				{
					if (!arg.basePointIsCenter)
					{
						if (arg.Name == "LeftPoint")
						{
							adOffset = xVector * (value - length) * (-0.5);
						}
						else
						{
							adOffset = xVector * (value - length) * 0.5;
						}
					}
				}
			}

			// ■OffSetの自動拡大
			if (HaveLine == true)
			{
				// With a leader, the shift is added to the offset (scaled by the surface and
				// rotated for flat text), and the base point stays. Without a leader, the whole
				// text moves.
				if (drawingSurface != null && AutoResizeOfOffset == true)
				{
					adOffset.op_MultiplicationAssignment(drawingSurface.TransformScale);
				}
				if (TextType == DrawingType.Flat)
				{
					matrix = drawingSurface.TransformMatrix;
					adOffset.op_MultiplicationAssignment(matrix);
				}
				offset = primitive.Offset + adOffset;

				primitive.SetOffset(offset);
			}
			else
			{
				primitive.Move(adOffset);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定した座標をベクトル分移動して変更します。
		/// </summary>
		public virtual void ModifyPoint(ModifyPointArg arg)
		{
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;
			var theOffsets = primitive.GetLinePoints(drawingSurface);

			// Runs only for text with a leader and line points. IsModified stays true throughout
			// ChangeOffsets.
			if (theOffsets != null && theOffsets.Count != 0 && HaveLine == true)
			{
				// ■逆復帰用の記憶
				Backup();
				IsModified = true;

				var moveVector = arg.Vector;

				// The last line point is replaced by BasePoint plus the unscaled, unrotated
				// Offset, giving the text end in world coordinates.
				var offset = Offset;
				if (AutoResizeOfOffset == true) offset.op_DivisionAssignment(drawingSurface.TransformScale);

				if (TextType == DrawingType.Flat)
				{
					var matrix = drawingSurface.TransformReverseMatrix;
					offset.op_MultiplicationAssignment(matrix);
				}

				Math.Point orgPoint = BasePoint + offset;
				theOffsets[theOffsets.Count - 1] = orgPoint;

				var command = StringConvert.GetParameterName(arg.Name);
				// BasePoint: the first point becomes the second point plus the move vector.
				if (command == "BasePoint")
				{
					var basePoint = theOffsets[1] + moveVector;
					theOffsets[0] = basePoint;
				}
				else if (command == "BasePointA")
				{
					// BasePointA with more than two points and a non-zero index moves the text end
					// by the full vector and its neighbour only by the part across the last
					// segment, so that segment keeps its direction on the surface. Otherwise the
					// end becomes the second-to-last point plus the vector.
					int count = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
					if (theOffsets.Count != 2 && count != 0)
					{
						Math.Point aPoint = theOffsets[theOffsets.Count - 2];
						Math.Point vector = theOffsets[theOffsets.Count - 1] - aPoint;
						ValleLia.Math.Matrix transform = drawingSurface.TransformMatrix;
						vector.op_MultiplicationAssignment(transform);
						vector = vector.UnitVectorXY();
						ValleLia.Math.Matrix inverse = drawingSurface.TransformReverseMatrix;
						Math.Point normalVec = Math.Point.ZVector;
						Math.Point position = Math.Point.Cross(vector, normalVec) * inverse;
						int index = theOffsets.Count - 1;
						Math.Point point = theOffsets[index] + moveVector;
						theOffsets[index] = point;
						int prevIndex = theOffsets.Count - 2;
						Math.Point d = position * moveVector.ComponentsOfVector(position);
						Math.Point point3 = theOffsets[prevIndex] + d;
						theOffsets[prevIndex] = point3;
					}
					else
					{
						Math.Point endPoint = theOffsets[theOffsets.Count - 2] + moveVector;
						theOffsets[theOffsets.Count - 1] = endPoint;
					}

				}
				else if (command == "PassPoint")
				{
					// PassPoint: the point becomes the previous point plus the move vector.
					// Example: previous (0,0), point (5,0) and vector (3,4) give (3,4).
					int passIndex = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
					if (passIndex >= 1 && passIndex < theOffsets.Count)
					{
						Math.Point point4 = theOffsets[passIndex - 1];
						Math.Point point5 = theOffsets[passIndex] - point4;
						Math.Point point6 = moveVector - point5;
						Math.Point point7 = theOffsets[passIndex] + point6;
						theOffsets[passIndex] = point7;
					}
				}
				else if (command == "PassCenterPoint")
				{
					// PassCenterPoint moves both ends of a segment, then slides each end along its
					// neighbouring segment to where the moved segment's line crosses it, whenever
					// GetCrossPoint finds a crossing.
					int segmentIndex = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
					if (segmentIndex < theOffsets.Count && segmentIndex > 0)
					{
						Math.Point point8 = theOffsets[segmentIndex];
						int prevIndex2 = segmentIndex - 1;
						Math.Point point3 = theOffsets[prevIndex2];
						Math.Point point9 = theOffsets[segmentIndex] + moveVector;
						theOffsets[segmentIndex] = point9;
						Math.Point point10 = theOffsets[prevIndex2] + moveVector;
						theOffsets[prevIndex2] = point10;
						Math.Point point11 = theOffsets[segmentIndex];
						Math.Point point12 = theOffsets[prevIndex2];
						ValleLia.Math.Line line = new ValleLia.Math.Line(point12, point11);
						if (segmentIndex > 1)
						{
							Math.Point point13 = theOffsets[segmentIndex - 2];
							ValleLia.Math.Line line3 = new ValleLia.Math.Line();
							if (line.GetCrossPoint(point13, point3, ref line3))
							{
								theOffsets[prevIndex2] = line3.S;
							}
						}
						if (segmentIndex < theOffsets.Count - 1)
						{
							ValleLia.Math.Line line2 = new ValleLia.Math.Line();
							Math.Point point14 = theOffsets[segmentIndex + 1];
							if (line.GetCrossPoint(point8, point14, ref line2))
							{
								theOffsets[segmentIndex] = line2.S;
							}
						}
					}
				}
				ChangeOffsets(theOffsets);
				IsModified = false;
			}
		}

		/// <summary>
		/// 角度を指定量だけ変更します。
		/// </summary>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■変数宣言
			double angle = arg.Angle;
			// Adds to Angle. The Angle setter records its own backup and, for leader text, runs
			// ChangeOffsets again.
			Angle += angle;
		}

		/// <summary>
		/// クリップボードへコピーする情報を取得します。
		/// </summary>
		public virtual bool GetCopyToClipboard(CopyToClipboardArg arg)
		{
			// Copies the displayed string, not the format.
			arg.Text = String;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 点を追加します。
		/// </summary>
		public virtual void AddPoint(AddPointArg arg)
		{
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;
			var offsets = primitive.GetLinePoints(drawingSurface);

			// Requires line points. HaveLine is forced on, and the last point is replaced by the
			// text end in world coordinates, as in ModifyPoint.
			if (offsets != null && offsets.Count != 0)
			{
				// ■逆復帰用の記憶
				Backup();
				// ■配列に挿入
				IsModified = true;
				HaveLine = true;

				{
					var offset = Offset;

					if (AutoResizeOfOffset == true) offset.op_DivisionAssignment(drawingSurface.TransformScale);

					if (TextType == DrawingType.Flat)
					{
						var matrix = drawingSurface.TransformReverseMatrix;
						offset.op_MultiplicationAssignment(matrix);
					}

					var orgPoint = BasePoint + offset;
					offsets[offsets.Count - 1] = orgPoint;
				}


				var parameterName = StringConvert.GetParameterName(arg.Name);
				// BasePoint puts the new point in front. PassCenterPoint inserts it at the segment
				// index; for example, index 1 places it between points 0 and 1.
				if (parameterName == "BasePoint")
				{
					offsets.Insert(0, arg.Point);
				}
				else if (parameterName == "PassCenterPoint")
				{
					var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
					if (index < offsets.Count)
					{
						offsets.Insert(index, arg.Point);
					}
				}

				ChangeOffsets(offsets);
				IsModified = false;
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 指定点を削除します。
		/// </summary>
		public virtual void DeletePoint(DeletePointArg arg)
		{
			ValleLia.Math.PointArray theOffsets;
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;

			theOffsets = primitive.GetLinePoints(drawingSurface);
			if (theOffsets != null && theOffsets.Count != 0 && HaveLine == true)
			{
				// ■逆復帰用の記憶
				Backup();
				// ■配列情報振り直し
				IsModified = true;

				{
					var offset = Offset;

					if (AutoResizeOfOffset) offset.op_DivisionAssignment(drawingSurface.TransformScale);

					if (TextType == DrawingType.Flat)
					{
						var matrix = drawingSurface.TransformReverseMatrix;
						offset.op_MultiplicationAssignment(matrix);
					}

					var newlyOrigin = BasePoint + offset;
					theOffsets[theOffsets.Count - 1] = newlyOrigin;
				}

				var parameterName = StringConvert.GetParameterName(arg.Name);
				// BasePoint removes the first point and PassPoint removes the point at its index.
				if (parameterName == "BasePoint")
				{
					theOffsets.RemoveAt(0);
				}
				else if (parameterName == "PassPoint")
				{
					var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
					if (index < theOffsets.Count)
					{
						theOffsets.RemoveAt(index);
					}
				}

				ChangeOffsets(theOffsets);

				// After ChangeOffsets, HaveLine follows whether Offset is still non-empty, so
				// deleting down to the text end removes the leader.
				Math.Point point = Offset;

				if (!point.IsEmpty())
				{
					HaveLine = true;
				}
				else
				{
					HaveLine = false;
				}

				IsModified = false;
			}
		}
		#endregion

		#region ◇プライベートメソッド
		/// <summary>
		/// 文字位置固定回転を行います。
		/// </summary>
		private void TextLockRotate(ValleLia.Math.Matrix matrix, ValleLia.Math.Point vectorBf, ValleLia.Math.Point normalBf, bool isReverse)
		{
			// ■逆復帰用の記憶
			Backup();
			// ■変数宣言
			double vectorBfX;
			double normalBfZ;
			ValleLia.Math.Matrix rotateMatrix;
			ValleLia.Math.Point normal;
			ValleLia.Math.Point vector;
			ValleLia.Math.Point basePoint;
			ValleLia.Drawing.Text.Setting setting;
			ValleLia.Math.PointArray theOffsets;

			// ■回転前のオフセットを保存
			theOffsets = primitive.GetOffsets();

			// The offsets are saved above and restored at the end, so the flips below change the
			// orientation and alignment but not the leader. The normal is mapped by matrix before
			// any flip.
			normal = Normal * matrix;

			setting = primitive.Setting;

			// ■法線の向きが反転した場合は面を裏返す
			normalBfZ = normalBf.Z;
			// A facing flip is detected when the sign of the normal's Z differs from the value
			// before, with 0 counted as negative. The text is then turned 180° about its vector
			// around BasePoint, and top and bottom anchors swap.
			if (!(normalBfZ > 0 && normal.Z > 0) && !(normalBfZ <= 0 && normal.Z <= 0))
			{
				basePoint = BasePoint;
				primitive.Move(-basePoint);

				rotateMatrix = ValleLia.Math.Matrix.RotationV(Vector, 180d);
				primitive.Rotate(rotateMatrix);

				if (TextType == DrawingType.Flat)
				{
					rotateMatrix = ValleLia.Math.Matrix.RotationV(Vector, -180d);
					primitive.Normal.op_MultiplicationAssignment(rotateMatrix);
					rotateMatrix = ValleLia.Math.Matrix.RotationV(Vector, -180d);
					primitive.Vector.op_MultiplicationAssignment(rotateMatrix);
				}

				primitive.Move(basePoint);

				switch (setting.Position)
				{
					case TextAlignment.LeftBottom:
						setting.Position = TextAlignment.LeftTop;
						break;
					case TextAlignment.Bottom:
						setting.Position = TextAlignment.Top;
						break;
					case TextAlignment.RightBottom:
						setting.Position = TextAlignment.RightTop;
						break;
					case TextAlignment.LeftTop:
						setting.Position = TextAlignment.LeftBottom;
						break;
					case TextAlignment.Top:
						setting.Position = TextAlignment.Bottom;
						break;
					case TextAlignment.RightTop:
						setting.Position = TextAlignment.RightBottom;
						break;
					default:
						break;
				}
			}

			// ■文字の向きが反転した場合は左右を入れ替える
			vector = Vector * matrix;
			// A reading flip compares the sign of the vector's X in the same way. The text is
			// turned 180° about its normal and the anchor moves to the opposite corner. Bottom and
			// Top swap only for mirror operations, and Center stays.
			vectorBfX = vectorBf.X;
			if (!(vectorBfX > 0 && vector.X > 0) && !(vectorBfX <= 0 && vector.X <= 0))
			{
				basePoint = BasePoint;
				primitive.Move(-basePoint);

				rotateMatrix = ValleLia.Math.Matrix.RotationV(Normal, 180d);
				primitive.Rotate(rotateMatrix);

				if (TextType == DrawingType.Flat)
				{
					rotateMatrix = ValleLia.Math.Matrix.RotationV(Normal, -180d);
					primitive.Normal.op_MultiplicationAssignment(rotateMatrix);
					rotateMatrix = ValleLia.Math.Matrix.RotationV(Normal, -180d);
					primitive.Vector.op_MultiplicationAssignment(rotateMatrix);
				}

				primitive.Move(basePoint);

				switch (setting.Position)
				{
					case TextAlignment.LeftBottom:
						setting.Position = TextAlignment.RightTop;
						break;
					case TextAlignment.Bottom:
						if (isReverse == true)
							setting.Position = TextAlignment.Top;
						break;
					case TextAlignment.RightBottom:
						setting.Position = TextAlignment.LeftTop;
						break;
					case TextAlignment.Left:
						setting.Position = TextAlignment.Right;
						break;
					case TextAlignment.Center:
						break;
					case TextAlignment.Right:
						setting.Position = TextAlignment.Left;
						break;
					case TextAlignment.LeftTop:
						setting.Position = TextAlignment.RightBottom;
						break;
					case TextAlignment.Top:
						if (isReverse == true)
							setting.Position = TextAlignment.Bottom;
						break;
					case TextAlignment.RightTop:
						setting.Position = TextAlignment.LeftBottom;
						break;
					default:
						break;
				}
			}

			// ■下線の場合は下側の端合わせを維持
			if (Decoration == ValleLia.Primitives.Text.DecorationType.Underline)
			{
				if (primitive.Setting.Position == TextAlignment.LeftBottom ||
					primitive.Setting.Position == TextAlignment.RightBottom)
				{
					// For underlined text anchored at a bottom corner, a new top-corner anchor on
					// the same side is moved back to the bottom. The check reads
					// primitive.Setting, which still holds the position from before the flips.
					var type = setting.Position;
					if (type != TextAlignment.LeftBottom && type != TextAlignment.RightBottom)
					{
						if (type == TextAlignment.LeftTop)
						{
							setting.Position = TextAlignment.LeftBottom;
						}
						if (setting.Position == TextAlignment.RightTop)
						{
							setting.Position = TextAlignment.RightBottom;
						}
					}
				}
			}

			// The changed setting is written once, after all flips.
			primitive.Setting = setting;

			// ■元の部分に戻す
			primitive.SetOffsets(theOffsets);
			GC.KeepAlive(this);

		}

		/// <summary>
		/// 点の設定を整理、設定を行います。
		/// </summary>
		private void ChangeOffsets(ValleLia.Math.PointArray offsetPoints)
		{
			ValleLia.Drawing.IDrawingSurface drawingSurface = OwnerDrawingSurface;
			// Takes absolute line points with the base point first. It does nothing when there is
			// no surface or no points.
			if (offsetPoints != null && offsetPoints.Count != 0 && null != drawingSurface)
			{
				if (2 <= offsetPoints.Count)
				{
					// The loop runs from the last point down to index 1 and turns absolute points
					// into differences from the previous point. It must run backwards: each step
					// reads offsetPoints[pointIndex - 1], which must still be absolute. Example: points
					// (0,0), (10,0), (10,5) become (0,0), (10,0), (0,5).
					var pointIndex = offsetPoints.Count - 1;
					if (0 < pointIndex)
					{
						do
						{
							var point = offsetPoints[pointIndex - 1];
							var offsetPoint = offsetPoints[pointIndex] - point;

							offsetPoints[pointIndex] = offsetPoint;

							if (this.AutoResizeOfOffset == true)
							{
								var point1 = offsetPoints[pointIndex] * drawingSurface.TransformScale;

								offsetPoints[pointIndex] = point1;
							}
							pointIndex = pointIndex - 1;
						} while (pointIndex > 0);
					}

					// Automatic alignment is recomputed from the last relative offset before the
					// flat rotation is applied.
					if (BaseAlignmentAuto == true)
					{
						var lastOffset = offsetPoints.LastPoint;
						SetBaseAlignment(lastOffset, false);
					}
				}
				// For flat text, each relative offset is then multiplied by the surface matrix.
				if (TextType == DrawingType.Flat)
				{
					var flatIndex = 1;
					if (1 < offsetPoints.Count)
					{
						do
						{
							var matrix = drawingSurface.TransformMatrix;

							var point1 = offsetPoints[flatIndex] * matrix;

							offsetPoints[flatIndex] = point1;
							flatIndex = flatIndex + 1;
						} while (flatIndex < offsetPoints.Count);
					}
				}
				// The first point becomes BasePoint and the rest are stored as offsets, each
				// through its backup-recording setter.
				var item = offsetPoints[0];
				BasePoint = item;
				offsetPoints.RemoveAt(0);

				SetOffsets(offsetPoints);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 外部取込のテキスト図形を取得します。
		/// </summary>
		public ValleLia.Primitives.Text GetFrameExternalPrimitive(ValleLia.Drawing.IDrawingSurface drawingSurface, ref string stringFormat)
		{
			stringFormat = this.StringFormat;
			var linkNames = new StringCollection();
			var entityIDs = new StringCollection();
			var propertyIDs = new StringCollection();
			var propertyParameters = new StringCollection();
			var strings = new StringCollection();

			StringConvert.DivStringFormat(stringFormat, linkNames, entityIDs, propertyIDs, propertyParameters, strings);
			bool replaced = false;
			var count = 0;
			if (0 < strings.Count)
			{

				do
				{
					// Drawing-info segments are read from the entity that the layout surface
					// references in the parent database, and document-info segments from the
					// parent's document settings entity. Other segments keep their text.
					if (linkNames[count] != null && StringConvert.ToUInt32(entityIDs[count]) > 0)
					{
						var propertyID = propertyIDs[count];
						var drawInfoHeader = "DrawingInfo.";

						// 図面情報を参照する属性
						if (propertyID.StartsWith(drawInfoHeader))
						{
							var layout = drawingSurface as ValleLia.Drawing.Layout;
							if (layout != null)
							{
								var id = layout.ReferenceSourceID;
								var referencingEntity = this.Database.ParentDatabase.FindEntity(id);

								if (referencingEntity != null)
								{
									strings[count] = referencingEntity.GetPropertyText(ValleLia.Application.PropertyInfos.FindInfo(propertyID), propertyParameters[count]);
									replaced = true;
								}
							}
						}
						else
						{
							var drawingConfig = "DocumentInfo.";
							var systemConfig = "DocumentSystemInfo.";
							// 文書情報を参照する属性
							if (propertyID.StartsWith(drawingConfig) || propertyID.StartsWith(systemConfig))
							{
								var documentProp = this.Database.ParentDatabase.FindDocumentSettingsEntity();
								if (documentProp != null)
								{
									strings[count] = documentProp.GetPropertyText(ValleLia.Application.PropertyInfos.FindInfo(propertyID), propertyParameters[count]);
									replaced = true;
								}
							}
						}
					}
					count++;
				} while (count < strings.Count);

				// Only when a segment was read again is a clone with the new string returned and
				// stringFormat set to the rebuilt format. Otherwise the text's own primitive is
				// returned and stringFormat holds the stored format.
				if (replaced == true)
				{
					stringFormat = StringConvert.JoinStringFormat(linkNames, entityIDs, propertyIDs, propertyParameters, strings);
					var copiedPrimitive = this.primitive.Clone() as ValleLia.Primitives.Text;
					if (copiedPrimitive != null)
					{
						// ■文字列の設定変更
						ValleLia.Drawing.Text.Setting setting = copiedPrimitive.Setting;
						setting.String = StringConvert.JoinStringFormat(strings);
						copiedPrimitive.Setting = setting;

						GC.KeepAlive(this);
						return copiedPrimitive;
					}
				}
			}
			return this.primitive;
		}

		public ValleLia.Primitives.Text GetFrameExternalPrimitive(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// Discards the format returned by the overload above.
			string stringFormat = null;
			return GetFrameExternalPrimitive(drawingSurface, ref stringFormat);
		}

		public ValleLia.Math.Box GetUnifiedBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface, Text baseText)
		{
			// 複製したエンティティの外形の包含矩形を取得
			Copy(baseText);
			// Copies baseText into this entity first, replacing its own state, then unifies the
			// primitive's scale for the surface before measuring.
			primitive.UnifyScale(drawingSurface);
			var returnBox = primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return returnBox;
		}
		#endregion
	}
}
