/*
 * A settings panel with four check boxes for debug options of automatic connection. Each box is
 * exposed as a boolean property, loaded from the shared Parameters store by AcquireParameters and
 * written back by UpdateParameters, with every key prefixed
 * "Cmd.Facility.AutomaticConnectionGenericDebugPanel.". Any check box change raises PanelChanged,
 * but only after AcquireParameters has finished once. This lets the host load stored values
 * without seeing them as user edits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionGenericDebugPanel : UserControl, ICommandChildPanel
	{
		#region State
		/// <summary>
		/// Stays false until the first AcquireParameters completes. The four CheckedChanged
		/// handlers test it, so values applied during that first load do not raise PanelChanged. On
		/// a later AcquireParameters call it is already true, so any value that differs does raise
		/// the event.
		/// </summary>
		private bool isInitialized;
		#endregion

		#region Controls
		private System.Windows.Forms.CheckBox flowDisplayCheckBox;
		private System.Windows.Forms.CheckBox figureDisplayCheckBox;
		private System.Windows.Forms.CheckBox reviseMainLineToNearFixtureCheckBox;
		private System.Windows.Forms.CheckBox directTakeoutMainLineByVerticalDuctCheckBox;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		public AutomaticConnectionGenericDebugPanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.Text = "デバッグ(社内テスト用)";
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionGenericDebugPanel));
			this.flowDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.figureDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.reviseMainLineToNearFixtureCheckBox = new System.Windows.Forms.CheckBox();
			this.directTakeoutMainLineByVerticalDuctCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// flowDisplayCheckBox
			// 
			resources.ApplyResources(this.flowDisplayCheckBox, "flowDisplayCheckBox");
			this.flowDisplayCheckBox.Name = "flowDisplayCheckBox";
			this.flowDisplayCheckBox.UseVisualStyleBackColor = true;
			this.flowDisplayCheckBox.CheckedChanged += new System.EventHandler(this.FlowDisplayCheckBox_CheckedChanged);
			// 
			// figureDisplayCheckBox
			// 
			resources.ApplyResources(this.figureDisplayCheckBox, "figureDisplayCheckBox");
			this.figureDisplayCheckBox.Name = "figureDisplayCheckBox";
			this.figureDisplayCheckBox.UseVisualStyleBackColor = true;
			this.figureDisplayCheckBox.CheckedChanged += new System.EventHandler(this.FigureDisplayCheckBox_CheckedChanged);
			// 
			// reviseMainLineToNearFixtureCheckBox
			// 
			resources.ApplyResources(this.reviseMainLineToNearFixtureCheckBox, "reviseMainLineToNearFixtureCheckBox");
			this.reviseMainLineToNearFixtureCheckBox.Name = "reviseMainLineToNearFixtureCheckBox";
			this.reviseMainLineToNearFixtureCheckBox.UseVisualStyleBackColor = true;
			this.reviseMainLineToNearFixtureCheckBox.CheckedChanged += new System.EventHandler(this.ReviseMainLineToNearFixtureCheckBox_CheckedChanged);
			// 
			// directTakeoutMainLineByVerticalDuctCheckBox
			// 
			resources.ApplyResources(this.directTakeoutMainLineByVerticalDuctCheckBox, "directTakeoutMainLineByVerticalDuctCheckBox");
			this.directTakeoutMainLineByVerticalDuctCheckBox.Name = "directTakeoutMainLineByVerticalDuctCheckBox";
			this.directTakeoutMainLineByVerticalDuctCheckBox.UseVisualStyleBackColor = true;
			this.directTakeoutMainLineByVerticalDuctCheckBox.CheckedChanged += new System.EventHandler(this.DirectTakeoutMainLineByVerticalDuctCheckBox_CheckedChanged);
			// 
			// AutomaticConnectionGenericDebugPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.directTakeoutMainLineByVerticalDuctCheckBox);
			this.Controls.Add(this.reviseMainLineToNearFixtureCheckBox);
			this.Controls.Add(this.figureDisplayCheckBox);
			this.Controls.Add(this.flowDisplayCheckBox);
			this.Name = "AutomaticConnectionGenericDebugPanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region Event
		[Category(@"Event")]
		public event EventHandler PanelChanged;

		/// <summary>
		/// PanelChanged イベントを発生させます。
		/// </summary>
		protected void OnPanelChanged()
		{
			// The delegate is copied to a local first, so a subscriber detaching between the null
			// test and the call cannot cause a null invocation. The event args are always passed
			// as null, so subscribers must not read e.
			EventHandler handler = PanelChanged;
			if (handler != null)
				handler(this, null);
		}
		#endregion

		#region Properties
		/// <summary>
		/// 流れを表示するか取得・設定します。
		/// </summary>
		public bool IsFlowDisplay
		{
			// Each property reads and writes the check box itself rather than a field. Setting one
			// fires CheckedChanged, which can raise PanelChanged once isInitialized is true.
			get { return flowDisplayCheckBox.Checked; }
			set { flowDisplayCheckBox.Checked = value; }
		}
		/// <summary>
		/// 風量図を表示するか取得・設定します。
		/// </summary>
		public bool IsFigureDisplay
		{
			get { return figureDisplayCheckBox.Checked; }
			set { figureDisplayCheckBox.Checked = value; }
		}
		/// <summary>
		/// ダクトによる幹線経路への直接引き込みを行う取得・設定します。
		/// </summary>
		public bool IsDirectTakeoutByVerticalDuct
		{
			get { return directTakeoutMainLineByVerticalDuctCheckBox.Checked; }
			set { directTakeoutMainLineByVerticalDuctCheckBox.Checked = value; }
		}
		/// <summary>
		/// 幹線的ダクトを器具附近で区切るか取得・設定します。
		/// </summary>
		public bool IsReviseMainLineToNearFixture
		{
			get { return reviseMainLineToNearFixtureCheckBox.Checked; }
			set { reviseMainLineToNearFixtureCheckBox.Checked = value; }
		}
		#endregion

		#region ICommandChildPanel メンバ
		/// <summary>
		/// 設定値を取得して、それぞれのコントロールに反映します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string rootkey;
			string key;

			// Missing keys fall back to defaults: the two display options default to false, and
			// the two main-line options default to true.
			rootkey = @"Cmd.Facility.AutomaticConnectionGenericDebugPanel.";

			key = rootkey + "IsFlowDisplay";
			this.IsFlowDisplay = Parameters.GetBoolean(key, false);
			key = rootkey + "IsFigureDisplay";
			this.IsFigureDisplay = Parameters.GetBoolean(key, false);
			key = rootkey +"IsDirectTakeoutByVerticalDuct";
			this.IsDirectTakeoutByVerticalDuct = Parameters.GetBoolean(key, true);
			key = rootkey +"IsReviseMainLineToNearFixture";
			this.IsReviseMainLineToNearFixture = Parameters.GetBoolean(key, true);

			// This is set only after all four values are applied, which keeps the load from
			// triggering PanelChanged the first time.
			isInitialized = true;
		}
		/// <summary>
		/// それぞれのコントロールから設定値を設定のファイルに書き出します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key;

			// These literal keys must stay identical to the ones AcquireParameters builds from
			// rootkey, or saved values will not be read back.
			key = @"Cmd.Facility.AutomaticConnectionGenericDebugPanel.IsFlowDisplay";
			Parameters.set_Boolean(key, this.IsFlowDisplay);
			key = @"Cmd.Facility.AutomaticConnectionGenericDebugPanel.IsFigureDisplay";
			Parameters.set_Boolean(key, this.IsFigureDisplay);
			key = @"Cmd.Facility.AutomaticConnectionGenericDebugPanel.IsDirectTakeoutByVerticalDuct";
			Parameters.set_Boolean(key, this.IsDirectTakeoutByVerticalDuct);
			key = @"Cmd.Facility.AutomaticConnectionGenericDebugPanel.IsReviseMainLineToNearFixture";
			Parameters.set_Boolean(key, this.IsReviseMainLineToNearFixture);
		}
		#endregion

		#region Eventhandler
		private void FlowDisplayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// This guard makes changes applied before the first load complete silent. The other
			// three handlers follow the same pattern.
			if (isInitialized == false)
				return;
			OnPanelChanged();
		}

		private void FigureDisplayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (isInitialized == false)
				return;
			OnPanelChanged();
		}

		private void DirectTakeoutMainLineByVerticalDuctCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if(isInitialized == false)
				return;
			OnPanelChanged();
		}

		private void ReviseMainLineToNearFixtureCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if(isInitialized == false)
				return;
			OnPanelChanged();
		}
		#endregion
	}
}
