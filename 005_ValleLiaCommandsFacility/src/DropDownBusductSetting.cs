/*
 * Drop-down tool window for choosing one of three busduct maker types. The button labels and
 * values come from the BusductMakerType value list, and the first choice comes from the size
 * table. Enter closes and keeps the choice, while Escape closes without it. On close the form
 * unregisters from the form manager, passes a non-empty maker type to the value-changed handler at
 * most once, and raises DropDownClosed.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class DropDownBusductSetting : Form
	{
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private RadioButton radioButton3;
		private GroupBox groupBox1;
		private System.ComponentModel.Container components;
		private bool closed;
		private bool escape;
		private ValueChangedEventHandler eventHandler;

		public event EventHandler DropDownClosed;
		public DropDownBusductSetting()
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);

			var valueList = Application.ValueLists["BusductMakerType"];
			if (valueList != null)
			{
				// Only the first three entries are shown; with fewer entries, the other buttons
				// keep their resource text.
				for (var i = 0; i < valueList.Count; i++)
				{
					switch (i)
					{
						case 0:
							this.radioButton1.Text = valueList[0].Name;
							break;
						case 1:
							this.radioButton2.Text = valueList[1].Name;
							break;
						case 2:
							this.radioButton3.Text = valueList[2].Name;
							break;
					}
				}
			}
			MakerType = Application.SizeTable.BusductMakerType;
		}

		#region Dispose 関係
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			else
				base.Dispose(disposing);
		}

		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownBusductSetting));
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// radioButton3
			// 
			resources.ApplyResources(this.radioButton3, "radioButton3");
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.TabStop = true;
			this.radioButton3.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Controls.Add(this.radioButton3);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// DropDownBusductSetting
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownBusductSetting";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region property
		public string MakerType
		{
			get
			{
				var valueList = Application.ValueLists["BusductMakerType"];
				// Fewer than three entries, or no button checked, yields null.
				if ((valueList != null) && (valueList.Count >= 3))
				{
					if (this.radioButton1.Checked)
						return valueList[0].Value;

					if (this.radioButton2.Checked)
						return valueList[1].Value;

					if (this.radioButton3.Checked)
						return valueList[2].Value;

				}
				return null;
			}
			set
			{
				var valueList = Application.ValueLists["BusductMakerType"];
				if (valueList != null)
				{
					// A value that is not in the list leaves the buttons unchanged; an index past
					// 2 unchecks all three.
					var index = valueList.get_IndexOfValue(value);
					if (index >= 0)
					{
						this.radioButton1.Checked = (index == 0) ? true : false;
						this.radioButton2.Checked = (index == 1) ? true : false;
						this.radioButton3.Checked = (index == 2) ? true : false;
					}
				}
			}
		}
		#endregion

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				this.Close();
				return true;
			}

			if (keyData == Keys.Escape)
			{
				this.escape = true;
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			Application.FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			Application.FormManager.Remove(this);

			// The closed flag lets the handler fire only once, even if OnClosed runs again.
			if (!this.closed)
			{
				this.closed = true;
				if ((!this.escape) && (this.eventHandler != null))
				{
					if (this.MakerType != null && this.MakerType != "")
						this.eventHandler(this.MakerType);
				}
			}

			// Raised with null sender and arguments, after Escape as well.
			if (this.DropDownClosed != null)
				this.DropDownClosed(null, null);
		}
	}
}
