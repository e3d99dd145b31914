/*
 * A dialog for choosing zones and a passing air speed. The constructor lists every room of the
 * document whose key is not in usedZoneKeys as a checkbox node under a node for its floor, with
 * every node starting checked. After the dialog closes, GetSelectedZoneKeys reads back the keys of
 * the zone nodes that are still checked. The speed starts from a stored parameter with a default
 * of 10. A near-zero speed blocks closing unless the result is Cancel. The speed is written back
 * to the same parameter on every close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
    public class SmokeExhaustAreaEditAutoCreateDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ThreeStateCheckTreeView spaceTreeView;
        private FlatButton uncheckallButton;
        private FlatButton checkallButton;
        private FlatButton plusButton;
        private FlatButton minusButton;
        private Label label2;
        private ValueBox passingAirSpeedValueBox;
        private IContainer components;

        public SmokeExhaustAreaEditAutoCreateDialog( ValleLia.Drawing.Document document, EntityKeySet usedZoneKeys )
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont( this );

            // This runs after InitializeComponent, so it overrides the FormBorderStyle.None set
            // there.
            this.FormBorderStyle = FormBorderStyle.Sizable;

            // Collects only floors that still hold at least one unused zone, so a floor with
            // nothing left gets no node.
            HashSet<string> floorNames = new HashSet<string>();
            List<ValleLia.Drawing.Zone> zones = new List<Zone>();
            foreach( ValleLia.Drawing.Zone myZone in document.GetRoomList( true ) )
            {
                // This is the same ExternalID/ID pair that GetSelectedZoneKeys builds, so returned
                // keys compare with usedZoneKeys.
                EntityKey key = new EntityKey( myZone.ExternalID, myZone.ID );
                if( usedZoneKeys.Contains( key ) )
                {
                    continue;
                }
                zones.Add( myZone );

                if( floorNames.Contains( myZone.BaseFloorName ) == false )
                {
                    floorNames.Add( myZone.BaseFloorName );
                }
            }

            // Floor nodes are created first, in FloorHeightSetting order, so the tree follows that
            // order rather than the room list order.
            foreach( FloorHeightSetting.FloorData floorData in document.FloorHeightSetting )
            {
                if( floorNames.Contains( floorData.Name ) )
                {
                    string floorName = floorData.Name;

                    var node = spaceTreeView.Nodes.Add( floorName, floorName );
                    spaceTreeView.SetCheckBox( node, true );
                }
            }

            foreach( Zone myZone in zones )
            {
                string floorName = myZone.BaseFloorName;
                TreeNode[] nodes = this.spaceTreeView.Nodes.Find( floorName, false );
                TreeNode floorNode;

                // A zone whose floor is not in FloorHeightSetting gets a floor node appended after
                // the others, created for the first such zone and reused for the rest.
                if( nodes.Length == 0 )
                {
                    floorNode = this.spaceTreeView.Nodes.Add( floorName, floorName );
                    this.spaceTreeView.SetCheckBox( floorNode, true );
                }
                else
                {
                    floorNode = nodes[ 0 ];
                }

                uint id = myZone.ID;
                uint fileId = myZone.ExternalID;

                string myName = myZone.ZoneName;

                // The node key joins ExternalID and ID with a bar, for example ExternalID 3 and ID
                // 17 give "3|17". The Tag keeps the Zone for GetSelectedZoneKeys.
                TreeNode newSpaceNode = floorNode.Nodes.Add( fileId.ToString() + "|" + id.ToString(), myName );
                newSpaceNode.Tag = myZone;
                this.spaceTreeView.SetCheckBox( newSpaceNode, true );
            }
            this.spaceTreeView.ExpandAll();

            string key_ = @"SmokeExhaustArea.DefaultPassingAirSpeed";
            this.PassingAirSpeed = Parameters.GetDouble( key_, 10 );
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && this.components != null )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( SmokeExhaustAreaEditAutoCreateDialog ) );
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.spaceTreeView = new ThreeStateCheckTreeView();
            this.checkallButton = new FlatButton();
            this.minusButton = new FlatButton();
            this.plusButton = new FlatButton();
            this.uncheckallButton = new FlatButton();
            this.label2 = new Label();
            this.passingAirSpeedValueBox = new ValueBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources( this.cancelButton, "cancelButton" );
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources( this.okButton, "okButton" );
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // spaceTreeView
            // 
            resources.ApplyResources( this.spaceTreeView, "spaceTreeView" );
            this.spaceTreeView.CheckAllButton = this.checkallButton;
            this.spaceTreeView.CollapseAllButton = this.minusButton;
            this.spaceTreeView.ExpandAllButton = this.plusButton;
            this.spaceTreeView.KeepSelectAfterCollapseAll = false;
            this.spaceTreeView.Name = "spaceTreeView";
            this.spaceTreeView.UncheckAllButton = this.uncheckallButton;
            // 
            // checkallButton
            // 
            resources.ApplyResources( this.checkallButton, "checkallButton" );
            this.checkallButton.FlatStyle = false;
            this.checkallButton.Name = "checkallButton";
            this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources( this.minusButton, "minusButton" );
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources( this.plusButton, "plusButton" );
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // uncheckallButton
            // 
            resources.ApplyResources( this.uncheckallButton, "uncheckallButton" );
            this.uncheckallButton.FlatStyle = false;
            this.uncheckallButton.Name = "uncheckallButton";
            this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // passingAirSpeedValueBox
            // 
            resources.ApplyResources( this.passingAirSpeedValueBox, "passingAirSpeedValueBox" );
            this.passingAirSpeedValueBox.Name = "passingAirSpeedValueBox";
            this.passingAirSpeedValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // SmokeExhaustAreaEditAutoCreateDialog
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add( this.passingAirSpeedValueBox );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.uncheckallButton );
            this.Controls.Add( this.checkallButton );
            this.Controls.Add( this.plusButton );
            this.Controls.Add( this.minusButton );
            this.Controls.Add( this.spaceTreeView );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.okButton );
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaEditAutoCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler( this.SmokeExhaustAreaEditAutoCreateDialog_FormClosing );
            this.FormClosed += new FormClosedEventHandler( this.SmokeExhaustAreaEditAutoCreateDialog_FormClosed );
            this.ResumeLayout( false );
        }

        public double PassingAirSpeed
        {
            get
            {
                var value = this.passingAirSpeedValueBox.ValueDouble;
                return value;
            }
            set
            {
                this.passingAirSpeedValueBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// Only second-level zone nodes are examined, and each must be fully Checked. The state of
        /// a floor node is ignored.
        /// </summary>
        public EntityKeys GetSelectedZoneKeys()
        {
            EntityKeys results = new EntityKeys();
            foreach( TreeNode floorNode in this.spaceTreeView.Nodes )
            {
                foreach( TreeNode spaceNode in floorNode.Nodes )
                {
                    if( this.spaceTreeView.GetCheckBoxState( spaceNode ) == ThreeStateCheckTreeView.CheckBoxState.Checked )
                    {
                        // Every zone node gets its Zone Tag in the constructor, so this cast holds
                        // for nodes built there.
                        Zone zoneData = (Zone)spaceNode.Tag;
                        EntityKey zoneKey = new EntityKey( zoneData.ExternalID, zoneData.ID );

                        results.Add( zoneKey );
                    }
                }
            }
            return results;
        }

        private void SmokeExhaustAreaEditAutoCreateDialog_FormClosing( object sender, FormClosingEventArgs e )
        {
            // Validation applies to any result other than Cancel, so cancelling never gets
            // blocked.
            if( this.DialogResult != DialogResult.Cancel )
            {
                if( Calc.IsNearZero( this.PassingAirSpeed ) )
                {
                    ValleLia.Application.MessageBox.ShowError( @"通過風速Vは0にできません。", this.Text );
                    // Cancelling the close keeps the dialog open so the speed can be corrected.
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void SmokeExhaustAreaEditAutoCreateDialog_FormClosed( object sender, FormClosedEventArgs e )
        {
            // This runs on every close, including Cancel, so the typed speed becomes the
            // constructor's next default under the same key.
            string key_ = @"SmokeExhaustArea.DefaultPassingAirSpeed";
            Parameters.set_Double( key_, this.PassingAirSpeed );
        }
    }
}
