/*
 * Collects the settings for creating a drawing viewport, either as a new viewport or as a copy of
 * an existing one, and exposes them to the command through read-only properties. The constructor
 * fills the combo boxes from named application value lists. SetupViewport rebuilds the source
 * viewport list from the layouts. Event handlers keep the name, scale and view fields in step with
 * the chosen mode. viewportList and viewportComboBox share indices, so both must be rebuilt
 * together. Database must be assigned before copy mode selects a viewport, because the selection
 * handler calls FindEntity on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using View = ValleLia.Math.View;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューポート作成パネル
	/// </summary>
	public class ViewportCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only newRadioButton.Checked is read to decide the mode; copyRadioButton is just its
		/// partner in the radio group.
		/// </summary>
		private RadioButton newRadioButton;
		private RadioButton copyRadioButton;
		private Label label1;
		private Label label2;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		/// <summary>
		/// Parallel to viewportComboBox.Items: combo index i shows viewportList[i], which lets
		/// SourceViewportID and the handlers map a selection back to a Viewport.
		/// </summary>
		private List<Viewport> viewportList;
		private System.Windows.Forms.CheckBox sizeCheckBox;
		private ValleLia.Forms.Controls.ValueBox viewportComboBox;
		private ValleLia.Forms.Controls.ValueBox viewComboBox;
		private ValleLia.Forms.Controls.ValueBox scaleComboBox;
		private ValleLia.Forms.Controls.ValueBox directionComboBox;
		private ValleLia.Forms.Controls.ValueBox elevationComboBox;
		private ValleLia.Forms.Controls.ValueBox rotationComboBox;
		/// <summary>
		/// Its first dropdown item is the "(レイアウト名と同じ)" placeholder added in SetupViewport;
		/// choosing it clears the value in NameTextBox_SelectIndexChanged.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox nameTextBox;
		/// <summary>
		/// May stay null; every use checks for null first.
		/// </summary>
		private ViewportPrintPanel panelPrint;
		//データーベース
		private Database	database;

		/// <summary>
		/// 作成モードまたはサイズ選択モード変更時の参照側のイベント
		/// </summary>
		public event EventHandler ChangedSizeSelectMode;
	
		public ViewportCreatePanel()
		{

			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Called after InitializeComponent so the font applies to controls that already exist.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			//タイトル
			this.Text = "設定";

			//ビューポートリスト
			viewportList = new List<Viewport>();

			//ビューのリスト
			{
				string listName;
				ValueList _valueList;
		
				listName = "View";
				// The preset names are added in View-list order, so combo index i matches list
				// entry i; the handlers rely on this to look up direction and elevation.
				foreach(ValueListItem item in ValleLia.Application.ValueLists[listName])
					this.viewComboBox.Items.Add(item.Name);
			
				string name;
				name = "カスタム";
				// The custom entry is always the last item, so index Items.Count - 1 means
				// "custom" throughout this class.
				this.viewComboBox.Items.Add(name);
				this.viewComboBox.SelectedIndex = 0;

				listName = "ScaleDenominator";
				_valueList = ValleLia.Application.ValueLists[listName];
				// If a list is missing, the related combo simply gets no dropdown items.
				if(_valueList != null)
					this.scaleComboBox.Items.AddRange(((ValleLia.Tools.ValueList)_valueList).GetValueArray());
						
				listName = "SmallAngle";
				_valueList = ValleLia.Application.ValueLists[listName];
				if(_valueList != null)
				{
					// Direction and rotation share the SmallAngle list; elevation uses
					// SmallAngle180 instead.
					this.directionComboBox.Items.AddRange(((ValleLia.Tools.ValueList)_valueList).GetValueArray());
					this.rotationComboBox.Items.AddRange(((ValleLia.Tools.ValueList)_valueList).GetValueArray());
				}
				
				listName = "SmallAngle180";
				_valueList = ValleLia.Application.ValueLists[listName];
				if(_valueList != null)
					this.elevationComboBox.Items.AddRange(((ValleLia.Tools.ValueList)_valueList).GetValueArray());
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportCreatePanel));
			this.newRadioButton = new System.Windows.Forms.RadioButton();
			this.copyRadioButton = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sizeCheckBox = new System.Windows.Forms.CheckBox();
			this.nameTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.rotationComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.elevationComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.directionComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.scaleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.viewComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.viewportComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.SuspendLayout();
			// 
			// newRadioButton
			// 
			resources.ApplyResources(this.newRadioButton, "newRadioButton");
			this.newRadioButton.Checked = true;
			this.newRadioButton.Name = "newRadioButton";
			this.newRadioButton.TabStop = true;
			this.newRadioButton.UseVisualStyleBackColor = true;
			this.newRadioButton.CheckedChanged += new System.EventHandler(this.NewRadioButton_CheckedChanged);
			// 
			// copyRadioButton
			// 
			resources.ApplyResources(this.copyRadioButton, "copyRadioButton");
			this.copyRadioButton.Name = "copyRadioButton";
			this.copyRadioButton.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.SystemColors.ControlText;
			this.label2.Name = "label2";
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.SizeCheckBox_CheckedChanged);
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.EmptyValueDispleyGrayText = true;
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.nameTextBox.SelectedIndexChanged += new System.EventHandler(this.NameTextBox_SelectIndexChanged);
			// 
			// rotationComboBox
			// 
			resources.ApplyResources(this.rotationComboBox, "rotationComboBox");
			this.rotationComboBox.Name = "rotationComboBox";
			this.rotationComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.rotationComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// elevationComboBox
			// 
			resources.ApplyResources(this.elevationComboBox, "elevationComboBox");
			this.elevationComboBox.Name = "elevationComboBox";
			this.elevationComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.elevationComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// directionComboBox
			// 
			resources.ApplyResources(this.directionComboBox, "directionComboBox");
			this.directionComboBox.Name = "directionComboBox";
			this.directionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.directionComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// scaleComboBox
			// 
			resources.ApplyResources(this.scaleComboBox, "scaleComboBox");
			this.scaleComboBox.Name = "scaleComboBox";
			this.scaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// viewComboBox
			// 
			resources.ApplyResources(this.viewComboBox, "viewComboBox");
			this.viewComboBox.Name = "viewComboBox";
			this.viewComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.viewComboBox.SelectedIndexChanged += new System.EventHandler(this.ViewComboBox_SelectedIndexChanged);
			// 
			// viewportComboBox
			// 
			resources.ApplyResources(this.viewportComboBox, "viewportComboBox");
			this.viewportComboBox.Name = "viewportComboBox";
			this.viewportComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.viewportComboBox.SelectedIndexChanged += new System.EventHandler(this.ViewportComboBox_SelectedIndexChanged);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			((System.Windows.Forms.Control)this.helpIcon1).Name = "helpIcon1";
			this.helpIcon1.PageName = "ViewportCreatePanel";
			// 
			// ViewportCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.rotationComboBox);
			this.Controls.Add(this.elevationComboBox);
			this.Controls.Add(this.directionComboBox);
			this.Controls.Add(this.scaleComboBox);
			this.Controls.Add(this.viewComboBox);
			this.Controls.Add(this.viewportComboBox);
			this.Controls.Add(this.sizeCheckBox);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.copyRadioButton);
			this.Controls.Add(this.newRadioButton);
			this.Name = "ViewportCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region 属性

		/// <summary>
		/// 新規モードかを取得
		/// </summary>
		public bool NewMode
		{
			get{return newRadioButton.Checked;}
		}

		/// <summary>
		/// 複写時のソースビューポートのIDを返す if not found then return 0
		/// </summary>
		public uint SourceViewportID
		{
			get
			{
				// Returns 0 when nothing is selected or the list is empty, for example before
				// SetupViewport has run.
				int index = viewportComboBox.SelectedIndex;
				if(index >= 0 &&  viewportList.Count > index)
					return viewportList[index].ID;
				else
					return 0;
			}
		}

		/// <summary>
		/// 表示名称
		/// </summary>
		public string ViewName
		{
			get{return nameTextBox.Value;}
		}

		/// <summary>
		/// 表示倍率
		/// </summary>
		public double Scale
		{
			get
			{
				// The combo holds a scale denominator, so 20 gives 1/20 = 0.05; a 0 entry returns
				// 0 rather than dividing by zero.
				double scale = scaleComboBox.ValueDouble;
				if(scale == 0)
					return 0;
				else
					return 1 / scale;
			}
		}

		/// <summary>
		/// 視点
		/// </summary>
		public View View
		{
			get
			{
				// Builds a new View from the three angle combos on each call.
				View view = new View();
				view.Direction = directionComboBox.ValueDouble;
				view.Elevation = elevationComboBox.ValueDouble;
				view.Rotate = rotationComboBox.ValueDouble;
				return view;
			}
		}

		/// <summary>
		/// サイズ選択モードを取得
		/// </summary>
		public bool SizeSelectMode
		{
			get{return sizeCheckBox.Checked;}
		}

		/// <summary>
		/// 印刷パネル
		/// </summary>
		public ViewportPrintPanel PanelPrint
		{
			get{return panelPrint;}
			set{panelPrint = value;}
		}

		/// <summary>
		/// データーベース
		/// </summary>
		public Database Database
		{
			get{return database;}
			set{database = value;}
		}

		#endregion


		/// <summary>
		/// パラメータ決定 
		/// </summary>
		public virtual void AcquireParameters()
		{
			string name;
			//倍率
			name = "Cmd.Drawing.ViewportCreatePanel.Scale";
			// Restores the last stored denominator, with 20 as the fallback value.
			this.scaleComboBox.ValueDouble = (ValleLia.Application.Parameters.GetDouble(name, 20));
		}

		/// <summary>
		/// パラメータを一時記録
		/// </summary>
		public virtual void UpdateParameters()
		{
			string name;
			//倍率
			name = "Cmd.Drawing.ViewportCreatePanel.Scale";
			// Writes the same key that AcquireParameters reads, so the next panel starts with this
			// scale.
			ValleLia.Application.Parameters.set_Double(name, this.scaleComboBox.ValueDouble);
		}

		/// <summary>
		/// ビューポートを設定する
		/// </summary>
		/// <param name="layoutOrder"></param>
		/// <param name="layouts"></param>
		/// <param name="viewports"></param>
		public void SetupViewport(UInt32[] layoutOrder, Layouts layouts, Viewports viewports)
		{
			// Records the selected viewport's ID before the clear, so the selection can survive
			// the rebuild; it stays 0 when nothing was selected.
			uint memoryID = 0;
			int index = viewportComboBox.SelectedIndex;
			if(index >= 0 && viewportList.Count > index)
			{
				memoryID = viewportList[index].ID;
			}

			//ビューポートリストの承諾
			viewportList.Clear();
			//コンボのクリア
			this.viewportComboBox.Items.Clear();
			// Walks the layouts in layoutOrder and skips IDs that resolve to null; each entry is
			// shown as "layout name－viewport name".
			for(int i = 0; i < layoutOrder.Length; i++)
			{
				Layout layout = layouts[layoutOrder[i]];
				if(layout != null) foreach(Viewport viewport in layout.ViewportList.List)
				{
					//リストへ追加
					viewportList.Add(viewport);
					//コンボに追加
					this.viewportComboBox.Items.Add(layout.Name + "－" + viewport.Name);
				}
			}
	
			//前回選択していたビューポートを再選択
			bool found = false;
			// Reselects by ID rather than by index, because the positions may shift after the
			// rebuild; if the ID is absent, the first entry is chosen, and an empty list leaves
			// nothing selected.
			for(index = 0; index < this.viewportList.Count; index++)
				if(viewportList[index].ID == memoryID)
				{
					viewportComboBox.SelectedIndex = index;
					found = true;
					break;
				}

			if(!found && viewportComboBox.Items.Count > 0)
				viewportComboBox.SelectedIndex = 0;

			//名称コンボのビューポートリストを承諾
			{
				// ContainsValue keeps the name list free of duplicates when several viewports
				// share a name.
				this.nameTextBox.Items.Clear();
				string name;

				name = "(レイアウト名と同じ)";
				this.nameTextBox.Items.Add(name);

				foreach(Viewport viewport in this.viewportList)
					if(!nameTextBox.ContainsValue(viewport.Name))
					{
						name = viewport.Name;
						this.nameTextBox.Items.Add(name);
					}
			}

			// UpdateControl runs first, then SetNewViewName computes a name against the freshly
			// rebuilt viewportList.
			UpdateControl();
			SetNewViewName();
		}

		/// <summary>
		/// ビューポートを設定する
		/// </summary>
		/// <param name="id"></param>
		public void SetSourceViewport(uint id)
		{
			//コンボのビューポートを、idで選択する
			for(int index = 0; index < viewportList.Count; index++)
				if(viewportList[index].ID == id)
				{
					if(index >= 0)
					{
						// The index is set before the radio change, because unchecking
						// newRadioButton raises NewRadioButton_CheckedChanged, which loads fields
						// from the selected viewport. An unknown id changes nothing.
						viewportComboBox.SelectedIndex = index;
						if(newRadioButton.Checked)
						{
							copyRadioButton.Checked = true;
							newRadioButton.Checked = false;
						}
					}
					break;
				}
		}
	
		/// <summary>
		/// ビューポートバーを設定する
		/// </summary>
		/// <param name="viewport"></param>
		public void SetViewportBar(Viewport viewport)
		{
			//複写
			this.copyRadioButton.Checked = false;
			//新規
			this.newRadioButton.Checked = true;

			//ビューリストから取得
			int viewIndex;
			ValueList viewListBuffer;
			string listName;
			
			// Looks for a preset whose first two values exactly equal the viewport's direction and
			// elevation. If none matches, viewIndex ends at Count, which is the custom entry's
			// index; for example, 4 presets and no match give 4.
			listName = "View";
			viewListBuffer = ValleLia.Application.ValueLists[listName];
			View itemView;
			
			itemView = viewport.View;

			for(viewIndex = 0; viewIndex < viewListBuffer.Count; viewIndex++)
			{
				double[] itemValues;
				itemValues = StringConvert.ToDoubleArray(viewListBuffer[viewIndex].Value);

				if(itemValues.Length >= 2
				&& itemValues[0] == itemView.Direction
				&& itemValues[1] == itemView.Elevation)
					break;
			}
			
			//リストに対して細かすぎる設定の場合
			//(カスタム)
			viewComboBox.SelectedIndex = viewIndex;
			// Rotation is not part of the preset match, so it is set for either outcome.
			rotationComboBox.ValueDouble = viewport.View.Rotate;
			// Only the custom view needs explicit direction and elevation; a preset is filled in by
			// ViewComboBox_SelectedIndexChanged.
			if(viewIndex == viewListBuffer.Count)
			{
				View itemView2;
				//視点方向
				itemView2 = viewport.View;
				directionComboBox.ValueDouble = itemView2.Direction;
				//仰角
				itemView2 = viewport.View;
				elevationComboBox.ValueDouble = itemView2.Elevation;
				//回転角
				itemView2 = viewport.View;
				rotationComboBox.ValueDouble = itemView2.Rotate;
			}

			// Converts the viewport's scale back to a denominator; for example, Scale 0.01 gives
			// 100.
			scaleComboBox.ValueDouble = Calc.Round(1d/viewport.Scale);

			SetNewViewName();

			// Locks every input except the name, so a viewport given here can only be renamed.
			copyRadioButton.Enabled = false;
			viewportComboBox.Enabled = false;
			sizeCheckBox.Enabled = false;
		
			nameTextBox.Enabled = newRadioButton.Checked;
			scaleComboBox.Enabled = false;
			viewComboBox.Enabled = false;
			directionComboBox.Enabled = false;
			elevationComboBox.Enabled = false;
			rotationComboBox.Enabled = false;
		}

		/// <summary>
		/// 画面の更新
		/// </summary>
		private void UpdateControl()
		{
			// Copy mode enables the source choice and size selection; new mode enables name,
			// scale, preset and rotation.
			viewportComboBox.Enabled = !newRadioButton.Checked; 
			sizeCheckBox.Enabled = !newRadioButton.Checked;

			nameTextBox.Enabled = newRadioButton.Checked;
			scaleComboBox.Enabled = newRadioButton.Checked;

			viewComboBox.Enabled = newRadioButton.Checked;
			//リストに対して細かすぎる設定の場合(カスタム)
			int _count = (viewComboBox.Items.Count - 1);
			// Direction and elevation can be edited only for the custom entry, because a preset
			// supplies both values.
			bool custom = (viewComboBox.SelectedIndex == _count);
			directionComboBox.Enabled = newRadioButton.Checked && custom;
			elevationComboBox.Enabled = newRadioButton.Checked && custom;
			rotationComboBox.Enabled = newRadioButton.Checked;

			//印刷パネルの印刷およびビューポート名印刷を印刷可否をコントロール
			if(panelPrint != null)
				{
				// In copy mode the print checkboxes are disabled, because copy mode imports the
				// print settings from the source viewport.
				panelPrint.EnabledEnablePrintCheckBox = newRadioButton.Checked;
				panelPrint.EnabledEnableViewportNamePrintCheckBox = newRadioButton.Checked;
				}
		}

		/// <summary>
		/// 新規ビューポート名の設定
		/// </summary>
		private void SetNewViewName()
		{
			// Copy mode keeps the name taken from the source viewport.
			if(this.NewMode)
			{
				string viewName = viewComboBox.Value;
				int		rep_cnt;
				string newViewName;
				bool exists;
				
				rep_cnt = 0;
				// Appends "(n)" to the preset name, counting up from 1 until no entry in
				// viewportList has that name. For example, "Front" with "Front(1)" and "Front(2)"
				// present gives "Front(3)".
				do
				{
					rep_cnt = rep_cnt + 1;
					newViewName = viewName + "(" + rep_cnt + ")";
					exists = false;
					foreach(Viewport viewPort in this.viewportList)
						if(viewPort.Name == newViewName)
						{
							exists = true;
							break;
						}
				} while(exists);
				this.nameTextBox.Value = newViewName;
			}
		}
		#region EventHandler
		/// <summary>
		/// ビューコンボボックス選択番号変更
		/// </summary>
		private void ViewComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignored in copy mode, so setting viewComboBox from
			// ViewportComboBox_SelectedIndexChanged does not overwrite the copied direction and
			// elevation.
			if(this.NewMode)
			{
				UpdateControl();
				//ビューの方向を修正
				int selectIndex = viewComboBox.SelectedIndex;
				// Excludes the last, custom index, so the values the user typed are kept.
				if(selectIndex >= 0 && selectIndex < viewComboBox.Items.Count - 1)
				{
					double[] list;
					ValueList valueList;
					string listName;
				
					listName = "View";
					valueList = ValleLia.Application.ValueLists[listName];
					// Guards against a combo index beyond the View list.
					if(selectIndex < valueList.Count)
					{
						list = StringConvert.ToDoubleArray(valueList[selectIndex].Value);
						if(list.Length >= 2)
						{
							directionComboBox.ValueDouble = list[0];
							elevationComboBox.ValueDouble = list[1];
						}
					}
				}
				SetNewViewName();
			}
		}
		/// <summary>
		/// 新規チェック変更
		/// </summary>
		private void NewRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// UpdateControl runs first, so the enabled states match the new mode before any fields
			// are filled.
			UpdateControl();
			//名称を変更
			if(NewMode) SetNewViewName();
			else ViewportComboBox_SelectedIndexChanged(sender, e);
			//参照側のイベント
			if(this.ChangedSizeSelectMode != null)
				this.ChangedSizeSelectMode(this, e);
		}
		/// <summary>
		/// ビューポートコンボボックス選択番号変更
		/// </summary>
		private void ViewportComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//複写モードのとき
			if(!this.NewMode) 
			{
				// Runs only in copy mode; it copies name, scale, angles, preset index and print
				// settings from the selected viewport.
				int selectIndex = viewportComboBox.SelectedIndex;
				if(selectIndex >= 0 && selectIndex < viewportList.Count)
				{
					string name = viewportList[selectIndex].Name;
					//ビューポート名を設定
					nameTextBox.Value = name;
					//表示倍率を設定
					{
						double scale;
						scale = 1 / viewportList[selectIndex].Scale;
						// Rounds the denominator to 3 decimals; for example, Scale 0.003 gives
						// 333.333.
						scaleComboBox.ValueDouble = System.Math.Round(scale, 3);
					}
					//視点情報を設定
					directionComboBox.ValueDouble = viewportList[selectIndex].View.Direction;
					elevationComboBox.ValueDouble = viewportList[selectIndex].View.Elevation;
					rotationComboBox.ValueDouble = viewportList[selectIndex].View.Rotate;
					//ビューリスト
					{
						double[] itemValues;
						itemValues = new double[2];
						itemValues[0] = viewportList[selectIndex].View.Direction;
						itemValues[1] = viewportList[selectIndex].View.Elevation;
						string sel_str;
						sel_str = StringConvert.ToString(itemValues);

						int viewIndex;
						// Defaults to the custom entry; if the View list exists, the index comes
						// from matching the direction,elevation string against its values.
						viewIndex = viewComboBox.Items.Count - 1;

						ValueList viewListBuffer;
						string listName;
			
						listName = "View";
						viewListBuffer = ValleLia.Application.ValueLists[listName];
						
						if(viewListBuffer != null)
							viewIndex = viewListBuffer.get_IndexOfValue(sel_str);
						
						//リストに対して細かすぎる設定の場合
						//(カスタム)
						viewComboBox.SelectedIndex = viewIndex;
					}

					//印刷パネルの設定を取得
					{
						//ビューポート(オブジェクト指向では親の子供) 
						ValleLia.Entities.Drawing.Viewport mentProp;
						uint idx = viewportList[selectIndex].ID;

						// Print settings come from the database entity with this ID; if no
						// Viewport entity is found, the panel keeps its current settings.
						mentProp = database.FindEntity(idx) as ValleLia.Entities.Drawing.Viewport;
						if(panelPrint != null)
						{
							if(mentProp != null)
								panelPrint.Import(mentProp.ExportPrintSetting());
							panelPrint.EnabledEnablePrintCheckBox = false;
							panelPrint.EnabledEnableViewportNamePrintCheckBox = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// サイズ選択チェックボックス変更
		/// </summary>
		private void SizeCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			//参照側のイベント
			if(this.ChangedSizeSelectMode != null)
				this.ChangedSizeSelectMode(this, e);
		}
		/// <summary>
		/// 名称コンボボックス選択番号変更
		/// </summary>
		private void NameTextBox_SelectIndexChanged(object sender, System.EventArgs e)
		{
			// Choosing the placeholder leaves the name empty, so ViewName returns "", and moves
			// focus back to the active drawing panel.
			string name = "(レイアウト名と同じ)";
			if(this.nameTextBox.Value == name)
			{
				nameTextBox.Value = "";
				ValleLia.Application.MainForm.FocusToActiveDrawingPanel(false);
				return;
			}
		}
		#endregion
	}
}
