/*
 * Panel control that holds one length value, used by the beam penetration area split command as
 * both the minimum remaining width and the gap offset. AcquireParameters loads the value from
 * stored parameters, defaulting to 300, and UpdateParameters writes it back under the same key.
 * Length reads and writes the text box directly, so there is no separate cached copy.
 */
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
namespace ValleLia.Commands.Architecture
{
    public partial class DivideBeamPenetrationAreaPanel : UserControl , ICommandChildPanel
    {
        /// <summary>
        /// 新しいインスタンスを作成します。
        /// </summary>
        public DivideBeamPenetrationAreaPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "Drawing method";
        }

        public double Length
        {
            get { return this.textBoxWithHeadline.ValueDouble; }
            set { this.textBoxWithHeadline.ValueDouble = value; }
        }

        /// <summary>
        /// 必要なリソースを読み込みます。
        /// </summary>
        public virtual void AcquireParameters()
        {
            const string key = "CmdPanel.General.DivideBeamPenetrationAreaPanel.Length";
            Length = Parameters.GetDouble(key, 300.0);
        }

        /// <summary>
        /// 必要なリソースを書き込みます。
        /// </summary>
        public virtual void UpdateParameters()
        {
            const string key = "CmdPanel.General.DivideBeamPenetrationAreaPanel.Length";
            Parameters.set_Double(key, Length);

        }

    }
}
