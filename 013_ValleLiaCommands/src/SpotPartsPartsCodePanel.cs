/*
 * Panel for a parts code, a sub code and a create-code checkbox, persisted in application
 * parameters under "CmdPanel.SpotPartsPartsCodePanel.". The checkbox setting is shared by all
 * instances, while the two codes are stored only when a sub key is set, each under a name ending
 * in that sub key. isCreatePartsCode remembers the last effective create state, so edits of the
 * code raise PartsCodeCreateChanged only when that state flips.
 */
using System;
using System.Windows.Forms;

using ValleLia.Tools;


namespace ValleLia.Commands
{

	public partial class SpotPartsPartsCodePanel : UserControl, Commands.ICommandChildPanel
	{
		public SpotPartsPartsCodePanel(string key)
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "機器番号";
			
      if (!string.IsNullOrEmpty(key))
			{
				// Example: key "X" gives ".X", so the code is stored under
				// "CmdPanel.SpotPartsPartsCodePanel.PartsCode.X"; a null or empty key leaves
				// subKey null, and the codes are not stored.
				subKey = "." + key;
			}
      
			// Starts as true, the effective state assumed before any parameters are loaded.
			isCreatePartsCode = true;
		}

    private string subKey;

    private bool isCreatePartsCode;

    #region event

    public event EventHandler PartsCodeCreateChanged;

    protected void OnPartsCodeCreateChanged(object @object, System.EventArgs args)
    {
      if (PartsCodeCreateChanged != null)
      {
        PartsCodeCreateChanged(@object, args);
      }
    }

    #endregion

    #region isCreatePartsCode

    public bool IsCreatePartsCode
    {
      get
      {
        return this.checkBoxIsCreatePartsCode.Checked == true 
          && this.checkBoxIsCreatePartsCode.Enabled == true;
      }
      set
      {
        checkBoxIsCreatePartsCode.Checked = value;
      }
    }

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

    #endregion

    #region PartsCode

    public string PartsCode
    {
      get
      {
        return valueBoxPartsCode.Text;
      }
      set
      {
        valueBoxPartsCode.Text = value;
      }
    }

    public string PartsSubCode
    {
      get
      {
        return valueBoxPartsSubCode.Text;
      }
      set
      {
        valueBoxPartsSubCode.Text = value;
      }
    }

    public bool IsSetSubKey
    {
      get
      {
        return !string.IsNullOrEmpty(this.subKey);
      }
    }

    #endregion

    #region ICommandChildPanel

    public virtual void AcquireParameters()
		{
			string key = "CmdPanel.SpotPartsPartsCodePanel" + ".";
      
      this.checkBoxIsCreatePartsCode.Checked = Application.Parameters.GetBoolean(key + "IsCreatePartsCode", true);
      // Enabled follows the text in the code box at this point, before the stored code is read
      // below.
      this.checkBoxIsCreatePartsCode.Enabled = !string.IsNullOrEmpty(this.valueBoxPartsCode.Text);
			// Resyncs the cache so the next code edit compares against the loaded state.
			this.isCreatePartsCode = IsCreatePartsCode;
      
      if (!string.IsNullOrEmpty(this.subKey))
      {
        this.PartsCode = Application.Parameters.GetString(key + "PartsCode" + this.subKey, string.Empty);
        this.PartsSubCode = Application.Parameters.GetString(key + "PartsSubCode" + this.subKey, string.Empty);
      }
		}

    public virtual void UpdateParameters()
		{
			string key = "CmdPanel.SpotPartsPartsCodePanel.";

      // A disabled checkbox makes IsCreatePartsCode false; skipping the save then keeps the stored
      // preference instead of overwriting it with false.
      if (this.IsCreatePartsCodeEnabled)
      {
        Application.Parameters.set_Boolean(key + "IsCreatePartsCode", this.IsCreatePartsCode);
      }
      
      if (!string.IsNullOrEmpty(this.subKey))
			{
        Application.Parameters.set_String(key + "PartsCode" + subKey, this.PartsCode);
        Application.Parameters.set_String(key + "PartsSubCode" + subKey, this.PartsSubCode);
			}
		}
    #endregion

    public void LoadParameters(string key)
    {
      // An empty key does nothing and keeps any earlier subKey.
      if (!string.IsNullOrEmpty(key))
      {
        this.subKey = "." + key;
        this.AcquireParameters();
      }
    }

    #region ValueBoxPartsCode, PartsSubCode

    private void ValueBoxPartsCode_ValueChanged(object sender, EventArgs e)
    {
      this.checkBoxIsCreatePartsCode.Enabled = !string.IsNullOrEmpty(valueBoxPartsCode.Text);

      // Example: with the cache true, clearing the code disables the checkbox and
      // IsCreatePartsCode becomes false, so the event fires once; further edits with an empty code
      // do not fire it again.
      bool befor = this.isCreatePartsCode;
      if (this.IsCreatePartsCode != befor)
      {
        this.OnPartsCodeCreateChanged(this, e);
      }
			this.isCreatePartsCode = IsCreatePartsCode;
    }

    #endregion

    #region checkBoxIsCreatePartsCode

    private void CheckBoxIsCreatePartsCode_CheckedChanged(object sender, System.EventArgs e)
		{
			// Raised on every checked change, without comparing against the cache.
			this.OnPartsCodeCreateChanged(this, e);
      this.isCreatePartsCode = IsCreatePartsCode;
		}

    #endregion

  }
}
