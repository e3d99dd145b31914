/*
 * Mirrors the settings held by three other panels (classification, edit mode and number) into one
 * compact set of controls, and writes the user's changes back to them. The constructor builds the
 * controls and changes the layout for the NumberingKind. InitParam then copies the panels' values
 * into the controls while isInitialize is set, so the change handlers do not echo those values
 * back. Afterwards each handler pushes one control's value to its owning panel, and UpdateControl
 * recomputes which controls are enabled. The entity-type button is passed to the host through the
 * TargetEntityTreeButtonClick event.
 */
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Fabricate
{
	public class NumberingContextPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The panels must be non-null for InitParam to load anything; a null panel leaves the
		/// controls at their designer defaults and makes the later change handlers throw when they
		/// write back.
		/// </summary>
		public NumberingContextPanel(NumberingKind commandKind, NumberingCreateClassificationPanel panel1, NumberingCreateEditModePanel panel2, NumberingCreateNumberPanel panel3)
		{
			// The flag is set only after every step succeeds, so an exception anywhere in the try
			// block reaches the finally with it still false.
			bool constructed = false;
			try
			{

				// The controls must exist before SetContorolImageKey moves or hides them and
				// before InitParam reads the panels into them, so this call comes first.
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.classificationPanel = panel1;
				this.editModePanel = panel2;
				this.numberPanel = panel3;
				this.commandKind = commandKind;
				this.SetContorolImageKey(commandKind);

				this.InitParam();
				constructed = true;
			}
			finally
			{
				// On a failed construction the base control is disposed here before the exception
				// propagates, because the caller never receives an instance it could dispose
				// itself.
				if (constructed == false)
				{
					base.Dispose(true);
				}
			}
		}

		///<summary>
		///使用中のリソースをすべてクリーンアップします。
		///</summary>
		private void DisposeComponents()
		{
			// The container is read into a local and checked, so disposal is skipped when no
			// components were registered.
			System.ComponentModel.Container temp = this.components;
			if (temp != null)
			{
				temp.Dispose();
			}
			GC.KeepAlive(this);
		}


		#region Windows フォーム デザイナで生成されたコード 

		///<summary>
		///デザイナ サポートに必要なメソッドです。このメソッドの内容を
		///コード エディタで変更しないでください。
		///</summary>
		private void InitializeComponent()
		{
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingContextPanel));
            this.individualRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.fabricateRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.unitRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
            this.selectSystemRadioButton = new System.Windows.Forms.RadioButton();
            this.selectRangeRadioButton = new System.Windows.Forms.RadioButton();
            this.selectOneRadioButton = new System.Windows.Forms.RadioButton();
            this.enabledEntityTypeButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.selectSameBlockCheckBox = new System.Windows.Forms.CheckBox();
            this.overwriteNumberingCheckBox = new System.Windows.Forms.CheckBox();
            this.useSameNumberForDuplicateCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.flatButtonCountDown = new ValleLia.Forms.Controls.FlatButton();
            this.minusButton = new ValleLia.Forms.Controls.FlatButton();
            this.plusButton = new ValleLia.Forms.Controls.FlatButton();
            this.numberValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.incrementButton = new ValleLia.Forms.Controls.FlatButton();
            this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.panelMain = new System.Windows.Forms.Panel();
            this.deleteRadioButton = new System.Windows.Forms.RadioButton();
            this.numberingRadioButton = new System.Windows.Forms.RadioButton();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // individualRadioButton
            // 
            resources.ApplyResources(this.individualRadioButton, "individualRadioButton");
            this.individualRadioButton.Name = "individualRadioButton";
            this.individualRadioButton.ShowImage = true;
            this.individualRadioButton.TabStop = true;
            this.individualRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
            // 
            // fabricateRadioButton
            // 
            resources.ApplyResources(this.fabricateRadioButton, "fabricateRadioButton");
            this.fabricateRadioButton.Name = "fabricateRadioButton";
            this.fabricateRadioButton.ShowImage = true;
            this.fabricateRadioButton.TabStop = true;
            this.fabricateRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
            // 
            // unitRadioButton
            // 
            resources.ApplyResources(this.unitRadioButton, "unitRadioButton");
            this.unitRadioButton.Name = "unitRadioButton";
            this.unitRadioButton.ShowImage = true;
            this.unitRadioButton.TabStop = true;
            this.unitRadioButton.CheckedChanged += new System.EventHandler(this.Classification_CheckedChanged);
            // 
            // selectSystemRadioButton
            // 
            this.selectSystemRadioButton.Checked = true;
            resources.ApplyResources(this.selectSystemRadioButton, "selectSystemRadioButton");
            this.selectSystemRadioButton.Name = "selectSystemRadioButton";
            this.selectSystemRadioButton.TabStop = true;
            this.selectSystemRadioButton.UseVisualStyleBackColor = true;
            this.selectSystemRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectRangeRadioButton
            // 
            resources.ApplyResources(this.selectRangeRadioButton, "selectRangeRadioButton");
            this.selectRangeRadioButton.Name = "selectRangeRadioButton";
            this.selectRangeRadioButton.TabStop = true;
            this.selectRangeRadioButton.UseVisualStyleBackColor = true;
            this.selectRangeRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // selectOneRadioButton
            // 
            resources.ApplyResources(this.selectOneRadioButton, "selectOneRadioButton");
            this.selectOneRadioButton.Name = "selectOneRadioButton";
            this.selectOneRadioButton.TabStop = true;
            this.selectOneRadioButton.UseVisualStyleBackColor = true;
            this.selectOneRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // enabledEntityTypeButton
            // 
            resources.ApplyResources(this.enabledEntityTypeButton, "enabledEntityTypeButton");
            this.enabledEntityTypeButton.FlatStyle = false;
            this.enabledEntityTypeButton.Name = "enabledEntityTypeButton";
            this.enabledEntityTypeButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.enabledEntityTypeButton.ButtonClick += new System.EventHandler(this.EnabledEntityTypeButton_ButtonClick);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // selectSameBlockCheckBox
            // 
            resources.ApplyResources(this.selectSameBlockCheckBox, "selectSameBlockCheckBox");
            this.selectSameBlockCheckBox.Name = "selectSameBlockCheckBox";
            this.selectSameBlockCheckBox.UseVisualStyleBackColor = true;
            this.selectSameBlockCheckBox.CheckedChanged += new System.EventHandler(this.SelectSameBlockCheckBox_CheckedChanged);
            // 
            // overwriteNumberingCheckBox
            // 
            resources.ApplyResources(this.overwriteNumberingCheckBox, "overwriteNumberingCheckBox");
            this.overwriteNumberingCheckBox.Name = "overwriteNumberingCheckBox";
            this.overwriteNumberingCheckBox.UseVisualStyleBackColor = true;
            this.overwriteNumberingCheckBox.CheckedChanged += new System.EventHandler(this.OverwriteNumberingCheckBox_CheckedChanged);
            // 
            // useSameNumberForDuplicateCheckBox
            // 
            resources.ApplyResources(this.useSameNumberForDuplicateCheckBox, "useSameNumberForDuplicateCheckBox");
            this.useSameNumberForDuplicateCheckBox.Name = "useSameNumberForDuplicateCheckBox";
            this.useSameNumberForDuplicateCheckBox.UseVisualStyleBackColor = true;
            this.useSameNumberForDuplicateCheckBox.CheckedChanged += new System.EventHandler(this.UseSameNumberForDuplicateCheckBox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // flatButtonCountDown
            // 
            resources.ApplyResources(this.flatButtonCountDown, "flatButtonCountDown");
            this.flatButtonCountDown.FlatStyle = false;
            this.flatButtonCountDown.Name = "flatButtonCountDown";
            this.flatButtonCountDown.ButtonClick += new System.EventHandler(this.FlatButtonCountDown_ButtonClick);
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
            // 
            // numberValueBox
            // 
            resources.ApplyResources(this.numberValueBox, "numberValueBox");
            this.numberValueBox.Name = "numberValueBox";
            this.numberValueBox.UpDownMinimum = 1;
            this.numberValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.numberValueBox.ValueEditEnd += new System.EventHandler(this.NumberValueBox_ValueEditEnd);
            this.numberValueBox.ValueChanged += new System.EventHandler(this.NumberValueBox_ValueChanged);
            // 
            // incrementButton
            // 
            resources.ApplyResources(this.incrementButton, "incrementButton");
            this.incrementButton.FlatStyle = false;
            this.incrementButton.Name = "incrementButton";
            this.incrementButton.ButtonClick += new System.EventHandler(this.IncrementButton_ButtonClick);
            // 
            // nameValueBox
            // 
            resources.ApplyResources(this.nameValueBox, "nameValueBox");
            this.nameValueBox.Name = "nameValueBox";
            this.nameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.deleteRadioButton);
            this.panelMain.Controls.Add(this.numberingRadioButton);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // deleteRadioButton
            // 
            resources.ApplyResources(this.deleteRadioButton, "deleteRadioButton");
            this.deleteRadioButton.Name = "deleteRadioButton";
            this.deleteRadioButton.UseVisualStyleBackColor = true;
            this.deleteRadioButton.CheckedChanged += new System.EventHandler(this.Mode_CheckedChanged);
            // 
            // numberingRadioButton
            // 
            this.numberingRadioButton.Checked = true;
            resources.ApplyResources(this.numberingRadioButton, "numberingRadioButton");
            this.numberingRadioButton.Name = "numberingRadioButton";
            this.numberingRadioButton.TabStop = true;
            this.numberingRadioButton.UseVisualStyleBackColor = true;
            this.numberingRadioButton.CheckedChanged += new System.EventHandler(this.Mode_CheckedChanged);
            // 
            // NumberingContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.flatButtonCountDown);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.numberValueBox);
            this.Controls.Add(this.incrementButton);
            this.Controls.Add(this.nameValueBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.selectSameBlockCheckBox);
            this.Controls.Add(this.overwriteNumberingCheckBox);
            this.Controls.Add(this.useSameNumberForDuplicateCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.enabledEntityTypeButton);
            this.Controls.Add(this.selectSystemRadioButton);
            this.Controls.Add(this.selectRangeRadioButton);
            this.Controls.Add(this.selectOneRadioButton);
            this.Controls.Add(this.individualRadioButton);
            this.Controls.Add(this.fabricateRadioButton);
            this.Controls.Add(this.unitRadioButton);
            this.Name = "NumberingContextPanel";
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public event EventHandler TargetEntityTreeButtonClick;
		protected void raise_TargetEntityTreeButtonClick(object value0, EventArgs value1)
		{
			// The delegate is copied to a local first so that a handler removed between the null
			// check and the call cannot leave a null invocation.
			EventHandler handler0 = this.TargetEntityTreeButtonClick;
			if (handler0 != null)
			{
				((EventHandler)handler0)(value0, value1);
			}
		}


		public void InitParam()
		{
			// While this flag is true, every change handler below returns without writing to the
			// panels; setting the controls here would otherwise push the same values straight
			// back.
			this.isInitialize = true;

			NumberingCreateClassificationPanel createClassificationPanel = this.classificationPanel;
			NumberingCreateEditModePanel editModePanel = this.editModePanel;
			NumberingCreateNumberPanel numberPanel = this.numberPanel;
			// All three panels are needed; if any is null, nothing is loaded, but the flag is
			// still cleared at the end.
			if (createClassificationPanel != null && editModePanel != null && numberPanel != null)
			{
				// 番号付けモード
				this.IsNumeringMode = createClassificationPanel.IsNumeringMode;

				// 分類
				this.Classification = this.classificationPanel.Classification;

				// 編集モード
				this.SelectMode = editModePanel.SelectMode;
				// 選択内容を上書きにより、再設定する
				this.IsOverWriteChecked = editModePanel.IsOverWriteChecked;
				// 複数ブロック取得
				this.IsSelectSameBlockChecked = editModePanel.IsSelectSameBlockChecked;
				// 重複する要素に同じ番号を使用する
				this.IsUseSameNumberForDuplicateChecked = editModePanel.IsUseSameNumberForDuplicateChecked;

				// 番号名
				this.NumberingName = numberPanel.NumberingName;
				// 数字
				this.NumberingNumber = numberPanel.NumberingNumber;
				// 使用した連番リストを追加する
				NumberingCreateNumberPanel panel = numberPanel;
				// This appends to the existing drop-down items without clearing them, unlike
				// SetNumberingNameList, which clears the list first.
				this.nameValueBox.Items.AddRange(panel.NamesList);

				// Enabled states depend on the mode, classification and select mode just set, so
				// they are recomputed only after those values are in place.
				this.UpdateControl();
			}
			this.isInitialize = false;
		}

		public void UpdateControl()
		{
			// In delete mode every numbering control is disabled together. The classification
			// radios and the mode radios stay enabled so that the user can switch back.
			bool enable = this.IsNumeringMode;
			this.selectOneRadioButton.Enabled = enable;
			this.selectRangeRadioButton.Enabled = enable;
			this.selectSystemRadioButton.Enabled = enable;
			this.enabledEntityTypeButton.Enabled = enable;
			this.overwriteNumberingCheckBox.Enabled = enable;
			this.selectSameBlockCheckBox.Enabled = enable;
			this.useSameNumberForDuplicateCheckBox.Enabled = enable;
			this.nameValueBox.Enabled = enable;
			this.incrementButton.Enabled = enable;
			this.flatButtonCountDown.Enabled = enable;
			this.numberValueBox.Enabled = enable;
			this.plusButton.Enabled = enable;
			this.minusButton.Enabled = enable;

			if (enable == true)
			{
				// Individual disables both option checkboxes. Unit disables only the
				// duplicate-number box. Fabricate, and also Unknown through the final else,
				// enables it.
				if (this.Classification == NumberingClassification.Individual)
				{
					// 個別
					this.EnabledUseSameNumberForDuplicateCheckBox = false;
					this.EnabledSelectSameBlockCheckBox = false;
				}
				else if (this.Classification == NumberingClassification.Unit)
				{
					// ユニット
					this.EnabledUseSameNumberForDuplicateCheckBox = false;
					// For Unit and Fabricate, the same-block box is enabled unless the select mode
					// is System. For example, Unit with Range gives a disabled duplicate box and
					// an enabled same-block box.
					if (this.SelectMode == NumberingCreateEditModePanel.SelectModeType.System)
					{
						// システム図面の選択
						this.EnabledSelectSameBlockCheckBox = false;
					}
					else
					{
						//システム図面の選択以外
						this.EnabledSelectSameBlockCheckBox = true;
					}
				}
				else
				{
					// 製作
					this.EnabledUseSameNumberForDuplicateCheckBox = true;
					if (this.SelectMode == NumberingCreateEditModePanel.SelectModeType.System)
					{
						// システム図面の選択
						this.EnabledSelectSameBlockCheckBox = false;
					}
					else
					{
						//システム図面の選択以外
						this.EnabledSelectSameBlockCheckBox = true;
					}
				}
			}
		}

		/// <summary>
		/// 識別の種類
		/// </summary>
		public NumberingClassification Classification
		{
			get
			{
				// For rectangular duct the classification radios are hidden, so Fabricate is
				// reported whatever their checked state is.
				if (this.commandKind == NumberingKind.RectDuct)
				{
					return NumberingClassification.Fabricate;
				}
				else
				{
					if (this.unitRadioButton.Checked == true)
					{
						return NumberingClassification.Unit;
					}
					else if (this.fabricateRadioButton.Checked == true)
					{
						return NumberingClassification.Fabricate;
					}
					else if (this.individualRadioButton.Checked == true)
					{
						return NumberingClassification.Individual;
					}
					else
					{
						// Unknown is returned when no radio is checked, which happens after the
						// setter receives a value it has no case for.
						return NumberingClassification.Unknown;
					}
				}
			}
			set
			{
				// The setter does nothing for rectangular duct, matching the getter, which ignores
				// the radios there.
				if (this.commandKind != NumberingKind.RectDuct)
				{
					// All three radios are cleared before one is set, so at most one ends up
					// checked. Outside initialization, each of these changes raises
					// Classification_CheckedChanged.
					this.unitRadioButton.Checked = false;
					this.fabricateRadioButton.Checked = false;
					this.individualRadioButton.Checked = false;
					switch (value)
					{
						case NumberingClassification.Individual:
							this.individualRadioButton.Checked = true;
							break;
						case NumberingClassification.Fabricate:
							this.fabricateRadioButton.Checked = true;
							break;
						case NumberingClassification.Unit:
							this.unitRadioButton.Checked = true;
							break;
					}
				}
			}
		}

		/// <summary>
		/// 番号付けモードをチェックする
		/// </summary>
		public bool IsNumeringMode
		{
			get
			{
				bool isChecked = this.numberingRadioButton.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				bool isNumbering = value;
				this.numberingRadioButton.Checked = (true && isNumbering);
				// The delete radio always gets the opposite of the numbering radio: passing true
				// checks numbering and unchecks delete, and passing false does the reverse.
				byte isDeleteMode = (byte)((!isNumbering) ? 1 : 0);
				this.deleteRadioButton.Checked = (isDeleteMode != 0);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 選択モード
		/// </summary>
		public NumberingCreateEditModePanel.SelectModeType SelectMode
		{
			get
			{
				if (this.selectOneRadioButton.Checked == true)
				{
					return NumberingCreateEditModePanel.SelectModeType.One;
				}
				else if (this.selectRangeRadioButton.Checked == true)
				{
					return NumberingCreateEditModePanel.SelectModeType.Range;
				}
				else if (this.selectSystemRadioButton.Checked == true)
				{
					return NumberingCreateEditModePanel.SelectModeType.System;
				}
				else
				{
					return NumberingCreateEditModePanel.SelectModeType.Unknown;
				}
			}
			set
			{
				// As with Classification, the three radios are cleared first. Unknown leaves none
				// of them checked, and the getter then reports Unknown.
				this.selectOneRadioButton.Checked = false;
				this.selectRangeRadioButton.Checked = false;
				this.selectSystemRadioButton.Checked = false;
				switch (value)
				{
					case NumberingCreateEditModePanel.SelectModeType.One:
						this.selectOneRadioButton.Checked = true;
						break;
					case NumberingCreateEditModePanel.SelectModeType.Range:
						this.selectRangeRadioButton.Checked = true;
						break;
					case NumberingCreateEditModePanel.SelectModeType.System:
						this.selectSystemRadioButton.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// 選択内容を上書きにより、再設定する
		/// </summary>
		public bool EnabledOverWriteCheckBox
		{
			get
			{
				bool enable = this.overwriteNumberingCheckBox.Enabled;
				GC.KeepAlive(this);
				return enable;
			}
			set
			{
				this.overwriteNumberingCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 複数ブロック取得
		/// </summary>
		public bool EnabledSelectSameBlockCheckBox
		{
			get
			{
				int isEnabled;
				// This returns false only when the box is both disabled and visible. When it is
				// hidden, as for rectangular duct, the result is true even though the box is
				// disabled.
				if (this.selectSameBlockCheckBox.Enabled == false && this.selectSameBlockCheckBox.Visible == true)
				{
					isEnabled = 0;
				}
				else
				{
					isEnabled = 1;
				}
				GC.KeepAlive(this);
				return ((byte)isEnabled != 0);
			}
			set
			{
				this.selectSameBlockCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 重複する要素に同じ番号を使用する
		/// </summary>
		public bool EnabledUseSameNumberForDuplicateCheckBox
		{
			get
			{
				bool enable = this.useSameNumberForDuplicateCheckBox.Enabled;
				GC.KeepAlive(this);
				return enable;
			}
			set
			{
				this.useSameNumberForDuplicateCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledTargetEntityButton
		{
			get
			{
				bool enable = this.enabledEntityTypeButton.Enabled;
				GC.KeepAlive(this);
				return enable;
			}
			set
			{
				this.enabledEntityTypeButton.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 選択内容を上書きにより、再設定する
		/// </summary>
		public bool IsOverWriteChecked
		{
			get
			{
				bool isChecked = this.overwriteNumberingCheckBox.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				this.overwriteNumberingCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 複数ブロック取得
		/// </summary>
		public bool IsSelectSameBlockChecked
		{
			get
			{
				bool isChecked = this.selectSameBlockCheckBox.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				this.selectSameBlockCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 同じ番号を使用する
		/// </summary>
		public bool IsUseSameNumberForDuplicateChecked
		{
			get
			{
				bool isChecked = this.useSameNumberForDuplicateCheckBox.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				this.useSameNumberForDuplicateCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// 番号名
		/// </summary>
		public string NumberingName
		{
			get
			{
				string value = this.nameValueBox.Value;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.nameValueBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 番号
		/// </summary>
		public int NumberingNumber
		{
			get
			{
				int value = this.numberValueBox.ValueInteger;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.numberValueBox.ValueInteger = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 番号付けの変移リストを設定する
		/// </summary>
		/// <param name="names">番号名のリスト</param>
		public void SetNumberingNameList(List<string> names)
		{
			// The old items are cleared before the new names are added, so the list is replaced
			// rather than extended. A null list throws at ToArray.
			this.nameValueBox.Items.Clear();
			this.nameValueBox.Items.AddRange(names.ToArray());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 用途でイメージキーを設定する
		/// </summary>
		/// <param name="commandKind">NumberingKind</param>
		private void SetContorolImageKey(NumberingKind commandKind)
		{
			// コマンドオプション
			if (commandKind == NumberingKind.Pipe)
			{
				// 配管専用
				this.selectSameBlockCheckBox.Visible = true;
				this.unitRadioButton.Visible = true;
				this.unitRadioButton.Text = "ユニット";

				// Pipe uses pipe-specific image keys and labels the third radio "ユニット"; the final
				// else branch uses spiral-duct keys and the label "プレハブ".
				this.individualRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Individual";
				this.fabricateRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Fabricate";
				this.unitRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.Pipe.Unit";
			}
			else if (commandKind == NumberingKind.RectDuct)
			{
				// 角ダクト専用
				this.selectSameBlockCheckBox.Visible = false;
				// For rectangular duct the classification radios and the same-block box are
				// hidden, and the remaining controls are moved up to close the gaps they leave.
				this.individualRadioButton.Visible = false;
				this.fabricateRadioButton.Visible = false;
				this.unitRadioButton.Visible = false;
				// 区分関連は非表示
				int hi = 0;
				// The controls above the same-block box move up by one checkbox height. Those
				// below it move up by two heights (hi), because the same-block row is also gone.
				// For example, with a height of 20, label1 rises 20 and nameValueBox rises 40.
				int diffHeight = this.selectSameBlockCheckBox.Size.Height;
				// 位置変更
				this.label1.Location = new System.Drawing.Point(this.label1.Location.X, this.label1.Location.Y - diffHeight);
				this.selectOneRadioButton.Location = new System.Drawing.Point(this.selectOneRadioButton.Location.X, this.selectOneRadioButton.Location.Y - diffHeight);
				this.selectRangeRadioButton.Location = new System.Drawing.Point(this.selectRangeRadioButton.Location.X, this.selectRangeRadioButton.Location.Y - diffHeight);
				this.selectSystemRadioButton.Location = new System.Drawing.Point(this.selectSystemRadioButton.Location.X, this.selectSystemRadioButton.Location.Y - diffHeight);
				this.enabledEntityTypeButton.Location = new System.Drawing.Point(this.enabledEntityTypeButton.Location.X, this.enabledEntityTypeButton.Location.Y - diffHeight);

				this.overwriteNumberingCheckBox.Location = new System.Drawing.Point(this.overwriteNumberingCheckBox.Location.X, this.overwriteNumberingCheckBox.Location.Y - diffHeight);
				hi = this.selectSameBlockCheckBox.Size.Height + diffHeight;
				this.useSameNumberForDuplicateCheckBox.Location = new System.Drawing.Point(this.useSameNumberForDuplicateCheckBox.Location.X, this.useSameNumberForDuplicateCheckBox.Location.Y - hi);
				this.label2.Location = new System.Drawing.Point(this.label2.Location.X, this.label2.Location.Y - hi);
				this.nameValueBox.Location = new System.Drawing.Point(this.nameValueBox.Location.X, this.nameValueBox.Location.Y - hi);
				this.incrementButton.Location = new System.Drawing.Point(this.incrementButton.Location.X, this.incrementButton.Location.Y - hi);
				this.flatButtonCountDown.Location = new System.Drawing.Point(this.flatButtonCountDown.Location.X, this.flatButtonCountDown.Location.Y - hi);
				this.numberValueBox.Location = new System.Drawing.Point(this.numberValueBox.Location.X, this.numberValueBox.Location.Y - hi);
				this.plusButton.Location = new System.Drawing.Point(this.plusButton.Location.X, this.plusButton.Location.Y - hi);
				this.minusButton.Location = new System.Drawing.Point(this.minusButton.Location.X, this.minusButton.Location.Y - hi);

				// The panel itself is shortened by one checkbox height only.
				this.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - diffHeight);
			}
			else
			{
				// スパイラルダクト
				this.selectSameBlockCheckBox.Visible = true;
				// Every kind other than Pipe and RectDuct takes this branch.
				this.unitRadioButton.Visible = true;
				this.unitRadioButton.Text = "プレハブ";

				this.individualRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Individual";
				this.fabricateRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Fabricate";
				this.unitRadioButton.ButtonImageKey = "Cmd.Fabricate.Numbering.Create.SpiralDuct.Prefab";
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both mode radios share this handler, so one switch can run it twice, once for the radio
		/// being unchecked and once for the one being checked; each run pushes the current state.
		/// </summary>
		private void Mode_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				this.UpdateControl();

				// The numbering or delete mode lives on the classification panel, not the
				// edit-mode panel.
				this.classificationPanel.IsNumeringMode = this.IsNumeringMode;

				GC.KeepAlive(this);
			}
		}

		private void Classification_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				this.UpdateControl();
				this.isSkipNumberChanged = true;

				// The value pushed is the computed Classification, so for rectangular duct it is
				// always Fabricate.
				this.classificationPanel.Classification = this.Classification;

				this.isSkipNumberChanged = false;
			}
		}

		/// <summary>
		/// The click is forwarded with its original sender and arguments, so the host sees the
		/// button as the source.
		/// </summary>
		private void EnabledEntityTypeButton_ButtonClick(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// イベント実行
				this.raise_TargetEntityTreeButtonClick(sender, e);
			}
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// Enabled states are updated before the select mode is written back, because a
				// change to or from System toggles the same-block box.
				this.UpdateControl();
				this.isSkipNumberChanged = true;
				// 選択モード変更
				this.editModePanel.SelectMode = this.SelectMode;

				this.isSkipNumberChanged = false;
			}
		}

		/// <summary>
		/// Each checkbox handler writes only its own flag to the edit-mode panel.
		/// </summary>
		private void OverwriteNumberingCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// 選択内容を上書きにより、再設定する
				this.editModePanel.IsOverWriteChecked = this.IsOverWriteChecked;

				GC.KeepAlive(this);
			}
		}

		private void SelectSameBlockCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// 複数ブロック取得
				this.editModePanel.IsSelectSameBlockChecked = this.IsSelectSameBlockChecked;

				GC.KeepAlive(this);
			}
		}

		private void UseSameNumberForDuplicateCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// 重複する要素に同じ番号を使用する
				this.editModePanel.IsUseSameNumberForDuplicateChecked = this.IsUseSameNumberForDuplicateChecked;

				GC.KeepAlive(this);
			}
		}

		private void IncrementButton_ButtonClick(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// The name is replaced by its count-up form and then sent to the number panel
				// explicitly, instead of relying on the value box's change event.
				NumberingName = ValleLia.Math.StringConvert.GetCountupText(this.nameValueBox.Value);
				this.numberPanel.NumberingName = this.NumberingName;

				GC.KeepAlive(this);
			}
		}

		private void FlatButtonCountDown_ButtonClick(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// This mirrors the increment button, using the count-down form of the current
				// name.
				NumberingName = ValleLia.Math.StringConvert.GetCountDownText(this.nameValueBox.Value);
				this.numberPanel.NumberingName = this.NumberingName;

				GC.KeepAlive(this);
			}
		}

		private void PlusButton_ButtonClick(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// There is no upper bound here; the new value is read back from the value box
				// before it is sent to the panel.
				NumberingNumber++;
				this.numberPanel.NumberingNumber = this.NumberingNumber;

				GC.KeepAlive(this);
			}
		}

		private void MinusButton_ButtonClick(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// The number is decremented but never goes below 1. For example, 5 becomes 4, and
				// 1 becomes 0, which is clamped back to 1.
				int number = this.NumberingNumber - 1;
				if (number <= 0)
				{
					number = 1;
				}
				this.NumberingNumber = number;
				this.numberPanel.NumberingNumber = this.NumberingNumber;

				GC.KeepAlive(this);
			}
		}

		private void NameValueBox_ValueChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				this.numberPanel.NumberingName = this.NumberingName;

				GC.KeepAlive(this);
			}
		}

		private void NumberValueBox_ValueChanged(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				this.numberPanel.NumberingNumber = this.NumberingNumber;

				GC.KeepAlive(this);
			}
		}

		private void NumberValueBox_ValueEditEnd(object sender, EventArgs e)
		{
			// 初期化中でなければ実行する処理
			if (this.isInitialize == false)
			{
				// The value is converted to a string and parsed back, and a result of 0 is
				// replaced with 1. Other values, including negatives, are kept: 0 becomes 1 and 7
				// stays 7.
				int editedNumber = ValleLia.Math.StringConvert.ToInt32(this.NumberingNumber.ToString());
				this.NumberingNumber = ((editedNumber != 0) ? editedNumber : 1);
				this.numberPanel.NumberingNumber = this.NumberingNumber;

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// This attribute lets the method's exception handling also see corrupted-state exceptions
		/// on the .NET Framework.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				// The finally block runs base.Dispose(true) even if releasing the components
				// throws. The return stops execution from also reaching base.Dispose(false).
				try
				{
					this.DisposeComponents();
					return;
				}
				finally
				{
     				base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		ValleLia.Forms.Controls.FlatRadioButton individualRadioButton;
		ValleLia.Forms.Controls.FlatRadioButton fabricateRadioButton;
		ValleLia.Forms.Controls.FlatRadioButton unitRadioButton;
		System.Windows.Forms.RadioButton selectSystemRadioButton;
		System.Windows.Forms.RadioButton selectRangeRadioButton;
		System.Windows.Forms.RadioButton selectOneRadioButton;
		ValleLia.Forms.Controls.FlatButton enabledEntityTypeButton;
		System.Windows.Forms.Label label1;
		System.Windows.Forms.CheckBox selectSameBlockCheckBox;
		System.Windows.Forms.CheckBox overwriteNumberingCheckBox;
		System.Windows.Forms.CheckBox useSameNumberForDuplicateCheckBox;
		System.Windows.Forms.Label label2;
		ValleLia.Forms.Controls.FlatButton flatButtonCountDown;
		ValleLia.Forms.Controls.FlatButton minusButton;
		ValleLia.Forms.Controls.FlatButton plusButton;
		ValleLia.Forms.Controls.ValueBox numberValueBox;
		ValleLia.Forms.Controls.FlatButton incrementButton;
		ValleLia.Forms.Controls.ValueBox nameValueBox;
		System.Windows.Forms.Panel panelMain;
		System.Windows.Forms.RadioButton deleteRadioButton;
		System.Windows.Forms.RadioButton numberingRadioButton;
		private System.ComponentModel.Container components;

		/// <summary>
		/// This is fixed at construction and decides both the layout and whether the classification
		/// radios are used at all.
		/// </summary>
		private NumberingKind commandKind;
		/// <summary>
		/// These three panels are the state this control mirrors: InitParam reads from them, and
		/// the handlers write back to them.
		/// </summary>
		private NumberingCreateClassificationPanel classificationPanel;
		private NumberingCreateEditModePanel editModePanel;
		private NumberingCreateNumberPanel numberPanel;
		/// <summary>
		/// This is true only while InitParam runs; every handler checks it before writing to a
		/// panel.
		/// </summary>
		private bool isInitialize;
		private bool isSkipNumberChanged;
	}
}
