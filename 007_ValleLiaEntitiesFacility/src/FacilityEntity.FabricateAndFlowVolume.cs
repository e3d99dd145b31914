/*
 * Holds the fabrication, flow and emergency-lighting members of FacilityEntity. Four
 * fabrication-method string properties treat "reset" as a request to clear. They store numbers in
 * a normalized form and copy each change between a Joint and any connected Pipe whose start and
 * end points are near each other. Fabrication data is kept in a dictionary with one entry per
 * numbering type. GetBendRouteParameter copies part properties and method values into a
 * SettingsProvider, and SetBendRouteParameter writes them back, resetting any that are absent.
 * Emergency-lighting getters fall back to a throwaway default setting when none is stored. Most
 * setters return early when the value is unchanged and call Backup before changing state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
  {
    /// <summary>
    /// 教習法：拡管
    /// </summary>
    public string MethodDBExpansion {
      // Returns null when no methodDB has been created yet, as well as when Expansion itself is
      // null.
      get {
        return this.methodDB?.Expansion;
      }
      set {
        // "reset" is a sentinel that clears the value, and it is a no-op when nothing is stored.
        // The early return below compares raw strings, so "2.50" against a stored "2.5" does not
        // match and the value is rewritten. When nothing is stored, even an equal value goes on to
        // be written.
        if (value == "reset") {
          if (MethodDBExpansion == null) {
            GC.KeepAlive(this);
            return;
          }
        }
        else if (MethodDBExpansion != null && this.MethodDBExpansion == value) {
          GC.KeepAlive(this);
          return;
        }
        // Backup(true) runs before the fabrication data or the method value is touched, so
        // everything changed below follows it.
        Backup(true);
        // If CheckEqualSystematicNumber reports true, the fabrication data is cleared and a
        // message is shown before the new value is written.
        if (CheckEqualSystematicNumber()) {
          ClearFabricate();
          ShowClearSystematicNumberMsg();
        }
        // Normalizes the input. "reset" becomes null and "" stays "". Any other string is parsed
        // and reformatted with double.ToString under the current culture, so "2.50" is stored as
        // "2.5" and "3" stays "3".
        string text = value;
        if (value == "reset") {
          text = null;
        }
        else if (value != "") {
          double parsedValue = StringConvert.ToDouble(value);
          text = parsedValue.ToString();
        }
        // methodDB is created lazily, on the first method value that gets written.
        if (this.methodDB == null) {
          this.methodDB = new MethodDB();
        }
        this.methodDB.Expansion = text;
        // Uses an exact type match, so subclasses of Pipe or Joint take neither branch. A Pipe
        // whose endpoints are near each other passes the stored text to every connected Joint.
        if (GetType() == typeof(Pipe)) {
          Pipe pipe = this as Pipe;
          Point endPoint = pipe.EndPoint;
          Point startPoint = pipe.StartPoint;
          if (startPoint.IsNear(endPoint)) {
            List<FacilityEntity> connectEntity = GetConnectEntity(null, false);
            for (int i = 0; i < connectEntity.Count; i++) {
              if (connectEntity[i].GetType() == typeof(Joint)) {
                // The neighbour is updated through SetMethodExpansionDB rather than through this
                // property.
                connectEntity[i].SetMethodExpansionDB(text);
              }
            }
          }
        }
        else if (GetType() == typeof(Joint)) {
          // Mirror of the Pipe branch: a Joint passes the stored text to each connected Pipe whose
          // start and end points are near each other.
          List<FacilityEntity> connectEntity2 = GetConnectEntity(null, true);
          for (int j = 0; j < connectEntity2.Count; j++) {
            if (connectEntity2[j].GetType() == typeof(Pipe)) {
              Pipe pipe2 = connectEntity2[j] as Pipe;
              if (!(pipe2 == null)) {
                Point endPoint2 = pipe2.EndPoint;
                Point startPoint2 = pipe2.StartPoint;
                if (startPoint2.IsNear(endPoint2)) {
                  pipe2.SetMethodExpansionDB(text);
                }
              }
            }
          }
        }
        // GC.KeepAlive keeps this object reachable up to this point. The same call recurs
        // throughout the file.
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Follows the same reset, normalization, systematic-number check and Pipe/Joint propagation as
    /// MethodDBExpansion, applied to methodDB.Clincher.
    /// </summary>
    public string MethodDBClincher {
      get {
        return this.methodDB?.Clincher;
      }
      set {
        if (value == "reset") {
          if (MethodDBClincher == null) {
            GC.KeepAlive(this);
            return;
          }
        }
        else if (MethodDBClincher != null && this.MethodDBClincher == value) {
          GC.KeepAlive(this);
          return;
        }
        Backup(true);
        if (CheckEqualSystematicNumber()) {
          ClearFabricate();
          ShowClearSystematicNumberMsg();
        }
        string text = value;
        if (value == "reset") {
          text = null;
        }
        else if (!string.IsNullOrEmpty(value)) {
          double parsedValue = StringConvert.ToDouble(value);
          text = parsedValue.ToString();
        }
        if (this.methodDB == null) {
          this.methodDB = new MethodDB();
        }
        this.methodDB.Clincher = text;
        if (GetType() == typeof(Pipe)) {
          Pipe pipe = this as Pipe;
          Point endPoint = pipe.EndPoint;
          Point startPoint = pipe.StartPoint;
          if (startPoint.IsNear(endPoint)) {
            List<FacilityEntity> connectEntity = GetConnectEntity(null, false);
            for (int i = 0; i < connectEntity.Count; i++) {
              if (connectEntity[i].GetType() == typeof(Joint)) {
                connectEntity[i].SetMethodClincherDB(text);
              }
            }
          }
        }
        else if (GetType() == typeof(Joint)) {
          List<FacilityEntity> connectEntity2 = GetConnectEntity(null, true);
          for (int j = 0; j < connectEntity2.Count; j++) {
            if (connectEntity2[j].GetType() == typeof(Pipe)) {
              Pipe pipe2 = connectEntity2[j] as Pipe;
              if (!(pipe2 == null)) {
                Point endPoint2 = pipe2.EndPoint;
                Point startPoint2 = pipe2.StartPoint;
                if (startPoint2.IsNear(endPoint2)) {
                  pipe2.SetMethodClincherDB(text);
                }
              }
            }
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 教習法：曲げ
    /// </summary>
    public string MethodDBBend {
      get {
        return this.methodDB?.Bend;
      }
      set {
        if (value == "reset") {
          if (MethodDBBend == null) {
            GC.KeepAlive(this);
            return;
          }
        }
        else if (MethodDBBend != null && this.MethodDBBend == value) {
          GC.KeepAlive(this);
          return;
        }
        Backup(true);
        if (CheckEqualSystematicNumber()) {
          ClearFabricate();
          ShowClearSystematicNumberMsg();
        }
        string text = value;
        if (value == "reset") {
          text = null;
        }
        else if (value != "") {
          double parsedValue = StringConvert.ToDouble(value);
          text = parsedValue.ToString();
        }
        if (this.methodDB == null) {
          this.methodDB = new MethodDB();
        }
        this.methodDB.Bend = text;
        if (GetType() == typeof(Pipe)) {
          Pipe pipe = this as Pipe;
          Point endPoint = pipe.EndPoint;
          Point startPoint = pipe.StartPoint;
          if (startPoint.IsNear(endPoint)) {
            List<FacilityEntity> connectEntity = GetConnectEntity(null, false);
            for (int i = 0; i < connectEntity.Count; i++) {
              if (connectEntity[i].GetType() == typeof(Joint)) {
                connectEntity[i].SetMethodBendDB(text);
              }
            }
          }
        }
        else if (GetType() == typeof(Joint)) {
          List<FacilityEntity> connectEntity2 = GetConnectEntity(null, true);
          for (int j = 0; j < connectEntity2.Count; j++) {
            if (connectEntity2[j].GetType() == typeof(Pipe)) {
              Pipe pipe2 = connectEntity2[j] as Pipe;
              if (!(pipe2 == null)) {
                Point endPoint2 = pipe2.EndPoint;
                Point startPoint2 = pipe2.StartPoint;
                if (startPoint2.IsNear(endPoint2)) {
                  pipe2.SetMethodBendDB(text);
                }
              }
            }
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 教習法：面取り
    /// </summary>
    public string MethodDBBurring {
      get {
        return this.methodDB?.Burring;
      }
      set {
        if (value == "reset") {
          if (MethodDBBurring == null) {
            GC.KeepAlive(this);
            return;
          }
        }
        else if (MethodDBBurring != null && this.MethodDBBurring == value) {
          GC.KeepAlive(this);
          return;
        }
        Backup(true);
        if (CheckEqualSystematicNumber()) {
          ClearFabricate();
          ShowClearSystematicNumberMsg();
        }
        string text = value;
        if (value == "reset") {
          text = null;
        }
        else if (value != "") {
          double parsedValue = StringConvert.ToDouble(value);
          text = parsedValue.ToString();
        }
        if (this.methodDB == null) {
          this.methodDB = new MethodDB();
        }
        this.methodDB.Burring = text;
        if (GetType() == typeof(Pipe)) {
          Pipe pipe = this as Pipe;
          Point endPoint = pipe.EndPoint;
          Point startPoint = pipe.StartPoint;
          if (startPoint.IsNear(endPoint)) {
            List<FacilityEntity> connectEntity = GetConnectEntity(null, false);
            for (int i = 0; i < connectEntity.Count; i++) {
              if (connectEntity[i].GetType() == typeof(Joint)) {
                connectEntity[i].SetMethodBurringDB(text);
              }
            }
          }
        }
        else if (GetType() == typeof(Joint)) {
          List<FacilityEntity> connectEntity2 = GetConnectEntity(null, true);
          for (int j = 0; j < connectEntity2.Count; j++) {
            if (connectEntity2[j].GetType() == typeof(Pipe)) {
              Pipe pipe2 = connectEntity2[j] as Pipe;
              if (!(pipe2 == null)) {
                Point endPoint2 = pipe2.EndPoint;
                Point startPoint2 = pipe2.StartPoint;
                if (startPoint2.IsNear(endPoint2)) {
                  pipe2.SetMethodBurringDB(text);
                }
              }
            }
          }
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Finds or creates the fabrication entry for the numbering type, creating the dictionary if
    /// needed. It then passes both joint flags to that entry. Backup is called unconditionally,
    /// even when the entry already holds these flags.
    /// </summary>
    public void SetUnitChartUse(YFabricateData.NumberingTypeFlag numberingType, [MarshalAs(UnmanagedType.U1)] bool beforeJoint, [MarshalAs(UnmanagedType.U1)] bool nextJoint)
    {
      Backup();
      if (this.yFabricateDatas == null) {
        this.yFabricateDatas = new Dictionary<string, YFabricateData>();
      }
      // Entries are keyed by the string from get_SystematicDicKey, so numbering types that map to
      // the same key share one entry.
      string systematicDicKey = YFabricateData.get_SystematicDicKey(numberingType);
      if (!this.yFabricateDatas.ContainsKey(systematicDicKey)) {
        YFabricateData value = new YFabricateData();
        this.yFabricateDatas.Add(systematicDicKey, value);
      }
      this.yFabricateDatas[systematicDicKey].SetUnitChartUse(beforeJoint, nextJoint);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// SetUnitChartUse for the default numbering (NoSet).
    /// </summary>
    public void SetUnitChartUse([MarshalAs(UnmanagedType.U1)] bool beforeJoint, [MarshalAs(UnmanagedType.U1)] bool nextJoint)
    {
      // Passes the two flags to the overload above with NumberingTypeFlag.NoSet.
      SetUnitChartUse(YFabricateData.NumberingTypeFlag.NoSet, beforeJoint, nextJoint);
    }

    /// <summary>
    /// 製作情報を削除する。
    /// </summary>
    /// <param name="numberingType">NumberingTypeFlag 番号区分種別</param>
    public void RemoveFabricateData(YFabricateData.NumberingTypeFlag numberingType)
    {
      // Backup runs only when an entry for the key actually exists and is removed. A missing
      // dictionary, an empty one or an absent key leaves state untouched.
      string systematicDicKey;
      if (this.yFabricateDatas == null || this.yFabricateDatas.Count == 0) {
        GC.KeepAlive(this);
      }
      else {
        systematicDicKey = YFabricateData.get_SystematicDicKey(numberingType);
        if (!this.yFabricateDatas.ContainsKey(systematicDicKey)) {
          GC.KeepAlive(this);
        }
        else {
          Backup();
          this.yFabricateDatas.Remove(systematicDicKey);
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 製作情報を初期化する。
    /// </summary>
    public void ClearFabricateDatas()
    {
      // An absent or already empty dictionary returns without calling Backup.
      if (this.yFabricateDatas == null || this.yFabricateDatas.Count == 0) {
        GC.KeepAlive(this);
        return;
      }
      Backup();
      this.yFabricateDatas.Clear();
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 製作情報を追加する。
    /// </summary>
    /// <param name="yFabricateData">製作図Tag情報設定</param>
    public void AddFabricateDatas(YFabricateData yFabricateData)
    {
      // A null argument does nothing. Otherwise the entry is stored under the key for its own
      // PipeNumberingType, replacing any earlier entry with that key rather than throwing as Add
      // would.
      if (yFabricateData != null) {
        Backup();
        if (this.yFabricateDatas == null) {
          this.yFabricateDatas = new Dictionary<string, YFabricateData>();
        }
        string systematicDicKey = YFabricateData.get_SystematicDicKey(yFabricateData.PipeNumberingType);
        this.yFabricateDatas[systematicDicKey] = yFabricateData;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Returns TopFabricateData, first adding a NoSet entry when that is null. The result is
    /// re-read through TopFabricateData after the add, so the caller gets whatever that property
    /// selects, not necessarily the new object.
    /// </summary>
    public YFabricateData CreateTopFabricateData()
    {
      YFabricateData yFabricateData = TopFabricateData;
      if (yFabricateData == null) {
        YFabricateData yFabricateData2 = new YFabricateData();
        yFabricateData2.PipeNumberingType = YFabricateData.NumberingTypeFlag.NoSet;
        AddFabricateDatas(yFabricateData2);
        yFabricateData = TopFabricateData;
      }
      return yFabricateData;
    }

    /// <summary>
    /// Assigns EntityTypeName directly, with none of the Backup or change checks the other setters
    /// here perform.
    /// </summary>
    public void SetEntityTypeNameNoRevice(string name)
    {
      EntityTypeName = name;
    }

    public void GetBendRouteParameter(SettingsProvider @params)
    {
      if (@params == null) {
        return;
      }
      foreach (string propertyID in GetPropertyIDs()) {
        if (propertyID.Contains("Parts.") && GetPropertyState(propertyID) == PropertyState.Normal) {
          // Replace removes every "Parts." occurrence, and Contains matches it anywhere in the ID.
          // "Parts.Length", for example, becomes "Length" before GetParameterNameWithoutUnit
          // strips any unit part.
          string text = propertyID.Replace("Parts.", "");
          text = PartsEntity.GetParameterNameWithoutUnit(text);
          if (!@params.ContainsKey(text) && ContainsPropertyDatas(text)) {
            @params[text] = GetPropertyValue(text);
          }
        }
      }
      // Method values are exported only for pipes, and only when non-empty. Null and "" are both
      // skipped, so a value cleared to "" is not written.
      if (IsPipe()) {
        if (!@params.ContainsKey("MethodWeld") && !string.IsNullOrEmpty(MethodDBWeld)) {
          string key = "MethodWeld";
          @params[key] = MethodDBWeld;
        }
        if (!@params.ContainsKey("MethodFlare") && !string.IsNullOrEmpty(MethodDBFlare)) {
          string key = "MethodFlare";
          @params[key] = MethodDBFlare;
        }
        if (!@params.ContainsKey("MethodGrooving") && !string.IsNullOrEmpty(MethodDBGrooving)) {
          string key = "MethodGrooving";
          @params[key] = MethodDBGrooving;
        }
        if (!@params.ContainsKey("MethodExpansion") && !string.IsNullOrEmpty(MethodDBExpansion)) {
          string key = "MethodExpansion";
          @params[key] = MethodDBExpansion;
        }
        if (!@params.ContainsKey("MethodClincher") && !string.IsNullOrEmpty(MethodDBClincher)) {
          string key = "MethodClincher";
          @params[key] = MethodDBClincher;
        }
        if (!@params.ContainsKey("MethodBend") && !string.IsNullOrEmpty(MethodDBBend)) {
          string key = "MethodBend";
          @params[key] = MethodDBBend;
        }
        if (!@params.ContainsKey("MethodBurring") && !string.IsNullOrEmpty(MethodDBBurring)) {
          string key = "MethodBurring";
          @params[key] = MethodDBBurring;
        }
      }
      GC.KeepAlive(this);
    }

    public void SetBendRouteParameter(SettingsProvider @params)
    {
      if (@params == null) {
        return;
      }
      foreach (string propertyID in GetPropertyIDs()) {
        if (propertyID.Contains("Parts.") && GetPropertyState(propertyID) == PropertyState.Normal) {
          string text = propertyID.Replace("Parts.", "");
          text = PartsEntity.GetParameterNameWithoutUnit(text);
          if (@params.ContainsKey(text)) {
            SetParameter(text, @params[text]);
          }
          else {
            ResetPropertyValue(text);
          }
        }
      }
      // Defaulting to "reset" means a key missing from @params clears the stored method value
      // instead of leaving it as it was.
      string methodWeld = "reset";
      if (@params.ContainsKey("MethodWeld")) {
        methodWeld = @params["MethodWeld"];
      }
      MethodDBWeld = methodWeld;
      string methodFlare = "reset";
      if (@params.ContainsKey("MethodFlare")) {
        methodFlare = @params["MethodFlare"];
      }
      MethodDBFlare = methodFlare;
      string methodGrooving = "reset";
      if (@params.ContainsKey("MethodGrooving")) {
        methodGrooving = @params["MethodGrooving"];
      }
      MethodDBGrooving = methodGrooving;
      string methodExpansion = "reset";
      if (@params.ContainsKey("MethodExpansion")) {
        methodExpansion = @params["MethodExpansion"];
      }
      MethodDBExpansion = methodExpansion;
      string methodClincher = "reset";
      if (@params.ContainsKey("MethodClincher")) {
        methodClincher = @params["MethodClincher"];
      }
      MethodDBClincher = methodClincher;
      string methodBend = "reset";
      if (@params.ContainsKey("MethodBend")) {
        methodBend = @params["MethodBend"];
      }
      MethodDBBend = methodBend;
      string methodBurring = "reset";
      if (@params.ContainsKey("MethodBurring")) {
        methodBurring = @params["MethodBurring"];
      }
      MethodDBBurring = methodBurring;
    }

    /// <summary>
    /// Returns only the outside diameter from GetFlangeSize, discarding taper and mode. The result
    /// is 0.0 when the flange-type property is disabled or there are no chained items.
    /// </summary>
    public double FablicateFlangeSize()
    {
      if (!EnablePropertyFlangeType) {
        return 0.0;
      }
      if (ChainedItems.Count == 0) {
        GC.KeepAlive(this);
        return 0.0;
      }
      // Prefers the chained item with key 1. If get_ChainedItem returns null, the first value the
      // dictionary enumerates is used, which always exists because Count was checked above.
      ChainedItem chainedItem = get_ChainedItem(1);
      double flange_outsidedia = 0.0;
      double flange_mode = 0.0;
      double flange_taper = 0.0;
      if (chainedItem == null) {
        Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = ChainedItems.Values.GetEnumerator();
        if (enumerator.MoveNext()) {
          chainedItem = enumerator.Current;
        }
      }
      GetFlangeSize(chainedItem, ref flange_outsidedia, ref flange_taper, ref flange_mode);
      return flange_outsidedia;
    }

    /// <summary>
    /// 流量を返す。(コンテナの場合は、流量分布を掛ける)
    /// </summary>
    public double FlowVolume {
      // Ducts always read 0. The result is scaled by FlowVolumeDistribution. For an entity outside
      // a container (ContainerID 0) whose flowVolume is 0, the input value is used instead. For
      // example, a distribution of 0.5, flowVolume 0 and input 40 read as 20. The setter stores
      // the unscaled value, so setting 100 at a distribution of 0.5 reads back as 50.
      get {
        if (IsDuct()) {
          return 0.0;
        }
        if (ContainerID == 0 && this.flowVolume == 0.0 && this.flowVolumeInput != 0.0) {
          return FlowVolumeDistribution * this.flowVolumeInput;
        }
        return FlowVolumeDistribution * this.flowVolume;
      }
      set {
        if (this.flowVolume != value) {
          Backup();
          this.flowVolume = value;
        }
      }
    }

    /// <summary>
    /// 風量を返す。(コンテナの場合は、流量分布を掛ける)
    /// </summary>
    public double AirVolume {
      // Pipes always read 0. Outside a container, airVolumeInput is always used, even when
      // airVolume is non-zero, unlike FlowVolume, which falls back only when the computed value is
      // 0. Both branches are scaled by FlowVolumeDistribution.
      get {
        if (IsPipe()) {
          return 0.0;
        }
        if (ContainerID == 0) {
          return FlowVolumeDistribution * this.airVolumeInput;
        }
        return FlowVolumeDistribution * this.airVolume;
      }
      set {
        if (this.airVolume != value) {
          Backup();
          this.airVolume = value;
        }
      }
    }

    /// <summary>
    /// 流量を返す。
    /// </summary>
    public double FlowVolumeWithoutDistribution {
      // Same source as FlowVolume but without the distribution factor or the input fallback.
      get {
        if (IsDuct()) {
          return 0.0;
        }
        return this.flowVolume;
      }
    }

    /// <summary>
    /// 風量を返す。
    /// </summary>
    public double AirVolumeWithoutDistribution {
      // Same source as AirVolume for containers, unscaled, with no switch to the input value.
      get {
        if (IsPipe()) {
          return 0.0;
        }
        return this.airVolume;
      }
    }

    /// <summary>
    /// コンテナ流量分布(関数は電気設備、室内機用)
    /// </summary>
    public double FlowVolumeDistribution {
      // The factor that FlowVolume and AirVolume multiply by. Values outside 0..1 are silently
      // ignored, so setting 1.2 leaves the previous factor in place.
      get {
        return this.flowVolumeDistribution;
      }
      set {
        if (this.flowVolumeDistribution != value && !(value < 0.0) && !(value > 1.0)) {
          Backup();
          this.flowVolumeDistribution = value;
        }
      }
    }

    /// <summary>
    /// 流量を返す。
    /// </summary>
    public double FlowVolumeInput {
      // The setter compares against the getter, which reads 0 for ducts. On a duct, setting 0 is a
      // no-op, while a non-zero value is stored but still reads back as 0.
      get {
        if (IsDuct()) {
          return 0.0;
        }
        return this.flowVolumeInput;
      }
      set {
        if (FlowVolumeInput != value) {
          Backup();
          this.flowVolumeInput = value;
        }
      }
    }

    /// <summary>
    /// 風量を返す。
    /// </summary>
    public double AirVolumeInput {
      // Mirror of FlowVolumeInput for air volume, with pipes reading 0.
      get {
        if (IsPipe()) {
          return 0.0;
        }
        return this.airVolumeInput;
      }
      set {
        if (AirVolumeInput != value) {
          Backup();
          this.airVolumeInput = value;
        }
      }
    }

    /// <summary>
    /// 流量と風量を流量分布で割り自動配分する
    /// </summary>
    public bool AutoDistributeCalcVolume {
      // MarshalAs U1 marshals the bool as a single byte. This flag only stores the setting, with
      // Backup on change.
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return this.autoDistributeCalcVolume;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        if (this.autoDistributeCalcVolume != value) {
          Backup();
          this.autoDistributeCalcVolume = value;
        }
      }
    }

    /// <summary>
    /// 送り管の始点側に書く場合、反転する
    /// </summary>
    public bool ReverseFlowDirectionDisplay {
      // A stored flag with Backup on change. CalcVolumeSetSide toggles it.
      [return: MarshalAs(UnmanagedType.U1)]
      get {
        return this.reverseFlowDirectionDisplay;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        if (this.reverseFlowDirectionDisplay != value) {
          Backup();
          this.reverseFlowDirectionDisplay = value;
        }
      }
    }

    /// <summary>
    /// 計算書を記入する面
    /// </summary>
    public ChainedItem.FlowDirection CalcVolumeSetSide {
      // Has no field of its own. The getter maps IsReverseFlowDirection() true to Positive and
      // false to Negative. The setter flips ReverseFlowDirectionDisplay only when the requested
      // side differs from the current one, so assigning the current side does nothing.
      get {
        ChainedItem.FlowDirection flowDirection = (!IsReverseFlowDirection()) ? ChainedItem.FlowDirection.Negative : ChainedItem.FlowDirection.Positive;
        return flowDirection;
      }
      set {
        if (CalcVolumeSetSide != value) {
          ReverseFlowDirectionDisplay = !ReverseFlowDirectionDisplay;
        }
      }
    }

    /// <summary>
    /// フロー表示線の方向ベクトル
    /// </summary>
    public Point FlowDispRouteVector {
      // Returns Point.Empty outside a container, for non-route entities and when the container
      // node cannot be found. Otherwise it returns the node's movement vector, negated when
      // IsReverseFlowDirection() is true.
      get
      {
        if (ContainerID == 0) {
          Point result2 = Point.Empty;
          GC.KeepAlive(this);
          return result2;
        }
        if (!IsRoute()) {
          Point result3 = Point.Empty;
          GC.KeepAlive(this);
          return result3;
        }
        Container container = null;
        // GetContainerNode also fills container through the ref argument, and both results must be
        // non-null for a vector to be returned.
        ContainerNode containerNode = GetContainerNode(ref container);
        if (container != null && containerNode != null) {
          Point result;
          if (IsReverseFlowDirection()) {
            result = -containerNode.Movement.Vector;
          }
          else {
            result = containerNode.Movement.Vector;
          }
          GC.KeepAlive(this);
          return result;
        }
        Point result4 = Point.Empty;
        GC.KeepAlive(this);
        return result4;
      }
    }

    /// <summary>
    /// ビューポート名
    /// </summary>
    public string ViewportName {
      // Backup runs only when the new name differs from the stored one.
      get {
        return this.viewportName;
      }
      set {
        if (this.viewportName == value) {
          GC.KeepAlive(this);
        }
        else {
          Backup();
          this.viewportName = value;
        }
      }
    }

    /// <summary>
    /// 誘導灯設定
    /// </summary>
    public bool IsEmergencyLighting {
      // No separate flag is kept: emergency lighting is on exactly when a setting object exists.
      // Turning it on creates a fresh default setting. Turning it off disposes the setting if it
      // is IDisposable and drops it, losing its colour, width, paint and heights.
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.emergencyLightingSetting != null;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        if (IsEmergencyLighting != value) {
          Backup();
          if (value) {
            this.emergencyLightingSetting = new EmergencyLightingSetting();
          }
          else {
            (this.emergencyLightingSetting as IDisposable)?.Dispose();
            this.emergencyLightingSetting = null;
          }
        }
      }
    }

    /// <summary>
    /// 照度基準連動モードか
    /// </summary>
    public bool EmergencyLighting1LuxMode {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // When no setting is stored, a temporary default instance answers the query and is not
        // kept. The other emergency-lighting getters below do the same.
        return (this.emergencyLightingSetting ?? new EmergencyLightingSetting()).IsIlluminance1LuxMode(this);
      }
    }

    /// <summary>
    /// ▲1の照度を表示するか
    /// </summary>
    public bool EmergencyLightingAd1Visible {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
        // The shape types are taken from this entity, then tested for the area type.
        bool result = obj.IsIlluminanceAreaAd1(obj.ElectricLightShapeTypes(this));
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 常1の照度を表示するか
    /// </summary>
    public bool EmergencyLightingB1Visible {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
        bool result = obj.IsIlluminanceAreaB1(obj.ElectricLightShapeTypes(this));
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// ☆1の照度を表示するか
    /// </summary>
    public bool EmergencyLightingBd1Visible {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
        bool result = obj.IsIlluminanceAreaBd1(obj.ElectricLightShapeTypes(this));
        GC.KeepAlive(this);
        return result;
      }
    }

    /// <summary>
    /// 照度範囲の色
    /// </summary>
    public short EmergencyLightingRangeColor {
      // The setter creates a setting when none exists, which also makes IsEmergencyLighting read
      // true.
      get
      {
        short color = (this.emergencyLightingSetting ?? new EmergencyLightingSetting()).Color;
        GC.KeepAlive(this);
        return color;
      }
      set {
        if (EmergencyLightingRangeColor != value) {
          Backup();
          if (this.emergencyLightingSetting == null) {
            this.emergencyLightingSetting = new EmergencyLightingSetting();
          }
          this.emergencyLightingSetting.Color = value;
          GC.KeepAlive(this);
        }
      }
    }
    /// <summary>
    /// Same pattern as EmergencyLightingRangeColor, for the range width. Setting a new width
    /// attaches a setting if there was none.
    /// </summary>
    public short EmergencyLightingRangeWidth {
      get
      {
        short width = (this.emergencyLightingSetting ?? new EmergencyLightingSetting()).Width;
        GC.KeepAlive(this);
        return width;
      }
      set {
        if (EmergencyLightingRangeWidth != value) {
          Backup();
          if (this.emergencyLightingSetting == null) {
            this.emergencyLightingSetting = new EmergencyLightingSetting();
          }
          this.emergencyLightingSetting.Width = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// Same pattern as EmergencyLightingRangeColor, for the paint flags.
    /// </summary>
    public PaintFlags EmergencyLightingRangePaint {
      get
      {
        PaintFlags paint = (this.emergencyLightingSetting ?? new EmergencyLightingSetting()).Paint;
        GC.KeepAlive(this);
        return paint;
      }
      set {
        if (EmergencyLightingRangePaint != value) {
          Backup();
          if (this.emergencyLightingSetting == null) {
            this.emergencyLightingSetting = new EmergencyLightingSetting();
          }
          this.emergencyLightingSetting.Paint = value;
          GC.KeepAlive(this);
        }
      }
    }

    /// <summary>
    /// 照度情報入力形式を手入力に設定または、自動算出に設定
    /// </summary>
    public bool EmergencyLightingManualed {
      // The setter never writes IsManualed itself. When the value differs, it calls
      // SwitchAutoToManual with the floor-corrected height, and it makes the same call whether
      // true or false is requested.
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool isManualed = (this.emergencyLightingSetting ?? new EmergencyLightingSetting()).IsManualed;
        GC.KeepAlive(this);
        return isManualed;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set {
        if (EmergencyLightingManualed != value) {
          Backup();
          if (this.emergencyLightingSetting == null) {
            this.emergencyLightingSetting = new EmergencyLightingSetting();
          }
          // Converts the base point's Z to a height relative to BaseFloorName, which the setting's
          // height calculations take as input.
          double reviceHeightFromFloor = base.FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
          this.emergencyLightingSetting.SwitchAutoToManual(this, reviceHeightFromFloor);
        }
      }
    }
    /// <summary>
    /// Formats the height through ToStringBlankZero. The setter skips only when already in manual
    /// mode with equal text. It attaches a setting before parsing, so text that parses to 0 returns
    /// without Backup but still leaves a setting attached.
    /// </summary>
    public string EmergencyLightingHeightText {
      get {
        EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
        double reviceHeightFromFloor = base.FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
        string result = obj.ToStringBlankZero(obj.GetRecruitmentHeight(this, reviceHeightFromFloor));
        GC.KeepAlive(this);
        return result;
      }
      set {
        if (EmergencyLightingManualed && EmergencyLightingHeightText == value) {
          GC.KeepAlive(this);
          return;
        }
        if (this.emergencyLightingSetting == null) {
          this.emergencyLightingSetting = new EmergencyLightingSetting();
        }
        // A value parsing to 0 is treated as no input and nothing is stored.
        float recruitmentHeight = StringConvert.ToSingle(value);
        if (recruitmentHeight == 0f) {
          GC.KeepAlive(this);
          return;
        }
        Backup();
        this.emergencyLightingSetting.RecruitmentHeight = recruitmentHeight;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// dataType 1 to 4 select A1, Ad1, B1 and Bd1 in that order, each formatted with
    /// ToStringBlankZero. Any other number falls to GetBrightestText.
    /// </summary>
    public string get_EmergencyLightingBrightestText(int dataType)
    {
      EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
      double reviceHeightFromFloor = base.FloorHeightSetting.GetReviceHeightFromFloor(BasePoint.Z, BaseFloorName);
      switch (dataType) {
        case 1: {
          string result = obj.ToStringBlankZero(obj.GetBrightestA1(this, reviceHeightFromFloor));
          GC.KeepAlive(this);
          return result;
        }
        case 2: {
          string result = obj.ToStringBlankZero(obj.GetBrightestAd1(this, reviceHeightFromFloor));
          GC.KeepAlive(this);
          return result;
        }
        case 3: {
          string result = obj.ToStringBlankZero(obj.GetBrightestB1(this, reviceHeightFromFloor));
          GC.KeepAlive(this);
          return result;
        }
        case 4: {
          string result = obj.ToStringBlankZero(obj.GetBrightestBd1(this, reviceHeightFromFloor));
          GC.KeepAlive(this);
          return result;
        }
        default: {
          string brightestText = obj.GetBrightestText(this, reviceHeightFromFloor);
          GC.KeepAlive(this);
          return brightestText;
        }
      }
    }

    /// <summary>
    /// Equal text or a value that parses to 0 returns early. For a dataType outside 1 to 4, Backup
    /// still runs and a setting may be attached, but the switch stores nothing.
    /// </summary>
    public void set_EmergencyLightingBrightestText(int dataType, string value)
    {
      // With no stored setting, a new one is attached once a value is really stored.
      EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
      if (get_EmergencyLightingBrightestText(dataType) == value) {
        GC.KeepAlive(this);
        return;
      }
      double brightnessValue = StringConvert.ToDouble(value);
      if (brightnessValue == 0.0) {
        GC.KeepAlive(this);
        return;
      }
      Backup();
      if (this.emergencyLightingSetting == null) this.emergencyLightingSetting = obj;
      switch (dataType) {
        case 1:
          obj.SetBrightestA1(brightnessValue);
          break;
        case 2:
          obj.SetBrightestAd1(brightnessValue);
          break;
        case 3:
          obj.SetBrightestB1(brightnessValue);
          break;
        case 4:
          obj.SetBrightestBd1(brightnessValue);
          break;
      }
    }

    /// <summary>
    /// Visibility is looked up per view ID. A temporary default setting answers when none is
    /// stored.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool get_EmergencyLightingBrightestVisible(uint viewID)
    {
      EmergencyLightingSetting obj = this.emergencyLightingSetting ?? new EmergencyLightingSetting();
      bool result = obj.get_BrightestVisible(viewID);
      GC.KeepAlive(this);
      return result;
    }
  }

}
