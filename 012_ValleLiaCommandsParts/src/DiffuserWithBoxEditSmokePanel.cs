/*
 * Edits the code, width and height of one or more smoke diffuser items with a box, plus their
 * frame width, height and depth. InitializePanel shows the first item's values and blanks any box
 * whose value differs among the items, recording its key as mixed. GetSpotPartsParameters then
 * writes the panel's values back per item, keeping each item's own value for keys still mixed.
 * Width and height edits push box sizes to the box edit panel, whose change events return rounded
 * offsets, and refresh the simulation panel's surface area. InitializePanel must run first, since
 * it stores the parts sheet cache that GetPartsFolder reads.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Text;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Drawing.Layout;
using SpreadsheetGear.Drawing.Printing;
using SpreadsheetGear.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// スモーク用差込口（ボックス付き）の編集パネルです。
	/// </summary>
	public class DiffuserWithBoxEditSmokePanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey, IDiffuserWithBoxEditPanel, IDiffuserWithBoxEditPanelPartsItem, IDiffuserWithBoxEditPanelGuideImage
	{
        /// <summary>
        /// ボックス編集パネルです。
        /// </summary>
        private DiffuserWithBoxEditBoxPanel boxEditPanel;
        /// <summary>
        /// シミュレーションパネルです。
        /// </summary>
        private DiffuserWithBoxEditSimulationPanel simulationPanel;

        private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox heightValueBox;
		private ValleLia.Forms.Controls.ValueBox widthValueBox;
		/// <summary>
		/// The code box is the only one not given the Edit style in InitializeComponent, and it is
		/// read and written as a string through Value rather than ValueDouble.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox codeValueBox;
		private ValleLia.Forms.Controls.ValueBox frameWidthValueBox;
		private ValleLia.Forms.Controls.ValueBox frameDepthValueBox;
		private ValleLia.Forms.Controls.ValueBox frameHeightValueBox;

		/// <summary>
		/// Designer container; DisposeComponents disposes it only when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// イベント通知を抑止するのに使用します。
		/// </summary>
		bool isSkipEvent = false;

		/// <summary>
		/// 現在の部材言語です。
		/// </summary>
        private SpotPartsTreeLanguage currentPartsLanguage;
		/// <summary>
		/// パーツデータベースの前回のキャッシュです。
        /// </summary>
        private PartsSheets cachePartsSheets = null;

        /// <summary>
        /// Holds keys, named as in the parts parameters, for values that differ among the edited
        /// items. InitializePanel adds a key when a later item disagrees with the first, and the
        /// matching ValueChanged handler removes it when the user edits that box. While a key is
        /// present, IsValid skips that value and GetSpotPartsParameters keeps each item's own
        /// value.
        /// </summary>
        private StringCollection mixiedValueKeys;

        /// <summary>
        /// 幅に対するボックスの加算サイズを mm で返します。 
        /// </summary>
        private double plusBoxSizeByDiffuserWidth;
        /// <summary>
        /// 高さに対するボックスの加算サイズを mm で返します。 
        /// </summary>
        private double plusBoxSizeByDiffuserHeight;

        /// <summary>
        /// <see cref="DiffuserWithBoxEditSmokePanel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="boxEditPanel">ボックス編集パネルです。</param>
        /// <param name="simulationPanel">シミュレーションパネルです。</param>
        public DiffuserWithBoxEditSmokePanel(DiffuserWithBoxEditBoxPanel boxEditPanel, DiffuserWithBoxEditSimulationPanel simulationPanel)
		{
			// If any setup step throws, the catch disposes the partly built control before
			// rethrowing, so its components are released before the exception reaches the caller.
			try
			{
				// この呼び出しは、Windows フォーム デザイナで必要です。
				InitializeComponent();

				// DPI設定情報を反映します。
				DpiHelper.SetupDefaultFont(this);

				// 値が混在している項目のキー コレクションを作成します。
				mixiedValueKeys = new StringCollection();

				// ボックス編集パネルを初期化します。
				this.boxEditPanel = boxEditPanel;
                // Subscribing here lets the box panel report changes to its box sizes, which this
                // panel turns into the 50 mm-rounded offsets added to width and height.
                this.boxEditPanel.BoxSizeByDiffuserWidthChanged += OnBoxSizeByDiffuserWidthChanged;
                this.boxEditPanel.BoxSizeByDiffuserHeightChanged += OnBoxSizeByDiffuserHeightChanged;

                // シミュレーションパネルを初期化します。
                this.simulationPanel = simulationPanel;

                // 横サイズの選択肢を設定します。
                SpotPartsControl.SetComboBoxItem(widthValueBox, "Register.Width");
                // 縦サイズの選択肢を設定します。
                SpotPartsControl.SetComboBoxItem(heightValueBox, "Register.Height");

                // 外枠（横）の選択肢を設定します。
                SpotPartsControl.SetComboBoxItem(frameWidthValueBox, "Smoke.FrameWidth");
                // 外枠（縦）の選択肢を設定します。
                SpotPartsControl.SetComboBoxItem(frameHeightValueBox, "Smoke.FrameHeight");
                // 外枠（厚み）の選択肢を設定します。
                SpotPartsControl.SetComboBoxItem(frameDepthValueBox, "Smoke.FrameDepth");
                // GC.KeepAlive keeps this instance reachable up to this point; many members here
                // end with the same call.
                GC.KeepAlive(this);
			}
			catch
			{
				// Dispose メソッド 内でフォームの破棄を行います。
				Dispose(true);
				// 例外処理へのスロー
				throw;
			}		// try - catch
		}	// DiffuserWithBoxEditSmokePanel

		// =========================================================
		/// <summary>
		/// 使用中のリソースにクリーンアップを実行します。
		/// </summary>
		void DisposeComponents()
		{
			// Guards against a container that was never created.
			if (components != null) 
			{
				components.Dispose();
			}		// if
            GC.KeepAlive(this);
        }

		// =========================================================
		/// <summary>
		/// 使用中のリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true です。</param>
		protected override void Dispose(bool disposing)
		{
			// Managed cleanup runs only when disposing; the finally block makes base.Dispose(true)
			// run even if disposing the components throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// Finalizer path: only the base class cleanup runs, without touching other managed
				// objects.
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		// =========================================================
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditSmokePanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.frameDepthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.frameHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.frameWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.heightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.codeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.frameDepthValueBox);
			this.groupBox1.Controls.Add(this.frameHeightValueBox);
			this.groupBox1.Controls.Add(this.frameWidthValueBox);
			this.groupBox1.Controls.Add(this.heightValueBox);
			this.groupBox1.Controls.Add(this.widthValueBox);
			this.groupBox1.Controls.Add(this.codeValueBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// frameDepthValueBox
			// 
			resources.ApplyResources(this.frameDepthValueBox, "frameDepthValueBox");
			this.frameDepthValueBox.DropDownMaximumHeight = 200;
			this.frameDepthValueBox.ItemHeight = 11;
			this.frameDepthValueBox.Name = "frameDepthValueBox";
			this.frameDepthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.frameDepthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.frameDepthValueBox.ValueChanged += new System.EventHandler(this.FrameDepthValueBox_ValueChanged);
			// 
			// frameHeightValueBox
			// 
			resources.ApplyResources(this.frameHeightValueBox, "frameHeightValueBox");
			this.frameHeightValueBox.DropDownMaximumHeight = 200;
			this.frameHeightValueBox.ItemHeight = 11;
			this.frameHeightValueBox.Name = "frameHeightValueBox";
			this.frameHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.frameHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.frameHeightValueBox.ValueChanged += new System.EventHandler(this.FrameHeightValueBox_ValueChanged);
			// 
			// frameWidthValueBox
			// 
			resources.ApplyResources(this.frameWidthValueBox, "frameWidthValueBox");
			this.frameWidthValueBox.DropDownMaximumHeight = 200;
			this.frameWidthValueBox.ItemHeight = 11;
			this.frameWidthValueBox.Name = "frameWidthValueBox";
			this.frameWidthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.frameWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.frameWidthValueBox.ValueChanged += new System.EventHandler(this.FrameWidthValueBox_ValueChanged);
			// 
			// heightValueBox
			// 
			resources.ApplyResources(this.heightValueBox, "heightValueBox");
			this.heightValueBox.DropDownMaximumHeight = 200;
			this.heightValueBox.ItemHeight = 11;
			this.heightValueBox.Name = "heightValueBox";
			this.heightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.heightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.heightValueBox.ValueChanged += new System.EventHandler(this.HeightValueBox_ValueChanged);
			// 
			// widthValueBox
			// 
			resources.ApplyResources(this.widthValueBox, "widthValueBox");
			this.widthValueBox.DropDownMaximumHeight = 200;
			this.widthValueBox.ItemHeight = 11;
			this.widthValueBox.Name = "widthValueBox";
			this.widthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.widthValueBox.ValueChanged += new System.EventHandler(this.WidthValueBox_ValueChanged);
			// 
			// codeValueBox
			// 
			resources.ApplyResources(this.codeValueBox, "codeValueBox");
			this.codeValueBox.DropDownMaximumHeight = 200;
			this.codeValueBox.ItemHeight = 11;
			this.codeValueBox.Name = "codeValueBox";
			this.codeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleType;
			this.codeValueBox.ValueChanged += new System.EventHandler(this.CodeValueBox_ValueChanged);
			// 
			// DiffuserWithBoxEditSmokePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Name = "DiffuserWithBoxEditSmokePanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// エレメンツ用のパネルを初期化します。
        /// </summary>
        /// <param name="database">データベースです。</param>
        /// <param name="diffuserItems">差込口アイテムのリストです。</param>
        /// <param name="previousKey">直前のキー コードです。</param>
        /// <param name="errorMessage">エラー メッセージです。</param>
        /// <returns>
        /// 正しく処理が行えた場合は ture。それ以外は false。
        /// </returns>
        public virtual bool InitializePanel(Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage)
        {
            // シート キャッシュを確保します。
            this.cachePartsSheets = database.CachePartsSheets;
            // イベント通知を無視します。
            isSkipEvent = true;

            // firstItem marks the item whose values seed the boxes; every later item is only
            // compared against them. With an empty list nothing is set, the area is recomputed
            // from the boxes as they stand, and the method returns true.
            bool firstItem = true;
            foreach (var diffuseritem in diffuserItems)
            {
                // Each value falls back to a default when the parameter is missing: the code to
                // the code box's current value, and each size to 0.0.
                var partsSets = diffuseritem.Diffuser.GetSpotPartsParameters();

                // 部材寸法を編集の初期値として使用します。
                // 略号です。
                string diffuserCode = partsSets.GetString("略号", DiffuserCode);
                // 横サイズです。
                double diffuserWidth = partsSets.GetDouble("横サイズ", 0.0);
                // 縦サイズです。
                double diffuserHeight = partsSets.GetDouble("縦サイズ", 0.0);

                // FW（外枠の横サイズ）です。
                double diffuserFrameWidth = partsSets.GetDouble("FW(外枠の横)", 0.0);
                // FH（外枠の縦サイズ）です。
                double diffuserFrameHeight = partsSets.GetDouble("FH(外枠の縦)", 0.0);
                // FD（外枠の厚み）です。
                double diffuserFrameDepth = partsSets.GetDouble("FD(外枠の厚み)", 0.0);

                // 部材の言語パックが有効か確認します。
                PartsID partsKey = diffuseritem.Diffuser.PartsID;
                // An item whose parts language pack is not enabled stops the whole load with an
                // error message and false, even if earlier items were already shown.
                if (Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(partsKey.GetPartsLanguage()) == false)
                {
                    errorMessage = "部材パックが読み込まれていないため編集できません。";
                    GC.KeepAlive(this);
                    return false;
                }

                // The first item sets the parts language later used by GetPartsFolder and
                // GetParameterGuideImageKey, and fills every box. Because isSkipEvent is true, the
                // ValueChanged handlers skip mixed-key removal and area updates.
                if (firstItem)
                {
                    this.currentPartsLanguage = partsKey.GetPartsLanguage();

                    this.DiffuserCode = diffuserCode;

                    this.DiffuserWidth = diffuserWidth;
                    this.DiffuserHeight = diffuserHeight;
                    this.DiffuserFrameWidth = diffuserFrameWidth;
                    this.DiffuserFrameHeight = diffuserFrameHeight;
                    this.DiffuserFrameDepth = diffuserFrameDepth;

                    firstItem = false;
                }
                else
                {
                    // 略号です。
                    if (mixiedValueKeys.Contains("略号") == false)
                    {
                        // Later items are compared against the value now in the box. The Contains
                        // check keeps a key from being added twice, since StringCollection allows
                        // duplicates. It also stops a blanked box from being compared again.
                        if (DiffuserCode != diffuserCode)
                        {
                            mixiedValueKeys.Add("略号");
                            // Blanking the box shows the user that the items disagree; the items
                            // themselves keep their own values.
                            codeValueBox.Text = "";
                        }
                    }
                    // 横サイズです。
                    if (mixiedValueKeys.Contains("横サイズ") == false)
                    {
                        // Example: widths 600, 600 and 450 keep the width box at 600 through the
                        // second item. The third item differs, so the key is added and the box is
                        // cleared.
                        if (DiffuserWidth != diffuserWidth)
                        {
                            mixiedValueKeys.Add("横サイズ");
                            widthValueBox.Text = "";
                        }
                    }
                    // 縦サイズです。
                    if (mixiedValueKeys.Contains("縦サイズ") == false)
                    {
                        if (DiffuserHeight != diffuserHeight)
                        {
                            mixiedValueKeys.Add("縦サイズ");
                            heightValueBox.Text = "";
                        }
                    }

                    // FW（外枠の横）です。
                    if (mixiedValueKeys.Contains("FW(外枠の横)") == false)
                    {
                        // The frame values follow the same rule: once a key is mixed, it is not
                        // compared again.
                        if (DiffuserFrameWidth != diffuserFrameWidth)
                        {
                            mixiedValueKeys.Add("FW(外枠の横)");
                            frameWidthValueBox.Text = "";
                        }
                    }
                    // FH（外枠の縦）です。
                    if (mixiedValueKeys.Contains("FH(外枠の縦)") == false)
                    {
                        if (DiffuserFrameHeight != diffuserFrameHeight)
                        {
                            mixiedValueKeys.Add("FH(外枠の縦)");
                            frameHeightValueBox.Text = "";
                        }
                    }
                    // FD（外枠の厚み）です。
                    if (mixiedValueKeys.Contains("FD(外枠の厚み)") == false)
                    {
                        if (DiffuserFrameDepth != diffuserFrameDepth)
                        {
                            mixiedValueKeys.Add("FD(外枠の厚み)");
                            frameDepthValueBox.Text = "";
                        }
                    }
                }
            }

            // Recomputed once after all items are loaded. An area is shown only when the width,
            // height, frame width and frame height boxes all have text, so a mixed (blank) value
            // shows an empty area; only width and height go into the calculation.
            SetSimulationPanelToSurfaceArea();

            // Events are re-enabled only after loading, so later user edits remove mixed keys and
            // refresh the area.
            isSkipEvent = false;
            return true;
        }

        /// <summary>
        /// 部材の編集データの寸法情報を部材のコネクション情報に反映させた辞書を返します。
        /// </summary>
        /// <param name="diffuserItem">パーツ寸法を取得する差込口要素です。</param>
        /// <returns>
        /// 部材のコネクション情報に反映させた辞書です。
        /// </returns>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            // 返り値の初期化を行います。
            SettingsProvider settingsProvider = new SettingsProvider();

            // The item's stored parameters supply the value for each key that is still mixed;
            // every other key takes the panel's single value. For example, if width is mixed
            // between 600 and 450, each item keeps its own width, while a height of 300 in the box
            // is written to all of them.
            var partsSets = diffuserItem.Diffuser.GetSpotPartsParameters();

            // 略号
            if (mixiedValueKeys.Contains("略号"))
                settingsProvider.set_String("略号", partsSets.GetString("略号", ""));
            else
                settingsProvider.set_String("略号", DiffuserCode);

            // 横サイズです。
            if (mixiedValueKeys.Contains("横サイズ"))
                settingsProvider.set_Double("横サイズ", partsSets.GetDouble("横サイズ", 0.0));
            else
                settingsProvider.set_Double("横サイズ", DiffuserWidth);

            // 縦サイズです。
            if (mixiedValueKeys.Contains("縦サイズ"))
                settingsProvider.set_Double("縦サイズ", partsSets.GetDouble("縦サイズ", 0.0));
            else
                settingsProvider.set_Double("縦サイズ", DiffuserHeight);

            // FW(外枠の横)
            if (mixiedValueKeys.Contains("FW(外枠の横)"))
                settingsProvider.set_Double("FW(外枠の横)", partsSets.GetDouble("FW(外枠の横)", 0.0));
            else
                settingsProvider.set_Double("FW(外枠の横)", DiffuserFrameWidth);

            // FH(外枠の縦)
            if (mixiedValueKeys.Contains("FH(外枠の縦)"))
                settingsProvider.set_Double("FH(外枠の縦)", partsSets.GetDouble("FH(外枠の縦)", 0.0));
            else
                settingsProvider.set_Double("FH(外枠の縦)", DiffuserFrameHeight);

            // FD(外枠の厚み)
            if (mixiedValueKeys.Contains("FD(外枠の厚み)"))
                settingsProvider.set_Double("FD(外枠の厚み)", partsSets.GetDouble("FD(外枠の厚み)", 0.0));
            else
                settingsProvider.set_Double("FD(外枠の厚み)", DiffuserFrameDepth);

            GC.KeepAlive(this);
            // The result always holds all six keys, whichever source each value came from.
            return settingsProvider;
        }

        /// <summary>
        /// 差込口アイテムを表す <see cref="PartsItem"/> オブジェクトを返します。
        /// </summary>
        /// <returns>
        /// 差込口アイテムを表す <see cref="PartsItem"/> オブジェクトです。
        /// </returns>
        public virtual PartsItem GetPartsItem()
        {
            // A null folder, when the parts ID or the cached folder cannot be found, gives a null
            // item.
            PartsFolder partsFolder = this.GetPartsFolder();
            if (partsFolder == null)
                return null;

            // 戻り値の初期化を行います。
            PartsItem partsItem = null;
            // Only the first item ID is used because the loop breaks at once; an empty folder
            // leaves the result null.
            foreach (string itemID in partsFolder.ItemIDs)
            {
                partsItem = partsFolder.GetPartsItem(itemID);
                break;
            }   // foreach - in

            GC.KeepAlive(this);
            return partsItem;
        }

        /// <summary>
        /// パラメータガイド画像キーを返します。
        /// </summary>
        /// <param name="language">言語です。</param>
        /// <returns>
        /// パラメータガイド画像キーです。
        /// </returns>
        public virtual string GetParameterGuideImageKey(ref SpotPartsTreeLanguage language)
        {
            // 部材言語を返します。
            language = currentPartsLanguage;

            // キーを取得します。
            string guideImageKey = "";

            // 部材フォルダを取得します。
            PartsFolder partsFolder = GetPartsFolder();
            // language was already set above, so callers receive the current parts language even
            // when this returns an empty key.
            if (partsFolder == null)
                return "";
            // 部材言語の部材ツリーを取得します。
            SpotPartsTree targetTree = ValleLia.Application.get_SpotPartsTreeSystem(currentPartsLanguage);
            // The tree for the current parts language may not exist; that also yields an empty
            // key.
            if (targetTree == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            // 部材ツリーを検索する
            SpotPartsTreeItem item = targetTree.FindTreeItemAll(partsFolder.FolderFullID);
            // Searches the whole tree for the folder's full ID; no match gives an empty key.
            if (item == null)
            {
                GC.KeepAlive(this);
                return "";
            }
            // The key is taken from the parent of the found item, not from the item itself.
            SpotPartsTree allTree = item.Parent;
            if (allTree == null)
               return "";
            
            string cmdID = allTree.CmdID;
            // The key is the parent's CtrlClass, a dot and its CmdID, with "WithBox" appended; for
            // CtrlClass X and CmdID Y it is "X.YWithBox".
            guideImageKey = allTree.CtrlClass + "." + cmdID;
            guideImageKey = guideImageKey + "WithBox";

            GC.KeepAlive(this);
            return guideImageKey;
        }

        /// <summary>
        /// 差込口アイテムを表す <see cref="PartsFolder"/> オブジェクトを返します。
        /// </summary>
        /// <returns>
        /// 差込口アイテムを表す <see cref="PartsFolder"/> オブジェクトです。
        /// </returns>
        public PartsFolder GetPartsFolder()
        {
            // スモークのパーツIDを取得する
            var partsKey = PartsID.GetSmokePartsID();
            // 部材言語に応じたパーツIDを取得します。
            partsKey = partsKey.GetPartsIDByLanguage(currentPartsLanguage);
            // Starts from the smoke parts ID and converts it to the language set by
            // InitializePanel; if that language has no ID, the result is null.
            if (partsKey == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // CachePartsSheets はnullではない約束だが、 パーツフォルダの取得に失敗することはあり得る（パーツがキャッシュに無い場合など。
            PartsFolder partsFolder = cachePartsSheets.GetPartsFolder(partsKey);
            // The lookup above reads cachePartsSheets, which only InitializePanel assigns, so this
            // method needs that call first. A folder missing from the cache gives null.
            if (partsFolder == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            return partsFolder;
        }

        /// <summary>
        /// 各ボックスに指定された文字列が入っているか確認します。
        /// </summary>
        /// <param name="invalidMessages">入力チェックでエラーが検出された場合のエラーボックスに表示するメッセージです。</param>
        /// <returns>
        /// 入力に問題がないか。 true：入力に問題ない。 false：入力に問題がある。
        /// </returns>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            // エラーフラグの有無を初期化します。
            bool isError = false;

            // エラーの説明文章を所存するリストを作成します。
            List<string> errors = new List<string>();

            // 横サイズ
            if (!mixiedValueKeys.Contains("横サイズ") && DiffuserWidth < 1.0)
            {
                // Any non-mixed size below 1.0 is an error, for example a width of 0.0 left by a
                // missing parameter. Mixed keys are skipped because their boxes are blank and each
                // item keeps its own value, and the code is not checked at all.
                isError = true;
                // The box's Title becomes the message, so errors list the failing fields in the
                // order they are checked.
                errors.Add(widthValueBox.Title);
            }

            // 縦サイズ
            if (!mixiedValueKeys.Contains("縦サイズ") && DiffuserHeight < 1.0)
            {
                isError = true;
                errors.Add(heightValueBox.Title);
            }

            // FW(外枠の横)
            if (!mixiedValueKeys.Contains("FW(外枠の横)") && DiffuserFrameWidth < 1.0)
            {
                isError = true;
                errors.Add(frameWidthValueBox.Title);
            }

            // FH(外枠の縦)
            if (!mixiedValueKeys.Contains("FH(外枠の縦)") && DiffuserFrameHeight < 1.0)
            {
                isError = true;
                errors.Add(frameHeightValueBox.Title);
            }

            // FD(外枠の厚み)
            if (!mixiedValueKeys.Contains("FD(外枠の厚み)") && DiffuserFrameDepth < 1.0)
            {
                isError = true;
                errors.Add(frameDepthValueBox.Title);
            }
            // invalidMessages is replaced only on error; on success the caller's array is left as
            // it was passed.
            if(isError)
            {
                invalidMessages = errors.ToArray();
            }

            GC.KeepAlive(this);
            // Returns true only when no check failed.
            return isError ? false : true;
        }

        /// <summary>
        /// 入力欄に適用する <see cref="Keys.Enter"/> に対するフォーカス移動手順を設定します。
        /// </summary>
        /// <param name="list">操作する検査グループリストです。</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // 入力本部のコントロールを設定します。
            list.Add(codeValueBox, 0);
            // Together with the code box above, Enter moves through code, width, height, frame
            // width, frame height and frame depth in that order, all in group 0.
            list.Add(widthValueBox, 0);
            list.Add(heightValueBox, 0);
            list.Add(frameWidthValueBox, 0); 
            list.Add(frameHeightValueBox, 0);
            list.Add(frameDepthValueBox, 0);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シミュレーションの面積に値を設定します。
        /// </summary>
        void SetSimulationPanelToSurfaceArea()
        {
            // 面積の初期化を行います。
            string surfaceArea = "";

            // 横・縦が数字の場合のみ 面積を計算する。
            if (!string.IsNullOrEmpty(widthValueBox.Text) && !string.IsNullOrEmpty(heightValueBox.Text)
             && !string.IsNullOrEmpty(frameWidthValueBox.Text) && !string.IsNullOrEmpty(frameHeightValueBox.Text))
            {
                // 横・高さから面積を取得します。
                surfaceArea = SpotPartsCommandArg.GetDiffuserSurfaceAreaTextWH(widthValueBox.ValueDouble,heightValueBox.ValueDouble);
            }
            // 面積をセットします。
            simulationPanel.SurfaceArea = surfaceArea;
            GC.KeepAlive(this);
        }

        #region 差込口プロパティ
        // =========================================================
        /// <summary>
        /// 差込口略号取得／設定するプロパティです。
        /// </summary>
        public string DiffuserCode
		{
			get
			{
                // Reads straight from the box, so after InitializePanel blanks a mixed code this
                // returns whatever the blank box holds.
                string retVal = this.codeValueBox.Value;
                GC.KeepAlive(this);
                return retVal;
			}
			set
			{
				this.codeValueBox.Value = value;
                GC.KeepAlive(this);
            }
		}

		// =========================================================
		/// <summary>
		/// 幅取得／設定するプロパティです。
		/// </summary>
		public double DiffuserWidth
		{
			get
			{
				// Width is stored only in its box, with no separate field, so IsValid and
				// GetSpotPartsParameters always see the box's current value.
				double retVal = this.widthValueBox.ValueDouble;
				GC.KeepAlive(this);
                return retVal;
            }

			set
			{
				// If writing the box raises ValueChanged, WidthValueBox_ValueChanged pushes a new
				// box width even while isSkipEvent is set.
				this.widthValueBox.ValueDouble = value;
				GC.KeepAlive(this);
            }
		}

		// =========================================================
		/// <summary>
		/// 高さ取得／設定するプロパティです。
		/// </summary>
		public double DiffuserHeight
		{
			get
			{
                double retVal = this.heightValueBox.ValueDouble;
                GC.KeepAlive(this);
                return retVal;
            }

			set
			{
				this.heightValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
		}

        // =========================================================
        /// <summary>
        /// FW(外枠の横)取得／設定するプロパティです。
        /// </summary>
        public double DiffuserFrameWidth
        {
            get
            {
                // The frame values, like the sizes, are stored only in their boxes.
                double retVal = this.frameWidthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return retVal;
            }

            set
            {
                this.frameWidthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        // =========================================================
        /// <summary>
        /// FH(外枠の縦)取得／設定するプロパティです。
        /// </summary>
        public double DiffuserFrameHeight
        {
            get
            {
                double retVal = this.frameHeightValueBox.ValueDouble;
                GC.KeepAlive(this);
                return retVal;
            }

            set
            {
                this.frameHeightValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        // =========================================================
        /// <summary>
        /// FD(外枠の厚み)取得／設定するプロパティです。
        /// </summary>
        public double DiffuserFrameDepth
        {
            get
            {
                double retVal = this.frameDepthValueBox.ValueDouble;
                GC.KeepAlive(this);
                return retVal;
            }

            set
            {
                this.frameDepthValueBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region イベント ハンドラ.

        // =========================================================
        /// <summary>
        /// 高さが変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void HeightValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            // ボックス編集パネルのBox高さを更新します。
            double boxSizeByDiffuserHeight = this.DiffuserHeight + this.plusBoxSizeByDiffuserHeight;
            // The box height is the diffuser height plus the stored offset, for example 300 + 150
            // = 450. This push happens before the isSkipEvent check, so it runs whether or not
            // events are being skipped.
            this.boxEditPanel.SetBoxSizeByDiffuserHeight(boxSizeByDiffuserHeight);

            // 入力すると "縦サイズ" を混在キーから外し、面積を再計算します。
            if (isSkipEvent == false)
            {
                // A user edit makes the height a single value for all items again, so its mixed
                // key is dropped; Remove does nothing if the key is absent.
                mixiedValueKeys.Remove("縦サイズ");
                SetSimulationPanelToSurfaceArea();
            }
        }

        // =========================================================
        /// <summary>
        /// 幅が変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void WidthValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            // ボックス編集パネルのBox幅を更新します。
            double boxSizeByDiffuserWidth = this.DiffuserWidth + this.plusBoxSizeByDiffuserWidth;
            // As for height, this pushes the width plus its offset whether or not events are being
            // skipped.
            this.boxEditPanel.SetBoxSizeByDiffuserWidth(boxSizeByDiffuserWidth);

            // 入力すると "横サイズ" を混在キーから外し、面積を再計算します。
            if (isSkipEvent == false)
            {
                mixiedValueKeys.Remove("横サイズ");
                SetSimulationPanelToSurfaceArea();
            }
        }

        // =========================================================
        /// <summary>
        /// 略号が変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void CodeValueBox_ValueChanged(object sender, System.EventArgs e)
		{
			// 入力すると "略号" を混在キーから外します。
			if (isSkipEvent == false)
			{
				// The code has no part in the surface area, so only its mixed key is cleared.
				mixiedValueKeys.Remove("略号");
				GC.KeepAlive(this);
			} // if
        }

        // =========================================================
        /// <summary>
        /// FW(外枠の横)が変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void FrameWidthValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            if (isSkipEvent == false)
            {
                mixiedValueKeys.Remove("FW(外枠の横)");
                // Frame width is one of the boxes the area requires to be non-empty, so the area
                // is refreshed.
                SetSimulationPanelToSurfaceArea();
            } // if
        }

        // =========================================================
        /// <summary>
        /// FH(外枠の縦)が変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void FrameHeightValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            if (isSkipEvent == false)
            {
                mixiedValueKeys.Remove("FH(外枠の縦)");
                // Frame height likewise gates the area calculation, so the area is refreshed.
                SetSimulationPanelToSurfaceArea();
            } // if
        }

        // =========================================================
        /// <summary>
        /// FD(外枠の厚み)が変更された場合の処理を行います。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクトです。</param>
        /// <param name="e">イベント パラメータです。</param>
        private void FrameDepthValueBox_ValueChanged(object sender, System.EventArgs e)
        {
            if (isSkipEvent == false)
            {
                // Frame depth is not part of the area condition, so no recalculation follows.
                mixiedValueKeys.Remove("FD(外枠の厚み)");
                GC.KeepAlive(this);
            } // if
        }

        #endregion

        #region 内部関数

        /// <summary>
        /// 幅に対するボックスの加算サイズ (mm)が更新されたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">イベント元です。</param>
        /// <param name="e">イベント データです。</param>
        private void OnBoxSizeByDiffuserWidthChanged(object sender, EventArgs e)
        {
            // ボックス編集パネルからボックスの横サイズを取得します。
            double boxWidth = 0.0;
            // If the box panel reports no valid width, the previous offset is kept. Otherwise the
            // offset is the box width minus the diffuser width, cast to int and then cut toward
            // zero to a multiple of 50. For example, box 480 with width 300 gives 180, stored as
            // 150, and a difference of -30 becomes 0. The stored offset is used only the next time
            // the width box changes.
            if (this.boxEditPanel.TryGetBoxSizeByDiffuserWidth(ref boxWidth) == false)
                return;

            // 横サイズに対するボックスサイズの差を取得します。
            int plus = (int)(boxWidth - this.DiffuserWidth);
            // 50 mm単位に丸めます。
            int multipleOf50 = plus / 50 * 50;
            // 50 mm単位ならそのまま使用します。
            if (plus - multipleOf50 == 0)
                plus = plus;
            else
                plus = multipleOf50;
            // 差を保持します。
            this.plusBoxSizeByDiffuserWidth = plus;
        }

        /// <summary>
        /// 高さに対するボックスの加算サイズ (mm)が更新されたときに発生するイベントを処理します。
        /// </summary>
        /// <param name="sender">イベント元です。</param>
        /// <param name="e">イベント データです。</param>
        private void OnBoxSizeByDiffuserHeightChanged(object sender, EventArgs e)
        {
            // ボックス編集パネルからボックスの縦サイズを取得します。
            double boxHeight = 0.0;
            // Height follows the same rule: box 420 with height 300 gives 120, stored as 100. The
            // offset stays unchanged when the box panel has no valid height.
            if (this.boxEditPanel.TryGetBoxSizeByDiffuserHeight(ref boxHeight) == false)
                return;

            // 縦サイズに対するボックスサイズの差を取得します。
            int plus = (int)(boxHeight - this.DiffuserHeight);
            // 50 mm単位に丸めます。
            int multipleOf50 = plus / 50 * 50;
            // 50 mm単位ならそのまま使用します。
            if (plus - multipleOf50 == 0)
                plus = plus;
            else
                plus = multipleOf50;
            // 差を保持します。
            this.plusBoxSizeByDiffuserHeight = plus;
        }
        #endregion
    }
}
