/*
 * Holds the load-room options: a layer name, a room or polyface-solid target chosen by two radio
 * buttons, and the suffix check box. Values move between the controls and the application's
 * Parameters store only through AcquireParameters and UpdateParameters. The selection dialog calls
 * the first before each showing and the second after OK.
 */
using System.Data;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
    public partial class RoomSpecificationFromBLoopLoadRoomSettingDialog : Form
    {
        public RoomSpecificationFromBLoopLoadRoomSettingDialog()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            //
            // Add any constructor code after InitializeComponent call.
            //
            DpiHelper.SetupDefaultFont(this);

            FormBorderStyle = FormBorderStyle.FixedDialog;
        }

        /// <summary>
        /// Text passes straight to and from the ValueBox with no checking or trimming here, so an
        /// empty name is stored as it is.
        /// </summary>
        public string LayerName
        {
            get
            {
                return layerNameValueBox.Value;
            }
            set
            {
                layerNameValueBox.Value = value;
            }
        }

        public bool IsLoadToRoom
        {
            get
            {
                return loadToRoomRadioButton.Checked;
            }
            set
            {
                loadToRoomRadioButton.Checked = value;
            }
        }

        /// <summary>
        /// This is kept opposite to IsLoadToRoom only by AcquireParameters, and it is not stored
        /// itself.
        /// </summary>
        public bool IsLoadToPolyfaceSolid
        {
            get
            {
                return loadToPolyfaceSolidRadioButton.Checked;
            }
            set
            {
                loadToPolyfaceSolidRadioButton.Checked = value;
            }
        }

        public bool AddBLoopSuffix
        {
            get
            {
                return addBLoopSuffixCheckBox.Checked;
            }
            set
            {
                addBLoopSuffixCheckBox.Checked = value;
            }
        }

        public void AcquireParameters()
        {
            var key = "Cmd.Drawing.RoomSpecificationFromBLoopLoadRoomSettingDialog.";

            // Falls back to a fixed default layer name when nothing is stored. Keys are the prefix
            // plus the property's nameof, so renaming a property loses its saved value.
            LayerName = Parameters.GetString(key + nameof(this.LayerName), "部屋(B-LOOP)");
            IsLoadToRoom = Parameters.GetBoolean(key + nameof(this.IsLoadToRoom), true);
            // Set explicitly because unchecking one radio button does not check its sibling, which
            // would leave the group with none selected.
            IsLoadToPolyfaceSolid = IsLoadToRoom == false;
            AddBLoopSuffix = Parameters.GetBoolean(key + nameof(this.AddBLoopSuffix), true);
        }

        public void UpdateParameters()
        {
            var key = "Cmd.Drawing.RoomSpecificationFromBLoopLoadRoomSettingDialog.";

            Parameters.set_String(key + nameof(this.LayerName), this.LayerName);
            Parameters.set_Boolean(key + nameof(this.IsLoadToRoom), this.IsLoadToRoom);
            Parameters.set_Boolean(key + nameof(this.AddBLoopSuffix), this.AddBLoopSuffix);
        }
    }
}
