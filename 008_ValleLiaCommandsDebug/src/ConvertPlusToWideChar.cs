/*
 * Debug command that runs the plus-to-wide-character conversions on the subset, purpose and layer
 * data files of a folder the user picks. OnStart asks for the folder, then handles
 * PartsSubSetInfos.dat, PurposeInfos.dat and LayerInfos.dat in that order; each is loaded,
 * converted and saved back to the same path. A cancelled dialog or a failed load ends the command
 * at once, so files handled earlier stay rewritten and later ones are left untouched. The success
 * message appears only after all three files are saved.
 */
using System;
using ValleLia.Commands;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
  //=====================================================================
  //     サブセットの＋のプロパティに全角＋を設定するデバックコマンド
  //=====================================================================
  public class ConvertPlusToWideChar : Command
  {
    //=================================================================
    //     コマンドイニシャライズ 2013_08_28
    //=================================================================
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      return true;
    }
    //=================================================================
    //     コマンドスタート 2013_08_28
    //=================================================================
    public override void OnStart()
    {
      //-------------------------------
      //     ＳＴＥＰ１  フォルダを選択
      //-------------------------------
      System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

      folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

      // The dialog starts at the default local data folder; the chosen path is the base for all
      // three file names.
      folderBrowserDialog.SelectedPath = Directories.DefaultLocalDataFiles;
      folderBrowserDialog.Description =
      "検索するパーツシートがあるフォルダを選択してください。";

      // Cancelling the dialog ends the command without touching any file.
      if (ModalDialog.Show(folderBrowserDialog) != System.Windows.Forms.DialogResult.OK)
      {
        this.CommandEnd();
      }
      else
      {
        //-------------------------------
        //     パーツサブセット
        //-------------------------------
        PartsSubSetCreateItem partsSubSetCreateItem;

        partsSubSetCreateItem = new PartsSubSetCreateItem();

        // Load reports success as a bool; on false the command ends before anything is converted
        // or saved.
        if (partsSubSetCreateItem.Load(folderBrowserDialog.SelectedPath + @"\PartsSubSetInfos.dat",
                                       false) != true)
        {
          this.CommandEnd();
        }
        else
        {
          // Both the subset infos and the subset order are converted before the single save, so
          // the file is written once with both changes.
          partsSubSetCreateItem.PartsSubSetInfos.DebugConvertPlusToWideChar();
          partsSubSetCreateItem.PartsSubSetOrder.DebugConvertPlusToWideChar();

          // The save overwrites the file it was loaded from.
          partsSubSetCreateItem.Save(folderBrowserDialog.SelectedPath +
                                     @"\PartsSubSetInfos.dat");

          //-------------------------------
          //     目的
          //-------------------------------
          PurposeCreateItem purposeCreateItem;

          purposeCreateItem = new PurposeCreateItem();

          if (purposeCreateItem.Load(folderBrowserDialog.SelectedPath +
                                     @"\PurposeInfos.dat",
                                     false) != true)
          {
            this.CommandEnd();
          }
          else
          {
            // Purpose data is reached only after the subset file has been saved, so a failure at
            // this stage leaves that file already converted.
            purposeCreateItem.PurposeInfos.DebugSubSetConvertPlusToWideChar();

            purposeCreateItem.Save(folderBrowserDialog.SelectedPath +
                                   @"\PurposeInfos.dat");

            //-------------------------------
            //     種類
            //-------------------------------
            LayerCreateItems layerCreateItems;

            layerCreateItems = new LayerCreateItems();

            // LayerInfos.dat is loaded without the second argument that the other two loads pass.
            if (layerCreateItems.Load(folderBrowserDialog.SelectedPath + @"\LayerInfos.dat")
                != true)
            {
              this.CommandEnd();
            }
            else
            {
              // Every layer item is converted before the whole collection is saved once.
              foreach (LayerCreateItem layerCreateItem in layerCreateItems.Items)
              {
                layerCreateItem.LayerInfos.DebugSubSetConvertPlusToWideChar();
              }

              layerCreateItems.Save(folderBrowserDialog.SelectedPath + @"\LayerInfos.dat");

              // Reached only when all three loads succeeded and all three saves ran.
              MessageBox.Show("正常終了！");
              this.CommandEnd();
            }
          }
        }
      }
    }
    //=================================================================
    //     コマンドエンド 2013_08_28
    //=================================================================
    public override void OnEnd()
    {
      // When the command ends, CancelUpdateEntities is called; the files are changed only through
      // the Save calls in OnStart.
      CancelUpdateEntities();
    }
    //=================================================================
    //     コマンドエンター 2013_08_28
    //=================================================================
    public override void OnEnter()
    {
      // Enter just ends the command, since the conversion is done in OnStart.
      CommandEnd();
    }
    //=================================================================
    //     コマンドエンターステータス 2013_08_28
    //=================================================================
    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;

      GC.KeepAlive(this);
    }
    //=================================================================
    //     コマンドバック 2013_08_28
    //=================================================================
    public override void OnBack()
    {
    }
    //=================================================================
    //     コマンドバックステータス 2013_08_28
    //=================================================================
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;

      GC.KeepAlive(this);
    }
    //-----------------------------------------------------------------
  }
}
