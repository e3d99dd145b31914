/*
 * Holds the state of one parts placement command: its mode, the selected dialog, tab and list
 * trees, the file type of the parts sheets shown, and lazily built caches of loaded parts sheets
 * for each sheet source. Most answers come from the mode and DlgFileType: the mode flags, which
 * application-wide tree and tree item list to search, which folders hold files, and the dotted
 * keys for stored settings. Remembered control and part values live in SettingsProvider stores
 * keyed by language and store name; the indexer loads them from .dat files on first use and
 * SavePreviousValues writes them back. Part values are keyed "fullID|key" and fall back to
 * parametric values. Editing shared trees needs CustomModeStart to take the sharing lock and
 * CustomModeEnd to save and release it. Other helpers delete user parts by moving sheets into a
 * Delete folder, check tree moves and renames, filter the shown trees per mode, remap old part IDs
 * and compute diffuser surface areas.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Commands.Parts
{
   /// <summary>
   /// サンスポパーツ配置コマンドの引数
   /// </summary>
   /// <remarks></remarks>
   public class SpotPartsCommandArg
   {
      #region SpotPartsModesの定義
      /// <summary>
      /// サンスポパーツのモード
      /// </summary>
      /// <remarks></remarks>
      public enum SpotPartsModes
      {
         /// <summary>
         /// 未定義
         /// </summary>
         /// <remarks></remarks>
         Unknown,

         /// <summary>
         /// 通常
         /// </summary>
         /// <remarks></remarks>
         Normal,

         /// <summary>
         /// 全編集モード
         /// </summary>
         /// <remarks></remarks>
         EditAll,

         /// <summary>
         /// 部材編集モード
         /// </summary>
         /// <remarks></remarks>
         EditParts,

         /// <summary>
         /// 記号編集モード
         /// </summary>
         /// <remarks></remarks>
         EditSymbol,

         /// <summary>
         /// 照度計算
         /// </summary>
         /// <remarks></remarks>
         IlluminationCalculation,

         /// <summary>
         /// 単線記号の参照部材選択
         /// </summary>
         /// <remarks></remarks>
         DesignSymbolRefParts,

         /// <summary>
         /// 切り寸法関連と配置
         /// </summary>
         /// <remarks></remarks>
         CutLengthJointParts,

         /// <summary>
         /// 全編集モード: the name the paste command's parts dialog uses
         /// </summary>
         Edit = EditAll,

         /// <summary>
         /// Parts edit of a machine loaded to the library by the paste command; edited as in
         /// EditAll
         /// </summary>
         EditLibrary = EditAll,
      }

      /// <summary>
      /// Single,Doubleの指示
      /// </summary>
      /// <remarks></remarks>
      public enum SingleTypes
      {
         /// <summary>
         /// 指定なし
         /// </summary>
         /// <remarks></remarks>
         None,

         /// <summary>
         /// Single
         /// </summary>
         /// <remarks></remarks>
         Single,

         /// <summary>
         /// Double
         /// </summary>
         /// <remarks></remarks>
         Double,

         // Not single: SpotPartsEdit names it so.
         Multi = Double,
      }

      /// <summary>
      /// 木構成修正時の登録区分
      /// </summary>
      /// <remarks></remarks>
      public enum TreeEditTypes
      {
         /// <summary>
         /// 不正
         /// </summary>
         /// <remarks></remarks>
         Err,

         /// <summary>
         /// 追加
         /// </summary>
         /// <remarks></remarks>
         Add,

         /// <summary>
         /// 追加（先に古いものは削除）
         /// </summary>
         /// <remarks></remarks>
         Append,

         /// <summary>
         /// 編集
         /// </summary>
         /// <remarks></remarks>
         Edit,

         // The dialogs that check a tree edit (UserPartsCreate*Dialog) name the refusal these ways.
         Error = Err,
         /// <summary>
         /// Error, None, Cancel and ReadOnly all equal Err (0), so a test against any of them is
         /// true for every refusal CheckTreeEdit returns, and a switch cannot list two of these as
         /// separate case labels.
         /// </summary>
         None = Err,
         Cancel = Err,
         ReadOnly = Err,
      }
      #endregion SpotPartsModesの定義

      #region メンバ変数
      // 初期指定部材
      private string defaultTreePath;
      /// <summary>
      /// Full part IDs for the first display; SetDefault and ClearDefault replace them, and
      /// DefaultPartsID and DefaultPartsIDParametric wrap them in a new PartsID on each read.
      /// defaultTreePath starts as null until one of those two methods runs.
      /// </summary>
      private string defaultFullID;
      private string defaultFullIDParametric;
      /// <summary>
      /// Unknown only until the constructor stores the caller's mode; after that only the IsEdit
      /// setter changes it, and every Is… mode property reads it.
      /// </summary>
      private SpotPartsModes spotPartsMode = SpotPartsModes.Unknown;

      /// <summary>
      /// Ten lazily built parts sheet caches, one per sheet source; the matching Load… property
      /// creates each one with its FileType on first read. Some are set back to null by
      /// SelectedLanguage, Reload or the …Clear methods, so the next read builds a new PartsSheets.
      /// </summary>
      private PartsSheets loadPartsSheetsSystem;
      private PartsSheets loadPartsSheetsUserLocal;
      private PartsSheets loadPartsSheetsMakerLocal;
      private PartsSheets loadPartsSheetsUserDesignSymbolLocal;
      private PartsSheets loadPartsSheetsUserSharing;
      private PartsSheets loadPartsSheetsMakerSharing;
      private PartsSheets loadPartsSheetsUserDesignSymbolSharing;
      private PartsSheets loadPartsSheetsLpLuminousLocal;
      private PartsSheets loadPartsSheetsLpMachineLocal;
      private PartsSheets loadPartsSheetsLpLuminousSharing;

      /// <summary>
      /// 直前の設定値（コントロール用)
      /// </summary>
      /// <remarks></remarks>
      private Dictionary<string, SettingsProvider> previousValues;

      /// <summary>
      /// 直前の設定値（間引き用)
      /// </summary>
      /// <remarks></remarks>
      private SettingsProvider previousBuckup = new SettingsProvider();

      /// <summary>
      /// Raw custom-mode flag as last set; IsFolderCustomMode reports it only in a machine dialog,
      /// outside edit mode and off System sheets.
      /// </summary>
      private bool isFolderCustomMode;
      /// <summary>
      /// Chooses the system tree, the system tree items and the language part of the
      /// remembered-value keys; the SelectedLanguage setter may replace a requested language with
      /// an enabled or default one.
      /// </summary>
      private SpotPartsTreeLanguage selectedLanguage = Application.SpotPartsTreeDefaultLanguage;

      /// <summary>
      /// 照明器具ＩＥＳファイル情報（指定配光類の設定値に投影面の長さ)
      /// </summary>
      private LightDistributionDatas loadLightDatas;
      #endregion メンバ変数

      #region パブリックフィールド

      /// <summary>
      /// ダイアログとして開く場合
      /// </summary>
      /// <remarks></remarks>
      public string SelectTreeDialogName = null;

      /// <summary>
      /// FileType
      /// </summary>
      /// <remarks></remarks>
      public PartsSheetFileTypes DlgFileType;

      /// <summary>
      /// コマンド
      /// </summary>
      /// <remarks></remarks>
      public Command Command;

      /// <summary>
      /// 選択したタブツリー
      /// </summary>
      /// <remarks></remarks>
      public SpotPartsTree SelectTreeTab;

      /// <summary>
      /// 選択したリストツリー
      /// </summary>
      /// <remarks></remarks>
      public SpotPartsTree SelectTreeList;

      /// <summary>
      /// 選択したパーツフォルダ
      /// </summary>
      public PartsFolder SelectPartsFolder;

      /// <summary>
      /// When non-empty it becomes the last segment of ParametersKeyDialog, so dialog keys that
      /// differ only in this value stay separate.
      /// </summary>
      public string CmdRibbonKey = null;

      /// <summary>
      /// 回転マトリクス
      /// </summary>
      public Matrix RotateMatrix = Matrix.Identity;

      /// <summary>
      /// Single,Doubleの指定
      /// </summary>
      /// <remarks></remarks>
      public SingleTypes SingleType = SingleTypes.None;

      /// <summary>
      /// 集約しない場合(集約フォルダ配下で操作させない)
      /// </summary>
      /// <remarks></remarks>
      public bool NonAggregate = false;

      /// <summary>
      /// データを切り替え中かどうか（照明器具また開くため）
      /// </summary>
      public bool DataChangeing = false;

      /// <summary>
      /// 共有フォルダの部材をロックしているかどうか
      /// </summary>
      public bool LockedPartsInSharing;
      #endregion パブリックフィールド

      #region 物件の集計データの設定
      /// <summary>
      /// 記憶した設定値
      /// </summary>
      /// <remarks></remarks>
      public SettingsProvider PartsParameters;

      /// <summary>
      /// 記憶した設定値
      /// </summary>
      /// <remarks></remarks>
      public ExchangeNameSettings ExchangeNameSettings = new ExchangeNameSettings();

      /// <summary>
      /// 照明機器モードで配置する照明ユーザー部材があるかどうか
      /// </summary>
      public bool IsLpLuminousUserParts = false;
      /// <summary>
      /// 普通機械モードで配置する機械ユーザー部材があるかどうか
      /// </summary>
      public bool IsLpMachineUserParts = false;

      /// <summary>
      /// 業務区分毎のスティーム整理項目と拾い方
      /// </summary>
      /// <remarks></remarks>
      public Dictionary<string, ValleLia.Tools.StemLinkProperties.PropertyLinkStemCode> StemLinkProperties;
      #endregion 物件の集計データの設定

      #region 編集用メンバ変数

      /// <summary>
      /// 編集するオブジェクト
      /// </summary>
      /// <remarks></remarks>
      public FacilityEntity EditSelectEntityBase;

      /// <summary>
      /// 編集するオブジェクト
      /// </summary>
      /// <remarks></remarks>
      public List<FacilityEntity> EditSelectEntities = null;
      
      public bool EditNotSelect = false;
      public bool EditMixiedSelect = false;

      /// <summary>
      /// When set, IsShowSpotTree in edit mode applies its control-group filter to every tree, not
      /// only to trees that report IsEditLock.
      /// </summary>
      public bool EditListLock = false;
      public bool EditDataSet = false;

      /// <summary>
      /// リビジョンIDをリセットするか（オブジェクト編集時のみ)
      /// </summary>
      public bool EditResetRevisionID = false;

      /// <summary>
      /// リビジョンIDのリセット要否（指定していてよい場合は結果trueになる)
      /// </summary>
      public bool EditEqualsRevisionID = false;

      /// <summary>
      /// プロパティのソート（オブジェクト選択後に設定する）
      /// </summary>
      public bool EditPropertiesSort = false;

      /// <summary>
      /// 集計タグのソート（オブジェクト選択後に設定する）
      /// </summary>
      public StringCollection EditCheckDataKeys = null;

      #endregion 編集用メンバ変数

      /// <summary>
      /// 初期化
      /// </summary>
      /// <remarks></remarks>
      public SpotPartsCommandArg(SpotPartsModes spotPartsMode)
      {
         // The mode is fixed here; the IsEdit setter is the only later change to it in this class.
         this.spotPartsMode = spotPartsMode;

         // StemLinkProperties starts empty rather than null so it can be filled at once;
         // PartsParameters and EditSelectEntities get no such start value.
         StemLinkProperties = new Dictionary<string, ValleLia.Tools.StemLinkProperties.PropertyLinkStemCode>();
      }
      
      #region 読み込んだパーツシート

      /// <summary>
      /// システム部材の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsSystem
      {
         get
         {
            // Created on first read and kept; the SelectedLanguage setter sets the field back to
            // null, so after a language change the next read builds a fresh system set.
            if(loadPartsSheetsSystem == null)
            {
               loadPartsSheetsSystem = new PartsSheets();
               loadPartsSheetsSystem.debug_isSpotPartsLoad = true;
               loadPartsSheetsSystem.FileType = PartsSheetFileTypes.System;
            }
            // GC.KeepAlive(this) only keeps this instance reachable up to this point; it changes
            // no value, here or in the many other members that call it.
            GC.KeepAlive(this);
            return loadPartsSheetsSystem;
         }
      }


      /// <summary>
      /// ユーザー部材(ローカル)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsUserLocal
      {
         get
         {
            // Only LoadPartsSheets and FindPartsItem read this cache in this class, and nothing
            // here resets it, unlike the sharing caches.
            if(loadPartsSheetsUserLocal == null)
            {
               loadPartsSheetsUserLocal = new PartsSheets();
               loadPartsSheetsUserLocal.debug_isSpotPartsLoad = true;
               loadPartsSheetsUserLocal.FileType = PartsSheetFileTypes.UserLocal;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsUserLocal;
         }
      }

      /// <summary>
      /// メーカー提供部材(ローカル)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsMakerLocal
      {
         get
         {
            if(loadPartsSheetsMakerLocal == null)
            {
               loadPartsSheetsMakerLocal = new PartsSheets();
               loadPartsSheetsMakerLocal.debug_isSpotPartsLoad = true;
               loadPartsSheetsMakerLocal.FileType = PartsSheetFileTypes.MakerLocal;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsMakerLocal;
         }
      }

      /// <summary>
      /// ユーザー記号(Local)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsUserDesignSymbolLocal
      {
         get
         {
            if(loadPartsSheetsUserDesignSymbolLocal == null)
            {
               loadPartsSheetsUserDesignSymbolLocal = new PartsSheets();
               loadPartsSheetsUserDesignSymbolLocal.debug_isSpotPartsLoad = true;
               loadPartsSheetsUserDesignSymbolLocal.FileType = PartsSheetFileTypes.UserDesignSymbolLocal;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsUserDesignSymbolLocal;
         }
      }

      /// <summary>
      /// ユーザー部材(共有フォルダ)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsUserSharing
      {
         get
         {
            // Reset by Reload when shared data must be read again and by
            // LoadPartsSheetsUserSharingClear, so a read after either builds a new set.
            if(loadPartsSheetsUserSharing == null)
            {
               loadPartsSheetsUserSharing = new PartsSheets();
               loadPartsSheetsUserSharing.debug_isSpotPartsLoad = true;
               loadPartsSheetsUserSharing.FileType = PartsSheetFileTypes.UserSharing;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsUserSharing;
         }
      }

      /// <summary>
      /// メーカー提供部材(共有フォルダ)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsMakerSharing
      {
         get
         {
            if(loadPartsSheetsMakerSharing == null)
            {
               loadPartsSheetsMakerSharing = new PartsSheets();
               loadPartsSheetsMakerSharing.debug_isSpotPartsLoad = true;
               loadPartsSheetsMakerSharing.FileType = PartsSheetFileTypes.MakerSharing;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsMakerSharing;
         }
      }

      /// <summary>
      /// ユーザー記号(共有フォルダ)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsUserDesignSymbolSharing
      {
         get
         {
            // Reload is the only member that resets it, together with the other two sharing
            // caches.
            if(loadPartsSheetsUserDesignSymbolSharing == null)
            {
               loadPartsSheetsUserDesignSymbolSharing = new PartsSheets();
               loadPartsSheetsUserDesignSymbolSharing.debug_isSpotPartsLoad = true;
               loadPartsSheetsUserDesignSymbolSharing.FileType = PartsSheetFileTypes.UserDesignSymbolSharing;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsUserDesignSymbolSharing;
         }
      }
      /// <summary>
      /// ユーザーの照明ユーザー部材でしか使用しない(ローカル)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsLpLuminousLocal
      {
         get
         {
            // FindPartsItem reads this for IDs that report IsLpLuminousSheet when the dialog's
            // file type is not one of the sharing types.
            if (loadPartsSheetsLpLuminousLocal == null)
            {
               loadPartsSheetsLpLuminousLocal = new PartsSheets();
               loadPartsSheetsLpLuminousLocal.debug_isSpotPartsLoad = true;
               loadPartsSheetsLpLuminousLocal.FileType = PartsSheetFileTypes.LpLuminousLocal;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsLpLuminousLocal;
         }
      }
      /// <summary>
      /// ユーザーの機械ユーザー部材でしか使用しない(ローカル)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsLpMachineLocal
      {
         get
         {
            if (loadPartsSheetsLpMachineLocal == null)
            {
               loadPartsSheetsLpMachineLocal = new PartsSheets();
               loadPartsSheetsLpMachineLocal.debug_isSpotPartsLoad = true;
               loadPartsSheetsLpMachineLocal.FileType = PartsSheetFileTypes.LpMachineLocal;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsLpMachineLocal;
         }
      }
      /// <summary>
      /// ユーザーの照明ユーザー部材でしか使用しない(共有)の読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheetsLpLuminousSharing
      {
         get
         {
            // FindPartsItem reads this for luminous IDs in any sharing dialog; Reload does not
            // reset it.
            if (loadPartsSheetsLpLuminousSharing == null)
            {
               loadPartsSheetsLpLuminousSharing = new PartsSheets();
               loadPartsSheetsLpLuminousSharing.debug_isSpotPartsLoad = true;
               loadPartsSheetsLpLuminousSharing.FileType = PartsSheetFileTypes.LpLuminousSharing;
            }
            GC.KeepAlive(this);
            return loadPartsSheetsLpLuminousSharing;
         }
      }

      /// <summary>
      /// FileTypeに対応した読み込んだパーツシート
      /// </summary>
      public PartsSheets LoadPartsSheets
      {
         get
         {
            // Maps the six user, maker and symbol file types to their caches; System,
            // UserDesignSymbol and the Lp types fall through to the system set below.
            switch(this.DlgFileType)
            {
               case ValleLia.Databases.PartsSheetFileTypes.UserLocal:
                  return this.LoadPartsSheetsUserLocal;
               case ValleLia.Databases.PartsSheetFileTypes.UserSharing:
                  return this.LoadPartsSheetsUserSharing;
               case ValleLia.Databases.PartsSheetFileTypes.MakerLocal:
                  return this.LoadPartsSheetsMakerLocal;
               case ValleLia.Databases.PartsSheetFileTypes.MakerSharing:
                  return this.LoadPartsSheetsMakerSharing;
               case ValleLia.Databases.PartsSheetFileTypes.UserDesignSymbolLocal:
                  return this.LoadPartsSheetsUserDesignSymbolLocal;
               case ValleLia.Databases.PartsSheetFileTypes.UserDesignSymbolSharing:
                  return this.LoadPartsSheetsUserDesignSymbolSharing;
            }
            return this.LoadPartsSheetsSystem;
         }
      }
      #endregion 読み込んだパーツシート

      #region 照光機計算データ
      public LightDistributionDatas LoadLightDatas
      {
         get
         {
            // Built on first read and never replaced, so one set of light distribution data lasts
            // as long as this argument.
            if (loadLightDatas == null)
            {
               loadLightDatas = new LightDistributionDatas();
            }
            return loadLightDatas;
         }
      }
      #endregion 照光機計算データ

      #region モード
      /// <summary>
      /// Scriptからの実行
      /// </summary>
      public bool IsScript
      {
         // A missing Command reads as false rather than throwing; the == true turns the nullable
         // result into a plain bool.
         get { return Command?.IsScriptCommand == true; }
      }

      /// <summary>
      /// 編集用の起動
      /// </summary>
      public bool IsEdit
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.EditAll
                || this.spotPartsMode == SpotPartsModes.EditParts
                || this.spotPartsMode == SpotPartsModes.EditSymbol;
         }
         // The mode decides it: setting it on a start that is no edit makes it an edit of all;
         // an edit mode already set stays.
         set
         {
            // Example: from IlluminationCalculation, setting true gives EditAll and the
            // illumination mode is lost; from EditParts, setting true keeps EditParts.
            if(value && !this.IsEdit)
            {
               this.spotPartsMode = SpotPartsModes.EditAll;
            }
            else if(!value && this.IsEdit)
            {
               // Leaving an edit mode lands on Normal, not on the mode the argument was built
               // with; setting false outside edit changes nothing.
               this.spotPartsMode = SpotPartsModes.Normal;
            }
         }
      }

      /// <summary>
      /// 編集用の起動
      /// </summary>
      public bool IsEditAll
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.EditAll;
         }
      }

      /// <summary>
      /// 編集用の起動
      /// </summary>
      public bool IsEditParts
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.EditParts;
         }
      }

      /// <summary>
      /// 編集用の起動
      /// </summary>
      public bool IsEditSymbol
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.EditSymbol;
         }
      }

      /// <summary>
      /// 照度計算用の起動
      /// </summary>
      public bool IsIlluminationCalculation
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.IlluminationCalculation;
         }
      }

      /// <summary>
      /// 単線記号の参照部材選択
      /// </summary>
      public bool IsDesignSymbolRefParts
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.DesignSymbolRefParts;
         }
      }

      /// <summary>
      /// カスタマイズ可能かどうか
      /// </summary>
      public bool IsEnabledCustomize
      {
         get
         {
            // Of all the modes only Normal and Unknown pass these four tests, so customizing is
            // allowed only there.
            return !this.IsEdit && !this.IsIlluminationCalculation
                 && !this.IsDesignSymbolRefParts && !this.IsCutLengthJointParts;
         }
      }

      /// <summary>
      /// 切り寸法関連と配置
      /// </summary>
      public bool IsCutLengthJointParts
      {
         get
         {
            return this.spotPartsMode == SpotPartsModes.CutLengthJointParts;
         }
      }

      /// <summary>
      /// 機器器具でのリスト選択かどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsMachineDlg
      {
         get
         {
            // True when the dialog name is "機器･器具[部材]" or "単線記号[部材]", or the tab or list carries
            // one of the four command IDs; a null tab or list counts as no match through ?. . A
            // match leaves the empty branch and reaches the true below. RootTree,
            // GetSpotPartsTreeItems and IsFolderCustomMode depend on this.
            if(this.SelectTreeDialogName == "機器･器具[部材]"
            || this.SelectTreeDialogName == "単線記号[部材]"
               || this.SelectTreeTab?.CmdID == "TabCollectingPipe" || this.SelectTreeTab?.CmdID == "TabRefrigerantPipeRack"
               || this.SelectTreeList?.CmdID == "PipeTrap" || this.SelectTreeList?.CmdID == "DrainTrap")
            {
            }
            else
            {
               return false;
            }
            GC.KeepAlive(this);
            return true;
         }
      }

      /// <summary>
      /// 機器器具でのリスト選択かどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsPartsCellDlg
      {
         get
         {
            // Both must hold: the tab's command ID is TabCell and the list's is one of the three
            // cell lists; any other tab, or a null tab or list, gives false.
            if(this.SelectTreeTab?.CmdID == "TabCell" )
            {
               if(this.SelectTreeList?.CmdID == "SmallerPvcCell" || this.SelectTreeList?.CmdID == "RainwaterCell"
                  || this.SelectTreeList?.CmdID == "RainwaterPenetrationCell")
               {
                  GC.KeepAlive(this);
                  return true;
               }
            }
            return false;
         }
      }

      /// <summary>
      /// 鋼材でのリスト選択かどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsSteelDlg
      {
         get
         {
            if(this.SelectTreeDialogName == "鋼材[部材]")
            {
               GC.KeepAlive(this);
               return true;
            }
            return false;
         }
      }

      /// <summary>
      /// 建築部材でのリスト選択かどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsArchitectureDlg
      {
         get
         {
            if(this.SelectTreeDialogName == "建築[部材]")
            {
               GC.KeepAlive(this);
               return true;
            }
            return false;
         }
      }

      /// <summary>
      /// システム部材の機械タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsSystemMachineTab
      {
         get
         {
            bool result = false;
            // Needs both the System file type and a tab named exactly "機器･器具"; a null tab fails
            // the name test.
            if(DlgFileType == PartsSheetFileTypes.System
               && this.SelectTreeTab?.Name == "機器･器具")
            {
               result = true;
            }
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// システム部材の記号タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsSystemDesignSymbolTab
      {
         get
         {
            // True only for the UserDesignSymbol file type itself; its Local and Sharing variants
            // are reported by IsUserDesignSymbolTab instead.
            return this.DlgFileType == PartsSheetFileTypes.UserDesignSymbol;
         }
      }

      /// <summary>
      /// ユーザー部材の機械タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsUserPartsTab
      {
         get
         {
            // A null tab gives false, since a null result is not equal to true.
            bool result = this.SelectTreeTab?.IsUserPartsTab() == true;
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// The dialog is the one of the electric design symbols (its tree "電気単線記号[部材]").
      /// </summary>
      public bool IsElectricDesignSymbol
      {
         get { return this.SelectTreeDialogName == "電気単線記号[部材]"; }
      }

      /// <summary>
      /// メーカー提供部材の機械タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsMakerPartsTab
      {
         get
         {
            // Local and sharing maker sheets both count.
            if(this.DlgFileType == PartsSheetFileTypes.MakerLocal
               || this.DlgFileType == PartsSheetFileTypes.MakerSharing)
            {
               return true;
            }
            return false;
         }
      }

      /// <summary>
      /// ユーザー記号の記号タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsUserDesignSymbolTab
      {
         get
         {
            if(this.DlgFileType == PartsSheetFileTypes.UserDesignSymbolLocal
               || this.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing)
            {
               return true;
            }
            return false;
         }
      }

      /// <summary>
      /// システム記号またはユーザー記号の記号タブかどうか
      /// </summary>
      /// <remarks></remarks>
      public bool IsDesignSymbolTab
      {
         get
         {
            // True for UserDesignSymbol, UserDesignSymbolLocal and UserDesignSymbolSharing, the
            // union of IsSystemDesignSymbolTab and IsUserDesignSymbolTab.
            if(this.DlgFileType != PartsSheetFileTypes.UserDesignSymbol && !this.IsUserDesignSymbolTab)
            {
               return false;
            }
            else
            {
               return true;
            }
         }
      }

      /// <summary>
      /// Custom mode on a design symbol tab.
      /// </summary>
      public bool IsDesignSymbolCustomMode
      {
         // IsFolderCustomMode also needs IsMachineDlg, edit mode off and a non-System file type,
         // so all of those must hold as well as a design symbol file type.
         get { return this.IsDesignSymbolTab && this.IsFolderCustomMode; }
      }

      /// <summary>
      /// The name of the design symbol table file (.dat) of the dialog's tree: the electric
      /// symbols' tree has its own table.
      /// </summary>
      public string DesignSymbolTableName
      {
         get
         {
            // Any dialog name starting with "電気" picks the electric table, so "電気[部材]" does as
            // well as "電気単線記号[部材]"; a null or other name picks "DesignSymbolTable".
            return (this.SelectTreeDialogName != null && this.SelectTreeDialogName.StartsWith("電気")) ? "ElectricDesignSymbolTable" : "DesignSymbolTable";
         }
      }

      /// <summary>
      /// カスタムモードかどうか
      /// </summary>
      public bool IsFolderCustomMode
      {
         get
         {
            // Example: with the flag set, DlgFileType UserLocal in "機器･器具[部材]" reads true;
            // switching DlgFileType to System makes it read false while the stored flag stays set.
            if(this.IsMachineDlg && !this.IsEdit && this.DlgFileType != PartsSheetFileTypes.System)
            {
               if(this.isFolderCustomMode)
               {
                  return true;
               }
            }
            return false;
         }
         set
         {
            // The setter stores the flag unconditionally, so it can show through later once the
            // getter's conditions hold.
            this.isFolderCustomMode = value;
         }
      }
      #endregion モード

      /// <summary>
      /// 室内高さの表示の要否
      /// </summary>
      public bool RoomHeightVisible
      {
         get
         {
            // Shown for the whole "機器･器具[部材]" dialog, or in any dialog whose tab's command ID is
            // TabDiffuser; a null tab gives false.
            if(this.SelectTreeDialogName == "機器･器具[部材]")
            {
               GC.KeepAlive(this);
               return true;
            }
            if(this.SelectTreeTab?.CmdID == "TabDiffuser")
            {
               GC.KeepAlive(this);
               return true;
            }
            return false;
         }
      }

      #region ツリーとパス
      /// <summary>
      /// 選択したダイアログのツリー
      /// </summary>
      public SpotPartsTree SelectTreeDialog
      {
         get
         {
            // Looks the dialog name up in RootTree, so the result depends on DlgFileType and
            // IsMachineDlg as well as the name.
            SpotPartsTree result = this.RootTree.FindTreeByName(this.SelectTreeDialogName);
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// FileTypeに対応したルートのツリー
      /// </summary>
      public SpotPartsTree RootTree
      {
         get
         {
            // Only machine dialogs use the application-wide user, maker and symbol trees; any
            // other dialog, and the System, UserDesignSymbol and Lp types, use the system tree for
            // the selected language.
            if(this.IsMachineDlg)
            {
               switch(this.DlgFileType)
               {
                  case PartsSheetFileTypes.UserLocal:
                     return Application.SpotPartsTreeUserLocal;
                  case PartsSheetFileTypes.UserSharing:
                     return Application.SpotPartsTreeUserSharing;
                  case PartsSheetFileTypes.MakerLocal:
                     return Application.SpotPartsTreeMakerLocal;
                  case PartsSheetFileTypes.MakerSharing:
                     return Application.SpotPartsTreeMakerSharing;
                  case PartsSheetFileTypes.UserDesignSymbolLocal:
                     return Application.SpotPartsTreeUserDesignSymbolLocal;
                  case PartsSheetFileTypes.UserDesignSymbolSharing:
                     return Application.SpotPartsTreeUserDesignSymbolSharing;
               }
            }
            SpotPartsTree result = Application.get_SpotPartsTreeSystem(this.selectedLanguage);
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// 初期指定のツリー
      /// </summary>
      public SpotPartsTree DefaultTree
      {
         get
         {
            // Searches by full path in RootTree on every read, so the result follows later changes
            // of file type, dialog or language.
            SpotPartsTree result = this.RootTree.FindTreeByFullName(this.defaultTreePath);
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// 初期指定の部材ID
      /// </summary>
      public PartsID DefaultPartsID
      {
         get
         {
            // Wraps the stored string in a new PartsID on each read; after ClearDefault it is
            // built from an empty string.
            return new PartsID(this.defaultFullID);
         }
      }

      /// <summary>
      /// 初期指定のパラメトリックの部材ID
      /// </summary>
      public PartsID DefaultPartsIDParametric
      {
         get
         {
            return new PartsID(this.defaultFullIDParametric);
         }
      }

      /// <summary>
      /// 初期指定のダイアログ名
      /// </summary>
      public string DefaultDialogName
      {
         get
         {
            // Example: "配管[部材]\\管\\継手" gives "配管[部材]". Split always returns at least one element,
            // so an empty path gives "". SetDefault or ClearDefault must have run first, since
            // defaultTreePath starts as null.
            string[] names = this.defaultTreePath.Split(new char[] { '\\' });
            if(names != null && names.Length > 0)
            {
               GC.KeepAlive(this);
               return names[0];
            }
            return "";
         }
      }

      /// <summary>
      /// 初期指定のツリーのパス
      /// </summary>
      public string DefaultTreePath
      {
         get
         {
            return this.defaultTreePath;
         }
      }

      /// <summary>
      /// 初期指定の部材ID
      /// </summary>
      public string DefaultFullID
      {
         get
         {
            return this.defaultFullID;
         }
      }

      /// <summary>
      /// FileTypeに対応したパーツシートのフォルダ
      /// </summary>
      public string PathUserParts
      {
         get
         {
            // UserLocal, System and every type not listed fall to the local user parts folder.
            // DeleteFilePartsItem and DeleteIconSpotTree append names straight onto this value
            // without adding a separator.
            string result;
            switch(this.DlgFileType)
            {
               case PartsSheetFileTypes.UserSharing:
                  result = Application.SharingSettings.FullPathPartsSheet;
                  break;
               case PartsSheetFileTypes.MakerLocal:
                  result = Application.Directories.Parts.CommonMakerParts;
                  break;
               case PartsSheetFileTypes.MakerSharing:
                  result = Application.SharingSettings.FullPathMakerPartsSheet;
                  break;
               case PartsSheetFileTypes.UserDesignSymbolLocal:
                  result = Application.Directories.Parts.CommonUserDesignSymbol;
                  break;
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  result = Application.SharingSettings.FullPathDesignSymbolSheet;
                  break;
               default:
                  result = Application.Directories.Parts.CommonUserParts;
                  break;
            }
            GC.KeepAlive(this);
            return result;
         }
      }

      /// <summary>
      /// FileTypeに対応したアイコンのフォルダ
      /// </summary>
      public string PathUserPartsIcon
      {
         get
         {
            // Same type-to-location mapping as PathUserParts, but to the icon folders;
            // DeleteIconSpotTree does not use it and builds PathUserParts + "Icon\\" instead.
            string result;
            switch(this.DlgFileType)
            {
               case PartsSheetFileTypes.UserSharing:
                  result = Application.SharingSettings.FullPathPartsIcon;
                  break;
               case PartsSheetFileTypes.MakerLocal:
                  result = Application.Directories.Parts.CommonMakerPartsIcon;
                  break;
               case PartsSheetFileTypes.MakerSharing:
                  result = Application.SharingSettings.FullPathMakerPartsIcon;
                  break;
               case PartsSheetFileTypes.UserDesignSymbolLocal:
                  result = Application.Directories.Parts.CommonUserDesignSymbolIcon;
                  break;
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  result = Application.SharingSettings.FullPathDesignSymbolIcon;
                  break;
               default:
                  result = Application.Directories.Parts.CommonUserPartsIcon;
                  break;
            }
            GC.KeepAlive(this);
            return result;
         }
      }
      #endregion ツリーとパス

      #region パラメータのキー
      /// <summary>
      /// パラメータのキー
      /// </summary>
      public virtual string ParametersKey
      {
         get
         {
            // Root of every parameter key below; a subclass may override it to give its own key
            // family.
            return "Cmd.Parts.SpotParts";
         }
      }

      /// <summary>
      /// コマンドのパラメータのキー
      /// </summary>
      public virtual string ParametersKeyCommand
      {
         get
         {
            string key = this.ParametersKey;
            // Example: with the dialog "配管[部材]" found, the key is "Cmd.Parts.SpotParts.配管[部材]";
            // when the dialog is not found the result is "" rather than the bare root.
            if(this.SelectTreeDialog != null)
            {
               key = key + "." + this.SelectTreeDialog.Name;
               GC.KeepAlive(this);
               return key;
            }
            GC.KeepAlive(this);
            return "";
         }
      }

      /// <summary>
      /// ダイアログのパラメータのキー
      /// </summary>
      public virtual string ParametersKeyDialog
      {
         get
         {
            string key = this.ParametersKey;
            // System and any type not listed add no segment, so System keys go straight from the
            // root to the dialog name.
            switch(this.DlgFileType)
            {
               case PartsSheetFileTypes.UserLocal:
                  key = key + ".UserLocal";
                  break;
               case PartsSheetFileTypes.UserSharing:
                  key = key + ".UserSharing";
                  break;
               case PartsSheetFileTypes.MakerLocal:
                  key = key + ".MakerLocal";
                  break;
               case PartsSheetFileTypes.MakerSharing:
                  key = key + ".MakerSharing";
                  break;
               case PartsSheetFileTypes.UserDesignSymbolLocal:
                  key = key + ".UserDesignSymbolLocal";
                  break;
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  key = key + ".UserDesignSymbolSharing";
                  break;
            }
            // Example: UserLocal, dialog "機器･器具[部材]" and CmdRibbonKey "R" give
            // "Cmd.Parts.SpotParts.UserLocal.機器･器具[部材].R"; without a dialog the whole key is "",
            // and the tab and list keys then stay "" too.
            if(this.SelectTreeDialog != null)
            {
               key = key + "." + this.SelectTreeDialog.Name;
               if(!string.IsNullOrEmpty(this.CmdRibbonKey))
               {
                  key = key + "." + this.CmdRibbonKey;
               }
               GC.KeepAlive(this);
               return key;
            }
            return "";
         }
      }

      /// <summary>
      /// タブのパラメータのキー
      /// </summary>
      public virtual string ParametersKeyTab
      {
         get
         {
            string key = this.ParametersKeyDialog;
            // An empty dialog key or a null tab gives "", so every deeper key is empty once a
            // level above is missing.
            if(!string.IsNullOrEmpty(key) && this.SelectTreeTab != null)
            {
               key = key + "." + this.SelectTreeTab.Name;
               GC.KeepAlive(this);
               return key;
            }
            GC.KeepAlive(this);
            return "";
         }
      }

      /// <summary>
      /// リストのパラメータのキー
      /// </summary>
      public virtual string ParametersKeyList
      {
         get
         {
            // Example: the tab key "Cmd.Parts.SpotParts.配管[部材].管" with a list named "継手" gives
            // "Cmd.Parts.SpotParts.配管[部材].管.継手".
            string key = this.ParametersKeyTab;
            if(!string.IsNullOrEmpty(key) && this.SelectTreeList != null)
            {
               key = key + "." + this.SelectTreeList.Name;
               GC.KeepAlive(this);
               return key;
            }
            GC.KeepAlive(this);
            return "";
         }
      }

      /// <summary>
      /// 以前のリストのパラメータのキー
      /// </summary>
      public virtual string OldParametersKeyList
      {
         get
         {
            // Builds the dialog key, then the list's parent name, then the list name, without the
            // selected tab's own segment; when the list's parent is the selected tab the result
            // equals ParametersKeyList. A null parent leaves just the dialog key plus the list
            // name.
            string key = this.ParametersKeyDialog;
            if(!string.IsNullOrEmpty(key) && this.SelectTreeList != null)
            {
               SpotPartsTree parent = this.SelectTreeList.Parent;
               if(parent != null)
               {
                  key = key + "." + parent.Name;
               }
            }
            if(!string.IsNullOrEmpty(key) && this.SelectTreeList != null)
            {
               key = key + "." + this.SelectTreeList.Name;
               GC.KeepAlive(this);
               return key;
            }
            GC.KeepAlive(this);
            return "";
         }
      }
      #endregion パラメータのキー

      /// <summary>
      /// 選択した言語
      /// </summary>
      public SpotPartsTreeLanguage SelectedLanguage
      {
         get
         {
            return this.selectedLanguage;
         }
         set
         {
            // The requested value is stored first and then corrected: with language packs enabled,
            // a language not in the enabled list becomes the first enabled one (an empty list
            // keeps the request); with packs disabled the default language always wins.
            this.selectedLanguage = value;
            if(Application.SpotPartsTreeLanguagePack.Enabled)
            {
               List<SpotPartsTreeLanguage> languages = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
               if(!languages.Contains(this.selectedLanguage) && languages.Count >= 1)
               {
                  this.selectedLanguage = languages[0];
               }
            }
            else
            {
               this.selectedLanguage = Application.SpotPartsTreeDefaultLanguage;
            }
            // The system sheets cache belongs to the old language, so it is dropped and rebuilt on
            // the next read.
            this.loadPartsSheetsSystem = null;

            // Tab and list are found again by command ID in the new language's tree; SelectTreeTab
            // and SelectTreeList are not replaced, only defaultTreePath is.
            SpotPartsTree tab = this.SelectTreeTab;
            if(tab != null)
            {
               tab = this.FindInitTree(tab.CmdID, "");
            }
            SpotPartsTree list = null;
            if(this.SelectTreeList != null)
            {
               list = this.FindInitTree(this.SelectTreeList.CmdID, "");
            }
            // The list's path is preferred; if the list is not found the tab's path is used, and
            // if neither is found defaultTreePath keeps its old value.
            if(list != null)
            {
               this.defaultTreePath = this.FindInitTreePath(list.CmdID, "");
            }
            else if(tab != null)
            {
               this.defaultTreePath = this.FindInitTreePath(tab.CmdID, "");
            }
         }
      }

      #region 木構成
      /// ヒエラルキー構成
      ///－設備工事
      ///　－配管
      ///　　－管
      ///　　　－スチールパイプ
      ///　　　　－Ａ
      ///　　　　　－黒管Ａ　配管用炭素鋼鋼管（１０Ａ（１／８Ｘ３０））
      ///　　－継手
      ///　　　－スチール継手
      ///　　　　－Ａ
      ///　　　　　－絞りエルボ　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０Ａ）
      ///　　　　　－レジューサ　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０ｘ８）
      ///　　　　　－ユニオン　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０Ａ）
      ///
      /// 　　－局所通気設管　→　機器器具
      /// 　　　－スチールパイプ
      /// 　　　　－Ａ
      /// 　　　　　－黒管Ａ　配管用炭素鋼鋼管（１０Ａ（１／８Ｘ３０））
      /// 　　　－スチール継手
      /// 　　　　－Ａ
      /// 　　　　　－絞りエルボ　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０Ａ）
      /// 　　　　　－レジューサ　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０ｘ８）
      /// 　　　　　－ユニオン　配管用炭素鋼鋼管用鋼製可鍛鋳鉄製管継手（１０Ａ）
      /// 　機器器具
      /// 　　－機器係数
      /// 　　　－器具係数
      /// 　　　　－一般形　器具給水負荷単位一般形による股別給水負荷単位数の算定
      /// 　　－取付金物
      /// 　　　－配管取付金物
      /// 　　　　－Ｃクランプ　サドル型　金めっきＣ－１０Ａ
      /// 　　　－ダクト取付金物
      /// 　　　　－Ｃクランプ　ハンガー金具式　Ｖバンド
      ///
      /// スパート部材では、祖先と子孫の間で同じ名前は使用できない。
      /// ただし、配管の管と継手のような並び位置効果はある。

      /// <summary>
      /// 旧バージョンの部材IDを置き換える
      /// </summary>
      private string GetReplaceGuid2008(string guid)
      {
         // Maps a part ID from the old tree layout to the new one using two tables built on every
         // call: items maps exact full IDs, folders maps folder IDs to a complete new ID. An exact
         // item match wins over a folder match, and an ID in neither table comes back as its own
         // FullID.
         string[] sizes = new string[] { "15", "20", "25", "32", "40", "50", "65", "80", "100", "125", "150", "200", "250", "300", "350" };
         string[] thicknesses = new string[] { "20", "25", "30", "40", "50" };
         string[] names = new string[] { "10A", "15A", "VP20", "20A", "VP25", "25A", "VP30", "32A", "40A", "50A", "65A", "80A", "90A", "100A",
                                         "125A", "150A", "175A", "200A", "250A", "300A", "350A", "400A" };
         string[] names120H = new string[] { "15A(120H)", "20A(120H)", "25A(120H)", "32A(120H)", "40A(120H)", "50A(120H)", "65A(120H)",
                                             "80A(120H)", "100A(120H)", "125A(180H)", "150A(180H)" };

         // フォルダの置き換え
         Dictionary<string, string> folders = new Dictionary<string, string>();
         // Only the first 14 names are used here, 10A to 100A. Example: index 0 maps
         // "GUID\\2-03-10-01-003\\100" to "GUID\\2-03-10-01-007\\100\\10A(100L)".
         for(int index = 0; index < 14; ++index)
         {
            folders["GUID\\2-03-10-01-003\\" + (100 + index)] = "GUID\\2-03-10-01-007\\" + (100 + index) + "\\" + names[index] + "(100L)";
         }
         // Eleven folders, 100 to 110, each mapped to the same number under the new folder with
         // its names120H entry appended.
         for(int index = 0; index < names120H.Length; ++index)
         {
            folders["GUID\\2-03-10-01-006\\" + (100 + index)] = "GUID\\2-03-10-01-008\\" + (100 + index) + "\\" + names120H[index];
         }
         // All 22 names, folders 100 to 121, each with "(1000L)" appended.
         for(int index = 0; index < names.Length; ++index)
         {
            folders["GUID\\2-03-10-02-001\\" + (100 + index)] = "GUID\\2-03-10-02-004\\" + (100 + index) + "\\" + names[index] + "(1000L)";
         }
         // Folder "10" is a separate key from the numbered "100" and up below, so this entry does
         // not collide with the loop.
         folders["GUID\\2-03-10-02-003\\10"] = "GUID\\2-03-10-02-005\\10\\A(T)1000L";

         // number keeps counting across all sizes instead of restarting, so each size and
         // thickness pair gets its own folder: sizes 0–7 take all five thicknesses (100–139),
         // sizes 8–10 four (140–151), 11–12 three (152–157) and 13–14 two (158–161). Example:
         // "GUID\\2-03-10-02-003\\100" maps to "GUID\\2-03-10-02-005\\100\\15A（20T）1000L".
         int number = 100;
         for(int sizeIndex = 0; sizeIndex < sizes.Length; ++sizeIndex)
         {
            int start = 0;
            // Larger sizes skip the thinnest thicknesses: start is the index of the first
            // thickness kept.
            if(sizeIndex >= 13)
            {
               start = 3;
            }
            else if(sizeIndex >= 11)
            {
               start = 2;
            }
            else if(sizeIndex >= 8)
            {
               start = 1;
            }
            for(int thicknessIndex = start; thicknessIndex < thicknesses.Length; ++thicknessIndex)
            {
               string name = sizes[sizeIndex] + "A（" + thicknesses[thicknessIndex] + "T）1000L";
               folders["GUID\\2-03-10-02-003\\" + number] = "GUID\\2-03-10-02-005\\" + number + "\\" + name;
               number += 1;
            }
         }

         // 部材の置き換え
         Dictionary<string, string> items = new Dictionary<string, string>();
         // Two fixed items that keep their folder number and item name and only change folder.
         items["GUID\\2-06-03-01-003\\100\\16形×2"] = "GUID\\2-06-03-01-007\\100\\16形×2";
         items["GUID\\2-06-03-01-003\\100\\32形×2"] = "GUID\\2-06-03-01-007\\100\\32形×2";

         // Items move from per-size folders (100 + size index) to per-thickness folders (100 +
         // thickness index) and keep their name. Example: size 1 and thickness 2 map
         // "GUID\\2-03-10-01-004\\101\\20A(保温厚30mm)" to "GUID\\2-03-10-01-009\\102\\20A(保温厚30mm)".
         // Here sizes 11–14 all start at index 2.
         for(int sizeIndex = 0; sizeIndex < sizes.Length; ++sizeIndex)
         {
            int start = 0;
            if(sizeIndex >= 11)
            {
               start = 2;
            }
            else if(sizeIndex >= 8)
            {
               start = 1;
            }
            for(int thicknessIndex = start; thicknessIndex < thicknesses.Length; ++thicknessIndex)
            {
               string name = sizes[sizeIndex] + "A(保温厚" + thicknesses[thicknessIndex] + "mm)";
               items["GUID\\2-03-10-01-004\\" + (sizeIndex + 100) + "\\" + name] = "GUID\\2-03-10-01-009\\" + (thicknessIndex + 100) + "\\" + name;
            }
         }

         // Same regrouping into the "-010" folders, but sizes 8–10 keep all thicknesses, 11–12
         // start at index 2 and 13–14 at index 3.
         for(int sizeIndex = 0; sizeIndex < sizes.Length; ++sizeIndex)
         {
            int start = 0;
            if(sizeIndex >= 13)
            {
               start = 3;
            }
            else if(sizeIndex >= 11)
            {
               start = 2;
            }
            for(int thicknessIndex = start; thicknessIndex < thicknesses.Length; ++thicknessIndex)
            {
               string name = sizes[sizeIndex] + "A(保温厚" + thicknesses[thicknessIndex] + "mm)";
               items["GUID\\2-03-10-01-005\\" + (sizeIndex + 100) + "\\" + name] = "GUID\\2-03-10-01-010\\" + (thicknessIndex + 100) + "\\" + name;
            }
         }

         PartsID partsID = new PartsID(guid);
         string result;
         // A folder match returns the mapped ID whole, so the original item part is dropped: any
         // item in "GUID\\2-03-10-01-003\\100" becomes "GUID\\2-03-10-01-007\\100\\10A(100L)".
         if(items.ContainsKey(partsID.FullID))
         {
            result = items[partsID.FullID];
         }
         else if(folders.ContainsKey(partsID.FolderFullID))
         {
            result = folders[partsID.FolderFullID];
         }
         else
         {
            result = partsID.FullID;
         }
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// 単線記号の参照部材を検索する
      /// </summary>
      public PartsItem FindDesignSymbolRefPartsItem(PartsID partsID)
      {
         // Searches with the normal FindPartsItem rules; when the referenced part is not found,
         // the dummy part ID is looked up instead and that result, possibly null, is returned.
         PartsItem partsItem = this.FindPartsItem(partsID);
         if(partsItem == null)
         {
            partsItem = this.FindPartsItem(PartsID.GetDummyPartsID());
         }
         GC.KeepAlive(this);
         return partsItem;
      }

      /// <summary>
      /// 単線記号の参照部材を検索する
      /// </summary>
      public PartsItem FindDesignSymbolRefPartsItem(PartsItem symbolPartsItem)
      {
         // The symbol item supplies the referenced ID through GetDesignSymbolRefPartsID, so
         // symbolPartsItem must not be null.
         PartsItem partsItem = this.FindDesignSymbolRefPartsItem(symbolPartsItem.GetDesignSymbolRefPartsID());
         GC.KeepAlive(this);
         return partsItem;
      }

      /// <summary>
      /// 部材を検索する
      /// </summary>
      public PartsItem FindPartsItem(PartsID partsID, ref PartsSheetFileTypes foundType)
      {
         // A null or empty ID returns null at once and leaves foundType as the caller passed it.
         if(partsID == null || partsID.IsEmpty())
         {
            GC.KeepAlive(this);
            return null;
         }

         PartsItem partsItem;
         // Luminous user parts IDs skip the sheet registry: any sharing dialog type reads the
         // shared luminous sheets, every other type the local ones.
         if(partsID.IsLpLuminousSheet())
         {
            switch(this.DlgFileType)
            {
               case PartsSheetFileTypes.UserSharing:
               case PartsSheetFileTypes.MakerSharing:
               case PartsSheetFileTypes.LpLuminousSharing:
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  foundType = PartsSheetFileTypes.LpLuminousSharing;
                  partsItem = this.LoadPartsSheetsLpLuminousSharing.GetPartsItem(partsID);
                  GC.KeepAlive(this);
                  return partsItem;
            }
            foundType = PartsSheetFileTypes.LpLuminousLocal;
            partsItem = this.LoadPartsSheetsLpLuminousLocal.GetPartsItem(partsID);
            GC.KeepAlive(this);
            return partsItem;
         }

         // Other IDs are routed by their own sheet's registered file type, not by DlgFileType, so
         // a user part is found even while a System dialog is open.
         PartsSheetInfo info = PartsSheets.GetPartsSheetInfoUser(partsID.SheetID);
         if(info != null)
         {
            partsItem = null;
            // A registered sheet whose type is not one of these six returns null here without
            // trying the system sheets, and foundType keeps its incoming value.
            switch(info.FileType)
            {
               case PartsSheetFileTypes.UserLocal:
                  foundType = PartsSheetFileTypes.UserLocal;
                  partsItem = this.LoadPartsSheetsUserLocal.GetPartsItem(partsID);
                  break;
               case PartsSheetFileTypes.UserSharing:
                  foundType = PartsSheetFileTypes.UserSharing;
                  partsItem = this.LoadPartsSheetsUserSharing.GetPartsItem(partsID);
                  break;
               case PartsSheetFileTypes.MakerLocal:
                  foundType = PartsSheetFileTypes.MakerLocal;
                  partsItem = this.LoadPartsSheetsMakerLocal.GetPartsItem(partsID);
                  break;
               case PartsSheetFileTypes.MakerSharing:
                  foundType = PartsSheetFileTypes.MakerSharing;
                  partsItem = this.LoadPartsSheetsMakerSharing.GetPartsItem(partsID);
                  break;
               case PartsSheetFileTypes.UserDesignSymbolLocal:
                  foundType = PartsSheetFileTypes.UserDesignSymbolLocal;
                  partsItem = this.LoadPartsSheetsUserDesignSymbolLocal.GetPartsItem(partsID);
                  break;
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  foundType = PartsSheetFileTypes.UserDesignSymbolSharing;
                  partsItem = this.LoadPartsSheetsUserDesignSymbolSharing.GetPartsItem(partsID);
                  break;
            }
            GC.KeepAlive(this);
            return partsItem;
         }

         // IDs with no registered user sheet are looked up in the system sheets of the selected
         // language.
         foundType = PartsSheetFileTypes.System;
         partsItem = this.LoadPartsSheetsSystem.GetPartsItem(partsID);
         GC.KeepAlive(this);
         return partsItem;
      }

      /// <summary>
      /// 部材を検索する
      /// </summary>
      public PartsItem FindPartsItem(PartsID partsID)
      {
         // Overload for callers that do not need the source; the found type is discarded.
         PartsSheetFileTypes foundType = default(PartsSheetFileTypes);
         return this.FindPartsItem(partsID, ref foundType);
      }

      /// <summary>
      /// 初期表示するツリーを検索する
      /// </summary>
      public SpotPartsTree FindInitTree(string cmdID, string argName)
      {
         // argName is a backslash path of tree names below the root and must not be null; callers
         // in this class pass "", which splits to one empty name, so unless a child has an empty
         // name the walk stops at the root.
         string[] names = argName.Split(new char[] { '\\' });

         SpotPartsTree tree = Application.get_SpotPartsTreeSystem(this.selectedLanguage);
         // Starts from the system tree for the selected language; local maker and both local Lp
         // types use the local maker tree, and any type not listed keeps the system tree.
         switch(this.DlgFileType)
         {
            case PartsSheetFileTypes.UserLocal:
               tree = Application.SpotPartsTreeUserLocal;
               break;
            case PartsSheetFileTypes.UserSharing:
               tree = Application.SpotPartsTreeUserSharing;
               break;
            case PartsSheetFileTypes.MakerLocal:
            case PartsSheetFileTypes.LpLuminousLocal:
            case PartsSheetFileTypes.LpMachineLocal:
               tree = Application.SpotPartsTreeMakerLocal;
               break;
            case PartsSheetFileTypes.MakerSharing:
               tree = Application.SpotPartsTreeMakerSharing;
               break;
            case PartsSheetFileTypes.UserDesignSymbolLocal:
               tree = Application.SpotPartsTreeUserDesignSymbolLocal;
               break;
            case PartsSheetFileTypes.UserDesignSymbolSharing:
               tree = Application.SpotPartsTreeUserDesignSymbolSharing;
               break;
         }

         // Walks down one name at a time with exact matches; the first missing name stops the walk
         // and the deepest tree reached so far is kept.
         foreach(string name in names)
         {
            SpotPartsTree found = null;
            foreach(SpotPartsTree item in tree)
            {
               if(name == item.Name)
               {
                  found = item;
                  break;
               }
            }
            if(found == null)
            {
               break;
            }
            tree = found;
         }

         // Only when the walk stayed at the root, a user, maker or Lp tab ID jumps into
         // "機器･器具[部材]" and a user symbol tab ID into "単線記号[部材]", so the command ID search below
         // starts inside that dialog.
         if(tree.Level == 0)
         {
            if(cmdID == "TabUserParts" || cmdID == "TabUserPartsLocal" || cmdID == "TabUserPartsSharing"
               || cmdID == "TabMakerParts" || cmdID == "TabMakerPartsLocal" || cmdID == "TabMakerPartsSharing"
               || cmdID == "LpLuminousUserParts" || cmdID == "LpMachineUserParts")
            {
               tree = tree.FindTreeByFullName("機器･器具[部材]");
            }
            else if(cmdID == "TabUserDesignSymbol" || cmdID == "TabUserDesignSymbolLocal" || cmdID == "TabUserDesignSymbolSharing")
            {
               tree = tree.FindTreeByFullName("単線記号[部材]");
            }
         }

         // "EditParts" is never searched for as a command ID; an unmatched command ID keeps the
         // tree reached so far.
         if(!string.IsNullOrEmpty(cmdID) && cmdID != "EditParts")
         {
            SpotPartsTree found = this.FindTreeByCmdID(cmdID, tree);
            if(found != null)
            {
               tree = found;
            }
         }

         // RootTree, which also depends on IsMachineDlg, counts as no result here, so a caller
         // gets null instead of a whole root tree.
         if(tree != this.RootTree && tree != null)
         {
            return tree;
         }
         return null;
      }

      /// <summary>
      /// 初期表示するツリーのパスを検索する
      /// </summary>
      public string FindInitTreePath(string cmdID, string argName)
      {
         // Returns the full path of the found tree, or "" when FindInitTree returns null.
         SpotPartsTree tree = this.FindInitTree(cmdID, argName);
         if(tree != null)
         {
            string result = tree.FullPath;
            GC.KeepAlive(this);
            return result;
         }
         GC.KeepAlive(this);
         return "";
      }

      /// <summary>
      /// 旧バージョンのパスからツリーのパスを検索する
      /// </summary>
      public string[] FindTreePath2008(string cmdID, string argName)
      {
         // Returns three strings: [0] a "Cmd.Parts.SpotPartsCreate." key, [1] a tree path and [2]
         // a full part ID. [0] and [1] start from cmdID alone, and [2] stays null unless the old
         // name converts and its folder is found.
         string[] result = new string[3];
         result[0] = "Cmd.Parts.SpotPartsCreate." + cmdID;
         result[1] = this.FindInitTreePath(cmdID, "");

         // The conversion table is read from a text file under the program parts folder on each
         // call; if Load fails the defaults are returned.
         string path = Application.Directories.Parts.Program + "Files\\PartsPathConvertGUID.txt";
         PathConvertInfos infos = new PathConvertInfos();
         if(infos.Load(path))
         {
            string guid = infos.ConvertNearGUID(argName);
            if(!string.IsNullOrEmpty(guid))
            {
               // The converted GUID is first remapped to the new layout, and only its folder ID is
               // searched in the tree items for the current file type.
               PartsID partsID = new PartsID(this.GetReplaceGuid2008(guid));
               SpotPartsTreeItem treeItem = this.GetSpotPartsTreeItems().FindParts(partsID.FolderFullID);
               // An item without a parent keeps the defaults; otherwise all three entries come
               // from it: the command ID of its list, its parent's path and the remapped full ID.
               if(treeItem != null && treeItem.Parent != null)
               {
                  result[0] = "Cmd.Parts.SpotPartsCreate." + treeItem.Parent.ParentTreeList.CmdID;
                  result[1] = treeItem.Parent.FullPath;
                  result[2] = partsID.FullID;
               }
            }
         }
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// コマンドIDからツリーを検索する
      /// </summary>
      public SpotPartsTree FindTreeByCmdID(string cmdID, SpotPartsTree tree)
      {
         // Depth-first search returning the first tree whose CmdID equals cmdID; tree must not be
         // null.
         if(cmdID == tree.CmdID)
         {
            GC.KeepAlive(this);
            return tree;
         }
         // "TabUserParts" also matches any tree that reports IsUserPartsTab, whatever its own
         // command ID.
         if(cmdID == "TabUserParts" && tree.IsUserPartsTab())
         {
            GC.KeepAlive(this);
            return tree;
         }
         // Children are searched only below trees of level 3 or less, so a level 4 tree is
         // compared itself but its children are never visited.
         if(tree.Level <= 3)
         {
            foreach(SpotPartsTree item in tree)
            {
               SpotPartsTree found = this.FindTreeByCmdID(cmdID, item);
               if(found != null)
               {
                  GC.KeepAlive(this);
                  return found;
               }
            }
         }
         GC.KeepAlive(this);
         return null;
      }

      /// <summary>
      /// FileTypeに対応したツリーの部材一覧
      /// </summary>
      public SpotPartsTreeItems GetSpotPartsTreeItems()
      {
         // Same choice as RootTree: only machine dialogs use the application-wide user, maker and
         // symbol item lists; all others use the system list of the selected language.
         if(this.IsMachineDlg)
         {
            switch(this.DlgFileType)
            {
               case PartsSheetFileTypes.UserLocal:
                  return Application.SpotPartsTreeItemsUserLocal;
               case PartsSheetFileTypes.UserSharing:
                  return Application.SpotPartsTreeItemsUserSharing;
               case PartsSheetFileTypes.MakerLocal:
                  return Application.SpotPartsTreeItemsMakerLocal;
               case PartsSheetFileTypes.MakerSharing:
                  return Application.SpotPartsTreeItemsMakerSharing;
               case PartsSheetFileTypes.UserDesignSymbolLocal:
                  return Application.SpotPartsTreeItemsUserDesignSymbolLocal;
               case PartsSheetFileTypes.UserDesignSymbolSharing:
                  return Application.SpotPartsTreeItemsUserDesignSymbolSharing;
            }
         }
         SpotPartsTreeItems result = Application.get_SpotPartsTreeItemsSystem(this.selectedLanguage);
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// ショートカットのコマンドID
      /// </summary>
      public string GetShortcutCmdID()
      {
         // Builds "Cmd.Parts.SpotPartsCreate." plus a command ID; a case that adds nothing, such
         // as the Lp types, returns the prefix with its trailing dot.
         string cmdID = "Cmd.Parts.SpotPartsCreate.";
         switch(this.DlgFileType)
         {
            case PartsSheetFileTypes.System:
            case PartsSheetFileTypes.UserDesignSymbol:
               // The most specific non-empty command ID wins: list, then tab, then dialog.
               // Example: a list CmdID "PipeTrap" gives "Cmd.Parts.SpotPartsCreate.PipeTrap" even
               // when the tab has an ID too.
               if(this.SelectTreeList != null && !string.IsNullOrEmpty(this.SelectTreeList.CmdID))
               {
                  cmdID = cmdID + this.SelectTreeList.CmdID;
               }
               else if(this.SelectTreeTab != null && !string.IsNullOrEmpty(this.SelectTreeTab.CmdID))
               {
                  cmdID = cmdID + this.SelectTreeTab.CmdID;
               }
               else if(this.SelectTreeDialog != null && !string.IsNullOrEmpty(this.SelectTreeDialog.CmdID))
               {
                  cmdID = cmdID + this.SelectTreeDialog.CmdID;
               }
               break;
            // User, maker and symbol sheets always use one fixed tab ID per type, whatever tree is
            // selected.
            case PartsSheetFileTypes.UserLocal:
               cmdID = cmdID + "TabUserPartsLocal";
               break;
            case PartsSheetFileTypes.UserSharing:
               cmdID = cmdID + "TabUserPartsSharing";
               break;
            case PartsSheetFileTypes.MakerLocal:
               cmdID = cmdID + "TabMakerPartsLocal";
               break;
            case PartsSheetFileTypes.MakerSharing:
               cmdID = cmdID + "TabMakerPartsSharing";
               break;
            case PartsSheetFileTypes.UserDesignSymbolLocal:
               cmdID = cmdID + "TabUserDesignSymbolLocal";
               break;
            case PartsSheetFileTypes.UserDesignSymbolSharing:
               cmdID = cmdID + "TabUserDesignSymbolSharing";
               break;
         }
         GC.KeepAlive(this);
         return cmdID;
      }

      /// <summary>
      /// 初期指定部材を設定する
      /// </summary>
      public void SetDefault(string treePath, string fullID, string fullIDParametric)
      {
         // Clearing first means an empty argument leaves "" rather than a value from an earlier
         // call.
         this.ClearDefault();
         if(!string.IsNullOrEmpty(treePath))
         {
            this.defaultTreePath = treePath;
         }
         if(!string.IsNullOrEmpty(fullID))
         {
            this.defaultFullID = fullID;
         }
         if(!string.IsNullOrEmpty(fullIDParametric))
         {
            this.defaultFullIDParametric = fullIDParametric;
         }
      }

      /// <summary>
      /// 初期指定部材をクリアする
      /// </summary>
      public void ClearDefault()
      {
         // After this, DefaultDialogName returns "" and DefaultTree searches for an empty path.
         this.defaultTreePath = "";
         this.defaultFullID = "";
         this.defaultFullIDParametric = "";
      }

      public void DeleteFileSpotTree(SpotPartsTree tree)
      {
         // Walks from the last index down because DeleteFileSpotTreeItem removes each item from
         // its parent; counting up would skip the item that moves into a freed index.
         for(int index = tree.TreeItemCount - 1; index >= 0; index -= 1)
         {
            SpotPartsTreeItem treeItem = tree.get_TreeItem(index);
            DeleteFileSpotTreeItem(treeItem);
         }
         // Child trees are emptied recursively and each removes itself from its parent, which
         // again needs the downward walk.
         for(int index = tree.Count - 1; index >= 0; index -= 1)
         {
            SpotPartsTree item = tree[index];
            DeleteFileSpotTree(item);
         }

         // Runs after all contents are gone; a tree with no parent, such as a root, is emptied but
         // stays in place.
         SpotPartsTree parent = tree.Parent;
         if(parent != null)
         {
            parent.Remove(tree);
         }
         GC.KeepAlive(this);
      }

      public void DeleteFileSpotTreeItem(SpotPartsTreeItem treeItem)
      {
         // パーツシートを削除する
         DeleteFilePartsItem(treeItem.PartsID);

         // The sheet file is moved aside before the item leaves the tree; a failure there is
         // caught inside DeleteFilePartsItem, so the item is removed from the tree either way.
         SpotPartsTree parent = treeItem.Parent;
         if(parent != null)
         {
            parent.RemoveTreeItem(treeItem);
         }
         GC.KeepAlive(this);
      }

      public void DeleteFilePartsItem(PartsID partsID)
      {
         // The sheet is moved into the "Delete\\" subfolder of PathUserParts rather than erased.
         string fromDir = this.PathUserParts;
         string sheetName = (partsID.SheetID + ".PartsSheet");

         string toDir = this.PathUserParts + "Delete\\";
         // The moved file is named "yyyyMMdd_HHmmss_<SheetID>.PartsSheet" from the current local
         // time, so repeated deletes of one sheet keep separate copies unless they fall in the
         // same second.
         string deleteName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + partsID.SheetID + ".PartsSheet";

         try
         {
            if(!LongPathUtils.Directory.Exists(toDir))
            {
               LongPathUtils.Directory.CreateDirectory(toDir);
            }

            // A copy with the same name from the same second is removed so the move target is
            // free.
            if(LongPathUtils.File.Exists(toDir + deleteName))
            {
               LongPathUtils.File.Delete(toDir + deleteName);
            }
            // A sheet file that is already gone is skipped without error; the search files and
            // remembered values are still cleaned up.
            if(LongPathUtils.File.Exists(fromDir + sheetName))
            {
               LongPathUtils.File.Move(fromDir + sheetName, toDir + deleteName);
            }

            // The search sheet and search image are deleted outright, not moved.
            string path = this.PathUserParts + "SearchSheets\\" + partsID.SheetID + ".PartsSearchSheet";
            if(LongPathUtils.File.Exists(path))
            {
               LongPathUtils.File.Delete(path);
            }

            path = this.PathUserParts + "SearchImages\\" + partsID.SheetID + ".png";
            if(LongPathUtils.File.Exists(path))
            {
               LongPathUtils.File.Delete(path);
            }

            // Remembered values are cleared under the prefix "<FullID>Item|", or
            // "<FullID>Item\\UserSharing|" for the user and symbol sharing types, through
            // ResetPreviousValue with an empty key; the store is the one PreviousValueItem picks
            // for the current dialog.
            string key = partsID.FullID + "Item";
            PartsSheetFileTypes fileType = this.DlgFileType;
            if(fileType == Databases.PartsSheetFileTypes.UserSharing
               || fileType == Databases.PartsSheetFileTypes.UserDesignSymbolSharing)
            {
               key = key + "\\UserSharing";
            }
            this.ResetPreviousValue(key, "");

            if(Application.get_Debug("SpotPartsCreate"))
            {
               Application.Message.Debug(string.Format("ユーザー部材ファイル({0})をゴミ箱に移動しました。", fromDir + sheetName));
            }
         }
         catch(Exception)
         {
            // Any exception stops the remaining steps, keeps those already done, and is reported
            // through Application.Message.Debug instead of being rethrown.
            Application.Message.Debug("SpotPartsCommandArg::RemoveUserFileエラー" + sheetName);
         }
         GC.KeepAlive(this);
      }

      public void DeleteIconTabSpotTree(SpotPartsTree tree)
      {
         // Deletes the icons of this tree and its direct children only; deeper trees keep their
         // icon files.
         for(int index = tree.Count - 1; index >= 0; index -= 1)
         {
            SpotPartsTree item = tree[index];
            DeleteIconSpotTree(item);
         }

         DeleteIconSpotTree(tree);
      }

      public void DeleteIconSpotTree(SpotPartsTree tree)
      {
         string path;

         // A tree's icon files live in PathUserParts plus "Icon\\" and are named from IconID with
         // four endings: ".png", "_s.png", "_logo.png" and "_url.txt".
         string folder = PathUserParts + "Icon\\";

         path = tree.IconID + ".png";
         // One try covers all four deletes, so a failure on one skips the rest; path then still
         // names the file that failed, for the message.
         try
         {
            LongPathUtils.File.Delete(folder + path);
            path = tree.IconID + "_s.png";
            LongPathUtils.File.Delete(folder + path);
            path = tree.IconID + "_logo.png";
            LongPathUtils.File.Delete(folder + path);
            path = tree.IconID + "_url.txt";
            LongPathUtils.File.Delete(folder + path);
         }
         catch(Exception)
         {
            Application.Message.Debug("SpotPartsCommandArg::RemoveUserFileエラー" + path);
         }
         GC.KeepAlive(this);
      }

      public TreeEditTypes CheckTreeEdit(bool add, SpotPartsTree treeParent, SpotPartsTree tree, string name)
      {
         // Refused first when treeParent.IsStartsWithPath accepts the full path of the tree being
         // placed; no message is shown in this case.
         if(treeParent.IsStartsWithPath(tree.FullPath))
         {
            GC.KeepAlive(this);
            return TreeEditTypes.Err;
         }

         TreeEditTypes typeNew;
         StringCollection list = new StringCollection();
         list.AddRange(treeParent.GetChildNames());
         // A name clash is judged only against the target parent's direct children.
         if(list.Contains(name))
         {
            // Adding under a name that already exists is refused with an error message.
            if(add)
            {
               Application.MessageBox.ShowError("既に同じ名前が存在します。", "上書き確認");
               GC.KeepAlive(this);
               return TreeEditTypes.Err;
            }
            else if(treeParent == tree.Parent && tree.Name == name)
            {
               // Keeping the same parent and the same name is a plain edit, since the clash is
               // with the tree itself.
               typeNew = TreeEditTypes.Edit;
            }
            else
            {
               // Moving or renaming onto another tree's name replaces it (Append), but only after
               // the user answers Yes and only when neither tree is a command tree; provided tabs
               // and lists are refused with an error.
               typeNew = TreeEditTypes.Append;
               SpotPartsTree error = treeParent.FindTreeByName(name);
               // If the child cannot be fetched by name although it is listed, the edit is
               // refused.
               if(error == null)
               {
                  GC.KeepAlive(this);
                  return TreeEditTypes.Err;
               }

               if(!tree.IsCmdTree && !error.IsCmdTree)
               {
                  if(Application.MessageBox.ShowInformationYesNo("既に同じ名前が存在しますが上書きしますか？", "上書き確認") != System.Windows.Forms.DialogResult.Yes)
                  {
                     GC.KeepAlive(this);
                     return TreeEditTypes.Err;
                  }
               }
               else
               {
                  Application.MessageBox.ShowError("提供されたタブ・リストは上書きできません。", "上書き確認");
                  GC.KeepAlive(this);
                  return TreeEditTypes.Err;
               }
            }
         }
         else if(!add)
         {
            // No clash: an edit or move gives Edit and a new tree gives Add.
            typeNew = TreeEditTypes.Edit;
         }
         else
         {
            typeNew = TreeEditTypes.Add;
         }
         return typeNew;
      }

      public bool IsShowSpotTree(SpotPartsTree tree)
      {
         // In edit mode, trees on the path of DefaultTree are shown at once; DefaultTree is
         // searched again on each read inside this block.
         if(IsEdit)
         {
            if(DefaultTree != null && DefaultTree.IsStartsWithPath(tree.FullPath))
            {
               GC.KeepAlive(this);
               return true;
            }

            // When the list is locked or the tree reports IsEditLock, the tree stays hidden unless
            // it and DefaultTree share the same non-empty CtrlGroup; passing this does not show it
            // yet, the checks below still run.
            if(this.EditListLock || tree.IsEditLock())
            {
               if(string.IsNullOrEmpty(tree.CtrlGroup))
               {
                  GC.KeepAlive(this);
                  return false;
               }
               if(DefaultTree == null)
               {
                  return false;
               }
               if(string.IsNullOrEmpty(DefaultTree.CtrlGroup))
               {
                  GC.KeepAlive(this);
                  return false;
               }

               string group = tree.CtrlGroup;
               if(DefaultTree.CtrlGroup != group)
               {
                  GC.KeepAlive(this);
                  return false;
               }
            }
         }
         // Only System and UserDesignSymbol sheets are filtered by mode; user, maker and Lp sheets
         // go straight to the child check.
         if (this.DlgFileType == PartsSheetFileTypes.System || this.DlgFileType == PartsSheetFileTypes.UserDesignSymbol)
         {
            SpotPartsModes tmp_spotPartsMode = this.spotPartsMode;
            if (tmp_spotPartsMode == SpotPartsModes.IlluminationCalculation
           || tmp_spotPartsMode == SpotPartsModes.DesignSymbolRefParts
               || tmp_spotPartsMode == SpotPartsModes.CutLengthJointParts)
            {
               // A tree is judged by the command ID of its tab ancestor when it has one, otherwise
               // by its own.
               string cmdID = tree.CmdID;
               SpotPartsTree parent = tree.ParentTreeTab;
               if (parent != null)
               {
                  cmdID = parent.CmdID;
               }
               tmp_spotPartsMode = this.spotPartsMode;
               // Illumination calculation decides outright: only TabIllumination on System sheets
               // or TabSymbolElectric52 on UserDesignSymbol sheets is shown, and everything else
               // is hidden without looking at children.
               if (tmp_spotPartsMode == SpotPartsModes.IlluminationCalculation)
               {
                  if((this.DlgFileType == PartsSheetFileTypes.System && cmdID == "TabIllumination")
                     || (this.DlgFileType == PartsSheetFileTypes.UserDesignSymbol && cmdID == "TabSymbolElectric52"))
                  {
                     GC.KeepAlive(this);
                     return true;
                  }
                  else
                  {
                     GC.KeepAlive(this);
                     return false;
                  }
               }
               else if (tmp_spotPartsMode == SpotPartsModes.DesignSymbolRefParts)
               {
                  // Reference part selection hides the two support tabs; other tabs go on to the
                  // child check.
                  if(cmdID == "TabSupport")
                  {
                     GC.KeepAlive(this);
                     return false;
                  }
                  else if(cmdID == "TabSupportSteel")
                  {
                     GC.KeepAlive(this);
                     return false;
                  }
               }
               else if (tmp_spotPartsMode == SpotPartsModes.CutLengthJointParts)
               {
                  // Cut length mode hides everything outside TabJoint.
                  if( cmdID != "TabJoint")
                  {
                     GC.KeepAlive(this);
                     return false;
                  }
               }
            }
         }

         // Example: a tab whose lists are all hidden is hidden too, while a tab with one shown
         // list is shown.
         for(int index = 0; index < tree.Count; ++index)
         {
            SpotPartsTree item = tree[index];
            if(IsShowSpotTree(item))
            {
               GC.KeepAlive(this);
               return true;
            }
         }

         // With no visible child, only a leaf (Count 0) is shown; a branch whose children are all
         // hidden is hidden.
         bool result = tree.Count == 0;
         GC.KeepAlive(this);
         return result;
      }
      #endregion 木構成

      #region 直前の設定値

      /// <summary>
      /// 直前の設定値
      /// </summary>
      /// <remarks></remarks>
      [System.Runtime.CompilerServices.IndexerName("PreviousValue")]
      public SettingsProvider this[string name, SpotPartsTreeLanguage language]
      {
         get
         {
            // One SettingsProvider per language and store name is loaded on first use and kept for
            // the life of this argument; SavePreviousValues writes them back.
            if(this.previousValues == null)
            {
               this.previousValues = new Dictionary<string, SettingsProvider>();
            }
            // "UserParts" always uses the default language, so user parts values are shared by
            // every language.
            if(name.Equals("UserParts"))
            {
               language = Application.SpotPartsTreeDefaultLanguage;
            }

            SettingsProvider provider;
            // The cache key is "<language>-<name>", such as "<language>-Pipe"; SavePreviousValues
            // splits it at the first '-', which sits right after the language since enum names
            // hold no '-'.
            string key = language.ToString() + "-" + name;
            if(!this.previousValues.TryGetValue(key, out provider))
            {
               provider = new SettingsProvider();
               string path;
               // The default language's file has no prefix, as "PreviousValue[Pipe].dat"; another
               // language adds its name and '-', as "<language>-PreviousValue[Pipe].dat".
               if(language == Application.SpotPartsTreeDefaultLanguage)
               {
                  path = Application.Directories.Parts.LocalPrevious + "PreviousValue[" + name + "].dat";
               }
               else
               {
                  path = Application.Directories.Parts.LocalPrevious + language.ToString() + "-PreviousValue[" + name + "].dat";
               }
               // A missing file leaves an empty provider, which is still cached and may later be
               // saved.
               if(File.Exists(path))
               {
                  using(FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                  {
                     provider.Read(stream);
                  }
               }
               this.previousValues[key] = provider;
            }
            GC.KeepAlive(this);
            return provider;
         }
      }

      /// <summary>
      /// 直前の設定値
      /// </summary>
      /// <remarks></remarks>
      [System.Runtime.CompilerServices.IndexerName("PreviousValue")]
      public SettingsProvider this[string name]
      {
         get
         {
            // Uses the selected language, which SelectedLanguage may have corrected.
            return this[name, this.selectedLanguage];
         }
      }

      /// <summary>
      /// 直前の設定値（コントロール用)
      /// </summary>
      private SettingsProvider PreviousValueCtrl
      {
         get
         {
            // Each known dialog has its own control store, and any other dialog name uses "Ctrl".
            // Example: "ダクト[部材]" reads and writes "DuctCtrl".
            string name;
            if(this.SelectTreeDialogName == "配管[部材]")
            {
               name = "PipeCtrl";
            }
            else if(this.SelectTreeDialogName == "ダクト[部材]")
            {
               name = "DuctCtrl";
            }
            else if(this.SelectTreeDialogName == "機器･器具[部材]")
            {
               name = "MachineCtrl";
            }
            else if(this.SelectTreeDialogName == "電気[部材]")
            {
               name = "ElectricCtrl";
            }
            else if(this.SelectTreeDialogName == "建築[部材]")
            {
               name = "ArchitectureCtrl";
            }
            else if(this.SelectTreeDialogName == "汎用記号[部材]")
            {
               name = "SymbolCtrl";
            }
            else if(this.SelectTreeDialogName == "単線記号[部材]")
            {
               name = "DesignSymbolCtrl";
            }
            else if(this.SelectTreeDialogName == "電気単線記号[部材]")
            {
               name = "ElectricDesignSymbolCtrl";
            }
            else
            {
               name = "Ctrl";
            }
            GC.KeepAlive(this);
            return this[name, this.selectedLanguage];
         }
      }

      /// <summary>
      /// 直前の設定値（部材用)
      /// </summary>
      private SettingsProvider PreviousValueItem
      {
         get
         {
            string name;
            if(this.SelectTreeDialogName == "配管[部材]")
            {
               name = "Pipe";
            }
            else if(this.SelectTreeDialogName == "ダクト[部材]")
            {
               name = "Duct";
            }
            else if(this.SelectTreeDialogName == "機器･器具[部材]")
            {
               // In "機器･器具[部材]", user parts tabs use "UserParts", which the indexer keeps in the
               // default language, while other tabs use "Machine".
               if(this.SelectTreeTab != null && this.SelectTreeTab.IsUserPartsTab())
               {
                  name = "UserParts";
               }
               else
               {
                  name = "Machine";
               }
            }
            else if(this.SelectTreeDialogName == "電気[部材]")
            {
               name = "Electric";
            }
            else if(this.SelectTreeDialogName == "建築[部材]")
            {
               name = "Architecture";
            }
            else if(this.SelectTreeDialogName == "汎用記号[部材]")
            {
               name = "Symbol";
            }
            else if(this.SelectTreeDialogName == "単線記号[部材]")
            {
               // Local and sharing user symbol types use "UserDesignSymbol"; every other type in
               // this dialog uses "DesignSymbol".
               if(this.IsUserDesignSymbolTab)
               {
                  name = "UserDesignSymbol";
               }
               else
               {
                  name = "DesignSymbol";
               }
            }
            else
            {
               // Any other dialog name, "電気単線記号[部材]" included, uses the "Ctrl" store, the same
               // name PreviousValueCtrl uses for unknown dialogs.
               name = "Ctrl";
            }
            return this[name, this.selectedLanguage];
         }
      }

      /// <summary>
      /// パラメトリックの設定値
      /// </summary>
      private SettingsProvider ParametricValue
      {
         get
         {
            // One parametric store per language, independent of the dialog.
            return this["Parametric", this.selectedLanguage];
         }
      }

      #region コントロール
      /// <summary>
      /// 直前の設定値
      /// </summary>
      /// <remarks></remarks>
      public string GetPreviousCtrlValue(string key, string defaultValue)
      {
         // Reads from the control store chosen by the current dialog name, falling back to
         // defaultValue.
         string result = this.PreviousValueCtrl.GetString(key, defaultValue);
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void SetPreviousCtrlValue(string key, string value)
      {
         this.PreviousValueCtrl.set_String(key, value);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void RemovePreviousCtrlValue(string key)
      {
         this.PreviousValueCtrl.Remove(key);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void ResetPreviousCtrlValue(string key)
      {
         // Removes every key that begins with key: passing "AggregateValueList.Maker" clears that
         // list's ".Size" and all its numbered entries.
         this.PreviousValueCtrl.RemoveStartsWith(key);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public bool GetPreviousValue(string fullID, string key, bool defaultValue)
      {
         bool result;

         // The default travels as text ("True" or "False") through the string overload and is
         // parsed back, so a stored value wins over it.
         result = StringConvert.ToBoolean(this.GetPreviousValue(fullID, key, defaultValue.ToString()));
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public int GetPreviousValue(string fullID, string key, int defaultValue)
      {
         int result;

         // Same as the bool overload, but the text is parsed back with StringConvert.ToInt32.
         result = StringConvert.ToInt32(this.GetPreviousValue(fullID, key, defaultValue.ToString()));
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// 直前の設定値
      /// </summary>
      /// <remarks></remarks>
      public string GetPreviousValue(string fullID, string key, string defaultValue)
      {
         // Lookup order: stored item value, else stored parametric value for the same fullID and
         // key, else defaultValue. Example: default "1" and parametric "2" with no item value give
         // "2"; once an item value "3" is stored it gives "3".
         SettingsProvider provider = this.PreviousValueItem;
         defaultValue = this.GetParametricValue(fullID, key, defaultValue);

         defaultValue = provider.GetString(fullID + "|" + key, defaultValue);
         GC.KeepAlive(this);
         return defaultValue;
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void SetPreviousValue(string fullID, string key, bool value)
      {
         this.SetPreviousValue(fullID, key, value.ToString());
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void SetPreviousValue(string fullID, string key, int value)
      {
         this.SetPreviousValue(fullID, key, value.ToString());
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void SetPreviousValue(string fullID, string key, string value)
      {
         // Entries are keyed "<fullID>|<key>", the form every Get, Reset and Remove method here
         // uses.
         this.PreviousValueItem.set_String(fullID + "|" + key, value);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void ResetPreviousValue(string fullID, string key)
      {
         // Prefix removal: key "" clears every entry of fullID, while key "Parts" clears both
         // "PartsCode" and "PartsSubCode". The '|' keeps fullID "A" from touching entries of "AB".
         this.PreviousValueItem.RemoveStartsWith(fullID + "|" + key);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void ResetUserPartsPreviousValue(string fullID, string key)
      {
         // Always the "UserParts" store, whatever dialog is open.
         this["UserParts", this.selectedLanguage].RemoveStartsWith(fullID + "|" + key);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void RemovePreviousValue(string fullID, string key)
      {
         // Removes only the exact "<fullID>|<key>" entry.
         this.PreviousValueItem.Remove(fullID + "|" + key);
         GC.KeepAlive(this);
      }
      #endregion コントロール

      #region バックアップ
      /// <summary>
      /// 直前の設定をバックアップして再設定する
      /// </summary>
      /// <remarks></remarks>
      public void SetPreviousBuckup(string fullID)
      {
         // One shared backup buffer: each call clears it and copies the current dialog's item
         // entries of fullID with the "<fullID>|" prefix removed, so "ID|Width" is kept as
         // "Width".
         this.previousBuckup.Clear();

         SettingsProvider provider = this.PreviousValueItem;
         foreach(string key in provider.Keys)
         {
            if(key.StartsWith(fullID + "|"))
            {
               this.previousBuckup.set_String(key.Replace(fullID + "|", ""), provider[key]);
            }
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// バックアップされた直前の設定を戻す
      /// </summary>
      /// <remarks></remarks>
      public void GetPreviousBuckup(string fullID)
      {
         // Restores the buffer filled by SetPreviousBuckup: entries now stored for fullID are
         // removed first, then each backed-up key is written back under "<fullID>|". fullID may
         // differ from the one backed up, which copies the settings to another part; an empty
         // buffer just clears.
         SettingsProvider provider = this.PreviousValueItem;
         provider.RemoveStartsWith(fullID + "|");

         string keyNew;
         foreach(string keyOld in this.previousBuckup.Keys)
         {
            keyNew = fullID + "|" + keyOld;
            provider.set_String(keyNew, this.previousBuckup[keyOld]);
         }
         GC.KeepAlive(this);
      }

      #endregion バックアップ

      #region パラメトリック
      /// <summary>
      /// パラメトリックの設定値
      /// </summary>
      /// <remarks></remarks>
      public int GetParametricValue(string fullID, string key, int defaultValue)
      {
         int result;

         // The default goes in as text and the result is parsed back with StringConvert.ToInt32.
         result = StringConvert.ToInt32(this.GetParametricValue(fullID, key, defaultValue.ToString()));
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// パラメトリックの設定値
      /// </summary>
      /// <remarks></remarks>
      public string GetParametricValue(string fullID, string key, string defaultValue)
      {
         // Looks up "<fullID>|<key>" in the parametric store of the selected language.
         string result = this.ParametricValue.GetString(fullID + "|" + key, defaultValue);
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// パラメトリックの設定値
      /// </summary>
      /// <remarks></remarks>
      public void SetParametricValue(string fullID, string key, int value)
      {
         this.SetParametricValue(fullID, key, value.ToString());
         GC.KeepAlive(this);
      }

      /// <summary>
      /// パラメトリックの設定値
      /// </summary>
      /// <remarks></remarks>
      public void SetParametricValue(string fullID, string key, string value)
      {
         this.ParametricValue.set_String(fullID + "|" + key, value);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// パラメトリックを複製する
      /// </summary>
      /// <remarks></remarks>
      public void SetParametricRegist(string baseID, string copyID)
      {
         // Copies parametric values of baseID to copyID, then overlays the current dialog's item
         // values of baseID, so where both stores hold a key the item value wins. Example:
         // parametric "B|W"=1 and item "B|W"=2 leave parametric "C|W"=2.
         SettingsProvider provider = this.PreviousValueItem;
         SettingsProvider provider2 = this.ParametricValue;

         // Old parametric entries of copyID are cleared first, except when copying onto itself,
         // which would erase the source.
         if(baseID != copyID)
         {
            provider2.RemoveStartsWith(copyID);
         }

         // Matching keys are collected first, so the store is written only after walking its keys
         // is finished.
         StringCollection list = new StringCollection();
         foreach(string key in provider2.Keys)
         {
            if(key.StartsWith(baseID + "|"))
            {
               list.Add(key);
            }
         }

         foreach(string key in list)
         {
            provider2[key.Replace(baseID, copyID)] = provider2[key];
         }

         foreach(string key in provider.Keys)
         {
            if(key.StartsWith(baseID + "|"))
            {
               provider2[key.Replace(baseID, copyID)] = provider[key];
            }
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// パラメトリックのコピーを保存する
      /// </summary>
      /// <remarks></remarks>
      public void GetParametricRegist(string baseID, string copyID)
      {
         // Copies parametric values of baseID into the current dialog's item store under copyID,
         // after clearing that store's entries that start with copyID.
         SettingsProvider provider = this.ParametricValue;
         SettingsProvider provider2 = this.PreviousValueItem;
         provider2.RemoveStartsWith(copyID);

         foreach(string key in provider.Keys)
         {
            if(key.StartsWith(baseID + "|"))
            {
               provider2[key.Replace(baseID, copyID)] = provider[key];
            }
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// パラメトリックの削除
      /// </summary>
      /// <remarks></remarks>
      public void ResetParametricRegist(string fullID)
      {
         // Clears every parametric entry whose key starts with fullID.
         this.ParametricValue.RemoveStartsWith(fullID);
         GC.KeepAlive(this);
      }
      #endregion パラメトリック

      /// <summary>
      /// 選択した部材の部材コードが変更された時の対応
      /// </summary>
      /// <param name="partsItem"></param>
      /// <param name="partsCode"></param>
      /// <param name="partsSubCode"></param>
      public void SavePreviousPartsCodeValue(PartsItem partsItem, string partsCode, string partsSubCode)
      {
         // The ID gets "\\UserSharing" or "\\MakerSharing" in sharing dialogs, so one part's codes
         // are kept apart per source. Example: FullID "F" in a UserSharing dialog stores
         // "F\\UserSharing|PartsCode". A null item or ID stores nothing.
         if(partsItem != null && partsItem.PartsID != null)
         {
            string fullID = partsItem.PartsID.FullID;
            if(DlgFileType == PartsSheetFileTypes.UserSharing)
            {
               fullID = fullID + "\\UserSharing";
            }
            else if(DlgFileType == PartsSheetFileTypes.MakerSharing)
            {
               fullID = fullID + "\\MakerSharing";
            }


            this.SetPreviousValue(fullID, "PartsCode", partsCode);
            this.SetPreviousValue(fullID, "PartsSubCode", partsSubCode);
         }
         else
         {
            GC.KeepAlive(this);
         }
      }

      /// <summary>
      /// 直前の設定を保存する
      /// </summary>
      /// <remarks></remarks>
      public void SavePreviousValues()
      {
         // Nothing is written when no store was opened; otherwise the folder is created when
         // missing.
         if(this.previousValues != null)
         {
            if(!Directory.Exists(Application.Directories.Parts.LocalPrevious))
            {
               Directory.CreateDirectory(Application.Directories.Parts.LocalPrevious);
            }

            FileStream stream;
            string key2;
            foreach(string key in this.previousValues.Keys)
            {
               // The key is split at its first '-' back into language and store name, the inverse
               // of the indexer's key.
               SpotPartsTreeLanguage language = StringConvert.ToEnum<SpotPartsTreeLanguage>(key.Substring(0, key.IndexOf('-')));
               key2 = key.Substring(key.IndexOf('-') + 1);

               // In any edit mode only "Parametric" stores are written, so other remembered values
               // changed while editing are not saved.
               if(!IsEdit || key2 == "Parametric")
               {
                  string path = "";
                  if(language == Application.SpotPartsTreeDefaultLanguage)
                  {
                     path = Application.Directories.Parts.LocalPrevious + "PreviousValue[" + key2 + "].dat";
                  }
                  else
                  {
                     path = Application.Directories.Parts.LocalPrevious + language.ToString() + "-" + "PreviousValue[" + key2 + "].dat";
                  }
                  // FileMode.Create replaces an existing file, so the whole store is rewritten
                  // each time; the path rule matches the indexer's.
                  stream = new FileStream(path, FileMode.Create, FileAccess.Write);
                  this.previousValues[key].Write(stream);
                  stream.Close();
               }
            }
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// 直前の設定を管理するクラス
      /// </summary>
      /// <remarks></remarks>
      public void CopyPreviousValue(string baseID, string copyID)
      {
         // Copies the current dialog's item entries of baseID to copyID through a temporary
         // provider, so the store is not written while its keys are being walked. Other copyID
         // entries stay, and equal keys are overwritten.
         SettingsProvider provider = new SettingsProvider();
         SettingsProvider provider2 = this.PreviousValueItem;
         foreach(string key in provider2.Keys)
         {
            if(key.StartsWith(baseID + "|"))
            {
               provider[key.Replace(baseID, copyID)] = provider2[key];
            }
         }

         foreach(string key in provider.Keys)
         {
            provider2[key] = provider[key];
         }
         GC.KeepAlive(this);
      }
      #endregion 直前の設定値

      #region パーツの再検索
      /// <summary>
      /// パーツの再検索
      /// </summary>
      /// <remarks></remarks>
      public void LoadPartsSheetsUserSharingClear()
      {
         // The next read of LoadPartsSheetsUserSharing builds a new set.
         loadPartsSheetsUserSharing = null;
      }

      /// <summary>
      /// パーツの再検索
      /// </summary>
      /// <remarks></remarks>
      public void LoadPartsSheetsMakerSharingClear()
      {
         // The next read of LoadPartsSheetsMakerSharing builds a new set.
         loadPartsSheetsMakerSharing = null;
      }

      #endregion パーツの再検索

      #region 再読み込み
      /// <summary>
      /// 共有していたデータを再読み込みする
      /// </summary>
      /// <remarks></remarks>
      public bool Reload()
      {
         // Only when the sharing settings report that parts must be read again are the shared
         // trees reset and the three shared sheet caches dropped; the shared luminous cache is
         // left as is. The result says whether this happened.
         if(Application.SharingSettings.IsNeedReadParts())
         {
            Application.ResetSpotPartsSharing();
            this.loadPartsSheetsUserSharing = null;
            this.loadPartsSheetsMakerSharing = null;
            this.loadPartsSheetsUserDesignSymbolSharing = null;
            return true;
         }
         return false;
      }

      /// <summary>
      /// カスタムモード開始
      /// </summary>
      /// <returns></returns>
      public bool CustomModeStart(bool once, bool reloadStop)
      {
         bool reload = false;
         // Overload for callers that do not need to know whether a reload stopped the start.
         return CustomModeStart(once, reloadStop, ref reload);
      }

      /// <summary>
      /// カスタムモード開始
      /// </summary>
      /// <returns></returns>
      public bool CustomModeStart(bool once, bool reloadStop, ref bool reload)
      {
         // Only sharing types need the shared lock; local and system types return true at once
         // with nothing to undo.
         if(this.DlgFileType == PartsSheetFileTypes.UserSharing
            || this.DlgFileType == PartsSheetFileTypes.MakerSharing
            || this.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing)
         {
            // If the lock cannot be taken, its message is shown and the start fails with no lock
            // held.
            SharingLockInfo info = Application.SharingSettings.LockParts();
            if(!info.Success)
            {
               string caption = "部材の配置";
               Application.MessageBox.ShowError(info.MsgLockInfo, caption);
               return false;
            }

            // From here the lock is held; each later failure path releases it and clears this
            // flag.
            this.LockedPartsInSharing = true;

            // After locking, changed shared data is reloaded. With reloadStop the start is
            // abandoned, reload is set to true and the lock released, so the caller can refresh
            // before trying again; without reloadStop the edit goes on with fresh data.
            if(this.Reload() && reloadStop)
            {
               Application.SharingSettings.UnlockParts();
               this.LockedPartsInSharing = false;

               reload = true;
               return false;
            }

            string msgConfirm;
            // once picks the message for a single edit; otherwise the message also warns that
            // others sharing the setting cannot edit meanwhile.
            if(once)
            {
               msgConfirm = "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)の編集をします。";
            }
            else
            {
               msgConfirm = "共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)の編集を開始します。\n編集中、同じ設定を共有している他のユーザーは編集できません。";
            }
            // Declining releases the lock; accepting returns true with the lock still held until
            // CustomModeEnd.
            if(Application.MessageBox.ShowInformationYesNo(msgConfirm, "共有の設定") != System.Windows.Forms.DialogResult.Yes)
            {
               Application.SharingSettings.UnlockParts();
               this.LockedPartsInSharing = false;

               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// カスタムモード終了
      /// </summary>
      /// <returns></returns>
      public bool CustomModeEnd()
      {
         string fileName;

         // Saves the edited tree for the current file type and resets the application's copy;
         // System and other types not listed do nothing and return true.
         switch(this.DlgFileType)
         {
            case PartsSheetFileTypes.UserLocal:
               fileName = "SpotPartsTreeUser.xml";

               // Local trees are saved in the common parts folder; the user, maker and symbol
               // trees each use one file name, shared with their sharing counterpart in another
               // folder.
               Application.SpotPartsTreeUserLocal.Save(Application.Directories.Parts.Common + fileName);
               Application.ResetSpotPartsUserLocal();
               break;
            case PartsSheetFileTypes.UserSharing:
               // If the shared folder cannot be opened for writing, false is returned before
               // saving, and the lock from CustomModeStart stays held with LockedPartsInSharing
               // still true.
               if(!Application.SharingSettings.WriteStartParts())
               {
                  // 共有フォルダに問題あり
                  return false;
               }

               fileName = "SpotPartsTreeUser.xml";
               Application.SpotPartsTreeUserSharing.Save(Application.SharingSettings.FullPathParts + fileName);

               // Writing is closed and the lock released only after the save; then the
               // application's shared tree is reset so it is read again.
               Application.SharingSettings.WriteEndParts();
               Application.SharingSettings.UnlockParts();
               this.LockedPartsInSharing = false;

               Application.ResetSpotPartsUserSharing();
               break;
            case PartsSheetFileTypes.MakerLocal:
               fileName = "SpotPartsTreeMaker.xml";

               Application.SpotPartsTreeMakerLocal.Save(Application.Directories.Parts.Common + fileName);
               Application.ResetSpotPartsMakerLocal();
               break;
            case PartsSheetFileTypes.MakerSharing:
               if(!Application.SharingSettings.WriteStartParts())
               {
                  // 共有フォルダに問題あり
                  return false;
               }

               fileName = "SpotPartsTreeMaker.xml";
               Application.SpotPartsTreeMakerSharing.Save(Application.SharingSettings.FullPathParts + fileName);

               Application.SharingSettings.WriteEndParts();
               Application.SharingSettings.UnlockParts();
               this.LockedPartsInSharing = false;

               Application.ResetSpotPartsMakerSharing();
               break;
            case PartsSheetFileTypes.UserDesignSymbolLocal:
               fileName = "SpotPartsTreeUserDesignSymbol.xml";

               Application.SpotPartsTreeUserDesignSymbolLocal.Save(Application.Directories.Parts.Common + fileName);
               Application.ResetSpotPartsUserDesignSymbolLocal();
               break;
            case PartsSheetFileTypes.UserDesignSymbolSharing:
               if(!Application.SharingSettings.WriteStartParts())
               {
                  // 共有フォルダに問題あり
                  return false;
               }

               fileName = "SpotPartsTreeUserDesignSymbol.xml";
               Application.SpotPartsTreeUserDesignSymbolSharing.Save(Application.SharingSettings.FullPathParts + fileName);

               Application.SharingSettings.WriteEndParts();
               Application.SharingSettings.UnlockParts();
               this.LockedPartsInSharing = false;

               Application.ResetSpotPartsUserDesignSymbolSharing();
               break;
            default:
               break;
         }
         GC.KeepAlive(this);
         return true;
      }

      #endregion 再読み込み

      #region 直前に使用した値
      /// <summary>
      /// 集約グループで直前に使用した値を取得
      /// </summary>
      public ValueList GetAggregateGroupValueList(string key)
      {
         ValueList result;
         int count;
         int index, index2;
         string keyFull;
         string value;
         ValueLists lists;

         // The list is stored in the control store as "AggregateValueList.<key>.Size" plus entries
         // ".0", ".1" and so on, oldest at 0.
         string value2 = PreviousValueCtrl.GetString("AggregateValueList." + key + ".Size", "");
         GC.KeepAlive(this);
         index = StringConvert.ToInt32(value2);
         // A Size that reads as 0 seeds the list from the value list "UserParts<key>", taken from
         // the language-specific lists when those exist.
         if(index == 0)
         {
            lists = Application.get_ValueLists(this.selectedLanguage);
            if(lists != null)
            {
               result = lists["UserParts" + key];
            }
            else
            {
               result = Application.ValueLists["UserParts" + key];
            }
         }
         else
         {
            result = new ValueList();
            // Reads from the newest entry down, skipping empty values and repeats, so the result
            // is newest first without duplicates. Example: entries A, B, A, C give C, A, B.
            for(index2 = index - 1; index2 >= 0; index2 -= 1)
            {
               keyFull = "AggregateValueList." + key + "." + index2;
               value = PreviousValueCtrl.GetString(keyFull, "");
               GC.KeepAlive(this);

               if(!string.IsNullOrEmpty(value) && !result.ContainsName(value))
               {
                  result.Add(value, value);
               }
            }
         }

         // Only the newest 60 are written back, though the returned list keeps all of them.
         count = result.Count;
         if(count > 60)
         {
            count = 60;
         }

         index2 = 0;
         this.PreviousValueCtrl.set_String("AggregateValueList." + key + ".Size", count.ToString());
         GC.KeepAlive(this);
         // Rewritten in reverse so the store again runs oldest to newest: C, A, B is stored as
         // 0=B, 1=A, 2=C with Size 3. Old entries above Size stay but are never read.
         for(index = count - 1; index >= 0; index -= 1)
         {
            value = result[index].Name;
            this.PreviousValueCtrl.set_String("AggregateValueList." + key + "." + index2, value);
            GC.KeepAlive(this);
            index2 += 1;
         }
         GC.KeepAlive(this);

         return result;
      }

      /// <summary>
      /// 集約グループで直前に使用した値を保存
      /// </summary>
      public void SetAggregateGroupValue(string key, string value)
      {
         // Appends at index Size and raises Size by one; empty values are ignored and repeats are
         // stored, to be merged by the next GetAggregateGroupValueList. Example: Size 3 writes
         // entry 3 and sets Size 4.
         if(!string.IsNullOrEmpty(value))
         {
            int count;

            string value2 = PreviousValueCtrl.GetString("AggregateValueList." + key + ".Size", "");
            GC.KeepAlive(this);
            count = StringConvert.ToInt32(value2);
            PreviousValueCtrl.set_String("AggregateValueList." + key + ".Size", ((count + 1).ToString()));
            GC.KeepAlive(this);
            PreviousValueCtrl.set_String("AggregateValueList." + key + "." + count, value);
            GC.KeepAlive(this);
         }
         GC.KeepAlive(this);
      }


      /// <summary>
      /// 単線記号の参照部材選択時にItemIDから計算した値を取得
      /// </summary>
      /// <param name="partsItem"></param>
      /// <returns></returns>
      public double GetDefDiffuserAirVolume(PartsItem partsItem)
      {
         if(partsItem != null)
         {
            // Reads the property "風量" with "0" as default; a null item gives 0.
            double result = StringConvert.ToDouble(partsItem.GetPropertyValue("風量", "0"));
            GC.KeepAlive(this);
            return result;
         }
         GC.KeepAlive(this);
         return 0;
      }

      /// <summary>
      /// 単線記号の参照部材選択時にItemIDから計算した値を取得
      /// </summary>
      /// <param name="partsItem"></param>
      /// <returns></returns>
      public string GetDiffuserSurfaceAreaText(PartsItem partsItem)
      {
         if(partsItem != null)
         {
            double value;
            double value2, value3, value4;
            int count;
            double wh, wh2, wh3;
            string type;
            PartsFolder folder;

            // A positive "有効面積" property is shown as it is; otherwise the area is computed from
            // size properties or the ItemID, chosen by the folder's entity type.
            value = StringConvert.ToDouble(partsItem.GetPropertyValue("有効面積"));
            if(value > 0)
            {
               return value.ToString() + " ㎡";
            }
            folder = partsItem.ParentFolder;
            if(folder != null)
            {
               type = folder.EntityTypeName;
               // Width and height each lose 20 before multiplying, as for Gallery2 below. Example:
               // 620 by 320 becomes 600 × 300 = 180000, shown as 0.18 ㎡.
               if(type == "Facility.Diffuser.Register2")
               {
                  wh2 = StringConvert.ToDouble(partsItem.GetPropertyValue("横サイズ"));
                  wh3 = StringConvert.ToDouble(partsItem.GetPropertyValue("縦サイズ"));

                  return GetDiffuserSurfaceAreaTextWH(wh2 - 20, wh3 - 20);
               }
               else if(type == "Facility.Diffuser.Smoke2")
               {
                  wh = StringConvert.ToDouble(partsItem.GetPropertyValue("横サイズ"));
                  wh2 = StringConvert.ToDouble(partsItem.GetPropertyValue("縦サイズ"));

                  return GetDiffuserSurfaceAreaTextWH(wh, wh2);
               }
               else if(type == "Facility.Diffuser.Anemo2")
               {
                  // The ItemID without leading '#', times 10 plus 5, is used as the diameter.
                  // Example: "#25" gives 255, and π/4 × 255² / 1000000 rounds to 0.051 ㎡.
                  return GetDiffuserSurfaceAreaTextD(
                     (StringConvert.ToDouble(partsItem.ItemID.TrimStart(new char[] { '#' })) * 10) + 5);
               }
               else if(type == "Facility.Diffuser.Pan2")
               {
                  return GetDiffuserSurfaceAreaTextD(
                     (StringConvert.ToDouble(partsItem.ItemID.TrimStart(new char[] { '#' })) * 10) + 5);
               }
               else if(type == "Facility.Diffuser.Linear2")
               {
                  wh = StringConvert.ToDouble(partsItem.GetPropertyValue("幅"));
                  wh2 = StringConvert.ToDouble(partsItem.GetPropertyValue("長さ"));

                  // IDs beginning with '#' use width and length each less 15.
                  if(partsItem.ItemID.StartsWith("#"))
                  {
                     return GetDiffuserSurfaceAreaTextWH(wh - 15, wh2 - 15);
                  }

                  // Otherwise the ItemID names a slot count from 1 to 4, default 1, and the area
                  // is (length − 24) × count × 20. Example: "ダブル" with length 1024 gives 1000 ×
                  // 40, shown as 0.04 ㎡.
                  count = 1;
                  if(partsItem.ItemID == "シングル")
                  {
                     count = 1;
                  }
                  else if(partsItem.ItemID == "ダブル")
                  {
                     count = 2;
                  }
                  else if(partsItem.ItemID == "トリプル")
                  {
                     count = 3;
                  }
                  else if(partsItem.ItemID == "カルテット")
                  {
                     count = 4;
                  }
                  return GetDiffuserSurfaceAreaTextWH(wh2 - 24, count * 20);
               }
               else if(type == "Facility.Diffuser.Nozzle" || type == "Facility.Diffuser.Bendcap")
               {
                  // The diameter is the first size of the first chained item.
                  return GetDiffuserSurfaceAreaTextD(partsItem.ChainedItems[0].SizeList[0]);
               }
               else if(type == "Facility.Diffuser.Gallery2")
               {
                  wh2 = StringConvert.ToDouble(partsItem.GetPropertyValue("幅"));
                  wh3 = StringConvert.ToDouble(partsItem.GetPropertyValue("高さ"));

                  return GetDiffuserSurfaceAreaTextWH(wh2 - 20, wh3 - 20);
               }
            }
         }
         // Types not listed, or an item without a folder, give "".
         GC.KeepAlive(this);
         return "";
      }

      public static string GetDiffuserSurfaceAreaTextWH(double w, double h)
      {
         // Area of a w by h rectangle; dividing by 1,000,000 turns mm² into ㎡, and the result
         // keeps three decimals.
         return (Calc.Round(w * h / 1000000, 3).ToString() + " ㎡");
      }

      public static string GetDiffuserSurfaceAreaTextD(double d)
      {
         // Circle area πd²/4 for diameter d, scaled and rounded as in
         // GetDiffuserSurfaceAreaTextWH.
         return (Calc.Round(d * d * 0.25 * System.Math.PI / 1000000, 3).ToString() + " ㎡");
      }

      /// <summary>
      /// 単線記号の参照部材選択時にItemIDから計算した値を取得
      /// </summary>
      /// <param name="partsItem"></param>
      /// <returns></returns>
      public string GetDefDiffuserApertureRatio(PartsItem partsItem)
      {
         if(partsItem != null)
         {
            // Returns "開口比" as stored text, asked for with "" as default; a null item gives "".
            string result = partsItem.GetPropertyValue("開口比", "");
            GC.KeepAlive(this);
            return result;
         }
         GC.KeepAlive(this);
         return "";
      }
      #endregion 直前に使用した値
   }
}
