/*
 * Declares, as an abstract Windows Forms base, the services a main application window offers to
 * tools. These cover MDI and floating child forms; status, message, shortcut, select and tool-tip
 * bars; command dispatch and status queries; and redraw and shading requests across open
 * documents. They also cover handing pictures, viewpoints and entity GUIDs to a Catenda Hub panel.
 * Every member except the string indexer is abstract, so all behaviour comes from a subclass. Bool
 * parameters and return values carry MarshalAs U1, so they marshal as one byte.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public abstract class MainForm : Form
    {
        public abstract System.Windows.Forms.Form[] MdiChildrenWithFloating { get; }
        public abstract System.Windows.Forms.Form ActiveMdiChildWithFloating { get; }
        public abstract Image DocIconImage { get; }
        public abstract IStatusBar StatusBar { get; }
        public abstract IMainFormMessageBar MessageBar { get; }
 
        public abstract bool CreatedShortcutBar { [return: MarshalAs(UnmanagedType.U1)] get; }
        public abstract IMainFormShortcutBar ShortcutBar { get; }
        public abstract IMainFormToolTip ToolTip { get; }
        public abstract IMainFormSelectBar SelectBar { get; }
        /// <summary>
        /// Panels are looked up by string key, through get_DebugPanel or the indexer.
        /// </summary>
        public abstract IMainFormDebugPanel get_DebugPanel(string key);
        /// <summary>
        /// The indexer only forwards to get_DebugPanel, so the subclass alone decides what any key,
        /// including an unknown one, yields.
        /// </summary>
        public IMainFormDebugPanel this[string key] { get { return get_DebugPanel(key); } }
        public abstract string SelectedRibonPageName { get; set; }
        public abstract IMouseEnterPanel MouseEnterPanel { get; set; }
        public abstract EventHandler ClickEventHandler { get; }
        public abstract bool RibbonMinimize { [return: MarshalAs(UnmanagedType.U1)] get; }
        public abstract int RibbonSelectedIndex { get; set; }

        public abstract void ShowHelp();

        public abstract void SetStateChanged();
        public abstract void SetRedrawWindowAllDocument();
        public abstract void SetRedrawRubberAllDocument();
        public abstract void SetRedrawLayoutAllDocument();
        public abstract void SetUpdateDrawEntityAllDocument();

        public abstract void SetUpdateShadingEntityAllDocument();
        public abstract void SetUpdateShadingEntityBufferAllDocument();

        public abstract void RedrawShading();

        public abstract System.Drawing.Rectangle GetActiveRect();

        public abstract void RepeatMouseMoveEnterDrawingPanel([MarshalAs(UnmanagedType.U1)] bool idel);
        public abstract void FocusToActiveDrawingPanel([MarshalAs(UnmanagedType.U1)] bool idel);

        /// <summary>
        /// The five overloads take a shrinking set of the split, image and useCommandInfo flags,
        /// and only the first takes a child form. Because each overload is abstract, the values
        /// used for omitted flags are chosen by the subclass.
        /// </summary>
        public abstract ToolStripMenuItem CreateCommandMenuItem(string id, string arg,
            Form childForm, string text, [MarshalAs(UnmanagedType.U1)] bool split, 
            [MarshalAs(UnmanagedType.U1)] bool image, 
            [MarshalAs(UnmanagedType.U1)] bool useCommandInfo);
        public abstract ToolStripMenuItem CreateCommandMenuItem(string id, string arg, 
            string text, [MarshalAs(UnmanagedType.U1)] bool split, 
            [MarshalAs(UnmanagedType.U1)] bool image, 
            [MarshalAs(UnmanagedType.U1)] bool useCommandInfo);
        public abstract ToolStripMenuItem CreateCommandMenuItem(string id, string arg, 
            string text, [MarshalAs(UnmanagedType.U1)] bool split, 
            [MarshalAs(UnmanagedType.U1)] bool image);
        public abstract ToolStripMenuItem CreateCommandMenuItem(string id, string arg, 
            string text, [MarshalAs(UnmanagedType.U1)] bool split);
        public abstract ToolStripMenuItem CreateCommandMenuItem(string id, string arg, string text);

        public abstract void OnCommand(string id);
        public abstract void OnCommand(string id, string filename);
        public abstract void OnCommand(string id, Form childForm);
        /// <summary>
        /// The caller passes in the CommandStatus to fill. Its Enabled, Checked and Value setters
        /// never clear earlier flags, so a status object reused across commands keeps values from
        /// the previous query unless Reset is called between them.
        /// </summary>
        public abstract void OnCommandStatus(string id, CommandStatus status);
        public abstract void OnCommandStatus(string id, CommandStatus status, Form childForm);
        public abstract void OnCommandDropDown(string id, System.Drawing.Rectangle bounds, Form owner);
        public abstract void OnCommandDropDown(string id, System.Drawing.Rectangle bounds, Form owner, Form childForm);

        public abstract int GetZOrder(Control control);

        public abstract Document GetActiveDocument();
        public abstract void ActivateMdiChildWithFloating(Form mdiChild);

        public abstract void ReActivateSubForm();

        public abstract List<string> GetDocumentFileNames();

        public abstract object GetDatabase(string fileName);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool OpenHyperLink(string path);

        public abstract void UpdateSimulationRubber();

        public abstract void InterferenceSettingsChanged();

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool StartShadingMoveEntity();
        public abstract void EndShadingMoveEntity();
        public abstract void SetShadingMoveEntityIDs(UInt32Collection ids);

        public abstract void SetHelpTopicControl(System.Windows.Forms.Control control);
        public abstract void AddOpenFileProcessByIdle(string filename);

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool EntityTreeFolderLinkFlags([MarshalAs(UnmanagedType.U1)] bool check);

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool FileCopyForAcademic(string sourceFile, string destFile);
        /// <summary>
        /// Both methods take and return plain strings, so the form of the encrypted text and any
        /// round-trip guarantee between them depend entirely on the subclass.
        /// </summary>
        public abstract string EncryptString(string value);

        public abstract string DecryptString(string value);

        public abstract void SendInfo(string info);

        public abstract void UpdateCatendaHubPanel();

        public abstract void AddPictureForCatendaHub(Bitmap bitmap);

        /// <summary>
        /// clippingPlanesDic maps one Point to another. A Dictionary cannot hold two equal keys, so
        /// two entries whose key Points compare equal cannot both be passed in one call.
        /// </summary>
        public abstract void AddViewpointForCatendaHub(Bitmap bitmap, ValleLia.Math.Point point, ValleLia.Math.Point direction, ValleLia.Math.Point upDirection, IList<string> guids,
            Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic);

        public abstract void AddTargetEntitiesForCatendaHub(IList<string> guids);

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool DownConvert(string path, string downConvertCmdLn, string workEmbeddedDirPath);

        public abstract RibbonInfo GetSystemRibbonInfo();
    }
}
