/*
 * Exports numbered rectangular-duct entities as XML and packs that XML into a password-compressed
 * link file. OnStart calls CreateXml, which builds the numbering dictionary, shows the export
 * dialog and, on OK, hands the chosen path to WriteFile. WriteFile gets its document from
 * CreateXmlDocument, which walks numbering keys, blocks and entity keys and asks IsOutputEntity
 * whether each entity is emitted. Each emitted entity becomes one Parts element built from
 * category builders for system, fabrication method, parts, parameters, openings and optional
 * properties. Opening geometry is computed separately for ducts, chambers and connecting ducts
 * from chained-item vectors. The dialog, the numbering dictionary and the unsupported-name list
 * are instance state shared by these steps, so CreateXml must run before any method that reads the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using ValleLia.Commands.Common;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
  /// <summary>
  /// The whole export runs from OnStart, and each CreateXml call replaces dlg and the numbering
  /// dictionary, so both hold only the state of the latest run. The virtual ExportMode, LinkFile
  /// here, selects the dialog's template type and the entity filter rules.
  /// </summary>
  [Serializable]
  public class RectDuctFPCExport : RectDuctCommonCommand
  {
    /// <summary>
    /// サポートされていない形状のダクトの系統名
    /// </summary>
    private List<string> unSupportedEntitySystematicName;

    /// <summary>
    /// The export dialog is created anew in every CreateXml call. GetXmlFileName, CreateXmlDocument
    /// and IsOutputEntity read its selections and switches, so they can only run after CreateXml
    /// has set it.
    /// </summary>
    protected RectDuctExportDialog dlg;

    /// <summary>
    /// ナンバリングディクショナリ
    /// </summary>
    private NumberingDictionary numberingDictionary;

    /// <summary>
    /// The base constructor runs first; the only state set up here is the list of rejected names.
    /// </summary>
    public RectDuctFPCExport()
      : base()
    {
      // The list is created once here and is later only cleared, never replaced, so OnStart can
      // read its Count at any time.
      this.unSupportedEntitySystematicName = new List<string>();
    }

    /// <summary>
    /// 出力モード
    /// </summary>
    public virtual ExportModes ExportMode { get { return ExportModes.LinkFile; } }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="args"></param>
    /// <param name="selectEntity">
    /// 選択した図形エンティティは不要。
    /// 本体ではエンティティツリーから収集する。</param>
    /// <returns>実行継続ならtrue</returns>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // Returns true without looking at the arguments or the selection. The entities to export are
      // found later through the numbering dictionary.
      return true;
    }

    /// <summary>
    /// ビジュアルコマンドの開始
    /// コマンドの中止は【CommandEnd】を呼び出せばいい
    /// </summary>
    public override void OnStart()
    {
      // The list is reported only when CreateXml got as far as writing. A cancelled dialog or an
      // empty file name reports nothing. Names are added during writing, one per rejected entity,
      // so the same system name and number can appear more than once.
      if (this.CreateXml() && this.unSupportedEntitySystematicName.Count > 0)
      {
        Application.Message.Error("以下の要素は非対応の形状のため出力できませんでした。");
        foreach (string systematicName in this.unSupportedEntitySystematicName)
        {
          Application.Message.Error(systematicName);
        }
      }
      // CommandEnd runs on every path after any reporting, so the command finishes whether the
      // export ran or was cancelled.
      this.CommandEnd();
    }

    /// <summary>
    /// ビジュアルコマンドの終了
    /// コマンドの完了は、この中に記述する
    /// </summary>
    public override void OnEnd()
    {
    }

    /// <summary>
    /// The base implementation returns null and leaves the ref dictionary as passed. Overrides can
    /// return file name lists per key.
    /// </summary>
    protected virtual Dictionary<string, List<string>> GetFabricateDuctChartFileNames(ref Dictionary<string, Dictionary<string, string>> systematicNames) { return null; }

    /// <summary>
    /// XMLファイルを生成する
    /// </summary>
    protected bool CreateXml()
    {
      // Collects the numbered routes of kind RectDuct under the Fabricate classification. This
      // dictionary is passed to the dialog and later filtered by the keys chosen there.
      this.numberingDictionary = NumberingUtility.CreateNumberingDictionary(this.Database, NumberingKind.RectDuct, NumberingClassification.Fabricate);
      // An empty dictionary only produces the error message; the method still goes on to build and
      // show the dialog.
      if (this.numberingDictionary.IsEmpty)
      {
        Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
      }

      // Converts by member name: the ToString text of ExportMode is parsed into the settings enum,
      // so both enums need members spelled the same way. The default LinkFile mode maps to the
      // LinkFile member of the settings enum.
      var classification = StringConvert.ToEnum<FabricateDuctExportSettings.ExportModes>(this.ExportMode.ToString());
      // If no case below matches, the template type stays 0 and the infos stay null. Only LinkFile
      // collects foreign document infos.
      FabricateTemplateCommandType templateCommandType = 0;
      TemplateForeignDocumentInfos templateForeignDocumentInfos = null;
      switch (classification)
      {
        case FabricateDuctExportSettings.ExportModes.LinkFile:
          templateCommandType = FabricateTemplateCommandType.LinkFile;
          templateForeignDocumentInfos = TemplateUtility.CollectForeignDocumentInfos();
          break;
        case FabricateDuctExportSettings.ExportModes.Parts:
          templateCommandType = FabricateTemplateCommandType.PartsList;
          break;
        case FabricateDuctExportSettings.ExportModes.StraightList:
          templateCommandType = FabricateTemplateCommandType.StraightList;
          break;
        case FabricateDuctExportSettings.ExportModes.Parameter:
          templateCommandType = FabricateTemplateCommandType.ParameterList;
          break;
      }

      // The dialog receives the command itself, the template type, the numbering dictionary, the
      // template infos (null outside LinkFile) and the settings mode.
      this.dlg = new RectDuctExportDialog(
        this,
        templateCommandType,
        this.numberingDictionary,
        templateForeignDocumentInfos,
        classification);
      // Only an OK result leads to writing; any other result makes CreateXml return false, and
      // OnStart then reports nothing.
      if (Application.ModalDialog.Show(this.dlg, this.dlg.PreviousValueKey) == DialogResult.OK)
      {
        // A null or empty name from the dialog ends the export without writing and returns false.
        string saveFileName = this.GetXmlFileName();
        if (!string.IsNullOrEmpty(saveFileName))
        {
          // Cleared right before writing so that the list holds only the names rejected during
          // this run.
          this.unSupportedEntitySystematicName.Clear();
          this.WriteFile(saveFileName);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// XMLファイルを生成するファイル名を取得
    /// </summary>
    public virtual string GetXmlFileName()
    {
      // Reads the target path directly from the dialog, so dlg must already exist. Derived classes
      // can override this to pick the name some other way.
      var r = this.dlg.SaveFileName;

      // GC.KeepAlive keeps this instance reachable up to this point. The same call appears before
      // most returns in this class and changes no result.
      GC.KeepAlive(this);
      return r;
    }

    /// <summary>
    /// 出力ファイル名を取得する
    /// </summary>
    public virtual bool GetExportFileName(ref string fileName)
    {
      // The last chosen directory is stored under this key and read back as the dialog's starting
      // folder, so the next save opens where the previous one went.
      string parameterKey = "CmdPanel.Drawing.RectDuctFPCExport.DirName";
      var saveFileDialog = new SaveFileDialog();

      // The FileOk handler gets the CancelEventArgs and can cancel the confirmation, so a name
      // that is accepted has passed the length check.
      saveFileDialog.FileOk += new CancelEventHandler(ValleLia.Application.Tools.CheckFileNameLength);
      saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory(parameterKey);

      // FPCLinkFileExtension from the base class serves both as the dialog's extension and in
      // building the suggested unique name below.
      saveFileDialog.DefaultExt = FPCLinkFileExtension;
      saveFileDialog.Filter = "フカガワ専用レブロリンクファイル (*.RebroLinkToMirozo)|*.RebroLinkToMirozo";
      saveFileDialog.RestoreDirectory = true;
      saveFileDialog.FilterIndex = 0;
      saveFileDialog.Title = "フカガワ専用レブロリンクファイルの保存";
      // The suggested name is a fixed prefix followed by the document name in full-width
      // parentheses.
      saveFileDialog.FileName = "CAMリンク(quadazo)" + "（" + this.DocumentName + "）";
      // The initial directory, the name and the default extension go to GetUniqueFileName, and its
      // result replaces the suggested name.
      saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt, true, false);

      // On OK the chosen file's directory is saved under the parameter key and the full path goes
      // into the ref argument. On cancel fileName is left unchanged and the method returns false.
      if (Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK)
      {
        Application.Parameters.set_String(parameterKey, System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
        fileName = saveFileDialog.FileName;

        GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// XMLドキュメントを作成する
    /// </summary>
    protected XmlDocument CreateXmlDocument(List<string> propertyKeyList)
    {
      // A null document or a document without a root element makes this method return null, and
      // WriteFile then returns false without writing anything.
      XmlDocument doc = Tools.Xml.CreateXmlDocument(false);
      if (doc == null)
      {
        GC.KeepAlive(this);
        return null;
      }

      XmlElement xmlRoot = doc.DocumentElement;
      if (xmlRoot == null)
      {
        GC.KeepAlive(this);
        return null;
      }

      // Version is always the first child of the root, ahead of every Parts element.
      xmlRoot.AppendChild(this.CreateXmlElement_RebroVersion(doc, xmlRoot.NamespaceURI));

      // The tree nodes are fetched once and shared by every Properties element built below.
      var treeNodes = this.EntityTreePanel.GetEntityTreeNodes(true);

      // Only the numbering keys selected in the dialog's NumberAndAttributePanel are kept.
      // Entities are then visited in sorted key order, then block order, then each block's entity
      // key order, and that sets the order of the Parts elements in the file.
      var dictionary = this.numberingDictionary.GetFilteredDictionary(this.dlg.NumberAndAttributePanel.SelectedNumberingKeys);
      foreach (var numberingKey in dictionary.SortedKeys)
      {
        var numberingBlocks = dictionary.get_BlockList(numberingKey);
        foreach (var numberingBlock in numberingBlocks)
        {
          foreach (var entityKey in numberingBlock.EntityKeySet)
          {
            // Keys whose entity cannot be found or is not a FacilityEntity are skipped without any
            // message.
            var fEntity = this.FindEntity(entityKey) as FacilityEntity;
            if (fEntity == null) continue;
            // IsOutputEntity applies the dialog switches. In LinkFile mode it also records
            // rejected unsupported shapes, so the list reported by OnStart fills up here.
            if (!this.IsOutputEntity(numberingKey, fEntity)) continue;

            // Each Parts element always gets System, Method, Parts and Parameters in that order.
            // Openings follows only for a duct or chamber with at least one connected wedge, and
            // Properties only when a property key list was given.
            var elementParts = doc.CreateElement("Parts", xmlRoot.NamespaceURI);
            elementParts.AppendChild(this.CreateXmlElement_System(numberingKey, fEntity, doc, xmlRoot.NamespaceURI));
            elementParts.AppendChild(this.CreateXmlElement_Method(fEntity, doc, xmlRoot.NamespaceURI));
            elementParts.AppendChild(this.CreateXmlElement_Parts(fEntity, doc, xmlRoot.NamespaceURI));
            elementParts.AppendChild(this.CreateXmlElement_Parameters(fEntity, doc, xmlRoot.NamespaceURI));
            if (HaveOpening(fEntity))
            {
              elementParts.AppendChild(this.CreateXmlElement_Openings(fEntity, doc, xmlRoot.NamespaceURI));
            }
            if (propertyKeyList != null)
            {
              elementParts.AppendChild(this.CreateXmlElement_Properties(fEntity, propertyKeyList, treeNodes, doc, xmlRoot.NamespaceURI));
            }

            xmlRoot.AppendChild(elementParts);
          }
        }
      }

      GC.KeepAlive(this);
      return doc;
    }

    /// <summary>
    /// XMLドキュメントを作成する
    /// </summary>
    protected XmlDocument CreateXmlDocument()
    {
      // Passing null leaves the Properties category out of every Parts element.
      return this.CreateXmlDocument(null);
    }

    /// <summary>
    /// XMLファイルを生成するメイン
    /// </summary>
    protected virtual bool WriteFile(string fileName)
    {
      // WriteFile uses the overload without property keys, so the link file has no Properties
      // category. A null document ends the method with false.
      var doc = this.CreateXmlDocument();
      if (doc == null) return false;

      // The XML is saved into a fresh temporary folder under the base-class name FPCXmlFileName.
      // The folder, not the XML file alone, is then compressed.
      var tempFolder = Application.Temporary.CreateFolder();

      string xmlFileName = FPCXmlFileName;
      doc.Save(tempFolder + "\\" + xmlFileName);
      // When the debug switch for this export is on, the contents of the uncompressed temporary
      // folder are also copied into the output file's parent directory.
      if (Application.get_Debug("角ダクト加工"))
      {
        var p = System.IO.Directory.GetParent(fileName).ToString();
        Application.Directories.DirectoryCopy(tempFolder, p, false);
      }

      // Compresses the temporary folder into fileName with FPCLinkFilePassword. The folder is
      // deleted only after compression, and OpenExplorer is then called with the output path.
      Application.Zip.Compress(tempFolder, fileName, FPCLinkFilePassword, "フカガワ専用レブロリンクファイルの保存");
      Application.Temporary.DeleteFolder(tempFolder);

      Application.Tools.OpenExplorer(fileName);

      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/Version
    /// </summary>
    private XmlElement CreateXmlElement_RebroVersion(XmlDocument doc, string namespaceURI)
    {
      // Holds the application's version text from Application.Info.
      var elementVersion = doc.CreateElement("Version", namespaceURI);
      elementVersion.InnerText = Application.Info.VersionText;

      GC.KeepAlive(this);
      return elementVersion;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/System
    /// </summary>
    private XmlElement CreateXmlElement_System(
      NumberingKey numberingKey,
      FacilityEntity fEntity,
      XmlDocument doc,
      string namespaceURI)
    {
      // Category 系統 holds three Items: the numbering key's name, its number and the entity ID,
      // each written with ToString.
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "系統");

      var elementItemName = doc.CreateElement("Item", namespaceURI);
      elementItemName.SetAttribute("Key", "系統名");
      elementItemName.SetAttribute("Value", numberingKey.Name.ToString());
      elementCategory.AppendChild(elementItemName);

      var elementItemNumber = doc.CreateElement("Item", namespaceURI);
      elementItemNumber.SetAttribute("Key", "番号");
      elementItemNumber.SetAttribute("Value", numberingKey.Number.ToString());
      elementCategory.AppendChild(elementItemNumber);

      var elementEntityID = doc.CreateElement("Item", namespaceURI);
      elementEntityID.SetAttribute("Key", "要素ID");
      elementEntityID.SetAttribute("Value", fEntity.ID.ToString());
      elementCategory.AppendChild(elementEntityID);

      GC.KeepAlive(this);
      return elementCategory;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/Method
    /// フカガワの順序にして載せ替える
    /// </summary>
    private XmlElement CreateXmlElement_Method(FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
    {
      // Every Item in this category except thickness carries a position in a named value list as
      // Value and the matched name as Note. Several of them use index 0 with the Note なし when the
      // name is not in the list.
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "加工方法");

      string enableValueListName;

      #region 用途

      // The purpose display name comes from the application purpose list. An entity without a
      // purpose gets an empty name, which then takes the なし case unless the list contains an empty
      // name.
      string partPurposeName;
      var pItem = fEntity.GetPurpose();
      if (pItem != null)
      {
        partPurposeName = Application.PurposeList.GetPurposeItem(pItem.Kind, pItem.PurposeType).DisplayName;
      }
      else
      {
        partPurposeName = String.Empty;
      }

      enableValueListName = "FabricateDuctMethodTargetPurposes";

      var valueListTargetPurposes = Application.ValueLists[enableValueListName];
      // Purpose positions are written one-based: a name at list position 2 is written as 3, and 0
      // stays free for なし.
      int targetPurposeIndex = valueListTargetPurposes.get_IndexOfName(partPurposeName) + 1;

      // ContainsName, not the index, decides the fallback, so an unmatched name always gets 0 and
      // なし whatever get_IndexOfName returned.
      if (!valueListTargetPurposes.ContainsName(partPurposeName))
      {
        targetPurposeIndex = 0;
        partPurposeName = "なし";
      }

      var elementItemPurpose = doc.CreateElement("Item", namespaceURI);
      elementItemPurpose.SetAttribute("Key", "用途");
      elementItemPurpose.SetAttribute("Value", targetPurposeIndex.ToString());
      elementItemPurpose.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemPurpose);

      #endregion

      #region 材料

      // Without a parts subset, both material and specification stay empty and take the なし case.
      var partSubSet = fEntity.GetPartsSubSet();
      var targetMaterial = "";
      if (partSubSet != null)
      {
        // Cube-cylinder bump hoppers take the fabricate duct material; every other entity takes
        // the plain duct material.
        if (fEntity.IsCubeCylinderBumpHopper())
        {
          targetMaterial = partSubSet.GetFabricateDuctMaterial();
        } 
        else
        {
          targetMaterial = partSubSet.GetDuctMaterial();
        }
      }
      enableValueListName = "FabricateDuctMethodTargetMaterials";

      var valueListTargetMaterials = Application.ValueLists[enableValueListName];
      // Material, pressure and rib positions are written exactly as get_IndexOfName returns them,
      // without the one-based shift used for purpose, seam and seal.
      int targetMaterialIndex = valueListTargetMaterials.get_IndexOfName(targetMaterial);
      // partPurposeName is reused from here on as the Note text for each Item, not only for
      // purpose.
      partPurposeName = targetMaterial;

      if (!valueListTargetMaterials.ContainsName(targetMaterial))
      {
        targetMaterialIndex = 0;
        partPurposeName = "なし";
      }

      var elementItemMaterial = doc.CreateElement("Item", namespaceURI);
      elementItemMaterial.SetAttribute("Key", "材料");
      elementItemMaterial.SetAttribute("Value", targetMaterialIndex.ToString());
      elementItemMaterial.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemMaterial);

      #endregion

      #region 仕様

      string targetSpecification;
      if (partSubSet != null)
      {
        // The 仕様 Item carries the duct pressure read from the parts subset.
        targetSpecification = partSubSet.GetDuctPressure();
      }
      else
      {
        targetSpecification = "";
      }
      enableValueListName = "FabricateDuctMethodTargetPressures";

      var valueListTargetPressures = Application.ValueLists[enableValueListName];
      int targetPressureIndex = valueListTargetPressures.get_IndexOfName(targetSpecification);
      partPurposeName = targetSpecification;

      if (!valueListTargetPressures.ContainsName(targetSpecification))
      {
        targetPressureIndex = 0;
        partPurposeName = "なし";
      }

      var elementItemPressure = doc.CreateElement("Item", namespaceURI);
      elementItemPressure.SetAttribute("Key", "仕様");
      elementItemPressure.SetAttribute("Value", targetPressureIndex.ToString());
      elementItemPressure.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemPressure);

      #endregion

      #region 工法・板厚・はぜ・補強リブ・シール

      // Method values are keyed by port number. The two exchange calls reorder them in place
      // before output, first for cube-cylinder shapes and then for separators.
      var methods = fEntity.GetFabricateDuctMethodValues();

      this.ExchangeChainedItemForCubeCylinderEntity(fEntity, methods);

      this.ExchangeChainedItemForDifferentPortNo(fEntity, methods);

      enableValueListName = "FabricateDuctMethodOutputMethodModes";

      var valueList = Application.ValueLists[enableValueListName];

      string targetMethodName;
      // Exactly four Items, 工法1 to 工法4, are always written. A missing slot, or a name not in the
      // method list, gives 0 and なし; for example, with only slots 1 and 2 present, 工法3 and 工法4
      // come out as 0 and なし.
      for (short i = 1; i <= 4; i++)
      {
        var targetMethodIndex = 0;
        targetMethodName = "なし";

        if (methods.ContainsKey(i) && valueList.ContainsName(methods[i]))
        {
          targetMethodName = methods[i];
          targetMethodIndex = valueList.get_IndexOfName(targetMethodName);
        }

        var elementItemMethod = doc.CreateElement("Item", namespaceURI);
        elementItemMethod.SetAttribute("Key", "工法" + i);
        elementItemMethod.SetAttribute("Value", targetMethodIndex.ToString());
        elementItemMethod.SetAttribute("Note", targetMethodName);
        elementCategory.AppendChild(elementItemMethod);
      }

      // Thickness is written as the raw string from the entity, with no list lookup and an empty
      // Note.
      targetMethodName = fEntity.GetFabricateDuctThicknessValue();

      var elementItemThickness = doc.CreateElement("Item", namespaceURI);
      elementItemThickness.SetAttribute("Key", "板厚");
      elementItemThickness.SetAttribute("Value", targetMethodName);
      elementItemThickness.SetAttribute("Note", "");
      elementCategory.AppendChild(elementItemThickness);

      targetMethodName = fEntity.GetFabricateDuctSeamValue();

      enableValueListName = "FabricateDuctMethodOutputSeams";
      valueList = Application.ValueLists[enableValueListName];
      // Seam positions, like purpose, are one-based, with 0 for なし.
      var targetMethodIndex3 = valueList.get_IndexOfName(targetMethodName) + 1;
      partPurposeName = targetMethodName;

      if (!valueList.ContainsName(targetMethodName))
      {
        targetMethodIndex3 = 0;
        partPurposeName = "なし";
      }

      var elementItemSeam = doc.CreateElement("Item", namespaceURI);
      elementItemSeam.SetAttribute("Key", "はぜ");
      elementItemSeam.SetAttribute("Value", targetMethodIndex3.ToString());
      elementItemSeam.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemSeam);

      targetMethodName = fEntity.GetFabricateDuctReinforcingRibValue();

      enableValueListName = "FabricateDuctMethodOutputReinforcingRibs";
      valueList = Application.ValueLists[enableValueListName];
      // Rib positions are not shifted: a name at position 2 is written as 2.
      var targetMethodIndex4 = valueList.get_IndexOfName(targetMethodName);
      partPurposeName = targetMethodName;

      if (!valueList.ContainsName(targetMethodName))
      {
        targetMethodIndex4 = 0;
        partPurposeName = "なし";
      }

      var elementItemRib = doc.CreateElement("Item", namespaceURI);
      elementItemRib.SetAttribute("Key", "補強リブ");
      elementItemRib.SetAttribute("Value", targetMethodIndex4.ToString());
      elementItemRib.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemRib);

      targetMethodName = fEntity.GetFabricateDuctSealValue();
      enableValueListName = "FabricateDuctMethodOutputSeals";
      valueList = Application.ValueLists[enableValueListName];
      // Seal positions are one-based, like seam.
      var targetMethodIndex5 = valueList.get_IndexOfName(targetMethodName) + 1;
      partPurposeName = targetMethodName;

      if (!valueList.ContainsName(targetMethodName))
      {
        targetMethodIndex5 = 0;
        partPurposeName = "なし";
      }

      var elementItemSeal = doc.CreateElement("Item", namespaceURI);
      elementItemSeal.SetAttribute("Key", "シール");
      elementItemSeal.SetAttribute("Value", targetMethodIndex5.ToString());
      elementItemSeal.SetAttribute("Note", partPurposeName);
      elementCategory.AppendChild(elementItemSeal);

      // Horizontal and vertical reinforcement Items are written only when the entity enables that
      // property. Their index comes from BooleanFewOrNo2 with no なし fallback, so an unmatched name
      // writes whatever get_IndexOfName returns.
      if (fEntity.EnablePropertyDuctFabricateReinforcingHV)
      {
        targetMethodName = fEntity.GetFabricateDuctReinforcingHorizontalValue();
        enableValueListName = "BooleanFewOrNo2";
        var targetMethodIndex6 = Application.ValueLists[enableValueListName].get_IndexOfName(targetMethodName);
        var elementItemHorizontal = doc.CreateElement("Item", namespaceURI);
        elementItemHorizontal.SetAttribute("Key", "横補強");
        elementItemHorizontal.SetAttribute("Value", targetMethodIndex6.ToString());
        elementItemHorizontal.SetAttribute("Note", targetMethodName);
        elementCategory.AppendChild(elementItemHorizontal);

        targetMethodName = fEntity.GetFabricateDuctReinforcingVerticalValue();
        enableValueListName = "BooleanFewOrNo2";
        var targetMethodIndex7 = Application.ValueLists[enableValueListName].get_IndexOfName(targetMethodName);
        var elementItemVertical = doc.CreateElement("Item", namespaceURI);
        elementItemVertical.SetAttribute("Key", "縦補強");
        elementItemVertical.SetAttribute("Value", targetMethodIndex7.ToString());
        elementItemVertical.SetAttribute("Note", targetMethodName);
        elementCategory.AppendChild(elementItemVertical);
      }

      #endregion

      #region 保温

      string targetInsulationVariable = null;

      // Insulation is looked up by value, not by name: the parameter string is matched against the
      // values of BooleanFewOrNo2, and the Note receives the name that belongs to that value.
      fEntity.GetParameter("Insulation", ref targetInsulationVariable);
      enableValueListName = "BooleanFewOrNo2";
      var valueListFewOrNo2 = Application.ValueLists[enableValueListName];
      var targetMethodIndex8 = valueListFewOrNo2.get_IndexOfValue(targetInsulationVariable);
      targetMethodName = valueListFewOrNo2.get_NameOfValue(targetInsulationVariable);

      var elementItemInsulation = doc.CreateElement("Item", namespaceURI);
      elementItemInsulation.SetAttribute("Key", "保温");
      elementItemInsulation.SetAttribute("Value", targetMethodIndex8.ToString());
      elementItemInsulation.SetAttribute("Note", targetMethodName);
      elementCategory.AppendChild(elementItemInsulation);

      #endregion

      GC.KeepAlive(this);
      return elementCategory;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/Parts
    /// </summary>
    private XmlElement CreateXmlElement_Parts(FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
    {
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "部材");

      // Each tuple becomes one Item, with Key, Value and Note taken in order from Item1, Item2 and
      // Item3. A null list gives an empty 部材 category.
      var infos = fEntity.GetFabricateDuctExportValues_PartsInfos();
      if (infos != null)
      {
        foreach (var info in infos)
        {
          var elementItem = doc.CreateElement("Item", namespaceURI);
          elementItem.SetAttribute("Key", info.Item1);
          elementItem.SetAttribute("Value", info.Item2);
          elementItem.SetAttribute("Note", info.Item3);
          elementCategory.AppendChild(elementItem);
        }
      }

      GC.KeepAlive(this);
      return elementCategory;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/Parameters
    /// </summary>
    private XmlElement CreateXmlElement_Parameters(FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
    {
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "パラメータ");

      var infos = fEntity.GetFabricateDuctExportValues_Parameters();
      if (infos != null)
      {
        foreach (var info in infos)
        {
          var elementItem = doc.CreateElement("Item", namespaceURI);
          elementItem.SetAttribute("Key", info.Item1);
          // Parameter values go through Round, so numeric text is rounded to zero decimals and
          // non-numeric text is kept as is.
          elementItem.SetAttribute("Value", Round(info.Item2));
          elementItem.SetAttribute("Note", info.Item3);
          elementCategory.AppendChild(elementItem);
        }
      }

      GC.KeepAlive(this);
      return elementCategory;
    }

    #region 開口

    /// <summary>
    /// Xml要素を生成する - Parts/Openings
    /// フカガワの順序にして載せ替える
    /// </summary>
    private XmlElement CreateXmlElement_Openings(FacilityEntity fEntity, XmlDocument doc, string namespaceURI)
    {
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "開口");

      // count numbers the Opening elements from 1 and ends up as the category's Value, so Value
      // equals the number of Opening children, or 0 when there are none.
      var count = 0;

      var openings = GetOpenings(fEntity);
      if (openings != null)
      {
        foreach (var opening in openings)
        {
          var elementOpening = this.CreateXmlElement_Opening(opening, count + 1, doc, namespaceURI);
          elementCategory.AppendChild(elementOpening);

          count++;
        }
      }

      elementCategory.SetAttribute("Value", count.ToString());

      GC.KeepAlive(this);
      return elementCategory;
    }

    /// <summary>
    /// Xml要素を生成する - Parts/Openings/Opening
    /// </summary>
    private XmlElement CreateXmlElement_Opening(FabricateDuctOpening opening, int count, XmlDocument doc, string namespaceURI)
    {
      // An Opening carries its one-based number in Value. Its Items follow in this order: face,
      // method, shape, offsets, X, Y, then size.
      var elementOpening = doc.CreateElement("Opening", namespaceURI);

      elementOpening.SetAttribute("Value", count.ToString());
      elementOpening.SetAttribute("Note", "開口番号");

      #region 開口面

      var enableValueListName = "FabricateDuctOutputOpeningFaces";
      var valueList = Application.ValueLists[enableValueListName];
      // Face and shape map from enum to list by value: the enum's ToString is matched against the
      // list values to find the display name, and that name is then looked up for its position. No
      // なし fallback applies to these two.
      var valueString = valueList.get_NameOfValue(opening.Plane.ToString());
      var valueIndex = valueList.get_IndexOfName(valueString);

      var elementItem = doc.CreateElement("Item", namespaceURI);
      elementItem.SetAttribute("Key", "開口面");
      elementItem.SetAttribute("Value", valueIndex.ToString());
      elementItem.SetAttribute("Note", valueString);
      elementOpening.AppendChild(elementItem);

      #endregion

      #region 工法

      // The opening method is matched by name, like the entity methods, with 0 and なし when it is
      // not in the list.
      enableValueListName = "FabricateDuctMethodOutputMethodModes";
      valueList = Application.ValueLists[enableValueListName];
      valueString = opening.Method;
      valueIndex = valueList.get_IndexOfName(valueString);

      if (!valueList.ContainsName(valueString))
      {
        valueString = "なし";
        valueIndex = 0;
      }

      var elementItem_Method = doc.CreateElement("Item", namespaceURI);
      elementItem_Method.SetAttribute("Key", "工法");
      elementItem_Method.SetAttribute("Value", valueIndex.ToString());
      elementItem_Method.SetAttribute("Note", valueString);
      elementOpening.AppendChild(elementItem_Method);

      #endregion

      #region 開口の形状

      enableValueListName = "FabricateDuctOutputOpeningShapes";
      valueList = Application.ValueLists[enableValueListName];
      valueString = valueList.get_NameOfValue(opening.Type.ToString());
      valueIndex = valueList.get_IndexOfName(valueString);

      var elementItemType = doc.CreateElement("Item", namespaceURI);
      elementItemType.SetAttribute("Key", "開口の形状");
      elementItemType.SetAttribute("Value", valueIndex.ToString());
      elementItemType.SetAttribute("Note", valueString);
      elementOpening.AppendChild(elementItemType);

      #endregion

      // 四角

      var elementItemSize = doc.CreateElement("Item", namespaceURI);

      // A rectangle writes two offset Items, W and H; every other type, None included, writes one
      // D offset. The element variable is reused, so the H or D Item gets its Note and is appended
      // after the branch.
      if (opening.Type == RectDuctOpeningTypes.Rectangle)
      {
        elementItemSize.SetAttribute("Key", "開口の拡張W");
        elementItemSize.SetAttribute("Value", opening.OffsetW.ToString());
        elementItemSize.SetAttribute("Note", "");
        elementOpening.AppendChild(elementItemSize);

        elementItemSize = doc.CreateElement("Item", namespaceURI);
        elementItemSize.SetAttribute("Key", "開口の拡張H");
        elementItemSize.SetAttribute("Value", opening.OffsetH.ToString());
      }
      else // 丸
      {
        elementItemSize.SetAttribute("Key", "開口の拡張D");
        elementItemSize.SetAttribute("Value", opening.OffsetD.ToString());
      }
      elementItemSize.SetAttribute("Note", "");
      elementOpening.AppendChild(elementItemSize);

      // 開口位置

      var coordinate = doc.CreateElement("Item", namespaceURI);
      coordinate.SetAttribute("Key", "X");
      // X and Y go through Round, so their text carries no decimals. The offsets above are written
      // with plain ToString.
      coordinate.SetAttribute("Value", Round(opening.X.ToString()));
      coordinate.SetAttribute("Note", "");
      elementOpening.AppendChild(coordinate);

      coordinate = doc.CreateElement("Item", namespaceURI);
      coordinate.SetAttribute("Key", "Y");
      coordinate.SetAttribute("Value", Round(opening.Y.ToString()));
      coordinate.SetAttribute("Note", "");
      elementOpening.AppendChild(coordinate);

      // 開口サイズ（幅・高さ、径）

      if (opening.Type == RectDuctOpeningTypes.Rectangle)
      {
        // Size Items depend on the shape: W and H for a rectangle, D for a circle, and none at all
        // for type None.
        var size = doc.CreateElement("Item", namespaceURI);
        size.SetAttribute("Key", "W");
        size.SetAttribute("Value", Round(opening.W.ToString()));
        size.SetAttribute("Note", "");
        elementOpening.AppendChild(size);

        size = doc.CreateElement("Item", namespaceURI);
        size.SetAttribute("Key", "H");
        size.SetAttribute("Value", Round(opening.H.ToString()));
        size.SetAttribute("Note", "");
        elementOpening.AppendChild(size);
      }
      else if (opening.Type == RectDuctOpeningTypes.Circle)
      {
        var length = doc.CreateElement("Item", namespaceURI);
        length.SetAttribute("Key", "D");
        length.SetAttribute("Value", Round(opening.D.ToString()));
        length.SetAttribute("Note", "");
        elementOpening.AppendChild(length);
      }

      GC.KeepAlive(this);
      return elementOpening;
    }

    #endregion

    /// <summary>
    /// Xml要素を生成する - Parts/Properties
    /// </summary>
    private XmlElement CreateXmlElement_Properties(
      FacilityEntity fEntity,
      List<string> propertyKeyList,
      EntityTreeNodes entityTreeNodes,
      XmlDocument doc,
      string namespaceURI)
    {
      var elementCategory = doc.CreateElement("Category", namespaceURI);
      elementCategory.SetAttribute("Key", "プロパティ");

      // Each returned key and value becomes one Item with no Note attribute, in the dictionary's
      // enumeration order.
      var values = ChartCreateUtility.GetPropertyValues(this.Database, fEntity, propertyKeyList, entityTreeNodes);
      foreach (var key in values.Keys)
      {
        var elementCoordinate = doc.CreateElement("Item", namespaceURI);
        elementCoordinate.SetAttribute("Key", key);
        elementCoordinate.SetAttribute("Value", values[key]);

        elementCategory.AppendChild(elementCoordinate);
      }

      GC.KeepAlive(this);
      return elementCategory;
    }

    #region 工法の並び替え

    /// <summary>
    /// 方形系のエンティティを出力する場合、方形の工法を先に設定
    /// </summary>
    /// <param name="fEntity"></param>
    /// <param name="methods"></param>
    private void ExchangeChainedItemForCubeCylinderEntity(FacilityEntity fEntity, Dictionary<short, string> methods)
    {
      // Applies only to hopper, bump hopper and canvas cube-cylinder shapes. When port 1 is not a
      // rectangular duct size and slots 1 and 2 both exist, their names are swapped: {1: A, 2: B}
      // becomes {1: B, 2: A}.
      if (fEntity.IsCubeCylinderHopper() || fEntity.IsCubeCylinderBumpHopper() || fEntity.IsCubeCylinderCanvas())
      {
        if (methods.ContainsKey(1) && methods.ContainsKey(2))
        {
          if (!fEntity.get_ChainedItem(1).Size.IsRectDuctType())
          {
            var temp = methods[1];
            methods[1] = methods[2];
            methods[2] = temp;
          }
        }

        GC.KeepAlive(this);
        return;
      }
    }

    /// <summary>
    /// 入口と出口が異なるエンティティを出力する場合、工法を入れ替える
    /// </summary>
    /// <param name="fEntity"></param>
    /// <param name="methods"></param>
    private void ExchangeChainedItemForDifferentPortNo(FacilityEntity fEntity, Dictionary<short, string> methods)
    {
      // For IsSeparater entities slots 1 and 3 are swapped when both exist: {1: A, 2: B, 3: C}
      // becomes {1: C, 2: B, 3: A}.
      if (fEntity.IsSeparater())
      {
        if (methods.ContainsKey(1) && methods.ContainsKey(3))
        {
          var temp = methods[1];
          methods[1] = methods[3];
          methods[3] = temp;
        }

        GC.KeepAlive(this);
        return;
      }
      else if (fEntity.IsSeparater3())
      {
        // For IsSeparater3 the three slots rotate: {1: A, 2: B, 3: C} becomes {1: C, 2: A, 3: B}.
        // If any of the three is missing, the map is left as it is.
        if (methods.ContainsKey(1) && methods.ContainsKey(2) && methods.ContainsKey(3))
        {
          var temp = methods[1];
          methods[1] = methods[3];
          methods[3] = methods[2];
          methods[2] = temp;
        }
        else
        {
          GC.KeepAlive(this);
          return;
        }
      }
    }

    #endregion

    /// <summary>
    /// 対象とするエンティティなら真
    /// </summary>
    private bool IsOutputEntity(NumberingKey numberingKey, FacilityEntity fEntity)
    {
      // Straight ducts are filtered by a grid of four dialog switches: stock length or not,
      // crossed with opening or not. Each combination is dropped when its switch is off; for
      // example, a stock-length duct with an opening survives only if
      // OutputDuctMaxLengthHaveOpening is on.
      if (fEntity.EntityType == "Facility.Duct.Duct")
      {
        var existMax = IsMaxLength(fEntity);
        var hasOpening = HaveOpening(fEntity);
        if (((!this.dlg.OutputDuctMaxLengthNotHaveOpening) && existMax) && (!hasOpening))
        {
          GC.KeepAlive(this);
          return false;
        }

        if (((!this.dlg.OutputDuctMaxLengthHaveOpening) && existMax) && hasOpening)
        {
          GC.KeepAlive(this);
          return false;
        }

        if (((!this.dlg.OutputDuctNotMaxLengthNotHaveOpening) && (!existMax)) && (!hasOpening))
        {
          GC.KeepAlive(this);
          return false;
        }

        if (((!this.dlg.OutputDuctNotMaxLengthHaveOpening) && (!existMax)) && hasOpening)
        {
          GC.KeepAlive(this);
          return false;
        }

        // Duct thickness switches come next: T16 ducts need OutputDuctT16, and all others need
        // OutputDuctThicknessNormal.
        if ((!this.dlg.OutputDuctThicknessNormal) && (!fEntity.T16))
        {
          GC.KeepAlive(this);
          return false;
        }

        if ((!this.dlg.OutputDuctT16) && fEntity.T16)
        {
          GC.KeepAlive(this);
          return false;
        }

        // A duct that passes returns here and never reaches the parts thickness checks at the end.
        return true;
      }
      else if (this.ExportMode == RectDuctCommonCommand.ExportModes.StraightList)
      {
        // In StraightList mode only short pipes are kept, and only when the dialog allows them.
        // They then go on to the parts thickness checks.
        if (fEntity.EntityType != "Facility.ShortPipe.ShortPipe")
        {
          GC.KeepAlive(this);
          return false;
        }

        if (!this.dlg.OutputShortPipe)
        {
          GC.KeepAlive(this);
          return false;
        }
      }
      else if (this.ExportMode == RectDuctCommonCommand.ExportModes.LinkFile && this.IsUnSupportedShapeEntity(numberingKey, fEntity))
      {
        // In LinkFile mode the unsupported-shape check runs first and records the entity's name
        // when it rejects the entity. This return skips the thickness checks.
        return false;
      }
      else
      {
        // Every other entity, including supported ones in LinkFile mode and all entities in the
        // other modes, must have its EntityType in the dialog's target entity set.
        var ok = this.dlg.OutputPartsTargetEntities.Contains(fEntity.EntityType);
        if (!ok)
        {
          GC.KeepAlive(this);
          return false;
        }
      }

      // Non-duct entities that reach this point are finally filtered by the parts thickness
      // switches, split by the T16 flag in the same way as ducts.
      if ((!this.dlg.OutputPartsThicknessNormal) && (!fEntity.T16))
      {
        GC.KeepAlive(this);
        return false;
      }

      if ((!this.dlg.OutputPartsT16) && fEntity.T16)
      {
        GC.KeepAlive(this);
        return false;
      }
      GC.KeepAlive(this);
      return true;
    }

    /// <summary>
    /// 開口があるダクトのエンティティならtrue
    /// </summary>
    private static bool HaveOpening(FacilityEntity fEntity)
    {
      // 接続するエンティティがあればOK。
      int openingCount = 0;

      // An opening counts only when a paired chained item and connected entity are both non-null.
      // Ducts check their wedge entities and their wedge route entities; chambers check only their
      // wedge route entities; every other type returns false.
      var ductInstance = fEntity as Duct;
      if (ductInstance != null)
      {
        var items1 = new List<ChainedItem>();
        var entities1 = new List<FacilityEntity>();
        ductInstance.GetWedgeEntities(items1, entities1);
        // The entity list is read at the item list's index, so both lists must have at least as
        // many entries as items1.
        for (int i = 0; i < items1.Count; i++)
        {
          var item = items1[i];
          var entity = entities1[i];
          if (item != null && entity != null)
          {
            openingCount++;
          }
        }

        var items2 = new List<ChainedItem>();
        var entities2 = new List<FacilityEntity>();
        ductInstance.GetWedgeRouteEntities(items2, entities2);
        for (int i = 0; i < items2.Count; i++)
        {
          var item = items2[i];
          var entity = entities2[i];
          if (item != null && entity != null)
          {
            openingCount++;
          }
        }
      }
      else
      {
        var chamber = fEntity as Chamber;
        if (chamber != null)
        {
          var items1 = new List<ChainedItem>();
          var entities1 = new List<FacilityEntity>();
          chamber.GetWedgeRouteEntities(items1, entities1);
          for (int i = 0; i < items1.Count; i++)
          {
            var item = items1[i];
            var entity = entities1[i];
            if (item != null && entity != null)
            {
              openingCount++;
            }
          }
        }
      }

      // One pair is enough; the count is only compared with zero.
      return (openingCount > 0) ? true : false;
    }

    /// <summary>
    /// サポートされていない形状のエンティティの場合、出力対象から外す
    /// </summary>
    /// <returns>対象外ならtrue 計上しないならfalse</returns>
    private bool IsUnSupportedShapeEntity(NumberingKey numberingKey, FacilityEntity fEntity)
    {
      var chamber = fEntity as Chamber;
      if (chamber != null)
      {
        // Chambers flagged IsNotch are rejected, and their numbering name and number go into the
        // list that OnStart reports.
        if (chamber.IsNotch)
        {
          // 現在、ノッチには対応していない
          this.unSupportedEntitySystematicName.Add(numberingKey.NameAndNumber);
          GC.KeepAlive(this);
          return true;
        }
      }

      var joint = fEntity as DuctJoint;
      if (joint != null)
      {
        if (joint.IsElbow())
        {
          string angleValueString = null;
          joint.GetParameter("Angle", ref angleValueString);
          // Elbows whose Angle parameter is above 90 are rejected the same way: 120 is rejected,
          // while exactly 90 is kept.
          if (StringConvert.ToDouble(angleValueString) > 90)
          {
            this.unSupportedEntitySystematicName.Add(numberingKey.NameAndNumber);
            GC.KeepAlive(this);
            return true;
          }
        }
      }

      // Every other entity, including joints that are not elbows, counts as supported.
      return false;
    }

    /// <summary>
    /// 定尺切単位のエンティティならtrue
    /// </summary>
    protected static bool IsMaxLength(FacilityEntity fEntity)
    {
      string lengthValue = null;
      string maxLengthValue = null;
      // True only when both Length and 定尺長さ can be read and their numbers are near-equal by
      // Calc.IsNearValue. For example, 1820 and 1820 gives true, and a stock length that cannot be
      // read gives false.
      if (fEntity.GetParameter("Length", ref lengthValue) && fEntity.GetParameter("定尺長さ", ref maxLengthValue))
      {
        double order = StringConvert.ToDouble(lengthValue);
        double max = StringConvert.ToDouble(maxLengthValue);
        return Calc.IsNearValue(order, max);
      }
      return false;
    }

    /// <summary>
    /// 開口のリストを返す
    /// </summary>
    private static List<FabricateDuctOpening> GetOpenings(FacilityEntity fEntity)
    {
      // Always returns a list, empty for entities that are neither Duct nor Chamber, so callers
      // never get null from here.
      var results = new List<FabricateDuctOpening>();

      var duct = fEntity as Duct;
      var chamber = fEntity as Chamber;
      if (duct != null)
      {
        var items1 = new List<ChainedItem>();
        var entities1 = new List<FacilityEntity>();
        // Duct openings come first from wedge entities and then from wedge route entities, and
        // this sets their numbering order in the output.
        duct.GetWedgeEntities(items1, entities1);
        for (int i = 0; i < items1.Count; i++)
        {
          var item = items1[i];
          var entity = entities1[i];
          if (item != null && entity != null)
          {
            var opening = GetOpening_Duct(duct, item, entity);
            if (opening != null)
            {
              results.Add(opening);
            }
          }
        }

        var items2 = new List<ChainedItem>();
        var entities2 = new List<FacilityEntity>();
        duct.GetWedgeRouteEntities(items2, entities2);
        for (int i = 0; i < items2.Count; i++)
        {
          var item = items2[i];
          var entity = entities2[i];
          if (item != null && entity != null)
          {
            var opening = GetOpening_Duct(duct, item, entity);
            if (opening != null)
            {
              results.Add(opening);
            }
          }
        }
      }
      else if (chamber != null)
      {
        var items = new List<ChainedItem>();
        var entities = new List<FacilityEntity>();
        chamber.GetWedgeRouteEntities(items, entities);
        for (int i = 0; i < items.Count; i++)
        {
          var item = items[i];
          var entity = entities[i];
          if (item != null && entity != null)
          {
            FabricateDuctOpening opening;
            // Connecting ducts measure from their first chained item's axes; plain chambers
            // measure from world axes and their bounding box.
            if (chamber.IsConnectingDuct())
            {
              opening = GetOpening_ConnectingDuct(chamber, item, entity);
            }
            else
            {
              opening = GetOpening_Chamber(chamber, item, entity);
            }
            if (opening != null)
            {
              results.Add(opening);
            }
          }
        }
      }

      return results;
    }

    #region 開口

    /// <summary>
    /// ダクトのオープニングを取得する
    /// </summary>
    private static FabricateDuctOpening GetOpening_Duct(Duct duct, ChainedItem item, FacilityEntity connectEntity)
    {
      // Measures the opening on the duct's faces relative to the duct's first chained item,
      // targetSide.
      var opening = new FabricateDuctOpening();

      // 形状

      var targetSide = duct.ChainedItem1;
      var targetSideUpVector = new Math.Point();
      var targetSideYVector = new Math.Point();
      double targetSideUpSize;
      double targetSideYSize;
      // The up axis of the reference end is whichever of its Normal or YVector leans more toward
      // world Z; the across axis is the cross product of the reversed end vector with it. The size
      // paired with the up axis is its height: Value2 when Normal is chosen, Value1 when YVector
      // is.
      if (System.Math.Abs(targetSide.Normal.ComponentsOfVector(Math.Point.ZVector)) >= System.Math.Abs(targetSide.YVector.ComponentsOfVector(Math.Point.ZVector)))
      {
        // A negative Z component flips the vector so that up points upward; for example, a Normal
        // of (0,0,-1) becomes (0,0,1).
        var magnification = (targetSide.Normal.ComponentsOfVector(Math.Point.ZVector) < 0) ? -1 : 1;
        targetSideUpVector = targetSide.Normal * magnification;
        targetSideYVector = Math.Point.Cross(-targetSide.Vector, targetSideUpVector);
        targetSideUpSize = targetSide.Size.Value2;
        targetSideYSize = targetSide.Size.Value1;
      }
      else
      {
        var magnification = (targetSide.YVector.ComponentsOfVector(Math.Point.ZVector) < 0) ? -1 : 1;
        targetSideUpVector = targetSide.YVector * magnification;
        targetSideYVector = Math.Point.Cross(-targetSide.Vector, targetSideUpVector);
        targetSideUpSize = targetSide.Size.Value1;
        targetSideYSize = targetSide.Size.Value2;
      }

      var methodValues = connectEntity.GetFabricateDuctMethodValues();
      // The method comes from the connected entity's map at the item's port number, so that map
      // must contain item.No.
      opening.Method = methodValues[item.No];

      if (item.Size.IsRectDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Rectangle;
        opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
        opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());

        // For a vertical item, W and H are assigned by which of the item's Normal or YVector has
        // the larger component along the duct's direction. Otherwise IsSizeSwap decides the order.
        if (item.Vector.IsParallel(Math.Point.ZVector))
        {
          if (System.Math.Abs(item.Normal.ComponentsOfVector(duct.Vector)) >
            System.Math.Abs(item.YVector.ComponentsOfVector(duct.Vector)))
          {
            opening.W = item.Size.Height;
            opening.H = item.Size.Width;
          }
          else
          {
            opening.W = item.Size.Width;
            opening.H = item.Size.Height;
          }
        }
        else
        {
          opening.W = item.IsSizeSwap() ? item.Size.Height : item.Size.Width;
          opening.H = item.IsSizeSwap() ? item.Size.Width : item.Size.Height;
        }

        // When the duct's own first end is vertical, W and H are swapped once more after that.
        if (duct.get_ChainedItem(1).Vector.IsParallel(Math.Point.ZVector))
        {
          Math.Calc.Swap(ref opening.W, ref opening.H);
        }
      }
      else if (item.Size.IsPipeType())
      {
        // Pipe sizes use the inside diameter and circular duct sizes the nominal Diameter. Any
        // other size kind gives type None with no size set.
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Inside;

      }
      else if (item.Size.IsCircleDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Diameter;
      }
      else
      {
        opening.Type = RectDuctOpeningTypes.None;
      }

      // 位置

      var isParallel = false;
      var side = new Math.Point();
      var reverse = new Math.Point();
      // The face is chosen by a same-direction parallel test against up, across, negative across
      // and negative up, giving Top, Front, Back and Bottom. An item along the duct axis matches
      // none of them and gets plane None, with X and Y left unset.
      if (item.Vector.IsParallel(targetSideUpVector, ref isParallel) && isParallel)
      {
        opening.Plane = RectDuctOpeningPlanes.Top;
        side = -targetSide.Vector;
        reverse = -targetSideUpVector;
        // The origin is a face corner at the reference end. For example, an end at (0,0,0) with
        // across (1,0,0), up (0,0,1), across size 400 and up size 300 gives origin (200,0,150); X
        // is the offset along the reversed end vector.
        var origin = targetSide.Point + (targetSideYVector * targetSideYSize * 0.5) + (targetSideUpVector * targetSideUpSize * 0.5);
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(side));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(Math.Point.Cross(side, reverse)));
      }
      else if (item.Vector.IsParallel(targetSideYVector, ref isParallel) && isParallel)
      {
        opening.Plane = RectDuctOpeningPlanes.Front;
        side = -targetSide.Vector;
        reverse = -targetSideYVector;
        // Front takes the corner half an up size below the end point and half an across size along
        // the across axis.
        var origin = targetSide.Point - (targetSideUpVector * targetSideUpSize * 0.5) + (targetSideYVector * targetSideYSize * 0.5);
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(side));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(Math.Point.Cross(side, reverse)));
      }
      else if (item.Vector.IsParallel(-targetSideYVector, ref isParallel) && isParallel)
      {
        opening.Plane = RectDuctOpeningPlanes.Back;
        side = -targetSide.Vector;
        reverse = targetSideYVector;
        // Back takes the corner half an up size above the end point and half an across size
        // against the across axis.
        var origin = targetSide.Point + (targetSideUpVector * targetSideUpSize * 0.5) - (targetSideYVector * targetSideYSize * 0.5);
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(side));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(Math.Point.Cross(side, reverse)));
      }
      else if (item.Vector.IsParallel(-targetSideUpVector, ref isParallel) && isParallel)
      {
        opening.Plane = RectDuctOpeningPlanes.Bottom;
        side = -targetSide.Vector;
        reverse = -targetSideUpVector;
        var origin = targetSide.Point - (targetSideUpVector * targetSideUpSize * 0.5) - (targetSideYVector * targetSideYSize * 0.5);
        // Bottom writes its axes out directly: X along the reversed end vector, and Y along the
        // cross product of that vector with up.
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(-targetSide.Vector));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(Math.Point.Cross(-targetSide.Vector, targetSideUpVector)));
      }
      else
      {
        opening.Plane = RectDuctOpeningPlanes.None;
      }

      return opening;
    }

    /// <summary>
    /// チャンバのオープニングを取得する
    /// </summary>
    private static FabricateDuctOpening GetOpening_Chamber(Chamber chamber, ChainedItem item, FacilityEntity connectEntity)
    {
      // Measures the opening on a chamber, with faces fixed to world axes and sizes taken from the
      // chamber's bounding box.
      var opening = new FabricateDuctOpening();

      // 工法

      var methodValues = connectEntity.GetFabricateDuctMethodValues();
      opening.Method = methodValues[item.No];

      // 形状

      if (item.Size.IsRectDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Rectangle;
        opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
        opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());

        // IsSizeSwap decides the initial W and H order.
        opening.W = item.IsSizeSwap() ? item.Size.Height : item.Size.Width;
        opening.H = item.IsSizeSwap() ? item.Size.Width : item.Size.Height;

        if (item.Vector.IsParallel(Math.Point.ZVector))
        {
          // Inside this vertical branch the axis expression evaluates to world X, and W and H are
          // swapped when the item's Normal has a larger X component than its YVector.
          var axis = (!item.Vector.IsParallel(Math.Point.ZVector) && !item.Vector.IsParallel(Math.Point.YVector)) ? Math.Point.YVector : Math.Point.XVector;
          if (System.Math.Abs(item.Normal.ComponentsOfVector(axis)) > System.Math.Abs(item.YVector.ComponentsOfVector(axis)))
          {
            Math.Calc.Swap(ref opening.W, ref opening.H);
          }
        }
      }
      else if (item.Size.IsPipeType())
      {
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Inside;
      }
      else if (item.Size.IsCircleDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Diameter;
      }
      else
      {
        opening.Type = RectDuctOpeningTypes.None;
      }

      // 位置

      var isParallel = false;
      var side = new Math.Point();
      var reverse = new Math.Point();

      var widthValue = 0d;
      var heightValue = 0d;
      bool laterality;
      // An item along Z is Top when it points the same way and Bottom otherwise, along -Y it is
      // Front or Back, along -X it is Left or Right, and anything else is None with X and Y unset.
      if (item.Vector.IsParallel(Math.Point.ZVector, ref isParallel))
      {
        // plane
        var bounding = chamber.GetBoundingBox();
        // The chamber's bounding box is projected along the face axis to give the rectangle of
        // that face.
        var rectangle = bounding.GetRectangle(Math.Point.ZVector);

        // laterality is true when the rectangle's Vector has a smaller X component than its
        // YVector; then the rectangle's Width becomes heightValue and its Height becomes
        // widthValue.
        laterality = System.Math.Abs(rectangle.Vector.ComponentsOfVector(Math.Point.XVector)) < System.Math.Abs(rectangle.YVector.ComponentsOfVector(Math.Point.XVector));
        if (isParallel)
        {
          opening.Plane = RectDuctOpeningPlanes.Top;
          side = Math.Point.XVector;
          reverse = Math.Point.YVector;
        }
        else
        {
          opening.Plane = RectDuctOpeningPlanes.Bottom;
          side = Math.Point.XVector;
          reverse = -Math.Point.YVector;
        }

        heightValue = laterality ? rectangle.Width : rectangle.Height;
        widthValue = laterality ? rectangle.Height : rectangle.Width;
      }
      else if (item.Vector.IsParallel(-Math.Point.YVector, ref isParallel))
      {
        // side
        var bounding = chamber.GetBoundingBox();
        var rectangle = bounding.GetRectangle(-Math.Point.YVector);

        laterality = System.Math.Abs(rectangle.Vector.ComponentsOfVector(Math.Point.XVector)) < System.Math.Abs(rectangle.YVector.ComponentsOfVector(Math.Point.XVector));
        if (isParallel)
        {
          opening.Plane = RectDuctOpeningPlanes.Front;
          side = Math.Point.XVector;
          reverse = Math.Point.ZVector;
        }
        else
        {
          opening.Plane = RectDuctOpeningPlanes.Back;
          side = Math.Point.XVector;
          reverse = -Math.Point.ZVector;
        }

        heightValue = laterality ? rectangle.Width : rectangle.Height;
        widthValue = laterality ? rectangle.Height : rectangle.Width;
      }
      else if (item.Vector.IsParallel(-Math.Point.XVector, ref isParallel))
      {
        // reverse
        var bounding = chamber.GetBoundingBox();
        var rectangle = bounding.GetRectangle(-Math.Point.XVector);

        // Left and right faces run the same test on the Y component instead of X.
        laterality = System.Math.Abs(rectangle.Vector.ComponentsOfVector(Math.Point.YVector)) < System.Math.Abs(rectangle.YVector.ComponentsOfVector(Math.Point.YVector));
        if (isParallel)
        {
          opening.Plane = RectDuctOpeningPlanes.Left;
          side = -Math.Point.YVector;
          reverse = Math.Point.ZVector;
        }
        else
        {
          opening.Plane = RectDuctOpeningPlanes.Right;
          side = Math.Point.YVector;
          reverse = Math.Point.ZVector;
        }

        heightValue = laterality ? rectangle.Width : rectangle.Height;
        widthValue = laterality ? rectangle.Height : rectangle.Width;
      }
      else
      {
        opening.Plane = RectDuctOpeningPlanes.None;
      }
      if (opening.Plane != RectDuctOpeningPlanes.None)
      {
        // With unit, perpendicular side and reverse axes, X works out to half the face width plus
        // the item's offset from the chamber centre along side, and Y to the same with the height.
        // For example, width 1000 and an item 100 beyond the centre give X = 500 + 100 = 600.
        var fromCenter = chamber.GetCenterPoint() - item.Point;
        var sidePart = fromCenter.ComponentsOfVector(side);
        var reversePart = fromCenter.ComponentsOfVector(reverse);
        var insulationThickness = chamber.InsulationThickness;
        // With insulation on and a positive thickness, both face dimensions lose twice that
        // thickness, so 1000 with 25 becomes 950, and the origin moves inward by 25.
        if (chamber.InsulationType && insulationThickness > 0)
        {
          var t = insulationThickness * 2d;
          widthValue -= t;
          heightValue -= t;
        }
        var originOffset = reverse * heightValue * 0.5;
        var sideOffset = side * widthValue * 0.5;
        var reverseOffset = reverse * reversePart;
        var sideOffsetPlus = side * sidePart;
        var origin = item.Point + sideOffsetPlus + reverseOffset - sideOffset - originOffset;
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(side));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(reverse));
      }

      return opening;
    }

    /// <summary>
    /// 接続ダクトのオープニングを取得する
    /// </summary>
    private static FabricateDuctOpening GetOpening_ConnectingDuct(Chamber connectingDuct, ChainedItem item, FacilityEntity connectEntity)
    {
      var opening = new FabricateDuctOpening();

      // 工法

      var methodValues = connectEntity.GetFabricateDuctMethodValues();
      opening.Method = methodValues[item.No];

      // 形状

      var targetSide = connectingDuct.ChainedItem1;
      // The up axis is the first end's Normal, flipped to agree with the connecting duct's own
      // Normal; the across axis is again the cross product of the reversed end vector with up.
      var magnification = (targetSide.Normal.ComponentsOfVector(connectingDuct.Normal) < 0) ? -1 : 1;
      var targetSideUpVector = targetSide.Normal * magnification;
      var targetSideYVector = Math.Point.Cross(-targetSide.Vector, targetSideUpVector);
      if (item.Size.IsRectDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Rectangle;
        opening.OffsetW = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetWValue());
        opening.OffsetH = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetHValue());
        // Rectangular openings take Width and Height as they are, with no swap.
        opening.W = item.Size.Width;
        opening.H = item.Size.Height;
      }
      else if (item.Size.IsPipeType())
      {
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Inside;
      }
      else if (item.Size.IsCircleDuctType())
      {
        opening.Type = RectDuctOpeningTypes.Circle;
        opening.OffsetD = StringConvert.ToDouble(connectEntity.GetFabricateDuctOpeningOffsetDValue());
        opening.D = item.Size.Diameter;
      }
      else
      {
        opening.Type = RectDuctOpeningTypes.None;
      }

      // 位置

      var isParallel = false;
      Math.Point vector1 = new Math.Point(), vector2 = new Math.Point();
      var widthValue = 0d;
      var heightValue = 0d;
      var teeOpeningOffset = 0d;
      // Top and Bottom measure X along the across axis and Y along the end vector, reversed for
      // Top. Their face width is HeightSize and their height is WidthSize.
      if (item.Vector.IsParallel(targetSideUpVector, ref isParallel))
      {
        // top, bottom
        vector1 = targetSideYVector;
        if (isParallel)
        {
          opening.Plane = RectDuctOpeningPlanes.Top;
          vector2 = -targetSide.Vector;

        }
        else
        {
          opening.Plane = RectDuctOpeningPlanes.Bottom;
          vector2 = targetSide.Vector;
        }

        widthValue = connectingDuct.HeightSize;
        heightValue = connectingDuct.WidthSize;
      }
      else if (item.Vector.IsParallel(targetSideYVector, ref isParallel))
      {
        // left, right
        if (isParallel)
        {
          opening.Plane = RectDuctOpeningPlanes.Right;
          // Only on the Right face is Y shifted by teeOpeningOffset. This is the distance along
          // the alignment normal from the point half of Value2 back from the first end's point to
          // BasePoint, clamped at zero; 80 gives 80, and a negative distance gives 0.
          var sideBasePoint = connectingDuct.get_ChainedItem(1).Point - connectingDuct.PartsAlignmentInfo.Normal * connectingDuct.get_ChainedItem(1).Size.Value2 * 0.5;
          var length = Math.Point.ComponentsOfVector(connectingDuct.BasePoint - sideBasePoint, connectingDuct.PartsAlignmentInfo.Normal);
          teeOpeningOffset = (length > 0) ? length : 0;
          vector1 = -targetSide.Vector;
          vector2 = Math.Point.Cross(vector1, -targetSideYVector);
        }
        else
        {
          opening.Plane = RectDuctOpeningPlanes.Left;
          vector1 = targetSide.Vector;
          vector2 = Math.Point.Cross(vector1, targetSideYVector);
        }

        // Left and Right use WidthSize as the face width and DepthSize as the height.
        widthValue = connectingDuct.WidthSize;
        heightValue = connectingDuct.DepthSize;
      }
      else if (item.Vector.IsParallel(targetSide.Vector, ref isParallel) && isParallel == false)
      {
        // back
        opening.Plane = RectDuctOpeningPlanes.Back;
        vector1 = targetSideYVector;
        vector2 = -targetSideUpVector;
        widthValue = connectingDuct.HeightSize;
        heightValue = connectingDuct.DepthSize;
      }
      else
      {
        opening.Plane = RectDuctOpeningPlanes.None;
      }
      if (opening.Plane != RectDuctOpeningPlanes.None)
      {
        // 四辺のどこかに平行か裏表方向なのでOK

        var fromCenter = connectingDuct.GetCenterPoint() - item.Point;
        var vector1Part = fromCenter.ComponentsOfVector(vector1);
        var vector2Part = fromCenter.ComponentsOfVector(vector2);
        var insulationThickness = connectingDuct.InsulationThickness;
        if (connectingDuct.InsulationType && insulationThickness > 0)
        {
          var t = insulationThickness * 2d;
          widthValue -= t;
          heightValue -= t;
        }
        var vector1Offset = vector1 * widthValue * 0.5;
        // The Y origin is pushed past half the height by the tee offset, so Y = half height + tee
        // offset + the item's offset from the centre along vector2. For example, height 500, tee
        // 50 and an item at the centre give Y = 300.
        var vector2Offset = vector2 * (heightValue * 0.5 + teeOpeningOffset);
        var v1Part = vector1 * vector1Part;
        var v2Part = vector2 * vector2Part;
        var origin = item.Point + v1Part + v2Part - vector1Offset - vector2Offset;
        opening.X = Math.Calc.Round((item.Point - origin).ComponentsOfVector(vector1));
        opening.Y = Math.Calc.Round((item.Point - origin).ComponentsOfVector(vector2));
      }
      return opening;
    }

    /// <summary>
    /// Rounds numeric text to zero decimals through Calc.Round and returns any text that does not
    /// parse unchanged, so "abc" comes back as "abc". Parsing uses double.TryParse with the current
    /// culture.
    /// </summary>
    private static string Round(string valueString)
    {
      double value = 0;
      if (double.TryParse(valueString, out value))
      {
        double result = ValleLia.Math.Calc.Round(value, 0);

        valueString = result.ToString();
      }

      return valueString;
    }
    #endregion
  }
}
