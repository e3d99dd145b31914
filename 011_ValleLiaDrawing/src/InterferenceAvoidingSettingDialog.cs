/*
 * A settings dialog for interference avoidance. AcquireParameters copies values from
 * Application.InterferenceSettings into thirteen value boxes and three private working
 * collections. The two buttons open sub-dialogs that edit those working collections.
 * UpdateParameters writes everything back and notifies the main form. AcquireParameters must run
 * before either button is pressed, because the minimum-length handler reads dictionary keys that
 * only it fills. The OK and Cancel buttons only set DialogResult, so applying the edits is left to
 * whoever calls UpdateParameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
namespace ValleLia.Drawing
{
public class InterferenceAvoidingSettingDialog : Form, IMoveFocusByEnterKey
{
private GroupBox groupBox2;
private ValleLia.Forms.Controls.Label label7;
private ValleLia.Forms.Controls.Label label4;
private FlatButton avoidingPriorityButton;
private GroupBox groupBox1;
private FlatButton avoidingMinimumLengthButton;
private ValleLia.Forms.Controls.Label labelAvoidDistance;
private ValueBox avoidingRangeRouteValueBox;
private ValueBox avoidingRangeBeamPenetrationValueBox;
private ValueBox avoidingRangeUnderBeamValueBox;
private ValueBox avoidingRangeMachineValueBox;
private ValueBox avoidingRangeColumnValueBox;
private Button cancelButton;
private Button okButton;
private HelpIcon helpIcon1;
private HelpIcon helpIcon5;
private HelpIcon helpIcon4;
private HelpIcon helpIcon3;
private HelpIcon helpIcon2;
private HelpIcon helpIcon13;
private ValueBox avoidingRangeFootingValueBox;
private HelpIcon helpIcon12;
private ValueBox avoidingRangeRoofTopValueBox;
private HelpIcon helpIcon11;
private ValueBox avoidingRangeRoofValueBox;
private HelpIcon helpIcon10;
private ValueBox avoidingRangeWallValueBox;
private HelpIcon helpIcon9;
private ValueBox avoidingRangeFloorTopValueBox;
private HelpIcon helpIcon8;
private ValueBox avoidingRangeFloorValueBox;
private HelpIcon helpIcon7;
private ValueBox avoidingRangeCeilingValueBox;
private HelpIcon helpIcon6;
private ValueBox avoidingRangeMaintenanceSpaceValueBox;
/// <summary>
/// 必要なデザイナ変数です。
/// </summary>
private System.ComponentModel.Container components;

#region 2018/06/07 よく使うコントロールを配列化しておく
/// <summary>
/// The position in this array is the integer value of AvoidingRangeObjectType, both when loading
/// and when saving.
/// </summary>
private ValueBox[] avoidingRangeValueBoxes;
#endregion

/// <summary>
/// Working copy of the minimum length for each route type. It stays empty until AcquireParameters
/// fills it.
/// </summary>
private Dictionary<InterferenceSettings.AvoidingMinimumLengthRouteType, double> avoidingMinimumLengths;
/// <summary>
/// Working copies of the purposes and the material priority order, edited by the priority
/// sub-dialog and written back by UpdateParameters.
/// </summary>
private HashSet<string> avoidingRouteUncheckPurposes;
private List<string> avoidingRouteMaterialPriorityOrder;

public InterferenceAvoidingSettingDialog()
{
// If any step throws, the half-built form is disposed before the exception is rethrown.
try{
//
// Windows フォーム デザイナ サポートに必要です
//
InitializeComponent();
Application.DpiHelper.SetupDefaultFont(this);
// The designer sets the border to None, so this line must come after InitializeComponent to take
// effect.
this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
// The box at index n is treated as the one for the enum member whose value is n. Reordering this
// list would load and save values through the wrong boxes.
avoidingRangeValueBoxes = new ValueBox[]{avoidingRangeMachineValueBox,avoidingRangeMaintenanceSpaceValueBox,avoidingRangeColumnValueBox,avoidingRangeUnderBeamValueBox,avoidingRangeBeamPenetrationValueBox,avoidingRangeCeilingValueBox,avoidingRangeFloorValueBox,avoidingRangeFloorTopValueBox,avoidingRangeWallValueBox,avoidingRangeRoofValueBox,avoidingRangeRoofTopValueBox,avoidingRangeFootingValueBox,avoidingRangeRouteValueBox};

avoidingRouteUncheckPurposes = new HashSet<string>();
avoidingRouteMaterialPriorityOrder = new List<string>();
avoidingMinimumLengths = new Dictionary<InterferenceSettings.AvoidingMinimumLengthRouteType, double>();
} catch { base.Dispose(true); throw; }
}
/// <summary>
/// Disposes the designer components; it is reached only from Dispose(true).
/// </summary>
private void _Dispose()
{
if( components != null )
components.Dispose();
GC.KeepAlive(this);
}
#region Windows フォーム デザイナにより生成されたコード
/// <summary>
/// デザイナサポートに必要なメソッドです。このメソッドの内容を
/// コード エディタで変更しないでください。
/// </summary>
private void InitializeComponent()
{
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterferenceAvoidingSettingDialog));
this.groupBox2 = new System.Windows.Forms.GroupBox();
this.label7 = new ValleLia.Forms.Controls.Label();
this.label4 = new ValleLia.Forms.Controls.Label();
this.avoidingPriorityButton = new ValleLia.Forms.Controls.FlatButton();
this.groupBox1 = new System.Windows.Forms.GroupBox();
this.helpIcon13 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeFootingValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon12 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeRoofTopValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon11 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeRoofValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon10 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeWallValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon9 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeFloorTopValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon8 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeFloorValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon7 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeCeilingValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon6 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingRangeMaintenanceSpaceValueBox = new ValleLia.Forms.Controls.ValueBox();
this.helpIcon5 = new ValleLia.Forms.Controls.HelpIcon();
this.helpIcon4 = new ValleLia.Forms.Controls.HelpIcon();
this.helpIcon3 = new ValleLia.Forms.Controls.HelpIcon();
this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
this.avoidingMinimumLengthButton = new ValleLia.Forms.Controls.FlatButton();
this.avoidingRangeRouteValueBox = new ValleLia.Forms.Controls.ValueBox();
this.avoidingRangeBeamPenetrationValueBox = new ValleLia.Forms.Controls.ValueBox();
this.avoidingRangeUnderBeamValueBox = new ValleLia.Forms.Controls.ValueBox();
this.labelAvoidDistance = new ValleLia.Forms.Controls.Label();
this.avoidingRangeMachineValueBox = new ValleLia.Forms.Controls.ValueBox();
this.avoidingRangeColumnValueBox = new ValleLia.Forms.Controls.ValueBox();
this.cancelButton = new System.Windows.Forms.Button();
this.okButton = new System.Windows.Forms.Button();
this.groupBox2.SuspendLayout();
this.groupBox1.SuspendLayout();
this.SuspendLayout();
// 
// groupBox2
// 
resources.ApplyResources(this.groupBox2, "groupBox2");
this.groupBox2.Controls.Add(this.label7);
this.groupBox2.Controls.Add(this.label4);
this.groupBox2.Controls.Add(this.avoidingPriorityButton);
this.groupBox2.Name = "groupBox2";
this.groupBox2.TabStop = false;
// 
// label7
// 
resources.ApplyResources(this.label7, "label7");
this.label7.Name = "label7";
// 
// label4
// 
resources.ApplyResources(this.label4, "label4");
this.label4.Name = "label4";
// 
// avoidingPriorityButton
// 
resources.ApplyResources(this.avoidingPriorityButton, "avoidingPriorityButton");
this.avoidingPriorityButton.FlatStyle = false;
this.avoidingPriorityButton.Name = "avoidingPriorityButton";
this.avoidingPriorityButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
this.avoidingPriorityButton.ButtonClick += new System.EventHandler(this.AvoidingPriorityButton_ButtonClick);
// 
// groupBox1
// 
resources.ApplyResources(this.groupBox1, "groupBox1");
this.groupBox1.Controls.Add(this.helpIcon13);
this.groupBox1.Controls.Add(this.avoidingRangeFootingValueBox);
this.groupBox1.Controls.Add(this.helpIcon12);
this.groupBox1.Controls.Add(this.avoidingRangeRoofTopValueBox);
this.groupBox1.Controls.Add(this.helpIcon11);
this.groupBox1.Controls.Add(this.avoidingRangeRoofValueBox);
this.groupBox1.Controls.Add(this.helpIcon10);
this.groupBox1.Controls.Add(this.avoidingRangeWallValueBox);
this.groupBox1.Controls.Add(this.helpIcon9);
this.groupBox1.Controls.Add(this.avoidingRangeFloorTopValueBox);
this.groupBox1.Controls.Add(this.helpIcon8);
this.groupBox1.Controls.Add(this.avoidingRangeFloorValueBox);
this.groupBox1.Controls.Add(this.helpIcon7);
this.groupBox1.Controls.Add(this.avoidingRangeCeilingValueBox);
this.groupBox1.Controls.Add(this.helpIcon6);
this.groupBox1.Controls.Add(this.avoidingRangeMaintenanceSpaceValueBox);
this.groupBox1.Controls.Add(this.helpIcon5);
this.groupBox1.Controls.Add(this.helpIcon4);
this.groupBox1.Controls.Add(this.helpIcon3);
this.groupBox1.Controls.Add(this.helpIcon2);
this.groupBox1.Controls.Add(this.helpIcon1);
this.groupBox1.Controls.Add(this.avoidingMinimumLengthButton);
this.groupBox1.Controls.Add(this.avoidingRangeRouteValueBox);
this.groupBox1.Controls.Add(this.avoidingRangeBeamPenetrationValueBox);
this.groupBox1.Controls.Add(this.avoidingRangeUnderBeamValueBox);
this.groupBox1.Controls.Add(this.labelAvoidDistance);
this.groupBox1.Controls.Add(this.avoidingRangeMachineValueBox);
this.groupBox1.Controls.Add(this.avoidingRangeColumnValueBox);
this.groupBox1.Name = "groupBox1";
this.groupBox1.TabStop = false;
// 
// helpIcon13
// 
resources.ApplyResources(this.helpIcon13, "helpIcon13");
this.helpIcon13.Name = "helpIcon13";
this.helpIcon13.PageName = "InterferenceAvoidingSettingPanel1";
// 
// avoidingRangeFootingValueBox
// 
resources.ApplyResources(this.avoidingRangeFootingValueBox, "avoidingRangeFootingValueBox");
this.avoidingRangeFootingValueBox.Name = "avoidingRangeFootingValueBox";
this.avoidingRangeFootingValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon12
// 
resources.ApplyResources(this.helpIcon12, "helpIcon12");
this.helpIcon12.Name = "helpIcon12";
this.helpIcon12.PageName = "InterferenceAvoidingSettingPanel6";
// 
// avoidingRangeRoofTopValueBox
// 
resources.ApplyResources(this.avoidingRangeRoofTopValueBox, "avoidingRangeRoofTopValueBox");
this.avoidingRangeRoofTopValueBox.Name = "avoidingRangeRoofTopValueBox";
this.avoidingRangeRoofTopValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon11
// 
resources.ApplyResources(this.helpIcon11, "helpIcon11");
this.helpIcon11.Name = "helpIcon11";
this.helpIcon11.PageName = "InterferenceAvoidingSettingPanel6";
// 
// avoidingRangeRoofValueBox
// 
resources.ApplyResources(this.avoidingRangeRoofValueBox, "avoidingRangeRoofValueBox");
this.avoidingRangeRoofValueBox.Name = "avoidingRangeRoofValueBox";
this.avoidingRangeRoofValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon10
// 
resources.ApplyResources(this.helpIcon10, "helpIcon10");
this.helpIcon10.Name = "helpIcon10";
this.helpIcon10.PageName = "InterferenceAvoidingSettingPanel7";
// 
// avoidingRangeWallValueBox
// 
resources.ApplyResources(this.avoidingRangeWallValueBox, "avoidingRangeWallValueBox");
this.avoidingRangeWallValueBox.Name = "avoidingRangeWallValueBox";
this.avoidingRangeWallValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon9
// 
resources.ApplyResources(this.helpIcon9, "helpIcon9");
this.helpIcon9.Name = "helpIcon9";
this.helpIcon9.PageName = "InterferenceAvoidingSettingPanel6";
// 
// avoidingRangeFloorTopValueBox
// 
resources.ApplyResources(this.avoidingRangeFloorTopValueBox, "avoidingRangeFloorTopValueBox");
this.avoidingRangeFloorTopValueBox.Name = "avoidingRangeFloorTopValueBox";
this.avoidingRangeFloorTopValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon8
// 
resources.ApplyResources(this.helpIcon8, "helpIcon8");
this.helpIcon8.Name = "helpIcon8";
this.helpIcon8.PageName = "InterferenceAvoidingSettingPanel6";
// 
// avoidingRangeFloorValueBox
// 
resources.ApplyResources(this.avoidingRangeFloorValueBox, "avoidingRangeFloorValueBox");
this.avoidingRangeFloorValueBox.Name = "avoidingRangeFloorValueBox";
this.avoidingRangeFloorValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon7
// 
resources.ApplyResources(this.helpIcon7, "helpIcon7");
this.helpIcon7.Name = "helpIcon7";
this.helpIcon7.PageName = "InterferenceAvoidingSettingPanel5";
// 
// avoidingRangeCeilingValueBox
// 
resources.ApplyResources(this.avoidingRangeCeilingValueBox, "avoidingRangeCeilingValueBox");
this.avoidingRangeCeilingValueBox.Name = "avoidingRangeCeilingValueBox";
this.avoidingRangeCeilingValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon6
// 
resources.ApplyResources(this.helpIcon6, "helpIcon6");
this.helpIcon6.Name = "helpIcon6";
this.helpIcon6.PageName = "InterferenceAvoidingSettingPanel1";
// 
// avoidingRangeMaintenanceSpaceValueBox
// 
resources.ApplyResources(this.avoidingRangeMaintenanceSpaceValueBox, "avoidingRangeMaintenanceSpaceValueBox");
this.avoidingRangeMaintenanceSpaceValueBox.Name = "avoidingRangeMaintenanceSpaceValueBox";
this.avoidingRangeMaintenanceSpaceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// helpIcon5
// 
resources.ApplyResources(this.helpIcon5, "helpIcon5");
this.helpIcon5.Name = "helpIcon5";
this.helpIcon5.PageName = "InterferenceAvoidingSettingPanel2";
// 
// helpIcon4
// 
resources.ApplyResources(this.helpIcon4, "helpIcon4");
this.helpIcon4.Name = "helpIcon4";
this.helpIcon4.PageName = "InterferenceAvoidingSettingPanel3";
// 
// helpIcon3
// 
resources.ApplyResources(this.helpIcon3, "helpIcon3");
this.helpIcon3.Name = "helpIcon3";
this.helpIcon3.PageName = "InterferenceAvoidingSettingPanel2";
// 
// helpIcon2
// 
resources.ApplyResources(this.helpIcon2, "helpIcon2");
this.helpIcon2.Name = "helpIcon2";
this.helpIcon2.PageName = "InterferenceAvoidingSettingPanel1";
// 
// helpIcon1
// 
resources.ApplyResources(this.helpIcon1, "helpIcon1");
this.helpIcon1.Name = "helpIcon1";
this.helpIcon1.PageName = "InterferenceAvoidingSettingPanel1";
// 
// avoidingMinimumLengthButton
// 
resources.ApplyResources(this.avoidingMinimumLengthButton, "avoidingMinimumLengthButton");
this.avoidingMinimumLengthButton.FlatStyle = false;
this.avoidingMinimumLengthButton.Name = "avoidingMinimumLengthButton";
this.avoidingMinimumLengthButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
this.avoidingMinimumLengthButton.ButtonClick += new System.EventHandler(this.AvoidingMinimumLengthButton_ButtonClick);
// 
// avoidingRangeRouteValueBox
// 
resources.ApplyResources(this.avoidingRangeRouteValueBox, "avoidingRangeRouteValueBox");
this.avoidingRangeRouteValueBox.Name = "avoidingRangeRouteValueBox";
this.avoidingRangeRouteValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// avoidingRangeBeamPenetrationValueBox
// 
resources.ApplyResources(this.avoidingRangeBeamPenetrationValueBox, "avoidingRangeBeamPenetrationValueBox");
this.avoidingRangeBeamPenetrationValueBox.Name = "avoidingRangeBeamPenetrationValueBox";
this.avoidingRangeBeamPenetrationValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// avoidingRangeUnderBeamValueBox
// 
resources.ApplyResources(this.avoidingRangeUnderBeamValueBox, "avoidingRangeUnderBeamValueBox");
this.avoidingRangeUnderBeamValueBox.Name = "avoidingRangeUnderBeamValueBox";
this.avoidingRangeUnderBeamValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// labelAvoidDistance
// 
resources.ApplyResources(this.labelAvoidDistance, "labelAvoidDistance");
this.labelAvoidDistance.Name = "labelAvoidDistance";
// 
// avoidingRangeMachineValueBox
// 
resources.ApplyResources(this.avoidingRangeMachineValueBox, "avoidingRangeMachineValueBox");
this.avoidingRangeMachineValueBox.Name = "avoidingRangeMachineValueBox";
this.avoidingRangeMachineValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// avoidingRangeColumnValueBox
// 
resources.ApplyResources(this.avoidingRangeColumnValueBox, "avoidingRangeColumnValueBox");
this.avoidingRangeColumnValueBox.Name = "avoidingRangeColumnValueBox";
this.avoidingRangeColumnValueBox.ValueType = ValleLia.Forms.Controls.ValueType.WorldXY;
// 
// cancelButton
// 
resources.ApplyResources(this.cancelButton, "cancelButton");
this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
this.cancelButton.Name = "cancelButton";
// 
// okButton
// 
resources.ApplyResources(this.okButton, "okButton");
this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
this.okButton.Name = "okButton";
// 
// InterferenceAvoidingSettingDialog
// 
resources.ApplyResources(this, "$this");
this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
this.CancelButton = this.cancelButton;
this.Controls.Add(this.cancelButton);
this.Controls.Add(this.okButton);
this.Controls.Add(this.groupBox2);
this.Controls.Add(this.groupBox1);
this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
this.MaximizeBox = false;
this.MinimizeBox = false;
this.Name = "InterferenceAvoidingSettingDialog";
this.ShowIcon = false;
this.ShowInTaskbar = false;
this.groupBox2.ResumeLayout(false);
this.groupBox1.ResumeLayout(false);
this.ResumeLayout(false);
}
/// <summary>
/// Adds each range box to group 0 in array order, which sets the order Enter moves focus through
/// them.
/// </summary>
public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
{
foreach( var valueBox in this.avoidingRangeValueBoxes )
list.Add( valueBox, 0 );
GC.KeepAlive(this);}
#endregion

#region ダイアログのパラメータ取得
public void AcquireParameters()
{
foreach( InterferenceSettings.AvoidingRangeObjectType type in Enum.GetValues(typeof(InterferenceSettings.AvoidingRangeObjectType)) )
{
// Negative enum members are skipped, and members whose value is not below the array length have no
// box and are not loaded.
if( type < 0 )
continue;
if( type < (InterferenceSettings.AvoidingRangeObjectType)this.avoidingRangeValueBoxes.Length )
this.avoidingRangeValueBoxes[(int)type].ValueDouble = Application.InterferenceSettings.get_AvoidingRange(type);
}
// The list is cleared before refilling so that repeated calls do not pile up duplicates.
avoidingRouteUncheckPurposes.Clear();
foreach( var purpose in Application.InterferenceSettings.AvoidingRouteUncheckPurposes )
{
avoidingRouteUncheckPurposes.Add(purpose);
}
avoidingRouteMaterialPriorityOrder.Clear();
// Copies the contents, so edits to the working list do not reach the settings until
// UpdateParameters.
avoidingRouteMaterialPriorityOrder.AddRange(Application.InterferenceSettings.AvoidingRouteMaterialPriorityOrder);
foreach( InterferenceSettings.AvoidingMinimumLengthRouteType type in Enum.GetValues(typeof(InterferenceSettings.AvoidingMinimumLengthRouteType)) )
{
if( type < 0 )
continue;
// Every non-negative route type gets an entry, which the minimum-length button handler relies on
// when it indexes its seven keys.
avoidingMinimumLengths[type] = Application.InterferenceSettings.get_AvoidingMinimumLength(type);
}
GC.KeepAlive(this);}
#endregion

#region ダイアログのパラメータ更新
public void UpdateParameters()
{
foreach( InterferenceSettings.AvoidingRangeObjectType type in Enum.GetValues(typeof(InterferenceSettings.AvoidingRangeObjectType)) )
{
if( type < 0 )
continue;
ValueBox valueBox= null;
// A type with no matching box keeps its current value in the settings.
if( type < (InterferenceSettings.AvoidingRangeObjectType)this.avoidingRangeValueBoxes.Length )
valueBox = this.avoidingRangeValueBoxes[(int)type];
if( valueBox != null )
Application.InterferenceSettings.set_AvoidingRange(type, valueBox.ValueDouble);
}
// The settings collections are cleared and refilled in place rather than replaced, so other
// holders of them see the new contents.
Application.InterferenceSettings.AvoidingRouteUncheckPurposes.Clear();
foreach( var purpose in avoidingRouteUncheckPurposes )
{
Application.InterferenceSettings.AvoidingRouteUncheckPurposes.Add(purpose);
}
Application.InterferenceSettings.AvoidingRouteMaterialPriorityOrder.Clear();
var avoidingRouteMaterialPriorityOrder = this.avoidingRouteMaterialPriorityOrder;
Application.InterferenceSettings.AvoidingRouteMaterialPriorityOrder.AddRange(avoidingRouteMaterialPriorityOrder);
// Only keys already in the dictionary are written, so if AcquireParameters never ran, no minimum
// length is changed.
foreach( var type in this.avoidingMinimumLengths.Keys )
{
var avoidingMinimumLengths = this.avoidingMinimumLengths;
Application.InterferenceSettings.set_AvoidingMinimumLength(type, avoidingMinimumLengths[type]);
}
// The main form is notified only after every value has been written.
Application.MainForm.InterferenceSettingsChanged();
GC.KeepAlive(this);}
#endregion

private void AvoidingMinimumLengthButton_ButtonClick(object sender, EventArgs e)
{
// The seven values go into the sub-dialog and are copied back only on OK, so Cancel leaves the
// working dictionary unchanged.
var dialog = new InterferenceAvoidingSettingMinimumLengthDialog();
dialog.MinimumLengthPipe = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.Pipe];
dialog.MinimumLengthRectDuct = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.RectDuct];
dialog.MinimumLengthSpiralDuct = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.SpiralDuct];
dialog.MinimumLengthFlexibleDuct = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.FlexibleDuct];
dialog.MinimumLengthCableRack = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.CableRack];
dialog.MinimumLengthCableDuct = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.CableDuct];
dialog.MinimumLengthConduit = this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.Conduit];

if( Application.ModalDialog.Show(dialog) == DialogResult.OK )
{
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.Pipe] = dialog.MinimumLengthPipe;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.RectDuct] = dialog.MinimumLengthRectDuct;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.SpiralDuct] = dialog.MinimumLengthSpiralDuct;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.FlexibleDuct] = dialog.MinimumLengthFlexibleDuct;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.CableRack] = dialog.MinimumLengthCableRack;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.CableDuct] = dialog.MinimumLengthCableDuct;
this.avoidingMinimumLengths[InterferenceSettings.AvoidingMinimumLengthRouteType.Conduit] = dialog.MinimumLengthConduit;
}

GC.KeepAlive(this);}

private void AvoidingPriorityButton_ButtonClick(object sender, EventArgs e)
{
var dialog = new InterferenceAvoidingSettingPriorityDialog();
// The working collections are passed as references, not copies.
dialog.AvoidingRouteUncheckPurposes = this.avoidingRouteUncheckPurposes;
dialog.AvoidingRouteMaterialPriorityOrder = this.avoidingRouteMaterialPriorityOrder;
if( Application.ModalDialog.Show(dialog, "InterferenceAvoidingSettingPriorityDialog.DialogSize") == DialogResult.OK )
{
// On OK the fields are replaced by whatever collections the sub-dialog returns.
this.avoidingRouteUncheckPurposes = dialog.AvoidingRouteUncheckPurposes;
this.avoidingRouteMaterialPriorityOrder = dialog.AvoidingRouteMaterialPriorityOrder;
}

GC.KeepAlive(this);}

/// <summary>
/// The designer components are released only on explicit disposal, and the finally block runs base
/// disposal even if _Dispose throws.
/// </summary>
protected override void Dispose( bool disposing )
 {  try { if( disposing ) _Dispose(); }
	finally { base.Dispose(disposing); }
 }
}
}
