/*
 * Holds state shared with the designer half: each page panel reads the constructor's settings
 * object when first created and writes back to it when the dialog closes with OK.
 */
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Forms
{
    public partial class DrawingExpressionDialog : Form
    {
        private SettingsProvider databaseSettings;
        private SettingsPageInfos infos;
        private Control visiblePanel;
        private TreeView localSettingTree;
        /// <summary>
        /// Set through a ref argument by the panels' exports; callers read it as SetUpdateDrawFlag.
        /// </summary>
        private bool setUpdateDrawFlag;
        private bool selectPageFlag;

        public DrawingExpressionDialog(SettingsProvider settings)
        {
            InitializeComponent();
            // Overrides the None border set in InitializeComponent.
            FormBorderStyle = FormBorderStyle.Sizable;
            DpiHelper.SetupDefaultFont(this);
            databaseSettings = settings;
        }
    }
}
