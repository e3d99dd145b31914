/*
 * Reads a CSV of entity properties and writes its values into matching entities of the drawing.
 * OnStart runs the steps in order: GetFileName, then TryGetCSVDoc, then the import dialog, then
 * UpdateEntities. TryGetCSVDoc also fills stemCodeDict and stemLinkIndexes, which
 * GetPropertyReadItem, UpdatePartsInfo and SetPropertyStemInfoCode read later, so loading must
 * come before any entity is updated. Each file row is keyed by its key-column values, an entity
 * whose own key values compare equal gets that row's items, and UpdateEntity sends each item by
 * category to a specialised updater. Volume inputs are gathered during the entity loop and
 * recalculated once after it.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Cursors = System.Windows.Forms.Cursors;
using Document = ValleLia.Drawing.Document;

namespace ValleLia.Commands.Drawing
{
  public partial class PropertyImport : Command {
    /// <summary>
    /// Maps each kept header name to the stem code in its column of the file's stem-code row. It is
    /// set only for files with a property section; otherwise it keeps its earlier value, null on a
    /// new instance, and the stem-code steps are skipped.
    /// </summary>
    protected Dictionary<string, string> stemCodeDict;
    /// <summary>
    /// Row positions in the loaded document that hold stem-link flags rather than data.
    /// GetPropertyReadItem skips these rows and reads TRUE or FALSE flags from them. When null,
    /// UpdatePartsInfo takes the flag from the entity instead.
    /// </summary>
    protected List<int> stemLinkIndexes;

    public PropertyImport() {
    }

    /// <summary>
    /// Returns the chosen path, or an empty string on cancel, which OnStart treats as ending the
    /// command. The dialog starts in the folder stored under the GetLoadDir key and allows one
    /// existing file only.
    /// </summary>
    private string GetFileName() {
      string str = string.Empty;
      OpenFileDialog openFileDialog = new OpenFileDialog();
      string loadDir = this.GetLoadDir();
      string filter = this.GetFilter();
      openFileDialog.InitialDirectory = Application.Settings.GetDirectory(loadDir);
      openFileDialog.Filter = filter;
      openFileDialog.Multiselect = false;
      openFileDialog.CheckFileExists = true;
      if (Application.ModalDialog.Show(openFileDialog) == DialogResult.OK) {
        // Stores the chosen folder under the same key so the next import opens there.
        Application.Settings.set_String(loadDir, Path.GetDirectoryName(openFileDialog.FileName));
        str = openFileDialog.FileName;
      }
      GC.KeepAlive((object) this);
      return str;
    }

    /// <summary>
    /// Appends the file's rows to csvDoc with duplicate header columns removed. Every rejection
    /// happens before any row is appended, so on false csvDoc is left as it was. It rejects a file
    /// with no header, no data row, one column or fewer, a header CheckFile refuses, or any row
    /// shorter than the header.
    /// </summary>
    private bool TryGetCSVDoc(string fileName, ref List<List<string>> csvDoc) {
      TagCSVDocument tagCsvDocument = new TagCSVDocument();
      if (!tagCsvDocument.Load(fileName, true)) {
        GC.KeepAlive((object) this);
        return false;
      }
      
      List<string> cellArray = (List<string>) null;
      CSVDocument csvDocument;
      List<string> stemCodeHeader;
      // With a property section, the header and the stem-code row come from that section. The
      // stem-code row is removed before the data document and the stem-link indexes are taken.
      if (tagCsvDocument.PropertyDoc.LineCount > 0) {
        cellArray = tagCsvDocument.PropertyDoc.GetNameHeader();
        stemCodeHeader = tagCsvDocument.PropertyDoc.GetStemCodeHeader();
        tagCsvDocument.PropertyDoc.RemoveStemCodeHeader();
        csvDocument = tagCsvDocument.PropertyDoc.GetRemovedColumnHeaderCSV();
        this.stemLinkIndexes = tagCsvDocument.PropertyDoc.GetStemLinkIndexes();
      }
      else {
        // A plain file uses its first line as the header and has no stem codes.
        if (tagCsvDocument.LineCount > 0)
          cellArray = tagCsvDocument[0];
        csvDocument = tagCsvDocument;
        stemCodeHeader = (List<string>) null;
      }
      if (cellArray == null) {
        GC.KeepAlive((object) this);
        return false;
      }
      // A header line alone gives nothing to import, so at least one more line is required.
      if (csvDocument.LineCount <= 1) {
        GC.KeepAlive((object) this);
        return false;
      }
      if (cellArray.Count <= 1) {
        GC.KeepAlive((object) this);
        return false;
      }
      if (!this.CheckFile(cellArray))
        return false;
      // Each row after the first must have at least as many cells as the header, so later indexing
      // by header position stays in range.
      for (int index = 1; index < csvDocument.LineCount; ++index) {
        List<string> cells = csvDocument[index];
        if (cellArray.Count > cells.Count)
          return false;
      }
      // intList gets the position of each repeated header name after its first occurrence. For
      // example, header A,B,A,C gives intList [2] and uniqueHeader A,B,C.
      List<int> intList = new List<int>();
      List<string> uniqueHeader = new List<string>();
      int index1 = 0;
      if (0 < cellArray.Count) {
        do {
          if (uniqueHeader.Contains(cellArray[index1]))
            intList.Add(index1);
          else
            uniqueHeader.Add(cellArray[index1]);
          ++index1;
        } while (index1 < cellArray.Count);
      }
      // Every row, including row 0, is copied without the cells at the repeated positions, which
      // keeps the columns aligned with uniqueHeader. For example, row x,y,z,w becomes x,y,w.
      int index2 = 0;
      if (0 < csvDocument.LineCount) {
        do {
          List<string> cell1 = csvDocument[index2];
          List<string> stringList = new List<string>();
          int index3 = 0;
          if (0 < cell1.Count) {
            do {
              if (!intList.Contains(index3))
                  stringList.Add(cell1[index3]);
              ++index3;
            } while (index3 < cell1.Count);
          }
          csvDoc.Add(stringList);
          ++index2;
        } while (index2 < csvDocument.LineCount);
      }
      // index5 walks all original columns and index4 only the kept ones, so each kept header name
      // is paired with its own column's stem code. For A,B,A,C with codes s1,s2,s3,s4 the result
      // is A→s1, B→s2, C→s4.
      if (stemCodeHeader != null) {
        this.stemCodeDict = new Dictionary<string, string>();
        int index4 = 0;
        int index5 = 0;
        if (0 < stemCodeHeader.Count) {
          do {
            if (!intList.Contains(index5)) {
              this.stemCodeDict[uniqueHeader[index4]] = stemCodeHeader[index5];
              ++index4;
            }
            ++index5;
          } while (index5 < stemCodeHeader.Count);
        }
      }
      // The file still loads; the message only tells the user that later duplicates were dropped.
      if (intList.Count > 0)
        Application.MessageBox.ShowError("読み込み項目に重複が存在します。先頭の項目のみ読み込まれます。", this.GetTitle());
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Turns data rows into a map from key values to the items to write. Key columns, found by
    /// GetColumnIndexesFromCSV, build the PropertyKeyInfo; other columns whose header resolves to a
    /// category and an item become read items. If any key column is missing, the empty dictionary
    /// is returned and nothing is updated.
    /// </summary>
    private Dictionary<PropertyKeyInfo, List<PropertyReadItem>> GetPropertyReadItem(List<List<string>> csvDoc, PropertyImportReadInfos readInfos) {
      string str1 = (string) null;
      string str2 = (string) null;
      Dictionary<PropertyKeyInfo, List<PropertyReadItem>> dictionary = new Dictionary<PropertyKeyInfo, List<PropertyReadItem>>();
      Dictionary<int, PropertyImportReadInfo> columnIndexesFromCsv = this.GetColumnIndexesFromCSV(readInfos, csvDoc);
      if (columnIndexesFromCsv == null)
        return dictionary;
      List<string> headerCells = csvDoc[0];
      string str3;
      string str4;
      if (1 < csvDoc.Count) {
        int index1 = 1;
        do {
          List<int> linkIndexes = this.stemLinkIndexes;
          // Stem-link rows hold flags, not entity data.
          if (linkIndexes == null || !linkIndexes.Contains(index1)) {
            PropertyKeyInfo key = new PropertyKeyInfo();
            List<PropertyReadItem> propertyReadItemList = new List<PropertyReadItem>();
            List<string> rowCells = csvDoc[index1];
            int index2 = 0;
            if (0 < headerCells.Count) {
              do {
                PropertyReadItem propertyReadItem1 = new PropertyReadItem();
                if (columnIndexesFromCsv.ContainsKey(index2)) {
                  PropertyImportReadInfo importReadInfo = columnIndexesFromCsv[index2];
                  string str5 = importReadInfo.PropertyItem;
                  string category = importReadInfo.PropertyCategory;
                  // Key cells only identify the entity; they are never written back.
                  key.Add(category, str5, rowCells[index2]);
                }
                else {
                  str1 = string.Empty;
                  if (readInfos.TryGetPropertyCategory(headerCells[index2], ref str1)) {
                    propertyReadItem1.PropertyCategory = str1;
                    str2 = string.Empty;
                    if (readInfos.TryGetPropertyItem(headerCells[index2], ref str2)) {
                      propertyReadItem1.PropertyItem = str2;
                      // A cell of exactly [NULL] keeps that property out of the row's items, so
                      // the entity's value is left as it is.
                      str3 = "[NULL]";
                      if (rowCells[index2] != str3) {
                        propertyReadItem1.ReadValue = rowCells[index2];
                        propertyReadItemList.Add(propertyReadItem1);
                      }
                      List<int> stemLinks = this.stemLinkIndexes;
                      if (stemLinks != null) {
                        // The flag comes from the first stem-link row below the current row. For
                        // example, with stem-link rows 3 and 7, data row 5 reads row 7 and data
                        // row 8 reads none. The comparison ignores case, so "true" counts too.
                        for (int index3 = 0; index3 < stemLinks.Count; ++index3) {
                          if (index1 < this.stemLinkIndexes[index3]) {
                            List<string> stemLinkCells = csvDoc[this.stemLinkIndexes[index3]];
                            str4 = "TRUE";
                            propertyReadItem1.IsStemLink = stemLinkCells[index2].ToUpper() == str4;
                            break;
                          }
                        }
                      }
                    }
                  }
                }
                ++index2;
              } while (index2 < headerCells.Count);
            }
            // When two rows have equal keys, the first row's items are kept and later rows are
            // ignored.
            if (!dictionary.ContainsKey(key))
              dictionary.Add(key, propertyReadItemList);
          }
          ++index1;
        } while (index1 < csvDoc.Count);
      }
      GC.KeepAlive((object) this);
      return dictionary;
    }

    /// <summary>
    /// Returns the first header position whose text matches exactly, or -1 if none does.
    /// </summary>
    protected int GetColumnIndexFromCSV(string text, List<List<string>> csvDoc) {
      List<string> stringList = csvDoc[0];
      for (int index = 0; index < stringList.Count; ++index) {
        if (stringList[index] == text) {
          GC.KeepAlive((object) this);
          return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Filters out entities that must not be touched before any matching is done. Entity types the
    /// user disabled and facility entities that are not display primitives get null, which
    /// UpdateEntities treats as skip.
    /// </summary>
    protected virtual List<PropertyReadItem> GetReadItems(Entity entity, StringCollection disableEntityIDs, PropertyImport.GetReadItemsArg arg) {
      if (disableEntityIDs.Contains(entity.TargetEntityType)) {
        GC.KeepAlive((object) this);
        return (List<PropertyReadItem>) null;
      }
      FacilityEntity facilityEntity = entity as FacilityEntity;
      if (facilityEntity != null && !facilityEntity.IsDisplayPrimitive()) {
        GC.KeepAlive((object) this);
        return (List<PropertyReadItem>) null;
      }
      // CandidateIDsDict is null when the file produced no keys, so no entity can match.
      return arg.CandidateIDsDict != null ? this.GetReadItems(entity, arg) : (List<PropertyReadItem>) null;
    }

    /// <summary>
    /// For each key pair, takes the first candidate property ID whose state on the entity is not 0.
    /// If some pair has none, the loop stops and the count check below fails, so the entity matches
    /// no row.
    /// </summary>
    private List<PropertyReadItem> GetReadItems(Entity entity, PropertyImport.GetReadItemsArg arg) {
      Dictionary<CategoryPropertyPair, string> dictionary = new Dictionary<CategoryPropertyPair, string>();
      foreach (CategoryPropertyPair key in arg.CandidateIDsDict.Keys)
      {
        bool found = false;
        foreach (string str in arg.CandidateIDsDict[key])
        {
          if (entity.GetPropertyState(str) != 0)
          {
            dictionary[key] = str;
            found = true;
            break;
          }
        }
        if (!found)
          break;
      }
      // Builds a key only when every key pair resolved to a property of this entity.
      if (dictionary.Count == arg.CandidateIDsDict.Count) {
        PropertyKeyInfo propertyKeyInfo = new PropertyKeyInfo();
        foreach (KeyValuePair<CategoryPropertyPair, string> keyValuePair in dictionary)
        {
          // Uses the same text form as a CSV export, so exported and re-imported values can
          // compare equal to the keys built from the file.
          string propertyTextForCsvExport = entity.GetPropertyTextForCSVExport(keyValuePair.Value);
          propertyKeyInfo.Add(keyValuePair.Key.Category, keyValuePair.Key.Name, propertyTextForCsvExport);
        }
        // A row is found only if this key compares equal to one built in GetPropertyReadItem.
        if (arg.PropertyReadItem.ContainsKey(propertyKeyInfo))
        {
          List<PropertyReadItem> propertyReadItemList = arg.PropertyReadItem[propertyKeyInfo];
          GC.KeepAlive((object) this);
          return propertyReadItemList;
        }
      }
      GC.KeepAlive((object) this);
      return (List<PropertyReadItem>) null;
    }

    /// <summary>
    /// Drives the whole update: builds the row map, matches every entity against it, applies the
    /// items, recalculates volumes, then reports the results. Cursor and progress bar are set for
    /// the loop and restored afterwards.
    /// </summary>
    private void UpdateEntities(List<List<string>> csvDoc, PropertyImportReadInfos readInfos, StringCollection disableTargetEntities) {
      PropertyImport.UpdateEntityArgs updateEntityArgs1 = new PropertyImport.UpdateEntityArgs();
      Dictionary<PropertyKeyInfo, List<PropertyReadItem>> propertyReadItem = this.GetPropertyReadItem(csvDoc, readInfos);
      Dictionary<CategoryPropertyPair, StringCollection> candidateIds = (Dictionary<CategoryPropertyPair, StringCollection>) null;
      // Every key in the map comes from the same key columns, so the candidate IDs of the first
      // key serve all of them.
      foreach (PropertyKeyInfo key in propertyReadItem.Keys)
      {
        candidateIds = key.GetCategoryPropertyPairSet().GetCandidatePropertyIDs(Application.PropertyInfos);
        break;
      }
      DbEntities dbEntities = this.FindEntities(typeof (Entity), new Type[1]{ typeof (SingleLine) });
      Cursor cursor = Application.MainForm.Cursor;
      Application.MainForm.Cursor = Cursors.WaitCursor;
      Application.ProgressBar.Start(false, this.GetTitle(), 0, dbEntities.Count, 1, 1);
      // The first set collects entities that succeeded and the second those that failed. Both are
      // hash sets of ID and GUID, so each entity is listed at most once per set.
      PropertyImport.EntityIDInfoSet entityIdInfoSet1 = new PropertyImport.EntityIDInfoSet();
      PropertyImport.EntityIDInfoSet entityIdInfoSet2 = new PropertyImport.EntityIDInfoSet();
      ValleLia.Entities.Drawing.CustomPropertySettings customPropertySettings = this.GetCustomPropertySettingsEntity();
      updateEntityArgs1.CustomPropertyEntity = customPropertySettings;
      updateEntityArgs1.CustomPropertySettings = customPropertySettings.GetCustomPropertySettings();
      updateEntityArgs1.SystemPropertyKeyList = new List<string>();
      updateEntityArgs1.UpdateVolumeInputEntDic = new Dictionary<int, List<VolumeInputInfo>>();
      updateEntityArgs1.ElCircuitTypeList = this.CreateElCircuitTypeList();
      // Converts the disabled entity keys into IDs, the form GetReadItems compares with
      // TargetEntityType.
      StringCollection idsOfKeys = Application.EntityInfos.GetIDsOfKey(new List<string>((IEnumerable<string>) disableTargetEntities));
      foreach (DbEntity obj in dbEntities.Values)
      {
        Application.ProgressBar.PerformStep();
        if (obj is Entity)
        {
          Entity entity = (Entity) obj;
          PropertyImport.GetReadItemsArg arg = new PropertyImport.GetReadItemsArg();
          arg.PropertyReadItem = propertyReadItem;
          arg.CandidateIDsDict = candidateIds;
          List<PropertyReadItem> readItems = this.GetReadItems(entity, idsOfKeys, arg);
          if (readItems != null)
          {
            // Once any item returns Ok the entity stays Ok; otherwise the last item's result wins.
            // For example, Ng then Ok then Ng gives Ok, while NoOp then Ng gives Ng. Entities with
            // only NoOp items land in neither set.
            PropertyImport.UpdateEntityResult updateEntityResult = PropertyImport.UpdateEntityResult.NoOp;
            foreach (PropertyReadItem readItem in readItems)
            {
              PropertyImport.UpdateEntityResult result = this.UpdateEntity(entity, readItem, updateEntityArgs1);
              PropertyImport.UpdateEntityResult updateEntityResult1;
              if (updateEntityResult != PropertyImport.UpdateEntityResult.Ok)
                updateEntityResult1 = result;
              else
                updateEntityResult1 = updateEntityResult;
              updateEntityResult = updateEntityResult1;
            }
            PropertyImport.EntityIDInfo entityIdInfo = new PropertyImport.EntityIDInfo(entity);
            if (updateEntityResult == PropertyImport.UpdateEntityResult.Ok)
              entityIdInfoSet1.Add(entityIdInfo);
            else if (updateEntityResult == PropertyImport.UpdateEntityResult.Ng)
              entityIdInfoSet2.Add(entityIdInfo);
          }
        }
      }
      Command.CalcType flags = 0;
      if (updateEntityArgs1.UpdateVolumeInputEntDic.Count > 0) {
        PropertyImport.EntityIDInfoSet entityIdInfoSet3 = new PropertyImport.EntityIDInfoSet();
        PropertyImport.EntityIDInfoSet entityIdInfoSet4 = new PropertyImport.EntityIDInfoSet();
        // Volume results are known only after recalculation; an entity already in the success set
        // is not also listed as failed.
        flags = this.NormalizeUpdateVolumeInput(updateEntityArgs1, entityIdInfoSet3, entityIdInfoSet4);
        foreach (PropertyImport.EntityIDInfo entityIdInfo in entityIdInfoSet3)
          entityIdInfoSet1.Add(entityIdInfo);
        foreach (PropertyImport.EntityIDInfo entityIdInfo in entityIdInfoSet4)
        {
          if (!entityIdInfoSet1.Contains(entityIdInfo))
            entityIdInfoSet2.Add(entityIdInfo);
        }
      }
      // Pending entity changes are flushed before the simulation panels are refreshed and before
      // counts are reported.
      this.FlushUpdateEntities();
      if (flags != 0)
        this.Calc_UpdateSimulationPanel(flags);
      Application.ProgressBar.End();
      Application.MainForm.Cursor = cursor;
      Application.MessageBox.ShowInformation(string.Format("{0}個の要素を更新しました。", (object) entityIdInfoSet1.Count), this.GetTitle());
      // Items skipped because the system uses them were collected by UpdatePartsInfo and by the
      // image branch of UpdateEntity.
      foreach (string str in updateEntityArgs1.SystemPropertyKeyList)
        Application.Message.Error(string.Format("「{0}」はシステムで使用している項目のため更新できませんでした。", (object) str));
      this.ShowErrorMessage(entityIdInfoSet1, entityIdInfoSet2, (ICollection<PropertyKeyInfo>) propertyReadItem.Keys);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Chooses an updater from the item's category; the custom category, alone or with a bracket
    /// suffix, goes to UpdateCustomProperty. It returns Ok when the updater succeeds and Ng
    /// otherwise, including for categories not listed. It returns NoOp only for an empty
    /// calculation value.
    /// </summary>
    private PropertyImport.UpdateEntityResult UpdateEntity(Entity entity, PropertyReadItem readItem, PropertyImport.UpdateEntityArgs arg) {
      if (!(readItem.PropertyCategory == "カスタム") && !readItem.PropertyCategory.StartsWith("カスタム[")) {
        if (readItem.PropertyCategory == "部材情報") {
          if (entity is FacilityEntity) {
            FacilityEntity fEntity = (FacilityEntity) entity;
            // Entities that have parts codes go through UpdatePartsInfo. Others are handled only
            // if they are register or linear diffusers, via UpdateDiffuserPartsInfo. Non-facility
            // entities fall through to Ng.
            if (fEntity.EnablePartsCode ? this.UpdatePartsInfo(fEntity, readItem, ref arg.SystemPropertyKeyList) : this.IsAvailableDiffuserInPartsInfo(fEntity) && this.UpdateDiffuserPartsInfo(fEntity, readItem))
              return PropertyImport.UpdateEntityResult.Ok;
          }
        }
        else if (readItem.PropertyCategory == "ハイパーリンク") {
          if (this.SetHyperLinkValueToEntity((DbEntity) entity, readItem.PropertyItem, readItem.ReadValue))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if (readItem.PropertyCategory == "イメージ") {
          System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem);
          // The three luminous planner image IDs are system items; they are listed for the final
          // message and the item fails.
          if (!ids.Contains("ImageProperty.FigureLuminousPlanner") && !ids.Contains("ImageProperty.FigureLuminousPlannerDrawing") && !ids.Contains("ImageProperty.FigureLuminousPlannerPicture")) {
            if (this.SetImageSettingValueToEntity((DbEntity) entity, readItem.PropertyItem, readItem.ReadValue))
              return PropertyImport.UpdateEntityResult.Ok;
          }
          else {
            if (!arg.SystemPropertyKeyList.Contains(readItem.PropertyItem))
              arg.SystemPropertyKeyList.Add(readItem.PropertyItem);
            GC.KeepAlive((object) this);
            return PropertyImport.UpdateEntityResult.Ng;
          }
        }
        else if (readItem.PropertyCategory == "計算") {
          // An empty volume cell is not an error, so it neither marks the entity failed nor queues
          // a recalculation.
          if (string.IsNullOrEmpty(readItem.ReadValue))
          {
            GC.KeepAlive((object) this);
            return PropertyImport.UpdateEntityResult.NoOp;
          }
          // Ok here only means the input was queued; NormalizeUpdateVolumeInput decides success
          // after recalculation.
          if (this.UpdateVolumeInput(entity, readItem, arg.UpdateVolumeInputEntDic))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if (readItem.PropertyCategory == "拾い集計") {
          if (this.UpdateAggregateProperty(entity, readItem))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if (readItem.PropertyCategory == "接続先") {
          if (this.UpdateElParentBoardProperty(entity, readItem, arg))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if (readItem.PropertyCategory == "配線") {
          if (this.UpdateArticleMarkConstructDivision(entity, readItem, arg))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if (readItem.PropertyCategory == "電気属性") {
          if (this.UpdateElAppliancesProperty(entity, readItem))
            return PropertyImport.UpdateEntityResult.Ok;
        }
        else if ((readItem.PropertyCategory == "梁番号" || readItem.PropertyCategory == "部材パラメータ" || readItem.PropertyCategory == "配光データ") && this.UpdateGeneralProperty(entity, readItem))
          return PropertyImport.UpdateEntityResult.Ok;
      }
      else if (this.UpdateCustomProperty(entity, readItem, arg.CustomPropertyEntity, arg.CustomPropertySettings))
        return PropertyImport.UpdateEntityResult.Ok;
      return PropertyImport.UpdateEntityResult.Ng;
    }

    /// <summary>
    /// Finds the text custom setting for the category and item, or creates and adds one. An
    /// existing setting that is not a text setting fails the item. The entity's type key is added
    /// to the setting's targets, and the settings are written back to the settings entity only when
    /// that list changed. The value is then set through the setting's parameter name.
    /// </summary>
    private bool UpdateCustomProperty(Entity entity, PropertyReadItem readItem, ValleLia.Entities.Drawing.CustomPropertySettings customPropertyEntity, ValleLia.Tools.CustomPropertySettings customPropertySettings) {
      string categoryNameFromCategoryTitle = CustomPropertySetting.ToCategoryNameFromCategoryTitle(readItem.PropertyCategory);
      string propertyItem = readItem.PropertyItem;
      CustomTextPropertySetting textPropertySetting;
      if (customPropertySettings.Contains(categoryNameFromCategoryTitle, propertyItem)) {
        textPropertySetting = customPropertySettings.Find(categoryNameFromCategoryTitle, propertyItem) as CustomTextPropertySetting;
        if (textPropertySetting == null) {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      else {
        textPropertySetting = new CustomTextPropertySetting();
        textPropertySetting.SetPropertyName(categoryNameFromCategoryTitle, propertyItem);
        customPropertySettings.Add((CustomPropertySetting) textPropertySetting);
      }
      string parameter = textPropertySetting.Parameter;
      string readValue = readItem.ReadValue;
      // An entity type without an EntityInfo fails before its targets are changed.
      EntityInfo entityInfo = Application.EntityInfos[entity.EntityType];
      if (entityInfo == null) {
        GC.KeepAlive((object) this);
        return false;
      }
      if (!textPropertySetting.TargetList.Contains(entityInfo.FullKey)) {
        textPropertySetting.TargetList.Add(entityInfo.FullKey);
        customPropertyEntity.SetCustomPropertySettings(customPropertySettings);
      }
      entity.SetParameter(parameter, readValue);
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Works through the item in this order: parts code or sub code by display name, then a
    /// matching "Parts." property ID, then a "name[unit]" form. If still unmatched it creates a new
    /// parametric property. An existing property that is not parametric is listed as a system item
    /// and fails.
    /// </summary>
    private bool UpdatePartsInfo(FacilityEntity fEntity, PropertyReadItem readItem, ref List<string> systemPropertyKey) {
      if (fEntity == null || !fEntity.EnablePartsCode) {
        GC.KeepAlive((object) this);
        return false;
      }
      string propertyItem = "Parts.PartsCode";
      if (readItem.PropertyItem == Application.PropertyInfos.GetInfo(propertyItem).Name) {
        fEntity.PartsCode = readItem.ReadValue;
        GC.KeepAlive((object) this);
        return true;
      }
      string key = "Parts.PartsSubCode";
      if (readItem.PropertyItem == Application.PropertyInfos.GetInfo(key).Name) {
        fEntity.PartsSubCode = readItem.ReadValue;
        GC.KeepAlive((object) this);
        return true;
      }
      bool propertyFound = false;
      StringCollection propertyKeys = fEntity.GetPropertyKeys(true);
      string str1 = readItem.PropertyItem;
      string str2 = "Parts.";
      int length = str2.Length;
      // A matching ID must carry the "Parts." prefix, and the name after the prefix must be one of
      // the entity's keys; for example "Parts.X" matches key "X".
      foreach (string str3 in Application.PropertyInfos.GetIDs(readItem.PropertyCategory, str1))
      {
        if (str3.StartsWith(str2)) {
          string str4 = str3.Substring(length);
          if (propertyKeys.Contains(str4)) {
            propertyFound = true;
            str1 = str4;
            break;
          }
        }
      }
      // name keeps the text as resolved by the ID search, before any bracket split, for the
      // stem-code lookup.
      string name = str1;
      bool isStemLink = false;
      // Without stem-link rows, the flag comes from the entity: first by the full name, then by
      // the text before '['. For example, "Len[mm]" falls back to "Len".
      if (this.stemLinkIndexes == null)
      {
        if (!fEntity.TryGetPropertyIsStemLinkProperties(str1, ref isStemLink) && str1.Split(new char[1]{ '[' }).Length > 0)
          isStemLink = fEntity.GetPropertyIsStemLinkProperties(str1.Split(new char[1]{ '[' })[0]);
      }
      else
        isStemLink = readItem.IsStemLink;
      // Tries "name[unit]": for "Len[mm]", openIndex is 3 and closeIndex 6, so str1 becomes "Len"
      // and the unit "mm". This counts as found only if the entity has "Len" and its unit is "mm";
      // otherwise str1 goes back to the full text.
      if (!propertyFound) {
        string parameter = str1;
        int openIndex = str1.LastIndexOf('[');
        int closeIndex = str1.LastIndexOf(']');
        if (openIndex != -1 && closeIndex != -1 && openIndex < closeIndex) {
          str1 = str1.Substring(0, openIndex);
          parameter = parameter.Substring(openIndex + 1, closeIndex - openIndex - 1);
          if (propertyKeys.Contains(str1) && parameter == fEntity.GetPropertyUnit(str1))
            propertyFound = true;
          else
            str1 = readItem.PropertyItem;
        }
      }
      // Adds a new property under a free name: if "Len" and "Len(2)" already exist as parametric
      // properties, the value goes into "Len(3)".
      if (!propertyFound) {
        string str4 = str1;
        int suffixNumber = 1;
        if (fEntity.ContainsParametric(str1)) {
          do {
            ++suffixNumber;
            str4 = str1 + "(" + suffixNumber + ")";
          }
          while (fEntity.ContainsParametric(str4));
        }
        fEntity.SetPropertyValue(str4, readItem.ReadValue, true);
        // Looks up the stem code by the resolved name first, then by the name before the bracket
        // split.
        if (this.stemCodeDict != null)
          this.SetPropertyStemInfoCode(fEntity, str4, new string[2]{ str1, name });
        // A stem code that parses to 0 forces the link flag off, whatever the file or entity said.
        if (StemLinkProperties.Parse(fEntity.GetPropertyStemInfoCode(str4)) == 0)
          isStemLink = false;
        fEntity.SetPropertyIsStemLinkProperties(str4, isStemLink);
        GC.KeepAlive((object) this);
        return true;
      }
      // An existing property that is not parametric belongs to the system, so it is listed and
      // left unchanged.
      if (fEntity.GetPropertyType(str1, true) != PartsDataTypes.Parametric) {
        if (!systemPropertyKey.Contains(readItem.PropertyItem))
          systemPropertyKey.Add(readItem.PropertyItem);
        GC.KeepAlive((object) this);
        return false;
      }
      fEntity.SetPropertyValue(str1, readItem.ReadValue, true);
      if (this.stemCodeDict != null)
        this.SetPropertyStemInfoCode(fEntity, str1, new string[2]{ str1, name });
      if (StemLinkProperties.Parse(fEntity.GetPropertyStemInfoCode(str1)) == 0)
        isStemLink = false;
      fEntity.SetPropertyIsStemLinkProperties(str1, isStemLink);
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Only two size parameters count: the horizontal and vertical sizes on register diffusers, or
    /// the length and width on linear ones. Those go through UpdateGeneralProperty and anything
    /// else fails.
    /// </summary>
    private bool UpdateDiffuserPartsInfo(FacilityEntity fEntity, PropertyReadItem readItem) {
      Diffuser diffuser = fEntity as Diffuser;
      if (diffuser == null)
        return false;
      StringCollection stringCollection = new StringCollection();
      foreach (string id in Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem))
      {
        PropertyInfo propertyInfo = Application.PropertyInfos[id];
        if (propertyInfo != null)
          stringCollection.Add(propertyInfo.ParameterName);
      }
      bool isTarget;
      if (diffuser.IsRegister2())
        isTarget = stringCollection.Contains("横サイズ") || stringCollection.Contains("縦サイズ");
      else
        isTarget = diffuser.IsLinear2() && (stringCollection.Contains("長さ") || stringCollection.Contains("幅"));
      if (!isTarget)
        return false;
      GC.KeepAlive((object) this);
      return this.UpdateGeneralProperty((Entity) fEntity, readItem);
    }
    /// <summary>
    /// Recalculates the volumes of the routes whose inputs were read (key 0 flow volumes, pipe
    /// simulation; key 1 air volumes, duct simulation), then sorts the inputs: one whose entity
    /// now carries the input value (and did not before) succeeded, any other failed. Returns
    /// the simulations to update.
    /// </summary>
    private Command.CalcType NormalizeUpdateVolumeInput(UpdateEntityArgs args, PropertyImport.EntityIDInfoSet succeeded, PropertyImport.EntityIDInfoSet failed) {
      // Flags collect every simulation type touched, so the caller refreshes each one once.
      Command.CalcType flags = 0;
      foreach (KeyValuePair<int, List<VolumeInputInfo>> pair in args.UpdateVolumeInputEntDic) {
        bool ductMode = pair.Key == 1;
        DbEntities entities = new DbEntities();
        foreach (VolumeInputInfo info in pair.Value)
          entities.Add(info.Entity);
        // Recalculates first, so the volumes read below already include the effects of the new
        // inputs.
        this.Calc_UpdateVolumeData(ductMode ? 1 : 0, entities);
        flags |= ductMode ? Command.CalcType.Duct : Command.CalcType.Pipe;
        foreach (VolumeInputInfo info in pair.Value) {
          FacilityEntity facilityEntity = info.Entity as FacilityEntity;
          Entity entity = info.Entity as Entity;
          if (entity == null)
            continue;
          // A non-facility entity yields NaN, which IsSetSucceed receives as the current value.
          double value = facilityEntity == null ? double.NaN : ductMode ? facilityEntity.AirVolume : facilityEntity.FlowVolume;
          if (info.IsSetSucceed(value))
            succeeded.Add(new PropertyImport.EntityIDInfo(entity));
          else
            failed.Add(new PropertyImport.EntityIDInfo(entity));
        }
      }
      GC.KeepAlive((object) this);
      return flags;
    }


    /// <summary>
    /// Sets the flow volume or the air volume from the cell and queues the entity with its previous
    /// and input values: key 0 for flow, key 1 for air. Flow is checked first, and a failed flow
    /// set does not fall through to air.
    /// </summary>
    private bool UpdateVolumeInput(Entity entity, PropertyReadItem readItem, Dictionary<int, List<VolumeInputInfo>> updateVolumeInputEntDic) {
      double prevAirVolume = 0.0, inputAirVolume = 0.0, prevFlowVolume = 0.0, inputFlowVolume = 0.0;
      System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem);
      if (ids.Contains("Calculation.FlowVolume")) {
        if (this.SetFlowVolumeValueFromExcel((DbEntity) entity, readItem.ReadValue, ref inputFlowVolume, ref prevFlowVolume)) {
          if (!updateVolumeInputEntDic.ContainsKey(0))
            updateVolumeInputEntDic[0] = new List<VolumeInputInfo>();
          VolumeInputInfo volumeInputInfo = new VolumeInputInfo();
          volumeInputInfo.Entity = entity;
          volumeInputInfo.PrevValue = prevFlowVolume;
          volumeInputInfo.InputValue = inputFlowVolume;
          updateVolumeInputEntDic[0].Add(volumeInputInfo);
          GC.KeepAlive((object) this);
          return true;
        }
      }
      else if (ids.Contains("Calculation.AirVolume") && this.SetAirVolumeValueFromExcel((DbEntity) entity, readItem.ReadValue, ref inputAirVolume, ref prevAirVolume)) {
        if (!updateVolumeInputEntDic.ContainsKey(1))
          updateVolumeInputEntDic[1] = new List<VolumeInputInfo>();
        VolumeInputInfo volumeInputInfo = new VolumeInputInfo();
        volumeInputInfo.Entity = entity;
        volumeInputInfo.PrevValue = prevAirVolume;
        volumeInputInfo.InputValue = inputAirVolume;
        updateVolumeInputEntDic[1].Add(volumeInputInfo);
        GC.KeepAlive((object) this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Converts the value for non-aggregate and group-key-name items before the general update, and
    /// fails if conversion fails. A copy carries the converted value, so the caller's item is left
    /// unchanged; other items pass through as they are.
    /// </summary>
    private bool UpdateAggregateProperty(Entity entity, PropertyReadItem readItem) {
      string outputValue = (string) null;
      string input = (string) null;
      System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem);
      if (ids.Contains("Aggregate.NonAggregate")) {
        outputValue = readItem.ReadValue;
        if (this.TryReplaceNonAggregateInnerValue(ref outputValue))
        {
          PropertyReadItem propertyReadItem = new PropertyReadItem();
          propertyReadItem.Copy(readItem);
          propertyReadItem.ReadValue = outputValue;
          readItem = propertyReadItem;
        }
        else {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      else if (ids.Contains("Aggregate.AggregateGroupKeyName")) {
        input = readItem.ReadValue;
        // Entities that are not UserPart are passed as null to the helper.
        if (this.TryReplaceAggregateGroupKeyNameForUserParts(entity as UserPart, ref input))
        {
          PropertyReadItem propertyReadItem = new PropertyReadItem();
          propertyReadItem.Copy(readItem);
          propertyReadItem.ReadValue = input;
          readItem = propertyReadItem;
        }
        else {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      return this.UpdateGeneralProperty(entity, readItem);
    }

    /// <summary>
    /// Translates board-related text into stored values before the general update: the main-line
    /// flag via its helper, the circuit type via the name list, and the board and main-line names
    /// via their IDs. A failed lookup or an ID of 0 fails the item.
    /// </summary>
    private bool UpdateElParentBoardProperty(Entity entity, PropertyReadItem readItem, PropertyImport.UpdateEntityArgs arg) {
      System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem);
      if (ids.Contains("ElParentBoard.ConnectMainLine")) {
        PropertyReadItem propertyReadItem = new PropertyReadItem();
        propertyReadItem.Copy(readItem);
        if (this.TryReplaceElBoardConnectMainLineValue(ref propertyReadItem.ReadValue))
          readItem = propertyReadItem;
        else
          return false;
      }
      else if (ids.Contains("ElParentBoard.CircuitType")) {
        // A blank or whitespace-only circuit type is looked up as a single space.
        string name = string.IsNullOrEmpty(readItem.ReadValue.Trim()) ? " " : readItem.ReadValue;
        if (arg.ElCircuitTypeList.ContainsName(name))
        {
          PropertyReadItem propertyReadItem = new PropertyReadItem();
          propertyReadItem.Copy(readItem);
          propertyReadItem.ReadValue = arg.ElCircuitTypeList.get_ValueOfName(name);
          readItem = propertyReadItem;
        }
        else {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      else if (ids.Contains("ElParentBoard.BoardNameOfBoard")) {
        // When the board-name property's state is 0 on this entity, the value is not converted and
        // is handed as it is to UpdateGeneralProperty.
        if (entity.GetPropertyState("ElParentBoard.BoardNameOfBoard") != 0) {
          uint mainLineId = 0;
          if (!this.TryGetMainLineIDForBoardNameOfBoard((DbEntity) entity, readItem.ReadValue, ref mainLineId))
            return false;
          if (mainLineId != 0U)
          {
            PropertyReadItem propertyReadItem = new PropertyReadItem();
            propertyReadItem.Copy(readItem);
            propertyReadItem.ReadValue = mainLineId.ToString();
            readItem = propertyReadItem;
          }
          else {
            GC.KeepAlive((object) this);
            return false;
          }
        }
      }
      else if (ids.Contains("ElParentBoard.MainLineNumberName")) {
        uint mainLineId = 0;
        if (!this.TryGetMainLineIDForMainLineNumberName((DbEntity) entity, readItem.ReadValue, ref mainLineId))
          return false;
        if (mainLineId != 0U)
        {
          PropertyReadItem propertyReadItem = new PropertyReadItem();
          propertyReadItem.Copy(readItem);
          propertyReadItem.ReadValue = mainLineId.ToString();
          readItem = propertyReadItem;
        }
        else {
          GC.KeepAlive((object) this);
          return false;
        }
      }
      return this.UpdateGeneralProperty(entity, readItem);
    }

    /// <summary>
    /// Writes the value through the parameter of the first candidate ID that the entity lists, with
    /// non-aggregate IDs ignored, and that is in state Enable. It returns false if no candidate
    /// qualifies.
    /// </summary>
    private bool UpdateGeneralProperty(Entity entity, PropertyReadItem readItem) {
      GetPropertyIDsArg args = new GetPropertyIDsArg();
      args.IgnoreNonAggregate = true;
      System.Collections.Specialized.StringCollection propertyIds = entity.GetPropertyIDs(args);
      foreach (string id in Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem))
      {
        if (propertyIds.Contains(id) && entity.GetPropertyState(id) == DbEntity.PropertyState.Enable)
        {
          PropertyInfo info = Application.PropertyInfos.GetInfo(id);
          entity.SetParameter(info.ParameterName, readItem.ReadValue);
          GC.KeepAlive((object) this);
          return true;
        }
      }
      GC.KeepAlive((object) this);
      return false;
    }

    /// <summary>
    /// Converts an article mark or a construct division name into its ID and writes it to the
    /// matching read parameter. It returns what SetParameter reports; an unresolved name or another
    /// ID fails.
    /// </summary>
    private bool UpdateArticleMarkConstructDivision(Entity entity, PropertyReadItem readItem, PropertyImport.UpdateEntityArgs arg) {
      System.Collections.Specialized.StringCollection ids = Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem);
      if (ids.Contains("ElWire.ArticleMarkInfoID")) {
        uint result = uint.MaxValue;
        if (this.TryGetArticleMarkID((DbEntity) entity, readItem.ReadValue, ref result))
        {
          string propertyItem = "ArticleMarkInfoIDForRead";
          bool isSet = entity.SetParameter(propertyItem, result.ToString());
          GC.KeepAlive((object) this);
          return isSet;
        }
      }
      else if (ids.Contains("ElWire.ConstructDivisionID")) {
        uint result = uint.MaxValue;
        if (this.TryGetConstructionID(readItem.ReadValue, ref result))
        {
          string propertyItem = "ConstructDivisionIDForRead";
          bool isSet = entity.SetParameter(propertyItem, result.ToString());
          GC.KeepAlive((object) this);
          return isSet;
        }
      }
      GC.KeepAlive((object) this);
      return false;
    }

    /// <summary>
    /// For load-capacity items, the helper may change both the property ID and the value; the
    /// item's name is then replaced by the resolved property's name. The general update runs
    /// whether or not the replacement happened.
    /// </summary>
    private bool UpdateElAppliancesProperty(Entity entity, PropertyReadItem readItem) {
      string str1 = (string) null;
      string str2 = (string) null;
      System.Collections.Specialized.StringCollection stringCollection = new System.Collections.Specialized.StringCollection();
      foreach (string id in Application.PropertyInfos.GetIDs(readItem.PropertyCategory, readItem.PropertyItem)) {
        if (id.StartsWith("ElAppliances.ElLoadCapacity"))
          stringCollection.Add(id);
      }
      if (stringCollection.Count > 0) {
        str1 = stringCollection[0];
        str2 = readItem.ReadValue;
        if (this.TryReplaceElLoadCapacity((DbEntity) entity, ref str1, ref str2)) {
          PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo(str1);
          if (propertyInfo != null)
          {
            PropertyReadItem propertyReadItem = new PropertyReadItem();
            propertyReadItem.Copy(readItem);
            propertyReadItem.PropertyItem = propertyInfo.Name;
            propertyReadItem.ReadValue = str2;
            readItem = propertyReadItem;
          }
        }
      }
      GC.KeepAlive((object) this);
      return this.UpdateGeneralProperty(entity, readItem);
    }

    /// <summary>
    /// True only for diffusers that are register or linear types, the two kinds
    /// UpdateDiffuserPartsInfo can handle.
    /// </summary>
    private bool IsAvailableDiffuserInPartsInfo(FacilityEntity fEntity) {
      Diffuser diffuser = fEntity as Diffuser;
      if (diffuser == null)
        return false;
      int available;
      if (!diffuser.IsRegister2() && !diffuser.IsLinear2())
        available = 0;
      else
        available = 1;
      GC.KeepAlive((object) this);
      return available != 0;
    }

    /// <summary>
    /// Sets the stem code from the first candidate name found in stemCodeDict, skipping repeated
    /// names. A code the stem table rejects is stored as an empty string. When no candidate has an
    /// entry, str1 stays null and the entity's code is left as it was.
    /// </summary>
    private void SetPropertyStemInfoCode(FacilityEntity fEntity, string propertyItem, string[] checkPropertyItems) {
      string str1 = (string) null;
      if (this.stemCodeDict != null) {
        List<string> stringList = new List<string>();
        foreach (string str2 in checkPropertyItems) {
          if (!stringList.Contains(str2))
            stringList.Add(str2);
        }
        foreach (string current in stringList) {
          if (this.stemCodeDict.ContainsKey(current))
          {
            str1 = this.stemCodeDict[current];
            if (!Application.StemTable.IsValidFullItemID(str1))
              str1 = "";
            break;
          }
        }
      }
      if (str1 != null)
        fEntity.SetPropertyStemInfoCode(propertyItem, str1);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Refuses to start when EnableAddin is false; otherwise clears the selection.
    /// </summary>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
      if (!this.EnableAddin())
        return false;
      selectEntity.Clear();
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Each path ends with CommandEnd, including cancel, rejected file and cancelled dialog.
    /// </summary>
    public override void OnStart() {
      string fileName = this.GetFileName();
      if (string.IsNullOrEmpty(fileName))
      {
        this.CommandEnd();
      }
      else
      {
        // A file with this extension, in any case, is handed to another command, with its path
        // after the '|' separator.
        if (fileName.ToLower().EndsWith(".rebrolinkfromdordenojson")) {
          string cmd = "Cmd.Drawing.DordeNoImportJSON|";
          Application.MainForm.OnCommand(cmd + fileName);
          this.CommandEnd();
        }
        else {
          List<List<string>> csvDoc = new List<List<string>>();
          if (!this.TryGetCSVDoc(fileName, ref csvDoc)) {
            Application.MessageBox.ShowError("読み込み可能な情報が存在しません。", this.GetTitle());
            this.CommandEnd();
          }
          else {
            // The dialog gets the header row, csvDoc[0], to choose key and read columns from.
            PropertyImportDialog propertyImportDialog = new PropertyImportDialog(csvDoc[0], this.GetType(), this.GetCustomPropertyNamesDic(), this.ID)
            {
              Document = this.Document,
              ZoneCategories = this.GetCategoryNamesWithExternal(),
              CustomPropertySettings = this.CustomPropertySettings,
              EntityTreeSettingNames = this.EntityTreePanel.Settings.GetSettingNames(),
              LoadedExternalPropertyNames = ((Document) this.Document).GetLoadedExternalCustomPropertyNames()
            };
            if (Application.ModalDialog.Show(propertyImportDialog, this.GetDialogKey()) != DialogResult.OK) {
              this.CommandEnd();
            }
            else {
              this.UpdateEntities(csvDoc, propertyImportDialog.GetReadInfos(), propertyImportDialog.GetDisableTargetEntities());
              this.CommandEnd();
            }
          }
        }
      }
    }

    public override void OnEnd() {
    }

    /// <summary>
    /// Derived commands can return false to block the command in OnInitialize.
    /// </summary>
    protected virtual bool EnableAddin() {
      return true;
    }

    /// <summary>
    /// Used as the caption of every message box and the progress bar.
    /// </summary>
    protected virtual string GetTitle() {
      return "プロパティの読み込み";
    }

    /// <summary>
    /// Settings key under which the last folder is stored.
    /// </summary>
    protected virtual string GetLoadDir() {
      return "Cmd.Drawing.PropertyImport.Directory";
    }

    protected virtual string GetFilter() {
      return "CSV（カンマ区切り）(*.csv)|*.csv";
    }

    /// <summary>
    /// Within this class, this.GetType() resolves to this method rather than object.GetType, which
    /// is how the dialog gets its import type.
    /// </summary>
    protected virtual PropertyImportDialog.ImportTypes GetType() {
      return PropertyImportDialog.ImportTypes.Normal;
    }

    protected virtual string GetDialogKey() {
      return "Cmd.Drawing.PropertyImport.PropertyImportDialog.Size";
    }

    /// <summary>
    /// Returning false makes TryGetCSVDoc reject the file before duplicates are checked.
    /// </summary>
    protected virtual bool CheckFile(List<string> header) {
      return true;
    }

    /// <summary>
    /// Maps the column of each key read info to that info. It returns null as soon as one key
    /// column is missing from the header. If two keys name the same column, the later one replaces
    /// the earlier.
    /// </summary>
    protected virtual Dictionary<int, PropertyImportReadInfo> GetColumnIndexesFromCSV(PropertyImportReadInfos readInfos, List<List<string>> csvDoc) {
      Dictionary<int, PropertyImportReadInfo> dictionary = new Dictionary<int, PropertyImportReadInfo>();
      for (int index1 = 0; index1 < readInfos.Count; ++index1) {
        if (readInfos[index1].IsKey) {
          int index2 = this.GetColumnIndexFromCSV(readInfos[index1].ReadItem, csvDoc);
          if (index2 < 0)
            return (Dictionary<int, PropertyImportReadInfo>) null;
          dictionary[index2] = readInfos[index1];
        }
      }
      GC.KeepAlive((object) this);
      return dictionary;
    }

    /// <summary>
    /// The default lists each failed entity's ID. The success set and the keys are passed for
    /// overrides.
    /// </summary>
    protected virtual void ShowErrorMessage(PropertyImport.EntityIDInfoSet updateEntityIDList, PropertyImport.EntityIDInfoSet failedUpdateIDList, ICollection<PropertyKeyInfo> propertyKeys) {
      foreach (PropertyImport.EntityIDInfo entityIdInfo in failedUpdateIDList)
        Application.Message.Error(string.Format("「{0}」の要素IDの要素は一部もしくはすべてのプロパティ情報が更新できませんでした。", (object) entityIdInfo.ID));
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Settings and collectors shared by every UpdateEntity call within one UpdateEntities run.
    /// </summary>
    private class UpdateEntityArgs {
      public ValleLia.Entities.Drawing.CustomPropertySettings CustomPropertyEntity;
      public ValleLia.Tools.CustomPropertySettings CustomPropertySettings;
      public List<string> SystemPropertyKeyList;
      public Dictionary<int, List<VolumeInputInfo>> UpdateVolumeInputEntDic;
      public ValueList ElCircuitTypeList;
    }

    protected class GetReadItemsArg {
      public Dictionary<PropertyKeyInfo, List<PropertyReadItem>> PropertyReadItem;
      public Dictionary<CategoryPropertyPair, StringCollection> CandidateIDsDict;
    }

    /// <summary>
    /// Tuple equality compares ID and GUID, which is how the hash sets avoid listing an entity
    /// twice.
    /// </summary>
    protected class EntityIDInfo : Tuple<uint, string> {
      public EntityIDInfo(Entity entity) : base(entity.ID, entity.GUIDForProperty) {
      }

      public uint ID {
        get {
          return this.Item1;
        }
      }

      public string GUID {
        get {
          return this.Item2;
        }
      }
    }

    protected class EntityIDInfoSet : HashSet<PropertyImport.EntityIDInfo> {
      /// <summary>
      /// Scans the whole set, since the hash covers ID and GUID together, not the GUID alone.
      /// </summary>
      public bool ContainsGUID(string guid) {
        foreach (PropertyImport.EntityIDInfo entityIdInfo in this) {
          if (entityIdInfo.GUID == guid)
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// NoOp means nothing to write, Ok means written or queued, and Ng means the item could not be
    /// applied.
    /// </summary>
    private enum UpdateEntityResult {
      NoOp,
      Ok,
      Ng,
    }
  }
}
