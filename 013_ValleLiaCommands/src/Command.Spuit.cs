/*
 * Runs the picking ("spuit") modes of a command and the command's database flush and undo steps.
 * Each Start method first calls CancelSpuit, then builds a pick item, gives it a Name string,
 * stores it in spuitItem and starts it. The matching Spuited callback reads spuitItem back by type
 * and branches on that Name to a panel, the clipboard or an On... hook, then ends the item, clears
 * spuitItem and reactivates selectItem. CancelSpuit does the same teardown through the cancel
 * hooks. The flush, cancel, restore and undo methods close and reopen the database backup, and
 * flushCount counts how many flushes Undo may step back.
 */
using System;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>コマンドのアプリ定義基本クラス</summary>
	public abstract partial class Command
	{
		/// <summary>レイヤをスポイトする</summary>
		public virtual void StartSpuitLayer() {
			// Cancelling first runs the previous pick's cancel hook and releases its panel button
			// before spuitItem is overwritten, so at most one pick is held at a time.
			CancelSpuit();
			SpuitEntity spuit = new SpuitEntity();
			// The Name is the dispatch key: SpuitingEntity, SpuitedEntity and CancelSpuit compare
			// it with this exact string to route to the layer panel.
			spuit.Name = "Spuit.Entity.Layer";
			spuit.Command = this;
			spuit.DrawingMode = this.SelectDrawingMode;
			spuit.OperationMessage = "参照する要素を選択します";
			spuit.CursorName = null;
			// The Spuiting and Spuited methods find the active pick only through this field.
			this.spuitItem = spuit;
			spuit.Start();
			LayerPanel layerPanel = this.layerPanel;
			if (layerPanel != null) {
				// The button stays pressed while picking; SpuitedEntity or CancelSpuit releases
				// it.
				layerPanel.SpuitButtonChecked = true;
			}
		}
		/// <summary>要素をスポイトする</summary>
		public void StartSpuit(string key, string operationMessage, string cursorName, bool fromDialog, SpuitEntity.TooltipTextTypes tooltipTextType) {
			this.CancelSpuit();
			SpuitEntity spuit = new SpuitEntity();
			// With fromDialog true, SpuitedEntity and CancelSpuit end the pick and reactivate
			// selectItem before calling the hook, not after it.
			spuit.Name = fromDialog ? "Spuit.Entity.Command.FromDialog" : "Spuit.Entity.Command";
			spuit.Command = this;
			spuit.DrawingMode = this.SelectDrawingMode;
			spuit.Key = key;
			spuit.OperationMessage = operationMessage;
			spuit.CursorName = cursorName;
			spuit.TooltipTextType = tooltipTextType;
			this.spuitItem = spuit;
			spuit.Start();
			Application.MainForm.FocusToActiveDrawingPanel(true);
		}
		/// <summary>要素をスポイトする</summary>
		public void StartSpuit(string key, string operationMessage, string cursorName, bool fromDialog) {
			// Shorter overloads default to fromDialog false and TooltipTextTypes.None; the
			// message-only ones also use the key "Spuit" and no cursor.
			this.StartSpuit(key, operationMessage, cursorName, fromDialog, SpuitEntity.TooltipTextTypes.None);
		}
		/// <summary>要素をスポイトする</summary>
		public void StartSpuit(string key, string operationMessage, string cursorName) {
			this.StartSpuit(key, operationMessage, cursorName, false, SpuitEntity.TooltipTextTypes.None);
		}
		/// <summary>要素を基準にして作図するためにスポイトする</summary>
		public void StartSpuit(string operationMessage, SpuitEntity.TooltipTextTypes tooltipTextType) {
			this.StartSpuit("Spuit", operationMessage, null, false, tooltipTextType);
		}
		/// <summary>要素を基準にして作図するためにスポイトする</summary>
		public void StartSpuit(string operationMessage) {
			this.StartSpuit("Spuit", operationMessage, null, false, SpuitEntity.TooltipTextTypes.None);
		}
		/// <summary>スポイト中かどうかの判定を行う</summary>
		public bool SpuitingEntity(DbEntity entity) {
			// When spuitItem is a height, distance, line or angle pick, the cast gives null and
			// the result is false.
			SpuitEntity spuit = this.spuitItem as SpuitEntity;
			if (spuit != null) {
				// Layer mode accepts an Entity only if its LayerID is in the layer panel's Layers;
				// with no panel or a non-Entity it refuses.
				if (spuit.Name == "Spuit.Entity.Layer") {
					ValleLia.Entities.Entity ent = entity as ValleLia.Entities.Entity;
					if (ent != null && this.layerPanel != null) {
						return this.layerPanel.Layers.Contains(ent.LayerID);
					}
					return false;
				} else if (spuit.Name == "Spuit.Entity.Design") {
					// Design mode accepts any Entity, whatever its layer.
					return entity as ValleLia.Entities.Entity != null;
				} else {
					// The Command, FromDialog and Height names all defer to the command's
					// OnSpuitingEntity hook with the pick's key.
					return this.OnSpuitingEntity(spuit.Key, entity);
				}
			}
			return false;
		}
		/// <summary>要素をスポイトしたときの処理を行う</summary>
		public void SpuitedEntity(DbEntity entity) {
			SpuitEntity spuit = this.spuitItem as SpuitEntity;
			if (spuit != null) {
				if (spuit.Name == "Spuit.Entity.Layer") {
					ValleLia.Entities.Entity ent = entity as ValleLia.Entities.Entity;
					if (ent != null && this.layerPanel != null) {
						LayerPanel lp = this.layerPanel;
						// If the entity is not an Entity or no panel exists, no layer is selected,
						// but the pick still ends in the teardown below.
						this.layerPanel.SelectedLayer = lp.Layers.FindLayer(ent.LayerID);
						this.layerPanel.SpuitButtonChecked = false;
					}
				} else if (spuit.Name == "Spuit.Entity.Design") {
					if (this.designPanel != null) {
						// isOk records whether single-pen width and pattern were taken, so the
						// layer fallback below picks the LayerSingle values instead of the Layer
						// values.
						bool isOk = false;
						SingleLine sLine = entity as SingleLine;
						//線は単数のみスポイト
						if (sLine != null) {
							this.designPanel.SetSpuitColor(sLine.PenColor);
							this.designPanel.SetSpuitWidth(sLine.SinglePenWidth);
							this.designPanel.SetSpuitPattern(sLine.SinglePenPattern);
							isOk = true;
							this.designPanel.SpuitButtonChecked = false;
						} else {
							FacilityEntity fe = entity as FacilityEntity;
							if (fe != null) {
								this.designPanel.SetSpuitColor(fe.PenColor);
								// A FacilityEntity gives single-pen values only when a current
								// viewport exists and IsSingle holds for it; otherwise its normal
								// pen values are used and isOk stays false.
								if (database.CurrentViewport != null && fe.IsSingle(database.CurrentViewport.ID)) {
									this.designPanel.SetSpuitWidth(fe.SinglePenWidth);
									this.designPanel.SetSpuitPattern(fe.SinglePenPattern);
									isOk = true;
								} else {
									this.designPanel.SetSpuitWidth(fe.PenWidth);
									this.designPanel.SetSpuitPattern(fe.PenPattern);
								}
								this.designPanel.SpuitButtonChecked = false;
							} else {
								// For a non-Entity nothing is copied and the button is not
								// released, though the pick still ends below.
								ValleLia.Entities.Entity en = entity as ValleLia.Entities.Entity;
								if (en != null) {
									this.designPanel.SetSpuitColor(en.PenColor);
									this.designPanel.SetSpuitWidth(en.PenWidth);
									this.designPanel.SetSpuitPattern(en.PenPattern);
									this.designPanel.SpuitButtonChecked = false;
								}
							}
						}
						//色、線幅、線種の表示色が明示的に選択されていない場合の設定
						if (this.designPanel.UseDisplayDesign) {
							ValleLia.Entities.Entity en = entity as ValleLia.Entities.Entity;
							if (en != null) {
								// A panel value of 0 is replaced by the layer's value; for
								// example, a SingleLine (isOk true) leaving Width at 0 gets
								// LayerSinglePenWidth, while a non-single FacilityEntity gets
								// LayerPenWidth.
								if (this.designPanel.Color == 0)
									this.designPanel.SetSpuitColor(en.LayerPenColor);
								if (this.designPanel.Width == 0) {
									if (!isOk)
										this.designPanel.SetSpuitWidth(en.LayerPenWidth);
									else
										this.designPanel.SetSpuitWidth(en.LayerSinglePenWidth);
								}
								if (this.designPanel.Pattern == 0) {
									if (!isOk)
										this.designPanel.SetSpuitPattern(en.LayerPenPattern);
									else
										this.designPanel.SetSpuitPattern(en.LayerSinglePenPattern);
								}
							}
						}
						//スポイト開始時の リボン選択状態に戻す
						int index = spuit.StartedRibbonSelectedIndex;
						// StartSpuitDesign recorded the ribbon index; only non-negative values are
						// restored.
						if (index >= 0) {
							Application.MainForm.RibbonSelectedIndex = index;
						}
						//対応する リボンページを選択状態にする
						RibbonPage page = this.ribbonPage;
						if (page != null) {
							RibbonItem item = page.GetRibbonItem(this.designPanel);
							if (item != null) {
								item.ShowRibbonItemForm();
							}
						}
						//デザインダイアログのサブパネルの要素スポイトイベントを通知する
						IDesignDialogSubPanel subPanel = this.designPanel.SubPanelOnDropDown as IDesignDialogSubPanel;
						if (subPanel != null) {
							subPanel.SpuitedEntity(this.designPanel, entity);
						}
						// The design change is reported only after all values, the ribbon and the
						// sub-panel are updated, and then the dropdown is reopened.
						this.OnDesignChanged(DesignPanel.DesignItemType.Design);
						this.designPanel.ShowDropDown();
					}
				} else if (spuit.Name == "Spuit.Entity.Command") {
					OnSpuitedEntity(spuit.Key, entity);
				} else if (spuit.Name == "Spuit.Entity.Command.Height") {
					// This Height case yields the same result as SpuitedEntityHeight: the base
					// floor name and height are filled by the pick item and passed to the hook.
					string baseFloor = "";
					double height = 0;
					spuit.GetBaseFloorNameAndEntityHeight(entity, ref baseFloor, ref height);
					OnSpuitedEntityHeight(spuit.Key, baseFloor, height);
				} else if (spuit.Name == "Spuit.Entity.Command.FromDialog") {
					// Teardown happens before the hook and the branch returns, so a pick the hook
					// starts is not cleared by the common teardown below.
					spuit.End();
					this.spuitItem = null;
					SelectItem se = this.selectItem;
					if (se != null) {
						se.Activated();
					}
					OnSpuitedEntity(spuit.Key, entity);
					return;
				}
				// Shared teardown for all other names, including Layer and Design picks where
				// nothing was applied.
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
			}
		}
		/// <summary>要素が持つ高さをスポイトする</summary>
		public void StartSpuitEntityHeight(string key, string operationMessage, string cursorName) {
			this.CancelSpuit();
			SpuitEntity spuit = new SpuitEntity();
			spuit.Name = "Spuit.Entity.Command.Height";
			spuit.Command = this;
			spuit.DrawingMode = this.SelectDrawingMode;
			spuit.Key = key;
			spuit.OperationMessage = operationMessage;
			spuit.CursorName = cursorName;
			spuit.TooltipTextType = SpuitEntity.TooltipTextTypes.None;
			this.spuitItem = spuit;
			spuit.Start();
			Application.MainForm.FocusToActiveDrawingPanel(true);
		}
		/// <summary>スポイト中かどうかの判定を要素が持つ高さをする</summary>
		public bool SpuitingEntityHeight(DbEntity entity) {
			SpuitEntity spuit = this.spuitItem as SpuitEntity;
			if (spuit != null) {
				// Only the type is checked, not the Name; any SpuitEntity pick is passed to the
				// height hook.
				return this.OnSpuitingEntityHeight(spuit.Key, entity);
			}
			return false;
		}
		/// <summary>要素が持つ高さをスポイトしたときの処理を行う</summary>
		public void SpuitedEntityHeight(DbEntity entity) {
			SpuitEntity spuit = this.spuitItem as SpuitEntity;
			if (spuit != null) {
				// Other SpuitEntity names end here without calling any hook.
				if (spuit.Name == "Spuit.Entity.Command.Height") {
					string baseFloor = "";
					double height = 0;
					spuit.GetBaseFloorNameAndEntityHeight(entity, ref baseFloor, ref height);
					OnSpuitedEntityHeight(spuit.Key, baseFloor, height);
				}
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
			}
		}
		/// <summary>ビューポートの基準角度を２点でスポイトする</summary>
		public void StartSpuitViewportBaseAngleByPoints(Viewport viewport) {
			this.CancelSpuit();
			SpuitAngleByPoints spuit = new SpuitAngleByPoints();
			spuit.Name = "Spuit.ViewportBaseAngle.Points";
			spuit.Command = this;
			spuit.Viewport = viewport;
			// Angle picks always use the viewport bar drawing mode, not the command's selection
			// mode.
			spuit.DrawingMode = DrawingMode.ViewportBar;
			spuit.ToolTipText = "基準角度の取得";
			spuit.OperationMessage = "基準角度になる２点を指定します";
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>ビューポートの基準角度をスポイトした角度を格納する</summary>
		public void SpuitedAngleByPoints(double angle) {
			SpuitAngleByPoints spuit = this.spuitItem as SpuitAngleByPoints;
			if (spuit != null) {
				//アングル測定からの場合はプロパティの変更を行う
				Viewport vp = spuit.Viewport;
				// The ID is taken before the pick ends so OnDrawingPlaneChanged can be told which
				// viewport changed.
				uint vpNo = vp.ID;
				vp.EnabledPointReviseBaseAngle = true;
				spuit.Viewport.PointReviseBaseAngle = angle;
				//履歴の追加
				SelectPointViewportSettingDialog.AddBaseAngleHistory(angle);
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
				this.OnDrawingPlaneChanged(vpNo);
			}
		}
		/// <summary>ビューポートの基準角度を線でスポイトする</summary>
		public void StartSpuitViewportBaseAngleByLine(Viewport viewport) {
			this.CancelSpuit();
			SpuitAngleByLine spuit = new SpuitAngleByLine();
			spuit.Name = "Spuit.ViewportBaseAngle.Line";
			spuit.Command = this;
			spuit.Viewport = viewport;
			spuit.DrawingMode = DrawingMode.ViewportBar;
			// A viewport bar gets azimuth wording, no point revision on paper, and the Dropper
			// cursor; other viewports use the base-angle wording.
			if (viewport.IsViewportBar) {
				spuit.ToolTipText = "基準の方位角の取得";
				spuit.OperationMessage = "基準の方位角になる線分を指定します";
			} else {
				spuit.ToolTipText = "基準角度の取得";
				spuit.OperationMessage = "基準角度になる線分を指定します";
			}
			if (viewport.IsViewportBar) {
				spuit.DisabledPointReviseOnPaperl = true;
				spuit.CursorName = "Dropper";
			}
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>ビューポートの基準角度をスポイトした角度を格納する</summary>
		public void SpuitedAngleByLine(double angle) {
			SpuitAngleByLine spuit = this.spuitItem as SpuitAngleByLine;
			if (spuit != null) {
				// The angle is flipped by 180 when it points more than about 90 from the view
				// direction; the 0.1 margin keeps tmp = 90 unflipped, while tmp = -90 is flipped
				// because it is below -89.9.
				if (spuit.Viewport.IsViewportBar) {
					//アジマス測定からの場合はプロパティの変更を行う
					if (spuit.Viewport.View.Elevation > 90.0) {
						double tmp = Angle.Revise(angle + spuit.Viewport.View.Direction);
						if (tmp > 90.1 || tmp < -89.9) {
							angle = Angle.Revise(angle - 180);
						}
						angle = -angle;
					} else {
						double tmp = Angle.Revise(angle - spuit.Viewport.View.Direction);
						if (tmp > 90.1 || tmp < -89.9) {
							angle = Angle.Revise(angle - 180);
						}
					}
					spuit.Viewport.EnabledPointReviseBaseAngle = true;
					spuit.Viewport.PointReviseBaseAngle = angle;
					spuit.End();
					this.spuitItem = null;
					SelectItem ss = this.selectItem;
					if (ss != null) {
						ss.Activated();
					}
					int viewportBarNo = spuit.Viewport.ViewportBarNo;
					// The document gets the bar number after a "|" separator, e.g. bar 3 gives
					// "Doc.ViewportBar.Spuited|3"; this path adds no history entry.
					this.document.OnCommand("Doc.ViewportBar.Spuited|" + viewportBarNo.ToString());
				} else {
					//アングル測定からの場合はプロパティの変更を行う
					Viewport vp = spuit.Viewport;
					uint vpNo = vp.ID;
					vp.EnabledPointReviseBaseAngle = true;
					spuit.Viewport.PointReviseBaseAngle = angle;
					//履歴の追加
					SelectPointViewportSettingDialog.AddBaseAngleHistory(angle);
					spuit.End();
					this.spuitItem = null;
					SelectItem ss = this.selectItem;
					if (ss != null) {
						ss.Activated();
					}
					this.OnDrawingPlaneChanged(vpNo);
					// Unlike the points path, the line path for plain viewports also requests a
					// rubber redraw.
					this.SetRedrawRubber();
				}
			}
		}
		/// <summary>高さをスポイトする(コマンド用)</summary>
		public void StartSpuitHeight(string key, string operationMessage) {
			this.CancelSpuit();
			SpuitHeight spuit = new SpuitHeight();
			// The "Spuit.Height.Command" name sends the height to OnSpuitedHeight; the "Clipbord"
			// variant below copies it instead.
			spuit.Name = "Spuit.Height.Command";
			spuit.Command = this;
			spuit.Key = key;
			spuit.CursorName = "DropperPoint";
			spuit.OperationMessage = operationMessage;
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>高さをスポイトした高さ情報をクリップボードに複写する</summary>
		public void StartSpuitHeight() {
			this.CancelSpuit();
			SpuitHeight spuit = new SpuitHeight();
			spuit.Name = "Spuit.Height.Clipbord";
			spuit.Command = this;
			spuit.CursorName = "DropperPoint";
			spuit.OperationMessage = "高さを取得する位置を指定します";
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>高さをスポイトしたときの処理を行う</summary>
		public void SpuitedHeight(double height) {
			SpuitHeight spuit = this.spuitItem as SpuitHeight;
			if (spuit != null) {
				if (spuit.Name == "Spuit.Height.Clipbord") {
					// The clipboard gets both the double and its text; passing true to
					// SetDataObject keeps the data after the application exits.
					DataObject data = new DataObject();
					data.SetData(height);
					data.SetText(height.ToString());
					Clipboard.SetDataObject(data, true);
				} else if (spuit.Name == "Spuit.Height.Command") {
					this.OnSpuitedHeight(spuit.Key, height);
				}
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
			}
		}
		/// <summary>距離をスポイトする(コマンド用)</summary>
		public void StartSpuitDistance(string key, string operationMessage) {
			this.CancelSpuit();
			SpuitDistance spuit = new SpuitDistance();
			spuit.Name = "Spuit.Distance.Command";
			spuit.Command = this;
			spuit.Key = key;
			// Distance and line picks take the database's drawing mode rather than
			// SelectDrawingMode.
			spuit.DrawingMode = this.database.DrawingMode;
			spuit.ToolTipText = "距離の取得";
			spuit.OperationMessage = operationMessage;
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>距離をスポイトした値をクリップボードに複写する</summary>
		public void StartSpuitDistance() {
			this.CancelSpuit();
			SpuitDistance spuit = new SpuitDistance();
			spuit.Name = "Spuit.Distance.Clipbord";
			spuit.Command = this;
			spuit.DrawingMode = this.database.DrawingMode;
			spuit.ToolTipText = "距離の取得";
			spuit.OperationMessage = "距離を取得する２点を指定します";
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>距離をスポイトしたときの処理を行う</summary>
		public void SpuitedDistance(double distance) {
			SpuitDistance spuit = this.spuitItem as SpuitDistance;
			if (spuit != null) {
				if (spuit.Name == "Spuit.Distance.Clipbord") {
					DataObject data = new DataObject();
					data.SetData(distance);
					data.SetText(distance.ToString());
					Clipboard.SetDataObject(data, true);
				} else if (spuit.Name == "Spuit.Distance.Command") {
					this.OnSpuitedDistance(spuit.Key, distance);
				}
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
			}
		}
		/// <summary>線をスポイトする</summary>
		public void StartSpuitLine(string key, string operationMessage, string toolTipText) {
			this.CancelSpuit();
			SpuitLine spuit = new SpuitLine();
			spuit.Name = "Spuit.Line.Command";
			spuit.Command = this;
			spuit.Key = key;
			spuit.DrawingMode = this.database.DrawingMode;
			spuit.OperationMessage = operationMessage;
			spuit.ToolTipText = toolTipText;
			this.spuitItem = spuit;
			spuit.Start();
		}
		/// <summary>線をスポイトする</summary>
		public void StartSpuitLine(string key) {
			// The default texts prompt for a segment to align an element's direction.
			this.StartSpuitLine(key, "要素の向きを合わせる線分を指定します", "線分に向きを合わせる");
		}
		/// <summary>線をスポイトしたときの処理を行う</summary>
		public void SpuitedLine(SelectedLine item) {
			SpuitLine spuit = this.spuitItem as SpuitLine;
			if (spuit != null) {
				// Only the Command name reaches the hook; any other name just ends the pick.
				if (spuit.Name == "Spuit.Line.Command") {
					this.OnSpuitedLine(spuit.Key, item);
				}
				spuit.End();
				this.spuitItem = null;
				SelectItem ss = this.selectItem;
				if (ss != null) {
					ss.Activated();
				}
			}
		}
		/// <summary>配置モード用クラスのデザインをスポイトする</summary>
		public void StartSpuitDesign() {
			this.CancelSpuit();
			SpuitEntity spuit = new SpuitEntity();
			spuit.Name = "Spuit.Entity.Design";
			spuit.Command = this;
			spuit.DrawingMode = this.SelectDrawingMode;
			spuit.OperationMessage = "参照する要素を選択します";
			spuit.CursorName = null;
			// Saved so SpuitedEntity can return the ribbon to this page after the design is
			// picked.
			spuit.StartedRibbonSelectedIndex = Application.MainForm.RibbonSelectedIndex;
			this.spuitItem = spuit;
			spuit.Start();
			DesignPanel designPanel = this.designPanel;
			if (designPanel != null) {
				designPanel.SpuitButtonChecked = true;
			}
		}
		/// <summary>スポイト中かどうかの判定を行う</summary>
		public bool IsSpuiting() {
			return this.spuitItem != null;
		}
		/// <summary>スポイト中かどうかの判定を行う ビューポートIDを指定する</summary>
		public bool IsSpuitingViewportBaseAngle(uint viewportID) {
			SelectItem item = this.spuitItem;
			if (item == null)
				return false;
			// Only the two angle picks are tied to a viewport; every other pick returns false.
			SpuitAngleByPoints sp = item as SpuitAngleByPoints;
			if (sp != null) {
				return sp.Viewport.ID == viewportID;
			}
			SpuitAngleByLine sl = item as SpuitAngleByLine;
			if (sl != null) {
				return sl.Viewport.ID == viewportID;
			}
			return false;
		}
		/// <summary>スポイト中のキーを取得する</summary>
		public string GetSpuitKey() {
			SpuitEntity spuit;
			if (this.spuitItem == null)
				return "";
			// Only SpuitEntity picks report a key; height, distance and line picks return "" even
			// though they hold one.
			spuit = this.spuitItem as SpuitEntity;
			if (spuit != null) {
				return spuit.Key;
			}
			return "";
		}
		/// <summary>スポイトをキャンセルする</summary>
		public void CancelSpuit() {
			if (this.spuitItem != null) {
				// Layer and Design picks only release their buttons; Command and Height names call
				// the cancel hook before the teardown; FromDialog tears down first, calls the hook
				// last and returns.
				if (this.spuitItem.Name.StartsWith("Spuit.Entity.")) {
					SpuitEntity se = this.spuitItem as SpuitEntity;
					if (se != null) {
						if (se.Name == "Spuit.Entity.Layer") {
							LayerPanel layerPanel = this.layerPanel;
							if (layerPanel != null) {
								layerPanel.SpuitButtonChecked = false;
							}
						} else if (se.Name == "Spuit.Entity.Design") {
							DesignPanel designPanel = this.designPanel;
							if (designPanel != null) {
								designPanel.SpuitButtonChecked = false;
							}
						} else if (se.Name == "Spuit.Entity.Command") {
							OnCancelSpuitEntity(se.Key);
						} else if (se.Name == "Spuit.Entity.Command.Height") {
							OnCancelSpuitEntityHeight(se.Key);
						} else if (se.Name == "Spuit.Entity.Command.FromDialog") {
							se.End();
							this.spuitItem = null;
							Application.MainForm.RepeatMouseMoveEnterDrawingPanel(false);
							SelectItem sel = this.selectItem;
							if (sel != null) {
								sel.Activated();
							}
							OnCancelSpuitEntity(se.Key);
							return;
						}
					}
				} else if (this.spuitItem.Name == "Spuit.Height.Command") {
					SpuitHeight sh = this.spuitItem as SpuitHeight;
					if (sh != null) {
						this.OnCancelSpuitHeight(sh.Key);
					}
				} else if (this.spuitItem.Name == "Spuit.Distance.Command") {
					SpuitDistance sd = this.spuitItem as SpuitDistance;
					if (sd != null) {
						this.OnCancelSpuitDistance(sd.Key);
					}
				} else if (this.spuitItem.Name == "Spuit.Line.Command") {
					SpuitLine sl = this.spuitItem as SpuitLine;
					if (sl != null) {
						this.OnCancelSpuitLine(sl.Key);
					}
				}
				// Unlike the Spuited methods, cancelling also calls
				// RepeatMouseMoveEnterDrawingPanel(false) before selectItem is reactivated.
				this.spuitItem.End();
				this.spuitItem = null;
				Application.MainForm.RepeatMouseMoveEnterDrawingPanel(false);
				SelectItem s = this.selectItem;
				if (s != null) {
					s.Activated();
				}
			}
		}
		/// <summary>操作メッセージを取得する</summary>
		public string GetOperationMessage() {
			// A non-empty message from the current select item overrides the command's own
			// message.
			SelectItem sel = this.CurrentSelectItem;
			if (sel != null) {
				string msg = sel.GetOperationMessage();
				if (!string.IsNullOrEmpty(msg))
					return msg;
			}
			return this.operationMessage;
		}
		/// <summary>コマンドのアイドル処理</summary>
		public void Idle() {
			// CommandEnd posts a cancel only when the document exists and runType is Non;
			// otherwise this idle pass does nothing more.
			if (this.CommandEndInIdle)
				this.CommandEnd();
			else {
				if (this.contextForm != null) {
					this.contextForm.UpdateState();
				}
				// With both flags set, one combined warning is shown; each branch clears its flags
				// so a warning appears once per setting.
				if (this.warningLayerDisplay && this.warningLayerDisplayFloor) {
					this.warningLayerDisplay = false;
					this.warningLayerDisplayFloor = false;
					Application.MessageBox.ShowWarning("非表示のレイヤー・フロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイヤーは[表示]-[レイヤー一覧]で、フロアはレイアウトを右クリックし[フロアの表示/非表示]で表示状態にしてください。", Name);
				} else if (this.warningLayerDisplay) {
					this.warningLayerDisplay = false;
					Application.MessageBox.ShowWarning("非表示のレイヤーに作図しようとしています。作図されますが、表示されません。\n表示するには、[表示]-[レイヤー一覧]で、レイヤーを表示状態にしてください。", Name);
				} else if (this.warningLayerDisplayFloor) {
					this.warningLayerDisplayFloor = false;
					Application.MessageBox.ShowWarning("非表示のフロアに作図しようとしています。作図されますが、表示されません。\n表示するには、レイアウトを右クリックし[フロアの表示/非表示]で、フロアを表示状態にしてください。", Name);
				}
			}
		}
		/// <summary>オプションの設定変更があったことを通知する</summary>
		public void OptionSettingsChanged() {
			// The option hooks are called only when a document is attached.
			if (this.document != null) {
				this.OnOptionSettingsChanged();
			}
		}
		/// <summary>オプションの設定が反映されたことを通知する</summary>
		public void OptionSettingsReflected(StringCollection checkedIDs) {
			if (this.document != null) {
				this.OnOptionSettingsReflected(checkedIDs);
			}
		}
		/// <summary>干渉チェック設定が変更されたときのコマンド処理を行う</summary>
		public void InterferenceSettingsChanged() {
			if (this.document != null) {
				this.OnInterferenceSettingsChanged();
			}
		}
		/// <summary>レイアウトの矩形ラバーの描画処理を行う</summary>
		public void DrawLayoutRubber(DrawingPanel drawingPanel, DrawingResource drawingResource) {
			SelectItem sel = this.CurrentSelectItem;
			if (sel != null) {
				// The select item's rubber is drawn first, then the command's own rubber over it.
				sel.DrawLayoutRubber(drawingPanel, drawingResource);
			}
			this.OnDrawLayoutRubber(drawingPanel, drawingResource);
		}
		/// <summary>画面のウインドウ矩形ラバーの描画処理を行う</summary>
		public void DrawWindowRubber(DrawingPanel drawingPanel, System.Drawing.Graphics graphics) {
			SelectItem sel = this.CurrentSelectItem;
			if (sel != null) {
				sel.DrawWindowRubber(drawingPanel, graphics);
			}
			this.OnDrawWindowRubber(drawingPanel, graphics);
		}
		/// <summary>スクリプト用の選択処理のパラメータのID パスを指定し値を設定する</summary>
		public void ScriptSetParameter(string paramID, string value) {
			this.OnSetParameter(paramID, value);
		}
		/// <summary>スクリプト用 選択処理で必要なポイントの設定を行う</summary>
		public void ScriptSetPoint(string value) {
			SelectItem sel = this.CurrentSelectItem;
			if (sel != null) {
				// The text is parsed into a Point and applied only when the current item is a
				// SelectPointBase; otherwise the value is ignored.
				SelectPointBase spb = sel as SelectPointBase;
				if (spb != null) {
					Point point = Point.Parse(value);
					spb.SetPoint(point);
				}
			}
		}
		/// <summary>コマンドを終了する処理を行う</summary>
		protected void CommandEnd() {
			if (document != null && this.runType == RunTypes.Non) {
				this.document.OnCommand("Cmd.Operation.Cancel");
			}
		}
		/// <summary>データベースのフラッシュ処理を行う</summary>
		protected void FlushUpdateEntities(bool add) {
			// Flushing is allowed only for a top-level command not run as an interrupt; otherwise
			// it throws.
			if (!this.IsSubCommand && this.runType != RunTypes.Interrupt) {
				if (this.EnabledUpdateAutoEnvelope && this.database.AutoEnvelope) {
					this.UpdateAutoEnvelope();
				}
				if (this.EnabledUpdateAutoWiringHiddenLine && this.database.WiringHiddenLineSetting.AutoHiddenLine) {
					bool deleted = false;
					this.UpdateAutoWiringHiddenLine(false, ref deleted);
				}
				this.database.SetUpdateEntityByZone();
				this.database.SetUpdateEntityFireCompartment();
				// The tree-update setting is forced on when DelayUpdateEntityTree is set, and is
				// restored after ReplaceModuleBaseEntity and EndBackup.
				bool saveDisabledUpdateEntityTree = this.database.DisabledUpdateEntityTree;
				this.database.DisabledUpdateEntityTree = this.database.DisabledUpdateEntityTree || this.DelayUpdateEntityTree;
				this.ReplaceModuleBaseEntity();
				// With add true and an earlier flush, the backup ends with its last argument true
				// and flushCount is unchanged; otherwise flushCount grows only when EndBackup
				// returns true, so a first flush with add true takes the else branch.
				if (add && flushCount > 0)
					this.database.EndBackup(false, this.NonNotifyLink, true);
				else if (this.database.EndBackup(false, this.NonNotifyLink, false))
					++flushCount;
				this.database.DisabledUpdateEntityTree = saveDisabledUpdateEntityTree;
				Application.Message.Stock.Flush();
				// A new backup is opened at once, under the command's name, so later edits fall
				// into the next flush.
				this.database.BeginBackup(this.Name);
				this.UpdateLayersOfLayerPanel();
				this.UpdateRoomSpecificationViewData();
				this.UpdateHeightFromBaseFloorHistoryOfHeightPanel();
			} else {
				throw new Exception("サブコマンドまたは割り込み実行でこの機能は使用できません。(FlushUpdateEntities)");
			}
		}
		/// <summary>データベースのフラッシュ処理を行う</summary>
		protected void FlushUpdateEntities() {
			this.FlushUpdateEntities(false);
		}
		/// <summary>データベースの更新中のテンポラリの更新をキャンセルする</summary>
		protected void CancelUpdateEntities() {
			if (!this.IsSubCommand && this.runType != RunTypes.Interrupt) {
				// The open backup is ended with the first argument true, as in Undo, stocked
				// messages are dropped, and a new backup is opened.
				this.database.EndBackup(true, false, false);
				Application.Message.Stock.Clear();
				this.database.BeginBackup(this.Name);
			} else {
				throw new Exception("サブコマンドまたは割り込み実行でこの機能は使用できません。(CancelUpdateEntities)");
			}
		}
		/// <summary>データベースのフラッシュ直前までのテンポラリを復帰する処理を行う</summary>
		protected void RestoreUpdateEntities() {
			if (!this.IsSubCommand && this.runType != RunTypes.Interrupt) {
				// Unlike the cancel, the backup is restored without being ended, so no new
				// BeginBackup follows.
				this.database.RestoreBackup(true);
				Application.Message.Stock.Clear();
			} else {
				throw new Exception("サブコマンドまたは割り込み実行でこの機能は使用できません。(RestoreUpdateEntities)");
			}
		}
		/// <summary>フラッシュ位置までの取り消し処理を行う</summary>
		protected void Undo() {
			if (!this.IsSubCommand && this.runType != RunTypes.Interrupt) {
				// When flushCount is 0 nothing happens; otherwise one step is undone, the redo
				// history is cleared, a backup is reopened and the count drops by one.
				if (flushCount > 0) {
					this.database.EndBackup(true, false, false);
					Application.Message.Stock.Clear();
					bool saveDisabledUpdateEntityTree = this.database.DisabledUpdateEntityTree;
					this.database.DisabledUpdateEntityTree = this.database.DisabledUpdateEntityTree || this.DelayUpdateEntityTree;
					this.database.Undo(1);
					this.database.ClearRedo();
					this.database.DisabledUpdateEntityTree = saveDisabledUpdateEntityTree;
					this.database.BeginBackup(this.Name);
					--flushCount;
					this.UpdateLayersOfLayerPanel();
				}
			} else {
				throw new Exception("サブコマンドまたは割り込み実行でこの機能は使用できません。(Undo)");
			}
		}
		/// <summary>やり直しの履歴をクリアする</summary>
		protected void ClearRedo() {
			this.database.ClearRedo();
		}
	}
}
