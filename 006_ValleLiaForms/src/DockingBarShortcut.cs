/*
 * Hosts a shortcut panel in a docking bar and shows a placeholder loading panel until the real
 * panel is built. StartLoad reads the user images and the panel info on a worker task. CreatePanel
 * then hands both results to the inner panel, so callers should call WaitLoading first, because
 * CreatePanel does not wait on its own. CreatePanel can also import extra library sheets chosen by
 * bit flags, and it swaps the two panels' visibility once. The interface members after it forward
 * straight to the inner panel, whether or not CreatePanel has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.ShortcutPanel;
using ValleLia.Forms.Docking;
using ValleLia.Tools;

namespace ValleLia.Forms
{
  namespace DockingBar
  {
    /// <summary>
    /// ショートカットバーのコンテナ
    /// </summary>
    public class DockingBarShortcut : DockingControl, IMainFormShortcutBar, IHelpTopic
    {
      /// <summary>
      /// These bit flags are combined in the constructor argument: for example, 3 selects the
      /// generic and 50Hz sheets, and 6 selects the 50Hz and 60Hz sheets.
      /// </summary>
      private const ushort AddSheetGeneric = 1;
      private const ushort AddSheet50Hz = 2;
      private const ushort AddSheet60Hz = 4;
      /// <summary>
      /// The top bit of a ushort; when it is set, CreatePanel ignores the other three flags.
      /// </summary>
      private const ushort AddSheetUser = 32768;

      /// <summary>
      /// Null until StartLoad; IsLoading and WaitLoading treat null as nothing to wait for.
      /// </summary>
      private Task task;
      /// <summary>
      /// Assigned on the worker thread by BackgroundLoad and read once by CreatePanel.
      /// </summary>
      private ImageCollection userImages;
      private ShortcutPanelInfo shortcutPanelInfo;
      /// <summary>
      /// Decides which panel the VisiblePanel setter toggles; it becomes true only at the end of
      /// CreatePanel.
      /// </summary>
      private bool created = false;
      /// <summary>
      /// Keeps the requested visibility so that a value set before creation is applied to the
      /// shortcut panel when it is created.
      /// </summary>
      private bool visiblePanel;
      /// <summary>
      /// Flag set taken from the constructor; 0 skips sheet import entirely.
      /// </summary>
      private ushort isAddSheet;

      /// <summary>
      /// 仮表示のパネル
      /// 画面管理のための処理や移動の負荷軽減を目的とする。
      /// </summary>
      private NowLoadingPanel nowLoadingPanel;

      /// <summary>
      /// 本当に使うパネル
      /// </summary>
      private ShortcutPanel.ShortcutPanel shortcutPanel;

      /// <summary>
      /// コンストラク
      /// </summary>
      public DockingBarShortcut(ushort addLibrarySheet) 
      {
        // Added first and visible by default, so the bar shows the loading panel until CreatePanel
        // runs.
        this.nowLoadingPanel = new NowLoadingPanel();
        this.nowLoadingPanel.Dock = DockStyle.Fill;
        this.Controls.Add(this.nowLoadingPanel);

        this.shortcutPanel = new ShortcutPanel.ShortcutPanel();
        this.shortcutPanel.Dock = DockStyle.Fill;
        // Hidden until CreatePanel has loaded data into it.
        this.shortcutPanel.Visible = false;
        this.Controls.Add(this.shortcutPanel);

        // Starts as true to match the loading panel, which is visible at first.
        this.visiblePanel = true;
        this.isAddSheet = addLibrarySheet;               
      }

      /// <summary>
      /// ロード中かどうか
      /// コンストラクで終了を待つと処理に時間が掛かるのでタスクを使って行う。
      /// 終了するまで初期化に必要な項目をアクセスできない。
      /// </summary>
      public bool IsLoading
      {
        // False both before StartLoad (task is null) and after the task ends; a faulted task also
        // counts as completed.
        get { return null != task && !task.IsCompleted; }
      }

      /// <summary>
      /// ショートカットパネルが作成出去たかどうか。
      /// </summary>
      public bool Created
      {
        get{ return created;}
      }

      public bool VisiblePanel
      {
        get{ return visiblePanel;}
        set
        {
          // The value is stored before either branch runs, so CreatePanel can apply it to the
          // shortcut panel later.
          visiblePanel = value;
          if(created)
            shortcutPanel.Visible = value;
          else
            nowLoadingPanel.Visible = value;
        }
      }

      /// <summary>
      /// 裏で重い処理をできるだけ処理しておく
      /// </summary>
      private void BackgroundLoad()
      {
        // Runs on a thread-pool thread and touches no controls; it only builds the data objects
        // that CreatePanel consumes.
        userImages = new ImageCollection();
        //ユーザー用の画像を読み込む
        string userImagesPath = ShortcutPanel.ShortcutPanel.LibraryPath + "LibraryImages\\";
        userImages.Load(userImagesPath);

        //ショートカットパネルの情報は専用のファイルに保存する
        shortcutPanelInfo = new ShortcutPanelInfo();
        // A panel file saved in the library folder takes precedence; without one, the default copy
        // from the local data files is loaded.
        if(File.Exists(ShortcutPanel.ShortcutPanel.LibraryPath + "LibraryPanel.dat"))
        {
          shortcutPanelInfo.Load(ShortcutPanel.ShortcutPanel.LibraryPath + "LibraryPanel.dat");
        }
        else
        {
          shortcutPanelInfo.Load(Directories.DefaultLocalDataFiles + "LibraryPanel.dat");
        }
      }

      public void StartLoad()
      {
        // A second call replaces the stored task, so IsLoading and WaitLoading track only the
        // latest load.
        task = Task.Factory.StartNew(BackgroundLoad);
      }
 
      /// <summary>
      /// UIを作成するため
      /// </summary>
      public void CreatePanel()
      {
        // The guard makes CreatePanel do its work once; later calls do nothing.
        if(!created)
        {
          shortcutPanel.Load(userImages, shortcutPanelInfo);

          if(isAddSheet != 0)
          {
            // If the folder is missing, import is skipped, but the panel is still marked as
            // created below.
            if (Directory.Exists(Directories.DefaultLocalDataFiles + "LibraryAddSheets"))
            {
              List<string> filenameList = new List<string>();

              // The user flag takes every sheet file in the folder: for example, 32769 imports all
              // files, not only the generic ones.
              if ((isAddSheet & AddSheetUser) != 0)
              {
                string[] filenames = Directory.GetFiles(Directories.DefaultLocalDataFiles + "LibraryAddSheets\\", "*.RebroLibrarySheet");
                // Sorted with the default string comparer, so sheets are imported in name order
                // within each group.
                Array.Sort<string>(filenames);
                filenameList.AddRange(filenames);
              }
              else
              {
                // Each selected flag appends its own sorted group, in the order generic, 50Hz,
                // 60Hz; a file whose name matches two selected patterns is listed once for each.
                if ((isAddSheet & AddSheetGeneric) != 0)
                {
                  string[] filenames = Directory.GetFiles(Directories.DefaultLocalDataFiles + "LibraryAddSheets\\", "*ジェネリック*.RebroLibrarySheet");
                  Array.Sort<string>(filenames);
                  filenameList.AddRange(filenames);
                }

                if ((isAddSheet & AddSheet50Hz) != 0)
                {
                  string[] filenames = Directory.GetFiles(Directories.DefaultLocalDataFiles + "LibraryAddSheets\\", "*50Hz*.RebroLibrarySheet");
                  Array.Sort<string>(filenames);
                  filenameList.AddRange(filenames);
                }

                if ((isAddSheet & AddSheet60Hz) != 0)
                {
                  string[] filenames = Directory.GetFiles(Directories.DefaultLocalDataFiles + "LibraryAddSheets\\", "*60Hz*.RebroLibrarySheet");
                  Array.Sort<string>(filenames);
                  filenameList.AddRange(filenames);
                }
              }

              // The list is never null here; the count check skips the import when no file
              // matched.
              if (filenameList != null && 0 < filenameList.Count)
              {
                //共有モードのときはとりあえず一つに纏める
                bool commonSheetSharingMode = Application.SharingSettings.SharingModeLibrary;
                // With library sharing on, the panel is reloaded with sharing switched off before
                // importing and saving; afterwards the setting is restored and the panel is
                // reloaded again.
                if(commonSheetSharingMode)
                {
                  Application.SharingSettings.SharingModeLibrary = false;
                  shortcutPanel.Load();
                }

                // The sheet selected before import is restored afterwards, whatever sheet
                // ImportSheet leaves selected.
                int current = shortcutPanel.CurrentSheetIndex;
                foreach (string f in filenameList)
                  shortcutPanel.ImportSheet(f);
                shortcutPanel.SetCurrentSheetIndex(current);

                // Persists the imported sheets.
                shortcutPanel.Save();

                if(commonSheetSharingMode)
                {
                  Application.SharingSettings.SharingModeLibrary = true;
                  shortcutPanel.Load();
                }
              }
            }
          }

          // Set before the visibility swap, so later VisiblePanel changes target the shortcut
          // panel.
          created = true;
          shortcutPanel.Visible = visiblePanel;
          // The loading panel stays hidden from now on; VisiblePanel no longer touches it.
          this.nowLoadingPanel.Visible = false;
        }
      }

      /// <summary>
      /// ロードが終わるまで待つ
      /// </summary>
      public void WaitLoading()
      {
        // Returns at once when StartLoad was never called; Task.Wait blocks the caller and
        // rethrows a failure from BackgroundLoad wrapped in an AggregateException.
        if(null != task)
        {
          if(task.IsCompleted)
            return;
          task.Wait();
        }
      }

      #region IMainFromShortcutBar メンバ

      /// <summary>
      /// AboutValvavanCADによるライブラリの追加
      /// </summary>
      public virtual void AddItem(string command, string argument, string name, string group, string imageKey, string userImageKey)
      {
        // The inner panel takes one more argument, and this overload always passes it an empty
        // string.
        shortcutPanel.AddItem(command, argument, name, group, imageKey, userImageKey, "");
      }

      /// <summary>
      /// AboutValvavanCADによるライブラリの追加
      /// </summary>
      public virtual void AddItemWithDialog(string command, string argument, string name, string group, string imageKey, bool isUserParts)
      {
        shortcutPanel.AddItemWithDialog(command, argument, name, group, imageKey, isUserParts);
      }

      /// <summary>
      /// AboutValvavanCADによるライブラリの追加
      /// コピー用
      /// </summary>
      public virtual bool AddItemWithDialogCopy(string command, string argument, bool isPaperEntity, string name, string group, System.Drawing.Image image)
      {
        // Returns whatever the inner panel reports for the copy.
        return shortcutPanel.AddItemWithDialogCopy(command, argument, isPaperEntity, name, group, image);
      }

      /// <summary>
      /// AboutValvavanCADによるライブラリの画像の追加
      /// </summary>
      public virtual void AddUserImages(string imageKey, System.Drawing.Image image)
      {
        shortcutPanel.AddUserImages(imageKey, image);
      }

      /// <summary>
      /// 新しいライブラリのファイル名を取得する
      /// </summary>
      public virtual string GetNewLibraryFilename()
      {
        // A static call, so it works even before the panel is loaded.
        return ShortcutPanel.ShortcutPanel.GetNewLibraryFilename();
      }

      /// <summary>
      /// 編集中かどうか
      /// </summary>
      public virtual bool EditShortcut
      {
        get{ return shortcutPanel.EditShortcut; }
      }
    
      /// <summary>
      /// Hands out the inner panel's current info, which after CreatePanel is the one
      /// BackgroundLoad loaded unless SetShortcutPanelInfo replaced it.
      /// </summary>
      public virtual ShortcutPanelInfo GetShortcutPanelInfo()
      {
        return shortcutPanel.ShortcutPanelInfo;
      }

      public virtual void SetShortcutPanelInfo(ShortcutPanelInfo info)
      {
        shortcutPanel.ShortcutPanelInfo = info;
      }
  
      public virtual void Export(Stream stream)
      {
        shortcutPanel.Export(stream);
      }
          
      public virtual void Import(Stream stream)
      {
        shortcutPanel.Import(stream);
      }

      public virtual void Reset()
      {
        shortcutPanel.Reset();
      }
    
      /// <summary>
      /// The once flag and the result are passed through unchanged.
      /// </summary>
      public virtual bool SharingStart(bool once)
      {
        return shortcutPanel.SharingStart(once);
      }
      
      public virtual bool SharingEnd()
      {
        return shortcutPanel.SharingEnd();
      }
      
      public virtual void SetLocalMode()
      {
        shortcutPanel.SetLocalMode();
      }
      
      public virtual void SetSharingMode()
      {
        shortcutPanel.SetSharingMode();
      }

      public virtual void DeleteAllLibraryFiles()
      {
        shortcutPanel.DeleteAllLibraryFiles();
      }
  
      public virtual void ClearUserImages()
      {
        shortcutPanel.ClearUserImages();
      }
  
      public virtual void ResetTabPanel()
      {
        shortcutPanel.ResetTabPanel();
      }
  
      public virtual void Load()
      {
        shortcutPanel.Load();
      }

      public virtual void Save()
      {
        shortcutPanel.Save();
      }
      #endregion

      #region IHelpTopic メンバ

      public virtual string GetHelpTopic()
      {
        return "Main.ShortcutBar";
      }

      #endregion

    }
  }
}
