/*
 * Shows a dialog that lets the user pick which parts of a facility entity's parts item to take
 * over: each drawing view, the property list, the two names and the aggregate grouping. On Load it
 * reads FEntity, asks ExistViewMask which views the item really has, draws a preview for each one
 * through Command.CreatePreviewBitmap, and disables and hides the rest. It then fills a read-only
 * property grid and the name and group labels, and runs every CheckedChanged handler once so the
 * highlight colours match the check states. FEntity must be set before the form loads, and Command
 * before any preview is drawn. The public properties expose the check states and label texts, and
 * GetPropertyDatas rebuilds the item-type properties from FEntity.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ViewMaskFlags = ValleLia.Databases.Part.ViewMaskFlags;
using View = ValleLia.Math.View;
using Container = System.ComponentModel.Container;
using Label = System.Windows.Forms.Label;

#endregion Usings

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// パーツ・アイテム登録ダイアログ
	/// </summary>
	public class UserPartsCreateItemLoadDialog : Form
	{
		#region 変数

		/// <summary>
		/// Disposed in Dispose only when it is not null; InitializeComponent here creates no
		/// container for it.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private Container components = null;
		private Button buttonCancel;
		private Button buttonOK;
		private TabControl pictureBoxFolderPipe;
		private ComboBoxWithHeadline comboBoxWithHeadline1;
		private ComboBoxWithHeadline comboBoxWithHeadline5;
		private ComboBoxWithHeadline comboBoxWithHeadline6;
		private ComboBoxWithHeadline comboBoxWithHeadline7;
		private PictureBox pictureTypeBack;
		private PictureBox pictureTypeBottom;
		private PictureBox pictureTypeOther;
		private PictureBox pictureTypeRight;
		private PictureBox pictureTypeFront;
		private PictureBox pictureTypeLeft;
		private PictureBox pictureTypeTop;
		private PictureBox pictureTypeBack2;
		private PictureBox pictureTypeRight2;
		private PictureBox pictureTypeTop2;
		private PictureBox pictureTypeLeft2;
		private PictureBox pictureTypeOther2;
		private PictureBox pictureTypeBottom2;
		private PictureBox pictureTypeFront2;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private PictureBox pictureBox7;
		private PictureBox pictureBox8;
		private PictureBox pictureBox10;
		private ValleLia.Forms.Controls.DataGridView dataGridViewProperty;
		private TextBoxWithHeadline textBoxWithHeadline1;
		private PictureBox pictureBox4;
		private FlatButton flatButton2;
		private FlatButton flatButton1;
		private PictureBox pictureBox3;
		private PictureBox pictureTypeSingleTop2;
		private PictureBox pictureTypeSingleTop;
		private CheckBox checkBoxTypeBack;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private Button buttonAllReset;
		private Button buttonAll;
		private Label label1;
		private CheckBox checkBoxTypeSingleTop;
		private CheckBox checkBoxProperty;
		private CheckBox checkBoxTypeOther;
		private CheckBox checkBoxTypeLeft;
		private CheckBox checkBoxTypeBottom;
		private CheckBox checkBoxTypeTop;
		private CheckBox checkBoxTypeFront;
		private CheckBox checkBoxTypeRight;
		private Label labelOther;
		private GroupBox groupBox3;
		private CheckBox checkBoxAggregate;
		private CheckBox checkBoxPartsName;
		private CheckBox checkBoxItemName;
		private Label labelTitleGroup3;
		private Label labelTitleGroup2;
		private Label labelTitleGroup1;
		private Label labelTitleGroupType;
		private Label labelPartsName;
		private Label labelItemName;
		private Label labelGroup3;
		private Label labelGroup2;
		private Label labelGroup1;
		private Label labelGroupType;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column4;
		private CheckBox checkBoxLight;
		private CheckBox checkBoxElectricAttribute;
		/// <summary>
		/// Set in Load when the "other" view is switched on only because of a chained item rather
		/// than a Side2 part mask. CheckTypeOther then reports false while CheckChainedItem still
		/// reports the checkbox.
		/// </summary>
		private bool isChainedItemOnlyMode;

		/// <summary>
		/// コマンド
		/// </summary>
		public Command Command;

		/// <summary>
		/// 登録部品のエンティティ
		/// </summary>
		public FacilityEntity FEntity;

		#endregion 変数

		#region 初期化/破棄

		public UserPartsCreateItemLoadDialog()
		{
			// Must run first: every later step, including the font setup, uses the controls
			// created here.
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			// Runs after InitializeComponent, so it replaces the None border style set there and
			// lets the user resize the dialog.
			FormBorderStyle = FormBorderStyle.Sizable;
		}

		#endregion 初期化/破棄

		#region プロパティ

		/// <summary>
		/// パーツ名称チェック状態
		/// </summary>
		public bool CheckPartsName
		{
			get { return checkBoxPartsName.Checked; }
			set { checkBoxPartsName.Checked = value; }
		}

		/// <summary>
		/// アイテム名称チェック状態
		/// </summary>
		public bool CheckItemName
		{
			get { return checkBoxItemName.Checked; }
			set { checkBoxItemName.Checked = value; }
		}

		/// <summary>
		/// パーツ名称
		/// </summary>
		public string PartsName
		{
			// Holds the aggregate machine name written in Load; it is read even when the
			// parts-name checkbox is cleared, so callers must check CheckPartsName themselves.
			get { return labelPartsName.Text; }
		}

		/// <summary>
		/// アイテム名称
		/// </summary>
		public string ItemName
		{
			// Holds the aggregate model number written in Load.
			get { return labelItemName.Text; }
		}

		/// <summary>
		/// 平面図チェック状態
		/// </summary>
		public bool CheckTypeTop
		{
			get { return checkBoxTypeTop.Checked; }
			set { checkBoxTypeTop.Checked = value; }
		}

		/// <summary>
		/// 裏面図チェック状態
		/// </summary>
		public bool CheckTypeBottom
		{
			get { return checkBoxTypeBottom.Checked; }
			set { checkBoxTypeBottom.Checked = value; }
		}

		/// <summary>
		/// 左面図チェック状態
		/// </summary>
		public bool CheckTypeLeft
		{
			get { return checkBoxTypeLeft.Checked; }
			set { checkBoxTypeLeft.Checked = value; }
		}

		/// <summary>
		/// 右面図チェック状態
		/// </summary>
		public bool CheckTypeRight
		{
			get { return checkBoxTypeRight.Checked; }
			set { checkBoxTypeRight.Checked = value; }
		}

		/// <summary>
		/// 正面図チェック状態
		/// </summary>
		public bool CheckTypeFront
		{
			get { return checkBoxTypeFront.Checked; }
			set { checkBoxTypeFront.Checked = value; }
		}

		/// <summary>
		/// 背面図チェック状態
		/// </summary>
		public bool CheckTypeBack
		{
			get { return checkBoxTypeBack.Checked; }
			set { checkBoxTypeBack.Checked = value; }
		}

		/// <summary>
		/// その他図チェック状態
		/// </summary>
		public bool CheckTypeOther
		{
			// In chained-only mode this is false even when the box is ticked, so the view is not
			// reported as an ordinary Side2 view.
			get { return !(isChainedItemOnlyMode) && checkBoxTypeOther.Checked; }
			set { checkBoxTypeOther.Checked = value; }
		}

		/// <summary>
		/// 単線図チェック状態
		/// </summary>
		public bool CheckTypeSingleTop
		{
			get { return checkBoxTypeSingleTop.Checked; }
			set { checkBoxTypeSingleTop.Checked = value; }
		}

		/// <summary>
		/// 連結チェック状態
		/// </summary>
		public bool CheckChainedItem
		{
			// Returns the raw checkbox state, so a tick set by the chained-item search in Load is
			// still visible here.
			get { return checkBoxTypeOther.Checked; }
		}

		/// <summary>
		/// プロパティチェック状態
		/// </summary>
		public bool CheckProperty
		{
			get { return checkBoxProperty.Checked; }
			set { checkBoxProperty.Checked = value; }
		}

		/// <summary>
		/// 集計チェック状態
		/// </summary>
		public bool CheckAggregate
		{
			get { return checkBoxAggregate.Checked; }
			set { checkBoxAggregate.Checked = value; }
		}

		/// <summary>
		/// 電気特性チェック状態
		/// </summary>
		public bool CheckElectricAttribute
		{
			get { return checkBoxElectricAttribute.Checked; }
			set { checkBoxElectricAttribute.Checked = value; }
		}

		/// <summary>
		/// 照明チェック状態
		/// </summary>
		public bool CheckLight
		{
			get { return checkBoxLight.Checked; }
			set { checkBoxLight.Checked = value; }
		}

		/// <summary>
		/// 集計グループ・種別
		/// </summary>
		public string GroupType
		{
			// Holds the name of the aggregate group matched in Load, or of the first group when no
			// key matches.
			get { return labelGroupType.Text; }
		}

		/// <summary>
		/// 集計項目１
		/// </summary>
		public string Group1
		{
			get { return labelGroup1.Text; }
		}

		/// <summary>
		/// 集計項目２
		/// </summary>
		public string Group2
		{
			get { return labelGroup2.Text; }
		}

		/// <summary>
		/// 集計項目３
		/// </summary>
		public string Group3
		{
			get { return labelGroup3.Text; }
		}

		#endregion プロパティ

		#region メソッド

		/// <summary>
		/// 表示図があるか否かの判定
		/// </summary>
		/// <param name="flag">表示図フラグ</param>
		/// <returns>判定結果</returns>
		private bool ExistViewMask(ViewMaskFlags flag)
		{
			var item = FEntity.GetPartsItem();
			// With no parts item there is nothing to show, so every view reports as absent.
			if (item == null) return false;

			// A non-empty "記号" property alone is enough to enable the AdditionalFix view, whatever
			// the part masks say.
			if (flag == ViewMaskFlags.AdditionalFix)
			{
				if (!string.IsNullOrEmpty(item.GetPropertyValue("記号"))) return true;
			}

			// Items under a folder whose entity name is "Header" always report these five views,
			// without looking at their parts.
			if (item.ParentFolder.EntityName == "Header")
			{
				switch (flag)
				{
					case ViewMaskFlags.Side2:
					case ViewMaskFlags.Plane:
					case ViewMaskFlags.Bottom:
					case ViewMaskFlags.Side:
					case ViewMaskFlags.Front:
						return true;
					default:
						break;
				}
			}

			// Priority order: a part counts as showing only the first flag from this list that its
			// mask contains.
			var flags = new List<ViewMaskFlags>();
			flags.Add(ViewMaskFlags.AdditionalFix);
			flags.Add(ViewMaskFlags.Side2);
			flags.Add(ViewMaskFlags.Plane);
			flags.Add(ViewMaskFlags.Bottom);
			flags.Add(ViewMaskFlags.Side);
			flags.Add(ViewMaskFlags.Back);
			flags.Add(ViewMaskFlags.Front);
			flags.Add(ViewMaskFlags.Top);

			// Only the first part whose mask contains the flag decides the result. Every flag
			// passed in this file is in the list, so the inner loop returns for that part.
			foreach (var part in item.Parts.Values)
			{
				var mask = part.ViewMask;
				if ((mask & flag) == ViewMaskFlags.None) continue;

				// A Plane part with none of Side, Back, Front or Top counts as plane even when
				// higher-priority flags are set. Example: a mask of AdditionalFix|Plane returns
				// true here, while the priority loop would stop at AdditionalFix and return false.
				if ((flag == ViewMaskFlags.Plane) && 
					(mask & ViewMaskFlags.Side) == ViewMaskFlags.None && 
					(mask & ViewMaskFlags.Back) == ViewMaskFlags.None && 
					(mask & ViewMaskFlags.Front) == ViewMaskFlags.None && 
					(mask & ViewMaskFlags.Top) == ViewMaskFlags.None) return true;

				// Example: flag Side with a part mask of Plane|Side finds Plane first, so the
				// method returns false for Side.
				foreach (var f in flags)
				{
					if ((part.ViewMask & f) == ViewMaskFlags.None) continue;

					return flag == f;
				}
			}

			// No part carries the flag, or the item has no parts.
			return false;
		}

		/// <summary>
		/// プロパティデータ取得
		/// </summary>
		/// <returns>プロパティデータ</returns>
		public PartsDatas GetPropertyDatas()
		{
			// Unlike the grid filled in Load, this takes every item-type key, including the name,
			// classification and "Disp." keys.
			var propDatas = new PartsDatas();

			foreach (var key in FEntity.GetPropertyKeys(true))
			{
									// Only values of type Item are copied; other property types
									// are skipped.
									if (FEntity.GetPropertyType(key, true) != PartsDataTypes.Item) continue;

				var value = FEntity.GetPropertyValue(key, true);
				var unit = FEntity.GetPropertyUnit(key);
				var stemInfoCode = FEntity.GetPropertyStemInfoCode(key, true);
				var isStemLinkProperties = FEntity.GetPropertyIsStemLinkProperties(key);

				// Each kept key is stored with its value, unit, stem info code and stem-link flag,
				// all read from FEntity.
				propDatas.SetData(key, value, unit, PartsDataTypes.Item, stemInfoCode, isStemLinkProperties);
			}

			return propDatas;
		}
		#endregion メソッド

		#region イベント処理

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="e">イベント引数</param>
		private void UserPartsCreateItemLoadDialog_Load(object sender, EventArgs e)
		{
			var item = FEntity.GetPartsItem();
			// Returning here also skips the CheckedChanged calls at the end, so every checkbox
			// keeps its designer default of checked and its default colours.
			if (item == null) return;

			var aggregateMachineName = FEntity.GetAggregateMachineName(true);
			// Both names are shown even when unchecked; their handlers below only grey them out.
			labelPartsName.Text = aggregateMachineName;

			var aggregateModelNumber = FEntity.GetAggregateModelNumber(true);
			labelItemName.Text = aggregateModelNumber;

			var backColor = Color.Transparent;
			var vector = FEntity.Vector;
			// A single orientation, built from the entity's normal and vector, is shared by every
			// preview, so all views show the item in the same pose.
			var matrix = Matrix.FromPlane(FEntity.Normal, vector);
			// Direction and elevation are set again before each preview is requested, so each view
			// draws from its own angle.
			var view = new View(0, 0, 0);

			const string key = "View";
			// Each view name is looked up in this "View" value list. Its value must hold at least
			// two comma-separated numbers, direction then elevation, or the index [1] below
			// throws.
			var valueList = Application.ValueLists[key];

			var spotPartsParams = FEntity.GetSpotPartsParameters();

			// Setting Checked here turns each view on only when the item has it; a view it lacks
			// is disabled below so ButtonAll cannot tick it.
			checkBoxTypeTop.Checked = ExistViewMask(ViewMaskFlags.Plane);
			if (checkBoxTypeTop.Checked)
			{
				var dirElev = valueList.get_ValueOfName("平面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeTop2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				// The bitmap is drawn at the picture box's own size, as set by the designer
				// resources.
				pictureTypeTop2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				// A view the item lacks stays unchecked, cannot be ticked, and shows no preview.
				checkBoxTypeTop.Enabled = false;
				pictureTypeTop2.Visible = false;
			}

			checkBoxTypeBottom.Checked = ExistViewMask(ViewMaskFlags.Bottom);
			if (checkBoxTypeBottom.Checked)
			{
				var dirElev = valueList.get_ValueOfName("裏面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeBottom2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeBottom2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeBottom.Enabled = false;
				pictureTypeBottom2.Visible = false;
			}

			// The right-view checkbox is driven by the Side flag.
			checkBoxTypeRight.Checked = ExistViewMask(ViewMaskFlags.Side);
			if (checkBoxTypeRight.Checked)
			{
				var dirElev = valueList.get_ValueOfName("右面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeRight2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeRight2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeRight.Enabled = false;
				pictureTypeRight2.Visible = false;
			}

			// The left-view checkbox is driven by the Back flag and uses the "左面" angle.
			checkBoxTypeLeft.Checked = ExistViewMask(ViewMaskFlags.Back);
			if (checkBoxTypeLeft.Checked)
			{
				var dirElev = valueList.get_ValueOfName("左面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeLeft2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeLeft2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeLeft.Enabled = false;
				pictureTypeLeft2.Visible = false;
			}

			// The front-view checkbox is driven by the Front flag.
			checkBoxTypeFront.Checked = ExistViewMask(ViewMaskFlags.Front);
			if (checkBoxTypeFront.Checked)
			{
				var dirElev = valueList.get_ValueOfName("正面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeFront2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeFront2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeFront.Enabled = false;
				pictureTypeFront2.Visible = false;
			}

			// The back-view checkbox is driven by the Top flag and uses the "背面" angle.
			checkBoxTypeBack.Checked = ExistViewMask(ViewMaskFlags.Top);
			if (checkBoxTypeBack.Checked)
			{
				var dirElev = valueList.get_ValueOfName("背面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeBack2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeBack2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeBack.Enabled = false;
				pictureTypeBack2.Visible = false;
			}

			// The mode flag is cleared first, so it can only be true if the chained-item search
			// below sets it.
			isChainedItemOnlyMode = false;			checkBoxTypeOther.Checked = ExistViewMask(ViewMaskFlags.Side2);
			// Only when no part carries Side2 are the chained items searched. The first chained
			// item with a positive No and ConnectEnd set turns on the "other" view in
			// chained-only mode and ends the search.
			if (!(checkBoxTypeOther.Checked) && FEntity.ChainedItems != null && FEntity.ChainedItems.Dictionary != null)
			{				foreach (var ckey in FEntity.ChainedItems.Dictionary.Keys)
				{					var chainedItem = FEntity.ChainedItems[ckey];					FEntity.GetSingleChainedItem(ckey, null);					if (chainedItem != null && chainedItem.No > 0 && chainedItem.ConnectEnd)
					{						isChainedItemOnlyMode = true;						checkBoxTypeOther.Checked = true;
						break;
					}
				}			}
			// The "other" preview is drawn whether the box was ticked by a Side2 mask or by a
			// chained item.
			if (checkBoxTypeOther.Checked)
			{
				var dirElev = valueList.get_ValueOfName("右前面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeOther2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = true;
				previewBitmapPartsItemArg1.Single = false;
				previewBitmapPartsItemArg1.ShowNo = false;

				pictureTypeOther2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeOther.Enabled = false;
				pictureTypeOther2.Visible = false;
			}

			// The single-line view uses the plane angle but draws unpainted single-line geometry
			// with numbers shown, unlike the other views.
			checkBoxTypeSingleTop.Checked = ExistViewMask(ViewMaskFlags.AdditionalFix);
			if (checkBoxTypeSingleTop.Checked)
			{
				var dirElev = valueList.get_ValueOfName("平面").Split(',');
				view.Direction = StringConvert.ToDouble(dirElev[0]);
				view.Elevation = StringConvert.ToDouble(dirElev[1]);

				var previewBitmapArg1 = new PreviewBitmapArg();
				previewBitmapArg1.View = view;
				previewBitmapArg1.ViewScale = 0;
				previewBitmapArg1.BitmapSize = pictureTypeSingleTop2.Size;
				previewBitmapArg1.BackColor = backColor;
				previewBitmapArg1.Hidden = true;
				previewBitmapArg1.ShowBasepoint = true;

				var previewBitmapPartsItemArg1 = new PreviewBitmapPartsItemArg();
				previewBitmapPartsItemArg1.Matrix = matrix;
				previewBitmapPartsItemArg1.Params = spotPartsParams;
				previewBitmapPartsItemArg1.Paint = false;
				previewBitmapPartsItemArg1.Single = true;
				previewBitmapPartsItemArg1.ShowNo = true;

				pictureTypeSingleTop2.BackgroundImage = Command.CreatePreviewBitmap(item, previewBitmapArg1, previewBitmapPartsItemArg1);
			}
			else
			{
				checkBoxTypeSingleTop.Enabled = false;
				pictureTypeSingleTop2.Visible = false;
			}

			// Keys already in this list are left out of the grid: the name, classification and
			// aggregate keys, and each key added below.
			var nameList = new StringCollection();
			nameList.Add("名称");
			nameList.Add("型番");
			nameList.Add("大分類");
			nameList.Add("中分類");
			nameList.Add("小分類");
			nameList.Add("PartsCode");
			nameList.Add("PartsSubCode");
			nameList.Add("AggregateBunruiKeyName");
			nameList.Add("AggregateGroup1");
			nameList.Add("AggregateGroup2");
			nameList.Add("AggregateGroup3");
			// Clears any rows before refilling, so the grid only holds the current entity's
			// properties.
			dataGridViewProperty.Rows.Clear();

			foreach (var key2 in FEntity.GetPropertyKeys(true))
			{
				// Keys starting with "Disp." are also left out of the grid.
				if (nameList.Contains(key2) == false && !key2.StartsWith("Disp."))
				{
					if (FEntity.GetPropertyType(key2, true) != PartsDataTypes.Item) continue;

					// Adding the key to the list keeps a key that appears twice from getting a
					// second row.
					nameList.Add(key2);

					var index = dataGridViewProperty.Rows.Add();
					dataGridViewProperty[0, index].Value = key2;
					dataGridViewProperty[1, index].Value = FEntity.GetPropertyValue(key2, true);
				}
			}

			// An unknown classification key falls back to "Machine". If that is also missing, the
			// method returns and the group labels and colour-sync calls below are skipped.
			var aggregateBunrui = Application.AggregateInfos.get_Bunrui(FEntity.AggregateBunruiKey);
			if (aggregateBunrui == null)
			{
				aggregateBunrui = Application.AggregateInfos.get_Bunrui("Machine");
				if (aggregateBunrui == null) return;
			}

			var aggregateGroupKey = FEntity.AggregateGroupKey;
			// An empty group key is matched as "Etc".
			if (string.IsNullOrEmpty(aggregateGroupKey))
			{
				aggregateGroupKey = "Etc";
			}

			// The first group's name is the default, and a later group with a matching key
			// replaces it. Example: groups with keys "Gen" and "Etc" and an empty entity key show
			// the second group's name. With zero groups the label keeps its designer text.
			for (int index = 0; index < aggregateBunrui.GroupCount; index++)
			{
				var group = aggregateBunrui.get_Group(index);
				if (index == 0)
				{
					labelGroupType.Text = group.Name;
				}
				if (group.Key == aggregateGroupKey) 
				{
					labelGroupType.Text = group.Name;
					break;
				}
			}

			// The three group values are copied as they are, with no fallback.
			labelGroup1.Text = FEntity.AggregateGroup1;
			labelGroup2.Text = FEntity.AggregateGroup2;
			labelGroup3.Text = FEntity.AggregateGroup3;

			// Called directly because CheckedChanged fires only when Checked changes; a box that
			// was already true in the designer and set to true again in Load would never recolour
			// its labels.
			CheckBoxPartsName_CheckedChanged(null, null);
			CheckBoxItemName_CheckedChanged(null, null);

			// Syncs each view's yellow highlight with the check states decided above.
			CheckBoxTypeOther_CheckedChanged(null, null);
			CheckBoxTypeFront_CheckedChanged(null, null);
			CheckBoxTypeSingleTop_CheckedChanged(null, null);
			CheckBoxTypeBottom_CheckedChanged(null, null);
			CheckBoxTypeRight_CheckedChanged(null, null);
			CheckBoxTypeTop_CheckedChanged(null, null);
			CheckBoxTypeLeft_CheckedChanged(null, null);
			CheckBoxTypeBack_CheckedChanged(null, null);

			// Syncs the grid background and the group label colours with their checkboxes.
			CheckBoxProperty_CheckedChanged(null, null);
			CheckBoxAggregate_CheckedChanged(null, null);
		}

		/// <summary>
		/// 全て選択ボタン押下時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonAll_Click(object sender, EventArgs e)
		{
			// Only enabled views are ticked, so views the item lacks stay off.
			if (checkBoxTypeOther.Enabled)
			{
				checkBoxTypeOther.Checked = true;
			}
			if (checkBoxTypeFront.Enabled)
			{
				checkBoxTypeFront.Checked = true;
			}
			if (checkBoxTypeSingleTop.Enabled)
			{
				checkBoxTypeSingleTop.Checked = true;
			}
			if (checkBoxTypeBottom.Enabled)
			{
				checkBoxTypeBottom.Checked = true;
			}
			if (checkBoxTypeRight.Enabled)
			{
				checkBoxTypeRight.Checked = true;
			}
			if (checkBoxTypeTop.Enabled)
			{
				checkBoxTypeTop.Checked = true;
			}
			if (checkBoxTypeLeft.Enabled)
			{
				checkBoxTypeLeft.Checked = true;
			}
			if (checkBoxTypeBack.Enabled)
			{
				checkBoxTypeBack.Checked = true;
			}
		}

		/// <summary>
		/// 全て解除ボタン押下時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonAllReset_Click(object sender, EventArgs e)
		{
			// Clears every view, including disabled ones, which are already unchecked after Load.
			checkBoxTypeOther.Checked = false;
			checkBoxTypeFront.Checked = false;
			checkBoxTypeSingleTop.Checked = false;
			checkBoxTypeBottom.Checked = false;
			checkBoxTypeRight.Checked = false;
			checkBoxTypeTop.Checked = false;
			checkBoxTypeLeft.Checked = false;
			checkBoxTypeBack.Checked = false;
		}

		/// <summary>
		/// パーツ名称チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxPartsName_CheckedChanged(object sender, EventArgs e)
		{
			// Black when the name will be used and grey when not; the label text is kept either
			// way.
			var color = checkBoxPartsName.Checked ? Color.Black : Color.Gray;
			labelPartsName.ForeColor = color;
		}

		/// <summary>
		/// アイテム名称チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxItemName_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxItemName.Checked ? Color.Black : Color.Gray;
			labelItemName.ForeColor = color;
		}

		/// <summary>
		/// その他チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeOther_CheckedChanged(object sender, EventArgs e)
		{
			// A ticked view is shown with a yellow highlight on its checkbox, its label and its
			// icon.
			var color = checkBoxTypeOther.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeOther.BackColor = color;
			labelOther.BackColor = color;
			pictureTypeOther.BackColor = color;
		}

		/// <summary>
		/// 正面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeFront_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeFront.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeFront.BackColor = color;
			pictureTypeFront.BackColor = color;
		}

		/// <summary>
		/// 単線図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeSingleTop_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeSingleTop.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeSingleTop.BackColor = color;
			pictureTypeSingleTop.BackColor = color;
		}

		/// <summary>
		/// 裏面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeBottom_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeBottom.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeBottom.BackColor = color;
			pictureTypeBottom.BackColor = color;
		}

		/// <summary>
		/// 右面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeRight_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeRight.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeRight.BackColor = color;
			pictureTypeRight.BackColor = color;
		}

		/// <summary>
		/// 平面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeTop_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeTop.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeTop.BackColor = color;
			pictureTypeTop.BackColor = color;
		}

		/// <summary>
		/// 左面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeLeft_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeLeft.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeLeft.BackColor = color;
			pictureTypeLeft.BackColor = color;
		}

		/// <summary>
		/// 背面図チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxTypeBack_CheckedChanged(object sender, EventArgs e)
		{
			var color = checkBoxTypeBack.Checked ? Color.Yellow : SystemColors.Control;
			checkBoxTypeBack.BackColor = color;
			pictureTypeBack.BackColor = color;
		}

		/// <summary>
		/// プロパティチェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxProperty_CheckedChanged(object sender, EventArgs e)
		{
			// The grid stays read-only and keeps its rows; only its background colour shows
			// whether the properties are selected.
			var color = checkBoxProperty.Checked ? Color.White : SystemColors.Control;
			dataGridViewProperty.BackgroundColor = color;
			dataGridViewProperty.RowsDefaultCellStyle.BackColor = color;
		}

		/// <summary>
		/// 集計チェック状態変化時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxAggregate_CheckedChanged(object sender, EventArgs e)
		{
			// All four group labels share one colour, because the aggregate data is selected or
			// dropped as a whole.
			Color color = checkBoxAggregate.Checked ? Color.Black : Color.Gray;
			labelGroupType.ForeColor = color;
			labelGroup1.ForeColor = color;
			labelGroup2.ForeColor = color;
			labelGroup3.ForeColor = color;
		}

		#endregion イベント

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPartsCreateItemLoadDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.pictureTypeOther2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeBottom2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeBack2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeRight2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeFront2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeTop2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeLeft2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeBack = new System.Windows.Forms.PictureBox();
			this.pictureTypeOther = new System.Windows.Forms.PictureBox();
			this.pictureTypeLeft = new System.Windows.Forms.PictureBox();
			this.pictureTypeTop = new System.Windows.Forms.PictureBox();
			this.pictureTypeFront = new System.Windows.Forms.PictureBox();
			this.pictureTypeBottom = new System.Windows.Forms.PictureBox();
			this.pictureTypeRight = new System.Windows.Forms.PictureBox();
			this.pictureTypeSingleTop2 = new System.Windows.Forms.PictureBox();
			this.pictureTypeSingleTop = new System.Windows.Forms.PictureBox();
			this.dataGridViewProperty = new ValleLia.Forms.Controls.DataGridView();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.checkBoxTypeBack = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelOther = new System.Windows.Forms.Label();
			this.checkBoxTypeSingleTop = new System.Windows.Forms.CheckBox();
			this.checkBoxTypeOther = new System.Windows.Forms.CheckBox();
			this.buttonAllReset = new System.Windows.Forms.Button();
			this.buttonAll = new System.Windows.Forms.Button();
			this.checkBoxTypeFront = new System.Windows.Forms.CheckBox();
			this.checkBoxTypeLeft = new System.Windows.Forms.CheckBox();
			this.checkBoxTypeRight = new System.Windows.Forms.CheckBox();
			this.checkBoxTypeBottom = new System.Windows.Forms.CheckBox();
			this.checkBoxTypeTop = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxProperty = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.labelGroup3 = new System.Windows.Forms.Label();
			this.labelGroup2 = new System.Windows.Forms.Label();
			this.labelGroup1 = new System.Windows.Forms.Label();
			this.labelGroupType = new System.Windows.Forms.Label();
			this.labelTitleGroup3 = new System.Windows.Forms.Label();
			this.labelTitleGroup2 = new System.Windows.Forms.Label();
			this.labelTitleGroup1 = new System.Windows.Forms.Label();
			this.labelTitleGroupType = new System.Windows.Forms.Label();
			this.checkBoxAggregate = new System.Windows.Forms.CheckBox();
			this.checkBoxPartsName = new System.Windows.Forms.CheckBox();
			this.checkBoxItemName = new System.Windows.Forms.CheckBox();
			this.labelPartsName = new System.Windows.Forms.Label();
			this.labelItemName = new System.Windows.Forms.Label();
			this.checkBoxLight = new System.Windows.Forms.CheckBox();
			this.checkBoxElectricAttribute = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// pictureTypeOther2
			// 
			resources.ApplyResources(this.pictureTypeOther2, "pictureTypeOther2");
			this.pictureTypeOther2.BackColor = System.Drawing.Color.White;
			this.pictureTypeOther2.Name = "pictureTypeOther2";
			this.pictureTypeOther2.TabStop = false;
			// 
			// pictureTypeBottom2
			// 
			resources.ApplyResources(this.pictureTypeBottom2, "pictureTypeBottom2");
			this.pictureTypeBottom2.BackColor = System.Drawing.Color.White;
			this.pictureTypeBottom2.Name = "pictureTypeBottom2";
			this.pictureTypeBottom2.TabStop = false;
			// 
			// pictureTypeBack2
			// 
			resources.ApplyResources(this.pictureTypeBack2, "pictureTypeBack2");
			this.pictureTypeBack2.BackColor = System.Drawing.Color.White;
			this.pictureTypeBack2.Name = "pictureTypeBack2";
			this.pictureTypeBack2.TabStop = false;
			// 
			// pictureTypeRight2
			// 
			resources.ApplyResources(this.pictureTypeRight2, "pictureTypeRight2");
			this.pictureTypeRight2.BackColor = System.Drawing.Color.White;
			this.pictureTypeRight2.Name = "pictureTypeRight2";
			this.pictureTypeRight2.TabStop = false;
			// 
			// pictureTypeFront2
			// 
			resources.ApplyResources(this.pictureTypeFront2, "pictureTypeFront2");
			this.pictureTypeFront2.BackColor = System.Drawing.Color.White;
			this.pictureTypeFront2.Name = "pictureTypeFront2";
			this.pictureTypeFront2.TabStop = false;
			// 
			// pictureTypeTop2
			// 
			resources.ApplyResources(this.pictureTypeTop2, "pictureTypeTop2");
			this.pictureTypeTop2.BackColor = System.Drawing.Color.White;
			this.pictureTypeTop2.Name = "pictureTypeTop2";
			this.pictureTypeTop2.TabStop = false;
			// 
			// pictureTypeLeft2
			// 
			resources.ApplyResources(this.pictureTypeLeft2, "pictureTypeLeft2");
			this.pictureTypeLeft2.BackColor = System.Drawing.Color.White;
			this.pictureTypeLeft2.Name = "pictureTypeLeft2";
			this.pictureTypeLeft2.TabStop = false;
			// 
			// pictureTypeBack
			// 
			resources.ApplyResources(this.pictureTypeBack, "pictureTypeBack");
			this.pictureTypeBack.BackColor = System.Drawing.Color.White;
			this.pictureTypeBack.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeBack.Name = "pictureTypeBack";
			this.pictureTypeBack.TabStop = false;
			// 
			// pictureTypeOther
			// 
			resources.ApplyResources(this.pictureTypeOther, "pictureTypeOther");
			this.pictureTypeOther.BackColor = System.Drawing.Color.White;
			this.pictureTypeOther.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeOther.Name = "pictureTypeOther";
			this.pictureTypeOther.TabStop = false;
			// 
			// pictureTypeLeft
			// 
			resources.ApplyResources(this.pictureTypeLeft, "pictureTypeLeft");
			this.pictureTypeLeft.BackColor = System.Drawing.Color.White;
			this.pictureTypeLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeLeft.Name = "pictureTypeLeft";
			this.pictureTypeLeft.TabStop = false;
			// 
			// pictureTypeTop
			// 
			resources.ApplyResources(this.pictureTypeTop, "pictureTypeTop");
			this.pictureTypeTop.BackColor = System.Drawing.Color.White;
			this.pictureTypeTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeTop.Name = "pictureTypeTop";
			this.pictureTypeTop.TabStop = false;
			// 
			// pictureTypeFront
			// 
			resources.ApplyResources(this.pictureTypeFront, "pictureTypeFront");
			this.pictureTypeFront.BackColor = System.Drawing.Color.White;
			this.pictureTypeFront.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeFront.Name = "pictureTypeFront";
			this.pictureTypeFront.TabStop = false;
			// 
			// pictureTypeBottom
			// 
			resources.ApplyResources(this.pictureTypeBottom, "pictureTypeBottom");
			this.pictureTypeBottom.BackColor = System.Drawing.Color.White;
			this.pictureTypeBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeBottom.Name = "pictureTypeBottom";
			this.pictureTypeBottom.TabStop = false;
			// 
			// pictureTypeRight
			// 
			resources.ApplyResources(this.pictureTypeRight, "pictureTypeRight");
			this.pictureTypeRight.BackColor = System.Drawing.Color.White;
			this.pictureTypeRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeRight.Name = "pictureTypeRight";
			this.pictureTypeRight.TabStop = false;
			// 
			// pictureTypeSingleTop2
			// 
			resources.ApplyResources(this.pictureTypeSingleTop2, "pictureTypeSingleTop2");
			this.pictureTypeSingleTop2.BackColor = System.Drawing.Color.White;
			this.pictureTypeSingleTop2.Name = "pictureTypeSingleTop2";
			this.pictureTypeSingleTop2.TabStop = false;
			// 
			// pictureTypeSingleTop
			// 
			resources.ApplyResources(this.pictureTypeSingleTop, "pictureTypeSingleTop");
			this.pictureTypeSingleTop.BackColor = System.Drawing.Color.White;
			this.pictureTypeSingleTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureTypeSingleTop.Name = "pictureTypeSingleTop";
			this.pictureTypeSingleTop.TabStop = false;
			// 
			// dataGridViewProperty
			// 
			resources.ApplyResources(this.dataGridViewProperty, "dataGridViewProperty");
			this.dataGridViewProperty.AllowUserToAddRows = false;
			this.dataGridViewProperty.AllowUserToDeleteRows = false;
			this.dataGridViewProperty.AllowUserToResizeRows = false;
			this.dataGridViewProperty.BackgroundColor = System.Drawing.Color.White;
			this.dataGridViewProperty.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewProperty.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column2,
			this.Column4});
			this.dataGridViewProperty.MultiSelect = false;
			this.dataGridViewProperty.Name = "dataGridViewProperty";
			this.dataGridViewProperty.ReadOnly = true;
			this.dataGridViewProperty.RowHeadersVisible = false;
			this.dataGridViewProperty.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			this.dataGridViewProperty.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// Column2
			// 
			this.Column2.FillWeight = 160F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column4
			// 
			this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column4.FillWeight = 145F;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// checkBoxTypeBack
			// 
			resources.ApplyResources(this.checkBoxTypeBack, "checkBoxTypeBack");
			this.checkBoxTypeBack.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeBack.Checked = true;
			this.checkBoxTypeBack.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeBack.Name = "checkBoxTypeBack";
			this.checkBoxTypeBack.UseVisualStyleBackColor = false;
			this.checkBoxTypeBack.CheckedChanged += new System.EventHandler(this.CheckBoxTypeBack_CheckedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.labelOther);
			this.groupBox1.Controls.Add(this.pictureTypeSingleTop2);
			this.groupBox1.Controls.Add(this.pictureTypeOther2);
			this.groupBox1.Controls.Add(this.checkBoxTypeSingleTop);
			this.groupBox1.Controls.Add(this.checkBoxTypeOther);
			this.groupBox1.Controls.Add(this.pictureTypeSingleTop);
			this.groupBox1.Controls.Add(this.pictureTypeOther);
			this.groupBox1.Controls.Add(this.buttonAllReset);
			this.groupBox1.Controls.Add(this.buttonAll);
			this.groupBox1.Controls.Add(this.checkBoxTypeFront);
			this.groupBox1.Controls.Add(this.checkBoxTypeLeft);
			this.groupBox1.Controls.Add(this.checkBoxTypeRight);
			this.groupBox1.Controls.Add(this.checkBoxTypeBottom);
			this.groupBox1.Controls.Add(this.checkBoxTypeTop);
			this.groupBox1.Controls.Add(this.checkBoxTypeBack);
			this.groupBox1.Controls.Add(this.pictureTypeBottom2);
			this.groupBox1.Controls.Add(this.pictureTypeBack2);
			this.groupBox1.Controls.Add(this.pictureTypeLeft2);
			this.groupBox1.Controls.Add(this.pictureTypeTop2);
			this.groupBox1.Controls.Add(this.pictureTypeRight2);
			this.groupBox1.Controls.Add(this.pictureTypeFront2);
			this.groupBox1.Controls.Add(this.pictureTypeBack);
			this.groupBox1.Controls.Add(this.pictureTypeLeft);
			this.groupBox1.Controls.Add(this.pictureTypeTop);
			this.groupBox1.Controls.Add(this.pictureTypeFront);
			this.groupBox1.Controls.Add(this.pictureTypeBottom);
			this.groupBox1.Controls.Add(this.pictureTypeRight);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// labelOther
			// 
			resources.ApplyResources(this.labelOther, "labelOther");
			this.labelOther.BackColor = System.Drawing.Color.White;
			this.labelOther.Name = "labelOther";
			// 
			// checkBoxTypeSingleTop
			// 
			resources.ApplyResources(this.checkBoxTypeSingleTop, "checkBoxTypeSingleTop");
			this.checkBoxTypeSingleTop.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeSingleTop.Checked = true;
			this.checkBoxTypeSingleTop.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeSingleTop.Name = "checkBoxTypeSingleTop";
			this.checkBoxTypeSingleTop.UseVisualStyleBackColor = false;
			this.checkBoxTypeSingleTop.CheckedChanged += new System.EventHandler(this.CheckBoxTypeSingleTop_CheckedChanged);
			// 
			// checkBoxTypeOther
			// 
			resources.ApplyResources(this.checkBoxTypeOther, "checkBoxTypeOther");
			this.checkBoxTypeOther.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeOther.Checked = true;
			this.checkBoxTypeOther.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeOther.Name = "checkBoxTypeOther";
			this.checkBoxTypeOther.UseVisualStyleBackColor = false;
			this.checkBoxTypeOther.CheckedChanged += new System.EventHandler(this.CheckBoxTypeOther_CheckedChanged);
			// 
			// buttonAllReset
			// 
			resources.ApplyResources(this.buttonAllReset, "buttonAllReset");
			this.buttonAllReset.Name = "buttonAllReset";
			this.buttonAllReset.UseVisualStyleBackColor = true;
			this.buttonAllReset.Click += new System.EventHandler(this.ButtonAllReset_Click);
			// 
			// buttonAll
			// 
			resources.ApplyResources(this.buttonAll, "buttonAll");
			this.buttonAll.Name = "buttonAll";
			this.buttonAll.UseVisualStyleBackColor = true;
			this.buttonAll.Click += new System.EventHandler(this.ButtonAll_Click);
			// 
			// checkBoxTypeFront
			// 
			resources.ApplyResources(this.checkBoxTypeFront, "checkBoxTypeFront");
			this.checkBoxTypeFront.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeFront.Checked = true;
			this.checkBoxTypeFront.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeFront.Name = "checkBoxTypeFront";
			this.checkBoxTypeFront.UseVisualStyleBackColor = false;
			this.checkBoxTypeFront.CheckedChanged += new System.EventHandler(this.CheckBoxTypeFront_CheckedChanged);
			// 
			// checkBoxTypeLeft
			// 
			resources.ApplyResources(this.checkBoxTypeLeft, "checkBoxTypeLeft");
			this.checkBoxTypeLeft.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeLeft.Checked = true;
			this.checkBoxTypeLeft.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeLeft.Name = "checkBoxTypeLeft";
			this.checkBoxTypeLeft.UseVisualStyleBackColor = false;
			this.checkBoxTypeLeft.CheckedChanged += new System.EventHandler(this.CheckBoxTypeLeft_CheckedChanged);
			// 
			// checkBoxTypeRight
			// 
			resources.ApplyResources(this.checkBoxTypeRight, "checkBoxTypeRight");
			this.checkBoxTypeRight.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeRight.Checked = true;
			this.checkBoxTypeRight.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeRight.Name = "checkBoxTypeRight";
			this.checkBoxTypeRight.UseVisualStyleBackColor = false;
			this.checkBoxTypeRight.CheckedChanged += new System.EventHandler(this.CheckBoxTypeRight_CheckedChanged);
			// 
			// checkBoxTypeBottom
			// 
			resources.ApplyResources(this.checkBoxTypeBottom, "checkBoxTypeBottom");
			this.checkBoxTypeBottom.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeBottom.Checked = true;
			this.checkBoxTypeBottom.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeBottom.Name = "checkBoxTypeBottom";
			this.checkBoxTypeBottom.UseVisualStyleBackColor = false;
			this.checkBoxTypeBottom.CheckedChanged += new System.EventHandler(this.CheckBoxTypeBottom_CheckedChanged);
			// 
			// checkBoxTypeTop
			// 
			resources.ApplyResources(this.checkBoxTypeTop, "checkBoxTypeTop");
			this.checkBoxTypeTop.BackColor = System.Drawing.Color.White;
			this.checkBoxTypeTop.Checked = true;
			this.checkBoxTypeTop.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxTypeTop.Name = "checkBoxTypeTop";
			this.checkBoxTypeTop.UseVisualStyleBackColor = false;
			this.checkBoxTypeTop.CheckedChanged += new System.EventHandler(this.CheckBoxTypeTop_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.checkBoxProperty);
			this.groupBox2.Controls.Add(this.dataGridViewProperty);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// checkBoxProperty
			// 
			resources.ApplyResources(this.checkBoxProperty, "checkBoxProperty");
			this.checkBoxProperty.Checked = true;
			this.checkBoxProperty.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxProperty.Name = "checkBoxProperty";
			this.checkBoxProperty.UseVisualStyleBackColor = true;
			this.checkBoxProperty.CheckedChanged += new System.EventHandler(this.CheckBoxProperty_CheckedChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.labelGroup3);
			this.groupBox3.Controls.Add(this.labelGroup2);
			this.groupBox3.Controls.Add(this.labelGroup1);
			this.groupBox3.Controls.Add(this.labelGroupType);
			this.groupBox3.Controls.Add(this.labelTitleGroup3);
			this.groupBox3.Controls.Add(this.labelTitleGroup2);
			this.groupBox3.Controls.Add(this.labelTitleGroup1);
			this.groupBox3.Controls.Add(this.labelTitleGroupType);
			this.groupBox3.Controls.Add(this.checkBoxAggregate);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// labelGroup3
			// 
			resources.ApplyResources(this.labelGroup3, "labelGroup3");
			this.labelGroup3.Name = "labelGroup3";
			// 
			// labelGroup2
			// 
			resources.ApplyResources(this.labelGroup2, "labelGroup2");
			this.labelGroup2.Name = "labelGroup2";
			// 
			// labelGroup1
			// 
			resources.ApplyResources(this.labelGroup1, "labelGroup1");
			this.labelGroup1.Name = "labelGroup1";
			// 
			// labelGroupType
			// 
			resources.ApplyResources(this.labelGroupType, "labelGroupType");
			this.labelGroupType.Name = "labelGroupType";
			// 
			// labelTitleGroup3
			// 
			resources.ApplyResources(this.labelTitleGroup3, "labelTitleGroup3");
			this.labelTitleGroup3.Name = "labelTitleGroup3";
			// 
			// labelTitleGroup2
			// 
			resources.ApplyResources(this.labelTitleGroup2, "labelTitleGroup2");
			this.labelTitleGroup2.Name = "labelTitleGroup2";
			// 
			// labelTitleGroup1
			// 
			resources.ApplyResources(this.labelTitleGroup1, "labelTitleGroup1");
			this.labelTitleGroup1.Name = "labelTitleGroup1";
			// 
			// labelTitleGroupType
			// 
			resources.ApplyResources(this.labelTitleGroupType, "labelTitleGroupType");
			this.labelTitleGroupType.Name = "labelTitleGroupType";
			// 
			// checkBoxAggregate
			// 
			resources.ApplyResources(this.checkBoxAggregate, "checkBoxAggregate");
			this.checkBoxAggregate.Checked = true;
			this.checkBoxAggregate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAggregate.Name = "checkBoxAggregate";
			this.checkBoxAggregate.UseVisualStyleBackColor = true;
			this.checkBoxAggregate.CheckedChanged += new System.EventHandler(this.CheckBoxAggregate_CheckedChanged);
			// 
			// checkBoxPartsName
			// 
			resources.ApplyResources(this.checkBoxPartsName, "checkBoxPartsName");
			this.checkBoxPartsName.Checked = true;
			this.checkBoxPartsName.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxPartsName.Name = "checkBoxPartsName";
			this.checkBoxPartsName.UseVisualStyleBackColor = true;
			this.checkBoxPartsName.CheckedChanged += new System.EventHandler(this.CheckBoxPartsName_CheckedChanged);
			// 
			// checkBoxItemName
			// 
			resources.ApplyResources(this.checkBoxItemName, "checkBoxItemName");
			this.checkBoxItemName.Checked = true;
			this.checkBoxItemName.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxItemName.Name = "checkBoxItemName";
			this.checkBoxItemName.UseVisualStyleBackColor = true;
			this.checkBoxItemName.CheckedChanged += new System.EventHandler(this.CheckBoxItemName_CheckedChanged);
			// 
			// labelPartsName
			// 
			resources.ApplyResources(this.labelPartsName, "labelPartsName");
			this.labelPartsName.Name = "labelPartsName";
			// 
			// labelItemName
			// 
			resources.ApplyResources(this.labelItemName, "labelItemName");
			this.labelItemName.Name = "labelItemName";
			// 
			// checkBoxLight
			// 
			resources.ApplyResources(this.checkBoxLight, "checkBoxLight");
			this.checkBoxLight.Checked = true;
			this.checkBoxLight.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxLight.Name = "checkBoxLight";
			this.checkBoxLight.UseVisualStyleBackColor = true;
			// 
			// checkBoxElectricAttribute
			// 
			resources.ApplyResources(this.checkBoxElectricAttribute, "checkBoxElectricAttribute");
			this.checkBoxElectricAttribute.Checked = true;
			this.checkBoxElectricAttribute.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxElectricAttribute.Name = "checkBoxElectricAttribute";
			this.checkBoxElectricAttribute.UseVisualStyleBackColor = true;
			// 
			// UserPartsCreateItemLoadDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBoxElectricAttribute);
			this.Controls.Add(this.checkBoxLight);
			this.Controls.Add(this.labelItemName);
			this.Controls.Add(this.labelPartsName);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.checkBoxItemName);
			this.Controls.Add(this.checkBoxPartsName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPartsCreateItemLoadDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.UserPartsCreateItemLoadDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeOther)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeFront)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeBottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureTypeSingleTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewProperty)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly"), HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit Dispose, not from a finalizer.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					// Inside finally, so the form itself is disposed even if disposing the
					// components throws.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
