/*
 * Defines a facility symbol entity that draws its parts item at a size worked out from a stored
 * scale factor and a standard scale. A standard scale of 0.0 means paper size, so the drawn size
 * follows the drawing surface's transform scale; any other value is a fixed model scale. The
 * stored viewport name decides where the symbol shows: null shows it everywhere, a fixed marker
 * ties it to the common top plane, and any other name ties it to one private viewport plus its
 * shared viewport names. GetPrimitives, CreateSearchPoints and SetViewportData each turn
 * ScaleValue and StandardScale into an alignment scale, and the setters call Backup before
 * changing a field. Read, Write and Copy carry the same four fields, and GetParameter and
 * SetParameter expose them by string name only after the base class declines.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	// 記号クラス //
	[ Serializable ]
	public class Symbol : FacilityEntity
	{
		/// <summary>
		/// 端の位置（ルートを端で切り詰めるときの口番号：1 始点側、2 終点側）
		/// </summary>
		public enum EndPosition
		{
			/// <summary>始点側</summary>
			Start = 1,
			/// <summary>終点側</summary>
			End = 2,
		}

		// 共通トップビューポートビューポート名 //
		private string	showViewportName;

		// 拡大率 //
		private double	scale;

		// 基準スケール: 0.0 = 紙面対象 //
		private double	standardScale;

		// 背景ではない? //
		private bool	nonBackground;

		// 既定の記号サイズ //
		public const double DefaultSymbolSize = 2.6;
		/// <summary>
		/// Property key under which the parts item stores the unscaled symbol size read by
		/// BaseSymbolSize.
		/// </summary>
		public const string SymbolSizeIndex = "記号サイズ";

		// コンストラクタ //
		public Symbol()
			: base()
		{
			// Scale starts at 1.0, so a new symbol draws at its base size.
			scale = 1.0;
		}

		// ベース床を使用? //
		public override bool UsedBaseFloor
		{
			get{ return true; }
		}

		// 単一属性IDを使用? //
		public override bool EnablePropertySingleID
		{
			get{ return false; }
		}

		// 記号名取得 //
		public string GeneralName
		{
			get
			{
				// The general name is translated text looked up by a fixed key.
				return GetPartsIDLanguageTranslateText(
					"Facility.Symbol.Symbol.GeneralName");
			}
		}

		// 共通トップビューポートビューポート名取得・設定 //
		// null = 表示対象に含まない //
		public string ShowViewportName
		{
			get
			{
				// A null field means the symbol is bound to no viewport; callers see that as an
				// empty string.
				if(showViewportName == null)
				{
					return string.Empty;
				}
				return showViewportName;
			}
			set
			{
				// Empty input is turned into null, so the null checks in IsDraw, IsPrivateViewport
				// and the others treat empty and null alike.
				if(string.IsNullOrEmpty(value))
				{
					value = null;
				}
				if(showViewportName != value)
				{
					Backup();
					showViewportName = value;
				}
			}
		}

		// 編集元の倍率で掛けない記号の大きさ //
		public double BaseSymbolSize
		{
			get
			{
				double retValue;
				string strValue = null;

				// When the property is missing, the default 2.6 is used. A stored value is parsed
				// as is and may be zero or negative, which SymbolSize then handles.
				if (TryGetPropertyValue(SymbolSizeIndex, ref strValue) == true)
				{
					retValue = StringConvert.ToDouble(strValue);
				}
				else
				{
					retValue = DefaultSymbolSize;
				}
				return retValue;
			}
		}

		// 記号の大きさ 編集元の大きさが0.0以下 = DefaultSymbolSize //
		public double SymbolSize
		{
			get
			{
				double baseSymbolSize = BaseSymbolSize;
				// Example: a stored size of 2.0 with ScaleValue 1.5 gives 3.0. A stored size of
				// 0.0 or less ignores the scale and returns the default 2.6.
				if(baseSymbolSize > 0.0)
				{
					return baseSymbolSize * ScaleValue;
				}
				return DefaultSymbolSize;
			}
			set
			{
				// Only ScaleValue is rewritten, never the stored base size: setting 3.0 over a
				// base of 2.0 gives ScaleValue 1.5. With a non-positive base the scale resets to
				// 1.0, and the getter keeps returning the default.
				if(SymbolSize != value)
				{
					Backup();
					double oldSymbolSize = BaseSymbolSize;
					if(oldSymbolSize > 0.0)
					{
						ScaleValue = value / oldSymbolSize;
					}
					else
					{
						ScaleValue = 1.0;
					}
				}
			}
		}

		// 編集元への拡大率  0.0 ではない //
		public double ScaleValue
		{
			get
			{
				double retValue = scale;
				// Zero and NaN read as 1.0, so callers can multiply by this value without
				// collapsing the symbol; the raw field keeps whatever was written.
				if((retValue == 0.0) || double.IsNaN(retValue))
				{
					return 1.0;
				}
				return scale;
			}
			set
			{
				if(scale != value)
				{
					Backup();
					scale = value;
				}
			}
		}

		// 紙面サイズと変更 {true = StandardScale == 0.0} //
		public bool ScaleModePaper
		{
			get{ return ( StandardScale == 0.0 ); }
			set
			{
				if(ScaleModePaper != value)
				{
					Backup();
					// Paper mode sets StandardScale to 0.0. Model mode uses the reciprocal of the
					// current viewport's transform scale (0.01 gives 100.0), or 1.0 without a
					// viewport; the StandardScale setter then rescales SymbolSize.
					Viewport viewport = CurrentViewport;
					if(value)
					{
						StandardScale = 0.0;
					}
					else if(viewport != null)
					{
						StandardScale = 1.0 / viewport.TransformScale;
					}
					else
					{
						StandardScale = 1.0;
					}
				}
			}
		}

		// モデルスケールの基準値 0.0 = 紙面サイズ //
		public double StandardScale
		{
			get{ return standardScale; }
			set
			{
				if(StandardScale != value)
				{
					Backup();
					// SymbolSize is adjusted before the field changes so that ScaleValue times the
					// standard scale stays the same. It is adjusted only when leaving a model
					// scale with a current viewport. From 100 to 50 the size is multiplied by
					// 100/50 = 2. From 100 to paper with transform scale 0.01 it is multiplied by
					// 0.01*100 = 1.0. Starting from paper mode, no adjustment is made.
					Viewport viewport = CurrentViewport;
					if((StandardScale != 0.0) && (viewport != null))
					{
						double scale;
						if(value == 0.0)
						{
							scale = viewport.TransformScale * StandardScale;
						}
						else
						{
							scale = StandardScale / value;
						}
						SymbolSize *= scale;
					}
					standardScale = value;
				}
			}
		}

		// 背景? //
		public bool Background
		{
			get
			{
				// The field is stored inverted, so the default false field makes a new symbol a
				// background symbol.
				return ( !nonBackground );
			}
			set
			{
				if(Background != value)
				{
					Backup();
					// Stores the inverse: true gives nonBackground false, and false gives true.
					int iValue = value ? 0 : 1;
					nonBackground = (iValue == 0) ? false : true;
				}
			}
		}

		// 共通トップビューポートに表示? //
		public bool IsCommonTopPlaneViewport
		{
			get
			{
				// Compares the raw field against the marker name that SetModelMode writes for the
				// common top plane.
				bool retValue =
					( showViewportName == "#####_CommonTopPlane_$$$$$" );
				return retValue;
			}
		}

		// プライベートビューポートに表示? //
		public bool IsPrivateViewport
		{
			get
			{
				// True for any bound name, including the common top plane marker;
				// EnabledSharedViewportNames tells the two apart.
				bool retValue =
					( showViewportName != null );
				return retValue;
			}
		}

		// 共有ビューポート名が有効? //
		public override bool EnabledSharedViewportNames
		{
			get
			{
				// Shared names apply only to a symbol bound to a private viewport, not to unbound
				// or common-top-plane symbols.
				return ( !IsCommonTopPlaneViewport && IsPrivateViewport );
			}
		}

		// モデルモード //
		public void SetModelMode(
			ModelMode modelMode, Viewport viewport)
		{
			// None unbinds the symbol. CommonTopPlane stores the marker unless a viewport is given
			// that is not a common top plane; in that case that viewport's name is used. Any other
			// mode binds to the given viewport, or unbinds when none is given.
			if(modelMode == ModelMode.None)
			{
				ShowViewportName = null;
			}
			else if(modelMode == ModelMode.CommonTopPlane)
			{
				if(viewport == null)
				{
					ShowViewportName = "#####_CommonTopPlane_$$$$$";
				}
				else
				{
					if(viewport.CommonTopPlane)
					{
						ShowViewportName = "#####_CommonTopPlane_$$$$$";
					}
					else
					{
						ShowViewportName = viewport.Name;
					}
				}
			}
			else
			{
				if(viewport != null)
				{
					ShowViewportName = viewport.Name;
				}
				else
				{
					ShowViewportName = null;
				}
			}
		}

		// 管理ビューポートの名前を取得 //
		public override string GetViewportName()
		{
			if(showViewportName == null)
			{
				return string.Empty;
			}
			return showViewportName;
		}

		// 管理ビューポートの名前を設定 //
		public override void SetViewportName(string name)
		{
			// Goes through the property, so empty names become null and Backup runs on a change.
			ShowViewportName = name;
		}

		// ベース床名を返す //
		public override string BaseFloorName
		{
			get	{ return ""; }
		}

		// 記号か? //
		public override bool IsSymbol
		{
			get { return true; }
		}

		// 単一か? //
		public override bool IsSingle(uint viewportID)
		{
			return true;
		}

		// 部材が未定義か? //
		public override bool IsQuestionParts()
		{
			// The symbol counts as undefined when it has no parts item, or when its parts item has
			// neither parts nor property data. GetPrimitives uses the same test before falling
			// back to question primitives.
			PartsItem partsItem = GetPartsItem();
			if(partsItem != null)
			{
				bool isEmptyParam = ( partsItem.Parts.Count == 0 );
				if((isEmptyParam == false)
					|| (partsItem.IsEmptyPropertyDatas() == false))
				{
					return false;
				}
			}
			return true;
		}

		// プリミティブズを作成 //
		public override Primitives.Primitives GetPrimitives(
			IDrawingSurface drawingSurface)
		{
			// Spot and External surfaces never draw a symbol bound to a viewport; null is returned
			// here instead of question primitives.
			if((drawingSurface.Type == DrawingSurfaceType.Spot)
				|| (drawingSurface.Type == DrawingSurfaceType.External))
			{
				if(string.IsNullOrEmpty(showViewportName) == false)
				{
					return null;
				}
			}

			PartsItem partsItem = GetPartsItem();
			if(partsItem != null)
			{
				if((partsItem.Parts.Count > 0)
					|| (partsItem.IsEmptyPropertyDatas() == false))
				{
					// 部材情報
					PartsAlignmentInfo partsAlignmentInfo =
						PartsAlignmentInfo;

					// 現在管理ビューポートの倍率 //
					if(StandardScale == 0.0)
					{
						// In paper mode the alignment scale is ScaleValue divided by the surface's
						// transform scale: ScaleValue 1.0 with transform scale 0.01 gives 100.0.
						// With a zero transform scale the stored scale is left alone. In model
						// mode it is ScaleValue times StandardScale.
						double currentScale = drawingSurface.TransformScale;
						if(currentScale != 0.0)
						{
							double reverseBase = 1.0
								/ drawingSurface.TransformScale;
							partsAlignmentInfo.Scale = ScaleValue * reverseBase;
						}
					}
					// モデルスケール
					else if(StandardScale != 0.0)
					{
						partsAlignmentInfo.Scale = ScaleValue * StandardScale;
					}

					// Spot surfaces also divide a paper-size scale by the shading settings' scale,
					// when those settings exist and their scale is non-zero.
					if(drawingSurface.Type == DrawingSurfaceType.Spot)
					{
						// 設定値の倍率補正
						// 紙面サイズ
						if(StandardScale == 0.0)
						{
							ShadingCreateSettings shadingSettings =
								(ShadingCreateSettings)Application.ShadingSettings;
							if((shadingSettings != null)
								&& (shadingSettings.Scale != 0.0))
							{
								partsAlignmentInfo.Scale /=
									shadingSettings.Scale;
							}
						}
					}
					else if(drawingSurface.Type == DrawingSurfaceType.External)
					{
						// 設定値の倍率補正
						double viewportScale = 0.0;
						{
							// External surfaces divide a paper-size scale by the base viewport's
							// scale. Without a base viewport the value stays 0.0 and nothing is
							// divided.
							Viewport externalBaseViewport =
								drawingSurface.BaseViewport;
							if(externalBaseViewport != null)
							{
								viewportScale = externalBaseViewport.Scale;
							}
						}
						// 紙面サイズ
						if((StandardScale == 0.0)
							&& (viewportScale != 0.0))
						{
							partsAlignmentInfo.Scale /= viewportScale;
						}
					}

					// The scale worked out above reaches the parts item through the alignment info
					// passed here, together with ValueParameter.
					Primitives.Primitives primitives = partsItem.GetPrimitives(
						partsAlignmentInfo, ValueParameter, drawingSurface);

					if((primitives != null) && (primitives.Count > 0))
					{
						// A non-background symbol loses every PaintArea whose AlphaPaint is set.
						// Keys are gathered first and removed after the loop, so the collection is
						// not changed while it is enumerated.
						if(Background == false)
						{
							// 背景オプションを満たさないPaintAreaを削除
							List<string> removeKeys = new List<string>();
							foreach(string key in primitives.Keys)
							{
								PaintArea primitive =
									primitives[key] as PaintArea;
								if(primitive != null)
								{
									if(primitive.AlphaPaint != false)
									{
										removeKeys.Add(key);
									}
								}
							}
							foreach(string removeKey in removeKeys)
							{
								primitives.Remove(removeKey);
							}
						}

						return primitives;
					}
					else
					{
						// A null or empty result is returned as is, without falling back to
						// question primitives.
						return primitives;
					}
				}
			}
			// Reached when there is no parts item, or when it holds neither parts nor property
			// data.
			return GetQuestionPrimitives(drawingSurface);
		}

		// 管理ビューポートの変更に応じたデータを設定 //
		public override void SetViewportData(Viewport viewport)
		{
			// 部材情報
			PartsAlignmentInfo partsAlignmentInfo =
				PartsAlignmentInfo;

			// 現在管理ビューポートの倍率 //
			if(StandardScale == 0.0)
			{
				// Paper mode uses the reciprocal of the viewport's Scale, without ScaleValue;
				// model mode uses StandardScale directly. The result is assigned back through the
				// PartsAlignmentInfo property.
				partsAlignmentInfo.Scale = 1.0 / viewport.Scale;
			}
			else
			{
				partsAlignmentInfo.Scale = StandardScale;
			}

			// 記号情報
			PartsAlignmentInfo = partsAlignmentInfo;
		}

		// 名称の取得 //
		public override string EntityType
		{
			get{ return EntityTypeName; }
		}

		// 詳細情報のToolTipMessage文字列を取得 //
		public override string ToolTipMessage
		{
			get
			{
				string retValue = "";
				retValue += GetAddToolTipMessage();

				// Extra debug text is appended only when the extended tooltip option is on.
				if(Application.PartsOptionSettings.ExtendedInfoToolTip)
				{
					retValue += GetDebugToolTipMessage();
				}
				return retValue;
			}
		}

		// EnableGUIDの取得 //
		public override bool EnableGUID
		{
			get{ return false; }
		}

		// EnableZonePropertyの取得 //
		public override bool EnableZoneProperty
		{
			get { return false; }
		}

		// 複製を返す //
		public override DbEntity Clone()
		{
			// Clone builds a new symbol and lets Copy bring over the base data and the four symbol
			// fields.
			Symbol clone = new Symbol();
			clone.Copy(this);
			return clone;
		}

		// 複写 //
		public override void Copy(DbEntity sourceEntity)
		{
			// 元クラス
			base.Copy(sourceEntity);

			// 固有情報
			Symbol source = sourceEntity as Symbol;
			// Symbol fields are copied only from another Symbol; any other source copies just the
			// base data. Raw fields are copied, so a null viewport name or a zero scale stays as
			// it is.
			if(source != null)
			{
				showViewportName = source.showViewportName;
				scale = source.scale;
				standardScale = source.standardScale;
				nonBackground = source.nonBackground;
			}
		}

		// 読込 //
		public override void Read(DictionaryReader reader)
		{
			// 元クラス
			base.Read(reader);

			// 固有情報
			reader.ReadString("ShowViewportName", ref showViewportName);
			// Keys match those used by Write. Reading fills the raw fields directly and skips the
			// setters, so no Backup, empty-to-null change or SymbolSize adjustment runs.
			reader.ReadDouble("Scale", ref scale);
			reader.ReadDouble("StandardScale", ref standardScale);
			reader.ReadBoolean("NonBackground", ref nonBackground);
		}

		// 書込 //
		public override void Write(DictionaryWriter writer)
		{
			// 元クラス
			base.Write(writer);

			// 固有情報
			writer.WriteString("ShowViewportName", showViewportName);
			// Raw fields are written, so a null viewport name and a zero scale are stored
			// unchanged rather than as their getter values.
			writer.WriteDouble("Scale", scale);
			writer.WriteDouble("StandardScale", standardScale);
			writer.WriteBoolean("NonBackground", nonBackground);
		}

		// パラメータ値を取得 //
		public override bool GetParameter(string name, ref string value)
		{
			// パスポイントは扱わない
			if(name.StartsWith("PassPoint"))
			{
				// Path point names are refused before the base class sees them.
				return false;
			}
			// Names the base class handles take priority; the symbol's own names are checked only
			// after the base class declines.
			if(base.GetParameter(name, ref value))
			{
				return true;
			}
			bool retValue = false;
			if(name == "ViewportName")
			{
				retValue = true;
				value = ShowViewportName;
			}
			else if(name == "SymbolSize")
			{
				retValue = true;
				double symbolSize = SymbolSize;
				// Numbers and booleans use their default ToString, which for doubles follows the
				// current culture.
				value = symbolSize.ToString();
			}
			else if(name == "ScaleModePaper")
			{
				retValue = true;
				bool scaleModePaper = ScaleModePaper;
				value = scaleModePaper.ToString();
			}
			else if(name == "StandardScale")
			{
				retValue = true;
				double standardScale = StandardScale;
				value = standardScale.ToString();
			}
			else if(name == "SymbolBackground")
			{
				retValue = true;
				bool background = Background;
				value = background.ToString();
			}
			else if(name == "SymbolGeneralName")
			{
				retValue = true;
				// SymbolGeneralName can only be read; SetParameter has no branch for it.
				value = GeneralName;
			}
			return retValue;
		}

		// パラメータ値を設定 //
		public override bool SetParameter(string name, string value)
		{
			// 元クラス
			if(base.SetParameter(name, value))
			{
				return true;
			}

			// Each name is applied through its property setter. ViewportName turns empty into
			// null, SymbolSize rewrites ScaleValue, and StandardScale may rescale the size.
			bool retValue = false;
			if(name == "ViewportName")
			{
				retValue = true;
				ShowViewportName = value;
			}
			else if(name == "SymbolSize")
			{
				retValue = true;
				SymbolSize = StringConvert.ToDouble(value);
			}
			else if(name == "ScaleModePaper")
			{
				retValue = true;
				ScaleModePaper = StringConvert.ToBoolean(value);
			}
			else if(name == "StandardScale")
			{
				retValue = true;
				StandardScale = StringConvert.ToDouble(value);
			}
			else if(name == "SymbolBackground")
			{
				retValue = true;
				Background = StringConvert.ToBoolean(value);
			}
			return retValue;
		}

		// プロパティ情報を取得 //
		public override StringCollection GetPropertyIDs(
			GetPropertyIDsArg arg)
		{
			StringCollection retValue = base.GetPropertyIDs(arg);

			// この記号固有のプロパティ情報
			retValue.Add("Common.ViewportName");
			retValue.Add("Shape.SymbolSize");
			retValue.Add("Shape.ScaleModePaper");
			// 基準スケールはモデルスケール時のみ
			if(ScaleModePaper == false)
			{
				// StandardScale is offered only in model mode.
				retValue.Add("Shape.StandardScale");
			}
			retValue.Add("Shape.SymbolBackground");
			// 記号に関係しない属性を除く
			for(int i=(retValue.Count - 1); i>=0; i--)
			{
				// Walks backward, so RemoveAt never shifts an entry that is still to be checked.
				// IDs in these five prefix groups are dropped, including any the base class added.
				if(retValue[i].StartsWith(
					"PartsSubSet."))
				{
					retValue.RemoveAt(i);
				}
				else if(retValue[i].StartsWith(
					"Route."))
				{
					retValue.RemoveAt(i);
				}
				else if(retValue[i].StartsWith(
					"Purpose."))
				{
					retValue.RemoveAt(i);
				}
				else if(retValue[i].StartsWith(
					"Insulation."))
				{
					retValue.RemoveAt(i);
				}
				else if(retValue[i].StartsWith(
					"SingleMark."))
				{
					retValue.RemoveAt(i);
				}
			}
			// Pen, hatch and paint design IDs are removed by exact name; Remove does nothing when
			// an ID is absent.
			retValue.Remove("Design.DoublePenWidth");
			retValue.Remove("Design.DoublePenPattern");
			retValue.Remove("Design.HatchStyleType");
			retValue.Remove("Design.HatchPitch");
			retValue.Remove("Design.HatchWidth");
			retValue.Remove("Design.Paint");
			retValue.Remove("Design.SinglePenWidth");
			retValue.Remove("Design.SinglePenPattern");

			// The base class merges the filtered list with external parts property IDs before it
			// is returned.
			return base.UnionExternalPartsPropertyIDs(retValue);
		}

		// EntityIDが上書きされたときのデータ修正を行う //
		// 重複部材をまとめるときにリンクやパラメータを上書きする
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// 元クラスの物を実行
			base.ReplacedEntityID(info);

			// 個別に実装したデータを上書き
			if((info.ReplacePrivateViewport == true)
				&& (showViewportName != null)
				&& (showViewportName != "#####_CommonTopPlane_$$$$$"))
			{
				// private毎の物は上書き
				if(string.IsNullOrEmpty(info.PrivateViewportName))
				{
					// Only a symbol bound to a private viewport is rebound, and only when the
					// replacement asks for it; unbound and common-top-plane symbols keep their
					// binding. An empty replacement name unbinds it. The field is written
					// directly, so Backup is not called.
					showViewportName = null;
				}
				else
				{
					showViewportName = info.PrivateViewportName;
				}
			}
		}

		// この物を描画するか? //
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			// After the base check, only Viewport surfaces can show bound symbols. Spot, External
			// and Export surfaces draw only unbound symbols, Model surfaces draw none, and any
			// other type also gives false.
			if(base.IsDraw(drawingSurface) == false)
			{
				return false;
			}
			bool retValue = false;
			if(drawingSurface.Type == DrawingSurfaceType.Viewport)
			{
				if(showViewportName == null)
				{
					retValue = true;
				}
				else
				{
					Viewport viewport = (Viewport)drawingSurface;
					// In the viewport bar, bound symbols follow the global show settings for
					// common-top-plane or private entities.
					if(viewport.IsViewportBar)
					{
						// 共通
						if(IsCommonTopPlaneViewport)
						{
							retValue =
								Application.StaticSettings
								.ShowCommonTopPlaneEntitiesInViewportBar;
						}
						// プライベート
						else if(IsPrivateViewport)
						{
							retValue =
								Application.StaticSettings
								.ShowPrivateEntitiesInViewportBar;
						}
					}
					else
					{
						// An external symbol is checked against the external base viewport's name
						// rules when that viewport exists, otherwise against this viewport; both
						// checks also pass the shared viewport names.
						if(IsExternal
							&& (viewport.ExternalBaseViewport != null))
						{
							string checkViewportName = showViewportName;
							if(viewport.ExternalBaseViewport
								.IsDrawViewportName(
								checkViewportName, SharedViewportNames))
							{
								retValue = true;
							}
						}
						else
						{
							string checkViewportName = showViewportName;
							if(viewport.IsDrawViewportName(
								checkViewportName, SharedViewportNames))
							{
								retValue = true;
							}
						}
					}
				}
			}
			else if(drawingSurface.Type == DrawingSurfaceType.Spot)
			{
				if(showViewportName == null)
				{
					retValue = true;
				}
			}
			else if(drawingSurface.Type == DrawingSurfaceType.External)
			{
				if(showViewportName == null)
				{
					retValue = true;
				}
			}
			else if(drawingSurface.Type == DrawingSurfaceType.Export)
			{
				if(showViewportName == null)
				{
					retValue = true;
				}
			}
			else if(drawingSurface.Type == DrawingSurfaceType.Model)
			{
				// 何もせぬ
				retValue = false;
			}
			return retValue;
		}

		// 影用データを作るために描画を行う時この物を描画するか? //
		public override bool IsShading(Viewport viewport)
		{
			// Symbols bound to any viewport are left out of shading data; unbound ones follow the
			// base rule.
			if(showViewportName != null)
			{
				return false;
			}
			return base.IsShading(viewport);
		}

		// SearchPointsを作成 //
		// パスポイントは記号の倍率で補正して作成 //
		public override SearchPoints CreateSearchPoints(
			IDrawingSurface drawingSurface)
		{
			// Search points are made only on Viewport surfaces.
			if(drawingSurface.Type != DrawingSurfaceType.Viewport)
			{
				return null;
			}

			// Same scale rule as GetPrimitives, except that it falls back to 1.0 when paper mode
			// meets a zero transform scale.
			double scale = 1.0;
			if((StandardScale == 0.0) && (drawingSurface.TransformScale != 0.0))
			{
				double reverseBase = 1.0
					/ drawingSurface.TransformScale;
				scale = ScaleValue * reverseBase;
			}
			else if(StandardScale != 0.0)
			{
				scale = ScaleValue * StandardScale;
			}

			// 検索ポイント作成
			SearchPoints searchPoints = new SearchPoints();

			// 基準点
			Point point = BasePoint;
			searchPoints.AddPoint(
				"BasePoint", point, drawingSurface);

			// パスポイント
			PointArray editPoints = SearchPoints;
			if(editPoints != null)
			{
				for(int i=0; i<editPoints.Count; i++)
				{
					// Each path point is scaled about the base point: base (10,0), point (12,0)
					// and scale 2 give (14,0). The base point itself was added unscaled under the
					// name BasePoint.
					Point pathPoint = (editPoints[i] - BasePoint) * scale
						+ BasePoint;
					searchPoints.AddPoint(
						PrmName.get_PassPoints(i), pathPoint, drawingSurface);
				}
			}

			return searchPoints;
		}

		// 記号配置時にSearchPointを移動する時に影響を受ける記号配置点を取得 //
		public override SpotCreateAlignmentItem[] GetAlignmentItems(
			Viewport viewport, string alignmentKey,
			SpotCreateAlignmentHeights alignmentHeight)
		{
			// Every search point, the base point included, becomes an alignment item with the
			// first argument 0.
			SearchPoints searchPoints = CreateSearchPoints(viewport);
			SpotCreateAlignmentItems retValue =
				new SpotCreateAlignmentItems();
			for(int i=0; i<searchPoints.Count; i++)
			{
				ref readonly Point point = ref searchPoints.List[i].Point;
				retValue.AddItem(0, point);
			}
			return retValue.ToArray();
		}

		// トラッカーを作成 //
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Trackers are made only on Viewport surfaces.
			if(drawingSurface.Type != DrawingSurfaceType.Viewport)
			{
				return null;
			}
			Trackers retValue = new Trackers();

			// 回転 //
			PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
			PartsAlignmentInfo referencePartsAlignmentInfo = PartsAlignmentInfo;
			Point basePoint = BasePoint;
			// The rotate tracker's angle comes from the alignment normal and vector, with null as
			// the last argument; a move tracker at the base point is added after it.
			Tracker tracker = CreateRotateTracker(drawingSurface, basePoint,
				GetRotateTrackerAngle(referencePartsAlignmentInfo.Normal,
				partsAlignmentInfo.Vector, null));
			retValue.Add(tracker);

			// 移動 //
			Point point = BasePoint;
			tracker = CreateMoveTracker(drawingSurface, point);
			retValue.Add(tracker);

			return retValue;
		}

		// 文字列を返す //
		public override string ToString()
		{
			return EntityTypeName;
		}

		// 記号のサイズを作成依頼パラメータからセットする //
		public override void SetSpotPartsParameters(
			SettingsProvider @params, bool isSetSize)
		{
			// Reads the size under the fixed key, with the current SymbolSize as the default, and
			// applies it through the SymbolSize setter, which rewrites ScaleValue.
			string sizeKey = "サイズ";
			SymbolSize = @params.GetDouble(sizeKey, SymbolSize);
		}

		// 拡大縮小 //
		public override void Scale(ScaleArg arg)
		{
			// Coordinates always scale through the base class. The symbol's own factor is
			// multiplied only when SymbolScale is set: ScaleValue 1.5 scaled by 2 becomes 3.0.
			Backup();
			// 座標の拡大縮小を行う //
			base.Scale(arg);
			if(arg.SymbolScale)
			{
				// 記号の倍率 //
				double scale = arg.Scale;
				ScaleValue *= scale;
			}
		}
		
		// 反転をおこなう //
		public override void Reverse(ReverseArg arg)
		{
			Backup();
			// The base point is shifted so the mirror happens about arg.BasePoint, and it is
			// shifted back at the end.
			Point basePoint = BasePoint - arg.BasePoint;
			BasePoint = basePoint;
			PartsAlignmentInfo partsAlignmentInfo =
				PartsAlignmentInfo;
			partsAlignmentInfo.Point.Reverse(arg.ReverseX,
				arg.ReverseY, arg.ReverseZ);
			Point vector = partsAlignmentInfo.Vector;
			Point yVector = partsAlignmentInfo.YVector;
			Point normal = partsAlignmentInfo.Normal;
			vector.Reverse(arg.ReverseX,
				arg.ReverseY, arg.ReverseZ);
			yVector.Reverse(arg.ReverseX,
				arg.ReverseY, arg.ReverseZ);
			normal.Reverse(arg.ReverseX,
				arg.ReverseY, arg.ReverseZ);
			// For an X or Y mirror, the mirrored vector is stored and the normal is rebuilt as the
			// cross product of the mirrored vector and Y vector, so it again equals vector × Y
			// vector.
			if(arg.ReverseX)
			{
				partsAlignmentInfo.Vector = vector;
				Point cross = Point.Cross(vector, yVector);
				partsAlignmentInfo.Normal = cross;
			}
			else if(arg.ReverseY)
			{
				partsAlignmentInfo.Vector = vector;
				Point cross = Point.Cross(vector, yVector);
				partsAlignmentInfo.Normal = cross;
			}
			// The changed alignment info is assigned back through the property.
			PartsAlignmentInfo = partsAlignmentInfo;
			basePoint = BasePoint + arg.BasePoint;
			BasePoint = basePoint;
		}

		// ビューポートのClipBoxと交差するか? //
		public override bool IntersectsViewportClipBox(
			Viewport viewport)
		{
			// A bound symbol counts as intersecting whenever the clip does not target everything.
			// Otherwise, and for unbound symbols, only the base point is tested against the clip
			// box.
			if(showViewportName != null)
			{
				if(!viewport.Clip.TargetAll)
				{
					return true;
				}
			}

			Point point = BasePoint;
			return viewport.ClipBox.Intersects(point);
		}

		// ビューポートの取込クリップの対象外か? //
		public override bool IsMarginClip(Viewport viewport)
		{
			// No viewport gives false, and unbound symbols always give true. A bound symbol gives
			// false when the viewport's name is one of its shared names or equals its own bound
			// name.
			if(viewport == null)
			{
				return false;
			}
			if(showViewportName == null)
			{
				return true;
			}

			// 共有の平面図群に含まれているか
			string[] sharedViewportNames = SharedViewportNames;
			for(int i=0; i<sharedViewportNames.Length; i++)
			{
				if(sharedViewportNames[i] == viewport.Name)
				{
					return false;
				}
			}
			return viewport.Name != showViewportName;
		}
	
		// 取込選択の対象か? //
		public override bool IsExpSelItem()
		{
			return false;
		}
		
		// 取込選択用の床を返す //
		public override string GetExpSelFloor()
		{
			return BaseFloor;
		}
		
		// 2D出力用の切り抜き領域を作成 //
		// 出力対象のPaintAreaの外周をPoint配列として返す
		public override CuttingSpacesForExport2D CreateCuttingSpacesForExport2D(
			IDrawingSurface drawingSurface, Export2DSettings export2DSettings)
		{
			// 列挙用
			CuttingSpacesForExport2D retValue = new CuttingSpacesForExport2D();
			
			// 頂点配列
			PointArray vertexs;
			
			// Builds one outline for each PaintArea whose Paint equals ExportUsable; all other
			// primitives are skipped.
			var primitives = GetPrimitives(drawingSurface);
			foreach (Primitive primitive in primitives.Values)
			{
				// 面ではない場合無視。
				PaintArea paintArea = primitive as PaintArea;
				if (paintArea == null)
				{
					continue;
				}
				// Paint is compared for equality, so a value with extra flags set is skipped too.
				if (paintArea.Paint != PaintFlags.ExportUsable)
				{
					continue;
				}
				
				vertexs = new PointArray();
				
				// Each vertex is offset by the external base point. When a surface is given, it is
				// then multiplied by the transform matrix, scaled by the transform scale and
				// shifted by the offset, in that order.
				foreach (Point vertex in paintArea.Points)
				{
					// 外部基点
					Point permission = vertex + export2DSettings.ExternalBasePoint;
					
					// 座標変換
					if (drawingSurface != null)
					{
						Matrix matrix = drawingSurface.TransformMatrix;
						permission *= matrix;
						permission *= drawingSurface.TransformScale;
						Point offset = drawingSurface.TransformOffset;
						permission += offset;
					}
					
					vertexs.Add(permission);
				}
				
				// 反時計回りにして登録する。
				if (vertexs.IsClockwiseXY())
				{
					// Clockwise outlines are reversed, so every registered outline runs
					// counterclockwise in XY.
					vertexs.Reverse();
				}
				
				retValue.Add( vertexs );
			}
			return retValue;
		}

		// 重なった部材の存在判断に形状のみで使用(widthなし) //
		public override bool IsNearShapeForOverlapEntity(
			DbEntity dbEntity, IDrawingSurface drawingSurface)
		{
			// Two entities overlap here only when both are symbols with the same viewport binding
			// and the same parts ID; position is not compared.
			var symbol = dbEntity as Symbol;
			if(symbol == null)
			{
				return false;
			}
			if(showViewportName != symbol.showViewportName)
			{
				return false;
			}
			// 部材IDの比較
			if(PartsID != symbol.PartsID)
			{
				return false;
			}
			return true;
		}

		// 重なった部材の存在判断に形状のみで使用(widthなし) //
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Delegates with a null surface, which the comparison does not depend on.
			return IsNearShapeForOverlapEntity(dbEntity, null);
		}
	}
}
