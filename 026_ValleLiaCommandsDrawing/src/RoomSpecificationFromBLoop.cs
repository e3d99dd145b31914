/*
 * Imports an exported, password-protected archive into the current drawing document. Pressing the
 * panel's start button runs the parameterless CreateRoomSpecification, which picks the file,
 * unzips it, deserializes its JSON into the nested DataContract classes and asks which data types
 * to import. Three loaders turn every room into a list of title/value rows keyed by floor name and
 * room name. These lists are either copied into room-specification settings under drawing rooms
 * chosen in a mapping dialog, or stored as a reference to the source file. Room outlines become
 * zones or extruded solids, design outdoor conditions become document custom properties, and
 * FlushUpdateEntities commits the changes before the room-specification panel is rebuilt.
 */
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Entities.General.Zone;
namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Command class. The entity and setting accessors it calls without qualification, such as
    /// GetRoomSpecificationEntity, FloorHeightSetting, CreateEntity and GetLayerID, are members of
    /// RoomSpecificationCommon or its bases. Apart from the panel, the command keeps no state of
    /// its own; everything it changes lives in document entities that it reads, edits and writes
    /// back.
    /// </summary>
    public class RoomSpecificationFromBLoop : RoomSpecificationCommon
    {
    /// <summary>
    /// Created in OnInitialize. Its StartButtonClicked event is the only trigger for the import, so
    /// the command does nothing until the user presses the button.
    /// </summary>
    private RoomSpecificationFromBLoopPanel panel;

    public RoomSpecificationFromBLoop()
        {
        }

        /// <summary>
        /// Refuses to start when the add-in flag in the application info is off: it shows an error
        /// and returns false. Otherwise it builds the panel, hooks the start handler, registers the
        /// panel and returns true so the command goes on to OnStart.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (!ValleLia.Application.Info.BLoopAddin)
            {
                ValleLia.Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }
            panel = new RoomSpecificationFromBLoopPanel();
            panel.StartButtonClicked += StartButtonClicked;
            AddPanel(panel);
            return true;
        }

        public override void OnStart()
        {
            // Only sets the prompt shown to the user; all real work waits for the panel's start
            // button.
            OperationMessage = "[開始する]ボタンを押します。";
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Ends the command only when the import reports success. A cancelled dialog or a rejected
        /// file returns false and leaves the command running, so the user can press the button
        /// again and pick another file.
        /// </summary>
        private void StartButtonClicked(object sender, EventArgs e)
        {
            if (CreateRoomSpecification())
            {
                CommandEnd();
            }
        }

    /// <summary>
    /// Copies one data set into the drawing's room specification. The column layout comes from the
    /// first room's row list: formula rows become formula items and value rows become text items.
    /// Each room's values are then stored under the drawing floor and room it was mapped to. With
    /// isOverWrite, an existing setting with the same classification is replaced in place. Without
    /// it, a clashing name gets a unique variant and a new setting is appended. Always returns
    /// true.
    /// </summary>
    private bool CreateRoomSpecification(string classification, Dictionary<FloorAndRoomKeyPair, List<LoadedData>> loadedRoomDataDict, Dictionary<FloorAndRoomKeyPair, FloorAndRoomKeyPair> keyPairMapDict, bool isOverWrite)
    {
      var settingIndex = 0;
      var roomSpecificationEntity = GetRoomSpecificationEntity();
      var roomSpecificationSettings = roomSpecificationEntity.GetRoomSpecificationSettings();
      var roomSpecificationData = roomSpecificationEntity.GetRoomSpecificationData();
      var roomSpecificationSetting = new ValleLia.Tools.RoomSpecificationSetting();
      roomSpecificationSetting.Classification = classification;
      roomSpecificationSetting.AddKeyItems();

      // A non-negative index means a setting with this classification already exists. The index is
      // kept for the overwrite branch further down.
      settingIndex = roomSpecificationSettings.IndexOf(roomSpecificationSetting.Classification);
      // Without overwrite, the new setting gets a unique name derived from the requested one and
      // checked against every existing classification, so the old and the new data sets both
      // survive. settingIndex stays non-negative, but the later branch still appends because
      // isOverWrite is false.
      if (settingIndex >= 0 && !isOverWrite)
      {
        var stringCollection = new ValleLia.Tools.StringCollection();
        stringCollection.AddRange(roomSpecificationSettings.GetAllClassifications());
        roomSpecificationSetting.Classification = StringConvert.GetUniqueName(classification, stringCollection);
      }
      // Each loader adds the same titles in the same order for every room, so the first room's
      // list can serve as the column layout for the whole set.
      foreach (var loadedData in loadedRoomDataDict.Values.FirstOrDefault())
      {
        // A formula row keeps its formula text as the item value. The formula refers to other
        // items of the same room by title, so it is evaluated per room instead of being stored as
        // room data.
        if (loadedData.IsFormula)
        {
          var roomSpecificationFormulaItem = new ValleLia.Tools.RoomSpecificationFormulaItem();
          roomSpecificationFormulaItem.Title = loadedData.Title;
          roomSpecificationFormulaItem.Value = loadedData.Value;
          roomSpecificationSetting.AddRoomItem(roomSpecificationFormulaItem);
        }
        else
        {
          // A value row contributes only its title here. The per-room values are written into the
          // property data in the next loop.
          roomSpecificationSetting.AddRoomItem(new RoomSpecificationRoomTextItem(loadedData.Title));
        }
      }
      var propertyData = new ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties();
      var list = new List<FloorAndRoomKeyPair>();
      foreach (var key in loadedRoomDataDict.Keys)
      {
        // Rooms that the user left unmapped, or mapped to a pair whose IsValid reports false, get
        // no property data and no entry in the key list.
        if (keyPairMapDict.ContainsKey(key) && keyPairMapDict[key].IsValid())
        {
          var propertyData2 = new ValleLia.Tools.RoomSpecificationData.PropertyData();
          foreach (var loadedData2 in loadedRoomDataDict[key])
          {
            // Formula rows are skipped here because their content lives in the setting's formula
            // item, not in each room's data.
            if (!loadedData2.IsFormula)
            {
              propertyData2[loadedData2.Title] = loadedData2.Value;
            }
          }
          // Values are stored under the drawing's floor and room, not under the source file's
          // names. The same target pair is recorded in the key list that is kept parallel to the
          // settings.
          var floorAndRoomKeyPair = keyPairMapDict[key];
          list.Add(floorAndRoomKeyPair);
          // If two source rooms were mapped to the same target, both calls address the same pair
          // and the key list receives that pair twice.
          propertyData.SetPropertyData(floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Room, propertyData2);
        }
      }
      // The settings list, data map, key list and parts-code list are parallel and indexed by
      // position. Overwriting keeps index settingIndex, while adding appends to all four together so they
      // stay aligned.
      if (settingIndex >= 0 && isOverWrite)
      {
        roomSpecificationSettings[settingIndex] = roomSpecificationSetting;
        roomSpecificationData.Remove(roomSpecificationSetting.Classification);
        roomSpecificationData.Add(roomSpecificationSetting.Classification, propertyData);
        roomSpecificationEntity.SetFloorAndRoomKeyList(settingIndex, list);
        // A fresh, empty parts-code lookup takes the place of the old one at this index, so codes
        // tied to the replaced setting are not carried over.
        roomSpecificationEntity.SetPartsCodes(settingIndex, new ValleLia.Tools.Lookup<FloorAndRoomKeyPair, string>());
      }
      else
      {
        roomSpecificationSettings.Add(roomSpecificationSetting);
        roomSpecificationData.Add(roomSpecificationSetting.Classification, propertyData);
        roomSpecificationEntity.AddFloorAndRoomKeyList(list);
        roomSpecificationEntity.AddPartsCodes(new ValleLia.Tools.Lookup<FloorAndRoomKeyPair, string>());
      }
      roomSpecificationEntity.SetRoomSpecificationSettings(roomSpecificationSettings);
      roomSpecificationEntity.SetRoomSpecificationData(roomSpecificationData);
      // No failure path exists after the opening steps; reaching this point always reports
      // success.
      return true;
    }

    /// <summary>
    /// Builds property data for every room key in the dictionary and leaves out formula rows. Keys
    /// stay the source file's own floor and room names. Both the reference path and the public file
    /// loader use it, and neither of them remaps rooms.
    /// </summary>
    private static ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties GetRoomSpecificationPropertiesFromBLoop(Dictionary<FloorAndRoomKeyPair, List<LoadedData>> loadedRoomDataDict)
    {
      var roomSpecificationProperties = new ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties();
      foreach (var key in loadedRoomDataDict.Keys)
      {
        var propertyData = new ValleLia.Tools.RoomSpecificationData.PropertyData();
        foreach (var loadedData in loadedRoomDataDict[key])
        {
          if (!loadedData.IsFormula)
          {
            propertyData[loadedData.Title] = loadedData.Value;
          }
        }
        // Unlike the mapped copy path, the key here is the pair read from the file itself.
        roomSpecificationProperties.SetPropertyData(key.Floor, key.Room, propertyData);
      }
      return roomSpecificationProperties;
    }

    /// <summary>
    /// Public entry that reads the archive and returns, for each room, the values of all three room
    /// data sets merged together, without any dialog and without changing the drawing. A null file
    /// result or an empty floor table gives an empty result. Exceptions from unzipping or
    /// deserializing are not caught here and reach the caller.
    /// </summary>
    public static ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties GetRoomSpecificationPropertiesFromBLoop(string filePath)
    {
      var roomSpecificationProperties = new ValleLia.Tools.RoomSpecificationData.RoomSpecificationProperties();
      var fileData = LoadFile(filePath);
      if (fileData == null)
      {
        return roomSpecificationProperties;
      }
      // With no floors, every loader would skip every room, so the method returns the empty result
      // straight away.
      var floorIdDict = GetFloorIdDict(fileData);
      if (floorIdDict.Count == 0)
      {
        return roomSpecificationProperties;
      }
      var dictionary = LoadRoomSpecificationData(fileData, floorIdDict);
      var dictionary2 = LoadAirConditionSpecificationData(fileData, floorIdDict);
      var dictionary3 = LoadAirConditionLoadCalculationResultsData(fileData, floorIdDict);
      // All three loaders walk the same rooms with the same floor filter, so every key from the
      // first dictionary is also present in the other two. The merge appends the air-conditioning
      // rows and then the load-calculation rows to the room's list, giving one combined list per
      // room. Formula rows in that list are dropped later by the property builder.
      foreach (var key in dictionary.Keys)
      {
        if (dictionary2.ContainsKey(key))
        {
          dictionary[key].AddRange(dictionary2[key]);
        }
        else
        {
          dictionary[key] = dictionary2[key];
        }
        if (dictionary3.ContainsKey(key))
        {
          dictionary[key].AddRange(dictionary3[key]);
        }
        else
        {
          dictionary[key] = dictionary3[key];
        }
      }
      return GetRoomSpecificationPropertiesFromBLoop(dictionary);
    }

    /// <summary>
    /// Runs the whole import for one button press. Returns false when the user cancels the file,
    /// type or mapping dialog, when the file cannot be read, when its format version is below 2, or
    /// when no room or mapping qualifies. Otherwise it handles each selected data set, then room
    /// outlines and outdoor conditions, flushes the entities, refreshes the panel and returns true.
    /// </summary>
    private bool CreateRoomSpecification()
    {
      var text = SelectOpenFile();
      if (string.IsNullOrEmpty(text))
      {
        return false;
      }
      RoomSpecificationFromBLoop.FileData fileData = null;
      try
      {
        fileData = LoadFile(text);
      }
      catch (Exception ex)
      {
        ValleLia.Application.MessageBox.ShowError(ex.Message, Name);
      }
      if (fileData == null)
      {
        return false;
      }
      // For example, a file with format_version 1 is rejected here before any dialog opens. So is
      // a file without that member, because the member then reads as 0.
      if (fileData.FormatVersion < 2)
      {
        ValleLia.Application.MessageBox.ShowError("未対応のバージョンのため、読み込むことができません。", Name);
        return false;
      }
      var roomSpecificationFromBLoopDataTypeSelectDialog = new RoomSpecificationFromBLoopDataTypeSelectDialog();
      // UpdateParameters runs only after OK; a cancel returns before it is called.
      roomSpecificationFromBLoopDataTypeSelectDialog.AcquireParameters();
      if (roomSpecificationFromBLoopDataTypeSelectDialog.ShowDialog() != DialogResult.OK)
      {
        return false;
      }
      roomSpecificationFromBLoopDataTypeSelectDialog.UpdateParameters();
      // All four data sets are loaded up front, whatever the user selected, so the later steps can
      // take any of them without reading the file again.
      var floorIdDict = GetFloorIdDict(fileData);
      var dictionary = LoadRoomSpecificationData(fileData, floorIdDict);
      var dictionary2 = LoadAirConditionSpecificationData(fileData, floorIdDict);
      var dictionary3 = LoadAirConditionLoadCalculationResultsData(fileData, floorIdDict);
      var list = LoadDesignOutdoorConditionData(fileData);
      // The three room data sets share one mapping step. The outline and outdoor-condition imports
      // further down run whether or not any of these three was chosen.
      if (roomSpecificationFromBLoopDataTypeSelectDialog.RoomSpecification || roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionSpecification || roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionLoadCalculationResults)
      {
        // IsLoad chooses between two modes. One copies values into the drawing under mapped rooms.
        // The other stores a reference to the source file, keyed by the file's own floor and room
        // names.
        if (roomSpecificationFromBLoopDataTypeSelectDialog.IsLoad)
        {
          // Builds the source side of the mapping from the rooms whose floor is known. An empty
          // list means the file has no mappable rooms, and the import stops.
          var floorAndRoomListFromBLoop = GetFloorAndRoomListFromBLoop(fileData, floorIdDict);
          if (floorAndRoomListFromBLoop.Count == 0)
          {
            return false;
          }
          // The list is ordered by a sorter built from the drawing's floor height setting and room
          // categories before it reaches the mapping dialog.
          floorAndRoomListFromBLoop.Sort(new FloorAndRoomKeyPairSorter(FloorHeightSetting, ZoneSettingWithExternal.GetRoomCategory()));
          // The dialog receives the drawing's own floor/room pairs as targets and the file's pairs
          // as sources. Its map, from each source pair to the chosen target, decides where each
          // room's values land.
          var roomSpecificationFromBLoopFloorAndRoomMappingDialog = new RoomSpecificationFromBLoopFloorAndRoomMappingDialog(GetFloorAndRoomKeyPairListFromDrawing());
          roomSpecificationFromBLoopFloorAndRoomMappingDialog.Initialize(floorAndRoomListFromBLoop);
          if (roomSpecificationFromBLoopFloorAndRoomMappingDialog.ShowDialog() != DialogResult.OK)
          {
            return false;
          }
          var keyPairMapDict = roomSpecificationFromBLoopFloorAndRoomMappingDialog.GetKeyPairMapDict();
          // An empty map means nothing was mapped, so no setting is created for any data set.
          if (keyPairMapDict.Count == 0)
          {
            return false;
          }
          // Each chosen data set becomes its own setting with a fixed classification. All three
          // use the same room map and the same overwrite choice.
          if (roomSpecificationFromBLoopDataTypeSelectDialog.RoomSpecification)
          {
            var classification = "部屋諸元(B-LOOP)";
            CreateRoomSpecification(classification, dictionary, keyPairMapDict, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite);
          }
          if (roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionSpecification)
          {
            var classification2 = "空調諸元(B-LOOP)";
            CreateRoomSpecification(classification2, dictionary2, keyPairMapDict, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite);
          }
          if (roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionLoadCalculationResults)
          {
            var classification3 = "空調負荷計算結果(B-LOOP)";
            CreateRoomSpecification(classification3, dictionary3, keyPairMapDict, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite);
          }
        }
        else
        {
          if (roomSpecificationFromBLoopDataTypeSelectDialog.RoomSpecification)
          {
            var classification4 = "部屋諸元(B-LOOP)";
            // The reference path also records the chosen file's path on the setting, made relative
            // to the document when possible.
            ReferenceRoomSpecification(classification4, dictionary, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite, Document, text);
          }
          if (roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionSpecification)
          {
            var classification5 = "空調諸元(B-LOOP)";
            ReferenceRoomSpecification(classification5, dictionary2, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite, Document, text);
          }
          if (roomSpecificationFromBLoopDataTypeSelectDialog.AirConditionLoadCalculationResults)
          {
            var classification6 = "空調負荷計算結果(B-LOOP)";
            ReferenceRoomSpecification(classification6, dictionary3, roomSpecificationFromBLoopDataTypeSelectDialog.IsOverWrite, Document, text);
          }
        }
      }
      // Room outlines are created after the specifications. IsLoadToRoom picks zones over extruded
      // solids, and the layer name and the name-suffix choice come from the same dialog.
      if (roomSpecificationFromBLoopDataTypeSelectDialog.LoadRoom)
      {
        LoadRoom(roomSpecificationFromBLoopDataTypeSelectDialog.IsLoadToRoom, fileData, floorIdDict, roomSpecificationFromBLoopDataTypeSelectDialog.LayerName, roomSpecificationFromBLoopDataTypeSelectDialog.AddBLoopSuffix);
      }
      if (roomSpecificationFromBLoopDataTypeSelectDialog.DesignOutdoorCondition)
      {
        // When the file has no outdoor conditions the list is empty, but the call still goes ahead
        // and stores empty collections.
        CreateDesignOutdoorCondition(list);
      }
      // Pending entity updates are flushed after all edits and before the panel is rebuilt from
      // the document's classifications.
      FlushUpdateEntities();
      // The panel opens on the last setting in the list. After an append that is the newest
      // setting; after an overwrite it can be a different, older one. An empty list gives -1.
      var lastIndex = GetRoomSpecificationEntity().GetRoomSpecificationSettings().Count - 1;
      ((ValleLia.Drawing.Document)Document).RoomSpecificationPanel.Initialize(Document.GetAllRoomSpecificationClassificationsWithExternal(), lastIndex);
      return true;
    }
    /// <summary>
    /// Returns the chosen path, or an empty string on cancel, which the caller treats as a stop.
    /// The folder is stored in the application parameters under a fixed key, so the next dialog
    /// opens where the last file was found.
    /// </summary>
    private string SelectOpenFile()
    {
      var parameterKey = "RoomSpecificationFromBLoop.Folder";
      var directory = ValleLia.Application.Parameters.GetDirectory(parameterKey);
      var openFileDialog = new OpenFileDialog();
      // Only the archive extension written by the exporting side is offered in the filter.
      openFileDialog.Filter = "諸元データ" + "(*.RebroLinkFromBLoop)|*.RebroLinkFromBLoop";
      openFileDialog.InitialDirectory = directory;
      openFileDialog.RestoreDirectory = true;
      if (ValleLia.Application.ModalDialog.Show(openFileDialog) != DialogResult.OK)
      {
        return string.Empty;
      }
      var result = openFileDialog.FileName;
      var parameterKey2 = "RoomSpecificationFromBLoop.Folder";
      // The folder is written only after OK, so a cancel keeps the previously remembered folder.
      ValleLia.Application.Parameters.Dictionary[parameterKey2] = Path.GetDirectoryName(result);
      return result;
    }
        /// <summary>
        /// Unzips the archive into a fresh temporary folder using the fixed password argument,
        /// reads the JSON document inside it and deserializes that into FileData. The finally block
        /// disposes the stream and deletes the folder on success and on failure alike. Exceptions
        /// themselves propagate to the caller.
        /// </summary>
        private static FileData LoadFile(string filePath)
        {
            // A new folder for each call keeps the files extracted by separate imports apart.
            var temp = ValleLia.Application.Temporary.CreateFolder();
            FileStream fileStream = null;
            FileData result = null;
            try
            {
                ValleLia.Application.Zip.Decompress(filePath, temp, "<ZIP_PASSWORD>", null);
                // The JSON must sit at the archive root under this exact name. If it is missing,
                // FileMode.Open makes the constructor throw FileNotFoundException, which still
                // passes through the finally block.
                fileStream = new FileStream(Path.Combine(temp, "Appliance.json"), FileMode.Open);
                var dataContractJsonSerializerSettings = new System.Runtime.Serialization.Json.DataContractJsonSerializerSettings();
                // With the simple dictionary format, a JSON object such as {"1":"A"} reads into a
                // Dictionary<string,string> entry with key "1" and value "A". The ConstantsMap
                // tables depend on this.
                dataContractJsonSerializerSettings.UseSimpleDictionaryFormat = true;
                var dataContractJsonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(
                    typeof(FileData), dataContractJsonSerializerSettings);
                // ReadObject fills FileData through the DataMember names. JSON keys that match no
                // member are ignored, and members missing from the JSON keep their default values.
                result = (FileData)dataContractJsonSerializer.ReadObject(fileStream);
            }
            finally
            {
                fileStream?.Dispose();
                ValleLia.Application.Temporary.DeleteFolder(temp);
            }
            return result;
        }

        /// <summary>
        /// Maps each floor ID to its floor record, so rooms, which carry only a floor ID, can be
        /// resolved to a floor name. Two floors with the same ID make Dictionary.Add throw
        /// ArgumentException, which aborts the import.
        /// </summary>
        private static Dictionary<int, FloorData> GetFloorIdDict(FileData fileData)
        {
            var dictionary = new Dictionary<int, FloorData>(fileData.Rooms.Length);
            var floors = fileData.Floors;
            for (var i = 0; i < floors.Length; i++)
            {
                var floorData = floors[i];
                dictionary.Add(floorData.ID, floorData);
            }
            return dictionary;
        }

        /// <summary>
        /// A room whose floor is missing is skipped, as the loaders also do.
        /// </summary>
        private List<FloorAndRoomKeyPair> GetFloorAndRoomListFromBLoop(FileData fileData, Dictionary<int, FloorData> floors)
        {
            var list = new List<FloorAndRoomKeyPair>();
            var rooms = fileData.Rooms;
            for (var i = 0; i < rooms.Length; i++)
            {
                var roomData = rooms[i];
                if (floors.ContainsKey(roomData.FloorID))
                {
                    // Repeated floor/room names are kept here as separate entries, whereas the
                    // loaders' dictionaries keep only the last room for a repeated pair.
                    list.Add(new FloorAndRoomKeyPair(floors[roomData.FloorID].Name, roomData.Name));
                }
            }
            return list;
        }

    /// <summary>
    /// Builds the room data set: a fixed sequence of value rows for each room on a known floor,
    /// keyed by floor name and room name. Coded fields are turned into text through the matching
    /// ConstantsMap table. A missing map, a missing table or an unknown code yields an empty string
    /// instead of a failure.
    /// </summary>
    private static Dictionary<FloorAndRoomKeyPair, List<LoadedData>> LoadRoomSpecificationData(FileData fileData, Dictionary<int, FloorData> floors)
    {
      string text;
      var result = new Dictionary<FloorAndRoomKeyPair, List<LoadedData>>();
      var rooms = fileData.Rooms;
      int i;
      bool hasConstantsMap;
      string value;
      for (i = 0; i < rooms.Length; i = i + 1)
      {
        var roomData = rooms[i];
        if (floors.ContainsKey(roomData.FloorID))
        {
          var item = new FloorAndRoomKeyPair(floors[roomData.FloorID].Name, roomData.Name);
          var list = new List<LoadedData>();
          hasConstantsMap = fileData.ConstantsMap != null;
          value = string.Empty;
          // The integer code is looked up by its decimal text, so code 3 finds the entry under key
          // "3". The null checks on the map and on each table let files without constants still be
          // imported.
          if (hasConstantsMap && fileData.ConstantsMap.OriginalModel != null && fileData.ConstantsMap.OriginalModel.ContainsKey(roomData.OriginalModel.ToString()))
          {
            value = fileData.ConstantsMap.OriginalModel[roomData.OriginalModel.ToString()];
          }
          // The order in which rows are added here fixes the column order of the room setting,
          // because the first room's list becomes the layout.
          list.Add(new LoadedData(false, "連携元参照領域", value));
          var roomNumberTitle = "番号";
          list.Add(new LoadedData(false, roomNumberTitle, roomData.RoomNumber));
          text = string.Empty;
          if (hasConstantsMap && fileData.ConstantsMap.UseRoomTypeId != null && fileData.ConstantsMap.UseRoomTypeId.ContainsKey(roomData.UseRoomTypeID.ToString()))
          {
            text = fileData.ConstantsMap.UseRoomTypeId[roomData.UseRoomTypeID.ToString()];
          }
          list.Add(new LoadedData(false, "室用途居室区分", text));
          // Numbers are turned into text with the current culture, so the decimal separator
          // follows the machine's settings. Where the separator is a period, 2.5 becomes "2.5".
          var doubleValue = roomData.CeilingHeight;
          var ceilingHeightTitle = "天井高[mm]";
          list.Add(new LoadedData(false, ceilingHeightTitle, doubleValue.ToString()));
          doubleValue = roomData.SlabToFloorHeight;
          var slabToFloorHeightTitle = "床高[mm]";
          list.Add(new LoadedData(false, slabToFloorHeightTitle, doubleValue.ToString()));
          doubleValue = roomData.Area;
          var areaTitle = "床面積[㎡]";
          list.Add(new LoadedData(false, areaTitle, doubleValue.ToString()));
          doubleValue = roomData.Volume;
          var volumeTitle = "容積[㎥]";
          list.Add(new LoadedData(false, volumeTitle, doubleValue.ToString()));
          // The flag becomes one of two fixed texts. A missing member reads as false and gives the
          // second text.
          string airConditionText;
          if (roomData.IsAirCondition)
          {
            airConditionText = "空調";
          }
          else
          {
            airConditionText = "非空調(換気なし)";
          }
          list.Add(new LoadedData(false, "空調非空調", airConditionText));
          value = string.Empty;
          if (hasConstantsMap && fileData.ConstantsMap.AirType != null && fileData.ConstantsMap.AirType.ContainsKey(roomData.AirType.ToString()))
          {
            value = fileData.ConstantsMap.AirType[roomData.AirType.ToString()];
          }
          list.Add(new LoadedData(false, "空調負荷区分", value));
          // Because the list is assigned by key, a repeated floor/room pair keeps only the last
          // room's list.
          result[item] = list;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the air-conditioning condition set from each room's IndoorCondition: one row for each
    /// field plus one formula row. Nullable fields print as an empty string when absent, since
    /// Nullable.ToString returns an empty string for null. A room missing a field therefore still
    /// gets its row, and the column layout stays the same.
    /// </summary>
    private static Dictionary<FloorAndRoomKeyPair, List<LoadedData>> LoadAirConditionSpecificationData(FileData fileData, Dictionary<int, FloorData> floors)
    {
      string value;
      bool hasConstantsMap;
      var result = new Dictionary<FloorAndRoomKeyPair, List<LoadedData>>();
      var rooms = fileData.Rooms;
      int i;
      for (i = 0; i < rooms.Length; i = i + 1)
      {
        var roomData = rooms[i];
        if (floors.ContainsKey(roomData.FloorID))
        {
          var item = new FloorAndRoomKeyPair(floors[roomData.FloorID].Name, roomData.Name);
          var list = new List<LoadedData>();
          // value is cleared once per room and set only by the ventilation lookup at the end. An
          // unknown ventilation code therefore yields an empty row instead of the previous room's
          // text.
          hasConstantsMap = fileData.ConstantsMap != null;
          value = string.Empty;
          var doubleValue = roomData.IndoorCondition.SummerDb;
          var text = "夏期 乾球温度[℃]";
          list.Add(new LoadedData(false, text, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.SummerRh;
          var summerRhTitle = "夏期 相対湿度[%]";
          list.Add(new LoadedData(false, summerRhTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.WinterDb;
          var winterDbTitle = "冬期 乾球温度[℃]";
          list.Add(new LoadedData(false, winterDbTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.WinterRh;
          var winterRhTitle = "冬期 相対湿度[%]";
          list.Add(new LoadedData(false, winterRhTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.LightingLoadPerArea;
          var lightingLoadPerAreaTitle = "照明負荷[W/㎡]";
          list.Add(new LoadedData(false, lightingLoadPerAreaTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.LightingLoadPerRoom;
          var lightingLoadPerRoomTitle = "照明負荷[W/室]";
          list.Add(new LoadedData(false, lightingLoadPerRoomTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.HumanDensity;
          var humanDensityTitle = "人員密度[人/㎡]";
          list.Add(new LoadedData(false, humanDensityTitle, doubleValue.ToString()));
          var intValue = roomData.IndoorCondition.HumanCount;
          var humanCountTitle = "人員[人/室]";
          // Integer members print without decimals, for example 12 as "12"; double members print
          // with their decimals.
          list.Add(new LoadedData(false, humanCountTitle, intValue.ToString()));
          intValue = roomData.IndoorCondition.HumanLoadSh;
          var humanLoadShTitle = "人体負荷 顕熱SH[W/人]";
          list.Add(new LoadedData(false, humanLoadShTitle, intValue.ToString()));
          intValue = roomData.IndoorCondition.HumanLoadLh;
          var humanLoadLhTitle = "人体負荷 潜熱LH[W/人]";
          list.Add(new LoadedData(false, humanLoadLhTitle, intValue.ToString()));
          intValue = roomData.IndoorCondition.OtherInnerHeatOaPowerConsumptionPerArea;
          var otherInnerHeatOaPowerConsumptionPerAreaTitle = "事務OA機器 消費電力[W/㎡]";
          list.Add(new LoadedData(false, otherInnerHeatOaPowerConsumptionPerAreaTitle, intValue.ToString()));
          doubleValue = roomData.IndoorCondition.OtherInnerHeatOaLoadRate;
          var otherInnerHeatOaLoadRateTitle = "事務OA機器 負荷率[%]";
          list.Add(new LoadedData(false, otherInnerHeatOaLoadRateTitle, doubleValue.ToString()));
          intValue = roomData.IndoorCondition.OtherInnerHeatLargePowerConsumptionPerArea;
          var otherInnerHeatLargePowerConsumptionPerAreaTitle = "複写機大型機器 消費電力[W]";
          list.Add(new LoadedData(false, otherInnerHeatLargePowerConsumptionPerAreaTitle, intValue.ToString()));
          doubleValue = roomData.IndoorCondition.OtherInnerHeatLargeLoadRate;
          var otherInnerHeatLargeLoadRateTitle = "複写機大型機器 負荷率[%]";
          list.Add(new LoadedData(false, otherInnerHeatLargeLoadRateTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.OtherInnerHeatLoadSh;
          var otherInnerHeatLoadShTitle = "その他 顕熱[W]";
          list.Add(new LoadedData(false, otherInnerHeatLoadShTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.OtherInnerHeatLoadLh;
          var otherInnerHeatLoadLhTitle = "その他 潜熱[W]";
          list.Add(new LoadedData(false, otherInnerHeatLoadLhTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.OutdoorAirVolumePerPerson;
          var outdoorAirVolumePerPersonTitle = "外気負荷 外気量[㎥/人]";
          list.Add(new LoadedData(false, outdoorAirVolumePerPersonTitle, doubleValue.ToString()));
          // Formula row. Each {#Link#}...{#/Link#} span refers to another item of the same entity
          // by its title. The formula multiplies the per-person outdoor air volume by the room's
          // head count and rounds the product to zero decimals: 30 per person and 12 people give
          // Round(30*12,0) = 360. The titles inside repeat, character for character, the row
          // titles added above.
          var outdoorAirVolumePerRoomFormula = "Round({#Link#}:{#EntityID/#}:" + "外気負荷 外気量[㎥/人]" + "::{" + "外気負荷 外気量[㎥/人]" + "}{#/Link#}" + "*{#Link#}:{#EntityID/#}:" + "人員[人/室]" + "::{" + "人員[人/室]" + "}{#/Link#}" + ",0)";
          list.Add(new LoadedData(true, "外気負荷 外気量[㎥/室]", outdoorAirVolumePerRoomFormula));
          doubleValue = roomData.IndoorCondition.OutdoorSummerHeatExchangeRate;
          var outdoorSummerHeatExchangeRateTitle = "全熱交換効率 夏期[%]";
          list.Add(new LoadedData(false, outdoorSummerHeatExchangeRateTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.OutdoorWinterHeatExchangeRate;
          var outdoorWinterHeatExchangeRateTitle = "全熱交換効率 冬期[%]";
          list.Add(new LoadedData(false, outdoorWinterHeatExchangeRateTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.VentilationCount;
          var ventilationCountTitle = "換気回数[回/h]";
          list.Add(new LoadedData(false, ventilationCountTitle, doubleValue.ToString()));
          doubleValue = roomData.IndoorCondition.DesignAirVolume;
          var designAirVolumeTitle = "必要換気量[㎥/h]";
          list.Add(new LoadedData(false, designAirVolumeTitle, doubleValue.ToString()));
          if (hasConstantsMap && fileData.ConstantsMap.VentilationType != null && fileData.ConstantsMap.VentilationType.ContainsKey(roomData.IndoorCondition.VentilationType.ToString()))
          {
            value = fileData.ConstantsMap.VentilationType[roomData.IndoorCondition.VentilationType.ToString()];
          }
          list.Add(new LoadedData(false, "換気方法", value));
          result[item] = list;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the load-calculation result set from each room's MlitHeatLoad. One formula row comes
    /// first, followed by a value row for every Sh, Lh and Th member, indoor and outdoor, at each
    /// listed time and for heating. Absent values print as empty text, as in the other loaders.
    /// </summary>
    private static Dictionary<FloorAndRoomKeyPair, List<LoadedData>> LoadAirConditionLoadCalculationResultsData(FileData fileData, Dictionary<int, FloorData> floors)
    {
      var result = new Dictionary<FloorAndRoomKeyPair, List<LoadedData>>();
      var rooms = fileData.Rooms;
      int i;
      for (i = 0; i < rooms.Length; i = i + 1)
      {
        var roomData = rooms[i];
        if (floors.ContainsKey(roomData.FloorID))
        {
          var key = new FloorAndRoomKeyPair(floors[roomData.FloorID].Name, roomData.Name);
          var list = new List<LoadedData>();
          // Pieces of the link syntax. linkSeparator and linkEnd wrap the repeated title, addLink
          // starts a link preceded by a plus sign, and nextLink starts one preceded by a comma.
          // The formula therefore reads as sums separated by commas.
          var linkSeparator = "::{";
          var linkEnd = "}{#/Link#}";
          var addLink = "+{#Link#}:{#EntityID/#}:";
          var nextLink = ",{#Link#}:{#EntityID/#}:";
          var indoorAt09 = "夏期 室内全熱負荷TH 09時[W]";
          var outdoorAt09 = "夏期 外気全熱負荷 09時[W]";
          var indoorAt12 = "夏期 室内全熱負荷TH 12時[W]";
          var outdoorAt12 = "夏期 外気全熱負荷 12時[W]";
          var indoorAt14 = "夏期 室内全熱負荷TH 14時[W]";
          var outdoorAt14 = "夏期 外気全熱負荷 14時[W]";
          var indoorAt16 = "夏期 室内全熱負荷TH 16時[W]";
          var outdoorAt16 = "夏期 外気全熱負荷 16時[W]";
          var indoorWinter = "冬期 室内全熱負荷TH[W]";
          var outdoorWinter = "冬期 外気全熱負荷[W]";
          // The assembled formula is Round(MAX(MAX(in09+out09, in12+out12, in14+out14,
          // in16+out16), inWinter+outWinter), 0), where each term links to a Th row by title.
          // Summer sums of 5000, 6200, 6800 and 6500 with a winter sum of 4000 give 6800. The two
          // literals used in place of linkEnd add the closing brackets of the inner and the outer
          // MAX.
          var formula = "Round(MAX(MAX({#Link#}:{#EntityID/#}:" + indoorAt09 + linkSeparator + indoorAt09 + linkEnd
            + addLink + outdoorAt09 + linkSeparator + outdoorAt09 + linkEnd
            + nextLink + indoorAt12 + linkSeparator + indoorAt12 + linkEnd
            + addLink + outdoorAt12 + linkSeparator + outdoorAt12 + linkEnd
            + nextLink + indoorAt14 + linkSeparator + indoorAt14 + linkEnd
            + addLink + outdoorAt14 + linkSeparator + outdoorAt14 + linkEnd
            + nextLink + indoorAt16 + linkSeparator + indoorAt16 + linkEnd
            + addLink + outdoorAt16 + linkSeparator + outdoorAt16 + "}{#/Link#})"
            + nextLink + indoorWinter + linkSeparator + indoorWinter + linkEnd
            + addLink + outdoorWinter + linkSeparator + outdoorWinter + "}{#/Link#}),0)";
          // The rows this formula refers to are added after it. The formula reaches them by title,
          // not by position in the list.
          list.Add(new LoadedData(true, "外皮＋内部＋外気", formula));
          var doubleValue = roomData.MlitHeatLoad.IndoorCoolingShAt09;
          var indoorCoolingShAt09Title = "夏期 室内顕熱負荷SH 09時[W]";
          list.Add(new LoadedData(false, indoorCoolingShAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingShAt12;
          var indoorCoolingShAt12Title = "夏期 室内顕熱負荷SH 12時[W]";
          list.Add(new LoadedData(false, indoorCoolingShAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingShAt14;
          var indoorCoolingShAt14Title = "夏期 室内顕熱負荷SH 14時[W]";
          list.Add(new LoadedData(false, indoorCoolingShAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingShAt16;
          var indoorCoolingShAt16Title = "夏期 室内顕熱負荷SH 16時[W]";
          list.Add(new LoadedData(false, indoorCoolingShAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingLhAt09;
          var indoorCoolingLhAt09Title = "夏期 室内潜熱負荷LH 09時[W]";
          list.Add(new LoadedData(false, indoorCoolingLhAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingLhAt12;
          var indoorCoolingLhAt12Title = "夏期 室内潜熱負荷LH 12時[W]";
          list.Add(new LoadedData(false, indoorCoolingLhAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingLhAt14;
          var indoorCoolingLhAt14Title = "夏期 室内潜熱負荷LH 14時[W]";
          list.Add(new LoadedData(false, indoorCoolingLhAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingLhAt16;
          var indoorCoolingLhAt16Title = "夏期 室内潜熱負荷LH 16時[W]";
          list.Add(new LoadedData(false, indoorCoolingLhAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingThAt09;
          var indoorCoolingThAt09Title = "夏期 室内全熱負荷TH 09時[W]";
          list.Add(new LoadedData(false, indoorCoolingThAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingThAt12;
          var indoorCoolingThAt12Title = "夏期 室内全熱負荷TH 12時[W]";
          list.Add(new LoadedData(false, indoorCoolingThAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingThAt14;
          var indoorCoolingThAt14Title = "夏期 室内全熱負荷TH 14時[W]";
          list.Add(new LoadedData(false, indoorCoolingThAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorCoolingThAt16;
          var indoorCoolingThAt16Title = "夏期 室内全熱負荷TH 16時[W]";
          list.Add(new LoadedData(false, indoorCoolingThAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorHeatingSh;
          var indoorHeatingShTitle = "冬期 室内顕熱負荷SH[W]";
          list.Add(new LoadedData(false, indoorHeatingShTitle, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorHeatingLh;
          var indoorHeatingLhTitle = "冬期 室内潜熱負荷LH[W]";
          list.Add(new LoadedData(false, indoorHeatingLhTitle, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.IndoorHeatingTh;
          var indoorHeatingThTitle = "冬期 室内全熱負荷TH[W]";
          list.Add(new LoadedData(false, indoorHeatingThTitle, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingShAt09;
          var outdoorCoolingShAt09Title = "夏期 外気顕熱負荷 09時[W]";
          list.Add(new LoadedData(false, outdoorCoolingShAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingShAt12;
          var outdoorCoolingShAt12Title = "夏期 外気顕熱負荷 12時[W]";
          list.Add(new LoadedData(false, outdoorCoolingShAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingShAt14;
          var outdoorCoolingShAt14Title = "夏期 外気顕熱負荷 14時[W]";
          list.Add(new LoadedData(false, outdoorCoolingShAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingShAt16;
          var outdoorCoolingShAt16Title = "夏期 外気顕熱負荷 16時[W]";
          list.Add(new LoadedData(false, outdoorCoolingShAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingLhAt09;
          var outdoorCoolingLhAt09Title = "夏期 外気潜熱負荷 09時[W]";
          list.Add(new LoadedData(false, outdoorCoolingLhAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingLhAt12;
          var outdoorCoolingLhAt12Title = "夏期 外気潜熱負荷 12時[W]";
          list.Add(new LoadedData(false, outdoorCoolingLhAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingLhAt14;
          var outdoorCoolingLhAt14Title = "夏期 外気潜熱負荷 14時[W]";
          list.Add(new LoadedData(false, outdoorCoolingLhAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingLhAt16;
          var outdoorCoolingLhAt16Title = "夏期 外気潜熱負荷 16時[W]";
          list.Add(new LoadedData(false, outdoorCoolingLhAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingThAt09;
          var outdoorCoolingThAt09Title = "夏期 外気全熱負荷 09時[W]";
          list.Add(new LoadedData(false, outdoorCoolingThAt09Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingThAt12;
          var outdoorCoolingThAt12Title = "夏期 外気全熱負荷 12時[W]";
          list.Add(new LoadedData(false, outdoorCoolingThAt12Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingThAt14;
          var outdoorCoolingThAt14Title = "夏期 外気全熱負荷 14時[W]";
          list.Add(new LoadedData(false, outdoorCoolingThAt14Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorCoolingThAt16;
          var outdoorCoolingThAt16Title = "夏期 外気全熱負荷 16時[W]";
          list.Add(new LoadedData(false, outdoorCoolingThAt16Title, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorHeatingSh;
          var outdoorHeatingShTitle = "冬期 外気顕熱負荷[W]";
          list.Add(new LoadedData(false, outdoorHeatingShTitle, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorHeatingLh;
          var outdoorHeatingLhTitle = "冬期 外気潜熱負荷[W]";
          list.Add(new LoadedData(false, outdoorHeatingLhTitle, doubleValue.ToString()));
          doubleValue = roomData.MlitHeatLoad.OutdoorHeatingTh;
          var outdoorHeatingThTitle = "冬期 外気全熱負荷[W]";
          list.Add(new LoadedData(false, outdoorHeatingThTitle, doubleValue.ToString()));
          result[key] = list;
        }
      }
      return result;
    }

    /// <summary>
    /// Builds the design outdoor conditions as one flat list, since they belong to the whole file
    /// rather than to a room. A file without outdoor conditions gives an empty list.
    /// </summary>
    private static List<LoadedData> LoadDesignOutdoorConditionData(FileData fileData)
    {
      var list = new List<LoadedData>();
      if (fileData.OutdoorCondition == null)
      {
        return list;
      }
      var hasConstantsMap = fileData.ConstantsMap != null;
      var text = string.Empty;
      var placeNameTitle = "地名";
      // Name is already text and goes in unchanged; an absent name is passed on as null.
      list.Add(new LoadedData(false, placeNameTitle, fileData.OutdoorCondition.Name));
      // Wind directions are codes looked up in the WindDirection table by their decimal text. An
      // absent table or an unknown code leaves the row empty. text is cleared between the summer
      // and winter lookups, so the winter row cannot inherit the summer text.
      if (hasConstantsMap && fileData.ConstantsMap.WindDirection != null && fileData.ConstantsMap.WindDirection.ContainsKey(fileData.OutdoorCondition.SummerWindDirection.ToString()))
      {
        text = fileData.ConstantsMap.WindDirection[fileData.OutdoorCondition.SummerWindDirection.ToString()];
      }
      list.Add(new LoadedData(false, "夏期 最多風向", text));
      text = string.Empty;
      if (hasConstantsMap && fileData.ConstantsMap.WindDirection != null && fileData.ConstantsMap.WindDirection.ContainsKey(fileData.OutdoorCondition.WinterWindDirection.ToString()))
      {
        text = fileData.ConstantsMap.WindDirection[fileData.OutdoorCondition.WinterWindDirection.ToString()];
      }
      list.Add(new LoadedData(false, "冬期 最多風向", text));
      // The remaining rows are plain numbers. Because the fields are nullable, a missing value
      // prints as empty text.
      var doubleValue = fileData.OutdoorCondition.SummerDbHighest;
      var summerDbHighestTitle = "夏期 乾球温度 日最高[℃]";
      list.Add(new LoadedData(false, summerDbHighestTitle, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerDbAt09;
      var summerDbAt09Title = "夏期 乾球温度 09時[℃]";
      list.Add(new LoadedData(false, summerDbAt09Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerDbAt12;
      var summerDbAt12Title = "夏期 乾球温度 12時[℃]";
      list.Add(new LoadedData(false, summerDbAt12Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerDbAt14;
      var summerDbAt14Title = "夏期 乾球温度 14時[℃]";
      list.Add(new LoadedData(false, summerDbAt14Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerDbAt16;
      var summerDbAt16Title = "夏期 乾球温度 16時[℃]";
      list.Add(new LoadedData(false, summerDbAt16Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerXAt09;
      var summerXAt09Title = "夏期 絶対湿度 09時[kg/kg(DA)]";
      list.Add(new LoadedData(false, summerXAt09Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerXAt12;
      var summerXAt12Title = "夏期 絶対湿度 12時[kg/kg(DA)]";
      list.Add(new LoadedData(false, summerXAt12Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerXAt14;
      var summerXAt14Title = "夏期 絶対湿度 14時[kg/kg(DA)]";
      list.Add(new LoadedData(false, summerXAt14Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerXAt16;
      var summerXAt16Title = "夏期 絶対湿度 16時[kg/kg(DA)]";
      list.Add(new LoadedData(false, summerXAt16Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerRhAt09;
      var summerRhAt09Title = "夏期 相対湿度 09時[%]";
      list.Add(new LoadedData(false, summerRhAt09Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerRhAt12;
      var summerRhAt12Title = "夏期 相対湿度 12時[%]";
      list.Add(new LoadedData(false, summerRhAt12Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerRhAt14;
      var summerRhAt14Title = "夏期 相対湿度 14時[%]";
      list.Add(new LoadedData(false, summerRhAt14Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerRhAt16;
      var summerRhAt16Title = "夏期 相対湿度 16時[%]";
      list.Add(new LoadedData(false, summerRhAt16Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerHAt09;
      var summerHAt09Title = "夏期 比エンタルピー 09時[kJ/kg(DA)]";
      list.Add(new LoadedData(false, summerHAt09Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerHAt12;
      var summerHAt12Title = "夏期 比エンタルピー 12時[kJ/kg(DA)]";
      list.Add(new LoadedData(false, summerHAt12Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerHAt14;
      var summerHAt14Title = "夏期 比エンタルピー 14時[kJ/kg(DA)]";
      list.Add(new LoadedData(false, summerHAt14Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerHAt16;
      var summerHAt16Title = "夏期 比エンタルピー 16時[kJ/kg(DA)]";
      list.Add(new LoadedData(false, summerHAt16Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerWbAt09;
      var summerWbAt09Title = "夏期 湿球温度 09時[℃]";
      list.Add(new LoadedData(false, summerWbAt09Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerWbAt12;
      var summerWbAt12Title = "夏期 湿球温度 12時[℃]";
      list.Add(new LoadedData(false, summerWbAt12Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerWbAt14;
      var summerWbAt14Title = "夏期 湿球温度 14時[℃]";
      list.Add(new LoadedData(false, summerWbAt14Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.SummerWbAt16;
      var summerWbAt16Title = "夏期 湿球温度 16時[℃]";
      list.Add(new LoadedData(false, summerWbAt16Title, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.WinterDb;
      var winterDbTitle = "冬期 乾球温度[℃]";
      list.Add(new LoadedData(false, winterDbTitle, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.WinterX;
      var winterXTitle = "冬期 絶対湿度[kg/kg(DA)]";
      list.Add(new LoadedData(false, winterXTitle, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.WinterRh;
      var winterRhTitle = "冬期 相対湿度[%]";
      list.Add(new LoadedData(false, winterRhTitle, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.WinterH;
      var winterHTitle = "冬期 比エンタルピー[kJ/kg(DA)]";
      list.Add(new LoadedData(false, winterHTitle, doubleValue.ToString()));
      doubleValue = fileData.OutdoorCondition.WinterWb;
      var winterWbTitle = "冬期 湿球温度[℃]";
      list.Add(new LoadedData(false, winterWbTitle, doubleValue.ToString()));
      return list;
    }

    /// <summary>
    /// Stores one data set as a reference to the source file instead of as mapped drawing data.
    /// Every title, including formula rows, becomes a plain text item, and room values are keyed by
    /// the file's own floor and room names. Returns false without touching anything when the data
    /// set is empty. Otherwise it follows the same overwrite and naming rules as the copy path.
    /// </summary>
    private bool ReferenceRoomSpecification(string classification, Dictionary<FloorAndRoomKeyPair, List<LoadedData>> loadedRoomDataDict, bool isOverWrite, ValleLia.Databases.Document document, string absoluteFilePath)
    {
      if (loadedRoomDataDict.Count == 0)
      {
        return false;
      }
      var settingIndex = 0;
      var roomSpecificationEntity = GetRoomSpecificationEntity();
      var roomSpecificationSettings = roomSpecificationEntity.GetRoomSpecificationSettings();
      var roomSpecificationData = roomSpecificationEntity.GetRoomSpecificationData();
      // The drawing's own file name gives the folder used as the base for the relative path.
      var fileName = ((ValleLia.Tools.Document)document).FileName;
      var fileName2 = absoluteFilePath;
      var isRelativePath = false;
      var documentDirectoryPath = Path.GetDirectoryName(fileName);

      // The path is stored relative only when both paths share a root and MakeRelativePath returns
      // non-empty text. A data file on another root, such as another drive, keeps its absolute
      // path, and IsRelativePath stays false.
      if (StringConvert.IsSameRoot(documentDirectoryPath, absoluteFilePath))
      {
        var text = StringConvert.MakeRelativePath(documentDirectoryPath, absoluteFilePath);
        if (!string.IsNullOrEmpty(text))
        {
          fileName2 = text;
          isRelativePath = true;
        }
      }
      var roomSpecificationSetting = new ValleLia.Tools.RoomSpecificationSetting();
      // Only the reference path sets ReferenceFileName and IsRelativePath; the copy path leaves
      // both unset.
      roomSpecificationSetting.Classification = classification;
      roomSpecificationSetting.ReferenceFileName = fileName2;
      roomSpecificationSetting.IsRelativePath = isRelativePath;
      roomSpecificationSetting.AddKeyItems();
      settingIndex = roomSpecificationSettings.IndexOf(roomSpecificationSetting.Classification);

      // Same naming rule as the copy path: without overwrite, a clashing classification gets a
      // unique name and the setting is appended.
      if (settingIndex >= 0 && !isOverWrite)
      {
      var stringCollection = new ValleLia.Tools.StringCollection();
      stringCollection.AddRange(roomSpecificationSettings.GetAllClassifications());
      roomSpecificationSetting.Classification = StringConvert.GetUniqueName(classification, stringCollection);
      }
      // Formula rows become text items here too. Their titles therefore appear as columns, while
      // GetRoomSpecificationPropertiesFromBLoop leaves their values out.
      foreach (var loadedData in loadedRoomDataDict.Values.FirstOrDefault())
      {
        roomSpecificationSetting.AddRoomItem(new RoomSpecificationRoomTextItem(loadedData.Title));
      }
      var roomSpecificationProperties = GetRoomSpecificationPropertiesFromBLoop(loadedRoomDataDict);
      // The key list is taken from the property data, so it holds exactly the source pairs that
      // received data.
      var list = new List<FloorAndRoomKeyPair>(roomSpecificationProperties.Keys);

      if (settingIndex >= 0 && isOverWrite)
      {
      roomSpecificationSettings[settingIndex] = roomSpecificationSetting;
      roomSpecificationData.Remove(roomSpecificationSetting.Classification);
      roomSpecificationData.Add(roomSpecificationSetting.Classification, roomSpecificationProperties);
      roomSpecificationEntity.SetFloorAndRoomKeyList(settingIndex, list);
      roomSpecificationEntity.SetPartsCodes(settingIndex, new ValleLia.Tools.Lookup<FloorAndRoomKeyPair, string>());
      }
      else
      {
      roomSpecificationSettings.Add(roomSpecificationSetting);
      roomSpecificationData.Add(roomSpecificationSetting.Classification, roomSpecificationProperties);
      roomSpecificationEntity.AddFloorAndRoomKeyList(list);
      roomSpecificationEntity.AddPartsCodes(new ValleLia.Tools.Lookup<FloorAndRoomKeyPair, string>());
      }
      roomSpecificationEntity.SetRoomSpecificationSettings(roomSpecificationSettings);
      roomSpecificationEntity.SetRoomSpecificationData(roomSpecificationData);
      return true;
    }

    /// <summary>
    /// Turns the outdoor-condition rows into document custom properties. Each title becomes an
    /// uncategorized text property setting with an empty initial key, and its value is stored under
    /// that setting's category and property name. Both collections are built from scratch from this
    /// list alone and then handed to the entities. Always returns true.
    /// </summary>
    private bool CreateDesignOutdoorCondition(List<LoadedData> loadedDataList)
    {
      var customPropertySettingsEntity = GetCustomPropertySettingsEntity();
      var documentSettingsEntity = GetDocumentSettingsEntity();
      var customPropertySettings = new ValleLia.Tools.CustomPropertySettings();
      var customProperties = new CustomProperties();

      foreach (var loadedData in loadedDataList)
      {
        var customTextPropertySetting = new CustomTextPropertySetting();
        customTextPropertySetting.SetPropertyName("UnCategorizedKey", loadedData.Title);
        customTextPropertySetting.InitKey = string.Empty;
        customPropertySettings.Add(customTextPropertySetting);
        var value = loadedData.Value;
        // The category and property names are read back from the setting just configured, so the
        // value is keyed exactly as the setting names it.
        customProperties.Add(customTextPropertySetting.CategoryName, customTextPropertySetting.PropertyName, value);
      }
      customPropertySettingsEntity.SetDesignOutdoorConditionSettings(customPropertySettings);
      documentSettingsEntity.SetDesignOutdoorConditionProperty(customProperties);
      return true;
    }

    /// <summary>
    /// Creates room outlines only when a current layout and viewport exist; otherwise it returns
    /// false and nothing is created. After creation, each viewport of the layout is refitted to the
    /// range GetFitRange finds for it, bringing the new shapes into view.
    /// </summary>
    private bool LoadRoom(bool isLoadToRoom, FileData fileData, Dictionary<int, FloorData> floors, string layerName, bool addBLoopSuffix)
    {
      if (CurrentLayout != null && CurrentViewport != null)
      {
        bool result;
        if (isLoadToRoom)
        {
          // CreateRoom always returns true. CreatePolyfaceSolid returns false only when the
          // room-name setting cannot be used, so the fit step runs in every other case.
          result = CreateRoom(fileData, floors, layerName, addBLoopSuffix);
        }
        else
        {
          result = CreatePolyfaceSolid(fileData, floors, layerName, addBLoopSuffix);
        }
        if (!result)
        {
          return false;
        }
        System.Drawing.RectangleF rectangleF;
        foreach (var viewport in CurrentLayout.ViewportList.List)
        {
          // The rectangle is reset for each viewport, so a range from the previous viewport cannot
          // carry over.
          rectangleF = default(System.Drawing.RectangleF);
          if (GetFitRange(viewport, ref rectangleF))
          {
            // The layout's list holds viewport records. The drawable viewport entity is looked up
            // by ID, and records whose entity is not found are skipped.
            var viewport2 = FindEntity(viewport.ViewportID) as ValleLia.Entities.Drawing.Viewport;
            if (viewport2 != null)
            {
              viewport2.Fit(rectangleF, true);
            }
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Parses a room's embedded shape JSON into an array of Rectangle. The text is first turned
    /// into bytes with code page 932. A parse failure shows its message and returns null, which
    /// both callers treat as "skip this room", so one bad shape does not stop the import.
    /// </summary>
    private Rectangle[] GetRectanglesFromShapeJson(string shapeJson)
    {
      var encoding = Encoding.GetEncoding(932);
      MemoryStream memoryStream = null;
      Rectangle[] result = null;
      try
      {
        // GetBytes throws for a null ShapeJson, which lands in the same catch as malformed JSON.
        memoryStream = new MemoryStream(encoding.GetBytes(shapeJson));
        result = (Rectangle[])new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Rectangle[])).ReadObject(memoryStream);
      }
      catch (Exception ex)
      {
        // The error box appears once for each failing room.
        ValleLia.Application.MessageBox.ShowError(ex.Message);
      }
      finally
      {
        memoryStream?.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Creates one zone for each room whose shape has exactly two usable rectangles. The first
    /// rectangle gives the outline vertices and an origin; the second rectangle's origin Z gives
    /// the depth. Every zone goes into a fixed room category, whose category entry and per-name
    /// colour record are created when missing. Rooms with unusable shapes are skipped silently, and
    /// the method returns true in every case.
    /// </summary>
    private bool CreateRoom(FileData fileData, Dictionary<int, FloorData> floors, string layerName, bool addBLoopSuffix)
    {
      var length = fileData.Rooms.Length;
      for (var i = 0; i < length; i++)
      {
        var rectangles = GetRectanglesFromShapeJson(fileData.Rooms[i].ShapeJson);
        // All of these checks must pass before any element is dereferenced: exactly two
        // rectangles, the first with a shape, vertices and an origin, and the second with an
        // origin.
        if (rectangles != null && rectangles.Length == 2 && rectangles[0].Shape != null && rectangles[0].Shape.Vertexes != null && rectangles[0].Origin != null && rectangles[1].Origin != null)
        {
          // With the suffix option, a room named "101" becomes "101(B-LOOP)", and that longer name
          // is used for the colour record and the zone.
          string text = fileData.Rooms[i].Name;
          if (addBLoopSuffix)
          {
            text += "(B-LOOP)";
          }
          // The zone settings are read fresh for each room, after any Set made for an earlier
          // room.
          var zoneSettingsEntity = GetZoneSettingsEntity();
          var zoneSettings = zoneSettingsEntity.Get();
          // A zone name already present in the category keeps its existing entry and colour. Only
          // new names get a zone data record, and only then are the settings written back.
          if (zoneSettings.GetZoneData("___ROOM___", text) == null)
          {
            if (!zoneSettings.Contains("___ROOM___"))
            {
              var zoneCategory = new ValleLia.Tools.ZoneCategory();
              zoneCategory.Name = "___ROOM___";
              zoneSettings["___ROOM___"] = zoneCategory;
            }
            var zoneData = new ValleLia.Tools.ZoneData();
            zoneData.Name = text;
            // The colour is chosen by the room's position in the file, not by how many zones were
            // added, so skipped rooms still advance the colour cycle.
            var color = GetNextRoomColor(i);
            zoneData.Color = color;
            zoneSettings["___ROOM___"].Add(zoneData);
            zoneSettingsEntity.Set(zoneSettings);
          }
          var pointArray = new PointArray();
          // Vertices are taken in the shape's local coordinates at Z 0; the move at the end puts
          // them in place.
          for (var j = 0; j < rectangles[0].Shape.Vertexes.Length; j++)
          {
            var vertex = rectangles[0].Shape.Vertexes[j];
            var vertex2 = rectangles[0].Shape.Vertexes[j];
            var point = new Point(vertex2.X, vertex.Y, 0.0);
            pointArray.Add(point);
          }
          // The new zone is tied to the current layout and viewport in the default model mode
          // before its properties are filled in.
          var zone = (Zone)CreateEntity(typeof(Zone));
          zone.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Default);
          zone.LayerID = GetLayerID(layerName, "汎用", 7, 22, 1);
          zone.Paint = PaintFlags.Face;
          // Depth comes from the second rectangle's origin Z. The first rectangle's origin Z is
          // used only for the floor height lookup below.
          zone.Depth = rectangles[1].Origin.Z;
          zone.ZoneCategory = "___ROOM___";
          zone.ZoneName = text;
          zone.SetPoints(pointArray);
          zone.ResetCGPointOfView();
          // A room whose floor ID is not in the table keeps the BaseFloorName the new zone starts
          // with, and the height lookup uses that name.
          if (floors.ContainsKey(fileData.Rooms[i].FloorID))
          {
            zone.BaseFloorName = floors[fileData.Rooms[i].FloorID].Name;
          }
          // FloorHeight and Height both receive the value FloorHeightSetting returns for the floor
          // name and the first rectangle's origin Z.
          var height = FloorHeightSetting.GetHeight(zone.BaseFloorName, rectangles[0].Origin.Z);
          zone.FloorHeight = height;
          zone.Height = height;
          // Example: vertices (0,0), (5000,0), (5000,4000) and (0,4000), an origin X/Y of
          // (1000,2000) and an overall offset of (100,-50) give a move of (1100,1950). The corners
          // then land between (1100,1950) and (6100,5950).
          var moveVector = new Point(rectangles[0].Origin.X, rectangles[0].Origin.Y, 0.0);
          var point2 = new Point(fileData.OverallOffsetX, fileData.OverallOffsetY, 0.0);
          moveVector += point2;
          MoveArg moveArg = new MoveArg();
          moveArg.MoveVector = moveVector;
          zone.Move(moveArg);
        }
      }
      return true;
    }

    /// <summary>
    /// Cycles through the ZoneColors value list by room index; with eight entries, room 10 uses
    /// entry 10 % 8 = 2. Each entry name is parsed as hexadecimal and passed to
    /// Color.FromArgb(int), so its high byte is alpha. An eight-digit name starting with FF gives
    /// an opaque colour, while a six-digit name gives alpha 0. A missing list yields black.
    /// </summary>
    private System.Drawing.Color GetNextRoomColor(int roomIndex)
    {
      var valueList = ValleLia.Application.ValueLists["ZoneColors"];
      if (valueList == null)
      {
        return System.Drawing.Color.Black;
      }
      var index = roomIndex % valueList.Count;
      return System.Drawing.Color.FromArgb(int.Parse(valueList.get_NameOfIndex(index), NumberStyles.AllowHexSpecifier));
    }

    /// <summary>
    /// Creates one extruded polyface solid for each usable room shape instead of a zone, and tags
    /// each solid with the room name through an uncategorized text custom property. The property
    /// setting is reused when present and created otherwise. If the name exists but cannot be found
    /// as an uncategorized text setting, the method returns false before any solid is made. Rooms
    /// failing the same two-rectangle check as CreateRoom are skipped.
    /// </summary>
    private bool CreatePolyfaceSolid(FileData fileData, Dictionary<int, FloorData> floors, string layerName, bool addBLoopSuffix)
    {
      string text = "部屋名";
      // SetParameter addresses the custom property through this prefixed name.
      var parameterName = "CustomProperty_" + text;
      var customPropertySettingsEntity = GetCustomPropertySettingsEntity();
      var customPropertySettings = customPropertySettingsEntity.GetCustomPropertySettings();
      ValleLia.Tools.CustomTextPropertySetting customTextPropertySetting;
      if (customPropertySettings.Contains(text))
      {
        customTextPropertySetting = (customPropertySettings.Find("UnCategorizedKey", text) as ValleLia.Tools.CustomTextPropertySetting);
        if (customTextPropertySetting == null)
        {
          return false;
        }
      }
      else
      {
        customTextPropertySetting = new ValleLia.Tools.CustomTextPropertySetting();
        customTextPropertySetting.SetPropertyName("UnCategorizedKey", text);
        // A newly created setting is only added to the collection here. It is saved to the entity
        // later, when the first solid's type is added to its target list.
        customPropertySettings.Add(customTextPropertySetting);
      }
      var length = fileData.Rooms.Length;
      for (var i = 0; i < length; i++)
      {
        var rectangles = GetRectanglesFromShapeJson(fileData.Rooms[i].ShapeJson);
        if (rectangles != null && rectangles.Length == 2 && rectangles[0].Shape != null && rectangles[0].Shape.Vertexes != null && rectangles[0].Origin != null && rectangles[1].Origin != null)
        {
          // The new solid is tied to the current layout and viewport in the default model mode,
          // and it gets a Z normal and an X vector before its outline is built.
          var polyfaceSolid = (PolyfaceSolid)CreateEntity(typeof(PolyfaceSolid));
          polyfaceSolid.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Default);
          polyfaceSolid.Normal = Point.ZVector;
          polyfaceSolid.Vector = Point.XVector;
          polyfaceSolid.LayerID = GetLayerID(layerName, "汎用", 7, 22, 1);
          polyfaceSolid.HideRidgeline = true;
          var floorName = string.Empty;
          if (floors.ContainsKey(fileData.Rooms[i].FloorID))
          {
            floorName = floors[fileData.Rooms[i].FloorID].Name;
          }
          // The outline's Z is the height FloorHeightSetting gives for the floor name at offset 0.
          // An unknown floor ID passes an empty name.
          var height = FloorHeightSetting.GetHeight(floorName, 0.0);
          var pointArray = new PointArray();
          for (var j = 0; j < rectangles[0].Shape.Vertexes.Length; j++)
          {
            var vertex = rectangles[0].Shape.Vertexes[j];
            var vertex2 = rectangles[0].Shape.Vertexes[j];
            var point = new Point(vertex2.X, vertex.Y, height);
            pointArray.Add(point);
          }
          // The outline's centre becomes the polyface point, the lower plane's point and the base
          // point. The solid's normal and vector are copied onto the polyface before its points
          // are set, and the polyface is then assigned back to the solid.
          var point2 = pointArray.CenterPoint;
          var polyface = polyfaceSolid.Polyface;
          polyface.Point = point2;
          var normal = polyfaceSolid.Normal;
          polyface.Normal = normal;
          var vector = polyfaceSolid.Vector;
          polyface.Vector = vector;
          polyface.SetPoints(pointArray, false);
          polyfaceSolid.Polyface = polyface;
          var plane = default(Plane);
          plane.Point = point2;
          var normal2 = polyfaceSolid.Normal;
          plane.Normal = normal2;
          polyfaceSolid.PlaneOfLower = plane;
          // The upper plane is the lower one shifted along the normal by the depth. With a centre
          // at Z 3000, a depth of 2700 and a normal of (0,0,1), the upper plane sits at Z 5700.
          var val = polyfaceSolid.Normal * rectangles[1].Origin.Z;
          var point3 = point2 + val;
          plane.Point = point3;
          var normal3 = polyfaceSolid.Normal;
          plane.Normal = normal3;
          polyfaceSolid.PlaneOfUpper = plane;
          polyfaceSolid.BasePoint = point2;
          polyfaceSolid.Depth = rectangles[1].Origin.Z;
          polyface.Normalize();
          // Placement works as in CreateRoom: the first rectangle's origin X/Y plus the file's
          // overall offset, with Z unchanged.
          var moveVector = new Point(rectangles[0].Origin.X, rectangles[0].Origin.Y, 0.0);
          var point4 = new Point(fileData.OverallOffsetX, fileData.OverallOffsetY, 0.0);
          moveVector += point4;
          MoveArg moveArg = new MoveArg();
          moveArg.MoveVector = moveVector;
          polyfaceSolid.Move(moveArg);
          // The entity type's full key is added to the property's target list once, and the
          // settings are saved only when the key was added, so later solids reuse the
          // registration. The room name, with the optional suffix, is then written through the
          // prefixed parameter name. If no entity info exists for the type, the solid is still
          // created but carries no name.
          var entityInfo = ValleLia.Application.EntityInfos[polyfaceSolid.EntityType];
          if (entityInfo != null)
          {
            if (!((System.Collections.ObjectModel.KeyedCollection<string, string>)customTextPropertySetting.TargetList).Contains(entityInfo.FullKey))
            {
              ((System.Collections.ObjectModel.Collection<string>)customTextPropertySetting.TargetList).Add(entityInfo.FullKey);
              customPropertySettingsEntity.SetCustomPropertySettings(customPropertySettings);
            }
            var value = fileData.Rooms[i].Name;
            if (addBLoopSuffix)
            {
              value += "(B-LOOP)";
            }
            polyfaceSolid.SetParameter(parameterName, value);
          }
        }
      }
      return true;
    }


    /// <summary>
    /// Root of the JSON document in the archive; each DataMember name is the JSON key. The fields
    /// have no initializers, so a key missing from the JSON leaves null for strings, arrays and
    /// objects, and 0 or false for plain values.
    /// </summary>
    [DataContract]
    public class FileData
    {
    private string fileType;
    private int formatVersion;
    private OutdoorCondition outdoorCondition;
    private ConstantsMap constantsMap;
    private FloorData[] floors;
    private RoomData[] rooms;
    private double overallOffsetX;
    private double overallOffsetY;

        [DataMember(Name = "file_type")]
        public string FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;
            }
        }

        /// <summary>
        /// Checked by the command path, which rejects any value below 2.
        /// </summary>
        [DataMember(Name = "format_version")]
        public int FormatVersion
        {
            get
            {
                return formatVersion;
            }
            set
            {
                formatVersion = value;
            }
        }

        /// <summary>
        /// May be absent; LoadDesignOutdoorConditionData then returns an empty list.
        /// </summary>
        [DataMember(Name = "outdoor_condition")]
        public OutdoorCondition OutdoorCondition
        {
            get
            {
                return outdoorCondition;
            }
            set
            {
                outdoorCondition = value;
            }
        }

        /// <summary>
        /// Code-to-text tables used by the loaders. The whole map and each of its tables may be
        /// absent, and every lookup checks for that.
        /// </summary>
        [DataMember(Name = "constants_map")]
        public ConstantsMap ConstantsMap
        {
            get
            {
                return constantsMap;
            }
            set
            {
                constantsMap = value;
            }
        }

        /// <summary>
        /// Turned into an ID-keyed dictionary by GetFloorIdDict before any room is read.
        /// </summary>
        [DataMember(Name = "floors")]
        public FloorData[] Floors
        {
            get
            {
                return floors;
            }
            set
            {
                floors = value;
            }
        }

        /// <summary>
        /// The loaders and both shape creators walk this array by index, and CreateRoom also uses
        /// the index to choose the zone colour.
        /// </summary>
        [DataMember(Name = "rooms")]
        public RoomData[] Rooms
        {
            get
            {
                return rooms;
            }
            set
            {
                rooms = value;
            }
        }

        /// <summary>
        /// Added, together with OverallOffsetY, to the move vector of every created zone or solid;
        /// 0 when absent.
        /// </summary>
        [DataMember(Name = "overall_offset_x")]
        public double OverallOffsetX
        {
            get
            {
                return overallOffsetX;
            }
            set
            {
                overallOffsetX = value;
            }
        }

        [DataMember(Name = "overall_offset_y")]
        public double OverallOffsetY
        {
            get
            {
                return overallOffsetY;
            }
            set
            {
                overallOffsetY = value;
            }
        }
    }

    /// <summary>
    /// One row of a data set: a title that names the column, plus either a value or, when IsFormula
    /// is set, formula text. In the copy path, formula rows become formula items; in both paths
    /// they are left out of every room's property data.
    /// </summary>
    private class LoadedData
    {
    public bool IsFormula;
    public string Title;
    public string Value;

    public LoadedData(bool isFormula, string title, string value)
        {
            IsFormula = isFormula;
            Title = title;
            Value = value;
        }
    }

    /// <summary>
    /// Each table maps a code's decimal text to display text. The keys are strings because JSON
    /// object keys are strings, and the simple dictionary format lets the serializer read a plain
    /// JSON object into each table.
    /// </summary>
    [DataContract]
    public class ConstantsMap
    {
    private Dictionary<string, string> useRoomTypeId;
    private Dictionary<string, string> originalModel;
    private Dictionary<string, string> airType;
    private Dictionary<string, string> ventilationType;
    private Dictionary<string, string> windDirection;

        /// <summary>
        /// Looked up with RoomData.UseRoomTypeID.
        /// </summary>
        [DataMember(Name = "use_room_type_id")]
        public Dictionary<string, string> UseRoomTypeId
        {
            get
            {
                return useRoomTypeId;
            }
            set
            {
                useRoomTypeId = value;
            }
        }

        /// <summary>
        /// Looked up with RoomData.OriginalModel.
        /// </summary>
        [DataMember(Name = "original_model")]
        public Dictionary<string, string> OriginalModel
        {
            get
            {
                return originalModel;
            }
            set
            {
                originalModel = value;
            }
        }

        /// <summary>
        /// Looked up with RoomData.AirType.
        /// </summary>
        [DataMember(Name = "air_type")]
        public Dictionary<string, string> AirType
        {
            get
            {
                return airType;
            }
            set
            {
                airType = value;
            }
        }

        /// <summary>
        /// Looked up with IndoorCondition.VentilationType.
        /// </summary>
        [DataMember(Name = "ventilation_type")]
        public Dictionary<string, string> VentilationType
        {
            get
            {
                return ventilationType;
            }
            set
            {
                ventilationType = value;
            }
        }

        /// <summary>
        /// Shared by the summer and the winter wind-direction codes of OutdoorCondition.
        /// </summary>
        [DataMember(Name = "wind_direction")]
        public Dictionary<string, string> WindDirection
        {
            get
            {
                return windDirection;
            }
            set
            {
                windDirection = value;
            }
        }
    }

    /// <summary>
    /// A floor record. Its ID is the value rooms refer to through FloorID, and its Name becomes the
    /// floor half of every FloorAndRoomKeyPair and the base floor name of created shapes.
    /// </summary>
    [DataContract]
    public class FloorData
    {
    private int id;
    private string name;
    private int[] rooms;

        [DataMember(Name = "id")]
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [DataMember(Name = "room_ids")]
        public int[] Rooms
        {
            get
            {
                return rooms;
            }
            set
            {
                rooms = value;
            }
        }
    }

    /// <summary>
    /// One room of the file. Its floor ID, name, codes, dimensions and two nested condition objects
    /// feed the three loaders. ShapeJson, a JSON text nested inside the JSON, is parsed separately
    /// into rectangles when outlines are created.
    /// </summary>
    [DataContract]
    public class RoomData
    {
    private int id;
    private int floorId;
    private string name;
    private string roomNumber;
    private int originalModel;
    private int useRoomTypeId;
    private double ceilingHeight;
    private double slabToFloorHeight;
    private double area;
    private double volume;
    private string shapeJson;
    private bool isAirCondition;
    private int airType;
    private MlitHeatLoad mlitHeatLoad;
    private IndoorCondition indoorCondition;

        [DataMember(Name = "id")]
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// The loaders and the mapping list skip rooms whose floor ID is not in the floor table.
        /// The shape creators still build those rooms, only without a floor name.
        /// </summary>
        [DataMember(Name = "floor_id")]
        public int FloorID
        {
            get
            {
                return floorId;
            }
            set
            {
                floorId = value;
            }
        }

        /// <summary>
        /// Forms the key together with the floor name. Two rooms with the same name on the same
        /// floor collapse into one entry in the loaded dictionaries.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [DataMember(Name = "room_number")]
        public string RoomNumber
        {
            get
            {
                return roomNumber;
            }
            set
            {
                roomNumber = value;
            }
        }

        /// <summary>
        /// Integer codes such as this one are looked up in ConstantsMap by their decimal text.
        /// </summary>
        [DataMember(Name = "original_model")]
        public int OriginalModel
        {
            get
            {
                return originalModel;
            }
            set
            {
                originalModel = value;
            }
        }

        [DataMember(Name = "use_room_type_id")]
        public int UseRoomTypeID
        {
            get
            {
                return useRoomTypeId;
            }
            set
            {
                useRoomTypeId = value;
            }
        }

        [DataMember(Name = "ceiling_height")]
        public double CeilingHeight
        {
            get
            {
                return ceilingHeight;
            }
            set
            {
                ceilingHeight = value;
            }
        }

        [DataMember(Name = "slab_to_floor_height")]
        public double SlabToFloorHeight
        {
            get
            {
                return slabToFloorHeight;
            }
            set
            {
                slabToFloorHeight = value;
            }
        }

        [DataMember(Name = "area")]
        public double Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
            }
        }

        [DataMember(Name = "volume")]
        public double Volume
        {
            get
            {
                return volume;
            }
            set
            {
                volume = value;
            }
        }

        /// <summary>
        /// Holds a serialized Rectangle array that is parsed by GetRectanglesFromShapeJson. A null
        /// or malformed value ends in the error message and a room without an outline.
        /// </summary>
        [DataMember(Name = "shape_json")]
        public string ShapeJson
        {
            get
            {
                return shapeJson;
            }
            set
            {
                shapeJson = value;
            }
        }

        [DataMember(Name = "is_air_condition")]
        public bool IsAirCondition
        {
            get
            {
                return isAirCondition;
            }
            set
            {
                isAirCondition = value;
            }
        }

        [DataMember(Name = "air_type")]
        public int AirType
        {
            get
            {
                return airType;
            }
            set
            {
                airType = value;
            }
        }

        [DataMember(Name = "mlit_heat_load")]
        public MlitHeatLoad MlitHeatLoad
        {
            get
            {
                return mlitHeatLoad;
            }
            set
            {
                mlitHeatLoad = value;
            }
        }

        [DataMember(Name = "indoor_condition")]
        public IndoorCondition IndoorCondition
        {
            get
            {
                return indoorCondition;
            }
            set
            {
                indoorCondition = value;
            }
        }
    }

    /// <summary>
    /// Per-room load results: Sh, Lh and Th members for cooling at each listed time and for
    /// heating, each given for indoor and for outdoor. All members are nullable ints, so an absent
    /// value prints as empty text in its row.
    /// </summary>
    [DataContract]
    public class MlitHeatLoad
    {
    private int? indoorCoolingShAt09;
    private int? indoorCoolingShAt12;
    private int? indoorCoolingShAt14;
    private int? indoorCoolingShAt16;
    private int? indoorCoolingLhAt09;
    private int? indoorCoolingLhAt12;
    private int? indoorCoolingLhAt14;
    private int? indoorCoolingLhAt16;
    private int? indoorCoolingThAt09;
    private int? indoorCoolingThAt12;
    private int? indoorCoolingThAt14;
    private int? indoorCoolingThAt16;
    private int? indoorHeatingSh;
    private int? indoorHeatingLh;
    private int? indoorHeatingTh;
    private int? outdoorCoolingShAt09;
    private int? outdoorCoolingShAt12;
    private int? outdoorCoolingShAt14;
    private int? outdoorCoolingShAt16;
    private int? outdoorCoolingLhAt09;
    private int? outdoorCoolingLhAt12;
    private int? outdoorCoolingLhAt14;
    private int? outdoorCoolingLhAt16;
    private int? outdoorCoolingThAt09;
    private int? outdoorCoolingThAt12;
    private int? outdoorCoolingThAt14;
    private int? outdoorCoolingThAt16;
    private int? outdoorHeatingSh;
    private int? outdoorHeatingLh;
    private int? outdoorHeatingTh;

        [DataMember(Name = "indoor_cooling_sh_at09")]
        public int? IndoorCoolingShAt09
        {
            get
            {
                return indoorCoolingShAt09;
            }
            set
            {
                indoorCoolingShAt09 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_sh_at12")]
        public int? IndoorCoolingShAt12
        {
            get
            {
                return indoorCoolingShAt12;
            }
            set
            {
                indoorCoolingShAt12 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_sh_at14")]
        public int? IndoorCoolingShAt14
        {
            get
            {
                return indoorCoolingShAt14;
            }
            set
            {
                indoorCoolingShAt14 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_sh_at16")]
        public int? IndoorCoolingShAt16
        {
            get
            {
                return indoorCoolingShAt16;
            }
            set
            {
                indoorCoolingShAt16 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_lh_at09")]
        public int? IndoorCoolingLhAt09
        {
            get
            {
                return indoorCoolingLhAt09;
            }
            set
            {
                indoorCoolingLhAt09 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_lh_at12")]
        public int? IndoorCoolingLhAt12
        {
            get
            {
                return indoorCoolingLhAt12;
            }
            set
            {
                indoorCoolingLhAt12 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_lh_at14")]
        public int? IndoorCoolingLhAt14
        {
            get
            {
                return indoorCoolingLhAt14;
            }
            set
            {
                indoorCoolingLhAt14 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_lh_at16")]
        public int? IndoorCoolingLhAt16
        {
            get
            {
                return indoorCoolingLhAt16;
            }
            set
            {
                indoorCoolingLhAt16 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_th_at09")]
        public int? IndoorCoolingThAt09
        {
            get
            {
                return indoorCoolingThAt09;
            }
            set
            {
                indoorCoolingThAt09 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_th_at12")]
        public int? IndoorCoolingThAt12
        {
            get
            {
                return indoorCoolingThAt12;
            }
            set
            {
                indoorCoolingThAt12 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_th_at14")]
        public int? IndoorCoolingThAt14
        {
            get
            {
                return indoorCoolingThAt14;
            }
            set
            {
                indoorCoolingThAt14 = value;
            }
        }

        [DataMember(Name = "indoor_cooling_th_at16")]
        public int? IndoorCoolingThAt16
        {
            get
            {
                return indoorCoolingThAt16;
            }
            set
            {
                indoorCoolingThAt16 = value;
            }
        }

        [DataMember(Name = "indoor_heating_sh")]
        public int? IndoorHeatingSh
        {
            get
            {
                return indoorHeatingSh;
            }
            set
            {
                indoorHeatingSh = value;
            }
        }

        [DataMember(Name = "indoor_heating_lh")]
        public int? IndoorHeatingLh
        {
            get
            {
                return indoorHeatingLh;
            }
            set
            {
                indoorHeatingLh = value;
            }
        }

        [DataMember(Name = "indoor_heating_th")]
        public int? IndoorHeatingTh
        {
            get
            {
                return indoorHeatingTh;
            }
            set
            {
                indoorHeatingTh = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_sh_at09")]
        public int? OutdoorCoolingShAt09
        {
            get
            {
                return outdoorCoolingShAt09;
            }
            set
            {
                outdoorCoolingShAt09 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_sh_at12")]
        public int? OutdoorCoolingShAt12
        {
            get
            {
                return outdoorCoolingShAt12;
            }
            set
            {
                outdoorCoolingShAt12 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_sh_at14")]
        public int? OutdoorCoolingShAt14
        {
            get
            {
                return outdoorCoolingShAt14;
            }
            set
            {
                outdoorCoolingShAt14 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_sh_at16")]
        public int? OutdoorCoolingShAt16
        {
            get
            {
                return outdoorCoolingShAt16;
            }
            set
            {
                outdoorCoolingShAt16 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_lh_at09")]
        public int? OutdoorCoolingLhAt09
        {
            get
            {
                return outdoorCoolingLhAt09;
            }
            set
            {
                outdoorCoolingLhAt09 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_lh_at12")]
        public int? OutdoorCoolingLhAt12
        {
            get
            {
                return outdoorCoolingLhAt12;
            }
            set
            {
                outdoorCoolingLhAt12 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_lh_at14")]
        public int? OutdoorCoolingLhAt14
        {
            get
            {
                return outdoorCoolingLhAt14;
            }
            set
            {
                outdoorCoolingLhAt14 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_lh_at16")]
        public int? OutdoorCoolingLhAt16
        {
            get
            {
                return outdoorCoolingLhAt16;
            }
            set
            {
                outdoorCoolingLhAt16 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_th_at09")]
        public int? OutdoorCoolingThAt09
        {
            get
            {
                return outdoorCoolingThAt09;
            }
            set
            {
                outdoorCoolingThAt09 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_th_at12")]
        public int? OutdoorCoolingThAt12
        {
            get
            {
                return outdoorCoolingThAt12;
            }
            set
            {
                outdoorCoolingThAt12 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_th_at14")]
        public int? OutdoorCoolingThAt14
        {
            get
            {
                return outdoorCoolingThAt14;
            }
            set
            {
                outdoorCoolingThAt14 = value;
            }
        }

        [DataMember(Name = "outdoor_cooling_th_at16")]
        public int? OutdoorCoolingThAt16
        {
            get
            {
                return outdoorCoolingThAt16;
            }
            set
            {
                outdoorCoolingThAt16 = value;
            }
        }

        [DataMember(Name = "outdoor_heating_sh")]
        public int? OutdoorHeatingSh
        {
            get
            {
                return outdoorHeatingSh;
            }
            set
            {
                outdoorHeatingSh = value;
            }
        }

        [DataMember(Name = "outdoor_heating_lh")]
        public int? OutdoorHeatingLh
        {
            get
            {
                return outdoorHeatingLh;
            }
            set
            {
                outdoorHeatingLh = value;
            }
        }

        [DataMember(Name = "outdoor_heating_th")]
        public int? OutdoorHeatingTh
        {
            get
            {
                return outdoorHeatingTh;
            }
            set
            {
                outdoorHeatingTh = value;
            }
        }
    }

    /// <summary>
    /// Per-room indoor conditions read by the air-conditioning loader. Most members are nullable,
    /// so an absent one prints as empty text. VentilationType is a plain int, so an absent one
    /// reads as 0 and is looked up under the key "0".
    /// </summary>
    [DataContract]
    public class IndoorCondition
    {
    private double? summerDb;
    private double? summerRh;
    private double? winterDb;
    private double? winterRh;
    private double? lightingLoadPerArea;
    private double? lightingLoadPerRoom;
    private double? humanDensity;
    private int? humanCount;
    private int? humanLoadSh;
    private int? humanLoadLh;
    private int? otherInnerHeatOaPowerConsumptionPerArea;
    private double? otherInnerHeatOaLoadRate;
    private int? otherInnerHeatLargePowerConsumptionPerArea;
    private double? otherInnerHeatLargeLoadRate;
    private double? otherInnerHeatLoadSh;
    private double? otherInnerHeatLoadLh;
    private double? outdoorAirVolumePerPerson;
    private double? ventilationCount;
    private double? designAirVolume;
    private double? outdoorSummerHeatExchangeRate;
    private double? outdoorWinterHeatExchangeRate;
    private int ventilationType;

        [DataMember(Name = "summer_db")]
        public double? SummerDb
        {
            get
            {
                return summerDb;
            }
            set
            {
                summerDb = value;
            }
        }

        [DataMember(Name = "summer_rh")]
        public double? SummerRh
        {
            get
            {
                return summerRh;
            }
            set
            {
                summerRh = value;
            }
        }

        [DataMember(Name = "winter_db")]
        public double? WinterDb
        {
            get
            {
                return winterDb;
            }
            set
            {
                winterDb = value;
            }
        }

        [DataMember(Name = "winter_rh")]
        public double? WinterRh
        {
            get
            {
                return winterRh;
            }
            set
            {
                winterRh = value;
            }
        }

        [DataMember(Name = "lighting_load_per_area")]
        public double? LightingLoadPerArea
        {
            get
            {
                return lightingLoadPerArea;
            }
            set
            {
                lightingLoadPerArea = value;
            }
        }

        [DataMember(Name = "lighting_load_per_room")]
        public double? LightingLoadPerRoom
        {
            get
            {
                return lightingLoadPerRoom;
            }
            set
            {
                lightingLoadPerRoom = value;
            }
        }

        [DataMember(Name = "human_density")]
        public double? HumanDensity
        {
            get
            {
                return humanDensity;
            }
            set
            {
                humanDensity = value;
            }
        }

        [DataMember(Name = "human_count")]
        public int? HumanCount
        {
            get
            {
                return humanCount;
            }
            set
            {
                humanCount = value;
            }
        }

        [DataMember(Name = "human_load_sh")]
        public int? HumanLoadSh
        {
            get
            {
                return humanLoadSh;
            }
            set
            {
                humanLoadSh = value;
            }
        }

        [DataMember(Name = "human_load_lh")]
        public int? HumanLoadLh
        {
            get
            {
                return humanLoadLh;
            }
            set
            {
                humanLoadLh = value;
            }
        }

        [DataMember(Name = "other_inner_heat_oa_power_consumption_per_area")]
        public int? OtherInnerHeatOaPowerConsumptionPerArea
        {
            get
            {
                return otherInnerHeatOaPowerConsumptionPerArea;
            }
            set
            {
                otherInnerHeatOaPowerConsumptionPerArea = value;
            }
        }

        [DataMember(Name = "other_inner_heat_oa_load_rate")]
        public double? OtherInnerHeatOaLoadRate
        {
            get
            {
                return otherInnerHeatOaLoadRate;
            }
            set
            {
                otherInnerHeatOaLoadRate = value;
            }
        }

        [DataMember(Name = "other_inner_heat_large_power_consumption_per_area")]
        public int? OtherInnerHeatLargePowerConsumptionPerArea
        {
            get
            {
                return otherInnerHeatLargePowerConsumptionPerArea;
            }
            set
            {
                otherInnerHeatLargePowerConsumptionPerArea = value;
            }
        }

        [DataMember(Name = "other_inner_heat_large_load_rate")]
        public double? OtherInnerHeatLargeLoadRate
        {
            get
            {
                return otherInnerHeatLargeLoadRate;
            }
            set
            {
                otherInnerHeatLargeLoadRate = value;
            }
        }

        [DataMember(Name = "other_inner_heat_load_sh")]
        public double? OtherInnerHeatLoadSh
        {
            get
            {
                return otherInnerHeatLoadSh;
            }
            set
            {
                otherInnerHeatLoadSh = value;
            }
        }

        [DataMember(Name = "other_inner_heat_load_lh")]
        public double? OtherInnerHeatLoadLh
        {
            get
            {
                return otherInnerHeatLoadLh;
            }
            set
            {
                otherInnerHeatLoadLh = value;
            }
        }

        [DataMember(Name = "outdoor_air_volume_per_person")]
        public double? OutdoorAirVolumePerPerson
        {
            get
            {
                return outdoorAirVolumePerPerson;
            }
            set
            {
                outdoorAirVolumePerPerson = value;
            }
        }

        [DataMember(Name = "ventilation_count")]
        public double? VentilationCount
        {
            get
            {
                return ventilationCount;
            }
            set
            {
                ventilationCount = value;
            }
        }

        [DataMember(Name = "design_air_volume")]
        public double? DesignAirVolume
        {
            get
            {
                return designAirVolume;
            }
            set
            {
                designAirVolume = value;
            }
        }

        [DataMember(Name = "outdoor_summer_heat_exchange_rate")]
        public double? OutdoorSummerHeatExchangeRate
        {
            get
            {
                return outdoorSummerHeatExchangeRate;
            }
            set
            {
                outdoorSummerHeatExchangeRate = value;
            }
        }

        [DataMember(Name = "outdoor_winter_heat_exchange_rate")]
        public double? OutdoorWinterHeatExchangeRate
        {
            get
            {
                return outdoorWinterHeatExchangeRate;
            }
            set
            {
                outdoorWinterHeatExchangeRate = value;
            }
        }

        [DataMember(Name = "ventilation_type")]
        public int VentilationType
        {
            get
            {
                return ventilationType;
            }
            set
            {
                ventilationType = value;
            }
        }
    }

    /// <summary>
    /// Design outdoor conditions for the whole file, read by LoadDesignOutdoorConditionData. Name
    /// fills the first row, the two wind-direction members are codes for the WindDirection table,
    /// and the other members print as numbers or as empty text.
    /// </summary>
    [DataContract]
    public class OutdoorCondition
    {
    private int id;
    private string name;
    private int? summerWindDirection;
    private int? winterWindDirection;
    private double? summerDbHighest;
    private double? summerDbAt09;
    private double? summerDbAt12;
    private double? summerDbAt14;
    private double? summerDbAt16;
    private double? summerXAt09;
    private double? summerXAt12;
    private double? summerXAt14;
    private double? summerXAt16;
    private double? summerRhAt09;
    private double? summerRhAt12;
    private double? summerRhAt14;
    private double? summerRhAt16;
    private double? summerHAt09;
    private double? summerHAt12;
    private double? summerHAt14;
    private double? summerHAt16;
    private double? summerWbAt09;
    private double? summerWbAt12;
    private double? summerWbAt14;
    private double? summerWbAt16;
    private double? winterDb;
    private double? winterX;
    private double? winterRh;
    private double? winterH;
    private double? winterWb;

        [DataMember(Name = "id")]
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [DataMember(Name = "summer_wind_direction")]
        public int? SummerWindDirection
        {
            get
            {
                return summerWindDirection;
            }
            set
            {
                summerWindDirection = value;
            }
        }

        [DataMember(Name = "winter_wind_direction")]
        public int? WinterWindDirection
        {
            get
            {
                return winterWindDirection;
            }
            set
            {
                winterWindDirection = value;
            }
        }

        [DataMember(Name = "summer_db_highest")]
        public double? SummerDbHighest
        {
            get
            {
                return summerDbHighest;
            }
            set
            {
                summerDbHighest = value;
            }
        }

        [DataMember(Name = "summer_db_at09")]
        public double? SummerDbAt09
        {
            get
            {
                return summerDbAt09;
            }
            set
            {
                summerDbAt09 = value;
            }
        }

        [DataMember(Name = "summer_db_at12")]
        public double? SummerDbAt12
        {
            get
            {
                return summerDbAt12;
            }
            set
            {
                summerDbAt12 = value;
            }
        }

        [DataMember(Name = "summer_db_at14")]
        public double? SummerDbAt14
        {
            get
            {
                return summerDbAt14;
            }
            set
            {
                summerDbAt14 = value;
            }
        }

        [DataMember(Name = "summer_db_at16")]
        public double? SummerDbAt16
        {
            get
            {
                return summerDbAt16;
            }
            set
            {
                summerDbAt16 = value;
            }
        }

        [DataMember(Name = "summer_x_at09")]
        public double? SummerXAt09
        {
            get
            {
                return summerXAt09;
            }
            set
            {
                summerXAt09 = value;
            }
        }

        [DataMember(Name = "summer_x_at12")]
        public double? SummerXAt12
        {
            get
            {
                return summerXAt12;
            }
            set
            {
                summerXAt12 = value;
            }
        }

        [DataMember(Name = "summer_x_at14")]
        public double? SummerXAt14
        {
            get
            {
                return summerXAt14;
            }
            set
            {
                summerXAt14 = value;
            }
        }

        [DataMember(Name = "summer_x_at16")]
        public double? SummerXAt16
        {
            get
            {
                return summerXAt16;
            }
            set
            {
                summerXAt16 = value;
            }
        }

        [DataMember(Name = "summer_rh_at09")]
        public double? SummerRhAt09
        {
            get
            {
                return summerRhAt09;
            }
            set
            {
                summerRhAt09 = value;
            }
        }

        [DataMember(Name = "summer_rh_at12")]
        public double? SummerRhAt12
        {
            get
            {
                return summerRhAt12;
            }
            set
            {
                summerRhAt12 = value;
            }
        }

        [DataMember(Name = "summer_rh_at14")]
        public double? SummerRhAt14
        {
            get
            {
                return summerRhAt14;
            }
            set
            {
                summerRhAt14 = value;
            }
        }

        [DataMember(Name = "summer_rh_at16")]
        public double? SummerRhAt16
        {
            get
            {
                return summerRhAt16;
            }
            set
            {
                summerRhAt16 = value;
            }
        }

        [DataMember(Name = "summer_h_at09")]
        public double? SummerHAt09
        {
            get
            {
                return summerHAt09;
            }
            set
            {
                summerHAt09 = value;
            }
        }

        [DataMember(Name = "summer_h_at12")]
        public double? SummerHAt12
        {
            get
            {
                return summerHAt12;
            }
            set
            {
                summerHAt12 = value;
            }
        }

        [DataMember(Name = "summer_h_at14")]
        public double? SummerHAt14
        {
            get
            {
                return summerHAt14;
            }
            set
            {
                summerHAt14 = value;
            }
        }

        [DataMember(Name = "summer_h_at16")]
        public double? SummerHAt16
        {
            get
            {
                return summerHAt16;
            }
            set
            {
                summerHAt16 = value;
            }
        }

        [DataMember(Name = "summer_wb_at09")]
        public double? SummerWbAt09
        {
            get
            {
                return summerWbAt09;
            }
            set
            {
                summerWbAt09 = value;
            }
        }

        [DataMember(Name = "summer_wb_at12")]
        public double? SummerWbAt12
        {
            get
            {
                return summerWbAt12;
            }
            set
            {
                summerWbAt12 = value;
            }
        }

        [DataMember(Name = "summer_wb_at14")]
        public double? SummerWbAt14
        {
            get
            {
                return summerWbAt14;
            }
            set
            {
                summerWbAt14 = value;
            }
        }

        [DataMember(Name = "summer_wb_at16")]
        public double? SummerWbAt16
        {
            get
            {
                return summerWbAt16;
            }
            set
            {
                summerWbAt16 = value;
            }
        }

        [DataMember(Name = "winter_db")]
        public double? WinterDb
        {
            get
            {
                return winterDb;
            }
            set
            {
                winterDb = value;
            }
        }

        [DataMember(Name = "winter_x")]
        public double? WinterX
        {
            get
            {
                return winterX;
            }
            set
            {
                winterX = value;
            }
        }

        [DataMember(Name = "winter_rh")]
        public double? WinterRh
        {
            get
            {
                return winterRh;
            }
            set
            {
                winterRh = value;
            }
        }

        [DataMember(Name = "winter_h")]
        public double? WinterH
        {
            get
            {
                return winterH;
            }
            set
            {
                winterH = value;
            }
        }

        [DataMember(Name = "winter_wb")]
        public double? WinterWb
        {
            get
            {
                return winterWb;
            }
            set
            {
                winterWb = value;
            }
        }
    }

    /// <summary>
    /// One element of a room's shape array. The shape creators require exactly two elements: the
    /// first supplies Shape and an Origin whose X/Y place the outline, and the second supplies
    /// Origin.Z as the depth.
    /// </summary>
    [DataContract]
    public class Rectangle
    {
    private Origin origin;
    private Quaternion quaternion;
    private Shape shapeJson;

        [DataMember(Name = "Origin")]
        public Origin Origin
        {
            get
            {
                return origin;
            }
            set
            {
                origin = value;
            }
        }

        [DataMember(Name = "Quaternion")]
        public Quaternion Quaternion
        {
            get
            {
                return quaternion;
            }
            set
            {
                quaternion = value;
            }
        }

        /// <summary>
        /// The JSON member is named ShapeJson but holds a nested object, which is read directly
        /// into Shape.
        /// </summary>
        [DataMember(Name = "ShapeJson")]
        public Shape Shape
        {
            get
            {
                return shapeJson;
            }
            set
            {
                shapeJson = value;
            }
        }
    }

    /// <summary>
    /// Outline of a room. The shape creators take the outline from Vertexes and skip the room when
    /// that array is null.
    /// </summary>
    [DataContract]
    public class Shape
    {
    private bool closed;
    private Vertex[] excludeVertexes;
    private string key;
    private string shapeType;
    private Vertex[] vertexes;

        [DataMember(Name = "Closed")]
        public bool Closed
        {
            get
            {
                return closed;
            }
            set
            {
                closed = value;
            }
        }

        [DataMember(Name = "ExcludeVertexes")]
        public Vertex[] ExcludeVertexes
        {
            get
            {
                return excludeVertexes;
            }
            set
            {
                excludeVertexes = value;
            }
        }

        [DataMember(Name = "Key")]
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        [DataMember(Name = "ShapeType")]
        public string ShapeType
        {
            get
            {
                return shapeType;
            }
            set
            {
                shapeType = value;
            }
        }

        [DataMember(Name = "Vertexes")]
        public Vertex[] Vertexes
        {
            get
            {
                return vertexes;
            }
            set
            {
                vertexes = value;
            }
        }
    }

    /// <summary>
    /// Placement of a rectangle. For the first rectangle, X/Y shift the outline and Z goes to
    /// CreateRoom's floor height lookup. For the second rectangle, only Z is used, as the depth.
    /// </summary>
    [DataContract]
    public class Origin
    {
    private double x;
    private double y;
    private double z;

        [DataMember(Name = "X")]
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        [DataMember(Name = "Y")]
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        [DataMember(Name = "Z")]
        public double Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }
    }

    /// <summary>
    /// Four components read from the shape JSON alongside Origin.
    /// </summary>
    [DataContract]
    public class Quaternion
    {
    private double w;
    private double x;
    private double y;
    private double z;

        [DataMember(Name = "W")]
        public double W
        {
            get
            {
                return w;
            }
            set
            {
                w = value;
            }
        }

        [DataMember(Name = "X")]
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        [DataMember(Name = "Y")]
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        [DataMember(Name = "Z")]
        public double Z
        {
            get
            {
                return z;
            }
            set
            {
                z = value;
            }
        }
    }

    /// <summary>
    /// A two-dimensional outline point. The creators give it Z 0 for zones and the floor height for
    /// solids.
    /// </summary>
    [DataContract]
    public class Vertex
    {
    private double x;
    private double y;

        [DataMember(Name = "X")]
        public double X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        [DataMember(Name = "Y")]
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }
    }

    /// <summary>
    /// Its four members have the same names as the four data-type choices read from the selection
    /// dialog.
    /// </summary>
    public enum LoadDataType
    {
      RoomSpecification,
      AirConditionSpecification,
      AirConditionLoadCalculationResults,
      DesignOutdoorCondition
    }
  }
}
