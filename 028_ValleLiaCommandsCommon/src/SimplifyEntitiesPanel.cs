/*
 * A WinForms panel that lets the user choose between all entities and a selection, with a start
 * button. It reports button clicks, and check changes of the all option, to its owner through two
 * events. AcquireParameters loads the all option's state from application parameters under one
 * key, and UpdateParameters saves it there. SetButtonEnable adjusts the option and the button from
 * an item count.
 */
namespace ValleLia.Commands.Common
{
	using global::System;
	using global::System.ComponentModel;
	using global::System.Drawing;
	using global::System.Runtime.CompilerServices;
	using global::System.Windows.Forms;
	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using RadioButton = System.Windows.Forms.RadioButton;

	public class SimplifyEntitiesPanel : UserControl, ICommandChildPanel
	{
		private RadioButton radioButtonSel;

		private RadioButton radioButtonAll;

		private FlatButton buttonStart;

		private Container components;

        public SimplifyEntitiesPanel()
		{
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "簡略化";
            }
            catch
            {
                // If initialization throws, the partly built control is disposed before the
                // exception is rethrown to the caller.
                base.Dispose(true);
                throw;
            }
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    // Base disposal sits in finally, so it still runs if disposing the component
                    // container throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SimplifyEntitiesPanel));
			this.radioButtonSel = new RadioButton();
			this.radioButtonAll = new RadioButton();
            this.buttonStart = new FlatButton();
			this.SuspendLayout();
			resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
			this.radioButtonSel.Name = "radioButtonSel";
			this.radioButtonSel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
			this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
			this.buttonStart.Click += new EventHandler(this.buttonStart_Click);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonSel);
			this.Controls.Add(this.radioButtonAll);
			this.Controls.Add(this.buttonStart);
			this.Name = "SimplifyEntitiesPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public bool IsAll
		{
			get
			{
				return this.radioButtonAll.Checked;
			}
		}

		public virtual void AcquireParameters()
		{
			string parameterName = "CmdPanel.Commands.SimplifyEntitiesPanel.radioButtonAll";
			this.radioButtonAll.Checked = ValleLia.Application.Parameters.GetBoolean(parameterName, true);

            // The selection option is set opposite to the all option. When all is checked, isAll
            // is 0 and selection ends unchecked; otherwise it is 1 and selection ends checked.
            var isAll = (byte)(radioButtonAll.Checked ? 0 : 1);
            this.radioButtonSel.Checked = (isAll != 0);
		}

		public virtual void UpdateParameters()
		{
			string parameterName = "CmdPanel.Commands.SimplifyEntitiesPanel.radioButtonAll";
			ValleLia.Application.Parameters.set_Boolean(parameterName, this.radioButtonAll.Checked);
		}

		/// <summary>
		/// With the selection option, the button is enabled only for a positive count: 0 disables
		/// it and 3 enables it. With the all option, a positive count switches the panel to the
		/// selection option, and the button is enabled in either case.
		/// </summary>
		public void SetButtonEnable(int count)
		{
			bool isButtonEnabled = false;
			if (this.radioButtonSel.Checked)
			{
				isButtonEnabled = (count > 0 ? 1 : 0) != 0;
			}
			else if (this.radioButtonAll.Checked)
			{
                if (0 < count)
                {
                    this.radioButtonSel.Checked = true;
                }

                isButtonEnabled = true;
			}
			// Enabled is assigned only when the value actually differs.
			if (this.buttonStart.Enabled != isButtonEnabled)
			{
				this.buttonStart.Enabled = isButtonEnabled;
			}
		}

        /// <summary>
        /// 始めるボタンがクリックされた
        /// </summary>
		private void buttonStart_Click(object sender, EventArgs e)
		{
			this.raise_ButtonStartClick(this, null);
		}

        /// <summary>
        /// ラジオボタンのチェック状態変更.
        /// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// This handler is wired only to the all option, so the button follows that option:
			// enabled while all is checked, disabled once selection is chosen.
			this.buttonStart.Enabled = this.radioButtonAll.Checked;
			this.raise_RadioButton_CheckedChanged(this, null);
		}

        public event EventHandler ButtonStartClick;
        protected void raise_ButtonStartClick(Object sender, EventArgs e)
        {
            EventHandler handler = this.ButtonStartClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler RadioButton_CheckedChanged;
        protected void raise_RadioButton_CheckedChanged(Object sender, EventArgs e)
        {
            EventHandler handler = this.RadioButton_CheckedChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
