/*
 * Lets the user pick a drawing identification name and number, and suggests the next free number
 * from a Systematics collection. SetComboBox fills the name list from that collection: with entry
 * names normally, or with unit names in unit mode. UpdateNumber then reads the list and the
 * selection to set the number, so it must run after SetComboBox. Pipe and spiral duct settings are
 * loaded and saved through Parameters under separate keys. The list button edits a clone of the
 * collection and only reports the result through UpdateSystematics. This panel keeps its own
 * collection until SetSystematics is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// パイプ作図＆スパイラルダクト作図の設定パネル
	/// </summary>
	public partial class FabricateNumberingPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// 作図識別名更新イベントデリゲードメソッド
		/// </summary>
		public delegate void UpdateSystematicsEventHandler(Systematics systematics);

		// 作図識別名更新イベントデリゲード
		public event UpdateSystematicsEventHandler UpdateSystematics;
		/// <summary>
		/// The handler is copied to a local first, so a subscriber removing itself between the null
		/// check and the call cannot cause a null invocation.
		/// </summary>
		protected void raise_UpdateSystematics(Systematics value0)
		{
			UpdateSystematicsEventHandler eventHandlerCopy = UpdateSystematics;
			if (eventHandlerCopy != null)
			{
				eventHandlerCopy(value0);
			}
		}
		//----------------------------------------------------------------

		private Systematics systematics;                         // 管種別識別名ファイルの情報
		/// <summary>
		/// Holds the last name for which the number was worked out. ValueChanged compares against
		/// it so that setting the same name again does not overwrite a number the user edited.
		/// </summary>
		private string comboTextBak;			        // コンボボックス変更中にテキストを取得するための退避場所
		private bool unitMode = false;                      // ユニット作図モード
		private bool isPipe = false;					    // true:パイプ false:スパイラルダクト

		/// <summary>
		/// isPipeFabricate decides three things: whether the divide-point and valve checkboxes are
		/// shown, and which Parameters keys AcquireParameters and UpdateParameters use.
		/// </summary>
		public FabricateNumberingPanel(Systematics systematics, bool isPipeFabricate)
		{
			try
			{
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				this.Text = "作図設定";

				this.systematics = systematics;
				this.checkBoxSelectDividePoint.Visible = isPipeFabricate;
				this.isPipe = isPipeFabricate;
				this.checkBoxValve.Visible = isPipeFabricate;		// パイプ作図の場合は、「継手の番号を付ける」を表示する
				SetComboBox();      // コンボボックスの設定
			}
			catch
			{
				// The caller gets no instance when the constructor throws, so the controls created
				// by InitializeComponent are released here before rethrowing.
				Dispose(); // コンストラクタがエラーを発生させたらDispose()を呼び出す。
				throw;
			}
		}

		/// <summary>
		/// 識別名
		/// </summary>
		public string SystematicName
		{
			get
			{
				if (unitMode)
				{
					// In unit mode the name combines unit and number. For example, unit "U" with
					// number text "3" gives "U-3".
					return comboBoxWithHeadlineName.Value + "-" + numericUpDownNumber.Text;	// ユニット名のときは Mode的には識別名＋番号の組み合わせで設定＆取得する
				}
				else
				{
					return comboBoxWithHeadlineName.Value;
				}
			}
			set 
			{
				comboBoxWithHeadlineName.Value = value;
			}
		}

		/// <summary>
		/// 識別番号
		/// </summary>
		public short SystematicNumber
		{
			get
			{
				if (unitMode)
				{
					// In unit mode the number is not read from the box. It looks for an entry
					// whose Name equals the combined "unit-number" name and returns its MaxNo + 1,
					// cast to short. It returns 1 when the name is empty or nothing matches.
					string name = this.SystematicName;					// ユニット名
					if (!string.IsNullOrEmpty(name))
					{
						foreach (Systematic sys in systematics.SystematicsDic.Values)
						{
							if (sys.Name == name)
							{
								return (short)(sys.MaxNo + 1);	// それまでの最大値＋１を戻す
							}
						}
					}
					return 1;
				}
				// Outside unit mode the number box text is converted with StringConvert.ToInt16.
				return StringConvert.ToInt16(this.numericUpDownNumber.Text);
			}
			set
			{
				this.numericUpDownNumber.Text = value.ToString();
			}
		}

		/// <summary>
		/// 識別名
		/// </summary>
		public string SystematicNameText
		{
			get { return comboBoxWithHeadlineName.Value; }
			set { comboBoxWithHeadlineName.Value = value; }
		}

		/// <summary>
		/// 識別番号
		/// </summary>
		public string SystematicNumberText
		{
			get { return numericUpDownNumber.Text; }
			set { numericUpDownNumber.Text = value; }
		}

		/// <summary>
		/// 番号付きコメント
		/// </summary>
		public bool WriteNumber
		{
			get 
			{
				// Always returns false, and the setter ignores its value.
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// オーバーラップ
		/// </summary>
		public bool Overlap
		{
			get 
			{ 
				return checkBoxOverlap.Checked; 
			}
			set
			{
				checkBoxOverlap.Checked = value;
			}
		}

		/// <summary>
		/// ユニットモード
		/// </summary>
		public bool UnitMode
		{
			get
			{
				return unitMode;
			}
			set 
			{
				// The order matters here: the list is refilled with unit or entry names first, the
				// number is then worked out from that list, and finally the valve checkbox is
				// disabled or enabled for the new mode.
				this.unitMode = value;
				SetComboBox();
				UpdateNumber();
				SetEnabledForCheckBoxValve();
			}
		}

		/// <summary>
		/// 重複ラインを上書きする
		/// </summary>
		public bool OverWrite
		{
			get
			{
				return checkBoxOverWrite.Checked;
			}
			set
			{
				checkBoxOverWrite.Checked = value;
			}
		}

		/// <summary>
		/// 作図分割点を指定する
		/// </summary>
		public bool SelectDividePoint
		{
			get
			{
				return checkBoxSelectDividePoint.Checked;
			}
			set
			{
				checkBoxSelectDividePoint.Checked = value;
			}
		}

		public bool SelectDividePointEnabled
		{
			get
			{
				return this.checkBoxSelectDividePoint.Enabled;
			}
			set 
			{
				this.checkBoxSelectDividePoint.Enabled = value;
			}
		}

		public bool OverlapEnabled
		{
			get
			{
				return this.checkBoxOverlap.Enabled;
			}
			set 
			{
				this.checkBoxOverlap.Enabled = value;
			}
		}

		// 継手の番号を付けるチェックボックスを取得する
		public bool CheckBoxValve
		{
			get
			{
				return this.checkBoxValve.Checked;
			}
			set 
			{
				if (this.checkBoxValve.Checked != value)
				{
					this.checkBoxValve.Checked = value;
				}
			}
		}

		/// <summary>
		/// 作図識別クラス
		/// </summary>
		public Systematics SystematicsData
		{
			get 
			{
				return this.systematics;
			}
		}

		/// <summary>
		/// 識別番号を更新する
		/// </summary>
		protected void UpdateNumber()
		{
			if (this.unitMode)
			{
				// In unit mode "1" is the fallback, used when no entry has this unit name.
				numericUpDownNumber.Text = "1";							// 番号は常に１、ユニット名のときはユニット№が変わる。

				List<int> intList = new List<int>();
				string name = this.comboBoxWithHeadlineName.Value;		// ユニット名
				if (!string.IsNullOrEmpty(name))
				{
					foreach (Systematic sys in systematics.SystematicsDic.Values)
					{
						if (sys.UnitName == name)
						{
							int i = sys.UnitNo;
							if (!intList.Contains(i))
							{
								intList.Add(i);
							}
						}
					}
				}

				if (intList.Count > 0)
				{
					// After sorting, the last element is the largest unit number. For example,
					// unit numbers {1, 2, 5} give 6. Duplicates were already skipped when the list
					// was built.
					intList.Sort();
					int max = intList[intList.Count - 1] + 1;
					this.numericUpDownNumber.Text = max.ToString();
				}
			}
			else
			{
				// This path uses the text of the selected list item, not the combo's Value, so a
				// typed name that is not in the list falls through to "1".
				if (this.comboBoxWithHeadlineName.SelectedIndex >= 0
					&& this.systematics != null)
				{
					Systematic s = null;
					string selectedName = comboBoxWithHeadlineName.Items[comboBoxWithHeadlineName.SelectedIndex].ToString();
					foreach (Systematic sys in this.systematics.SystematicsDic.Values)
					{
						if (sys.Name == selectedName)
						{
							s = sys;
							break;
						}
					}

					if (s != null)
					{
						// The first entry with a matching Name supplies the number. For example,
						// MaxNo 4 suggests "5".
						int i = s.MaxNo + 1;
						this.numericUpDownNumber.Text = i.ToString();
					}
					else
					{
						this.numericUpDownNumber.Text = "1";
					}
				}
				else
				{
					numericUpDownNumber.Text = "1";
				}
			}
		}

		/// <summary>
		/// MTOを上書きするか
		/// </summary>
		public bool IsOverlap()
		{
			// A checked but disabled overlap box counts as off.
			return this.Overlap && this.OverlapEnabled;
		}

		/// <summary>
		/// 弁の番号を付けるか
		/// </summary>
		public bool IsValveJointNumbering()
		{
			// Valve numbering needs all three conditions: the box is checked, the box is enabled,
			// and the panel is not in unit mode.
			return this.CheckBoxValve && this.checkBoxValve.Enabled && !this.UnitMode;
		}

		#region ICommandChildPanel メンバ

		/// <summary>
		/// パネルからパラメータを取得する
		/// </summary>
		public virtual void AcquireParameters()
		{
			if (this.isPipe)
			{
				// Pipe settings default to name "A", overlap on, overwrite off, divide point off
				// and valve numbering off.
				this.comboBoxWithHeadlineName.Value = Parameters.GetString("CmdPanel.Drawing.FabricateNumberingPanel.SystematicName", "A");
				this.Overlap = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.Overlap", true);
				this.OverWrite = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.OverWrite", false);
				this.SelectDividePoint = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.SelectDividePoint", false);
				this.checkBoxValve.Checked = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.CheckBoxValve", false);
			}
			else
			{
				// Spiral duct uses its own keys, with overlap off by default. It has no
				// divide-point or valve settings, because those boxes are hidden for it.
				this.comboBoxWithHeadlineName.Value = Parameters.GetString("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SystematicName", "A");
				this.Overlap = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.Overlap", false);
				this.OverWrite = Parameters.GetBoolean("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.OverWrite", false);
			}
			// The number is recomputed explicitly after the name is restored, then valve
			// enablement follows the overlap value that was just loaded.
			UpdateNumber();
			this.SetEnabledForCheckBoxValve();
		}

		/// <summary>
		/// パラメータをパネルへ反映する
		/// </summary>
		public virtual void UpdateParameters()
		{
			if (this.isPipe)
			{
				// Writes the same keys AcquireParameters reads for the current mode, so each mode
				// keeps its own saved values.
				Parameters.set_String("CmdPanel.Drawing.FabricateNumberingPanel.SystematicName", this.comboBoxWithHeadlineName.Value);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.Overlap", this.Overlap);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.OverWrite", this.OverWrite);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.SelectDividePoint", this.SelectDividePoint);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.CheckBoxValve", this.checkBoxValve.Checked);
			}
			else
			{
				Parameters.set_String("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.SystematicName", this.comboBoxWithHeadlineName.Value);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.Overlap", this.Overlap);
				Parameters.set_Boolean("CmdPanel.Drawing.FabricateNumberingPanel.SpiralDuct.OverWrite", this.OverWrite);
			}
		}
		#endregion

		/// <summary>
		/// 選択されている番号値をインクリメントする
		/// </summary>
		public void Increment()
		{
			// Steps the number box up through the ValueBox's own up button.
			numericUpDownNumber.UpButton();
		}

		/// <summary>
		/// 作図識別の取得結果が変更される場合のイベント
		/// </summary>
		public void SystematicsUpdate()
		{
			SetComboBox();
		}

		/// <summary>
		/// Takes the systems and fills the controls from them (the plain numbering command's form).
		/// </summary>
		public void SetSystematics(Systematics sms)
		{
			// Same as calling the two-argument form with control updates on.
			this.SetSystematics(sms, true);
		}

		/// <summary>
		/// 作図識別情報を設定する
		/// </summary>
		/// <param name="sms"></param>
		public void SetSystematics(Systematics sms, bool isUpdateControl)
		{
			// With isUpdateControl false, only the reference changes. The list and the number keep
			// their old values until SetComboBox and UpdateNumber run.
			this.systematics = sms;
			if (isUpdateControl)
			{
				SetComboBox();
				UpdateNumber();
			}
		}

		/// <summary>
		/// 親コンボボックスを設定する
		/// </summary>
		public void SetComboBox()
		{
			// The current text is saved before clearing, so it can be put back after the refill
			// even when it is no longer among the items.
			string comboText = comboBoxWithHeadlineName.Value;
			comboBoxWithHeadlineName.Items.Clear();

			Systematics sms = this.systematics;
			if (sms != null)
			{
				if (this.unitMode)
				{
					// Several entries can share a unit name, and each name is added only once.
					// Names are likewise deduplicated in the other branch.
					foreach (Systematic sys in sms.SystematicsDic.Values)
					{
						string unitName = sys.UnitName;
						if (!comboBoxWithHeadlineName.Items.Contains(unitName))
						{
							comboBoxWithHeadlineName.Items.Add(unitName);
						}
					}
				}
				else
				{
					foreach (Systematic sys in sms.SystematicsDic.Values)
					{
						string name = sys.Name;
						if (!comboBoxWithHeadlineName.Items.Contains(name))
						{
							comboBoxWithHeadlineName.Items.Add(name);
						}
					}
				}

				comboBoxWithHeadlineName.Value = comboText;
				// Selects the item matching the restored text, because UpdateNumber's non-unit
				// path relies on SelectedIndex.
				for (int i = 0; i < comboBoxWithHeadlineName.Items.Count; i++)
				{
					if (comboBoxWithHeadlineName.Items[i].ToString() == comboBoxWithHeadlineName.Value)
					{
						comboBoxWithHeadlineName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 「継手の番号付け」コントロールの状態を更新する
		/// </summary>
		private void SetEnabledForCheckBoxValve()
		{
			// Uses the same condition as IsOverlap: overlap only disables valve numbering while
			// its box is enabled.
			if (this.unitMode || (checkBoxOverlap.Enabled && checkBoxOverlap.Checked))
			{
				checkBoxValve.Enabled = false;
			}
			else
			{
				checkBoxValve.Enabled = true;
			}

		}

		// 既存識別の一覧を表示する
		private void buttonListUp_Click(object sender, EventArgs e)
		{
			// A clone is handed to the dialog, so edits that are cancelled leave this panel's
			// collection untouched. On OK the edited set is only passed out through the event.
			FabricateNumberingDialog dlg = new FabricateNumberingDialog(this.systematics.Clone());
			dlg.SetName(comboBoxWithHeadlineName.Value);
			// ダイアログを表示する
			if (ModalDialog.Show(dlg, this) == DialogResult.OK)
			{
				raise_UpdateSystematics(dlg.EditedSystematics);
			}
		}

		// コンボボックスの文字列が変更されたら、カウントを1に戻す
		private void ComboBoxWithHeadlineName_ValueChanged(object sender, EventArgs e)
		{
			// A name found in the list gets its next number, and only when the name differs from
			// the last one handled. A name not in the list restarts at "1".
			for (int i = 0; i < comboBoxWithHeadlineName.Items.Count; i++)
			{
				if (comboBoxWithHeadlineName.Items[i].ToString() == comboBoxWithHeadlineName.Value)
				{
					if (comboTextBak != comboBoxWithHeadlineName.Value)
					{
						UpdateNumber();
						comboTextBak = comboBoxWithHeadlineName.Value;
					}
					return;
				}
			}
			numericUpDownNumber.Text = "1";
			comboTextBak = comboBoxWithHeadlineName.Value;
		}

		// プラスボタン
		public void buttonPlus_Click(object sender, EventArgs e)
		{
			// Setting Value here raises ValueChanged, which then recomputes the number for the new
			// name.
			comboBoxWithHeadlineName.Value = StringConvert.GetCountupText(comboBoxWithHeadlineName.Value);
		}

		// オーバーラップチェックボックスの状態を更新する
		private void checkBoxOverlap_CheckedChanged(object sender, EventArgs e)
		{
			// Overlap changes can enable or disable valve numbering, so its state is re-evaluated
			// here.
			SetEnabledForCheckBoxValve();
		}
	}
}
