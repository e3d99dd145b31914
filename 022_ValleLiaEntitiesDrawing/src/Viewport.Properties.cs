/*
 * Holds the property accessors of a viewport entity and keeps them in step with the drawing-side
 * `ValleLia.Drawing.Viewport` that `Database.Viewports` returns for the same ID. Most setters
 * follow one order: return early when the value is unchanged, call `UpdateMember` and `Backup`,
 * write the entity's own field, copy the value into the drawing-side viewport if one exists, then
 * flag a layout or window redraw. Many getters read the drawing-side viewport first whenever
 * `Database` is set, and fall back to the entity's field otherwise. Mask, settings and
 * print-design values are handed out as clones or fresh defaults, and incoming values are copied
 * into objects the entity owns, so callers never share the stored instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
	/// <summary>
	/// ビューポートを表すクラスです。
	/// </summary>
	public partial class Viewport : SystemEntity, ILinkExternalEntity
	{
		#region property

		/// <summary>
		/// グリッドの有効を取得または設定します。
		/// </summary>
		/// <return>グリッドの有効状態</return>
		public bool EnabledGrid
		{
			get { return this.enabledGrid; }
			set
			{
				// The equality check keeps a repeated assignment from calling `Backup` or
				// requesting a redraw. `Backup` runs before the field is overwritten, so whatever
				// it records still sees the old value.
				if (this.enabledGrid != value)
				{
					this.UpdateMember();

					this.Backup();

					this.enabledGrid = value;

					// The lookup can yield null when no drawing-side viewport exists for this ID.
					// In that case only the entity field changes, although a layout redraw is
					// still requested below.
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.EnabledGrid = this.enabledGrid;
					}

					// Grid visibility changes what the whole layout shows, so the layout is
					// flagged for redraw rather than only the window.
					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// グリッド間隔の紙面寸法固定を取得または設定します。
		/// </summary>
		/// <return>グリッドの間隔の拡大縮小有効状態</return>
		public bool GridPitchPaperMode
		{
			get { return this.gridPitchPaperMode; }
			set
			{
				if (this.gridPitchPaperMode != value)
				{
					this.UpdateMember();

					this.Backup();

					this.gridPitchPaperMode = value;

					// The stored pitch is converted so it keeps the same meaning in the new mode.
					// With scale 100 and pitch 10, turning paper mode on stores 1000, and turning
					// it off again divides back to 10.
					if (value == true)
					{
						this.gridPitch = this.scale * this.gridPitch;
					}
					else
					{
						this.gridPitch = this.gridPitch / this.scale;
					}

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						// In paper mode the drawing-side pitch is the stored pitch times the
						// reciprocal of scale, rounded to three decimals. With scale 100 and
						// stored pitch 1000 this gives 0.01 × 1000 = 10. With scale 3 and stored
						// pitch 30 it gives 0.333 × 30 = 9.99, not 10.
						if (this.gridPitchPaperMode == true)
						{
							double gridPitch = this.gridPitch;
							viewport.GridPitch = (double)System.Math.Round((double)1 / this.scale, 3) * gridPitch;
						}
						else
						{
							viewport.GridPitch = this.gridPitch;
						}
					}

					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// グリッド間隔を取得または設定します。
		/// </summary>
		/// <return>グリッドの間隔</return>
		public double GridPitch
		{
			get { return this.gridPitch; }
			set
			{
				if (this.gridPitch != value)
				{
					this.UpdateMember();

					this.Backup();

					this.gridPitch = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						// Uses the same conversion as `GridPitchPaperMode`, so a value set here is
						// taken in the current mode's units.
						if (this.gridPitchPaperMode == true)
						{
							double gridPitch = this.gridPitch;
							viewport.GridPitch = (double)System.Math.Round((double)1 / this.scale, 3) * gridPitch;
						}
						else
						{
							viewport.GridPitch = this.gridPitch;
						}
					}

					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// グリッドの起点を取得または設定します。
		/// </summary>
		/// <return>グリッドの起点</return>
		public Point GridOrigin
		{
			get { return this.gridOrigin; }
			set
			{
				if (this.gridOrigin != value)
				{
					this.UpdateMember();

					this.Backup();

					this.gridOrigin = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.GridOrigin = this.gridOrigin;
					}

					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 平面図用基準線の有効を取得または設定します。
		/// </summary>
		/// <return>平面図用基準線の有効状態</return>
		public bool EnabledPlanBasePoint
		{
			get { return this.enabledPlanBasePoint; }
			set
			{
				if (this.enabledPlanBasePoint != value)
				{
					this.UpdateMember();

					this.Backup();

					this.enabledPlanBasePoint = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.EnabledPlanBasePoint = this.enabledPlanBasePoint;
					}

					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 意匠図用基準線の有効を取得します。
		/// </summary>
		/// <return>意匠図用基準線の有効状態</return>
		public bool EnabledArchitectureBaseLine
		{
			// Has no setter here, so this flag cannot be changed through this member.
			get { return this.enabledArchitectureBaseLine; }
		}

		/// <summary>
		/// 高さ基準線の有効を取得または設定します。
		/// </summary>
		/// <return>高さ基準線の有効状態</return>
		public bool EnabledFloorHeightLine
		{
			get { return this.enabledFloorHeightLine; }
			set
			{
				if (this.enabledFloorHeightLine != value)
				{
					this.UpdateMember();

					this.Backup();

					this.enabledFloorHeightLine = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.EnabledFloorHeightLine = this.enabledFloorHeightLine;
					}

					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 修正を紙面寸法で行うを取得または設定します。
		/// </summary>
		/// <return>修正を紙面寸法で行うの有効状態</return>
		public bool PointReviseOnPaper
		{
			get
			{
				// The drawing-side viewport takes priority, so this returns its current value even
				// if it differs from the entity's own field.
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						bool pointReviseOnPaper = viewport.PointReviseOnPaper;

						return pointReviseOnPaper;
					}
				}
				return this.pointReviseOnPaper;
			}
			set
			{
				// Unlike the grid properties, `UpdateMember` runs before the comparison, so it is
				// called even when the value does not change.
				this.UpdateMember();

				if (this.pointReviseOnPaper != value)
				{
					this.Backup();

					this.pointReviseOnPaper = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.PointReviseOnPaper = this.pointReviseOnPaper;
					}

					// Only the window is flagged for redraw, not the whole layout, because this
					// setting affects how points are revised and not what the layout draws.
					this.Database.SetRedrawWindow(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 修正際に、角度を基準角度基準とするの有効を取得または設定します。
		/// </summary>
		/// <return>修正際に、角度を基準角度基準とするの有効状態</return>
		public bool EnabledPointReviseBaseAngle
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						bool enabledPointReviseBaseAngle = viewport.EnabledPointReviseBaseAngle;

						return enabledPointReviseBaseAngle;
					}
				}
				return this.enabledPointReviseBaseAngle;
			}
			set
			{
				this.UpdateMember();

				if (this.enabledPointReviseBaseAngle != value)
				{
					this.Backup();

					this.enabledPointReviseBaseAngle = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.EnabledPointReviseBaseAngle = this.enabledPointReviseBaseAngle;
					}

					// Flags only the window for redraw, matching `PointReviseOnPaper`.
					this.Database.SetRedrawWindow(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 修正際に基準となる角度を取得または設定します。
		/// </summary>
		/// <return>修正際に基準となる角度</return>
		public double PointReviseBaseAngle
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						double pointReviseBaseAngle = viewport.PointReviseBaseAngle;

						return pointReviseBaseAngle;
					}
				}
				return this.pointReviseBaseAngle;
			}
			set
			{
				this.UpdateMember();

				// The comparison is against the entity's own field, not against the getter, which
				// may return the drawing-side value instead.
				if (this.pointReviseBaseAngle != value)
				{
					this.Backup();

					this.pointReviseBaseAngle = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.PointReviseBaseAngle = this.pointReviseBaseAngle;
					}

					this.Database.SetRedrawWindow(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 修正禁止を取得または設定します。
		/// </summary>
		/// <return>修正禁止の状態</return>
		public bool Lock
		{
			get { return this.@lock; }
			set
			{
				if (this.@lock != value)
				{
					this.UpdateMember();

					this.Backup();

					this.@lock = value;

					// No redraw is requested, so toggling the lock has no visible effect until
					// something else triggers a redraw.
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.Lock = this.@lock;
					}
				}
			}
		}

		/// <summary>
		/// 図面の最背面表示を取得または設定します。
		/// </summary>
		/// <return>図面の最背面表示の状態</return>
		public bool NonBackground
		{
			get { return this.nonBackground; }
			set
			{
				if (this.nonBackground != value)
				{
					this.UpdateMember();

					this.Backup();

					this.nonBackground = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];

					// The redraw is requested only when a drawing-side viewport exists, unlike the
					// grid setters, which request it either way.
					if (viewport != null)
					{
						viewport.NonBackground = this.nonBackground;
						this.Database.SetRedrawLayout(this.LayoutID);
					}
				}
			}
		}

		/// <summary>
		/// 自動隠線処理を有効とするを取得または設定します。
		/// </summary>
		/// <return>自動隠線処理を有効とするの状態</return>
		public bool AutoHiddenLine
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.AutoHiddenLine;
					}
				}
				return this.autoHiddenLine;
			}
			set
			{
				this.UpdateMember();

				if (this.autoHiddenLine != value)
				{
					this.Backup();

					this.autoHiddenLine = value;
					// The counter is bumped on every toggle and passed to the drawing-side
					// viewport together with the flag, so each change carries a new number.
					this.hiddenLineNo++;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						viewport.AutoHiddenLine = this.autoHiddenLine;
						viewport.HiddenLineNo = this.hiddenLineNo;

						// Hidden-line results computed under the old setting are cleared, and
						// `UpdateDrawEntity` is set so the entities are rebuilt on the next draw.
						viewport.ClearAutoHiddenEntities();

						viewport.UpdateDrawEntity = true;

						this.Database.SetRedrawLayout(this.LayoutID);
					}
				}
			}
		}

		/// <summary>
		/// 隠線処理の設定を取得または設定します。
		/// </summary>
		/// <return>隠線処理の設定</return>
		public AutoHiddenLineSettings AutoHiddenLineSettings
		{
			get
			{
				// Callers get either a default instance or a clone, so editing the returned object
				// does not change this viewport.
				return this.autoHiddenLineSettings == null ? new AutoHiddenLineSettings() : this.autoHiddenLineSettings.Clone();
			}
			set
			{
				// A null value is ignored silently, so settings can never be reset to null through
				// this setter.
				if (value != null)
				{
					// Compares against the getter, so a null field counts as equal to a default
					// `AutoHiddenLineSettings`.
					if (this.AutoHiddenLineSettings.IsEqual(value) == false)
					{
						this.UpdateMember();

						this.Backup();

						// The field is created lazily and then filled by `Copy`, so the entity
						// keeps its own instance and never holds the caller's reference.
						if (this.autoHiddenLineSettings == null)
						{
							this.autoHiddenLineSettings = new AutoHiddenLineSettings();
						}
						this.autoHiddenLineSettings.Copy(value);

						ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
						if (viewport != null)
						{
							AutoHiddenLineSettings autoHiddenLineSettings = this.autoHiddenLineSettings;
							viewport.AutoHiddenLineSettings.Copy(autoHiddenLineSettings);

							// Hidden-line entities are cleared and redrawn only while automatic
							// hidden lines are on. The check reads the getter, which prefers the
							// drawing-side viewport's flag.
							if (this.AutoHiddenLine == true)
							{
								viewport.ClearAutoHiddenEntities();

								viewport.UpdateDrawEntity = true;
								this.Database.SetRedrawLayout(this.LayoutID);
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// 紙面左右のビューポートに対連するビューポートの名称を取得または設定する。（スペース無しのカンマ区切り）
		/// </summary>
		/// <returns>紙面左右のビューポートに対連するビューポートの名称</returns>
		public string ReferenceViewportNames
		{
			get
			{
				// A string stored by the setter is returned exactly as given, including any
				// spacing.
				if (this.referenceViewportNames != null)
				{
					return this.referenceViewportNames;
				}
				// With no stored string, the value is rebuilt from the comma-joined
				// `viewportNames` field, so "A,B" is split into A and B and then passed through
				// `GetCsvString`.
				List<string> names = new List<string>();
				if (!string.IsNullOrEmpty(this.viewportNames))
				{
					char[] splitChar = new char[] { ',' };
					names.AddRange(this.viewportNames.Split(splitChar));
				}

				return StringConvert.GetCsvString(names.ToArray());
			}
			set
			{
				// Null is treated as an empty string, so null and "" compare equal against a
				// getter that returns "".
				if (value == null)
				{
					value = "";
				}

				// Compares against the getter rather than the field, so the first assignment is
				// checked against the rebuilt text when no raw string has been stored yet.
				if (this.ReferenceViewportNames != value)
				{
					this.UpdateMember();
					this.Backup();

					this.referenceViewportNames = value;

					// The raw text is kept for the getter, while the parsed names feed both the
					// comma-joined field and the drawing-side array.
					List<string> viewportNames = StringConvert.SplitCsvString(value);
					if (viewportNames.Count > 0)
					{
						this.viewportNames = string.Join(",", viewportNames);
					}
					else
					{
						// An empty parse result is stored as null, not as an empty string, and
						// null is what the drawing-side viewport receives as well.
						this.viewportNames = null;
					}

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						if (viewportNames.Count > 0)
						{
							viewport.ViewportNames = viewportNames.ToArray();
						}
						else
						{
							viewport.ViewportNames = null;
						}
						viewport.UpdateDrawEntity = true;
						this.Database.SetRedrawLayout(this.LayoutID);
					}
				}
			}
		}

		/// <summary>
		/// 指定した図面属性のレイヤが対象であるかどうかを判定する値を取得します。
		/// </summary>
		/// <param name="layerID">図面属性ID</param>
		/// <return>対象であるかどうかを判定する状態</return>
		public Mask.Flags get_LayerMaskFlags(uint layerID)
		{
			// Reads the drawing-side mask first. Only without a drawing-side viewport does it fall
			// back to the entity's own mask, returning 0 when that mask was never created.
			if (this.Database != null)
			{
				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					return viewport.LayerMask[layerID];
				}
			}
			if (this.layerMask == null)
			{
				return 0;
			}
			else
			{
				return this.layerMask[layerID];
			}
		}

		/// <summary>
		/// 指定した図面属性のレイヤが対象であるかどうかを判定する値を設定します。
		/// </summary>
		/// <param name="layerID">図面属性ID</param>
		/// <param name="value">対象であるかどうかを判定する状態</param>
		public void set_LayerMaskFlags(uint layerID, Mask.Flags value)
		{
			this.UpdateMember();

			// The comparison goes through the getter, so it checks against the drawing-side flags
			// whenever that viewport exists.
			if (this.get_LayerMaskFlags(layerID) != value)
			{
				this.Backup();

				// The entity's mask is created only on the first real change, which is why the
				// getter must handle a null mask.
				if (this.layerMask == null)
				{
					this.layerMask = new Mask();
				}

				this.layerMask[layerID] = value;

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					// The whole entity mask is copied into the drawing-side mask, not just the one
					// flag, so any other drawing-side flags are overwritten as well.
					this.layerMask.CopyTo(viewport.LayerMask);
					viewport.UpdateDrawEntityByLayer = true;
					this.Database.SetRedrawLayout(this.LayoutID);
					// Besides the layer-based entity refresh and the layout redraw, shading
					// entities that depend on this viewport's ID are flagged for update.
					this.Database.SetUpdateShadingEntityByViewport(this.ID);
				}
			}
		}

		/// <summary>
		/// 呼び出し制御の「生成自動調整」で設定可能な属性フラグを取得または設定します。
		/// </summary>
		/// <return>呼び出し制御の「生成自動調整」で設定可能な属性フラグの状態</return>
		public Mask LayerMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						// Returns a clone, so flags changed on the result take effect only when
						// the mask is assigned back through the setter.
						return viewport.LayerMask.Clone();
					}
				}
				if (this.layerMask == null)
				{
					return new Mask();
				}
				else
				{
					return this.layerMask.Clone();
				}
			}
			set
			{
				this.UpdateMember();

				// A missing local mask and an empty incoming mask count as equal, so assigning an
				// empty `Mask` to a fresh viewport neither calls `Backup` nor creates the field.
				if (this.layerMask != null)
				{
					if (this.layerMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.layerMask == null)
				{
					this.layerMask = new Mask();
				}

				// The contents of `value` are copied into the entity's own mask, so later changes
				// to the caller's object do not reach this viewport.
				value.CopyTo(this.layerMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					this.layerMask.CopyTo(viewport.LayerMask);
					viewport.UpdateDrawEntityByLayer = true;
					this.Database.SetRedrawLayout(this.LayoutID);
					this.Database.SetUpdateShadingEntityByViewport(this.ID);
				}
			}
		}

		/// <summary>
		/// 呼び出し制御の「解除」で設定する対象外の属性フラグを取得または設定します。
		/// </summary>
		/// <return>呼び出し制御の「解除」で設定する対象外の属性フラグの状態</return>
		public ExternalMask ExternalLayerMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalLayerMask.Clone();
					}
				}
				if (this.externalLayerMask == null)
				{
					return new ExternalMask();
				}
				else
				{
					return this.externalLayerMask.Clone();
				}
			}
			set
			{
				// Follows the same compare, copy and propagate steps as `LayerMask`, but for the
				// external layer mask type.
				this.UpdateMember();

				if (this.externalLayerMask != null)
				{
					if (this.externalLayerMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.externalLayerMask == null)
				{
					this.externalLayerMask = new ExternalMask();
				}

				value.CopyTo(this.externalLayerMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					this.externalLayerMask.CopyTo(viewport.ExternalLayerMask);
					viewport.UpdateDrawEntityByLayer = true;
					this.Database.SetRedrawLayout(this.LayoutID);
					this.Database.SetUpdateShadingEntityByViewport(this.ID);
				}
			}
		}

		/// <summary>
		/// 呼び出し制御の「解除」で設定する対象外のグループ化属性フラグを取得または設定します。
		/// </summary>
		/// <return>呼び出し制御の「解除」で設定する対象外のグループ化属性フラグの状態</return>
		/// <remarks>解除対象の属性を複数設定すると、「いずれか」と「すべて」の条件に設定できる。</remarks>
		public Mask ExternalGroupMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalGroupMask.Clone();
					}
				}
				if (this.externalGroupMask == null)
				{
					return new Mask();
				}
				else
				{
					return this.externalGroupMask.Clone();
				}
			}
			set
			{
				this.UpdateMember();

				if (this.externalGroupMask != null)
				{
					if (this.externalGroupMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.externalGroupMask == null)
				{
					this.externalGroupMask = new Mask();
				}

				value.CopyTo(this.externalGroupMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					// Only the drawing-side mask is updated here. No entity refresh, redraw or
					// shading update is requested.
					this.externalGroupMask.CopyTo(viewport.ExternalGroupMask);
				}
			}
		}

		/// <summary>
		/// 印刷設定を取得または設定します。
		/// </summary>
		/// <return>印刷設定</return>
		/// <remarks>要素数を0にしてデータ参照を行うことで複製をすることができなくなったため</remarks>
		public PrintDesigns LayerPrintDesigns
		{
			get
			{
				// Unlike the external variant, this getter never reads the drawing-side viewport
				// and returns only the entity's stored designs.
				if (this.layerPrintDesigns == null)
				{
					return new PrintDesigns();
				}
				else
				{
					return this.layerPrintDesigns.Clone();
				}
			}
			set
			{
				// The equality check runs before `UpdateMember`, so an unchanged value skips that
				// call entirely.
				if (PrintDesigns.Equals(this.layerPrintDesigns, value) == true)
				{
					return;
				}

				this.UpdateMember();
				this.Backup();

				// Both null and an empty collection are stored as null, and the drawing-side
				// collection is cleared in that case instead of being copied into.
				if (value == null)
				{
					this.layerPrintDesigns = null;
				}
				else if (value.Count == 0)
				{
					this.layerPrintDesigns = null;
				}
				else
				{
					this.layerPrintDesigns = value.Clone();
				}

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					if (this.layerPrintDesigns == null)
					{
						viewport.LayerPrintDesigns.Clear();
					}
					else
					{
						this.layerPrintDesigns.CopyTo(viewport.LayerPrintDesigns);
					}
					viewport.UpdateDrawEntityByLayer = true;
					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 印刷設定を取得または設定します。
		/// </summary>
		/// <return>印刷設定</return>
		/// <remarks>要素数を0にしてデータ参照を行うことで複製をすることができなくなったため</remarks>
		public ExternalPrintDesigns ExternalLayerPrintDesigns
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalLayerPrintDesigns.Clone();
					}
				}

				if (this.externalLayerPrintDesigns == null)
				{
					return new ExternalPrintDesigns();
				}
				else
				{
					return this.externalLayerPrintDesigns.Clone();
				}
			}
			set
			{
				// Here `UpdateMember` runs before the equality check, unlike `LayerPrintDesigns`.
				// A null or empty value is again stored as null.
				this.UpdateMember();

				if (ExternalPrintDesigns.Equals(this.externalLayerPrintDesigns, value) == true)
				{
					return;
				}

				this.Backup();

				if (value == null)
				{
					this.externalLayerPrintDesigns = null;
				}
				else if (value.Count == 0)
				{
					this.externalLayerPrintDesigns = null;
				}
				else
				{
					this.externalLayerPrintDesigns = value.Clone();
				}

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					if (this.externalLayerPrintDesigns == null)
					{
						viewport.ExternalLayerPrintDesigns.Clear();
					}
					else
					{
						this.externalLayerPrintDesigns.CopyTo(viewport.ExternalLayerPrintDesigns);
					}
					viewport.UpdateDrawEntityByLayer = true;
					this.Database.SetRedrawLayout(this.LayoutID);
				}
			}
		}

		/// <summary>
		/// 指定した属性が対象外となるかを取得または設定します。
		/// </summary>
		/// <param name="layerID">属性</param>
		/// <return>対象外となるかを判定する状態</return>
		/// <remarks>伏図</remarks>
		[System.Runtime.CompilerServices.IndexerName("MaskedFloors")]
		public List<string> this[uint layerID]
		{
			// The `IndexerName` attribute exposes this indexer under the name MaskedFloors to
			// languages that call indexers by name. The getter returns null when neither a
			// drawing-side viewport nor an entity floor mask exists.
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.FloorMask[layerID];
					}
				}
				if (this.floorMask == null)
				{
					return null;
				}
				else
				{
					return this.floorMask[layerID];
				}
			}
			set
			{
				this.UpdateMember();

				// `!=` compares list references, so assigning a different list with the same
				// contents still counts as a change.
				if (this[layerID] != value)
				{
					this.Backup();

					if (this.floorMask == null)
					{
						this.floorMask = new FloorMask();
					}

					this.floorMask[layerID] = value;

					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						this.floorMask.CopyTo(viewport.FloorMask);
						viewport.UpdateDrawEntity = true;
						this.Database.SetRedrawLayout(this.LayoutID);
						this.Database.SetUpdateShadingEntityByViewport(this.ID);
					}
				}
			}
		}

		/// <summary>
		/// グリッド敷地断面図に対して見せたくない伏図情報を設定する.
		/// </summary>
		/// <return>対象外となるかを判定する状態</return>
		/// <remarks>伏図</remarks>
		public FloorMask FloorMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.FloorMask.Clone();
					}
				}

				if (this.floorMask == null)
				{
					return new FloorMask();
				}
				else
				{
					return this.floorMask.Clone();
				}
			}
			set
			{
				this.UpdateMember();

				// Uses the same empty-versus-missing rule as `LayerMask`. Changes set
				// `UpdateDrawEntity`, not the layer-based flag, and also request a shading update.
				if (this.floorMask != null)
				{
					if (this.floorMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.floorMask == null)
				{
					this.floorMask = new FloorMask();
				}

				value.CopyTo(this.floorMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					this.floorMask.CopyTo(viewport.FloorMask);
					viewport.UpdateDrawEntity = true;
					this.Database.SetRedrawLayout(this.LayoutID);
					this.Database.SetUpdateShadingEntityByViewport(this.ID);
				}
			}
		}

		/// <summary>
		/// 対象外の伏図を取得または設定します。
		/// </summary>
		/// <return>対象外の伏図の図面属性</return>
		/// <remarks>切断面が水平のビューポートのみ有効</remarks>
		public ExternalFloorMask ExternalFloorMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalFloorMask.Clone();
					}
				}

				if (this.externalFloorMask == null)
				{
					return new ExternalFloorMask();
				}
				else
				{
					return this.externalFloorMask.Clone();
				}
			}
			set
			{
				// Follows the same pattern as `FloorMask`, for the external floor mask type.
				this.UpdateMember();

				if (this.externalFloorMask != null)
				{
					if (this.externalFloorMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.externalFloorMask == null)
				{
					this.externalFloorMask = new ExternalFloorMask();
				}

				value.CopyTo(this.externalFloorMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					this.externalFloorMask.CopyTo(viewport.ExternalFloorMask);
					viewport.UpdateDrawEntity = true;
					this.Database.SetRedrawLayout(this.LayoutID);
					this.Database.SetUpdateShadingEntityByViewport(this.ID);
				}
			}
		}

		/// <summary>
		/// 対象外のグループ化対象階を取得または設定します。
		/// </summary>
		/// <return>対象外のグループ化対象階の図面属性</return>
		public FloorMask ExternalGroupFloorMask
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalGroupFloorMask.Clone();
					}
				}

				if (this.externalGroupFloorMask == null)
				{
					return new FloorMask();
				}
				else
				{
					return this.externalGroupFloorMask.Clone();
				}
			}
			set
			{
				this.UpdateMember();

				if (this.externalGroupFloorMask != null)
				{
					if (this.externalGroupFloorMask.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.IsEmpty == true)
				{
					return;
				}

				this.Backup();

				if (this.externalGroupFloorMask == null)
				{
					this.externalGroupFloorMask = new FloorMask();
				}

				value.CopyTo(this.externalGroupFloorMask);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					// Only the drawing-side copy is updated. No redraw or entity refresh is
					// requested, matching `ExternalGroupMask`.
					this.externalGroupFloorMask.CopyTo(viewport.ExternalGroupFloorMask);
				}
			}
		}


		/// <summary>
		/// その他伏図使用を取得または設定します。
		/// </summary>
		/// <return>その他伏図使用の状態</return>
		/// <remarks>切断面が水平のビューポートのみ有効</remarks>
		public ExternalDoubleSingleStatus ExternalDoubleSingleStatus
		{
			get
			{
				if (this.Database != null)
				{
					ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
					if (viewport != null)
					{
						return viewport.ExternalDoubleSingleStatus.Clone();
					}
				}

				if (this.externalDoubleSingleStatus == null)
				{
					return new ExternalDoubleSingleStatus();
				}
				else
				{
					return this.externalDoubleSingleStatus.Clone();
				}
			}
			set
			{
				this.UpdateMember();

				// Emptiness is tested with `Count` instead of `IsEmpty`, but a missing local value
				// and an empty incoming one still count as equal.
				if (this.externalDoubleSingleStatus != null)
				{
					if (this.externalDoubleSingleStatus.Equals(value) == true)
					{
						return;
					}
				}
				else if (value.Count == 0)
				{
					return;
				}

				this.Backup();

				if (this.externalDoubleSingleStatus == null)
				{
					this.externalDoubleSingleStatus = new ExternalDoubleSingleStatus();
				}

				value.CopyTo(this.externalDoubleSingleStatus);

				ValleLia.Drawing.Viewport viewport = this.Database.Viewports[base.ID];
				if (viewport != null)
				{
					this.externalDoubleSingleStatus.CopyTo(viewport.ExternalDoubleSingleStatus);
					viewport.UpdateDrawEntity = true;
					this.Database.SetRedrawLayout(this.LayoutID);

					// In addition to this viewport's own refresh, other viewports' bar entities
					// that use this viewport's ID as their base are flagged for update.
					this.Database.SetUpdateDrawEntityOfViewportBarsByBaseViewportID(this.ID);
				}
			}
		}
		#endregion

	}
}
