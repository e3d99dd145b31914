/*
 * Builds and drives the local settings dialog. Initialize loads page definitions, then loads
 * layout and frame lists from either the local data folder or the shared document folder. It fills
 * the page trees and restores the tab, selected pages and expansion state saved in Parameters.
 * SelectPage finds tree nodes by their text, while GetPagePanel finds them by name and creates
 * their panels on first use; the typed getters reach panels through GetPagePanel. The
 * EnterEditMode, EnterEditModeAndWriteStart and ReadStart methods take shared locks or read/write
 * sessions in a fixed order, ask the user to confirm, and release what they took when a later step
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using StringCollection = System.Collections.Specialized.StringCollection;
using TreeView = System.Windows.Forms.TreeView;

namespace ValleLia.Forms
{
   public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
   {
      /// <summary>
      /// Returns false only when the sharing mode is on and ReadStartDocument fails; in that case
      /// data, layouts, frames and trees are never built. When both category and page are empty,
      /// the dialog restores its previous tab and page and sets savePage; otherwise the given page
      /// is selected.
      /// </summary>
      public bool Initialize( string category, string page, string[] pageArgs, int countDocuments )
      {
         this.countDocuments = countDocuments;

         Icon = ValleLia.Application.Icon.LocalSettings;
         status = new LocalSettingsStatus();

         infos = new SettingsPageInfos();
         // The version options from Info get "Electric" added only when ElectricMode is on and the
         // option is not already present, so it is never listed twice; the list is passed with the
         // file path to infos.Load.
         StringCollection versionOptions = Info.GetOptions();
         if ( Application.ElectricMode == true && versionOptions.Contains( "Electric" ) == false )
         {
            versionOptions.Add( "Electric" );
         }

         System.String fileName = "LocalSettingsInfos.xml";
         // The path is plain concatenation, so Directories.Files must already end with a
         // separator.
         infos.Load( Application.Directories.Files + fileName, versionOptions );

         // The document sharing mode is copied both into sharingModeNewDocumentBf and into
         // SharingModeChecked; the latter decides every branch below and the label's visibility.
         sharingModeNewDocumentBf = Application.SharingSettings.SharingModeDocument;
         SharingModeChecked = Application.SharingSettings.SharingModeDocument;
         labelSharingPath.Text = Application.SharingSettings.PathDocument;
         // Centers the label vertically in Panel1, e.g. a panel 40 high with a 14-high label gives
         // Top = (40 - 14) / 2 = 13.
         labelSharingPath.Top = ( splitContainerInitDrawingPage.Panel1.Height - labelSharingPath.Height ) / 2;
         labelSharingPath.Visible = SharingModeChecked;
         // In sharing mode the shared files are read between ReadStartDocument and the
         // ReadEndDocument call further down; if the start fails, the method returns before
         // anything is loaded.
         if ( SharingModeChecked == true && Application.SharingSettings.ReadStartDocument() == false )
         {
            GC.KeepAlive( this );
            return false;
         }
         // The settings data source is chosen by the same sharing flag as the folder below.
         data = Application.LocalSettingsData.GetData( SharingModeChecked );

         // Both possible base folders are joined directly with "Layouts\\" and "Frames\\", so each
         // must end with a separator.
         string fullDocumentPath = Application.Directories.LocalDataFiles;
         if ( SharingModeChecked == true ) fullDocumentPath = Application.SharingSettings.FullPathDocument;

         // The order file is loaded first so that layoutInfos can be sorted by it right after the
         // layouts in the folder are loaded.
         LayoutOrder layoutOrder = new LayoutOrder();
         layoutOrder.Load( fullDocumentPath + "Layouts\\layoutOrder.xml" );
         layoutInfos = new LayoutInfos();
         layoutInfos.Load( fullDocumentPath + "Layouts\\" );
         layoutInfos.Sort( layoutOrder );

         // Frames follow the same load-then-sort pattern as layouts, using the frame order file.
         FrameOrder frameOrder = new FrameOrder();
         frameOrder.Load( fullDocumentPath + "Frames\\frameOrder.xml" );
         frameInfos = new FrameInfos();
         frameInfos.Load( fullDocumentPath + "Frames\\" );
         frameInfos.Sort( frameOrder );

         // Closes the read session opened above, only in sharing mode, matching the
         // ReadStartDocument call.
         if ( SharingModeChecked == true ) Application.SharingSettings.ReadEndDocument();

         // The position in this list is used as the tab index: SelectPage switches tabControlMain
         // to index k when it finds the page in tree k, so general is tab 0 and initial drawing is
         // tab 1.
         localSettingPageTree = new List<TreeView>();
         localSettingPageTree.Add( treeViewGeneral );
         localSettingPageTree.Add( treeViewInitDraw );

         // The trees must be filled before any node can be expanded or selected below.
         InitializeTreeView();

         bool selectedPage = false;
         // selectedPage is true only when the caller supplied both category and page; pageArgs are
         // forwarded only in that case.
         if ( ( string.IsNullOrEmpty( category ) == false ) && ( string.IsNullOrEmpty( page ) == false ) ) selectedPage = true;
         String subCategory = "";
         // Restore mode: the tab comes from TemporaryParameters (default 0), and the category,
         // sub-category and page come from keys containing that tab index, e.g.
         // "LocalSettingsDialog.1.Category" for tab 1.
         if ( string.IsNullOrEmpty( category ) && string.IsNullOrEmpty( page ) )
         {
            savePage = true;

            tabControlMain.SelectedIndex = TemporaryParameters.GetInt32( "LocalSettingsDialog.SelectedTab", 0 );
            category = Parameters.get_String( "LocalSettingsDialog." + tabControlMain.SelectedIndex + ".Category" );
            subCategory = Parameters.get_String( "LocalSettingsDialog." + tabControlMain.SelectedIndex + ".SubCategory" );
            page = Parameters.get_String( "LocalSettingsDialog." + tabControlMain.SelectedIndex + ".Page" );

            // Re-applies the stored expand state of every root node and its direct children in
            // both trees; a node with no stored value is expanded, because the default passed is
            // true.
            for ( int k = 0; k < localSettingPageTree.Count; k++ )
            {
               foreach ( TreeNode t in localSettingPageTree[k].Nodes )
               {
                  if ( Parameters.GetBoolean( "LocalSettingsDialog.Expand." + t.Name, true ) == true )
                  {
                     t.Expand();
                  }
                  else
                  {
                     t.Collapse();
                  }

                  foreach ( TreeNode c in t.Nodes )
                  {
                     if ( Parameters.GetBoolean( "DrawingExpressionDialog.Expand." + c.Name, true ) == true )
                     {
                        c.Expand();
                     }
                     else
                     {
                        c.Collapse();
                     }
                  }
               }
            }
         }

         // Called with changeTab true, so a match found in the other tree also switches the tab.
         SelectPage( category, subCategory, page );

         // When nothing matched, the first child of the first root is selected, or the root itself
         // when it has no children; an empty tree is left with no selection.
         if ( SelectTabTree.SelectedNode == null )
         {
            if ( SelectTabTree.Nodes.Count > 0 )
            {
               if ( SelectTabTree.Nodes[0].Nodes.Count > 0 )
               {
                  SelectTabTree.SelectedNode = SelectTabTree.Nodes[0].Nodes[0];
               }
               else
               {
                  SelectTabTree.SelectedNode = SelectTabTree.Nodes[0];
               }
            }
         }
         else
         {
            // pageArgs reach the page only when an explicit category and page were given and the
            // lookup actually selected a node.
            if ( selectedPage == true ) //Prepared 引き数でページ切替を受取れるように
            {
               if ( ( pageArgs != null ) && ( pageArgs.Length > 0 ) )
               {
                  NotifyPageArgs( SelectTabTree.SelectedNode, pageArgs );
               }
            }
         }

         //前回の図面コマンド編集設定の表示
         int Idx = tabControlMain.SelectedIndex == 0 ? 1 : 0;
         // Idx is the tab that is not shown, 1 when tab 0 is selected and 0 otherwise, so the
         // saved selection of the hidden tab is read here.
         string categoryInit = Parameters.get_String( "LocalSettingsDialog." + Idx + ".Category" );
         string subCategoryInit = Parameters.get_String( "LocalSettingsDialog." + Idx + ".SubCategory" );
         string pageInit = Parameters.get_String( "LocalSettingsDialog." + Idx + ".Page" );
         // category and page may have been replaced by the restored values; when both are still
         // empty, the tree of the other tab gets its default first node.
         if ( ( string.IsNullOrEmpty( category ) == true ) && ( string.IsNullOrEmpty( page ) == true ) )
         {
            if ( tabControlMain.SelectedIndex == 0 )
            {
               if ( treeViewInitDraw.Nodes.Count > 0 )
               {
                  if ( treeViewInitDraw.Nodes[0].Nodes.Count > 0 )
                  {
                     treeViewInitDraw.SelectedNode = treeViewInitDraw.Nodes[0].Nodes[0];
                  }
                  else
                  {
                     treeViewInitDraw.SelectedNode = treeViewInitDraw.Nodes[0];
                  }
               }
            }
            else
            {
               if ( treeViewGeneral.Nodes.Count > 0 )
               {
                  if ( treeViewGeneral.Nodes[0].Nodes.Count > 0 )
                  {
                     treeViewGeneral.SelectedNode = treeViewGeneral.Nodes[0].Nodes[0];
                  }
                  else
                  {
                     treeViewGeneral.SelectedNode = treeViewGeneral.Nodes[0];
                  }
               }
            }
         }
         else
         {
            // The saved selection of the hidden tab is applied both after a restore and when the
            // caller passed an explicit page; if it does not match, that tree keeps whatever
            // selection it had.
            SelectPage( categoryInit, subCategoryInit, pageInit, false ); // 前回の設定をchangeTab:falseのため、タブは変更されない
         }
         // Only the initial drawing tree gets this last fallback, so it always has a selection
         // when it has nodes.
         if ( treeViewInitDraw.SelectedNode == null )
         {
            if ( treeViewInitDraw.Nodes.Count > 0 )
            {
               if ( treeViewInitDraw.Nodes[0].Nodes.Count > 0 )
               {
                  treeViewInitDraw.SelectedNode = treeViewInitDraw.Nodes[0].Nodes[0];
               }
               else
               {
                  treeViewInitDraw.SelectedNode = treeViewInitDraw.Nodes[0];
               }
            }
         }

         /* ---------- サイズ ---------- */

         Parameters.GetWindowSize( "LocalSettingsDialog", this );
         // Splitter positions are restored with the designer value as the default when nothing was
         // stored.
         splitContainerGeneralMain.SplitterDistance = Parameters.GetDots("LocalSettingsDialog.SplitContainerGeneralWidth", splitContainerGeneralMain.SplitterDistance,false);
         splitContainerInitDrawingMain.SplitterDistance = Parameters.GetDots("LocalSettingsDialog.SplitContainerInitDrawingWidth", splitContainerInitDrawingMain.SplitterDistance,false);
         // Keeps the form reachable up to this point; it does not affect the return value.
         GC.KeepAlive( this );
         return true;
      }

      /// <summary>
      /// Matches nodes by their Text, top-down: category among roots, then the sub-category among
      /// its children, then the page under that. If the sub-category is found but the page is not,
      /// the category node n is selected. If the sub-category is not found, the search moves on to
      /// the next root with the same text. With no sub-category, a page directly under the category
      /// is tried, then the category node itself. When no category matches, the selection stays
      /// unchanged.
      /// </summary>
      public void SelectPage( string category, string subCategory, string page, Boolean changeTab )
      {
         if ( string.IsNullOrEmpty( category ) == false ) //Prepared
         {
            for ( int k = 0; k < localSettingPageTree.Count; k++ )
            {
               foreach ( TreeNode n in localSettingPageTree[k].Nodes )
               {
                  if ( n.Text == category )
                  {
                     if ( string.IsNullOrEmpty( subCategory ) == false )
                     {
                        foreach ( TreeNode c in n.Nodes )
                        {
                           if ( c.Text == subCategory )
                           {
                              if ( string.IsNullOrEmpty( page ) == false )
                              {
                                 foreach ( TreeNode t in c.Nodes )
                                 {
                                    if ( t.Text == page )
                                    {
                                       // The TabCount > k guard keeps a tree that has no matching
                                       // tab from changing the selected tab; the node is still
                                       // selected in its tree.
                                       if ( changeTab && tabControlMain.TabCount > k ) tabControlMain.SelectedIndex = k;
                                       localSettingPageTree[k].SelectedNode = t;
                                       GC.KeepAlive( this );
                                       return;
                                    }
                                 }
                              }
                              //サブカテゴリの下にカテゴリしかない場合
                              {
                                 if ( changeTab && tabControlMain.TabCount > k ) tabControlMain.SelectedIndex = k;
                                 localSettingPageTree[k].SelectedNode = n;
                                 GC.KeepAlive( this );
                                 return;
                              }
                           }
                        }
                        // Skips the page-under-category search when a sub-category was asked for
                        // but not found under this root.
                        continue;
                     }

                     if ( string.IsNullOrEmpty( page ) == false )
                     {
                        foreach ( TreeNode t in n.Nodes )
                        {
                           if ( t.Text == page )
                           {
                              if ( changeTab && tabControlMain.TabCount > k ) tabControlMain.SelectedIndex = k;
                              localSettingPageTree[k].SelectedNode = t;
                              GC.KeepAlive( this );
                              return;
                           }
                        }
                     }
                     //カテゴリの下にページが無い場合
                     {
                        if ( changeTab && tabControlMain.TabCount > k ) tabControlMain.SelectedIndex = k;
                        localSettingPageTree[k].SelectedNode = n;
                        GC.KeepAlive(this);
                        return;
                     }
                  }
               }
            }
         }

         GC.KeepAlive(this);
      }

      /// <summary>
      /// Same lookup with changeTab true, so a match also brings its tab to the front.
      /// </summary>
      public void SelectPage( string category, string subCategory, string page )
      {
         SelectPage( category, subCategory, page, true );
      }

      /// <summary>
      /// Matches by node Name, never by Text, and never matches root nodes. For each child of a
      /// root, when it has children only those grandchildren are tested and the child itself is
      /// skipped; otherwise the child is tested. The panel lives in the node's Tag and is created
      /// by DelayCreatePanel on first request. The method returns null when no node has the key.
      /// </summary>
      public virtual UserControl GetPagePanel( string key )
      {
         for ( int k = 0; k < localSettingPageTree.Count; k++ )
         {
            foreach ( TreeNode c in localSettingPageTree[k].Nodes )
            {
               foreach ( TreeNode t in c.Nodes )
               {
                  if ( t.FirstNode != null )
                  {
                     foreach ( TreeNode n in t.Nodes )
                     {
                        if ( n.Name == key )
                        {
                           // A direct cast, so a Tag holding a non-UserControl object throws
                           // InvalidCastException; the result of DelayCreatePanel is cast with as
                           // and becomes null instead.
                           UserControl t1 = (UserControl)n.Tag;
                           if ( t1 == null )
                           {
                              t1 = DelayCreatePanel( n ) as UserControl;
                           }
                           GC.KeepAlive( this );
                           return t1;
                        }
                     }
                     continue;
                  }

                  if ( t.Name == key )
                  {
                     UserControl t1 = (UserControl)t.Tag;
                     if ( t1 == null )
                     {
                        t1 = DelayCreatePanel( t ) as UserControl;
                     }
                     GC.KeepAlive( this );
                     return t1;
                  }
               }
            }
         }
         GC.KeepAlive( this );
         return null;
      }


      public virtual TextFormatSettings GetTextFormatSettings() //本来はGetPagePanel()で扱える
      {
         // Each typed getter looks up its panel by a fixed key, which may create the panel, then
         // casts it with as. It returns null when the panel is missing or does not implement the
         // interface.
         ILocalSettingsTextFormatPanel panel = GetPagePanel("Commands.General.TextFormatSettingPanel") as ILocalSettingsTextFormatPanel;
         if ( panel == null )
         {
            return null;
         }
         TextFormatSettings t = panel.GetTextFormatSettings();
         GC.KeepAlive( this );
         return t;
      }

      public virtual MeasureStyleSettings GetMeasureStyleSettings() //本来はGetPagePanel()で扱える
      {
         ILocalSettingsMeasureStylePanel panel = GetPagePanel("Commands.General.MeasureStyleSettingPanel") as ILocalSettingsMeasureStylePanel;
         if ( panel == null )
         {
            return null;
         }
         MeasureStyleSettings t = panel.GetMeasureStyleSettings();
         GC.KeepAlive( this );
         return t;
      }

      public virtual CustomPatterns GetCustomPatterns()
      {
         ILocalSettingsCustomPatternsPanel panel = GetPagePanel("Commands.Drawing.CustomPatternsSettingPanel") as ILocalSettingsCustomPatternsPanel;
         if ( panel == null )
         {
            return null;
         }
         CustomPatterns t = panel.GetCustomPatterns();
         GC.KeepAlive( this );
         return t;
      }

      public virtual PartsSubSetInfos GetPartsSubSetInfos()
      {
         // The same panel key serves GetPartsSubSetInfos and GetPartsSubSetOrder, so both read
         // from one panel instance.
         ILocalSettingsPartsSubSetInfosPanel panel = GetPagePanel("Commands.OptionPartsSubsetPanel") as ILocalSettingsPartsSubSetInfosPanel;
         if ( panel == null )
         {
            return null;
         }
         PartsSubSetInfos t = panel.GetPartsSubSetInfos();
         GC.KeepAlive( this );
         return t;
      }

      public virtual PartsSubSetOrder GetPartsSubSetOrder()
      {
         ILocalSettingsPartsSubSetInfosPanel panel = GetPagePanel( "Commands.OptionPartsSubsetPanel" ) as ILocalSettingsPartsSubSetInfosPanel;
         if ( panel == null )
         {
            return null;
         }
         PartsSubSetOrder t = panel.GetPartsSubSetOrder();
         GC.KeepAlive( this );
         return t;
      }

      public virtual PurposeInfos GetPurposeInfos()
      {
         // The same panel key is shared with GetPurposeOrder below.
         ILocalSettingsPurposeInfosPanel panel = GetPagePanel("Commands.Facility.OptionPurposeConfigurePanel") as ILocalSettingsPurposeInfosPanel;
         if ( panel == null )
         {
            return null;
         }
         PurposeInfos t = panel.GetPurposeInfos();
         GC.KeepAlive( this );
         return t;
      }

      public virtual PurposeOrder GetPurposeOrder()
      {
         ILocalSettingsPurposeInfosPanel panel = GetPagePanel("Commands.Facility.OptionPurposeConfigurePanel") as ILocalSettingsPurposeInfosPanel;
         if ( panel == null )
         {
            return null;
         }
         PurposeOrder t = panel.GetPurposeOrder();
         GC.KeepAlive( this );
         return t;
      }

      public virtual LayerCreateItems GetLayerCreateItems() //本来はGetPagePanel()で扱える
      {
         ILocalSettingsLayerCreateItemsPanel panel = GetPagePanel("Commands.Drawing.OptionLayersSettingPanel") as ILocalSettingsLayerCreateItemsPanel;
         if ( panel == null )
         {
            return null;
         }
         LayerCreateItems t = panel.GetLayerCreateItems();
         GC.KeepAlive( this );
         return t;
      }

      /// <summary>
      /// Applies the items only when the panel exists and EnterEditMode succeeds. In sharing mode
      /// that may take the document lock and ask the user. If the shared document changed,
      /// EnterEditMode reloads the pages and returns false, so nothing is applied and the caller
      /// gets false.
      /// </summary>
      public virtual Boolean UpdateLayerCreateItems( LayerCreateItems layerCreateItems )
      {
         ILocalSettingsLayerCreateItemsPanel panel = GetPagePanel("Commands.Drawing.OptionLayersSettingPanel") as ILocalSettingsLayerCreateItemsPanel;
         if ( panel != null && this.EnterEditMode() == true )
         {
            panel.UpdateLayerCreateItems( layerCreateItems );
            GC.KeepAlive( this );
            return true;
         }
         return false;
      }

      // ルート情報変換リストダイアログ
      public virtual StringCollection GetRouteInfomationFormats( String formatType )
      {
         // formatType is passed through unchanged; the panel decides which formats it returns.
         ILocalSettingsRouteInfomationFormatsPanel panel = GetPagePanel( "Commands.Facility.OptionRouteInfomationFormatPanel" ) as ILocalSettingsRouteInfomationFormatsPanel;
         if ( panel == null )
         {
            return null;
         }

         StringCollection t = panel.GetRouteInfomationFormats( formatType );

         GC.KeepAlive( this );
         return t;
      }

      /// <summary>
      /// Locks the shared document only when sharing mode is on and no edit is active. A failed
      /// lock shows the lock info and returns false. If the document changed and updateOnlyIfIsNeed
      /// is true, the method unlocks, reloads the pages and returns false so the caller can retry
      /// on fresh data. A No answer unlocks and returns false; a Yes keeps the lock held. In local
      /// mode the first call just sets isEditingLocalDocument. Any call while editing is already
      /// active returns true.
      /// </summary>
      public virtual Boolean EnterEditMode( Boolean updateOnlyIfIsNeed )
      {
         if ( this.isEditingSharingDocument == false && Application.SharingSettings.SharingModeDocument == true )
         {
            SharingLockInfo t = Application.SharingSettings.LockDocument();
            if ( t.Success == true )
            {
               if ( Application.SharingSettings.IsNeedReadDocument() == true && updateOnlyIfIsNeed == true )
               {
                  Application.MessageBox.ShowInformation( "共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有の設定" );
                  Application.SharingSettings.UnlockDocument();
                  UpdateSharingDocumentPages();
                  return false;
               }
               if ( Application.MessageBox.ShowInformationYesNo( "共有している設定(図面の初期値)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。" + "\n"
                                  + "ダイアログを閉じると編集は終了します。", "共有の設定" ) == DialogResult.Yes )
               {
                  // Tab index 1 holds treeViewInitDraw, so the editing flag and labels are set
                  // only while that tab is shown.
                  if ( tabControlMain.SelectedIndex == 1 ) //sharingTab
                  {
                     // With updateOnlyIfIsNeed false, a changed shared document is reloaded here,
                     // after the lock is held, instead of aborting.
                     if ( Application.SharingSettings.IsNeedReadDocument() == true )
                     {
                        UpdateSharingDocumentPages();
                     }
                     this.isEditingSharingDocument = true;
                     labelDataSharing.Visible = true;
                     sharingToolStripMenuItem.Enabled = false;
                     // Places labelDataSharing just above the vertical middle and the path label
                     // at the middle, e.g. a panel 40 high with a 14-high label gives 6 and 20.
                     int y1 = splitContainerInitDrawingPage.Panel1.Height / 2 - labelDataSharing.Height;
                     labelDataSharing.Top = y1;
                     int y2 = splitContainerInitDrawingPage.Panel1.Height / 2;
                     labelSharingPath.Top = y2;//label位置
                  }
                  GC.KeepAlive( this );
                  return true;
               }
               else
               {
                  Application.SharingSettings.UnlockDocument();
                  GC.KeepAlive( this );
                  return false;
               }
            }
            else
            {
               String caption = "共有の設定";
               Application.MessageBox.ShowError( t.MsgLockInfo, caption );
               GC.KeepAlive( this );
               return false;
            }
         }
         else if ( this.isEditingLocalDocument == false && Application.SharingSettings.SharingModeDocument == false )
         {
            this.isEditingLocalDocument = true;
         }

         return true;
      }

      /// <summary>
      /// Defaults to reloading and failing when the shared document has changed.
      /// </summary>
      public virtual Boolean EnterEditMode()
      {
         return this.EnterEditMode( true );
      }

      /// <summary>
      /// Runs up to six steps in a fixed order: document edit, library lock, parts lock, then
      /// document, library and parts write starts. Each step runs only if its flag is set and every
      /// earlier step succeeded. On failure the write starts and library and parts locks taken so
      /// far are released. On success everything stays held, so the caller must end the writes and
      /// unlock.
      /// </summary>
      public Boolean EnterEditModeAndWriteStart( Boolean isNeedEditDocument, Boolean isNeedEditLibrary, Boolean isNeedEditParts, Boolean isNeedWriteDocument, Boolean isNeedWriteLibrary, Boolean isNeedWriteParts )
      {
         Boolean ret = true;

         Boolean bufEditLibrary = false;
         Boolean bufEditParts = false;

         Boolean bufWriteDocument = false;
         Boolean bufWriteLibrary = false;

         if ( isNeedEditDocument == true )
         {
            // Passing false makes a changed shared document get reloaded rather than fail the
            // step; on success the sharing edit flag is forced on whatever tab is shown.
            if ( this.EnterEditMode( false ) == true )
            {
               this.isEditingSharingDocument = true; //インポート時のための予備対応
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedEditLibrary == true )
         {
            if ( this.EnterEditModeLibraryForImportResetSettings() == true )
            {
               bufEditLibrary = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedEditParts == true )
         {
            if ( this.EnterEditModePartsForImportResetSettings() == true )
            {
               bufEditParts = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedWriteDocument == true )
         {
            if ( Application.SharingSettings.WriteStartDocument() == true )
            {
               bufWriteDocument = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedWriteLibrary == true )
         {
            if ( Application.SharingSettings.WriteStartLibrary() == true )
            {
               bufWriteLibrary = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedWriteParts == true )
         {
            if ( Application.SharingSettings.WriteStartParts() == false )
            {
               ret = false;
            }
         }

         // Rollback ends write sessions before releasing locks; a parts write start needs no
         // rollback because it is the last step, so nothing can fail after it.
         if ( ret == false )
         {
            if ( bufWriteDocument == true )
            {
               Application.SharingSettings.WriteEndDocument();
            }
            if ( bufWriteLibrary == true )
            {
               Application.SharingSettings.WriteEndLibrary();
            }
            if ( bufEditLibrary == true )
            {
               Application.SharingSettings.UnlockLibrary();
            }
            if ( bufEditParts == true )
            {
               Application.SharingSettings.UnlockParts();
            }
         }

         GC.KeepAlive( this );
         return ret;
      }

      /// <summary>
      /// Takes the library lock and asks for confirmation. A No answer releases the lock, and a
      /// failed lock shows its lock info. A true result leaves the lock held for the caller.
      /// </summary>
      public Boolean EnterEditModeLibraryForImportResetSettings()
      {
         SharingLockInfo t = Application.SharingSettings.LockLibrary();
         if ( t.Success == true )
         {
            if ( Application.MessageBox.ShowInformationYesNo( "共有している設定(ライブラリ)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。", "共有の設定" ) == DialogResult.Yes )
            {
               GC.KeepAlive( this );
               return true;
            }
            else
            {
               Application.SharingSettings.UnlockLibrary();
               GC.KeepAlive( this );
               return false;
            }
         }
         else
         {
            String caption = "共有の設定";
            Application.MessageBox.ShowError( t.MsgLockInfo, caption );
            GC.KeepAlive( this );
            return false;
         }
      }

      /// <summary>
      /// Same lock-and-confirm pattern as the library variant, applied to the parts lock.
      /// </summary>
      public Boolean EnterEditModePartsForImportResetSettings()
      {
         SharingLockInfo t = Application.SharingSettings.LockParts();
         if ( t.Success == true )
         {
            if ( Application.MessageBox.ShowInformationYesNo( "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。", "共有の設定" ) == DialogResult.Yes )
            {
               GC.KeepAlive( this );
               return true;
            }
            else
            {
               Application.SharingSettings.UnlockParts();
               GC.KeepAlive( this );
               return false;
            }
         }
         else
         {
            String caption = "共有の設定";
            Application.MessageBox.ShowError( t.MsgLockInfo, caption );
            GC.KeepAlive( this );
            return false;
         }
      }

      /// <summary>
      /// Opens read sessions for document, library and parts in that order, stopping at the first
      /// failure and ending the sessions already opened. If the shared document changed, the user
      /// is told and the pages are reloaded before its read starts. On success every opened session
      /// stays open for the caller to end.
      /// </summary>
      public Boolean ReadStart( Boolean isNeedReadDocument, Boolean isNeedReadLibrary, Boolean isNeedReadParts )
      {
         Boolean ret = true;

         Boolean bufReadDocument = false;
         Boolean bufReadLibrary = false;

         if ( isNeedReadDocument == true )
         {
            if ( Application.SharingSettings.IsNeedReadDocument() == true )
            {
               Application.MessageBox.ShowInformation( "共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有設定の保存" );
               this.UpdateSharingDocumentPages();
            }
            if ( Application.SharingSettings.ReadStartDocument() == true )
            {
               bufReadDocument = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedReadLibrary == true )
         {
            if ( Application.SharingSettings.ReadStartLibrary() == true )
            {
               bufReadLibrary = true;
            }
            else
            {
               ret = false;
            }
         }

         if ( ret == true && isNeedReadParts == true )
         {
            if ( Application.SharingSettings.ReadStartParts() == false )
            {
               ret = false;
            }
         }

         if ( ret == false )
         {
            if ( bufReadDocument == true )
            {
               Application.SharingSettings.ReadEndDocument();
            }
            if ( bufReadLibrary == true )
            {
               Application.SharingSettings.ReadEndLibrary();
            }
         }

         GC.KeepAlive( this );
         return ret;
      }
   }
}
