/*
 * Runs an interactive command that places text entities in a drawing. It covers three cases: a
 * plain text with an optional leader, a text linked to a marker entity, and, in custom-property
 * mode, one text per selected entity filled from that entity's property. OnInitialize builds the
 * panels, wires their events, and loads an existing text's settings into them when exactly one
 * text was preselected. OnStart then chooses the first input, either entity selection or point
 * picking. As the cursor moves or points are picked, CreateText copies the panel values into a
 * preview entity. OnSelectChangedPoint or OnEnter then commits it through FlushCreateText or
 * FlushCustomPropertyText, or opens a floating text box when the string is still empty. Dropper
 * buttons store a key, and OnSpuitedEntity sends the picked entity to the handler for that key.
 * The fields entity, entities, selectTextPoint and SelectItem carry the state between handlers,
 * and most handlers reset them together after a commit or cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using static ValleLia.Application;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using static ValleLia.Primitives.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Tools;

using ValleLia.Math;
using Control = System.Windows.Forms.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using ExternalPropertySettings = ValleLia.Tools.ExternalPropertySettings;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;
using DecorationType = ValleLia.Primitives.Text.DecorationType;
using DrawingInfoTargets = ValleLia.Entities.Drawing.DocumentSettings.DrawingInfoTargets;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 文字を作図する
	/// </summary>
	/// <remarks>
	/// メンバ一覧-------------------------------------------------
	/// 　フィールド
	/// 　プロパティ
	/// 　コンストラクタ・デストラクタ・初期化
	/// 　メソッド
	/// 　イベントハンドラ
	/// </remarks>
	public class TextCreate : Command
	{
		//-----------------------------------------------------------------------
		// フィールド
		//-----------------------------------------------------------------------
		////////////////////////////////////////////////////////// 図面レイヤおよび文字マーカーレイヤのレイヤ名のルート
		private const string LayerInitialKey = "図形\\文字\\";
		// 文字マーカー用レイヤ初期キー
		private const string TextMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(文字)";
		// カスタムプロパティ文字作図用レイヤ初期キー
		private const string CusPropTextLayerInitialKey = "ツール\\カスタムプロパティ\\文字の作図";
		// 作成中図形の基準点入力パネル
		private SelectPoint selectTextPoint = null;
		/// <summary>
		/// Target entities for custom-property mode; it is assigned only there in OnInitialize and
		/// stays null in other modes, which is why OnEnd and OnPropertyUpdated test it before use.
		/// </summary>
		private SelectEntity selectEntity = null;
		/// <summary>
		/// 作成中文テキスト
		/// </summary>
		private ValleLia.Entities.General.Text entity = null;
		/// <summary>
		/// 作成中のカスタムプロパティ文字要素
		/// </summary>
		private EntityKeyDictionary<ValleLia.Entities.General.Text> entities = null;
		// 文字入力パネル
		private TextBoxPanel textBoxPanel = null;
		// 文字テキストパネル
		private TextCreatePanelTextBox panelTextBox = null;
		// 文字書式パネル1
		private TextCreatePanelFormat1 panelFormat = null;
		// 引出し線パネル
		private TextCreatePanelArrow panelArrow = null;
		// カスタムプロパティパネル
		private TextCreatePanelProperty panelProperty = null;
		// リンクの付加情報（プロパティID）
		private string onLinkPropertyID = null;
		// リンクの付加情報（リンクパラメータタイプ）
		private string onLinkParameterType = null;
		// リンク中のリンクボタンモード
		private TextCreatePanelTextBox.SelectedDropDownButtons linkModeBak = TextCreatePanelTextBox.SelectedDropDownButtons.Link;
		// リンク中の図面情報リンク作成中バックアップ
		private bool createLineBak = false;
		// リンク中のスポイト処理
		private string spuitKey = "";
		/// <summary>
		/// Set while this class itself pushes text or a caret position into the floating text box
		/// or the link panel, so that the other box's SelectionChanged handler does not copy the
		/// value back again.
		/// </summary>
		private bool noEvent = false;
		/// <summary>
		/// True only while OnInitialize runs; OnArrowPanelChanged reads it to skip backing up the
		/// base alignment during the initial call.
		/// </summary>
		private bool initializing = false;
		// 半径の図面情報リンクモードで開くか
		private bool openLinkDrawingPropertyDlg = false;
		// 図面情報リンク選択ダイアログの選択結果がOKだったか
		private bool isDrawingPropertyDlgResultOk = false;
		// 図面マーカーの文字作図コマンドであるか
		private bool isMarkerCommand = false;
		// リンクする図面マーカーのID
		private uint markerID = 0;

		/// <summary>
		/// カスタムプロパティ文字作図コマンドであるか
		/// </summary>
		private bool isCusPropTextCommand = false;

		//-----------------------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------------------
		private static ValleLia.Entities.General.Text re = null;
		/// <summary>
		/// 作図された文字
		/// </summary>
		/// <value></value>
		public static ValleLia.Entities.General.Text selectedText
		{
			// Static, so it is shared across command instances; OnInitialize sets it to the
			// preselected text (or null), and OnStart reads it to decide whether to apply the
			// initial layer.
			get
			{
				return re;
			}
			set
			{
				re = value;
			}
		} // 作図された文字

		//-----------------------------------------------------------------------
		// コンストラクタ・デストラクタ・初期化
		//-----------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// 初期化系
		/// </summary>
		public TextCreate()
		{

		}
		//-----------------------------------------------------------------------
		// メソッド
		//-----------------------------------------------------------------------
		/// <summary>
		/// 文字を作図できるか確定処理
		/// </summary>
		/// <returns></returns>
		private bool FlushCreateText()
		{

			// Rebuilds the preview from the committed picks only, so the last cursor position used
			// for the rubber-band preview does not end up in the stored entity.
			CreateText(null);

			StringCollection messages = new StringCollection();
			// CheckParameters appends its reasons to messages; on success the pending entity is
			// committed and its resolved String (not the format) goes into the text panel's
			// history.
			if (entity.CheckParameters(messages))
			{
				FlushUpdateEntities();
				panelTextBox.AddHistory(entity.String);
				Invalidate();
				return true;
			}
			else
			{
				// On failure the messages are shown and the pending change is rolled back; the
				// entity field is left as is, and callers reset it afterwards.
				Message.Error(messages);
				CancelUpdateEntities();
				Invalidate();

				return false;
			}
		}
		/// <summary>
		/// カスタムプロパティの文字を作図できるか確定処理
		/// </summary>
		/// <returns></returns>
		private void FlushCustomPropertyText()
		{

			// Same as the single-text path: all previews are rebuilt from the committed picks
			// without the cursor point before they are checked.
			CreateCustomPropertyText(null);

			StringCollection messages = new StringCollection();
			bool checkedAll = true;
			// One failing text cancels the whole batch, so either every text is committed or none
			// is; the loop stops at the first failure.
			foreach (ValleLia.Entities.General.Text entity in this.entities.Values)
			{
				if (entity.CheckParameters(messages) == false)
				{
					checkedAll = false;
					break;
				}
			}

			if (checkedAll)
			{
				FlushUpdateEntities();
				panelProperty.AddHistory();
			}
			else
			{
				Message.Error(messages);
				CancelUpdateEntities();
			}
			Invalidate();

			// Whatever the outcome, the command returns to selecting target entities: previews are
			// dropped, the picks and rubber-band base are cleared, and the selection set is
			// emptied.
			this.entities = null;
			this.selectTextPoint.SetBasePoint();
			this.selectTextPoint.Clear();
			this.selectEntity.Clear();
			this.SelectItem = selectEntity;
			this.OperationMessage = "カスタムプロパティを記入する要素を選択します";
		}
		/// <summary>
		/// 文字を作図する
		/// </summary>
		/// <param name="tempItem">マウス現在地または選択点</param>
		/// <remarks>下ごしらえのみ行い，確定処理は FlushCreateText() にて行う。</remarks>
		private void CreateText(SelectedPoint tempItem)
		{
			// The preview entity is created once and then reused on every mouse move, until a
			// commit, cancel or reset sets the field back to null.
			if (this.entity == null)
			{
				this.entity = (Entities.General.Text)CreateEntity(typeof(Entities.General.Text));
				// In marker mode the new text gets a "Marker" link to the entity whose ID came
				// from the command arguments; an ID of zero, or an ID that FindEntity cannot
				// resolve, adds no link.
				if (this.isMarkerCommand)
				{
					if (this.markerID != 0)
					{
						DbEntity entity = FindEntity(this.markerID);
						if (entity != null)
						{
							this.entity.AddLinkageItem("Marker", entity, null, null);
						}
					}
				}
			}

			CreateText(this.entity, tempItem);

		}
		/// <summary>
		/// Lays a text out from the panels (the reverse of reading a text into them in
		/// OnInitialize): layer and pen, font, style, leader and string. Without a leader the
		/// text stands at the last point (the cursor, or the last pick when tempItem is null);
		/// with one, the first pick is the leader's start and the text stands at the last point,
		/// through the picks between as the leader's vertices when it is a polyline.
		/// </summary>
		private void CreateText(ValleLia.Entities.General.Text text, SelectedPoint tempItem)
		{
			// Joins the committed picks with the optional cursor point; for example, two picks
			// plus the cursor give three points, with the first as the leader start and the cursor
			// as the text position.
			List<SelectedPoint> points = new List<SelectedPoint>();
			for (int i = 0; i < this.selectTextPoint.Count; i++)
			{
				points.Add(this.selectTextPoint[i]);
			}
			if (tempItem != null)
			{
				points.Add(tempItem);
			}
			// With no points yet, the text is left untouched.
			if (points.Count == 0)
			{
				// GC.KeepAlive(this) only keeps this object reachable up to the call; it does not
				// change any result here or in the other methods that use it.
				GC.KeepAlive(this);
				return;
			}
			SelectedPoint first = points[0];
			SelectedPoint last = points[points.Count - 1];

			// The first point decides layout, viewport and base floor, so every later pick is read
			// in the frame of the leader start.
			text.SetCommonMode(first.Layout, first.Viewport, DesignPanel.ModelMode, first.BaseFloor);
			text.LayerID = GetLayerID();
			text.PenColor = DesignPanel.Color;
			text.PenWidth = DesignPanel.Width;
			text.PenPattern = DesignPanel.Pattern;

			TextFormatSetting format = this.panelFormat.Format;
			text.FontName = format.FamilyName;
			text.Bold = format.Bold;
			text.Italic = format.Italic;
			text.Size = format.TextSize;
			text.FontRatio = format.Magnification;
			text.CharVacancy = format.Space;
			text.LineVacancy = format.LineSpace;
			text.HorizontalMargin = format.LeftRightMargin;
			text.VerticalMargin = format.TopBottomMargin;

			TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
			text.Background = style.Background;
			// Billboard maps to DrawingType.Normal and anything else to Plane;
			// SetPanelFromParameter, the spuit handlers and OnInitialize apply the inverse mapping
			// when they read a text back.
			text.TextType = style.Billboard ? DrawingType.Normal : DrawingType.Plane;
			text.Lateral = style.Vertical;
			text.Placement = style.Placement;
			text.Normal = first.Normal;
			text.Vector = first.Vector;
			text.Angle = style.Angle;
			text.Decoration = this.panelArrow.Decoration;
			text.DecorationSize = this.panelArrow.DecorationSize;
			// A negative panel scale is automatic: the inverse of the viewport's scale.
			if (!text.IsModel)
			{
				// A text outside model space gets StandardScale 0 regardless of the panel value.
				text.StandardScale = 0;
			}
			else if (style.StandardScale >= 0)
			{
				text.StandardScale = style.StandardScale;
			}
			else if (first.Viewport != null && first.Viewport.TransformScale != 0)
			{
				// For example, a viewport TransformScale of 0.01 gives a standard scale of 100.
				text.StandardScale = 1 / first.Viewport.TransformScale;
			}
			else
			{
				// Without a viewport, or with a zero transform scale, the division is avoided and
				// the scale falls back to 1.
				text.StandardScale = 1;
			}
			text.StringFormat = this.panelTextBox.StringFormat;

			TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
			text.ArrowType = arrow.ArrowType;
			text.ArrowL = (float)arrow.ArrowLength;
			text.ArrowW = (float)arrow.ArrowWidth;
			text.ArrowD = (float)arrow.ArrowDiameter;
			// A leader needs at least two points; with a single point (only the cursor, or only
			// the first pick), the text is placed at that point without a leader even when the
			// leader option is on.
			if (arrow.IsArrow && points.Count > 1)
			{
				text.BasePoint = first.Point;
				text.HaveLine = true;
				text.DecorationNoneIsBasedOnFirstLine = this.panelArrow.IsFirstLineBase;
				// A polyline leader with three or more points stores one offset per point after
				// the first, each relative to the start: picks (0,0) and (10,0) with the cursor at
				// (10,5) give offsets (10,0) and (10,5).
				if (arrow.IsPolyline && points.Count > 2)
				{
					PointArray offsets = new PointArray();
					for (int i = 1; i < points.Count; i++)
					{
						offsets.Add(points[i].Point - first.Point);
					}
					text.SetOffsets(offsets);
				}
				else
				{
					// A straight leader, or a polyline leader with only two points, runs directly
					// from the start to the last point; any picks in between are ignored.
					text.Offset = last.Point - first.Point;
				}
			}
			else
			{
				// Without a leader the base point is the last point, and the offset is reset to
				// zero so that no stale leader geometry remains.
				text.BasePoint = last.Point;
				text.Offset = new Point();
				text.HaveLine = false;
			}
			// An unset base alignment follows the leader's direction.
			if (style.BaseAlignmentManualed || !text.HaveLine)
			{
				text.BaseAlignment = style.BaseAlignment;
				text.BaseAlignmentAuto = !style.BaseAlignmentManualed;
			}
			else
			{
				// The alignment is derived from the leader vector, start to last point, so the
				// text sits on the side the leader arrives from.
				text.SetBaseAlignment(last.Point - first.Point, false);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 対象選択モード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinkButtonClicked(object sender, EventArgs e)
		{
			// Clicking again while the button is checked and the link mode equals linkModeBak
			// turns the dropper off instead of restarting it.
			if (this.panelTextBox.LinkButtonChecked)
			{
				if (this.linkModeBak == this.panelTextBox.LinkMode)
				{
					CancelSpuit();
					this.panelTextBox.LinkButtonChecked = false;
					return;
				}
			}
			// Starts the dropper under the key "Link"; OnSpuitingEntity accepts any entity for
			// that key, and OnSpuitedEntity passes the pick to OnLinkSpuitedEntity.
			StartSpuit("Link", "リンクする要素を選択します", "SelectEntityLink");
			this.panelTextBox.LinkButtonChecked = true;

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 図面情報リンクモード
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void LinkDrawingPropertyButtonClicked(object sender, EventArgs e)
		{

			// Reset first so that OnStart can tell afterwards whether this dialog ended with OK.
			this.isDrawingPropertyDlgResultOk = false;
			if (IsSpuiting())
			{
				CancelSpuit();
			}

			this.panelTextBox.LinkButtonChecked = true;
			TextLinkDialog dialog = new TextLinkDialog();
			// The dialog lists properties of the document-settings entity, the source of
			// drawing-information links.
			dialog.dbEntity = GetDocumentSettingsEntity();
			// DrawingInfoTarget is saved and set to None while the modal dialog is open, then
			// restored after it closes.
			DrawingInfoTargets flagBak = this.DrawingInfoTarget;
			DrawingInfoTarget = DrawingInfoTargets.None;
			if (dialog.dbEntity != null)
			{
				// OK is accepted either from the dialog's return value or from its own
				// dialogResultIsOK flag.
				if ((ModalDialog.Show(dialog) == DialogResult.OK) || dialog.dialogResultIsOK)
				{
					//-------------------------------------------------------- リンクパラメータタイプ
					this.onLinkPropertyID = dialog.selectParameter;
					// The chosen property and parameter type are remembered so that a later link
					// dropper opens its dialog with the same property preselected.
					this.onLinkParameterType = dialog.selectParameterType;
					//--------------------------------------------------------
					ValleLia.Tools.PropertyInfo info = Application.PropertyInfos[dialog.selectParameter];
					string parameterArgType = dialog.selectParameterType;
					string contentStr = dialog.dbEntity.GetPropertyText( info, parameterArgType );
					// Placeholder text built from the property name in braces, passed with the
					// current value to the text panel.
					string temp = "{" + info.Name + "}";
					// Properties whose ID starts with "DrawingInfo" are bound to the current
					// layout's ID; all others are bound to the source entity's ID.
					if (info.ID.StartsWith("DrawingInfo"))
					{
						panelTextBox.InsertValue(contentStr, CurrentLayoutID, info.ID, parameterArgType, temp);
					}
					else
					{
						panelTextBox.InsertValue(contentStr, dialog.dbEntity.ID, info.ID, parameterArgType, temp);
					}

					// Mirrors the new string and caret into the floating text box when it is
					// shown; noEvent keeps its change events from echoing back into the panel.
					if (textBoxPanel != null && textBoxPanel.Visible)
					{
						noEvent = true;
						textBoxPanel.SetFocus();
						textBoxPanel.SetTextBoxTextNoEvent(panelTextBox.StringFormat);
						textBoxPanel.SetSelectoinNoEvent(panelTextBox.EditSelectionStart);
						noEvent = false;
					}
					this.isDrawingPropertyDlgResultOk = true;
				}
				this.DrawingInfoTarget = flagBak;
				this.panelTextBox.LinkButtonChecked = false;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Runs when an existing link in either text box is clicked, and reopens the link dialog on
		/// that link's source: the document-settings entity for drawing-information links,
		/// otherwise the entity found by the stored ID.
		/// </summary>
		private void LinkParameterClicked(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.TextLinkBox sendBox = sender as ValleLia.Forms.Controls.TextLinkBox;

			TextLinkDialog dialog = new TextLinkDialog();
			DrawingInfoTargets flagBak = this.DrawingInfoTarget;
			DrawingInfoTarget = DrawingInfoTargets.None;

			if (sendBox.onLinkPropertyID.StartsWith("DrawingInfo"))
			{
				dialog.dbEntity = GetDocumentSettingsEntity();
			}
			else
			{
				dialog.dbEntity = FindEntity(sendBox.onLinkEntityID);
			}

			// Preselects the link's current property and parameter type in the dialog.
			dialog.propertyID = sendBox.onLinkPropertyID;
			dialog.parameterType = sendBox.onLinkParameterType;

			if (dialog.dbEntity != null)
			{
				if ((ModalDialog.Show(dialog) == DialogResult.OK) || dialog.dialogResultIsOK)
				{
					string idStr = dialog.selectParameter;
					ValleLia.Tools.PropertyInfo info = Application.PropertyInfos[idStr];
					string parameterArgType = dialog.selectParameterType;
					string contentStr = dialog.dbEntity.GetPropertyText( info, parameterArgType );
					string temp = "{" + info.Name + "}";
					if (info.ID.StartsWith("DrawingInfo"))
					{
						// SetAtValue replaces the link at the clicked index instead of inserting a
						// new one as the link button does.
						panelTextBox.SetAtValue(sendBox.onLinkIndex, contentStr, CurrentLayoutID, info.ID, parameterArgType, temp);
					}
					else
					{
						panelTextBox.SetAtValue(sendBox.onLinkIndex, contentStr, dialog.dbEntity.ID, info.ID, parameterArgType, temp);
					}

					if (textBoxPanel != null && textBoxPanel.Visible)
					{
						noEvent = true;
						textBoxPanel.SetFocus();
						textBoxPanel.SetTextBoxTextNoEvent(panelTextBox.StringFormat);
						textBoxPanel.SetSelectoinNoEvent(panelTextBox.EditSelectionStart);
						// Focus goes back to the clicked link control after the floating box is
						// refreshed.
						Control my = sender as Control;
						if (my != null)
						{
							my.Focus();
						}
						noEvent = false;
					}

					// The preview is rebuilt so the drawing shows the new linked value at once.
					CreateText(null);
					Invalidate();
				}
			}
			// The drawing-information target is restored on every path, including when no source
			// entity was found.
			this.DrawingInfoTarget = flagBak;
		}
		/// <summary>
		/// 文テキストBoxトに関連付けされているパラメータが更新されるとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextLinkBoxChanged(object sender, EventArgs e)
		{
			// When a linked value changes, the floating box gets the new string and caret, focus
			// returns to the panel, and the preview is rebuilt.
			if (textBoxPanel != null && textBoxPanel.Visible)
			{
				noEvent = true;
				textBoxPanel.SetFocus();
				textBoxPanel.SetTextBoxTextNoEvent(panelTextBox.StringFormat);
				textBoxPanel.SetSelectoinNoEvent(panelTextBox.EditSelectionStart);
				panelTextBox.Focus();
				CreateText(null);
				Invalidate();
				noEvent = false;
			}
			RepeatTemp();
		}
		/// <summary>
		/// リファレンスパラメータリストをエンティティから作成する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private List<ReferenceParameter> CreateReferenceParameter(DbEntity entity)
		{
			// A null entity yields a null list instead of an empty one.
			if (entity == null)
			{
				return null;
			}

			// Each entry pairs a category with a property key, in the order given here;
			// OnSelectSpuitedEntity shows them in a dialog where the user picks which ones to
			// copy.
			List<ReferenceParameter> pList = new List<ReferenceParameter>();
			ValleLia.Entities.General.Text textEntity = entity as ValleLia.Entities.General.Text;

			AddReferenceParameter(pList, entity, "Common", "LayerID");
			AddReferenceParameter(pList, entity, "Design", "PenColor");
			AddReferenceParameter(pList, entity, "Design", "PenWidth");
			AddReferenceParameter(pList, entity, "Design", "PenPattern");
			//------------------------------------------------------------------
			AddReferenceParameter(pList, entity, "Text", "StringFormat");

			AddReferenceParameter(pList, entity, "Text", "FontName");

			AddReferenceParameter(pList, entity, "Text", "Bold");
			AddReferenceParameter(pList, entity, "Text", "Italic");

			AddReferenceParameter(pList, entity, "Text", "Placement");
			AddReferenceParameter(pList, entity, "Text", "Size");
			AddReferenceParameter(pList, entity, "Text", "FontRatio");

			// The "Text.Size" parent key groups the scale-mode and scale entries under the size
			// entry.
			AddReferenceParameter(pList, entity, "Text", "ScaleModePaper", "Text.Size");
			// StandardScale is offered only when the source is a Text outside paper scale mode;
			// other entity types never get this entry.
			if (textEntity != null && textEntity.ScaleModePaper == false)
			{
				AddReferenceParameter(pList, entity, "Text", "StandardScale", "Text.Size");
			}
			AddReferenceParameter(pList, entity, "Text", "Decoration");
			AddReferenceParameter(pList, entity, "Text", "DecorationSize");

			AddReferenceParameter(pList, entity, "Paragraph", "TextType");
			AddReferenceParameter(pList, entity, "Paragraph", "Angle");
			AddReferenceParameter(pList, entity, "Paragraph", "Lateral");
			AddReferenceParameter(pList, entity, "Paragraph", "LineVacancy");
			AddReferenceParameter(pList, entity, "Paragraph", "CharVacancy");
			AddReferenceParameter(pList, entity, "Paragraph", "VerticalMargin");
			AddReferenceParameter(pList, entity, "Paragraph", "HorizontalMargin");
			AddReferenceParameter(pList, entity, "Paragraph", "BaseAlignment");
			AddReferenceParameter(pList, entity, "Paragraph", "Background");

			AddReferenceParameter(pList, entity, "PulledLine", "HaveLine");
			AddReferenceParameter(pList, entity, "PulledLine", "ArrowType");
			AddReferenceParameter(pList, entity, "PulledLine", "ArrowW");
			AddReferenceParameter(pList, entity, "PulledLine", "ArrowL");
			AddReferenceParameter(pList, entity, "PulledLine", "ArrowD");
			AddReferenceParameter(pList, entity, "PulledLine", "DecorationNoneIsBasedOnFirstLine");

			return pList;
		}
		/// <summary>
		/// リファレンスパラメータをリストに追加
		/// </summary>
		/// <param name="pList"></param>
		/// <param name="entity"></param>
		private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2, string paramParent)
		{
			// The base-class factory can return null for a key the entity does not provide, and
			// such keys are left out of the list.
			ReferenceParameter p = CreateReferenceParameter(entity, param1, param2);

			if (p != null)
			{
				p.ParentKey = paramParent;
				pList.Add(p);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// リファレンスパラメータをリストに追加
		/// </summary>
		/// <param name="pList"></param>
		/// <param name="entity"></param>
		private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2)
		{
			ReferenceParameter p = CreateReferenceParameter(entity, param1, param2);

			if (p != null)
			{
				pList.Add(p);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// リファレンスパラメータリストからパネルを設定する
		/// </summary>
		/// <param name="pList"></param>
		private void SetPanelFromParameter(List<ReferenceParameter> pList)
		{
			// The panel's current values are read, only the checked parameters overwrite them, and
			// all three are written back at the end, so unchecked keys keep what the panel had.
			TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
			TextFormatSetting format = this.panelFormat.Format;
			TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
			// -1 marks "no StandardScale entry was checked", which the resolution after the loop
			// relies on.
			double standardScale = -1;
			bool flagLoaded = false;
			bool scaleModePaper = false;
			foreach (ReferenceParameter parameter in pList)
			{
				if (parameter.Check == false)
				{
					continue;
				}

				if (parameter.Key1 == "LayerID")
				{
					SetLayer(StringConvert.ToUInt32(parameter.ParamValue));

				}
				else if (parameter.Key1 == "PenColor")
				{
					DesignPanel.SetSpuitColor(StringConvert.ToInt16(parameter.ParamValue));

				}
				else if (parameter.Key1 == "PenWidth")
				{
					DesignPanel.SetSpuitWidth(StringConvert.ToInt16(parameter.ParamValue));

				}
				else if (parameter.Key1 == "PenPattern")
				{
					DesignPanel.SetSpuitPattern(StringConvert.ToInt16(parameter.ParamValue));

				}
				else if (parameter.Key1 == "StringFormat")
				{
					this.panelTextBox.StringFormat = parameter.ParamValue;

				}
				else if (parameter.Key1 == "FontName")
				{
					format.FamilyName = parameter.ParamValue;

				}
				else if (parameter.Key1 == "Bold")
				{
					format.Bold = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Italic")
				{
					format.Italic = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Size")
				{
					format.TextSize = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "FontRatio")
				{
					// The parameter value is multiplied by 0.01 before use, so "80" becomes a
					// magnification of 0.8.
					format.Magnification = StringConvert.ToDouble(parameter.ParamValue) * 0.01;

				}
				else if (parameter.Key1 == "LineVacancy")
				{
					format.LineSpace = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "CharVacancy")
				{
					format.Space = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "VerticalMargin")
				{
					format.TopBottomMargin = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "HorizontalMargin")
				{
					format.LeftRightMargin = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "ScaleModePaper")
				{
					scaleModePaper = StringConvert.ToBoolean(parameter.ParamValue);
					flagLoaded = true;

				}
				else if (parameter.Key1 == "StandardScale")
				{
					standardScale = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Placement")
				{
					style.Placement = StringConvert.ToEnum<Alignment>(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Angle")
				{
					style.Angle = StringConvert.ToDouble(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Background")
				{
					style.Background = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Lateral")
				{
					style.Vertical = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "TextType")
				{
					// Billboard is on exactly when the copied type is DrawingType.Normal, the
					// inverse of the mapping in CreateText.
					style.Billboard = StringConvert.ToEnum<DrawingType>(parameter.ParamValue) == DrawingType.Normal;

				}
				else if (parameter.Key1 == "BaseAlignment")
				{
					style.BaseAlignment = StringConvert.ToEnum<Alignment>(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Decoration")
				{
					this.panelArrow.Decoration = StringConvert.ToEnum<DecorationType>(parameter.ParamValue);

				}
				else if (parameter.Key1 == "HaveLine")
				{
					arrow.IsArrow = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "ArrowType")
				{
					arrow.ArrowType = StringConvert.ToEnum<EdgeMark.Type>(parameter.ParamValue);

				}
				else if (parameter.Key1 == "ArrowW")
				{
					arrow.ArrowWidth = StringConvert.ToSingle(parameter.ParamValue);

				}
				else if (parameter.Key1 == "ArrowL")
				{
					arrow.ArrowLength = StringConvert.ToSingle(parameter.ParamValue);

				}
				else if (parameter.Key1 == "ArrowD")
				{
					arrow.ArrowDiameter = StringConvert.ToSingle(parameter.ParamValue);

				}
				else if (parameter.Key1 == "Polyline")
				{
					// CreateReferenceParameter never produces "Polyline"; this key comes only from
					// AddPolylineParameter.
					arrow.IsPolyline = StringConvert.ToBoolean(parameter.ParamValue);

				}
				else if (parameter.Key1 == "DecorationNoneIsBasedOnFirstLine")
				{
					this.panelArrow.IsFirstLineBase = StringConvert.ToBoolean(parameter.ParamValue);

				}
			}

			// When the scale mode was copied without a scale, paper mode gives 0 and model mode
			// gives -1, the automatic scale in CreateText. In every other case the read value is
			// used, including -1 when neither key was checked.
			if (flagLoaded && standardScale == -1)
			{
				if (scaleModePaper)
				{
					style.StandardScale = 0;
				}
				else
				{
					style.StandardScale = -1;
				}
			}
			else
			{
				style.StandardScale = standardScale;
			}

			this.panelFormat.Style = style;
			this.panelFormat.Format = format;
			this.panelArrow.Arrow = arrow;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 引出し線ありかつ１本の場合に折れ線のリンクを加える
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="pList"></param>
		private void AddPolylineParameter(DbEntity entity, List<ReferenceParameter> pList)
		{
			// Adds a "Polyline" entry only when a checked "HaveLine" entry is true: "true" if the
			// source is a Text with more than one leader segment, otherwise "false".
			ReferenceParameter refParam = null;
			foreach (ReferenceParameter param in pList)
			{
				if (param.Check)
				{
					if (param.Key1 == "HaveLine")
					{
						if (StringConvert.ToBoolean(param.ParamValue))
						{
							refParam = new ReferenceParameter();
							refParam.Check = true;
							refParam.Key1 = "Polyline";
							refParam.ParamValue = "false";

							ValleLia.Entities.General.Text text = entity as ValleLia.Entities.General.Text;
							if (text != null && 1 < text.HaveLineCount)
							{
								refParam.ParamValue = "true";
							}
						}
					}
				}
			}
			// The entry is appended after the loop, because adding it inside the foreach would
			// change the list while it is being enumerated.
			if (refParam != null)
			{
				pList.Add(refParam);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 作成中文テキストの指定引出し線が変わったら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnArrowPanelChanged(object sender, EventArgs e)
		{

			// Turning the leader on or off restarts placement: the text box is hidden, the picks
			// and base point are cleared, and any preview is cancelled.
			RemoveTextBoxPanel();
			if (isCusPropTextCommand == false)
			{
				this.SelectItem = this.selectTextPoint;
			}
			this.selectTextPoint.Clear();
			this.selectTextPoint.SetBasePoint();
			if (this.entity != null || this.entities != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				this.entities = null;
				Invalidate();
			}
			if (isCusPropTextCommand)
			{
				// In custom-property mode, when picking starts over, the rubber band again starts
				// from the first selected entity's base point.
				if (this.SelectItem == this.selectTextPoint && this.selectTextPoint.Count == 0)
				{
					SetSelectPointBasePoint(this.selectTextPoint, this.selectEntity);
				}
			}

			// The base alignment is kept separately for the leader and no-leader states: the value
			// is backed up under the previous state, then the new state's value is restored.
			// During initialization only the restore runs.
			if (this.initializing == false)
			{
				this.panelFormat.BackupBaseAlignmentParticular(this.panelArrow.IsArrow == false);
			}
			this.panelFormat.RecoverBaseAlignmentParticular(this.panelArrow.IsArrow);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 作成中文テキスト引出し線の形状が変わったら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnArrowPanelArrowChanged(object sender, EventArgs e)
		{
			// Changing the leader shape keeps only the first pick, the leader start, so the
			// remaining vertices can be picked again.
			RemoveTextBoxPanel();

			if (isCusPropTextCommand == false)
			{
				this.SelectItem = this.selectTextPoint;
			}
			// For example, three picks are undone with Back down to one, and that point becomes
			// the new rubber-band base.
			if (1 < this.selectTextPoint.Count)
			{
				if (1 < this.selectTextPoint.Count)
				{
					do
					{
						this.selectTextPoint.Back();
					}
					while (1 < this.selectTextPoint.Count);
				}
				int index = this.selectTextPoint.Count - 1;
				Point point = this.selectTextPoint[index].Point;
				this.selectTextPoint.SetBasePoint(point);
			}
			// Custom-property previews are dropped only while point picking is active, and the
			// rubber band is re-anchored when no pick remains.
			if (isCusPropTextCommand)
			{
				if (this.SelectItem == this.selectTextPoint)
				{
					if (this.entities != null)
					{
						CancelUpdateEntities();
						this.entities = null;
						Invalidate();
					}
					if (this.selectTextPoint.Count == 0)
					{
						SetSelectPointBasePoint(this.selectTextPoint, this.selectEntity);
					}
				}
			}
			else
			{
				if (this.entity != null)
				{
					CancelUpdateEntities();
					this.entity = null;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// 文字の作図を開始したときの引数から作図する文字の形状を決める
		/// </summary>
		/// <param name="cmd">入力メニュー</param>
		/// <param name="args">作図する要素(シンボルの場合は必要)</param>
		private void SetTextType(string[] cmd, string[] args)
		{
			// cmd[3] is the menu key. The first chain sets the decoration: TextWithUnderline and
			// TextWithLine get an underline, TextWithBox a box, and the two cloud keys a cloud.
			if (3 < cmd.Length)
			{
				string key = cmd[3];
				if (key == "TextWithUnderline")
				{
					this.panelArrow.Decoration = DecorationType.Underline;

				}
				else if (key == "TextWithLine")
				{
					this.panelArrow.Decoration = DecorationType.Underline;

				}
				else if (key == "TextWithBox")
				{
					this.panelArrow.Decoration = DecorationType.Box;

				}
				else if (key == "CloudMarkAndLine")
				{
					this.panelArrow.Decoration = DecorationType.Cloud;

				}
				else if (key == "CloudMarkText")
				{
					this.panelArrow.Decoration = DecorationType.Cloud;

				}
				else if (key == "DrawingProperty")
				{
					// DrawingProperty changes no decoration; it only asks OnStart to open the
					// drawing-information link dialog straight away.
					this.openLinkDrawingPropertyDlg = true;

				}
				else if (string.IsNullOrEmpty(key) == false && key != "Text" && key != "CustomProperty")
				{
					this.panelArrow.Decoration = DecorationType.None;
				}

				// Only the two "AndLine"/"WithLine" keys switch the leader on; Text,
				// CustomProperty, DrawingProperty and an empty key leave the leader panel as it
				// was loaded.
				if (key == "TextWithLine" || key == "CloudMarkAndLine")
				{
					this.panelArrow.IsArrow = true;

				}
				else if (string.IsNullOrEmpty(key) == false && key != "CustomProperty" && key != "Text" && key != "DrawingProperty")
				{
					this.panelArrow.IsArrow = false;
				}
				// The RedText key also sets the pen colour index to 1.
				if (key == "RedText")
				{
					DesignPanel.Color = 1;
				}
			}
			// When args[1] is "FromClipboard", the clipboard text becomes the initial string; a
			// null result leaves the string unchanged.
			if (1 < args.Length)
			{
				if (args[1] == "FromClipboard")
				{
					string text = System.Windows.Forms.Clipboard.GetText();
					if (text != null)
					{
						this.panelTextBox.StringFormat = text;
					}
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 文字列スポイトボタンが押されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextSpuitClicked(object sender, EventArgs e)
		{
			// The key is stored before all buttons are reset; pressing the same dropper while it
			// is running toggles it off, and otherwise the dropper starts with this key and only
			// this button is checked.
			this.spuitKey = "Text";
			ResetSpuitButtons();
			if (IsSpuiting() && this.spuitKey == GetSpuitKey())
			{
				CancelSpuit();
				this.panelTextBox.LinkButtonChecked = false;
			}
			else
			{
				StartSpuit(this.spuitKey, "文字内容を参照する文字を選択します", "Dropper");
				this.panelTextBox.LinkButtonChecked = true;
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 作図設定スポイトボタンが押されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextSettingSpuitClicked(object sender, EventArgs e)
		{
			// Same toggle pattern as the text dropper, under the key "TextSetting", which copies
			// format, leader and decoration.
			this.spuitKey = "TextSetting";
			ResetSpuitButtons();
			if (IsSpuiting() && this.spuitKey == GetSpuitKey())
			{
				CancelSpuit();
				this.panelFormat.TextSettingSpuitChecked = false;
			}
			else
			{
				StartSpuit(this.spuitKey, "書式、引出し線、装飾を参照する文字を選択します", "Dropper");
				this.panelFormat.TextSettingSpuitChecked = true;
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 要素選択スポイトボタンが押されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectSpuitClicked(object sender, EventArgs e)
		{
			// Same toggle pattern under the key "Select", whose pick goes through the
			// reference-parameter dialog.
			this.spuitKey = "Select";
			ResetSpuitButtons();
			if (IsSpuiting() && this.spuitKey == GetSpuitKey())
			{
				CancelSpuit();
				this.panelFormat.SelectSpuitChecked = false;
			}
			else
			{
				StartSpuit(this.spuitKey, "参照する文字を選択します", "Dropper");
				this.panelFormat.SelectSpuitChecked = true;
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// プロパティ選択スポイトボタンが押されたら
		/// </summary>
		private void OnPropertySpuitClicked(object sender, EventArgs e)
		{
			// Same toggle pattern under the key "Property"; this button exists only in
			// custom-property mode.
			this.spuitKey = "Property";
			ResetSpuitButtons();
			if (IsSpuiting() && this.spuitKey == GetSpuitKey())
			{
				CancelSpuit();
				this.panelProperty.SpuitButtonChecked = false;
			}
			else
			{
				StartSpuit(this.spuitKey, "選択するプロパティを参照する要素を選択します", "Dropper");
				this.panelProperty.SpuitButtonChecked = true;
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// スポイトボタンを解除する
		/// </summary>
		private void ResetSpuitButtons()
		{
			// Unchecks every dropper button so that at most one looks active; the property panel
			// exists only in custom-property mode, hence the null check.
			this.panelTextBox.LinkButtonChecked = false;
			this.panelFormat.SelectSpuitChecked = false;
			this.panelFormat.TextSettingSpuitChecked = false;
			if (this.panelProperty != null)
			{
				this.panelProperty.SpuitButtonChecked = false;
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 文字のリンク取得のスポイトがされたら
		/// </summary>
		/// <param name="entity"></param>
		private void OnLinkSpuitedEntity(DbEntity entity)
		{
			// Opens the link dialog on the picked entity, with the last chosen property and
			// parameter type preselected.
			TextLinkDialog dialog = new TextLinkDialog();
			dialog.dbEntity = entity;
			dialog.propertyID = this.onLinkPropertyID;
			dialog.parameterType = this.onLinkParameterType;
			if ((ModalDialog.Show(dialog) == DialogResult.OK) || dialog.dialogResultIsOK)
			{
				this.onLinkPropertyID = dialog.selectParameter;
				this.onLinkParameterType = dialog.selectParameterType;

				string idStr = dialog.selectParameter;
				ValleLia.Tools.PropertyInfo info = Application.PropertyInfos[idStr];
				string parameterArgType = dialog.selectParameterType;
				string contentStr = dialog.dbEntity.GetPropertyText( info, parameterArgType );
				string temp = "{" + info.Name + "}";
				// Dropper links are always bound to the picked entity's ID, unlike the dialog
				// path, which binds drawing-information links to the layout.
				panelTextBox.InsertValue(contentStr, dialog.dbEntity.ID, info.ID, parameterArgType, temp);

				if (textBoxPanel != null && textBoxPanel.Visible)
				{
					noEvent = true;
					textBoxPanel.SetFocus();
					textBoxPanel.SetTextBoxTextNoEvent(panelTextBox.StringFormat);
					textBoxPanel.SetSelectoinNoEvent(panelTextBox.EditSelectionStart);
					noEvent = false;
				}
			}
		}
		/// <summary>
		/// 要素のリファレンスのスポイトがされたら
		/// </summary>
		/// <param name="entity"></param>
		private void OnSelectSpuitedEntity(DbEntity entity)
		{
			// Lists the picked entity's settings for the user to tick; after OK the polyline flag
			// is added and the ticked values are applied to the panels.
			List<ReferenceParameter> pList = CreateReferenceParameter(entity);
			ReferenceEntityParameterDialog dialog = new ReferenceEntityParameterDialog("TextCreate.", this.Colors, this.Widths, this.Patterns, pList);
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				AddPolylineParameter(entity, pList);
				SetPanelFromParameter(pList);
			}
		}
		/// <summary>
		/// 文字設定のスポイトがされたら
		/// </summary>
		/// <param name="entity"></param>
		private void OnTextSettingSpuitedEntity(DbEntity entity)
		{
			// Copies format, leader, decoration and style from a Text, or from a
			// RouteInfomationText; the string, layer and pen settings are left untouched.
			ValleLia.Entities.General.Text sourceText = entity as ValleLia.Entities.General.Text;
			if (sourceText != null)
			{
				TextFormatSetting format = this.panelFormat.Format;
				format.FamilyName = sourceText.FontName;
				format.TextSize = sourceText.Size;
				format.Magnification = sourceText.FontRatio;
				format.Bold = sourceText.Bold;
				format.Italic = sourceText.Italic;
				format.Space = sourceText.CharVacancy;
				format.LineSpace = sourceText.LineVacancy;
				format.LeftRightMargin = sourceText.HorizontalMargin;
				format.TopBottomMargin = sourceText.VerticalMargin;
				this.panelFormat.Format = format;
				this.panelFormat.Angle = sourceText.Angle;

				TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
				arrow.IsArrow = sourceText.HaveLine;
				// Polyline is set only when the source has a leader with more than one segment.
				arrow.IsPolyline = sourceText.HaveLine && 1 < sourceText.HaveLineCount;
				arrow.ArrowType = sourceText.ArrowType;
				arrow.ArrowLength = sourceText.ArrowL;
				arrow.ArrowWidth = sourceText.ArrowW;
				arrow.ArrowDiameter = sourceText.ArrowD;
				this.panelArrow.Arrow = arrow;

				TextCreatePanelFormat1.TextStyle parameter = this.panelFormat.Style;
				parameter.Background = sourceText.Background;
				parameter.Billboard = sourceText.TextType == DrawingType.Normal;
				this.panelArrow.Decoration = sourceText.Decoration;
				this.panelArrow.DecorationSize = sourceText.DecorationSize;
				this.panelArrow.IsFirstLineBase = sourceText.DecorationNoneIsBasedOnFirstLine;
				parameter.Vertical = sourceText.Lateral;
				parameter.Placement = sourceText.Placement;
				parameter.BaseAlignment = sourceText.BaseAlignment;
				this.panelFormat.Style = parameter;
				this.panelFormat.StandardScale = sourceText.StandardScale;
			}
			else
			{
				// A route information text uses its own Polyline flag, and its angle, base
				// alignment and first-line setting are not copied.
				ValleLia.Entities.Facility.RouteInfomationText infomation = entity as ValleLia.Entities.Facility.RouteInfomationText;
				if (infomation != null)
				{
					TextFormatSetting format = this.panelFormat.Format;
					format.FamilyName = infomation.FontName;
					format.TextSize = infomation.Size;
					format.Magnification = infomation.FontRatio;
					format.Bold = infomation.Bold;
					format.Italic = infomation.Italic;
					format.Space = infomation.CharVacancy;
					format.LineSpace = infomation.LineVacancy;
					format.LeftRightMargin = infomation.HorizontalMargin;
					format.TopBottomMargin = infomation.VerticalMargin;
					this.panelFormat.Format = format;

					TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
					arrow.IsArrow = infomation.HaveLine;
					arrow.IsPolyline = infomation.HaveLine && infomation.Polyline;
					arrow.ArrowType = infomation.ArrowType;
					arrow.ArrowLength = infomation.ArrowL;
					arrow.ArrowWidth = infomation.ArrowW;
					arrow.ArrowDiameter = infomation.ArrowD;
					this.panelArrow.Arrow = arrow;

					TextCreatePanelFormat1.TextStyle parameter = this.panelFormat.Style;
					parameter.Background = infomation.Background;
					parameter.Billboard = infomation.TextType == DrawingType.Normal;
					this.panelArrow.Decoration = infomation.Decoration;
					this.panelArrow.DecorationSize = infomation.DecorationSize;
					parameter.Vertical = infomation.Lateral;
					parameter.Placement = infomation.Placement;
					this.panelFormat.Style = parameter;
					this.panelFormat.StandardScale = infomation.StandardScale;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 文字のスポイトがされたら
		/// </summary>
		/// <param name="entity"></param>
		private void OnTextSpuitedEntity(DbEntity entity)
		{
			ValleLia.Entities.General.Text sourceText = entity as ValleLia.Entities.General.Text;
			if (sourceText != null)
			{
				// Copies the source's resolved String rather than its StringFormat, and puts the
				// floating box caret at the start.
				this.panelTextBox.StringFormat = sourceText.String;

				if (this.textBoxPanel != null && this.textBoxPanel.Visible)
				{
					this.textBoxPanel.SetFocus();
					this.textBoxPanel.SetTextBoxTextNoEvent(sourceText.String);
					this.textBoxPanel.SetSelectoinNoEvent(0);
				}
			}
			else
			{
				ValleLia.Entities.Facility.RouteInfomationText infomation = entity as ValleLia.Entities.Facility.RouteInfomationText;
				if (infomation != null)
				{
					// Text from a route information text is passed through ConvertSlopeSymbol
					// before it becomes the string.
					this.panelTextBox.StringFormat = StringConvert.ConvertSlopeSymbol(infomation.String);

					if (this.textBoxPanel != null && this.textBoxPanel.Visible)
					{
						this.textBoxPanel.SetFocus();
						this.textBoxPanel.SetTextBoxTextNoEvent(this.panelTextBox.StringFormat);
						this.textBoxPanel.SetSelectoinNoEvent(0);
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// プロパティのスポイトがされたら
		/// </summary>
		/// <param name="entity"></param>
		private void OnPropertySpuitedEntity(DbEntity entity)
		{
			// Lists only the picked entity's custom and external properties with their current
			// values; in single-select mode the first chosen row sets the panel's category and
			// property name.
			PropertyExportPropertySelectDialog dialog = new PropertyExportPropertySelectDialog();
			dialog.AddPropertyValueColumn();
			StringCollection propertyIDs = GetCustomPropertyIDs(entity);
			dialog.PropertyIDs = propertyIDs;
			dialog.PropertyValues = GetPropertyValues(propertyIDs, entity);
			dialog.OneSelectMode = true;
			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				PropertyExportPropertyInfos infos = dialog.GetSelectInfos();
				if (infos.Count > 0)
				{
					string categoryName = infos[0].CategoryName;
					this.panelProperty.CategoryName = categoryName;
					string propertyName = infos[0].PropertyName;
					this.panelProperty.PropertyName = propertyName;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// ダイアログの文字テキストBoxのカーソル位置が変わったら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectionChangedDialog(object sender, EventArgs e)
		{
			// Copies the floating box caret to the text panel; noEvent stops the panel's own
			// handler from echoing it back.
			if (noEvent == false)
			{
				if (textBoxPanel != null)
				{
					panelTextBox.SetSelectoinNoEvent(textBoxPanel.EditSelectionStart);
					GC.KeepAlive(this);
				}
			}
		}
		/// <summary>
		/// リンクパネルの文字テキストBoxのカーソル位置が変わったら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectionChangedPanel(object sender, EventArgs e)
		{
			// Reverse direction: the panel caret is copied to the floating box, but only while the
			// box is visible.
			if (noEvent == false)
			{
				TextBoxPanel textBoxPanel = this.textBoxPanel;
				if (textBoxPanel != null && textBoxPanel.Visible)
				{
					this.textBoxPanel.SetSelectoinNoEvent(this.panelTextBox.EditSelectionStart);
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 文字テキストBoxのフォーカスが外れたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnTextBoxLostFocus(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// カスタムプロパティ文字要素のカスタムプロパティが更新されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPropertyUpdated(object sender, EventArgs e)
		{
			// After the property choice changes, selected entities for which OnSelectingEntity now
			// returns false are removed from the selection, with each ID listed once.
			if (this.selectEntity != null)
			{
				SelectedEntity entity;
				UInt32Collection newIDs = new UInt32Collection();
				foreach (SelectedEntity selectedEntity in this.selectEntity.Items)
				{
					entity = selectedEntity;
					if (OnSelectingEntity(entity.Entity) == false && newIDs.Contains(entity.Entity.ID) == false)
					{
						newIDs.Add(entity.Entity.ID);
					}
				}
				this.selectEntity.Remove(newIDs);

				// Previews built for the old property are cancelled and the command returns to
				// entity selection.
				if (this.entities != null)
				{
					CancelUpdateEntities();
					this.entities = null;
					Invalidate();
				}
				this.selectTextPoint.Clear();
				this.selectTextPoint.SetBasePoint();
				this.SelectItem = this.selectEntity;
				this.OperationMessage = "カスタムプロパティを記入する要素を選択します";
			}
		}
		/// <summary>
		/// 文字入力パネルを貼り付け表示する
		/// </summary>
		/// <param name="p">カーソル位置(図枠内基準で)</param>
		private void ShowTextBoxPanel(SelectedPoint p)
		{
			// Nothing happens until OnInitialize has created the box; the preview is first rebuilt
			// from the picks so it matches the box being opened.
			if (this.textBoxPanel != null)
			{
				RemoveTextBoxPanel();
				CreateText(null);
				this.Invalidate();

				this.OperationMessage = "文字を入力します。";

				// The pick is taken into paper coordinates through its viewport, then into window
				// and screen coordinates of the drawing panel.
				Point temp = p.Point;
				textBoxPanel.TextBoxText = "";
				textBoxPanel.ResizeFromText();

				Viewport viewport = p.Viewport;
				if (viewport != null)
				{
					temp = viewport.PointToPaper(temp);
				}

				DrawingPanel panel = p.DrawingPanel;
				// Falls back to the current drawing panel when the pick has none, or when its
				// panel is hidden.
				if (panel == null || panel.Visible == false)
				{
					panel = CurrentDrawingPanel;
				}

				System.Drawing.PointF pointf = (System.Drawing.PointF)temp;
				System.Drawing.Point point = panel.PointToWindow(pointf);
				System.Drawing.Point point2 = panel.PointToScreen(point);

				ValleLia.Entities.General.Text tx = this.entity;
				if (tx != null)
				{
					// The box is shifted so that its matching corner or edge sits on the point,
					// the same anchor as the text's base alignment. For example, Center shifts by
					// minus half the width and height, and LeftBottom not at all.
					switch (tx.BaseAlignment)
					{
						case Alignment.LeftTop:
							point2.Offset(0, -this.textBoxPanel.Height);
							break;
						case Alignment.Top:
							point2.Offset(this.textBoxPanel.Width / -2, -this.textBoxPanel.Height);
							break;
						case Alignment.RightTop:
							point2.Offset(-this.textBoxPanel.Width, -this.textBoxPanel.Height);
							break;
						case Alignment.Left:
							point2.Offset(0, this.textBoxPanel.Height / -2);
							break;
						case Alignment.Center:
							point2.Offset(this.textBoxPanel.Width / -2, this.textBoxPanel.Height / -2);
							break;
						case Alignment.Right:
							point2.Offset(-this.textBoxPanel.Width, this.textBoxPanel.Height / -2);
							break;
						case Alignment.LeftBottom:
							break;
						case Alignment.Bottom:
							point2.Offset(this.textBoxPanel.Width / -2, 0);
							break;
						case Alignment.RightBottom:
							point2.Offset(-this.textBoxPanel.Width, 0);
							break;
					}
				}
				else
				{
					// Without a preview entity the box is placed as for LeftTop, above and to the
					// right of the point.
					point2.Offset(0, -this.textBoxPanel.Height);
				}


				// The screen point is taken into the parent's client coordinates; SetChildIndex 0
				// puts the box in front of the drawing panel.
				System.Drawing.Point location = panel.Parent.PointToClient(point2);
				this.textBoxPanel.Location = location;

				(panel.Parent.Controls).Add(this.textBoxPanel);
				panel.Parent.Controls.SetChildIndex(this.textBoxPanel, 0);

				this.textBoxPanel.ResizeFromText();
				this.textBoxPanel.SetFocus();

				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 文字入力パネルの文字列が編集されたら文字テキストパネルへ
		/// </summary>
		/// <param name="text"></param>
		private void OnTextBoxDialogTextChangedChanged(string text)
		{
			// Only a real change is copied to the panel, and SetStringFormatNoEvent keeps the
			// panel from raising its own change event back.
			if (this.panelTextBox.StringFormat != text)
			{
				this.panelTextBox.SetStringFormatNoEvent(text);
				CreateText(null);
				Invalidate();
			}
		}
		/// <summary>
		/// 文字入力パネルを非表示にする
		/// </summary>
		private void RemoveTextBoxPanel()
		{
			if (this.textBoxPanel != null)
			{
				// Detaching from the parent hides the box but keeps the instance for reuse; OnEnd
				// disposes it.
				this.textBoxPanel.Parent = null;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// カスタムプロパティ文字要素を作図する
		/// </summary>
		/// <param name="tempItem">マウス現在地または選択点</param>
		/// <remarks>下ごしらえのみ行い，確定処理は FlushCustomPropertyText() にて行う。</remarks>
		private void CreateCustomPropertyText(SelectedPoint tempItem)
		{
			Point point;
			// One preview Text is created per selected entity that is an Entity, keyed by its ID;
			// other selections get no text.
			if (this.entities == null)
			{
				this.entities = new EntityKeyDictionary<ValleLia.Entities.General.Text>();
				foreach (SelectedEntity entity in this.selectEntity.Items)
				{
					ValleLia.Entities.Entity target = entity.Entity as ValleLia.Entities.Entity;
					if (target != null)
					{
						ValleLia.Entities.General.Text tempTextEntity = (Entities.General.Text)CreateEntity(typeof(Entities.General.Text));
						this.entities.Add(target.ID, tempTextEntity);
					}
				}
			}

			// Every text is laid out from the same picks; the first entity's text stays where it
			// was picked, and each later text is moved by its entity's offset from the first
			// entity.
			Point? basePoint = null;
			ValleLia.Entities.Entity target2;
			ValleLia.Entities.General.Text text;
			foreach (SelectedEntity entity2 in this.selectEntity.Items)
			{
				target2 = entity2.Entity as ValleLia.Entities.Entity;
				if (target2 != null && entities.ContainsKey(target2.ID))
				{
					text = this.entities[target2.ID];
					CreateText(text, tempItem);
					// The string comes from the property panel for that entity, replacing the one
					// CreateText copied from the text panel.
					text.StringFormat = GetCustomPropertyStringFormat(target2);
					if (basePoint != null)
					{
						// For example, with the first entity's base at (0,0) and the second's at
						// (100,50), a text picked at (10,10) puts the second text at (110,60).
						point = target2.BasePoint - ((Point)basePoint);
						point = text.BasePoint + point;
						text.BasePoint = point;
					}
					else
					{
						basePoint = target2.BasePoint;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// カスタムプロパティ文字要素の書式テキストを取得する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private string GetCustomPropertyStringFormat(ValleLia.Entities.Entity entity)
		{
			// Built from prefix, property format and suffix; a null or empty prefix or suffix is
			// skipped, so a prefix "W=" alone gives "W=" followed by the format.
			string text = "";
			if (string.IsNullOrEmpty(this.panelProperty.PrefixText) == false)
			{
				text = text + this.panelProperty.PrefixText;
			}

			text = text + this.panelProperty.GetStringFormat(entity);

			if (string.IsNullOrEmpty(this.panelProperty.SuffixText) == false)
			{
				text = text + this.panelProperty.SuffixText;
			}

			GC.KeepAlive(this);
			return text;
		}
		/// <summary>
		/// 要素からカスタムプロパティ文字列を取得する
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		private StringCollection GetCustomPropertyIDs(DbEntity entity)
		{
			StringCollection propertyIDs = new StringCollection();

			// Only IDs starting with the custom-property or external-property prefix and whose
			// state is not None are kept.
			foreach (string propertyID in entity.GetPropertyIDs())
			{
				if (propertyID.StartsWith("Custom.CustomProperty_") || propertyID.StartsWith("ExternalProperty"))
				{
					if (entity.GetPropertyState(propertyID) != ValleLia.Databases.DbEntity.PropertyState.None)
					{
						propertyIDs.Add(propertyID);
					}
				}
			}

			GC.KeepAlive(this);
			return propertyIDs;
		}
		/// <summary>
		/// 文字列のコレクションに対応するパラメータ値をディクショナリにて取得する
		/// </summary>
		/// <param name="propertyIDs"></param>
		/// <param name="entity"></param>
		/// <returns></returns>
		private Dictionary<string, string> GetPropertyValues(StringCollection propertyIDs, DbEntity entity)
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();

			foreach (string propertyID in propertyIDs)
			{
				// Assigning through the indexer means a duplicate ID keeps the last value instead
				// of throwing.
				dic[propertyID] = entity.GetPropertyText(propertyID);
			}

			GC.KeepAlive(this);
			return dic;
		}
		/// <summary>
		/// カスタムプロパティ文字要素選択点に対応する図形要素選択集合の基準点を設定する
		/// </summary>
		/// <param name="selectPoint"></param>
		/// <param name="selectEntity"></param>
		private void SetSelectPointBasePoint(SelectPoint selectPoint, SelectEntity selectEntity)
		{
			// The rubber band starts from the first selected entity's base point; an empty
			// selection, or a first item that is not an Entity, leaves the base point as it is.
			if (selectEntity.Count > 0)
			{
				ValleLia.Entities.Entity entity = selectEntity.Items[0].Entity as ValleLia.Entities.Entity;
				if (entity != null)
				{
					Point point = entity.BasePoint;
					selectPoint.SetBasePoint(point);
				}
			}
			GC.KeepAlive(this);
		}
		//-----------------------------------------------------------------------
		// イベント・ハンドラ
		//-----------------------------------------------------------------------
		/// <summary>
		/// コマンド状態の取得
		/// </summary>
		/// <param name="cmd">対象メニュー</param>
		/// <param name="args">対象ツール</param>
		/// <param name="database">対象データベース</param>
		/// <param name="selectEntity">選択集合</param>
		/// <param name="status">コマンド状態</param>
		public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
		{
			// The command is always enabled, whatever is selected.
			status.Enabled = true;
		}
		/// <summary>
		/// コマンド初期化
		/// </summary>
		/// <param name="cmd">コマンドメニュー　cmd[3]は文字タイプ</param>
		/// <param name="args">"FromClipboard"
		/// </param>
		/// <param name="selectEntity">選択要素集合</param>
		/// <returns>初期化に成功したら true</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// cmd[3] selects the text type; shorter commands use an empty key and leave the mode
			// flags and ObjectStart unchanged.
			string typeKey = (3 < cmd.Length) ? cmd[3] : "";
			if (3 < cmd.Length)
			{
				this.isCusPropTextCommand = (typeKey == "CustomProperty");

				if (this.isCusPropTextCommand == false)
				{
					if (typeKey != "DrawingProperty" && typeKey != "Marker")
					{
						// Exactly one preselected entity sets ObjectStart, except for
						// drawing-information and marker texts.
						this.ObjectStart = (selectEntity.Count == 1);
					}
				}
			}
			if (this.ObjectStart && selectEntity.Items.Count == 1)
			{
				// Only a Text counts as the text being edited; another entity type yields null
				// through the as cast.
				selectedText = (selectEntity.Items[0].Entity as ValleLia.Entities.General.Text);
			}
			else
			{
				selectedText = null;
			}

			// Both flags stay set while the panels are populated and are cleared on return.
			noEvent = true;
			initializing = true;
			//---------------------- 入力ダイアログ
			textBoxPanel = new TextBoxPanel();
			textBoxPanel.TextChanged += new TextBoxPanel.TextChangeHandler(OnTextBoxDialogTextChangedChanged);
			textBoxPanel.SetLinkParameterClickedEvent(new EventHandler(LinkParameterClicked));
			textBoxPanel.SelectionChanged += new EventHandler(OnSelectionChangedDialog);
			textBoxPanel.TextBoxLostFocus += new EventHandler(OnTextBoxLostFocus);
			this.NotFocusToDrawingPanel = true;

			//---------------------- パネル初期化
			panelTextBox = new TextCreatePanelTextBox();
			panelFormat = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.Text, this);
			panelArrow = new TextCreatePanelArrow(this.ID);
			this.selectTextPoint = new SelectPoint();
			selectTextPoint.CheckLayerAndBaseFloor = true;
			panelTextBox.OnEnterThrough = true;
			panelTextBox.LinkButtonClicked += new EventHandler(LinkButtonClicked);
			panelTextBox.LinkDrawingPropertyButtonClicked += new EventHandler(LinkDrawingPropertyButtonClicked);
			panelTextBox.TextSpuitClicked += new EventHandler(OnTextSpuitClicked);
			panelTextBox.TextLinkBoxChanged += new EventHandler(TextLinkBoxChanged);
			panelTextBox.SetLinkParameterClickedEvent(new EventHandler(LinkParameterClicked));
			panelTextBox.SelectionChanged += new EventHandler(OnSelectionChangedPanel);
			// The auto count-up option is hidden for marker texts.
			panelTextBox.IsVisibleAutoCountUp = !(typeKey == "Marker");
			panelFormat.TextSettingSpuitClicked += new EventHandler(OnTextSettingSpuitClicked);
			panelFormat.SelectSpuitClicked += new EventHandler(OnSelectSpuitClicked);

			// Custom-property mode shows the property panel in place of the text panel and takes
			// over the given selection set, with both entity and point selection in multi-select
			// mode.
			if (isCusPropTextCommand)
			{
				panelFormat.SubKey = "CusPropTextCmd";
				this.panelProperty = new TextCreatePanelProperty();
				panelProperty.CustomPropertySettings = CustomPropertySettings;
				panelProperty.LoadedExternalPropertyNames = this.Document.GetLoadedExternalCustomPropertyNames();
				panelProperty.Command = this;
				panelProperty.SpuitButtonClicked += new EventHandler(OnPropertySpuitClicked);
				panelProperty.PropertyUpdated += new EventHandler(OnPropertyUpdated);

				AddPanel(panelProperty, 20);

				this.selectEntity = selectEntity;
				this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.Multi;
				this.selectTextPoint.SelectMode = SelectPoint.SelectModeFlags.Multi;
			}
			else
			{
				AddPanel(panelTextBox, 20);
			}

			AddPanel(panelFormat, 20);
			AddPanel(panelArrow, 20);

			string key2;
			if (isCusPropTextCommand)
			{
				key2 = "CusPropText";
			}
			else
			{
				key2 = "Figure2D";
			}
			AddHeightPanel(key2);
			// Called once directly, before the events are subscribed, so the leader-state base
			// alignment is restored without raising a change event.
			this.OnArrowPanelChanged(null, null);
			this.panelArrow.PanelChanged += new EventHandler(OnArrowPanelChanged);
			this.panelArrow.ArrowChanged += new EventHandler(OnArrowPanelArrowChanged);

			if (4 <= cmd.Length && typeKey == "Marker")
			{
				this.isMarkerCommand = true;
				AddLayerPanel(LayerPanelValueType.Use, TextMarkerLayerInitialKey);
				if (2 <= args.Length)
				{
					// A marker ID is read from args[1] when present; otherwise it stays 0 and no
					// link is added.
					this.markerID = StringConvert.ToUInt32(args[1]);
				}
			}
			else if (isCusPropTextCommand)
			{
				AddLayerPanel(LayerPanelValueType.Use, CusPropTextLayerInitialKey);
			}
			else
			{
				AddLayerPanel(LayerPanelValueType.Use, LayerInitialKey);
			}

			AddDesignPanel(DesignPanelValueType.All, true, true, true, false, true);

			// When editing an existing text, every panel is loaded from it, the reverse of
			// CreateText: format, leader, style, layer, pen, string and height settings.
			if (selectedText != null)
			{
				ValleLia.Entities.General.Text text = selectEntity.Items[0].Entity as ValleLia.Entities.General.Text;
				TextFormatSetting format = new TextFormatSetting();
				panelFormat.StandardScale = text.StandardScale;
				format.FamilyName = text.FontName;
				format.Bold = text.Bold;
				format.Italic = text.Italic;
				format.TextSize = text.Size;
				format.Magnification = text.FontRatio;
				format.Space = text.CharVacancy;
				format.LineSpace = text.LineVacancy;
				format.LeftRightMargin = text.HorizontalMargin;
				format.TopBottomMargin = text.VerticalMargin;
				panelFormat.Format = format;

				TextCreatePanelArrow.ArrowData arrow = panelArrow.Arrow;
				arrow.IsArrow = text.HaveLine;
				// The polyline flag follows whether the text has more than one leader segment.
				arrow.IsPolyline = 1 < text.HaveLineCount;
				if (arrow.IsArrow)
				{
					panelArrow.IsFirstLineBase = text.DecorationNoneIsBasedOnFirstLine;
				}
				arrow.ArrowType = text.ArrowType;
				arrow.ArrowLength = text.ArrowL;
				arrow.ArrowWidth = text.ArrowW;
				arrow.ArrowDiameter = text.ArrowD;
				panelArrow.Arrow = arrow;

				TextCreatePanelFormat1.TextStyle style = panelFormat.Style;
				style.Background = text.Background;
				style.Billboard = text.TextType == DrawingType.Normal;
				panelArrow.Decoration = text.Decoration;
				panelArrow.DecorationSize = text.DecorationSize;
				style.Vertical = text.Lateral;
				style.Placement = text.Placement;
				// An automatic base alignment on the text clears the manual flag, so CreateText
				// keeps deriving the alignment from the leader.
				style.BaseAlignmentManualed = (text.BaseAlignmentAuto == false);
				style.BaseAlignment = text.BaseAlignment;
				style.Angle = text.Angle;

				this.panelFormat.Style = style;

				SetLayer(text.LayerID);
				DesignPanel.Color = text.PenColor;
				DesignPanel.Width = text.PenWidth;
				DesignPanel.Pattern = text.PenPattern;

				this.panelTextBox.StringFormat = text.StringFormat;
				HeightPanel.IsEnabledHeight = text.EnabledBaseFloor;
				HeightPanel.BaseFloor = text.BaseFloor;
				HeightPanel.HeightFromBaseFloor = text.HeightFromBaseFloor;
			}

			// The selection is emptied after reading; in custom-property mode this is the same set
			// the command keeps in selectEntity.
			selectEntity.Clear();

			// Applied after loading, so a menu key can override the loaded decoration and leader
			// state.
			this.SetTextType(cmd, args);

			noEvent = false;
			initializing = false;
			return true;
		}
		/// <summary>
		/// コマンド開始後
		/// </summary>
		public override void OnStart()
		{
			// Custom-property mode starts by selecting target entities; the other modes start by
			// picking points.
			if (isCusPropTextCommand)
			{
				SetLayerInitial(CusPropTextLayerInitialKey);
				SelectItem = selectEntity;
				OperationMessage = "カスタムプロパティを記入する要素を選択します";
			}
			else
			{
				// For DrawingProperty the link dialog opens at once, and cancelling it ends the
				// command.
				if (this.openLinkDrawingPropertyDlg)
				{
					LinkDrawingPropertyButtonClicked(this, null);
					if (isDrawingPropertyDlgResultOk == false)
					{
						CommandEnd();
						return;
					}
					this.panelTextBox.LinkMode = TextCreatePanelTextBox.SelectedDropDownButtons.DrawingPropertyLink;
				}
				this.panelTextBox.LinkButtonChecked = false;
				SelectItem = this.selectTextPoint;
				// Called with null, so it only sets the operation message without building a
				// preview.
				OnMovePoint(null);

				if (isMarkerCommand)
				{

					// The drawing mode last saved under this key (default "Model") is switched on
					// through a command string; OnEnd saves the current mode under the same key.
					string modeKey = "Cmd.Drawing.Marker.EditMarker.DrawingMode";
					string modeName = Application.Parameters.GetString(modeKey, "Model");
					string drawingMode0 = "Doc.ModeChange|";
					Application.MainForm.OnCommand(drawingMode0 + modeName);

					SetLayerInitial(TextMarkerLayerInitialKey);
				}
				else if (selectedText == null)
				{
					SetLayerInitial(LayerInitialKey);
				}
			}
		}
		/// <summary>
		/// コマンド終了時
		/// </summary>
		public override void OnEnd()
		{

			selectTextPoint.Clear();
			if (selectEntity != null) selectEntity.Clear();
			RemoveTextBoxPanel();
			// Stores the base alignment under the current leader state, to be restored by
			// OnArrowPanelChanged the next time this command runs.
			this.panelFormat.BackupBaseAlignmentParticular(this.panelArrow.IsArrow);
			if (textBoxPanel != null) { textBoxPanel.Dispose(); }
			textBoxPanel = null;

			if (isMarkerCommand)
			{
				string modeKey = "Cmd.Drawing.Marker.EditMarker.DrawingMode";
				Application.Parameters.SetValue(modeKey, this.DrawingMode.ToString());
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// モードが切り替わったら
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change drops the picks and any preview, because the picked points belong to
			// the previous mode.
			this.panelFormat.OnModeChanged();

			this.selectTextPoint.Clear();
			this.selectTextPoint.SetBasePoint();
			if (this.entity != null || this.entities != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				this.entities = null;
				Invalidate();
			}
		}
		/// <summary>
		/// [Enter][右クリックメニュー（↓以下）]
		/// 作成した文字要素を確定する（文字列が空なら，キャンセル）
		/// </summary>
		/// <remarks>OnEnter と OnEnterStatus が対</remarks>
		public override void OnEnter()
		{
			RemoveTextBoxPanel();
			// In the custom-property selection stage, Enter ends selection and starts picking from
			// the first entity's base point; with nothing selected it ends the command.
			if (isCusPropTextCommand)
			{
				if (this.SelectItem == this.selectEntity)
				{
					if (this.selectEntity.Count > 0)
					{
						SetSelectPointBasePoint(this.selectTextPoint, this.selectEntity);
						this.SelectItem = this.selectTextPoint;
					}
					else
					{
						this.CommandEnd();
					}
					return;
				}
			}
			// With no picks, Enter ends the command, except in marker mode when a text entity is
			// still held, which is handed to the marker edit command by its ID.
			if (selectTextPoint.Count == 0)
			{
				if (isMarkerCommand)
				{
					if (this.entity != null)
					{
						// 右クリックメニューと一致している必要がある
						uint id = this.entity.ID;
						Application.MainForm.OnCommand("Cmd.Drawing.Marker.EditMarker|" + id + "|False");
						GC.KeepAlive(this);
						return;
					}
				}

				CommandEnd();
			}
			else if (1 < selectTextPoint.Count || (this.SelectItem == null && 1 <= selectTextPoint.Count))
			{	// 基点が２つ以上．または┐の基準点のみならば

				if (isCusPropTextCommand)
				{
					FlushCustomPropertyText();
					this.selectEntity.Clear();
				}
				else
				{
					// A non-blank string is committed; in marker mode a successful commit hands
					// the new text's ID to the marker edit command instead of continuing.
					if (panelTextBox.StringFormat.Trim().Length != 0)
					{
						if (FlushCreateText() == true)
						{
							if (this.isMarkerCommand)
							{
								// 右クリックメニューと一致している必要がある
								uint id = this.entity.ID;
								Application.MainForm.OnCommand("Cmd.Drawing.Marker.EditMarker|" + id + "|False");
								GC.KeepAlive(this);
								return;
							}
						}
					}
					else if (this.SelectItem != null)
					{
						int pointIndex = selectTextPoint.Count - 1;
						ShowTextBoxPanel(selectTextPoint[pointIndex]);
						this.SelectItem = null;
						return;
					}
					else
					{
						// A blank string with the box already open discards the preview.
						CancelUpdateEntities();
					}
				}
				// Resets for the next text: previews released, picks cleared, optional number
				// count-up, and the text panel selected so typing replaces the old string.
				this.entity = null;
				this.entities = null;

				selectTextPoint.Clear();
				selectTextPoint.SetBasePoint();
				if (panelTextBox.IsAutoCountUp)
				{
					panelTextBox.StringFormat = TextSequenceNumberUpDown.UpdateText(panelTextBox.StringFormat, true);
				}
				panelTextBox.SetFocus();
				panelTextBox.SelectTextAll();
				if (isCusPropTextCommand)
				{
					this.SelectItem = this.selectEntity;
					this.OperationMessage = "カスタムプロパティを記入する要素を選択します";
				}
				else
				{
					this.SelectItem = this.selectTextPoint;
				}
			}
		}
		/// <summary>
		/// 右クリックメニュー（状態）
		/// 作成する文字要素を確定できなくとも，カーソル位置の文字入力ボックスにて文字編集ができる
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Mirrors OnEnter: enabled in the selection stage, disabled while picking with no pick
			// in custom-property mode.
			if (isCusPropTextCommand)
			{
				if (this.SelectItem == this.selectEntity)
				{
					status.Enabled = true;
					GC.KeepAlive(this);
					return;
				}
				else if (this.SelectItem == this.selectTextPoint)
				{
					if (this.selectTextPoint.Count == 0)
					{
						status.Enabled = false;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			// Otherwise enabled with zero picks (ends the command) or whenever OnEnter would
			// commit or open the box; a single pick while picking is active is disabled.
			status.Enabled = (this.selectTextPoint.Count == 0 || (1 < this.selectTextPoint.Count || (this.SelectItem == null && 1 <= this.selectTextPoint.Count)));
			GC.KeepAlive(this);
		}
		/// <summary>
		/// [Esc][右クリックメニュー（↓以下）]
		/// 作成している途中の文字要素をひとつ前の状態に戻す
		/// </summary>
		public override void OnBack()
		{
			// The preview is cancelled first; in custom-property picking, Back returns to entity
			// selection without undoing anything.
			CancelUpdateEntities();
			if (isCusPropTextCommand)
			{
				if (this.SelectItem == this.selectTextPoint)
				{
					this.selectTextPoint.SetBasePoint();
					this.SelectItem = this.selectEntity;
					this.entities = null;
					this.OperationMessage = "カスタムプロパティを記入する要素を選択します";
					return;
				}
			}
			// If this command has committed anything, Back undoes the last commit; otherwise a
			// marker text returns to the marker edit command, and any other text ends the command
			// with the selection restored.
			if (FlushCount > 0)
			{
				entity = null;
				entities = null;
				Undo();

			}
			else if (this.isMarkerCommand)
			{
				string backCommand = "Cmd.Drawing.Marker.EditMarker|0|True";
				Application.MainForm.OnCommand(backCommand);
				GC.KeepAlive(this);

			}
			else
			{
				this.ReSelectOnEnd = true;
				CommandEnd();
			}
		}
		/// <summary>
		/// 右クリックメニュー（状態）
		/// </summary>
		/// <param name="status">状態管理オブジェクト</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// [右クリックメニュー（右クリックコンテンツボタンがクリックされたら）]
		/// </summary>
		/// <remarks>右クリックコンテキストメニューにコントロールを加えたい場合は使用する</remarks>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context panel shows a fresh property panel initialised from the live one, then
			// the text, format and leader controls; in custom-property mode the controls above the
			// font are hidden.
			ContextPanel panel = new ContextPanel();
			if (isCusPropTextCommand)
			{
				TextCreatePanelProperty panelProperty = new TextCreatePanelProperty();
				panelProperty.InitContextPanel(this.panelProperty);
				panel.AddControl(panelProperty);
			}
			TextCreateContext context = new TextCreateContext(this);
			context.InitContextPanel(panelTextBox, panelFormat, panelArrow);
			if (isCusPropTextCommand)
			{
				context.HideControlsAboveFont();
			}
			panel.AddControl(context);
			AddHeightPanelToContextPanel(panel);

			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// （必要な時）マウスカーソルの位置を移動させる
		/// </summary>
		/// <param name="tempItem">マウス現在地または選択点</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{

			TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
			// With a leader and no pick yet, only the message changes; no preview follows the
			// cursor until the leader start is fixed.
			if (arrow.IsArrow && this.selectTextPoint.Count == 0)
			{
				this.OperationMessage = "引出し位置を指定します";

			}
			else if ((arrow.IsArrow && 1 <= this.selectTextPoint.Count) || arrow.IsArrow == false)
			{
				// Otherwise the preview follows the cursor; a null tempItem, as from OnStart, only
				// updates the message.
				if (tempItem != null)
				{
					this.selectTextPoint.HideReviseRubber = false;
					if (isCusPropTextCommand)
					{
						CreateCustomPropertyText(tempItem);
					}
					else
					{
						CreateText(tempItem);
					}
					Invalidate();
				}
				if (arrow.IsArrow && arrow.IsPolyline)
				{
					this.OperationMessage = "文字を配置する位置か頂点を指定します";
				}
				else
				{
					this.OperationMessage = "文字を配置する位置を指定します";
				}
			}
		}
		/// <summary>
		/// OnMovePointの後でマウスカーソルがウィンドウから離れた時の処理
		/// </summary>
		public override void OnLeavePoint()
		{
			// When the cursor leaves the window, a leader with at least two picks keeps a preview
			// built from the picks alone, and any other preview is dropped.
			if (this.panelArrow.Arrow.IsArrow && 1 < this.selectTextPoint.Count)
			{
				if (isCusPropTextCommand)
				{
					CreateCustomPropertyText(null);
				}
				else
				{
					CreateText(null);
				}
			}
			else if (this.entity != null || this.entities != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				this.entities = null;
				Invalidate();
			}
		}
		/// <summary>
		/// 作図入力点選択時の処理
		/// </summary>
		/// <remarks>
		/// 最後のポイントを確定モード（文字入力）へ
		/// </remarks>
		public override void OnSelectChangedPoint()
		{
			// Clears the rubber-band base first; each branch below sets it again where picking
			// continues.
			this.selectTextPoint.SetBasePoint();
			if (isCusPropTextCommand == false)
			{
				// A blank string discards the preview, so a later commit starts from a fresh
				// entity.
				if (this.panelTextBox.StringFormat.Trim().Length == 0)
				{
					if (this.entity != null)
					{
						CancelUpdateEntities();
						this.entity = null;
						Invalidate();
					}
				}
			}

			TextCreatePanelArrow.ArrowData arrow = this.panelArrow.Arrow;
			// For a polyline leader each pick becomes the new rubber-band base and, from the
			// second pick on, the preview is rebuilt; the commit is left to Enter.
			if (arrow.IsArrow && arrow.IsPolyline)
			{
				if (0 < this.selectTextPoint.Count)
				{
					int index = this.selectTextPoint.Count - 1;
					Point point = this.selectTextPoint[index].Point;
					this.selectTextPoint.SetBasePoint(point);
					if (1 < this.selectTextPoint.Count)
					{
						if (isCusPropTextCommand)
						{
							CreateCustomPropertyText(null);
						}
						else
						{
							CreateText(null);
						}
					}
				}
				else
				{
					if (this.entity != null || this.entities != null)
					{
						CancelUpdateEntities();
						this.entity = null;
						this.entities = null;
					}
					if (isCusPropTextCommand)
					{
						SetSelectPointBasePoint(this.selectTextPoint, this.selectEntity);
					}
				}
			}
			else if ((0 < this.selectTextPoint.Count && arrow.IsArrow == false) || (2 == this.selectTextPoint.Count && arrow.IsArrow))
			{
				if (isCusPropTextCommand)
				{
					FlushCustomPropertyText();
				}
				else
				{
					if (panelTextBox.StringFormat.Trim().Length != 0)
					{
						// When the flush fails, or succeeds outside marker mode, the else branch
						// resets for the next text; a successful marker commit is handed to the
						// marker edit command by its ID.
						if (FlushCreateText() == true && this.isMarkerCommand)
						{
							// 右クリックメニューと一致している必要がある
							uint id = this.entity.ID;
							Application.MainForm.OnCommand("Cmd.Drawing.Marker.EditMarker|" + id + "|False");
							GC.KeepAlive(this);
						}
						else
						{
							entity = null;
							this.selectTextPoint.Clear();
							if (panelTextBox.IsAutoCountUp)
							{
								panelTextBox.StringFormat = TextSequenceNumberUpDown.UpdateText(panelTextBox.StringFormat, true);
							}
							panelTextBox.SetFocus();
							panelTextBox.SelectTextAll();
						}
					}
					else
					{
						// A blank string opens the floating box at the last pick, and SelectItem
						// becomes null, so the text is committed from the box through OnEnter.
						CreateText(null);
						int pointIndex = selectTextPoint.Count - 1;
						ShowTextBoxPanel(selectTextPoint[pointIndex]);
						this.SelectItem = null;

					}

				}
			}
			else if (1 == this.selectTextPoint.Count && arrow.IsArrow)
			{
				// One pick with a leader: that point becomes the rubber-band base for choosing the
				// text position.
				Point point = this.selectTextPoint[0].Point;
				this.selectTextPoint.SetBasePoint(point);
			}
			else if (this.entity != null || this.entities != null)
			{
				CancelUpdateEntities();
				this.entity = null;
				this.entities = null;
				Invalidate();
				if (isCusPropTextCommand)
				{
					if (this.selectTextPoint.Count == 0)
					{
						SetSelectPointBasePoint(this.selectTextPoint, this.selectEntity);
					}
				}
			}


		}
		/// <summary>
		/// 図形要素選択集合選択時の処理
		/// </summary>
		/// <remarks>
		/// カスタムプロパティを記入する対象か確認する
		/// </remarks>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// For an external property, the entity must expose that property ID with a state other
			// than None; for a custom property, the setting must list the entity's target type,
			// and an unknown setting gives false.
			if (this.panelProperty.IsExternalProperty)
			{
				string category = ExternalProperties.ToCategoryFromShortTitle(panelProperty.CategoryName);
				ExternalPropertySetting setting = ExternalPropertySettings.GetSetting(this.Document, category);
				if (setting != null)
				{
					StringCollection propertyIDs = entity.GetPropertyIDs();
					string propertyID = ExternalProperties.ToPropertyID(setting.Name, panelProperty.PropertyName);
					if (propertyIDs.Contains(propertyID) && entity.GetPropertyState(propertyID) != DbEntity.PropertyState.None)
					{
						return true;
					}
				}
			}
			else
			{
				string categoryName = CustomPropertySetting.ToCategoryNameFromCategoryTitle(this.panelProperty.CategoryName);
				CustomPropertySetting setting = CustomPropertySettings.Find(categoryName, panelProperty.PropertyName);
				if (setting != null)
				{
					return setting.ContainsEntityType(entity.TargetEntityType);
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// 図形要素選択集合選択時の処理
		/// </summary>
		/// <remarks>
		/// スポイト選択モードがLinkのとき対象か問わず選択できるようにする
		/// </remarks>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			// The "Link" dropper accepts any entity, and "Property" accepts any Entity; every
			// other key accepts only Text or RouteInfomationText.
			if (key == "Link")
			{
				GC.KeepAlive(this);
				return true;
			}
			else if (key == "Property")
			{
				ValleLia.Entities.Entity targetEntity = entity as ValleLia.Entities.Entity;
				GC.KeepAlive(this);
				return targetEntity != null;
			}
			if (entity is ValleLia.Entities.General.Text
				|| entity is ValleLia.Entities.Facility.RouteInfomationText)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// スポイト選択モードがLinkで選択が完了したとき
		/// </summary>
		/// <param name="key"></param>
		/// <param name="entity"></param>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			// Sends the pick to the handler for the key and resets all dropper buttons afterwards.
			if (key == "Link")
			{
				OnLinkSpuitedEntity(entity);
			}
			else if (key == "Select")
			{
				OnSelectSpuitedEntity(entity);
			}
			else if (key == "TextSetting")
			{
				OnTextSettingSpuitedEntity(entity);
			}
			else if (key == "Text")
			{
				OnTextSpuitedEntity(entity);
			}
			else if (key == "Property")
			{
				OnPropertySpuitedEntity(entity);
			}
			this.ResetSpuitButtons();
		}
		/// <summary>
		/// Cancelling a dropper only clears the button states.
		/// </summary>
		public override void OnCancelSpuitEntity(string key)
		{
			this.ResetSpuitButtons();
		}
		/// <summary>
		/// デザインダイアログの線色、線幅、線種が変わったときの処理
		/// </summary>
		/// <param name="type"></param>
		public override void OnDesignChanged(DesignPanel.DesignItemType type)
		{
		}
		public override void OnOptionSettingsChanged()
		{
			this.panelFormat.OnOptionSettingsChanged();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 現在表示中のLayoutに変更があった場合に呼び出される
		/// </summary>
		public override void OnCurrentLayoutChanged()
		{
			// An open floating box is committed through OnEnter before the layout changes, so the
			// pending text stays on the layout it was started on.
			if (textBoxPanel != null && textBoxPanel.Visible)
			{
				if (textBoxPanel.Parent != null)
				{
					OnEnter();
				}
			}
			// In paper mode, drawing-information links in the text panel are bound again to the
			// new current layout.
			if (DrawingMode == ValleLia.Drawing.DrawingMode.Paper)
			{
				this.panelTextBox.UpdateCurrentLayoutForDrawingInfo(this.CurrentLayoutID);
			}
			GC.KeepAlive(this);
		}
	}//class の終了
}
