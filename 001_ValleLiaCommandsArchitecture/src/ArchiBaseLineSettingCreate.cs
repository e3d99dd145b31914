/*
 * Builds a grid of straight grid lines from the dialog's spacing table at one picked point, and
 * previews them as the pointer moves. OnInitialize sets up the point picker, the layer and display
 * panels and the dialog. OnStart then shows the dialog: OK goes on to point picking, Retry starts
 * a dropper whose picked entity refills the dialog before it is shown again, and any other result
 * ends the command. Each move calls CreateArchiBaseLines for a preview that CancelUpdateEntities
 * discards on the next move, and a single selected point builds the lines for good, flushes them
 * and ends the command. The panel's own dropper copies pen, text and balloon styles from a picked
 * entity into the panel.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Commands;
using ValleLia.Math;
using static ValleLia.Math.View;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Tools;
using Circle = ValleLia.Entities.General.Circle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Architecture
{
	// Command hands the checked option IDs on in ValleLia.Tools.StringCollection; the part-wide alias names System's.
	using StringCollection = ValleLia.Tools.StringCollection;

	/// <summary>
	/// 通り芯の設定作成（グリッドの設定）
	/// </summary>
	public class ArchiBaseLineSettingCreate : Command
	{
		// Members
		private SelectEntity				selectEntity;
		/// <summary>
		/// Point picker for the grid origin; OnParamChanged rebuilds the preview from its first
		/// point.
		/// </summary>
		private SelectPoint					selectPoint;
		/// <summary>
		/// Display panel whose line, text and balloon pens are copied onto every grid line that
		/// CreateArchiBaseLine makes.
		/// </summary>
		private ArchiBaseLineCreateDisplayPanel panelDisplay;
		/// <summary>
		/// Dialog holding the spacing, counts, names, balloon and text settings; it is built once
		/// in OnInitialize and shown again on start, on back and after a dialog dropper pick.
		/// </summary>
		private ArchiBaseLineSettingCreateDialog dialog;
		/// <summary>
		/// Set when the dialog closed with Retry and a dropper pick is running; the next
		/// OnMovePoint clears it and reopens the dialog instead of drawing a preview.
		/// </summary>
		private bool						dropperMode;
		/// <summary>
		/// Ribbon index saved when the panel's dropper starts and set to -1 when it is cancelled;
		/// OnSpuitedEntity switches back to the page only when the value is 0 or more.
		/// </summary>
		private int							startedRibbonSelectedIndex;
		/// <summary>建築図の通り芯のレイヤ</summary>
		private const string				LayerInitialKey = "建築\\通り芯\\";

		public ArchiBaseLineSettingCreate()
		{
		}

		// Override methods

		/// <summary>初期化する</summary>
		/// <param name="cmd">呼ばれるコマンド文字列それぞれ、先頭の文字列がコマンド名</param>
		/// <param name="args">与えられた引数のリスト　</param>
		/// <param name="selectEntity">選択している図形</param>
		/// <returns>処理が成功した場合は true そうではない場合は false</returns>
		public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
		{
			// 図形を非選択にする
			selectEntity.Clear();

			// 点の選択を作成
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;
			selectPoint.CheckLayerAndBaseFloor = true;
			// 設計パネルの作成
			AddLayerPanel(LayerPanelValueType.Single,LayerInitialKey,7,1,6);
			panelDisplay = new ArchiBaseLineCreateDisplayPanel();
			panelDisplay.ValueType = DesignPanelValueType.ArchiBaseLine;
			panelDisplay.LineColors = Colors;
			panelDisplay.LineWidths = Widths;
			panelDisplay.LinePatterns = Patterns;
			panelDisplay.TextColors = Colors;
			panelDisplay.BalloonColors = Colors;
			panelDisplay.BalloonWidths = Widths;
			// Seeds the panel's layer pens from the current layer, or from the layer panel
			// defaults when the layer ID finds no layer; OnLayerChanged refreshes the same three
			// values later.
			Layer layer = Layers.FindLayer(GetLayerID());
			if(layer != null)
			{	panelDisplay.LayerColor = layer.PenColor;
				panelDisplay.LayerWidth = layer.PenWidth;
				panelDisplay.LayerPattern = layer.PenPattern;
			}
			else
			{	short defColor = (short)LayerPanel.DefaultLayerPenColor;
				panelDisplay.LayerColor = defColor;
				short defWidth = (short)LayerPanel.DefaultLayerPenWidth;
				panelDisplay.LayerWidth = defWidth;
				short defPattern = (short)LayerPanel.DefaultLayerPenPattern;
				panelDisplay.LayerPattern = defPattern;
			}
			// The design dropper button starts a dropper pick with its own key, so
			// OnSpuitingEntity and OnSpuitedEntity can tell it apart from the dialog's dropper,
			// which uses an empty key.
			panelDisplay.DesignSpuitClicked += new EventHandler(this.OnDesignSpuitClicked);
			panelDisplay.VisibleOnlyDrawView = false;
			panelDisplay.VisibleShowFloating = false;
			AddPanel(panelDisplay,0,true);
			// Any change on the panel redraws the preview at the selected point.
			panelDisplay.ParamChanged += new EventHandler(this.OnParamChanged);
			// ダイアログの作成
			dialog = new ArchiBaseLineSettingCreateDialog(Settings);
			// メンバー変数の初期化
			dropperMode = false;
			return true;
		}
		/// <summary>図形の作成を開始する</summary>
		public override void OnStart()
		{
			// The picker and prompt are installed before the dialog opens, so after OK the command
			// is already waiting for the origin point.
			SetLayerInitial(LayerInitialKey);
			SelectItem = selectPoint;
			OperationMessage = "Specify left lower point of intersection of grid line.";
			// ダイアログを表示
			DialogResult dlgResult = ModalDialog.Show(dialog);
			if(dlgResult != DialogResult.OK)
			{
				if(dlgResult == DialogResult.Retry)
				{
					// プロパティコマンドの起動
					StartSpuit("","Choose circle to refer to diameter or text to refer to format or grid line","Dropper");
					dropperMode = true;
				}
				else
				{
					CommandEnd();
				}
			}
		}
		/// <summary>終了するときに呼ばれる</summary>
		public override void OnEnd()
		{
		}
		/// <summary>フォーカスがあたったときに表示の更新が全体に渡り再描画するとき</summary>
		public override void OnEnter()
		{
		}
		/// <summary>フォーカスがあたったときにステータスを更新する</summary>
		/// <param name="status">ステータス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Status is disabled on entering and enabled in OnBackStatus; GC.KeepAlive keeps this
			// command reachable up to that call, here and in the other handlers.
			status.Enabled = false;
			GC.KeepAlive(this);
		}
		/// <summary>図形の作成が中止された直後に呼ばれる</summary>
		public override void OnBack()
		{
			// Drops any pending preview before the dialog is shown again; the dialog result has
			// the same three outcomes as in OnStart.
			CancelUpdateEntities();
			// ダイアログを表示
			DialogResult dlgResult = ModalDialog.Show(dialog);
			if(dlgResult != DialogResult.OK)
			{
				if(dlgResult == DialogResult.Retry)
				{
					// プロパティコマンドの起動
					StartSpuit("","Choose circle to refer to size of diameter or text to refer to format","Dropper");
					dropperMode = true;
				}
				else
				{
					CommandEnd();
				}
			}
		}
		/// <summary>図形の作成が中止された場合にステータスを更新する</summary>
		/// <param name="status">ステータス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		/// <summary>点が移動した</summary>
		/// <param name="tempItem">仮の点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The previous preview is cancelled on every move, so only one set of grid lines is
			// pending at a time.
			CancelUpdateEntities();
			// ドロッパーモードの場合はダイアログを再表示する
			if(dropperMode)
			{
				// The flag is cleared before the dialog is shown, so a later move does not reopen
				// it unless Retry sets the flag again.
				dropperMode = false;
				DialogResult dlgResult = ModalDialog.Show(dialog);
				if(dlgResult != DialogResult.OK)
				{
					if(dlgResult == DialogResult.Retry)
					{
						// プロパティコマンドの起動
						StartSpuit("","Choose circle to refer to size of diameter or text to refer to format","Dropper");
						dropperMode = true;
					}
					else
					{
						CommandEnd();
					}
				}
			}
			else
			{
				// Preview at the moving point; its entities stay pending until
				// CancelUpdateEntities runs on the next move or FlushUpdateEntities runs on
				// selection.
				CreateArchiBaseLines(tempItem);
			}
		}
		/// <summary>始点の情報が失われる</summary>
		public override void OnLeavePoint()
		{
			CancelUpdateEntities();
			// 再描画する
			Invalidate();
		}
		/// <summary>始点選択されたのでコマンドを終了する</summary>
		public override void OnSelectChangedPoint()
		{
			CancelUpdateEntities();
			// The lines are built and kept only when exactly one point has been picked, and then
			// the command ends.
			if(selectPoint.Count == 1)
			{
				CreateArchiBaseLines(selectPoint[0]);
				FlushUpdateEntities();
				CommandEnd();
			}
		}
		/// <summary>スポイトボタンが押された</summary>
		public void OnDesignSpuitClicked(object sender,EventArgs e)
		{
			// This key marks the panel dropper; a second click while that dropper runs cancels it
			// and clears both the button and the saved ribbon index.
			string spuitKey = "ArchiBaseLineSettingCreate.Design";
			if(IsSpuiting() && spuitKey == GetSpuitKey())
			{	CancelSpuit();
				panelDisplay.SpuitButtonChecked = false;
				startedRibbonSelectedIndex = -1;
			}
			else
			{	StartSpuit(spuitKey,"Choose an element to refer to","Dropper");
				panelDisplay.SpuitButtonChecked = true;
				// The ribbon page is saved so that OnSpuitedEntity can switch back to it after the
				// pick.
				startedRibbonSelectedIndex = Application.MainForm.RibbonSelectedIndex;
			}
			GC.KeepAlive(this);
		}
		/// <summary>選択した図形を取得できるか確認する</summary>
		/// <param name="key">オブジェクト名</param>
		/// <param name="entity">取得する図形</param>
		/// <returns>取得できる場合は true そうではない場合は false</returns>
		public override bool OnSpuitingEntity(string key,DbEntity entity)
		{
			// The panel dropper accepts any entity; the dialog dropper accepts only texts, route
			// information texts, circles, straight grid lines and arc grid lines, which are the
			// kinds OnSpuitedEntity reads.
			if(key == "ArchiBaseLineSettingCreate.Design")
			{	GC.KeepAlive(this);
				return true;
			}
			if(entity is Text)
			{	return true;
			}
			if(entity is RouteInfomationText)
			{	return true;
			}
			if(entity is Circle)
			{	return true;
			}
			if(entity is ArchiBaseLine)
			{	return true;
			}
			if(entity is ArchiBaseLineArc)
			{	return true;
			}
			return false;
		}
		/// <summary>
		/// Fills the panel from a panel-dropper pick, or the dialog from a dialog-dropper pick,
		/// choosing what to copy by entity type.
		/// </summary>
		public override void OnSpuitedEntity(string key,DbEntity entity)
		{
			if(key == "ArchiBaseLineSettingCreate.Design")
			{	if(panelDisplay != null)
				{	
					// 寸法設計テンプレから図形設定を抽出する
					bool checkSinglePen = false;
					SingleLine singleLine = entity as SingleLine;
					// Text and balloon values are zeroed first, so they stay zero unless the
					// source is a grid line; the fallback below then fills the zeros from the line
					// values.
					panelDisplay.TextColor = 0;
					panelDisplay.BalloonColor = 0;
					panelDisplay.BalloonWidth = 0;
					// Source types are tried in the order SingleLine, FacilityEntity, Entity, and
					// the first match sets the line pens; checkSinglePen records whether
					// single-pen width and pattern were taken, so that the layer fallback uses the
					// matching single-pen values.
					if(singleLine != null)
					{	// 事前に変換してしまっているのでそのまま利用する
						panelDisplay.LineColor = ((FacilityEntity)singleLine).PenColor;
						panelDisplay.LineWidth = singleLine.SinglePenWidth;
						panelDisplay.LinePattern = singleLine.SinglePenPattern;
						checkSinglePen = true;
						panelDisplay.SpuitButtonChecked = false;
					}
					else
					{	FacilityEntity feature = entity as FacilityEntity;
						if(feature != null)
						{	// 事前に変換してしまっているのでそのまま利用する
							panelDisplay.LineColor = feature.PenColor;
							// A facility entity supplies its single-pen width and pattern only
							// when it is single in the current viewport; with no viewport it
							// supplies its normal pens.
							if(CurrentViewport != null && feature.IsSingle(CurrentViewport.ID))
							{	panelDisplay.LineWidth = feature.SinglePenWidth;
								panelDisplay.LinePattern = feature.SinglePenPattern;
								checkSinglePen = true;
							}
							else
							{	panelDisplay.LineWidth = feature.PenWidth;
								panelDisplay.LinePattern = feature.PenPattern;
							}
							panelDisplay.SpuitButtonChecked = false;
						}
						else
						{	Entity feature2 = entity as Entity;
							if(feature2 != null)
							{	panelDisplay.LineColor = feature2.PenColor;
								panelDisplay.LineWidth = feature2.PenWidth;
								panelDisplay.LinePattern = feature2.PenPattern;

								// Both grid line kinds also pass on their text colour and balloon
								// pen.
								ArchiBaseLine archibaseLine = entity as ArchiBaseLine;
								ArchiBaseLineArc archibaseArcLine = entity as ArchiBaseLineArc;
								if(archibaseLine != null)
								{	panelDisplay.TextColor = archibaseLine.TextColor;
									panelDisplay.BalloonColor = archibaseLine.BalloonColor;
									panelDisplay.BalloonWidth = archibaseLine.BalloonWidth;
								}
								if(archibaseArcLine != null)
								{	panelDisplay.TextColor = archibaseArcLine.TextColor;
									panelDisplay.BalloonColor = archibaseArcLine.BalloonColor;
									panelDisplay.BalloonWidth = archibaseArcLine.BalloonWidth;
								}
								// ボタンはリセットする
								panelDisplay.SpuitButtonChecked = false;
							}
						}
					}
					// どの寸法設計でも共通のサイズなどが用意されているか確認する
					if(panelDisplay.UseDisplayDesign)
					{	Entity feature = entity as Entity;
						// When UseDisplayDesign is set, each line pen still at 0 is taken from the
						// entity's layer; for example, a line colour of 0 becomes LayerPenColor.
						if(feature != null)
						{	if(panelDisplay.LineColor == 0)
							{	panelDisplay.LineColor = feature.LayerPenColor;
							}
							if(panelDisplay.LineWidth == 0)
							{	if(!checkSinglePen)
								{	panelDisplay.LineWidth = feature.LayerPenWidth;
								}
								else
								{	panelDisplay.LineWidth = feature.LayerSinglePenWidth;
								}
							}
							if(panelDisplay.LinePattern == 0)
							{	if(!checkSinglePen)
								{	panelDisplay.LinePattern = feature.LayerPenPattern;
								}
								else
								{	panelDisplay.LinePattern = feature.LayerSinglePenPattern;
								}
							}
							ArchiBaseLineArc archibaseArcLine = entity as ArchiBaseLineArc;
							// For grid lines, zero text and balloon values fall back to the line
							// colour and width just settled, so a line width of 0 with a layer
							// width of 3 gives a balloon width of 3.
							if(entity is ArchiBaseLine)
							{	if(panelDisplay.TextColor == 0)
								{	panelDisplay.TextColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonColor == 0)
								{	panelDisplay.BalloonColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonWidth == 0)
								{	panelDisplay.BalloonWidth = panelDisplay.LineWidth;
								}
							}
							if(archibaseArcLine != null)
							{	if(panelDisplay.TextColor == 0)
								{	panelDisplay.TextColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonColor == 0)
								{	panelDisplay.BalloonColor = panelDisplay.LineColor;
								}
								if(panelDisplay.BalloonWidth == 0)
								{	panelDisplay.BalloonWidth = panelDisplay.LineWidth;
								}
							}
						}
					}
					// リボンの表示状態を戻す
					int ribbonIndex = startedRibbonSelectedIndex;
					// Returns to the ribbon page saved when the dropper started; a value of -1
					// leaves the ribbon as it is.
					if(ribbonIndex >= 0)
					{	Application.MainForm.RibbonSelectedIndex = ribbonIndex;
					}
					// 規定のフォルダを表示する
					if(RibbonPage != null)
					{	RibbonItem item = RibbonPage.GetRibbonItem(panelDisplay);
						if(item != null)
						{	item.ShowRibbonItemForm();
						}
					}
					// 表示したパネルを表示する
					panelDisplay.ShowDropDown();
				}
				panelDisplay.SpuitButtonChecked = false;
			}
			else
			{
				// ダイアログの表示を更新
				Text textFeature = entity as Text;
				// A text fills the balloon text format and returns; the setting is read from the
				// dialog, changed, and written back whole.
				if(textFeature != null)
				{
					// 設定を戻す
					TextFormatSetting setting = dialog.BalloonTextFormat;
					setting.FamilyName = textFeature.FontName;
					// ペーパーなら単位はそのまま
					if(textFeature.ScaleModePaper)
					{
						// A paper-scale size is used as it is.
						setting.TextSize = textFeature.Size;
					}
					// モデルなら比率で管理している
					else
					{
						// A model-scale size goes through its paper size into the viewport scale:
						// Size 2, StandardScale 0.5 and TransformScale 100 give 2 × 0.5 × 100 =
						// 100.
						double paperSize = textFeature.Size * textFeature.StandardScale;
						setting.TextSize = CurrentViewport.TransformScale * paperSize;
					}
					setting.Magnification = textFeature.FontRatio;
					setting.Bold = textFeature.Bold;
					setting.Italic = textFeature.Italic;
					setting.Space = textFeature.CharVacancy;
					setting.LineSpace = textFeature.LineVacancy;
					setting.LeftRightMargin = textFeature.HorizontalMargin;
					setting.TopBottomMargin = textFeature.VerticalMargin;
					dialog.BalloonTextFormat = setting;
					GC.KeepAlive(this);
					return;
				}
				// ダイアログの表示を更新
				RouteInfomationText textInfoFeature = entity as RouteInfomationText;
				// A route information text is read the same way as a plain text.
				if(textInfoFeature != null)
				{
					// 設定を戻す
					TextFormatSetting setting = dialog.BalloonTextFormat;
					setting.FamilyName = textInfoFeature.FontName;
					// ペーパーなら単位はそのまま
					if(textInfoFeature.ScaleModePaper)
					{
						setting.TextSize = textInfoFeature.Size;
					}
					// モデルなら比率で管理している
					else
					{
						double paperSize = textInfoFeature.Size * textInfoFeature.StandardScale;
						setting.TextSize = CurrentViewport.TransformScale * paperSize;
					}
					setting.Magnification = textInfoFeature.FontRatio;
					setting.Bold = textInfoFeature.Bold;
					setting.Italic = textInfoFeature.Italic;
					setting.Space = textInfoFeature.CharVacancy;
					setting.LineSpace = textInfoFeature.LineVacancy;
					setting.LeftRightMargin = textInfoFeature.HorizontalMargin;
					setting.TopBottomMargin = textInfoFeature.VerticalMargin;
					dialog.BalloonTextFormat = setting;
					GC.KeepAlive(this);
					return;
				}
				// サイズを更新
				Circle circle = entity as Circle;
				if(circle != null)
				{
					if(CurrentViewport != null)
					{
						// A circle sets only the balloon diameter, scaled by the viewport:
						// diameter 5 at TransformScale 100 gives 500; with no viewport nothing
						// changes.
						double size = CurrentViewport.TransformScale * circle.Diameter;
						dialog.BalloonDiameter = size;
					}
					GC.KeepAlive(this);
					return;
				}
				// ダイアログの表示を更新
				uint viewPortID = CurrentViewportID;
				
				// A straight grid line supplies its text settings, balloon size and offset for the
				// current viewport ID.
				ArchiBaseLine archibaseLine = entity as ArchiBaseLine;
				if(archibaseLine != null)
				{
					// 設定を戻す
					TextFormatSetting setting = dialog.BalloonTextFormat;
					setting.FamilyName = archibaseLine.TextFamilyName;
					setting.TextSize = archibaseLine.get_TextSize(viewPortID);
					setting.Magnification = archibaseLine.get_TextMagnification(viewPortID);
					setting.Bold = archibaseLine.TextBold;
					setting.Italic = archibaseLine.TextItalic;
					setting.Space = archibaseLine.get_TextSpace(viewPortID);
					dialog.BalloonTextFormat = setting;
					// バルーン 
					double dia = archibaseLine.get_BalloonRadius(viewPortID) * 2;
					dialog.BalloonDiameter = dia;
					// Only one offset goes back, the larger of the two: with 5 and 3 it is 5, and
					// on a tie the second one is taken.
					if(archibaseLine.get_BalloonOffset1(viewPortID) > archibaseLine.get_BalloonOffset2(viewPortID))
					{
						dialog.BalloonOffset = archibaseLine.get_BalloonOffset1(viewPortID);
					}
					else
					{
						dialog.BalloonOffset = archibaseLine.get_BalloonOffset2(viewPortID);
					}
					GC.KeepAlive(this);
					return;
				}
				// ダイアログの表示を更新
				ArchiBaseLineArc archibaseArcLine = entity as ArchiBaseLineArc;
				// An arc grid line is read the same way; this branch ends by falling through to
				// the final KeepAlive.
				if(archibaseArcLine != null)
				{
					// 設定を戻す
					TextFormatSetting setting = dialog.BalloonTextFormat;
					setting.FamilyName = archibaseArcLine.TextFamilyName;
					setting.TextSize = archibaseArcLine.get_TextSize(viewPortID);
					setting.Magnification = archibaseArcLine.get_TextMagnification(viewPortID);
					setting.Bold = archibaseArcLine.TextBold;
					setting.Italic = archibaseArcLine.TextItalic;
					setting.Space = archibaseArcLine.get_TextSpace(viewPortID);
					dialog.BalloonTextFormat = setting;
					// バルーン
					double dia = archibaseArcLine.get_BalloonRadius(viewPortID) * 2;
					dialog.BalloonDiameter = dia;
					if(archibaseArcLine.get_BalloonOffset1(viewPortID) > archibaseArcLine.get_BalloonOffset2(viewPortID))
					{
						dialog.BalloonOffset = archibaseArcLine.get_BalloonOffset1(viewPortID);
					}
					else
					{
						dialog.BalloonOffset = archibaseArcLine.get_BalloonOffset2(viewPortID);
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>文字設定が変更された</summary>
		public void OnParamChanged(object sender,EventArgs e)
		{
			// The preview is rebuilt from the first picked point and flushed at once, so panel
			// changes show while the user is picking.
			CancelUpdateEntities();
			CreateArchiBaseLines(selectPoint[0]);
			FlushUpdateEntities();
		}
		/// <summary>レイヤを設定する</summary>
		public override void OnLayerChanged()
		{
			// 表示を設定する
			if(panelDisplay != null)
			{
				// Only the panel's layer pens follow a layer change; the line pens chosen on the
				// panel stay as they are.
				Layer layer = Layers.FindLayer(GetLayerID());
				if(layer != null)
				{
					panelDisplay.LayerColor = layer.PenColor;
					panelDisplay.LayerWidth = layer.PenWidth;
					panelDisplay.LayerPattern = layer.PenPattern;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>オプションが反映された</summary>
		/// <param name="checkedIDs">実際にチェックが入っている設定ツール</param>
		public override void OnOptionSettingsReflected(StringCollection checkedIDs)
		{
			// Base handling runs first; the dialog reloads its parameters only when the default
			// text size option is among the checked IDs.
			base.OnOptionSettingsReflected(checkedIDs);
			// 表示サイズ
			if(checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel"))
			{	dialog.ReflectParameters();
			}
			GC.KeepAlive(this);
		}

		// Other methods
		/// <summary>通り芯を作成する</summary>
		private void CreateArchiBaseLines(SelectedPoint selectedPoint)
		{	// 選択位置を有効
			// A null point, or a point without a viewport, builds nothing.
			if(selectedPoint != null)
			{
				// パラメータを取得する
				if(selectedPoint.Viewport != null)
				{
					// ビューポートIDを取得する
					uint viewID = selectedPoint.Viewport.ID;
					Matrix viewMatrix = selectedPoint.Viewport.TransformMatrix;

					// 始点のオフセットを取得
					double offset = (double)dialog.Offset;
					// The dialog offset is divided by the viewport scale, so an offset of 1000 at
					// TransformScale 100 gives 10.
					double paperOffset = offset / selectedPoint.Viewport.TransformScale;
					// 幅を取得
					double xLength = dialog.GetXLength();
					double yLength = dialog.GetYLength();
					// 数量を取得
					int xNumber = dialog.GetXCount();
					int yNumber = dialog.GetYCount();
					// ベースベクトルを取得
					Point xBase = Point.XVector;
					Point yBase = Point.YVector;
					// スクリーン移動用にベースベクトルを変更
					bool checkE = (selectedPoint.Viewport.BaseAxis == Axis.NotXYZ);
					if(checkE)
					{	xBase = selectedPoint.Vector;
						Matrix tempMatrix = Matrix.RotationZ(90);
						yBase = selectedPoint.Vector * tempMatrix;
					}
					// Xで１個以上あるとき
					if(xNumber > 0)
					{
						// 下線を作成する
						double step = 100;
						// 幅が０より大きい場合は
						if(yLength > 0)
						{	step = paperOffset;
						}
						// バルーンの位置
						ArchiBaseLine.TextTypes xTypes = ArchiBaseLine.TextTypes.Horizontal;
						// The balloon type name maps to the enum; any name other than Lean or
						// VerticalLean gives Horizontal.
						if(dialog.BalloonXTypeName == "Lean")
						{
							xTypes = ArchiBaseLine.TextTypes.Lean;
						}
						else if(dialog.BalloonXTypeName == "VerticalLean")
						{
							xTypes = ArchiBaseLine.TextTypes.VerticalLean;
						}
						else
						{
							xTypes = ArchiBaseLine.TextTypes.Horizontal;
						}
						// 間隔
						double spaceSize = 0;
						// ループを回す
						for(int count = 0;count < xNumber;count ++)
						{
							// 名前
							string baseName = null;
							// 間隔を戻す
							if(dialog.GetXData(count,ref baseName,ref spaceSize))
							{
								// 始点を求める
								Point pos = (xBase * spaceSize) - (yBase * step) + selectedPoint.Point;
								Point end = (yBase * (step + yLength)) + (xBase * spaceSize) + selectedPoint.Point;

								ArchiBaseLine darchibaseLine = CreateArchiBaseLine(pos,end,baseName);
								if(darchibaseLine != null)
								{
									// Top and bottom balloons are set for the picked viewport
									// only.
									darchibaseLine.set_DefaultShowBalloon1(viewID,dialog.ShowTopBalloon);
									darchibaseLine.set_DefaultShowBalloon2(viewID,dialog.ShowBottomBalloon);
									darchibaseLine.DefaultTextType = xTypes;
									
									// クオータービューの場合
									if(yLength > 0 && checkE)
									{
										// ライン投資
										Point vector = darchibaseLine.Vector;
										// In a NotXYZ viewport, the start and end lengths for this
										// viewport come from Point.Valvavan of each endpoint's
										// offset from the base point with the line vector, and are
										// then copied into the default lengths.
										Point sub = darchibaseLine.BasePoint - pos;
										darchibaseLine.set_LengthS(viewID,Point.Valvavan(sub,vector));
										// 終点
										vector = darchibaseLine.Vector;
										Point endBase = darchibaseLine.BasePoint;
										Point endSub = end - endBase;
										darchibaseLine.set_LengthE(viewID,Point.Valvavan(endSub,vector));
										// 長さをここに書く
										darchibaseLine.DefaultLengthS = darchibaseLine.get_LengthS(viewID);
										darchibaseLine.DefaultLengthE = darchibaseLine.get_LengthE(viewID);
									}
								}
							}
						}
					}
					// Yで１個以上あるとき
					if(yNumber > 0)
					{
						// 左線を作成する
						double step = 100;
						// 幅が０より大きい場合は
						if(xLength > 0)
						{	step = paperOffset;
						}
						// バルーンの位置
						ArchiBaseLine.TextTypes yTypes = ArchiBaseLine.TextTypes.Horizontal;
						if(dialog.BalloonYTypeName == "Lean")
						{
							yTypes = ArchiBaseLine.TextTypes.Lean;
						}
						else if(dialog.BalloonYTypeName == "VerticalLean")
						{
							yTypes = ArchiBaseLine.TextTypes.VerticalLean;
						}
						else
						{
							yTypes = ArchiBaseLine.TextTypes.Horizontal;
						}
						// 間隔
						double spaceSize = 0;
						// ループを回す
						for(int count = 0;count < yNumber;count ++)
						{
							// 名前
							string baseName = null;
							// 間隔を戻す
							if(dialog.GetYData(count,ref baseName,ref spaceSize))
							{
								// 始点を求める
								Point pos = (yBase * spaceSize) - (xBase * step) + selectedPoint.Point;
								Point end = (xBase * (step + xLength)) + (yBase * spaceSize) + selectedPoint.Point;

								// 通り芯を作成する
								ArchiBaseLine xLine = CreateArchiBaseLine(pos,end,baseName);
								if(xLine != null)
								{
									// Left and right balloons are set on these lines.
									xLine.set_DefaultShowBalloon1(viewID,dialog.ShowLeftBalloon);
									xLine.set_DefaultShowBalloon2(viewID,dialog.ShowRightBalloon);
									xLine.DefaultTextType = yTypes;
									
									// クオータービューの場合
									if(xLength > 0 && checkE)
									{
										// ライン投資
										Point vector = xLine.Vector;
										Point sub = xLine.BasePoint - pos;
										xLine.set_LengthS(viewID,Point.Valvavan(sub,vector));
										// 終点
										vector = xLine.Vector;
										Point endBase = xLine.BasePoint;
										Point endSub = end - endBase;
										xLine.set_LengthE(viewID,Point.Valvavan(endSub,vector));
										// 長さをここに書く
										xLine.DefaultLengthS = xLine.get_LengthS(viewID);
										xLine.DefaultLengthE = xLine.get_LengthE(viewID);
									}
								}
							}
						}
					}
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>通り芯を作成する</summary>
		private ArchiBaseLine CreateArchiBaseLine(Point point1,Point point2,string baseLineName)
		{
			// The new entity comes from CreateEntity and is returned without a null check; the
			// callers test it before use.
			ArchiBaseLine archibaseLine = (ArchiBaseLine)CreateEntity(typeof(ArchiBaseLine));
			// 基本設定を作成する
			Point vector = point2 - point1;
			Point baseVector = vector.UnitVector();
			Point originPoint = Point.Empty;
			// Only the unit direction and the point Line.ProjectXY returns for the origin against
			// the point1–point2 line are stored; the endpoints themselves reach the line only
			// through the LengthS and LengthE values set by the caller.
			Point basePoint = Line.ProjectXY(point1,point2,originPoint);
			// 設定を作成
			TextFormatSetting setting = dialog.BalloonTextFormat;

			// 初期値を設定する
			archibaseLine.Vector = baseVector;
			archibaseLine.BasePoint = basePoint;
			// 設定を取得して設定
			archibaseLine.BaseLineName = baseLineName;
			// 表示を設定する
			archibaseLine.LayerID = GetLayerID();
			// Pens and text and balloon colours are copied from the display panel, while the font
			// family and styles come from the dialog's text format.
			archibaseLine.PenColor = panelDisplay.LineColor;
			archibaseLine.PenWidth = panelDisplay.LineWidth;
			archibaseLine.PenPattern = panelDisplay.LinePattern;
			archibaseLine.TextColor = panelDisplay.TextColor;
			archibaseLine.BalloonColor = panelDisplay.BalloonColor;
			archibaseLine.BalloonWidth = panelDisplay.BalloonWidth;
			{
				archibaseLine.TextFamilyName = setting.FamilyName;
				archibaseLine.TextBold = setting.Bold;
				archibaseLine.TextItalic = setting.Italic;
				// これ以降は全ビューポート共通
				archibaseLine.DefaultShowFloating = dialog.ShowFloating;
				archibaseLine.DefaultShowShape = true;
				archibaseLine.DefaultBalloonRadius = dialog.BalloonDiameter * 0.5;
				archibaseLine.DefaultBalloonOffsetS = dialog.BalloonOffset;
				archibaseLine.DefaultBalloonOffsetE = dialog.BalloonOffset;
				// 文字のサイズ等
				archibaseLine.DefaultTextSize = setting.TextSize;
				archibaseLine.DefaultTextMagnification = setting.Magnification;
				archibaseLine.DefaultTextSpace = setting.Space;
			}
			GC.KeepAlive(this);
			return archibaseLine;
		}
	}
}
