/*
 * Shows a drop-down form of checkboxes that choose which keys a parts search compares, and keeps
 * the choices in a PartsSearchSettings object. OnShown copies each key into its checkbox, either
 * from the object assigned to SearchProperty or, when that is null, from
 * Application.PartsSearchSettings, and OnClosed writes the checkbox states back to that same
 * store. Each group checkbox enables or disables the panel holding its detail checkboxes through
 * its CheckedChanged handler. The subscript key is held as three bool fields, shown as one
 * tri-state checkbox, and edited in detail through a PartsSearchCompareSubscriptDlg popup opened
 * from the drop-down button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Tools;




namespace ValleLia.Drawing
{
    /// <summary>
    /// 検索設定ダイアログ
    /// </summary>
    public class PartsSearchDlg  : System.Windows.Forms.Form
    {
        /// <summary>
        /// 共通検索のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyCommon;

        /// <summary>
        /// 使用・追加のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyUse;

        /// <summary>
        /// レイヤのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyLayer;

        /// <summary>
        /// 名称のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyAppellation;

        /// <summary>
        /// 材料セットのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyMaterialSet;

        /// <summary>
        /// 部品情報検索のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsInfo;

        /// <summary>
        /// 部品記号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsCode;

        /// <summary>
        /// 部品記号‑のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsSubCode;

        /// <summary>
        /// 製品名のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsName;

        /// <summary>
        /// 部品通し番号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsNo;

        /// <summary>
        /// その他のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsInfoEtc;

        /// <summary>
        /// 寸法・経路検索のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeySizeRoute;

        /// <summary>
        /// 寸法のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeySize;

        /// <summary>
        /// 付加情報のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyMark;

        /// <summary>
        /// 階のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyFloor;

        /// <summary>
        /// 梁符号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyBeamNumber;

        /// <summary>
        /// 配線用のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyWiring;

        /// <summary>
        /// 下付き文字列のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeySubScript;

        /// <summary>
        /// 回路番号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyCircuitNumber;

        /// <summary>
        /// 基盤名称のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyBoradName;

        /// <summary>
        /// 建設会社符号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyConstructDivision;

        /// <summary>
        /// 記事符号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyArticleMark;

        /// <summary>
        /// 文字・寸法検索のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyTextMeasure;

        /// <summary>
        /// 文字列のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyString;

        /// <summary>
        /// 寸法値のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeySizeValue;

        /// <summary>
        /// フォントのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyFont;

        /// <summary>
        /// フォントサイズのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyFontSize;

        /// <summary>
        /// 同一識別子のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyIdentification;

        /// <summary>
        /// GUIDのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyGUID;

        /// <summary>
        /// IDのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyID;

        /// <summary>
        /// 外部IDのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyExternalID;

        /// <summary>
        /// 部品IDのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyPartsID;

        /// <summary>
        /// 設計記号IDのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyDesignSymbolID;

        /// <summary>
        /// 部品名のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyEntityName;

        /// <summary>
        /// groupBox2 holds the group checkboxes and their panels; checkBoxKeyCustomProperty and
        /// checkBoxKeyIfcInformation sit in it directly, with no panel and no CheckedChanged
        /// handler, so toggling them enables or disables nothing.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxKeyCustomProperty;
        private System.Windows.Forms.CheckBox checkBoxKeyIfcInformation;
        /// <summary>
        /// buttonAllOff is wired to ButtonAllCancel_Click and buttonAllOn to ButtonAllAdd_Click, so
        /// the handler names do not match the button names.
        /// </summary>
        private System.Windows.Forms.Button buttonAllOff;
        private System.Windows.Forms.Button buttonAllOn;

        /// <summary>
        /// 部品情報検索のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelPartsInfo;

        /// <summary>
        /// 共通検索のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelCommon;

        /// <summary>
        /// 文字・寸法検索のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelTextMeasure;

        /// <summary>
        /// 寸法・経路検索のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelSizeRoute;

        /// <summary>
        /// 梁符号のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelBeamNumber;

        /// <summary>
        /// 配線用のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelWiring;

        /// <summary>
        /// 同一識別子のパネル
        /// </summary>
        private System.Windows.Forms.Panel panelIdentification;

        /// <summary>
        /// 点滅区切りのチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxBlinkPartition;

        /// <summary>
        /// 梁符号‑のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyBeamNumberSubCode;

        /// <summary>
        /// 梁符号のチェックボックス
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxKeyBeamNumberCode;

        /// <summary>
        /// 下付き文字列のドロップダウンボタン
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton flatButtonSubscript;

        /// <summary>
        /// Designer 変数です。
        /// </summary>
        private System.ComponentModel.Container components;
        /// <summary>
        /// 部品情報検索設定
        /// </summary>
        private PartsSearchSettings searchProperty;

        /// <summary>
        /// 下付き文字のチェック状態
        /// </summary>
        private bool subscriptChecked1;

        /// <summary>
        /// 下付き文字のチェック状態
        /// </summary>
        private bool subscriptChecked2;

        /// <summary>
        /// 下付き文字のチェック状態
        /// </summary>
        private bool subscriptChecked3;



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PartsSearchDlg()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            bool isCompleted = false;
            // If InitializeComponent or SetupDefaultFont throws, isCompleted stays false and the
            // finally block disposes the half-built form before the exception leaves the
            // constructor.
            try
            {

                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);


                // Set only after both setup calls return, so the finally block skips disposal on
                // success.
                isCompleted = true;
            }
            finally
            {
                if (!isCompleted)
                {
                    // This calls base.Dispose directly, so this class's Dispose override and
                    // _DisposeImpl do not run on this failure path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void _DisposeImpl()
        {
                // components is the designer container; it is disposed only when it has been set,
                // and a null value is skipped.
                if (components != null)
                {
                    components.Dispose();
                }
            // GC.KeepAlive keeps this instance reachable up to this point; many methods in this
            // class end with the same call.
            GC.KeepAlive(this);
        }

        #region Microsoft フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Drawing.PartsSearchDlg));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panelBeamNumber = new System.Windows.Forms.Panel();
            this.checkBoxKeyBeamNumberSubCode = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyBeamNumberCode = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyBeamNumber = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyIfcInformation = new System.Windows.Forms.CheckBox();
            this.panelIdentification = new System.Windows.Forms.Panel();
            this.checkBoxKeyEntityName = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyExternalID = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyDesignSymbolID = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsID = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyID = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyGUID = new System.Windows.Forms.CheckBox();
            this.panelTextMeasure = new System.Windows.Forms.Panel();
            this.checkBoxKeyFontSize = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyFont = new System.Windows.Forms.CheckBox();
            this.checkBoxKeySizeValue = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyString = new System.Windows.Forms.CheckBox();
            this.panelWiring = new System.Windows.Forms.Panel();
            this.flatButtonSubscript = new ValleLia.Forms.Controls.FlatButton();
            this.checkBoxBlinkPartition = new System.Windows.Forms.CheckBox();
            this.checkBoxKeySubScript = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyCircuitNumber = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyBoradName = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyConstructDivision = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyArticleMark = new System.Windows.Forms.CheckBox();
            this.panelSizeRoute = new System.Windows.Forms.Panel();
            this.checkBoxKeyFloor = new System.Windows.Forms.CheckBox();
            this.checkBoxKeySize = new System.Windows.Forms.CheckBox();
            this.checkBoxKeySizeRoute = new System.Windows.Forms.CheckBox();
            this.panelPartsInfo = new System.Windows.Forms.Panel();
            this.checkBoxKeyPartsInfoEtc = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyMark = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsName = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsSubCode = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsCode = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsNo = new System.Windows.Forms.CheckBox();
            this.panelCommon = new System.Windows.Forms.Panel();
            this.checkBoxKeyMaterialSet = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyUse = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyLayer = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyAppellation = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyCommon = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyTextMeasure = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyWiring = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyIdentification = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyCustomProperty = new System.Windows.Forms.CheckBox();
            this.checkBoxKeyPartsInfo = new System.Windows.Forms.CheckBox();
            this.buttonAllOff = new System.Windows.Forms.Button();
            this.buttonAllOn = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.panelBeamNumber.SuspendLayout();
            this.panelIdentification.SuspendLayout();
            this.panelTextMeasure.SuspendLayout();
            this.panelWiring.SuspendLayout();
            this.panelSizeRoute.SuspendLayout();
            this.panelPartsInfo.SuspendLayout();
            this.panelCommon.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.panelBeamNumber);
            this.groupBox2.Controls.Add(this.checkBoxKeyBeamNumber);
            this.groupBox2.Controls.Add(this.checkBoxKeyIfcInformation);
            this.groupBox2.Controls.Add(this.panelIdentification);
            this.groupBox2.Controls.Add(this.panelTextMeasure);
            this.groupBox2.Controls.Add(this.panelWiring);
            this.groupBox2.Controls.Add(this.panelSizeRoute);
            this.groupBox2.Controls.Add(this.checkBoxKeySizeRoute);
            this.groupBox2.Controls.Add(this.panelPartsInfo);
            this.groupBox2.Controls.Add(this.panelCommon);
            this.groupBox2.Controls.Add(this.checkBoxKeyCommon);
            this.groupBox2.Controls.Add(this.checkBoxKeyTextMeasure);
            this.groupBox2.Controls.Add(this.checkBoxKeyWiring);
            this.groupBox2.Controls.Add(this.checkBoxKeyIdentification);
            this.groupBox2.Controls.Add(this.checkBoxKeyCustomProperty);
            this.groupBox2.Controls.Add(this.checkBoxKeyPartsInfo);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // panelBeamNumber
            // 
            resources.ApplyResources(this.panelBeamNumber, "panelBeamNumber");
            this.panelBeamNumber.Controls.Add(this.checkBoxKeyBeamNumberSubCode);
            this.panelBeamNumber.Controls.Add(this.checkBoxKeyBeamNumberCode);
            this.panelBeamNumber.Name = "panelBeamNumber";
            // 
            // checkBoxKeyBeamNumberSubCode
            // 
            resources.ApplyResources(this.checkBoxKeyBeamNumberSubCode, "checkBoxKeyBeamNumberSubCode");
            this.checkBoxKeyBeamNumberSubCode.Checked = true;
            this.checkBoxKeyBeamNumberSubCode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyBeamNumberSubCode.Name = "checkBoxKeyBeamNumberSubCode";
            this.checkBoxKeyBeamNumberSubCode.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyBeamNumberCode
            // 
            resources.ApplyResources(this.checkBoxKeyBeamNumberCode, "checkBoxKeyBeamNumberCode");
            this.checkBoxKeyBeamNumberCode.Checked = true;
            this.checkBoxKeyBeamNumberCode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyBeamNumberCode.Name = "checkBoxKeyBeamNumberCode";
            this.checkBoxKeyBeamNumberCode.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyBeamNumber
            // 
            resources.ApplyResources(this.checkBoxKeyBeamNumber, "checkBoxKeyBeamNumber");
            this.checkBoxKeyBeamNumber.Checked = true;
            this.checkBoxKeyBeamNumber.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyBeamNumber.Name = "checkBoxKeyBeamNumber";
            this.checkBoxKeyBeamNumber.UseVisualStyleBackColor = true;
            this.checkBoxKeyBeamNumber.CheckedChanged += new System.EventHandler(this.CheckBoxKeyBeamNumber_CheckedChanged);
            // 
            // checkBoxKeyIfcInformation
            // 
            resources.ApplyResources(this.checkBoxKeyIfcInformation, "checkBoxKeyIfcInformation");
            this.checkBoxKeyIfcInformation.Checked = true;
            this.checkBoxKeyIfcInformation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyIfcInformation.Name = "checkBoxKeyIfcInformation";
            this.checkBoxKeyIfcInformation.UseVisualStyleBackColor = true;
            // 
            // panelIdentification
            // 
            resources.ApplyResources(this.panelIdentification, "panelIdentification");
            this.panelIdentification.Controls.Add(this.checkBoxKeyEntityName);
            this.panelIdentification.Controls.Add(this.checkBoxKeyExternalID);
            this.panelIdentification.Controls.Add(this.checkBoxKeyDesignSymbolID);
            this.panelIdentification.Controls.Add(this.checkBoxKeyPartsID);
            this.panelIdentification.Controls.Add(this.checkBoxKeyID);
            this.panelIdentification.Controls.Add(this.checkBoxKeyGUID);
            this.panelIdentification.Name = "panelIdentification";
            // 
            // checkBoxKeyEntityName
            // 
            resources.ApplyResources(this.checkBoxKeyEntityName, "checkBoxKeyEntityName");
            this.checkBoxKeyEntityName.Checked = true;
            this.checkBoxKeyEntityName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyEntityName.Name = "checkBoxKeyEntityName";
            this.checkBoxKeyEntityName.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyExternalID
            // 
            resources.ApplyResources(this.checkBoxKeyExternalID, "checkBoxKeyExternalID");
            this.checkBoxKeyExternalID.Checked = true;
            this.checkBoxKeyExternalID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyExternalID.Name = "checkBoxKeyExternalID";
            this.checkBoxKeyExternalID.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyDesignSymbolID
            // 
            resources.ApplyResources(this.checkBoxKeyDesignSymbolID, "checkBoxKeyDesignSymbolID");
            this.checkBoxKeyDesignSymbolID.Checked = true;
            this.checkBoxKeyDesignSymbolID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyDesignSymbolID.Name = "checkBoxKeyDesignSymbolID";
            this.checkBoxKeyDesignSymbolID.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsID
            // 
            resources.ApplyResources(this.checkBoxKeyPartsID, "checkBoxKeyPartsID");
            this.checkBoxKeyPartsID.Checked = true;
            this.checkBoxKeyPartsID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsID.Name = "checkBoxKeyPartsID";
            this.checkBoxKeyPartsID.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyID
            // 
            resources.ApplyResources(this.checkBoxKeyID, "checkBoxKeyID");
            this.checkBoxKeyID.Checked = true;
            this.checkBoxKeyID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyID.Name = "checkBoxKeyID";
            this.checkBoxKeyID.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyGUID
            // 
            resources.ApplyResources(this.checkBoxKeyGUID, "checkBoxKeyGUID");
            this.checkBoxKeyGUID.Checked = true;
            this.checkBoxKeyGUID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyGUID.Name = "checkBoxKeyGUID";
            this.checkBoxKeyGUID.UseVisualStyleBackColor = true;
            // 
            // panelTextMeasure
            // 
            resources.ApplyResources(this.panelTextMeasure, "panelTextMeasure");
            this.panelTextMeasure.Controls.Add(this.checkBoxKeyFontSize);
            this.panelTextMeasure.Controls.Add(this.checkBoxKeyFont);
            this.panelTextMeasure.Controls.Add(this.checkBoxKeySizeValue);
            this.panelTextMeasure.Controls.Add(this.checkBoxKeyString);
            this.panelTextMeasure.Name = "panelTextMeasure";
            // 
            // checkBoxKeyFontSize
            // 
            resources.ApplyResources(this.checkBoxKeyFontSize, "checkBoxKeyFontSize");
            this.checkBoxKeyFontSize.Checked = true;
            this.checkBoxKeyFontSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyFontSize.Name = "checkBoxKeyFontSize";
            this.checkBoxKeyFontSize.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyFont
            // 
            resources.ApplyResources(this.checkBoxKeyFont, "checkBoxKeyFont");
            this.checkBoxKeyFont.Checked = true;
            this.checkBoxKeyFont.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyFont.Name = "checkBoxKeyFont";
            this.checkBoxKeyFont.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeySizeValue
            // 
            resources.ApplyResources(this.checkBoxKeySizeValue, "checkBoxKeySizeValue");
            this.checkBoxKeySizeValue.Checked = true;
            this.checkBoxKeySizeValue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeySizeValue.Name = "checkBoxKeySizeValue";
            this.checkBoxKeySizeValue.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyString
            // 
            resources.ApplyResources(this.checkBoxKeyString, "checkBoxKeyString");
            this.checkBoxKeyString.Checked = true;
            this.checkBoxKeyString.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyString.Name = "checkBoxKeyString";
            this.checkBoxKeyString.UseVisualStyleBackColor = true;
            // 
            // panelWiring
            // 
            resources.ApplyResources(this.panelWiring, "panelWiring");
            this.panelWiring.Controls.Add(this.flatButtonSubscript);
            this.panelWiring.Controls.Add(this.checkBoxBlinkPartition);
            this.panelWiring.Controls.Add(this.checkBoxKeySubScript);
            this.panelWiring.Controls.Add(this.checkBoxKeyCircuitNumber);
            this.panelWiring.Controls.Add(this.checkBoxKeyBoradName);
            this.panelWiring.Controls.Add(this.checkBoxKeyConstructDivision);
            this.panelWiring.Controls.Add(this.checkBoxKeyArticleMark);
            this.panelWiring.Name = "panelWiring";
            // 
            // flatButtonSubscript
            // 
            resources.ApplyResources(this.flatButtonSubscript, "flatButtonSubscript");
            this.flatButtonSubscript.DropDownButton = true;
            this.flatButtonSubscript.Name = "flatButtonSubscript";
            this.flatButtonSubscript.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonSubscript.ButtonClick += new System.EventHandler(this.FlatButtonSubscript_ButtonClick);
            // 
            // checkBoxBlinkPartition
            // 
            resources.ApplyResources(this.checkBoxBlinkPartition, "checkBoxBlinkPartition");
            this.checkBoxBlinkPartition.Checked = true;
            this.checkBoxBlinkPartition.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBlinkPartition.Name = "checkBoxBlinkPartition";
            this.checkBoxBlinkPartition.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeySubScript
            // 
            resources.ApplyResources(this.checkBoxKeySubScript, "checkBoxKeySubScript");
            this.checkBoxKeySubScript.Checked = true;
            this.checkBoxKeySubScript.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeySubScript.Name = "checkBoxKeySubScript";
            this.checkBoxKeySubScript.UseVisualStyleBackColor = true;
            this.checkBoxKeySubScript.CheckedChanged += new System.EventHandler(this.CheckBoxKeySubScript_CheckedChanged);
            // 
            // checkBoxKeyCircuitNumber
            // 
            resources.ApplyResources(this.checkBoxKeyCircuitNumber, "checkBoxKeyCircuitNumber");
            this.checkBoxKeyCircuitNumber.Checked = true;
            this.checkBoxKeyCircuitNumber.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyCircuitNumber.Name = "checkBoxKeyCircuitNumber";
            this.checkBoxKeyCircuitNumber.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyBoradName
            // 
            resources.ApplyResources(this.checkBoxKeyBoradName, "checkBoxKeyBoradName");
            this.checkBoxKeyBoradName.Checked = true;
            this.checkBoxKeyBoradName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyBoradName.Name = "checkBoxKeyBoradName";
            this.checkBoxKeyBoradName.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyConstructDivision
            // 
            resources.ApplyResources(this.checkBoxKeyConstructDivision, "checkBoxKeyConstructDivision");
            this.checkBoxKeyConstructDivision.Checked = true;
            this.checkBoxKeyConstructDivision.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyConstructDivision.Name = "checkBoxKeyConstructDivision";
            this.checkBoxKeyConstructDivision.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyArticleMark
            // 
            resources.ApplyResources(this.checkBoxKeyArticleMark, "checkBoxKeyArticleMark");
            this.checkBoxKeyArticleMark.Checked = true;
            this.checkBoxKeyArticleMark.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyArticleMark.Name = "checkBoxKeyArticleMark";
            this.checkBoxKeyArticleMark.UseVisualStyleBackColor = true;
            // 
            // panelSizeRoute
            // 
            resources.ApplyResources(this.panelSizeRoute, "panelSizeRoute");
            this.panelSizeRoute.Controls.Add(this.checkBoxKeyFloor);
            this.panelSizeRoute.Controls.Add(this.checkBoxKeySize);
            this.panelSizeRoute.Name = "panelSizeRoute";
            // 
            // checkBoxKeyFloor
            // 
            resources.ApplyResources(this.checkBoxKeyFloor, "checkBoxKeyFloor");
            this.checkBoxKeyFloor.Checked = true;
            this.checkBoxKeyFloor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyFloor.Name = "checkBoxKeyFloor";
            this.checkBoxKeyFloor.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeySize
            // 
            resources.ApplyResources(this.checkBoxKeySize, "checkBoxKeySize");
            this.checkBoxKeySize.Checked = true;
            this.checkBoxKeySize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeySize.Name = "checkBoxKeySize";
            this.checkBoxKeySize.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeySizeRoute
            // 
            resources.ApplyResources(this.checkBoxKeySizeRoute, "checkBoxKeySizeRoute");
            this.checkBoxKeySizeRoute.Checked = true;
            this.checkBoxKeySizeRoute.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeySizeRoute.Name = "checkBoxKeySizeRoute";
            this.checkBoxKeySizeRoute.UseVisualStyleBackColor = true;
            this.checkBoxKeySizeRoute.CheckedChanged += new System.EventHandler(this.CheckBoxKeySizeRoute_CheckChanged);
            // 
            // panelPartsInfo
            // 
            resources.ApplyResources(this.panelPartsInfo, "panelPartsInfo");
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyPartsInfoEtc);
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyMark);
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyPartsName);
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyPartsSubCode);
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyPartsCode);
            this.panelPartsInfo.Controls.Add(this.checkBoxKeyPartsNo);
            this.panelPartsInfo.Name = "panelPartsInfo";
            // 
            // checkBoxKeyPartsInfoEtc
            // 
            resources.ApplyResources(this.checkBoxKeyPartsInfoEtc, "checkBoxKeyPartsInfoEtc");
            this.checkBoxKeyPartsInfoEtc.Checked = true;
            this.checkBoxKeyPartsInfoEtc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsInfoEtc.Name = "checkBoxKeyPartsInfoEtc";
            this.checkBoxKeyPartsInfoEtc.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyMark
            // 
            resources.ApplyResources(this.checkBoxKeyMark, "checkBoxKeyMark");
            this.checkBoxKeyMark.Checked = true;
            this.checkBoxKeyMark.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyMark.Name = "checkBoxKeyMark";
            this.checkBoxKeyMark.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsName
            // 
            resources.ApplyResources(this.checkBoxKeyPartsName, "checkBoxKeyPartsName");
            this.checkBoxKeyPartsName.Checked = true;
            this.checkBoxKeyPartsName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsName.Name = "checkBoxKeyPartsName";
            this.checkBoxKeyPartsName.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsSubCode
            // 
            resources.ApplyResources(this.checkBoxKeyPartsSubCode, "checkBoxKeyPartsSubCode");
            this.checkBoxKeyPartsSubCode.Checked = true;
            this.checkBoxKeyPartsSubCode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsSubCode.Name = "checkBoxKeyPartsSubCode";
            this.checkBoxKeyPartsSubCode.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsCode
            // 
            resources.ApplyResources(this.checkBoxKeyPartsCode, "checkBoxKeyPartsCode");
            this.checkBoxKeyPartsCode.Checked = true;
            this.checkBoxKeyPartsCode.CheckState = System.Windows.Forms.CheckState.Checked;            
            this.checkBoxKeyPartsCode.Name = "checkBoxKeyPartsCode";
            this.checkBoxKeyPartsCode.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsNo
            // 
            resources.ApplyResources(this.checkBoxKeyPartsNo, "checkBoxKeyPartsNo");
            this.checkBoxKeyPartsNo.Checked = true;
            this.checkBoxKeyPartsNo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsNo.Name = "checkBoxKeyPartsNo";
            this.checkBoxKeyPartsNo.UseVisualStyleBackColor = true;
            // 
            // panelCommon
            // 
            resources.ApplyResources(this.panelCommon, "panelCommon");
            this.panelCommon.Controls.Add(this.checkBoxKeyMaterialSet);
            this.panelCommon.Controls.Add(this.checkBoxKeyUse);
            this.panelCommon.Controls.Add(this.checkBoxKeyLayer);
            this.panelCommon.Controls.Add(this.checkBoxKeyAppellation);
            this.panelCommon.Name = "panelCommon";
            // 
            // checkBoxKeyMaterialSet
            // 
            resources.ApplyResources(this.checkBoxKeyMaterialSet, "checkBoxKeyMaterialSet");
            this.checkBoxKeyMaterialSet.Checked = true;
            this.checkBoxKeyMaterialSet.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyMaterialSet.Name = "checkBoxKeyMaterialSet";
            this.checkBoxKeyMaterialSet.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyUse
            // 
            resources.ApplyResources(this.checkBoxKeyUse, "checkBoxKeyUse");
            this.checkBoxKeyUse.Checked = true;
            this.checkBoxKeyUse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyUse.Name = "checkBoxKeyUse";
            this.checkBoxKeyUse.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyLayer
            // 
            resources.ApplyResources(this.checkBoxKeyLayer, "checkBoxKeyLayer");
            this.checkBoxKeyLayer.Checked = true;
            this.checkBoxKeyLayer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyLayer.Name = "checkBoxKeyLayer";
            this.checkBoxKeyLayer.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyAppellation
            // 
            resources.ApplyResources(this.checkBoxKeyAppellation, "checkBoxKeyAppellation");
            this.checkBoxKeyAppellation.Checked = true;
            this.checkBoxKeyAppellation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyAppellation.Name = "checkBoxKeyAppellation";
            this.checkBoxKeyAppellation.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyCommon
            // 
            resources.ApplyResources(this.checkBoxKeyCommon, "checkBoxKeyCommon");
            this.checkBoxKeyCommon.Checked = true;
            this.checkBoxKeyCommon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyCommon.Name = "checkBoxKeyCommon";
            this.checkBoxKeyCommon.UseVisualStyleBackColor = true;
            this.checkBoxKeyCommon.CheckedChanged += new System.EventHandler(this.CheckBoxKeyCommon_CheckedChanged);
            // 
            // checkBoxKeyTextMeasure
            // 
            resources.ApplyResources(this.checkBoxKeyTextMeasure, "checkBoxKeyTextMeasure");
            this.checkBoxKeyTextMeasure.Checked = true;
            this.checkBoxKeyTextMeasure.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyTextMeasure.Name = "checkBoxKeyTextMeasure";
            this.checkBoxKeyTextMeasure.UseVisualStyleBackColor = true;
            this.checkBoxKeyTextMeasure.CheckedChanged += new System.EventHandler(this.CheckBoxKeyTextMeasure_CheckedChanged);
            // 
            // checkBoxKeyWiring
            // 
            resources.ApplyResources(this.checkBoxKeyWiring, "checkBoxKeyWiring");
            this.checkBoxKeyWiring.Checked = true;
            this.checkBoxKeyWiring.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyWiring.Name = "checkBoxKeyWiring";
            this.checkBoxKeyWiring.UseVisualStyleBackColor = true;
            this.checkBoxKeyWiring.CheckedChanged += new System.EventHandler(this.CheckBoxKeyWiring_CheckedChanged);
            // 
            // checkBoxKeyIdentification
            // 
            resources.ApplyResources(this.checkBoxKeyIdentification, "checkBoxKeyIdentification");
            this.checkBoxKeyIdentification.Checked = true;
            this.checkBoxKeyIdentification.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyIdentification.Name = "checkBoxKeyIdentification";
            this.checkBoxKeyIdentification.UseVisualStyleBackColor = true;
            this.checkBoxKeyIdentification.CheckedChanged += new System.EventHandler(this.CheckBoxKeyIdentification_CheckedChanged);
            // 
            // checkBoxKeyCustomProperty
            // 
            resources.ApplyResources(this.checkBoxKeyCustomProperty, "checkBoxKeyCustomProperty");
            this.checkBoxKeyCustomProperty.Checked = true;
            this.checkBoxKeyCustomProperty.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyCustomProperty.Name = "checkBoxKeyCustomProperty";
            this.checkBoxKeyCustomProperty.UseVisualStyleBackColor = true;
            // 
            // checkBoxKeyPartsInfo
            // 
            resources.ApplyResources(this.checkBoxKeyPartsInfo, "checkBoxKeyPartsInfo");
            this.checkBoxKeyPartsInfo.Checked = true;
            this.checkBoxKeyPartsInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxKeyPartsInfo.Name = "checkBoxKeyPartsInfo";
            this.checkBoxKeyPartsInfo.UseVisualStyleBackColor = true;
            this.checkBoxKeyPartsInfo.CheckedChanged += new System.EventHandler(this.CheckBoxKeyPartsInfo_CheckedChanged);
            // 
            // buttonAllOff
            // 
            resources.ApplyResources(this.buttonAllOff, "buttonAllOff");
            this.buttonAllOff.Name = "buttonAllOff";
            this.buttonAllOff.UseVisualStyleBackColor = true;
            this.buttonAllOff.Click += new System.EventHandler(this.ButtonAllCancel_Click);
            // 
            // buttonAllOn
            // 
            resources.ApplyResources(this.buttonAllOn, "buttonAllOn");
            this.buttonAllOn.Name = "buttonAllOn";
            this.buttonAllOn.UseVisualStyleBackColor = true;
            this.buttonAllOn.Click += new System.EventHandler(this.ButtonAllAdd_Click);
            // 
            // PartsSearchDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.buttonAllOff);
            this.Controls.Add(this.buttonAllOn);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsSearchDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panelBeamNumber.ResumeLayout(false);
            this.panelBeamNumber.PerformLayout();
            this.panelIdentification.ResumeLayout(false);
            this.panelIdentification.PerformLayout();
            this.panelTextMeasure.ResumeLayout(false);
            this.panelTextMeasure.PerformLayout();
            this.panelWiring.ResumeLayout(false);
            this.panelWiring.PerformLayout();
            this.panelSizeRoute.ResumeLayout(false);
            this.panelSizeRoute.PerformLayout();
            this.panelPartsInfo.ResumeLayout(false);
            this.panelPartsInfo.PerformLayout();
            this.panelCommon.ResumeLayout(false);
            this.panelCommon.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Raised from OnClosed after every value has been written into SearchProperty, with null
        /// EventArgs; it is not raised when SearchProperty is null.
        /// </summary>
        public event System.EventHandler DropDownClosed;
        /// <summary>
        /// 部品情報検索設定を取得または設定します。
        /// </summary>
        /// <returns>部品情報検索設定を返します。</returns>
        public PartsSearchSettings SearchProperty {
            // Assign this before the form is shown: OnShown and OnClosed both test it, and a null
            // value makes them use Application.PartsSearchSettings instead of a caller-owned
            // object.
            get { return searchProperty; }
            set { searchProperty = value; }
        }

        /// <summary>
        /// 下付き文字のチェック状態を取得したり設定したりします。
        /// </summary>
        /// <returns>下付き文字のチェック状態を返します。</returns>
        public bool SubscriptChecked1 {
            // The three subscript flags are the stored subscript settings; checkBoxKeySubScript
            // only summarises them as Checked, Unchecked or Indeterminate, so the flags, not the
            // checkbox, are saved on close.
            get { return subscriptChecked1; }
            set { subscriptChecked1 = value; }
        }
        /// <summary>
        /// 下付き文字のチェック状態を取得したり設定したりします。
        /// </summary>
        /// <returns>下付き文字のチェック状態を返します。</returns>
        public bool SubscriptChecked2
        {
            // Second of the three flags, saved as KeySubScript2; it is public so code holding this
            // dialog can read or change it while the form is open.
            get { return subscriptChecked2; }
            set { subscriptChecked2 = value; }
        }
        /// <summary>
        /// 下付き文字のチェック状態を取得したり設定したりします。
        /// </summary>
        /// <returns>下付き文字のチェック状態を返します。</returns>
        public bool SubscriptChecked3
        {
            // Third flag, saved as KeySubScript3; changing it here does not update
            // checkBoxKeySubScript, whose state is recomputed only in OnShown and
            // OnSubscriptCheckChanged.
            get { return subscriptChecked3; }
            set { subscriptChecked3 = value; }
        }




        /// <summary>
        /// ドロップダウンフォームが表示された後の処理を行います。
        /// </summary>
        /// <param name="e">イベントデータが格納されたEventArgs</param>
        protected override void OnShown(EventArgs e)
        {
            // base.OnShown runs first, raising the Shown event before this form is registered with
            // Application.FormManager and before any checkbox is loaded.
            base.OnShown(e);
            //ドロップダウンフォーム管理クラスにドロップダウンフォームを登録
            Application.FormManager.AddDropDown(this);


            // OnClosed makes the same null test, so the store read here is the store written back
            // on close, as long as SearchProperty is not reassigned while the form is open.
            if (SearchProperty != null)
            {
                // Every checkbox starts Checked from InitializeComponent, so loading true raises
                // no event, while loading false raises CheckedChanged; for a group checkbox that
                // handler disables its panel. Example: KeyCommon false unchecks checkBoxKeyCommon
                // and panelCommon.Enabled becomes false.
                checkBoxKeyCommon.Checked = searchProperty.KeyCommon;
                checkBoxKeyAppellation.Checked = searchProperty.KeyAppellation;
                checkBoxKeyLayer.Checked = searchProperty.KeyLayer;
                checkBoxKeyUse.Checked = searchProperty.KeyUse;
                checkBoxKeyMaterialSet.Checked = searchProperty.KeyMaterialSet;

                // Detail checkboxes are loaded whatever their group's value; a disabled panel
                // greys them out but keeps their Checked states.
                checkBoxKeyPartsInfo.Checked = searchProperty.KeyPartsInfo;
                checkBoxKeyPartsCode.Checked = searchProperty.KeyPartsCode;
                checkBoxKeyPartsSubCode.Checked = searchProperty.KeyPartsSubCode;
                checkBoxKeyPartsName.Checked = searchProperty.KeyPartsName;
                checkBoxKeyPartsNo.Checked = searchProperty.KeyPartsNo;
                checkBoxKeyPartsInfoEtc.Checked = searchProperty.KeyPartsInfoEtc;

                checkBoxKeySizeRoute.Checked = searchProperty.KeySizeRoute;
                checkBoxKeySize.Checked = searchProperty.KeySize;
                checkBoxKeyMark.Checked = searchProperty.KeyMark;
                checkBoxKeyFloor.Checked = searchProperty.KeyFloor;

                // checkBoxKeyBeamNumber sits outside panelBeamNumber and controls it; the code and
                // sub-code checkboxes are inside the panel.
                checkBoxKeyBeamNumber.Checked = searchProperty.KeyBeamNumber;
                checkBoxKeyBeamNumberCode.Checked = searchProperty.KeyBeamNumberCode;
                checkBoxKeyBeamNumberSubCode.Checked = searchProperty.KeyBeamNumberSubCode;
                


                checkBoxKeyWiring.Checked = searchProperty.KeyWiring;
                checkBoxKeyArticleMark.Checked = searchProperty.KeyArticleMark;
                checkBoxKeyConstructDivision.Checked = searchProperty.KeyConstructDivision;
                // checkBoxBlinkPartition lacks the Key prefix in its name but is stored as
                // KeyBlinkPartition with the wiring keys.
                checkBoxBlinkPartition.Checked = searchProperty.KeyBlinkPartition;
                checkBoxKeyBoradName.Checked = searchProperty.KeyBoradName;
                checkBoxKeyCircuitNumber.Checked = searchProperty.KeyCircuitNumber;

                // The flags are set before the checkbox state is chosen, because moving the box to
                // Unchecked fires CheckBoxKeySubScript_CheckedChanged, which overwrites all three
                // flags from the checkbox.
                SubscriptChecked1 = searchProperty.KeySubScript;
                SubscriptChecked2 = searchProperty.KeySubScript2;
                SubscriptChecked3 = searchProperty.KeySubScript3;

                CheckState subScriptCheckState;
                // Worked case: flags true, false, true fail both the all-true test and the
                // all-false test, so the box becomes Indeterminate; three trues give Checked and
                // three falses give Unchecked.
                if(SubscriptChecked1 && SubscriptChecked2 && SubscriptChecked3)
                {
                    subScriptCheckState = CheckState.Checked;
                }
                else
                {
                    if(!SubscriptChecked1 && !SubscriptChecked2 && !SubscriptChecked3)
                    {
                        subScriptCheckState = CheckState.Unchecked;
                    }
                    else
                    {
                        subScriptCheckState = CheckState.Indeterminate;
                    }
                }
                // From the designer default Checked, both Checked and Indeterminate leave the
                // Checked property true and raise no CheckedChanged; Unchecked raises it, and the
                // handler sets the flags to false, which they already are.
                checkBoxKeySubScript.CheckState = subScriptCheckState;




                // checkBoxKeyTextMeasure drives panelTextMeasure, which holds the string, size
                // value, font and font size checkboxes loaded next.
                checkBoxKeyTextMeasure.Checked = searchProperty.KeyTextMeasure;
                checkBoxKeyString.Checked = searchProperty.KeyString;
                checkBoxKeySizeValue.Checked = searchProperty.KeySizeValue;
                checkBoxKeyFont.Checked = searchProperty.KeyFont;
                checkBoxKeyFontSize.Checked = searchProperty.KeyFontSize;


                // These two keys have no panel of their own and are loaded like plain options.
                checkBoxKeyCustomProperty.Checked = searchProperty.KeyCustomProperty;
                checkBoxKeyIfcInformation.Checked = searchProperty.KeyIfcInformation;
                // checkBoxKeyIdentification drives panelIdentification, which holds the GUID, ID,
                // external ID, parts ID, design symbol ID and entity name checkboxes.
                checkBoxKeyIdentification.Checked = searchProperty.KeyIdentification;
                checkBoxKeyGUID.Checked = searchProperty.KeyGUID;
                checkBoxKeyID.Checked = searchProperty.KeyID;
                checkBoxKeyExternalID.Checked = searchProperty.KeyExternalID;
                checkBoxKeyPartsID.Checked = searchProperty.KeyPartsID;
                checkBoxKeyDesignSymbolID.Checked = searchProperty.KeyDesignSymbolID;
                checkBoxKeyEntityName.Checked = searchProperty.KeyEntityName;
            }
            else
            {
                // Reads the same keys from Application.PartsSearchSettings in the same order as
                // the other branch; each local only carries one value to one checkbox, and the
                // same CheckedChanged effects on the panels apply.
                bool keyComon = Application.PartsSearchSettings.KeyCommon;
                checkBoxKeyCommon.Checked = keyComon;
                bool keyName = Application.PartsSearchSettings.KeyAppellation;
                checkBoxKeyAppellation.Checked = keyName;
                bool keyLayer = Application.PartsSearchSettings.KeyLayer;
                checkBoxKeyLayer.Checked = keyLayer;
                bool keyUse = Application.PartsSearchSettings.KeyUse;
                checkBoxKeyUse.Checked = keyUse;
                bool keyMaterialSet = Application.PartsSearchSettings.KeyMaterialSet;
                checkBoxKeyMaterialSet.Checked = keyMaterialSet;

                bool keyPartsInfo = Application.PartsSearchSettings.KeyPartsInfo;
                checkBoxKeyPartsInfo.Checked = keyPartsInfo;
                bool keyPartsCode = Application.PartsSearchSettings.KeyPartsCode;
                checkBoxKeyPartsCode.Checked = keyPartsCode;
                bool keyPartsSubCode = Application.PartsSearchSettings.KeyPartsSubCode;
                checkBoxKeyPartsSubCode.Checked = keyPartsSubCode;
                bool keyPartsName = Application.PartsSearchSettings.KeyPartsName;
                checkBoxKeyPartsName.Checked = keyPartsName;
                bool keyPartsNo = Application.PartsSearchSettings.KeyPartsNo;
                checkBoxKeyPartsNo.Checked = keyPartsNo;
                bool keyPartsInfoEtc = Application.PartsSearchSettings.KeyPartsInfoEtc;
                checkBoxKeyPartsInfoEtc.Checked = keyPartsInfoEtc;

                bool keySizeRoute = Application.PartsSearchSettings.KeySizeRoute;
                checkBoxKeySizeRoute.Checked = keySizeRoute;
                bool keySize = Application.PartsSearchSettings.KeySize;
                checkBoxKeySize.Checked = keySize;
                bool keyMark = Application.PartsSearchSettings.KeyMark;
                checkBoxKeyMark.Checked = keyMark;
                bool keyFloor = Application.PartsSearchSettings.KeyFloor;
                checkBoxKeyFloor.Checked = keyFloor;

                bool keyBeamNumber = Application.PartsSearchSettings.KeyBeamNumber;
                checkBoxKeyBeamNumber.Checked = keyBeamNumber;
                bool keyBeamNumberCode = Application.PartsSearchSettings.KeyBeamNumberCode;
                checkBoxKeyBeamNumberCode.Checked = keyBeamNumberCode;
                bool keyBeamNumberSubCode = Application.PartsSearchSettings.KeyBeamNumberSubCode;
                checkBoxKeyBeamNumberSubCode.Checked = keyBeamNumberSubCode;
                

                bool keyWiring = Application.PartsSearchSettings.KeyWiring;
                checkBoxKeyWiring.Checked = keyWiring;
                bool keyArticleMark = Application.PartsSearchSettings.KeyArticleMark;
                checkBoxKeyArticleMark.Checked = keyArticleMark;
                bool keyConstructDivision = Application.PartsSearchSettings.KeyConstructDivision;
                checkBoxKeyConstructDivision.Checked = keyConstructDivision;
                bool keyBlinkPartition = Application.PartsSearchSettings.KeyBlinkPartition;
                checkBoxBlinkPartition.Checked = keyBlinkPartition;
                bool keyBoradName = Application.PartsSearchSettings.KeyBoradName;
                checkBoxKeyBoradName.Checked = keyBoradName;
                bool keyCircuitNumber = Application.PartsSearchSettings.KeyCircuitNumber;
                checkBoxKeyCircuitNumber.Checked = keyCircuitNumber;

                // Same three-way rule as the SearchProperty branch, written as an else-if chain:
                // flags false, false, false give Unchecked; false, true, false give Indeterminate.
                SubscriptChecked1 = Application.PartsSearchSettings.KeySubScript;
                SubscriptChecked2 = Application.PartsSearchSettings.KeySubScript2;
                SubscriptChecked3 = Application.PartsSearchSettings.KeySubScript3;
                if (SubscriptChecked1 && SubscriptChecked2 && SubscriptChecked3)
                {
                    checkBoxKeySubScript.CheckState = CheckState.Checked;
                }
                else if (!SubscriptChecked1 && !SubscriptChecked2 && !SubscriptChecked3)
                {
                    checkBoxKeySubScript.CheckState = CheckState.Unchecked;
                }
                else
                {
                    checkBoxKeySubScript.CheckState = CheckState.Indeterminate;
                }

                bool keyTextMeasure = Application.PartsSearchSettings.KeyTextMeasure;
                checkBoxKeyTextMeasure.Checked = keyTextMeasure;
                bool keyString = Application.PartsSearchSettings.KeyString;
                checkBoxKeyString.Checked = keyString;
                bool keySizeValue = Application.PartsSearchSettings.KeySizeValue;
                checkBoxKeySizeValue.Checked = keySizeValue;
                bool keyFont = Application.PartsSearchSettings.KeyFont;
                checkBoxKeyFont.Checked = keyFont;
                bool keyFontSize = Application.PartsSearchSettings.KeyFontSize;
                checkBoxKeyFontSize.Checked = keyFontSize;

                bool keyCustomProperty = Application.PartsSearchSettings.KeyCustomProperty;
                checkBoxKeyCustomProperty.Checked = keyCustomProperty;
                bool keyIfcInformation = Application.PartsSearchSettings.KeyIfcInformation;
                checkBoxKeyIfcInformation.Checked = keyIfcInformation;
                bool keyIdentification = Application.PartsSearchSettings.KeyIdentification;
                checkBoxKeyIdentification.Checked = keyIdentification;
                bool keyGUID = Application.PartsSearchSettings.KeyGUID;
                checkBoxKeyGUID.Checked = keyGUID;
                bool keyID = Application.PartsSearchSettings.KeyID;
                checkBoxKeyID.Checked = keyID;
                bool keyExternalID = Application.PartsSearchSettings.KeyExternalID;
                checkBoxKeyExternalID.Checked = keyExternalID;
                bool keyPartsID = Application.PartsSearchSettings.KeyPartsID;
                checkBoxKeyPartsID.Checked = keyPartsID;
                bool keyDesignSymbolID = Application.PartsSearchSettings.KeyDesignSymbolID;
                checkBoxKeyDesignSymbolID.Checked = keyDesignSymbolID;
                bool keyEntityName = Application.PartsSearchSettings.KeyEntityName;
                checkBoxKeyEntityName.Checked = keyEntityName;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドロップダウンフォームが閉じられた後の処理を行います。
        /// </summary>
        /// <param name="e">イベントデータが格納されたEventArgs</param>
        protected override void OnClosed(EventArgs e)
        {
            // base.OnClosed raises the Closed event before this form leaves
            // Application.FormManager and before any value is written, so a Closed handler that
            // reads the store still sees the values from before this session.
            base.OnClosed(e);
            //ドロップダウンフォーム管理クラスのドロップダウンフォームを削除
            Application.FormManager.Remove(this);

            // Values go back to the store they were loaded from: the SearchProperty object when it
            // is set, otherwise Application.PartsSearchSettings.
            if (SearchProperty != null)
            {
                // Checkbox states are saved as they stand, including detail checkboxes inside a
                // disabled panel, so switching a group off keeps its detail selection for the next
                // opening.
                searchProperty.KeyCommon = checkBoxKeyCommon.Checked;
                searchProperty.KeyAppellation = checkBoxKeyAppellation.Checked;
                searchProperty.KeyLayer = checkBoxKeyLayer.Checked;
                searchProperty.KeyUse = checkBoxKeyUse.Checked;
                searchProperty.KeyMaterialSet = checkBoxKeyMaterialSet.Checked;

                searchProperty.KeyPartsInfo = checkBoxKeyPartsInfo.Checked;
                searchProperty.KeyPartsCode = checkBoxKeyPartsCode.Checked;
                searchProperty.KeyPartsSubCode = checkBoxKeyPartsSubCode.Checked;
                searchProperty.KeyPartsName = checkBoxKeyPartsName.Checked;
                searchProperty.KeyPartsNo = checkBoxKeyPartsNo.Checked;
                searchProperty.KeyPartsInfoEtc = checkBoxKeyPartsInfoEtc.Checked;

                searchProperty.KeySizeRoute = checkBoxKeySizeRoute.Checked;
                searchProperty.KeySize = checkBoxKeySize.Checked;
                searchProperty.KeyMark = checkBoxKeyMark.Checked;
                searchProperty.KeyFloor = checkBoxKeyFloor.Checked;

                // The beam number group and its two detail checkboxes are saved independently of
                // each other.
                searchProperty.KeyBeamNumber = checkBoxKeyBeamNumber.Checked;
                searchProperty.KeyBeamNumberCode = checkBoxKeyBeamNumberCode.Checked;
                searchProperty.KeyBeamNumberSubCode = checkBoxKeyBeamNumberSubCode.Checked;

                


                searchProperty.KeyWiring = checkBoxKeyWiring.Checked;
                searchProperty.KeyArticleMark = checkBoxKeyArticleMark.Checked;
                searchProperty.KeyConstructDivision = checkBoxKeyConstructDivision.Checked;
                searchProperty.KeyBlinkPartition = checkBoxBlinkPartition.Checked;
                searchProperty.KeyBoradName = checkBoxKeyBoradName.Checked;
                searchProperty.KeyCircuitNumber = checkBoxKeyCircuitNumber.Checked;

                // The subscript settings come from the three fields rather than
                // checkBoxKeySubScript, because an Indeterminate box reports Checked as true and
                // would not tell which of the three are on.
                searchProperty.KeySubScript = SubscriptChecked1;
                searchProperty.KeySubScript2 = SubscriptChecked2;
                searchProperty.KeySubScript3 = SubscriptChecked3;


                searchProperty.KeyTextMeasure = checkBoxKeyTextMeasure.Checked;
                searchProperty.KeyString = checkBoxKeyString.Checked;
                searchProperty.KeySizeValue = checkBoxKeySizeValue.Checked;
                searchProperty.KeyFont = checkBoxKeyFont.Checked;
                searchProperty.KeyFontSize = checkBoxKeyFontSize.Checked;

                searchProperty.KeyCustomProperty = checkBoxKeyCustomProperty.Checked;
                searchProperty.KeyIfcInformation = checkBoxKeyIfcInformation.Checked;
                searchProperty.KeyIdentification = checkBoxKeyIdentification.Checked;
                searchProperty.KeyGUID = checkBoxKeyGUID.Checked;
                searchProperty.KeyID = checkBoxKeyID.Checked;
                searchProperty.KeyExternalID = checkBoxKeyExternalID.Checked;
                searchProperty.KeyPartsID = checkBoxKeyPartsID.Checked;
                searchProperty.KeyDesignSymbolID = checkBoxKeyDesignSymbolID.Checked;
                searchProperty.KeyEntityName = checkBoxKeyEntityName.Checked;

                // Raised only after every key above has been written, so a listener reading
                // SearchProperty sees the complete new settings; the argument passed is null, not
                // EventArgs.Empty.
                DropDownClosed?.Invoke(this, null);
            }
            else
            {
                // Trace: a checked box gives 1 and 1 != 0 is true; an unchecked box gives 0 and 0
                // != 0 is false, so each stored value equals the checkbox's Checked value.
                byte keyCommonNum = (byte)(checkBoxKeyCommon.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyCommon = (keyCommonNum != 0);
                byte keyNameNum = (byte)(checkBoxKeyAppellation.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyAppellation = (keyNameNum != 0);
                byte keyLayerNum = (byte)(checkBoxKeyLayer.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyLayer = (keyLayerNum != 0);
                byte keyUseNum = (byte)(checkBoxKeyUse.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyUse = (keyUseNum != 0);
                byte keyMaterialSetNum = (byte)(checkBoxKeyMaterialSet.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyMaterialSet = (keyMaterialSetNum != 0);
                
                byte keyPartsInfoNum = (byte)(checkBoxKeyPartsInfo.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsInfo = (keyPartsInfoNum != 0);
                byte keyPartsCodeNum = (byte)(checkBoxKeyPartsCode.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsCode = (keyPartsCodeNum != 0);
                byte keyPartsSubCodeNum = (byte)(checkBoxKeyPartsSubCode.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsSubCode = (keyPartsSubCodeNum != 0);
                byte keyPartsNameNum = (byte)(checkBoxKeyPartsName.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsName = (keyPartsNameNum != 0);
                byte keyPartsNoNum = (byte)(checkBoxKeyPartsNo.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsNo = (keyPartsNoNum != 0);
                byte keyPartsInfoEtcNum = (byte)(checkBoxKeyPartsInfoEtc.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsInfoEtc = (keyPartsInfoEtcNum != 0);

                byte keySizeRouteNum = (byte)(checkBoxKeySizeRoute.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeySizeRoute = (keySizeRouteNum != 0);
                byte keySizeNum = (byte)(checkBoxKeySize.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeySize = (keySizeNum != 0);
                byte keyMarkNum = (byte)(checkBoxKeyMark.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyMark = (keyMarkNum != 0);
                byte keyFloorNum = (byte)(checkBoxKeyFloor.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyFloor = (keyFloorNum != 0);

                byte keyBeamNumberNum = (byte)(checkBoxKeyBeamNumber.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyBeamNumber = (keyBeamNumberNum != 0);
                byte keyBeamNumberCodeNum = (byte)(checkBoxKeyBeamNumberCode.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyBeamNumberCode = (keyBeamNumberCodeNum != 0);
                byte keyBeamNumberSubCodeNum = (byte)(checkBoxKeyBeamNumberSubCode.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyBeamNumberSubCode = (keyBeamNumberSubCodeNum != 0);
                

                byte keyWiringNum = (byte)(checkBoxKeyWiring.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyWiring = (keyWiringNum != 0);
                byte keyArticleMarkNum = (byte)(checkBoxKeyArticleMark.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyArticleMark = (keyArticleMarkNum != 0);
                byte keyConstructDivisionNum = (byte)(checkBoxKeyConstructDivision.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyConstructDivision = (keyConstructDivisionNum != 0);
                byte keyBlinkPartitionNum = (byte)(checkBoxBlinkPartition.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyBlinkPartition = (keyBlinkPartitionNum != 0);
                byte keyBoradNameNum = (byte)(checkBoxKeyBoradName.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyBoradName = (keyBoradNameNum != 0);
                byte keyCircuitNumberNum = (byte)(checkBoxKeyCircuitNumber.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyCircuitNumber = (keyCircuitNumberNum != 0);

                // As in the other branch, the three flags are saved rather than
                // checkBoxKeySubScript, keeping a mixed set intact.
                Application.PartsSearchSettings.KeySubScript = SubscriptChecked1;
                Application.PartsSearchSettings.KeySubScript2 = SubscriptChecked2;
                Application.PartsSearchSettings.KeySubScript3 = SubscriptChecked3;

                // Text and measure keys follow the same 1 or 0 conversion back to a bool.
                byte keyTextMeasureNum = (byte)(checkBoxKeyTextMeasure.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyTextMeasure = (keyTextMeasureNum!=0);
                byte keyStringNum = (byte)(checkBoxKeyString.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyString = (keyStringNum!=0);
                byte keySizeValueNum = (byte)(checkBoxKeySizeValue.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeySizeValue = (keySizeValueNum!=0);
                byte keyFontNum = (byte)(checkBoxKeyFont.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyFont = (keyFontNum!=0);
                byte keyFontSizeNum = (byte)(checkBoxKeyFontSize.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyFontSize = (keyFontSizeNum!=0);


                // Custom property, IFC information and the identification keys finish the global
                // save; the form then leaves this branch without raising DropDownClosed.
                byte keyCustomPropertyNum = (byte)(checkBoxKeyCustomProperty.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyCustomProperty = (keyCustomPropertyNum!=0);
                byte keyIfcInformationNum = (byte)(checkBoxKeyIfcInformation.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyIfcInformation = (keyIfcInformationNum!=0);
                byte keyIdentificationNum = (byte)(checkBoxKeyIdentification.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyIdentification = (keyIdentificationNum!=0);
                byte keyGUIDNum = (byte)(checkBoxKeyGUID.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyGUID = (keyGUIDNum!=0);
                byte keyIDNum = (byte)(checkBoxKeyID.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyID = (keyIDNum!=0);
                byte keyExternalIDNum = (byte)(checkBoxKeyExternalID.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyExternalID = (keyExternalIDNum!=0);
                byte keyPartsIDNum = (byte)(checkBoxKeyPartsID.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyPartsID = (keyPartsIDNum!=0);
                byte keyDesignSymbolIDNum = (byte)(checkBoxKeyDesignSymbolID.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyDesignSymbolID = (keyDesignSymbolIDNum!=0);
                byte keyEntityNameNum = (byte)(checkBoxKeyEntityName.Checked ? 1 : 0);
                Application.PartsSearchSettings.KeyEntityName = (keyEntityNameNum!=0);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド キーが押されたときの処理を行います。
        /// </summary>
        /// <param name="msg">処理するウィンドウ メッセージ。</param>
        /// <param name="keyData">処理するキー。</param>
        /// <returns>キーを処理した場合は<c>true</c>、それ以外の場合は<c>false</c>。</returns>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // The form has no control box and a fixed tool-window border, so Escape is a keyboard
            // way to close it. Close runs OnClosed, which saves the current checkbox states, so
            // Escape keeps the user's changes rather than discarding them.
            if (keyData == Keys.Escape)
            {
                Close();
                // Returning true marks Escape as handled so no other processing of the key takes
                // place.
                return true;
            }
            // Every key other than Escape is passed on through base.ProcessCmdKey.
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// 全選択ボタンをクリック時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        #region ボタンイベント

        private void ButtonAllAdd_Click(object sender, System.EventArgs e)
        {
            // Setting a group checkbox that was off to true fires its CheckedChanged handler and
            // re-enables its panel; detail checkboxes can be set in any order because a disabled
            // panel does not stop code from changing Checked.
            checkBoxKeyCommon.Checked = true;
            checkBoxKeyAppellation.Checked = true;
            checkBoxKeyLayer.Checked = true;
            checkBoxKeyUse.Checked = true;
            checkBoxKeyMaterialSet.Checked = true;
            checkBoxKeyPartsInfo.Checked = true;
            checkBoxKeyPartsCode.Checked = true;
            checkBoxKeyPartsSubCode.Checked = true;
            checkBoxKeyPartsName.Checked = true;
            checkBoxKeyPartsNo.Checked = true;
            checkBoxKeyPartsInfoEtc.Checked = true;
            checkBoxKeySizeRoute.Checked = true;
            checkBoxKeySize.Checked = true;
            checkBoxKeyMark.Checked = true;
            checkBoxKeyFloor.Checked = true;
            checkBoxKeyBeamNumber.Checked = true;
            checkBoxKeyBeamNumberCode.Checked = true;
            checkBoxKeyBeamNumberSubCode.Checked = true;
            checkBoxKeyWiring.Checked = true;
            checkBoxKeyArticleMark.Checked = true;
            checkBoxKeyConstructDivision.Checked = true;
            checkBoxBlinkPartition.Checked = true;
            checkBoxKeyBoradName.Checked = true;
            checkBoxKeyCircuitNumber.Checked = true;
            // Checked = true sets CheckState to Checked. If that changes Checked, the handler sets
            // all three subscript flags to true. If the box was Indeterminate, Checked is already
            // true and no event fires, so the flags are also set to true directly.
            checkBoxKeySubScript.Checked = true;
            SubscriptChecked1 = true;
            SubscriptChecked2 = true;
            SubscriptChecked3 = true;


            // The text and measure group and its details are switched on after the subscript
            // handling, which does not depend on them.
            checkBoxKeyTextMeasure.Checked = true;
            checkBoxKeyString.Checked = true;
            checkBoxKeySizeValue.Checked = true;
            checkBoxKeyFont.Checked = true;
            checkBoxKeyFontSize.Checked = true;
            // Custom property and IFC information have no panel, so setting them changes only
            // their own state.
            checkBoxKeyCustomProperty.Checked = true;
            checkBoxKeyIfcInformation.Checked = true;
            checkBoxKeyIdentification.Checked = true;
            checkBoxKeyGUID.Checked = true;
            checkBoxKeyID.Checked = true;
            checkBoxKeyExternalID.Checked = true;
            checkBoxKeyPartsID.Checked = true;
            checkBoxKeyDesignSymbolID.Checked = true;
            checkBoxKeyEntityName.Checked = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全解除ボタンをクリック時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void ButtonAllCancel_Click(object sender, System.EventArgs e)
        {
            // Group checkboxes that were on fire their handlers and disable their panels, while
            // the detail checkboxes inside are still cleared, so a group turned back on later
            // shows all its details off.
            checkBoxKeyCommon.Checked = false;
            checkBoxKeyAppellation.Checked = false;
            checkBoxKeyLayer.Checked = false;
            checkBoxKeyUse.Checked = false;
            checkBoxKeyMaterialSet.Checked = false;
            checkBoxKeyPartsInfo.Checked = false;
            checkBoxKeyPartsCode.Checked = false;
            checkBoxKeyPartsSubCode.Checked = false;
            checkBoxKeyPartsName.Checked = false;
            checkBoxKeyPartsNo.Checked = false;
            checkBoxKeyPartsInfoEtc.Checked = false;
            checkBoxKeySizeRoute.Checked = false;
            checkBoxKeySize.Checked = false;
            checkBoxKeyMark.Checked = false;
            checkBoxKeyFloor.Checked = false;
            checkBoxKeyBeamNumber.Checked = false;
            checkBoxKeyBeamNumberCode.Checked = false;
            checkBoxKeyBeamNumberSubCode.Checked = false;
            checkBoxKeyWiring.Checked = false;
            checkBoxKeyArticleMark.Checked = false;
            checkBoxKeyConstructDivision.Checked = false;
            checkBoxBlinkPartition.Checked = false;
            checkBoxKeyBoradName.Checked = false;
            checkBoxKeyCircuitNumber.Checked = false;
            // From Checked or Indeterminate the Checked property is true, so setting false changes
            // it, CheckedChanged fires and the three flags become false. If the box is already
            // Unchecked no event fires and the flags keep their values, as this handler does not
            // assign them itself.
            checkBoxKeySubScript.Checked = false;


            checkBoxKeyTextMeasure.Checked = false;
            checkBoxKeyString.Checked = false;
            checkBoxKeySizeValue.Checked = false;
            checkBoxKeyFont.Checked = false;
            checkBoxKeyFontSize.Checked = false;
            checkBoxKeyCustomProperty.Checked = false;
            checkBoxKeyIfcInformation.Checked = false;
            checkBoxKeyIdentification.Checked = false;
            checkBoxKeyGUID.Checked = false;
            checkBoxKeyID.Checked = false;
            checkBoxKeyExternalID.Checked = false;
            checkBoxKeyPartsID.Checked = false;
            checkBoxKeyDesignSymbolID.Checked = false;
            checkBoxKeyEntityName.Checked = false;
            GC.KeepAlive(this);
        }
        #endregion

        #region チェック状態変更イベント

        /// <summary>
        /// 共通検索のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyCommon_CheckedChanged(object sender, System.EventArgs e)
        {
            // The panel's Enabled follows the group checkbox; child checkboxes of a disabled panel
            // are greyed out but keep their Checked values, which OnClosed still saves.
            panelCommon.Enabled = checkBoxKeyCommon.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部品情報のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyPartsInfo_CheckedChanged(object sender, System.EventArgs e)
        {
            // panelPartsInfo holds the parts code, sub-code, name, number, mark and other-info
            // checkboxes, all greyed together when the parts info group is off.
            panelPartsInfo.Enabled = checkBoxKeyPartsInfo.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 寸法・経路のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeySizeRoute_CheckChanged(object sender, EventArgs e)
        {
            // panelSizeRoute holds the size and floor checkboxes; the name of this handler ends in
            // CheckChanged but it is wired to CheckedChanged.
            panelSizeRoute.Enabled = checkBoxKeySizeRoute.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 梁符号のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyBeamNumber_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the code and sub-code checkboxes live in panelBeamNumber, so only they follow
            // the beam number group.
            panelBeamNumber.Enabled = checkBoxKeyBeamNumber.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配線用のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyWiring_CheckedChanged(object sender, System.EventArgs e)
        {
            // panelWiring also contains flatButtonSubscript and checkBoxKeySubScript, so turning
            // the wiring group off also disables the subscript popup button.
            panelWiring.Enabled = checkBoxKeyWiring.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字・寸法のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyTextMeasure_CheckedChanged(object sender, System.EventArgs e)
        {
            // Greys out the string, size value, font and font size checkboxes with the text and
            // measure group.
            panelTextMeasure.Enabled = checkBoxKeyTextMeasure.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 同一識別子のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeyIdentification_CheckedChanged(object sender, System.EventArgs e)
        {
            // Greys out the six identifier checkboxes with the identification group.
            panelIdentification.Enabled = checkBoxKeyIdentification.Checked;
            GC.KeepAlive(this);
        }

        #endregion

        #region 下付き文字検索

        /// <summary>
        /// 下付き文字列のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void CheckBoxKeySubScript_CheckedChanged(object sender, System.EventArgs e)
        {
            // One click on the subscript box sets all three flags to its Checked value.
            // Indeterminate (a mixed set from the detail dialog) leaves the flags as they are.
            if (checkBoxKeySubScript.CheckState == CheckState.Indeterminate)
                return;
            SubscriptChecked1 = checkBoxKeySubScript.Checked;
            SubscriptChecked2 = checkBoxKeySubScript.Checked;
            SubscriptChecked3 = checkBoxKeySubScript.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドロップダウンボタンのボタンがクリックされたときの処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void FlatButtonSubscript_ButtonClick(object sender, System.EventArgs e)
        {
            // A new popup is created on each click and given this dialog as its constructor
            // argument; CheckChanged is subscribed before the popup is shown so no change is
            // missed.
            PartsSearchCompareSubscriptDlg f = new PartsSearchCompareSubscriptDlg(this);
            f.CheckChanged+= new System.EventHandler(OnSubscriptCheckChanged);

            // The popup's current size is used as the preferred size of the drop-down area.
            Size prefSize = f.Size;
            Rectangle buttonBounds = flatButtonSubscript.Bounds;
            // flatButtonSubscript's Bounds are relative to its parent panelWiring, so converting
            // through panelWiring gives screen coordinates. Example: a button at (10, 40) in a
            // panel whose client origin is at screen (300, 200) gives a screen rectangle at (310,
            // 240).
            Rectangle bounds = panelWiring.RectangleToScreen(buttonBounds);
            // GetDropDownBounds places the popup rectangle relative to the button's screen
            // rectangle, using the preferred size.
            Rectangle dropDownBounds = Forms.ControlPaint.GetDropDownBounds(bounds, prefSize, true);
            f.Bounds = dropDownBounds;
            // Show(this) makes the popup owned by this dialog and modeless, so this method returns
            // at once and later changes arrive through OnSubscriptCheckChanged.
            f.Show(this);
        }

        /// <summary>
        /// 下付き文字列の詳細設定のチェック状態を変更時の処理を行います。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">e</param>
        private void OnSubscriptCheckChanged(object sender, System.EventArgs e)
        {
            // The as cast yields null for any sender that is not the subscript popup, and then the
            // checkbox is left unchanged.
            PartsSearchCompareSubscriptDlg subscriptDlg = sender as PartsSearchCompareSubscriptDlg;
            if(subscriptDlg != null)
            {
                CheckState subScriptCheckState;
                // The state is built from the popup's own properties, not this dialog's fields.
                // Example: popup values true, true, false pass neither the all-true nor the
                // all-false test, giving Indeterminate.
                if(subscriptDlg.SubscriptChecked1 == true && subscriptDlg.SubscriptChecked2 == true && subscriptDlg.SubscriptChecked3 == true)
                {
                    subScriptCheckState = CheckState.Checked;
                }
                else
                {
                    if(subscriptDlg.SubscriptChecked1 == false && subscriptDlg.SubscriptChecked2 == false && subscriptDlg.SubscriptChecked3 == false)
                    {
                        subScriptCheckState = CheckState.Unchecked;
                    }
                    else
                    {
                        subScriptCheckState = CheckState.Indeterminate;
                    }
                }
                // This method only changes the box's appearance and never assigns the three flags
                // itself. If it moves the box between Checked and Unchecked, CheckedChanged
                // overwrites all three flags with that value. Moving to Indeterminate leaves them.
                checkBoxKeySubScript.CheckState = subScriptCheckState;
            }
            GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets exceptions that signal a corrupted process
        /// state be handled inside this method on .NET Framework, and the U1 marshaling attribute
        /// describes disposing as a one-byte boolean.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // On an explicit Dispose, _DisposeImpl releases the designer container and the finally
            // block still calls base.Dispose(true) if it throws; on the finalizer path, disposing
            // is false and only base.Dispose(false) runs, leaving managed objects alone.
            if(disposing) {
                try {
                    _DisposeImpl();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else base.Dispose(false);
        }
    }
}
