/*
 * Holds a parts code, a parts sub code and a create-code checkbox, and passes every edit of them
 * on as PanelChanged with the original control as sender. The checkbox is enabled only while the
 * parts code text is non-empty; the PartsCode setter and the code box's TextChanged handler keep
 * this up to date.
 */
using System;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Tools;


namespace ValleLia.Commands
{
  public partial class SpotPartsPartsCodeControl : UserControl
  {

    public SpotPartsPartsCodeControl()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

		}

		public bool IsCreatePartsCode
		{
			get
			{
				// True only when the box is both checked and enabled, so an empty parts code
				// reports false even while the box stays checked.
				return checkBoxIsCreatePartsCode.Checked == true && checkBoxIsCreatePartsCode.Enabled == true;
			}
			set
			{
				checkBoxIsCreatePartsCode.Checked = value;
			}
		}

		/// <summary>
		/// Raw checked state, ignoring whether the checkbox is enabled.
		/// </summary>
		public bool IsCreatePartsCodeChecked
		{
			get
			{
				return checkBoxIsCreatePartsCode.Checked;
			}
			set
			{
				checkBoxIsCreatePartsCode.Checked = value;
			}
		}

		public bool IsCreatePartsCodeEnabled
		{
			get
			{
				return checkBoxIsCreatePartsCode.Enabled;
			}
			set
			{
				checkBoxIsCreatePartsCode.Enabled = value;
			}
		}

		public string PartsCode
		{
			get
			{
				return this.textBoxPartsCode.Text;
			}
			set
			{
        this.textBoxPartsCode.Text = value;
        // Example: setting "" disables the checkbox, so IsCreatePartsCode turns false; setting
        // "A1" enables it again.
        checkBoxIsCreatePartsCode.Enabled = !string.IsNullOrEmpty(this.textBoxPartsCode.Text);
			}
		}

		public string PartsSubCode
		{
			get
			{
				return this.textBoxPartsSubCode.Text;
			}
			set
			{
				this.textBoxPartsSubCode.Text = value;
			}
		}

    #region event

    public event EventHandler PanelChanged;

    protected void OnEventChanged(object sender, System.EventArgs e)
    {
      if (PanelChanged != null)
      {
        this.PanelChanged(sender, e);
      }
    }

    #endregion

    #region event CheckBox

    void CheckBoxIsCreatePartsCode_CheckedChanged(object sender, EventArgs e)
		{
			OnEventChanged(sender, e);
		}

    #endregion

    #region event PartsCode, PartsSubCode

    private void TextBoxPartsCode_TextChanged(object sender, EventArgs e)
    {
      checkBoxIsCreatePartsCode.Enabled = !string.IsNullOrEmpty(this.textBoxPartsCode.Text);
      OnEventChanged(sender, e);
    }

    void TextBoxPartsSubCode_TextChanged(object sender, EventArgs e)
    {
      OnEventChanged(sender, e);
    }

    #endregion

  }
}
