/*
 * Builds the context panel for the route edge start-up setting. It has a combo box of
 * destination-setting titles, a list of the destinations for the chosen title, and a height check
 * box with a length text box. The RouteEdgeStartUpPanel passed to the constructor supplies the
 * starting values, and each handler writes the user's changes back to it, so both objects share
 * that state. InitPanel fills the controls while isCheckedChangedComboBox is false, so the change
 * handlers ignore those changes; after that, each handler saves to the panel and refreshes the
 * controls that depend on it. Rebuilding the list also resizes this control and its parent form to
 * fit the entries.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
namespace ValleLia.Commands.Facility
{
   class RouteEdgeStartUpContextPanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey
   {
   private ValleLia.Forms.Controls.ComboBoxWithHeadline destinationsComboBox;
   private ValleLia.Forms.Controls.TextBoxWithUnit destinationHeightTextBox;
   private System.Windows.Forms.CheckBox destinationHeightCheckBox;
   private ValleLia.Forms.Controls.WheelableNormalListBox destinationListBox;
   /// <summary>
   ///  必要なデザイナー変数です。
   /// </summary>
   private System.ComponentModel.IContainer components;
   /// <summary>
   /// Source of the initial settings, read in InitPanel, and target of every change saved by the
   /// event handlers.
   /// </summary>
   private ValleLia.Commands.Facility.RouteEdgeStartUpPanel panel;
   /// <summary>
   /// Guard flag for the event handlers. It is false while InitPanel loads the controls, so those
   /// changes are not sent back to the panel, and true afterwards.
   /// </summary>
   private bool isCheckedChangedComboBox;
   /// <summary>
   /// コンストラクタ
   /// </summary>
   /// <param name="panel">パネル</param>
   public RouteEdgeStartUpContextPanel( RouteEdgeStartUpPanel panel )
   {
      // The controls must exist before InitPanel fills them, and panel must be assigned first
      // because InitPanel reads its settings.
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont( this );
      this.panel = panel;
      this.InitPanel();
   }
   /// <summary>
   /// コントロールの変数をクリーンアップする必要があります。
   /// </summary>
   protected override void Dispose( bool disposing )
   {
      if (disposing && this.components != null)
      {
         this.components.Dispose();
      }
      base.Dispose( disposing );
   }

   /// <summary>
   /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
   /// コード エディターで変更しないでください。
   /// </summary>
   private void InitializeComponent()
   {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager componentResourceManager = new ComponentResourceManager( typeof (ValleLia.Commands.Facility.RouteEdgeStartUpContextPanel) );
      this.destinationsComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.destinationHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.destinationHeightCheckBox = new System.Windows.Forms.CheckBox();
      this.destinationListBox = new ValleLia.Forms.Controls.WheelableNormalListBox();
      this.SuspendLayout();
      componentResourceManager.ApplyResources( this.destinationsComboBox, "destinationsComboBox" );
      this.destinationsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.destinationsComboBox.Name = "destinationsComboBox";
      this.destinationsComboBox.SelectedIndexChanged += new System.EventHandler( this.DestinationsComboBox_SelectedIndexChanged );
      componentResourceManager.ApplyResources( this.destinationHeightTextBox, "destinationHeightTextBox" );
      this.destinationHeightTextBox.Name = "destinationHeightTextBox";
      this.destinationHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
      this.destinationHeightTextBox.TextChanged += new System.EventHandler( this.DestinationHeightTextBox_TextChanged );
      componentResourceManager.ApplyResources( this.destinationHeightCheckBox, "destinationHeightCheckBox" );
      this.destinationHeightCheckBox.Name = "destinationHeightCheckBox";
      this.destinationHeightCheckBox.UseVisualStyleBackColor = true;
      this.destinationHeightCheckBox.CheckedChanged += new System.EventHandler( this.DestinationHeightCheckBox_CheckedChanged );
      componentResourceManager.ApplyResources( this.destinationListBox, "destinationListBox" );
      this.destinationListBox.Name = "destinationListBox";
      this.destinationListBox.RowsDownButton = null;
      this.destinationListBox.RowsUpButton = null;
      this.destinationListBox.SelectedIndexChanged += new System.EventHandler( this.DestinationListBox_SelectedIndexChanged );
      componentResourceManager.ApplyResources( this, "$this" );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add( this.destinationListBox );
      this.Controls.Add( this.destinationHeightTextBox );
      this.Controls.Add( this.destinationHeightCheckBox );
      this.Controls.Add( this.destinationsComboBox );
      this.Name = "RouteEdgeStartUpContextPanel";
      this.Load += new System.EventHandler( this.RouteEdgeStartUpContextPanel_Load );
      this.ResumeLayout( false );
      this.PerformLayout();
   }

   public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
   {
      // Registers the four inputs, all in group 0, in the order combo box, check box, height text
      // box, list box.
      list.Add( this.destinationsComboBox, 0 );
      list.Add( this.destinationHeightCheckBox, 0 );
      list.Add( this.destinationHeightTextBox, 0 );
      list.Add( this.destinationListBox, 0 );
   }

   //#13241
   /// <summary>
   /// Initializes the panel.
   /// </summary>
   private void InitPanel()
   {
      isCheckedChangedComboBox = false;   // ComboBoxの値変更でイベントが発生しないように修正

      // The combo box is filled before the list because SetupDestinationListBox looks up its
      // entries by the combo box text.
      this.SetupDestinationsComboBox( this.panel.DestinationSetting );

      this.SetupDestinationListBox( this.panel.DestinationTopIndex, this.panel.SelectedDestinationIndex );

      // Because the guard is false, CheckedChanged does nothing here. When the box is checked, the
      // text box state and the stored height are therefore applied directly below.
      this.destinationHeightCheckBox.Checked = this.panel.DestinationHeightChecked;
      if (this.destinationHeightCheckBox.Checked)
      {
         this.destinationHeightTextBox.Enabled = this.destinationHeightCheckBox.Checked;
         this.destinationHeightTextBox.Text = this.panel.DestinationHeight;
      }

      isCheckedChangedComboBox = true;
   }

   /// <summary>
   /// Setups the destinations combo box.
   /// </summary>
   /// <param name="destination">The destination.</param>
   private void SetupDestinationsComboBox( string destination )
   {
      if (this.panel.DestinationSettings == null)
         return;

      List<string> titleList = this.panel.DestinationSettings.GetTitleList();
      if (titleList == null || titleList.Count == 0)
         return;

      this.destinationListBox.Items.Clear();
      foreach (string title in titleList)
      {
         this.destinationsComboBox.Items.Add( title );
      }
      if (this.destinationsComboBox.Items.Count > 0)
      {
         // IndexOf gives a negative value when the saved title is not among the titles, so the
         // selection falls back to the first title.
         int index = this.destinationsComboBox.IndexOf( destination );
         this.destinationsComboBox.SelectedIndex = index >= 0 ? index : 0;
      }
   }

   /// <summary>
   /// Setups the item list box.
   /// </summary>
   /// <param name="topIndex">Index of the top.</param>
   /// <param name="selectedIndex">Index of the selected.</param>
   private void SetupDestinationListBox( int topIndex, int selectedIndex ) //#13241
   {
      if (this.panel.DestinationSettings == null)
         return;

      // The list is cleared before the entries are checked, so a title with no entries leaves it
      // empty.
      this.destinationListBox.Items.Clear();

      DestinationSettingList destinationList = this.panel.DestinationSettings.GetList( this.destinationsComboBox.Text );
      if (destinationList == null || destinationList.Count == 0)
         return;

      // 行先の最大文字数
      int maxLength = 0;
      for (int i = 0; i < destinationList.Count; i++)
      {
         if (maxLength < destinationList[i].Destination.Length)
            maxLength = destinationList[i].Destination.Length;
      }

      // Each destination is padded with spaces until it is one character longer than the longest,
      // so the names start in the same column. For example, with a longest length of 5, "AB" gets
      // 4 spaces to reach length 6, and "ABCDE" gets 1.
      for (int i = 0; i < destinationList.Count; i++)
      {
         string destination = destinationList[i].Destination;
         int spaceCount = 0;
         while (destination.Length + spaceCount <= maxLength)
         {
            destination = destination + " ";
            spaceCount++;
         }

         DestinationSettingsItem item = new DestinationSettingsItem();
         // The saved string is kept as the item ID, and SetDestinationHeight later reads the
         // height from its fourth '|'-separated field.
         item.ID = destinationList[i].SaveString;
         item.Name = destination + " " + destinationList[i].Name;
         this.destinationListBox.Items.Add( item );
      }

      int itemCount = this.destinationListBox.Items.Count;
      // Both stored indexes must fall inside the new item count. Otherwise the selection and
      // scroll position both reset to the first item, as happens after a title change.
      if (selectedIndex >= 0 && selectedIndex < itemCount && topIndex >= 0 && topIndex < itemCount)
      {
         this.destinationListBox.SelectedIndex = selectedIndex;
         this.destinationListBox.TopIndex = topIndex;
      }
      else
      {
         this.destinationListBox.SelectedIndex = 0;
         this.destinationListBox.TopIndex = 0;
      }

      this.SetDestinationHeight( this.destinationListBox.SelectedIndex );
      this.ResizeWidth();
   }

   /// <summary>
   /// Sets the height of the destination.
   /// </summary>
   private void SetDestinationHeight( int index ) //#13241
   {
     // The height comes from the selected item only while the check box is unticked; a ticked box
     // keeps the typed height. An ID with fewer than four fields leaves the text unchanged.
     if (!this.destinationHeightCheckBox.Checked)
     {
        // リストボックスに表示されているか確認
        if (index >= 0 && index < this.destinationListBox.Items.Count)
        {
            DestinationSettingsItem info = this.destinationListBox.Items[index] as DestinationSettingsItem;
            if (info != null)
            {
               string[] strs = info.ID.Split( new char[] { '|' } );
               if (strs != null && strs.Length > 3)
               {
                  this.destinationHeightTextBox.Text = strs[ 3 ];
               }
            }
            else
            {
               this.destinationHeightTextBox.Text = "";
            }
        }
     }
   }

   /// <summary>
   /// Resizes the width.
   /// </summary>
   private void ResizeWidth() //#13241
   {
      if (this.panel.DestinationSettings != null)
      {
         int currentWidth = this.destinationListBox.Width;
         // Difference between the width CalcWindowWidth returns for the list and its current
         // width; a negative difference shrinks the panel.
         int num3 = this.destinationListBox.CalcWindowWidth( currentWidth ) - currentWidth;
         // ListユーザーコントロールのWidth変更
         this.Width += num3;
         // この設定画面が属するフォームの幅を引数の幅に変更
         if (this.ParentForm != null)
         {
            // The 13-unit border allowance goes through DpiHelper.ToDevice, so it scales with the
            // display DPI.
            int requiredWidth = this.Width + DpiHelper.ToDevice( 13 );  // ウィンドウの枠線込み
            this.ParentForm.Width = requiredWidth;
         }
      }
   }

   /// <summary>
   /// Destinations the combo box_ selected index changed.
   /// </summary>
   private void DestinationsComboBox_SelectedIndexChanged( object sender, EventArgs e )
   {
     if (this.isCheckedChangedComboBox)  // イベント抑止フラグ #14015
     {
        // Stores the new title and rebuilds the list with the first entry selected and scrolled to
        // the top.
        this.panel.DestinationSetting = this.destinationsComboBox.Text;
        this.SetupDestinationListBox( 0, 0 );
      }
   }

   /// <summary>
   /// Destinations the list box_ selected index changed.
   /// </summary>
   private void DestinationListBox_SelectedIndexChanged( object sender, EventArgs e )
   {
     if (this.isCheckedChangedComboBox)  // イベント抑止フラグ #14015
     {
        // Saves the selection and scroll position to the panel, which InitPanel later reads back,
        // then refreshes the height for the new item.
        this.panel.SelectedDestinationIndex = this.destinationListBox.SelectedIndex;
        this.panel.DestinationTopIndex = this.destinationListBox.TopIndex;
        this.SetDestinationHeight( this.destinationListBox.SelectedIndex );
     }
   }

   /// <summary>
   /// Destinations the height check box_ checked changed.
   /// </summary>
   private void DestinationHeightCheckBox_CheckedChanged( object sender, EventArgs e )
   {
     if (this.isCheckedChangedComboBox)  // イベント抑止フラグ #14015
     {
        this.panel.DestinationHeightChecked = this.destinationHeightCheckBox.Checked;
        this.destinationHeightTextBox.Enabled = this.destinationHeightCheckBox.Checked;
        // Ticking the box enables the text box and clears it so a height can be typed; unticking
        // reloads the height from the selected item's ID.
        if (this.destinationHeightTextBox.Enabled)
        {
         this.destinationHeightTextBox.Text = "";
        }
        else
        {
         this.SetDestinationHeight( this.destinationListBox.SelectedIndex );
        }
     }
   }

   /// <summary>
   /// Destinations the height text box_ text changed.
   /// </summary>
   private void DestinationHeightTextBox_TextChanged( object sender, EventArgs e )
   {
     // Only a height the user enters with the box ticked is saved; heights filled in from an item
     // ID are not written to the panel.
     if (this.isCheckedChangedComboBox && this.destinationHeightCheckBox.Checked)  // イベント抑止フラグ #14015
     {
        this.panel.DestinationHeight = this.destinationHeightTextBox.Text;
     }
   }

   /// <summary>
   /// Handles the Load event of the panel.
   /// </summary>
   private void RouteEdgeStartUpContextPanel_Load( object sender, EventArgs e )
   {
     // Applies the stored scroll position again once the control has loaded, after InitPanel has
     // already set it.
     this.destinationListBox.TopIndex = this.panel.DestinationTopIndex; //#14015
   }
   }
}
