/*
 * Lets the user pick a duct system name from a drop-down filled from the YSystematicsDuct held in
 * the systematics field, and shows a suggested number for it. SetComboBox rebuilds the list and
 * reselects the typed name. UpdateNumber then sets the number to the selected entry's MaxNo plus
 * one, or to 1 when nothing is selected. AcquireParameters restores the name and the two check
 * states from Parameters and only then refreshes the number, and UpdateParameters writes them back
 * under the same keys. The list button edits the data in a dialog and passes the result out
 * through UpdateSystematics instead of storing it here.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public partial class YFabricateNumberingDuctPanel : UserControl, ICommandChildPanel
	{
		#region Controls

		private YSystematicsDuct systematics;
		/// <summary>
		/// Last name for which the number was recalculated, so that a repeated change event for the
		/// same matched name keeps a number the user has edited.
		/// </summary>
		private string comboTextBak;

		#endregion

		#region EventHandler

		/// <summary>
		/// UpdateSystematics イベントのイベント ハンドルを表します。
		/// </summary>
		/// <param name="sms"></param>
		public delegate void UpdateSystematicsEventHandler ( YSystematicsDuct sms );

		/// <summary>
		/// Raised only when the list dialog closes with OK; this panel's own data stays as it is
		/// until SetSystematics is called.
		/// </summary>
		public event UpdateSystematicsEventHandler UpdateSystematics;

		#endregion

		// コンストラクタ
		public YFabricateNumberingDuctPanel ( YSystematicsDuct systematics )
		{
			//  このメソッドはデザイナで必要です。
			InitializeComponent();
			DpiHelper.SetupDefaultFont ( this );
			this.Text = "作図設定";
			this.systematics = systematics;
			// Fills the list from the given data; the number is computed by UpdateNumber, which
			// AcquireParameters and SetSystematics call.
			this.SetComboBox ();
		}

		#region プロパティ

		/// <summary>
		/// 系統名プロパティ。
		/// </summary>
		public string SystematicName
		{
			get
			{
				string name = this.comboBoxWithHeadlineName.Value;
				return name;
			}
			set
			{
				this.comboBoxWithHeadlineName.Value = value;
			}
		}

		/// <summary>
		/// 系統番号プロパティ。
		/// </summary>
		public short SystematicNumber
		{
			get
			{
				// The designer sets this box to integers with a minimum of 1, and its value is
				// cast to short here.
				short number = (short)this.numericUpDownNumber.ValueInteger;
				return number;
			}
			set
			{
				this.numericUpDownNumber.ValueInteger = value;
			}
		}

		/// <summary>
		/// 系統番号を付番するか否か。
		/// </summary>
		public bool WriteNumber
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// ダクトの重複を許すか否か。
		/// </summary>
		public bool Overlap
		{
			get
			{
				bool overlap = this.checkBoxOverlap.Checked;
				return overlap;
			}
			set
			{
				this.checkBoxOverlap.Checked = value;
			}
		}

		/// <summary>
		/// 上書きするか否か。
		/// </summary>
		public bool OverWrite
		{
			get
			{
				bool overWrite = this.checkBoxOverWrite.Checked;
				return overWrite;
			}
			set
			{
				this.checkBoxOverWrite.Checked = value;
			}
		}

		/// <summary>
		/// 系統データ。
		/// </summary>
		public YSystematicsDuct SystematicsData
		{
			get
			{
				return this.systematics;
			}
		}

		#endregion

		#region

		/// <summary>
		/// コンボボックスの系統名で系統番号を更新。
		/// </summary>
		protected void UpdateNumber()
		{
			// Works from the selected index, not the typed text; with no selection the number
			// restarts at 1.
			if ( this.comboBoxWithHeadlineName.SelectedIndex >= 0 )
			{
				YSystematicDuct SystematicDuct = this.comboBoxWithHeadlineName.Items [ this.comboBoxWithHeadlineName.SelectedIndex ] as YSystematicDuct;
				if ( SystematicDuct != null )
				{
					// Suggests the next number, so an entry whose MaxNo is 4 gives 5.
					this.numericUpDownNumber.Text = ( SystematicDuct.MaxNo + 1 ).ToString ();
				}
				else
				{
					this.numericUpDownNumber.Text = "1";
				}
			}
			else
			{
				this.numericUpDownNumber.Text = "1";
			}
		}

		#endregion

		#region ICommandChildPanel メンバ

		#region パラメータの取得と更新

		public virtual void AcquireParameters ()
		{
			string sectionKey, name;
			name = "";
			// An empty string is the default name when nothing is stored.
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.SystematicName";
			this.comboBoxWithHeadlineName.Value = Parameters.GetString ( sectionKey, name );
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.Overlap";
			this.Overlap = Parameters.GetBoolean ( sectionKey, false );
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.OverWrite";
			this.OverWrite = Parameters.GetBoolean ( sectionKey, false );
			// Runs last so the number follows the restored name; the number itself is never read
			// from Parameters.
			this.UpdateNumber ();
		}

		/// <summary>
		/// Saves under the same three keys that AcquireParameters reads; the system number is not
		/// saved.
		/// </summary>
		public virtual void UpdateParameters ()
		{
			string sectionKey;
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.SystematicName";
			Parameters.set_String ( sectionKey, this.comboBoxWithHeadlineName.Value );
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.Overlap";
			Parameters.set_Boolean ( sectionKey, this.Overlap );
			sectionKey = "CmdPanel.Drawing.FabricateNumberingDuctPanel.OverWrite";
			Parameters.set_Boolean ( sectionKey, this.OverWrite );
		}

		#endregion

		/// <summary>
		/// 系統番号を一つ増やす。
		/// </summary>
		public void Increment()
		{
			this.numericUpDownNumber.UpButton ();
		}

		/// <summary>
		/// 系統のコンボボックスを更新。
		/// </summary>
		public void SystematicsUpdate()
		{
			this.SetComboBox();
		}

		/// <summary>
		/// Replaces the data, rebuilds the list keeping the current name, and recomputes the
		/// number, whereas SystematicsUpdate only rebuilds the list.
		/// </summary>
		public void SetSystematics(YSystematicsDuct sms)
		{
			this.systematics = sms;
			this.SetComboBox();
			this.UpdateNumber();
		}

		#endregion

		#region イベント メソッド

		/// <summary>
		/// コンボボックスを設定する。
		/// </summary>
		public void SetComboBox()
		{
			// Keeps the typed name so it can be written back after the items are cleared.
			var saveText = this.comboBoxWithHeadlineName.Value;
			this.comboBoxWithHeadlineName.Items.Clear();

			// With null data the list is left empty and the saved text is not written back.
			if ( this.systematics != null )
			{
				foreach ( YSystematicDuct systematic in this.systematics.SystematicsDic.Values )
				{
					this.comboBoxWithHeadlineName.Items.Add ( systematic );
				}

				this.comboBoxWithHeadlineName.Value = saveText;
				int i;
				// Compares each item's ToString with the name and selects the first equal entry;
				// with no match no index is set here.
				for ( i = 0; i < this.comboBoxWithHeadlineName.Items.Count; i++ )
				{
					if ( this.comboBoxWithHeadlineName.Items [ i ].ToString() == this.comboBoxWithHeadlineName.Value )
					{
						this.comboBoxWithHeadlineName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		private void buttonListUp_Click ( object sender, EventArgs e )
		{
			// The dialog receives the result of Clone, and on OK its EditedSystematics goes to
			// listeners rather than into this panel.
			YFabricateNumberingDuctDialog dialog = new YFabricateNumberingDuctDialog ( this.systematics.Clone () );
			dialog.SetName ( this.comboBoxWithHeadlineName.Value );
			if ( ModalDialog.Show ( dialog, this ) == DialogResult.OK )
			{
				this.UpdateSystematics?.Invoke ( dialog.EditedSystematics );
			}
		}

		/// <summary>
		/// 系統をコンボボックスから入力されたときの処理。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxWithHeadlineName_TextChanged ( object sender, EventArgs e )
		{
			// After the loop, i equals Count when no item's text matches the typed value.
			int i;
			for ( i = 0; i < this.comboBoxWithHeadlineName.Items.Count; i++ )
			{
				if ( this.comboBoxWithHeadlineName.Items [ i ].ToString () == this.comboBoxWithHeadlineName.Value )
				{
					break;
				}
			}
			if ( i < this.comboBoxWithHeadlineName.Items.Count )
			{
				// Recomputes only when the matched name differs from the last one handled.
				if ( this.comboTextBak != this.comboBoxWithHeadlineName.Value )
				{
					this.UpdateNumber ();
					this.comboTextBak = this.comboBoxWithHeadlineName.Value;
				}
			}
			else
			{
				// A name not in the list is treated as a new system starting at 1.
				this.numericUpDownNumber.Text = "1";

				this.comboTextBak = this.comboBoxWithHeadlineName.Value;
			}
		}

		public void buttonPlus_Click(object sender, System.EventArgs e)
		{
			// Replaces the name with what StringConvert.GetCountupText returns for the current
			// name.
			this.comboBoxWithHeadlineName.Value = StringConvert.GetCountupText(this.comboBoxWithHeadlineName.Value);
		}

		#endregion

	}	// end of class YFabricateNumberingDuctPanel
}
