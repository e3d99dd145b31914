/*
 * Holds the rule settings for one beam penetration area and computes penetration lengths, sleeve
 * diameters and sleeve spacing from them. Each rule group pairs Checked flags with numeric values.
 * The GetLength methods and GetSleeveMinDistance take the largest of the candidates whose flag is
 * on and whose value is positive, and the Enable methods report whether a group has any flag on at
 * all. Two BeamPenetrationSleeveSettings instances, one for each PeneterationAreaKbn value, are
 * created in the constructor and afterwards only changed in place. Load and Save move every field
 * through a SettingsProvider under keys prefixed with BeamPenetrationArea.{index}., and the SetDef
 * methods overwrite the fields with fixed presets.
 */
using System;
using System.Linq;

namespace ValleLia.Tools
{
  public class BeamPenetrationArea
  {
    /// <summary>
    /// Selects which of the two sleeve setting sets a call works on: General (0) or Small (1).
    /// </summary>
    public enum PeneterationAreaKbn : int
    {
      General = 0, Small = 1
    }
    /// <summary>
    /// Not assigned by the constructor, so it stays null until Load or one of the SetDef presets
    /// runs.
    /// </summary>
    public String LayerName;
    public Boolean CheckedLRatio;
    public Boolean CheckedLMin1;
    public Boolean CheckedLMin2;
    public Double LRatio;
    public Double LMin1;
    public Double LMin2;
    public Boolean CheckedHRatio;
    public Boolean CheckedHMin;
    public Double HRatio;
    public Double HMin;
    public Boolean CheckedORatio;
    public Boolean CheckedOMin;
    public Double ORatio;
    public Double OMin;
    /// <summary>
    /// Gates the whole LS/HS group: GetLengthLS, GetLengthHS and EnableLengthLSHS return 0 or false
    /// while this is off, whatever the LS and HS flags say.
    /// </summary>
    public Boolean CheckedSmallPenetration;
    public Boolean CheckedLSRatio;
    public Boolean CheckedLSMin1;
    public Boolean CheckedLSMin2;
    public Double LSRatio;
    public Double LSMin1;
    public Double LSMin2;
    public Boolean CheckedHSRatio;
    public Boolean CheckedHSMin;
    public Double HSRatio;
    public Double HSMin;
    /// <summary>
    /// Only when this is on does GetSleeveMaxDiameter consult smallSleeveSettings for the Small
    /// area; otherwise the Small area falls back to the general set.
    /// </summary>
    public Boolean CheckedSmallDiameter;
    /// <summary>
    /// Assigned only in the constructor; Load, Copy, Add and SetDefaultSetting change the object in
    /// place, so a reference obtained from GeneralSleeveSettings keeps tracking this area.
    /// </summary>
    private BeamPenetrationSleeveSettings generalSleeveSettings;
    /// <summary>
    /// Same single-instance rule as generalSleeveSettings, for the Small area.
    /// </summary>
    private BeamPenetrationSleeveSettings smallSleeveSettings;
    public Boolean CheckedPRatio1;
    public Boolean CheckedPRatio2;
    public Boolean CheckedPMin;
    public Double PRatio1;
    /// <summary>
    /// Added to the PRatio1 term in GetSleeveMinDistance before that term is floored at 0, so a
    /// negative value can lower the term but never below zero.
    /// </summary>
    public Double PRatio1Room;
    public Double PRatio2;
    public Double PMin;
    /// <summary>
    /// Leaves every flag off and every number at 0, so until Load or a preset runs each GetLength
    /// method and GetSleeveMinDistance return 0 and each Enable method returns false.
    /// </summary>
    public BeamPenetrationArea()
    {
      this.CheckedLRatio = false;
      this.CheckedLMin1 = false;
      this.CheckedLMin2 = false;
      this.LRatio = 0.0;
      this.LMin1 = 0.0;
      this.LMin2 = 0.0;
      this.CheckedHRatio = false;
      this.CheckedHMin = false;
      this.HRatio = 0.0;
      this.HMin = 0.0;
      this.CheckedORatio = false;
      this.CheckedOMin = false;
      this.ORatio = 0.0;
      this.OMin = 0.0;
      this.CheckedSmallPenetration = false;
      this.CheckedLSRatio = false;
      this.CheckedLSMin1 = false;
      this.CheckedLSMin2 = false;
      this.LSRatio = 0.0;
      this.LSMin1 = 0.0;
      this.LSMin2 = 0.0;
      this.CheckedHSRatio = false;
      this.CheckedHSMin = false;
      this.HSRatio = 0.0;
      this.HSMin = 0.0;
      this.CheckedSmallDiameter = false;
      this.generalSleeveSettings = new BeamPenetrationSleeveSettings();
      this.smallSleeveSettings = new BeamPenetrationSleeveSettings();
      this.CheckedPRatio1 = false;
      this.CheckedPRatio2 = false;   
      this.CheckedPMin = false;
      this.PRatio1 = 0.0;
      this.PRatio1Room = 0.0;
      this.PMin = 0.0;
    }
    /// <summary>
    /// Returns the live instance, not a copy, so changes made through it change this area's stored
    /// state.
    /// </summary>
    public BeamPenetrationSleeveSettings GeneralSleeveSettings
    {
      get { return generalSleeveSettings; }
    }
    public BeamPenetrationSleeveSettings SmallSleeveSettings
    {
      get { return smallSleeveSettings; }
    }

    /// <summary>
    /// For index 3 the keys look like BeamPenetrationArea.3.LRatio; index must match the one given
    /// to Save or a different entry is read.
    /// </summary>
    public void Load(SettingsProvider settingsProvider, int index)
    {
      // 設定リストを求めます。
      string path = "BeamPenetrationArea" + "." + index + ".";
      // Each value is read into a local that starts at the field's neutral default, and that
      // starting value is what gets stored if GetValue leaves its ref argument unchanged.
      String layerName = "";
      settingsProvider.GetValue(path + "LayerName", ref layerName); this.LayerName = layerName;
      Boolean bCheckedLRatio = false;
      settingsProvider.GetValue(path + "CheckedLRatio", ref bCheckedLRatio); this.CheckedLRatio = bCheckedLRatio;
      Boolean bCheckedLMin1 = false;
      settingsProvider.GetValue(path + "CheckedLMin1", ref bCheckedLMin1); this.CheckedLMin1 = bCheckedLMin1;
      Boolean bCheckedLMin2 = false;
      settingsProvider.GetValue(path + "CheckedLMin2", ref bCheckedLMin2); this.CheckedLMin2 = bCheckedLMin2;
      Double dLRatio = 0.0;
      settingsProvider.GetValue(path + "LRatio", ref dLRatio); this.LRatio = dLRatio;
      Double dLMin1 = 0.0;
      settingsProvider.GetValue(path + "LMin1", ref dLMin1); this.LMin1 = dLMin1;
      Double dLMin2 = 0.0;
      settingsProvider.GetValue(path + "LMin2", ref dLMin2); this.LMin2 = dLMin2;
      Boolean bCheckedHRatio = false;
      settingsProvider.GetValue(path + "CheckedHRatio", ref bCheckedHRatio); this.CheckedHRatio = bCheckedHRatio;
      Boolean bCheckedHMin = false;
      settingsProvider.GetValue(path + "CheckedHMin", ref bCheckedHMin); this.CheckedHMin = bCheckedHMin;
      Double dHRatio = 0.0;
      settingsProvider.GetValue(path + "HRatio", ref dHRatio); this.HRatio = dHRatio;
      Double dHMin = 0.0;
      settingsProvider.GetValue(path + "HMin", ref dHMin); this.HMin = dHMin;
      Boolean bCheckedORatio = false;
      settingsProvider.GetValue(path + "CheckedORatio", ref bCheckedORatio); this.CheckedORatio = bCheckedORatio;
      Boolean bCheckedOMin = false;
      settingsProvider.GetValue(path + "CheckedOMin", ref bCheckedOMin); this.CheckedOMin = bCheckedOMin;
      Double dORatio = 0.0;
      settingsProvider.GetValue(path + "ORatio", ref dORatio); this.ORatio = dORatio;
      Double dOMin = 0.0;
      settingsProvider.GetValue(path + "OMin", ref dOMin); this.OMin = dOMin;
      Boolean bCheckedSmallPenetration = false;
      settingsProvider.GetValue(path + "CheckedSmallPenetration", ref bCheckedSmallPenetration); this.CheckedSmallPenetration = bCheckedSmallPenetration;
      Boolean bCheckedLSRatio = false;
      settingsProvider.GetValue(path + "CheckedLSRatio", ref bCheckedLSRatio); this.CheckedLSRatio = bCheckedLSRatio;
      Boolean bCheckedLSMin1 = false;
      settingsProvider.GetValue(path + "CheckedLSMin1", ref bCheckedLSMin1); this.CheckedLSMin1 = bCheckedLSMin1;
      Boolean bCheckedLSMin2 = false;
      settingsProvider.GetValue(path + "CheckedLSMin2", ref bCheckedLSMin2); this.CheckedLSMin2 = bCheckedLSMin2;
      Double dLSRatio = 0.0;
      settingsProvider.GetValue(path + "LSRatio", ref dLSRatio); this.LSRatio = dLSRatio;
      Double dLSMin1 = 0.0;
      settingsProvider.GetValue(path + "LSMin1", ref dLSMin1); this.LSMin1 = dLSMin1;
      Double dLSMin2 = 0.0;
      settingsProvider.GetValue(path + "LSMin2", ref dLSMin2); this.LSMin2 = dLSMin2;
      Boolean bCheckedHSRatio = false;
      settingsProvider.GetValue(path + "CheckedHSRatio", ref bCheckedHSRatio); this.CheckedHSRatio = bCheckedHSRatio;
      Boolean bCheckedHSMin = false;
      settingsProvider.GetValue(path + "CheckedHSMin", ref bCheckedHSMin); this.CheckedHSMin = bCheckedHSMin;
      Double dHSRatio = 0.0;
      settingsProvider.GetValue(path + "HSRatio", ref dHSRatio); this.HSRatio = dHSRatio;
      Double dHSMin = 0.0;
      settingsProvider.GetValue(path + "HSMin", ref dHSMin); this.HSMin = dHSMin;
      Boolean bCheckedSmallDiameter = false;
      settingsProvider.GetValue(path + "CheckedSmallDiameter", ref bCheckedSmallDiameter); this.CheckedSmallDiameter = bCheckedSmallDiameter;
      // The sleeve sets get a prefix without a trailing dot, so the key built from it depends on
      // Read; Write in Save is given the same prefix, and the two must stay in step.
      generalSleeveSettings.Read(settingsProvider, path + "generalSleeveSettings");
      smallSleeveSettings.Read(settingsProvider, path + "smallSleeveSettings");
      Boolean bCheckedPRatio1 = false;
      settingsProvider.GetValue(path + "CheckedPRatio1", ref bCheckedPRatio1); this.CheckedPRatio1 = bCheckedPRatio1;
      Boolean bCheckedPRatio2 = false;
      settingsProvider.GetValue(path + "CheckedPRatio2", ref bCheckedPRatio2); this.CheckedPRatio2 = bCheckedPRatio2;
      Boolean bCheckedPMin = false;
      settingsProvider.GetValue(path + "CheckedPMin", ref bCheckedPMin); this.CheckedPMin = bCheckedPMin;
      Double dPRatio1 = 0.0;
      settingsProvider.GetValue(path + "PRatio1", ref dPRatio1); this.PRatio1 = dPRatio1;
      Double dPRatio1Room = 0.0;
      settingsProvider.GetValue(path + "PRatio1Room", ref dPRatio1Room); this.PRatio1Room = dPRatio1Room;
      Double dPRatio2 = 0.0;
      settingsProvider.GetValue(path + "PRatio2", ref dPRatio2); this.PRatio2 = dPRatio2;
      Double dPMin = 0.0;
      settingsProvider.GetValue(path + "PMin", ref dPMin); this.PMin = dPMin;
      // GC.KeepAlive keeps this instance reachable up to this point; it does not change any value.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Writes the same keys that Load reads, in the same order; adding a field means adding a
    /// matching key to both methods with identical spelling.
    /// </summary>
    public void Save(SettingsProvider settingsProvider, int index)
    {
      string path = "BeamPenetrationArea" + "." + index + ".";
      settingsProvider.SetValue(path + "LayerName", this.LayerName);
      settingsProvider.SetValue(path + "CheckedLRatio", this.CheckedLRatio); 
      settingsProvider.SetValue(path + "CheckedLMin1", this.CheckedLMin1); 
      settingsProvider.SetValue(path + "CheckedLMin2", this.CheckedLMin2);
      settingsProvider.SetValue(path + "LRatio", this.LRatio);
      settingsProvider.SetValue(path + "LMin1", this.LMin1);
      settingsProvider.SetValue(path + "LMin2", this.LMin2);
      settingsProvider.SetValue(path + "CheckedHRatio", this.CheckedHRatio);
      settingsProvider.SetValue(path + "CheckedHMin", this.CheckedHMin);
      settingsProvider.SetValue(path + "HRatio", this.HRatio);
      settingsProvider.SetValue(path + "HMin", this.HMin);
      settingsProvider.SetValue(path + "CheckedORatio", this.CheckedORatio);
      settingsProvider.SetValue(path + "CheckedOMin", this.CheckedOMin);
      settingsProvider.SetValue(path + "ORatio", this.ORatio);
      settingsProvider.SetValue(path + "OMin", this.OMin);
      settingsProvider.SetValue(path + "CheckedSmallPenetration", this.CheckedSmallPenetration);
      settingsProvider.SetValue(path + "CheckedLSRatio", this.CheckedLSRatio);
      settingsProvider.SetValue(path + "CheckedLSMin1", this.CheckedLSMin1);
      settingsProvider.SetValue(path + "CheckedLSMin2", this.CheckedLSMin2);
      settingsProvider.SetValue(path + "LSRatio", this.LSRatio);
      settingsProvider.SetValue(path + "LSMin1", this.LSMin1);
      settingsProvider.SetValue(path + "LSMin2", this.LSMin2);
      settingsProvider.SetValue(path + "CheckedHSRatio", this.CheckedHSRatio);
      settingsProvider.SetValue(path + "CheckedHSMin", this.CheckedHSMin);
      settingsProvider.SetValue(path + "HSRatio", this.HSRatio);
      settingsProvider.SetValue(path + "HSMin", this.HSMin);
      settingsProvider.SetValue(path + "CheckedSmallDiameter", this.CheckedSmallDiameter);
      generalSleeveSettings.Write(settingsProvider, path + "generalSleeveSettings");
      smallSleeveSettings.Write(settingsProvider, path + "smallSleeveSettings");
      settingsProvider.SetValue(path + "CheckedPRatio1", this.CheckedPRatio1);
      settingsProvider.SetValue(path + "CheckedPRatio2", this.CheckedPRatio2);
      settingsProvider.SetValue(path + "CheckedPMin", this.CheckedPMin);
      settingsProvider.SetValue(path + "PRatio1", this.PRatio1);
      settingsProvider.SetValue(path + "PRatio1Room", this.PRatio1Room);
      settingsProvider.SetValue(path + "PRatio2", this.PRatio2);
      settingsProvider.SetValue(path + "PMin", this.PMin);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Any value other than Small, including an out-of-range cast, returns the general set.
    /// </summary>
    public BeamPenetrationSleeveSettings GetSleeveSetting(PeneterationAreaKbn areaKbn)
    {
      if (areaKbn == PeneterationAreaKbn.Small)
      {
        return smallSleeveSettings;
      }
      return generalSleeveSettings;
    }
    /// <summary>
    /// Stores the setting through the set's indexer, using its BeamDepthSize as the index, so the
    /// entry chosen depends on that depth value alone.
    /// </summary>
    public void AddSleeveSetting(PeneterationAreaKbn areaKbn, BeamPenetrationSleeveSetting setting)
    {
      if (areaKbn == PeneterationAreaKbn.Small)
      {
        smallSleeveSettings[setting.BeamDepthSize] = setting;
      }
      else
      {
        generalSleeveSettings[setting.BeamDepthSize] = setting;
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Locates the entry by the setting's BeamDepthSize, not by reference; when IndexOf returns a
    /// negative index nothing is removed, so deleting a missing depth does nothing.
    /// </summary>
    public void DeleteSleeveSetting(PeneterationAreaKbn areaKbn, BeamPenetrationSleeveSetting setting)
    {
      if (areaKbn == PeneterationAreaKbn.Small)
      {
        BeamPenetrationSleeveSettings settings = smallSleeveSettings;
        Double code = setting.BeamDepthSize;
        int idx = settings.IndexOf(code);
        if (idx >= 0)
        {
          settings.RemoveAt(idx);
        }
      }
      else
      {
        BeamPenetrationSleeveSettings settings = generalSleeveSettings;
        Double code = setting.BeamDepthSize;
        int idx = settings.IndexOf(code);
        if (idx >= 0)
        {
          settings.RemoveAt(idx);
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// As with the other sleeve methods, every value except Small targets the general set.
    /// </summary>
    public void SetSleeveDefaultSetting(PeneterationAreaKbn areaKbn, BeamPenetrationSleeveSetting setting)
    {
      if (areaKbn == PeneterationAreaKbn.Small)
      {
        smallSleeveSettings.SetDefaultSetting(setting);
      }
      else
      {
        generalSleeveSettings.SetDefaultSetting(setting);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Unlike the if-based sleeve methods, this switch does nothing for a value that is neither
    /// General nor Small. Copy is called on the existing field object, so earlier references remain
    /// valid.
    /// </summary>
    public void SetSleeveSetting(PeneterationAreaKbn areaKbn, BeamPenetrationSleeveSettings settings)
    {
      switch(areaKbn)
      {
        case PeneterationAreaKbn.General:
        {
          generalSleeveSettings.Copy(settings);
        }break;
        case PeneterationAreaKbn.Small:
        {
          smallSleeveSettings.Copy(settings);
        }break;
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Preset with the width-ratio L rule, the depth-ratio H rule, a fixed OMin of 300 and the
    /// small-penetration group on. Example: width 300 and depth 600 give L = 300 / 4 = 75 and H =
    /// 600 / 4 = 150.
    /// </summary>
    public void SetDef1BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = true;
      this.LRatio = 4.0;
      this.CheckedLMin1 = false;
      this.LMin1 = 1.0;   
      this.CheckedLMin2 = false;
      this.LMin2 = 0.0;     
      this.CheckedHRatio = true;
      this.HRatio = 4.0;
      this.CheckedHMin = false;
      this.HMin = 0.0;     
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0; 
      this.CheckedSmallPenetration = true;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 1.0;
      this.CheckedLSMin2 = true;
      this.LSMin2 = 300.0;
      this.CheckedHSRatio = true;
      this.HSRatio = 3.0;
      this.CheckedHSMin = false;
      this.HSMin = 0.0;
      // The four arguments configure the set's default entry; their meaning is defined by
      // BeamPenetrationSleeveSettings.SetDefaultSetting.
      generalSleeveSettings.SetDefaultSetting(true, 3.0, false, 0.0);
      this.CheckedSmallDiameter = true;
      smallSleeveSettings.SetDefaultSetting(true, 7.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 4.0;   
      this.PRatio1Room = 0.0;   
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }
    /// <summary>
    /// The only preset that adds depth-specific sleeve entries: five entries at depths 250, 300,
    /// 350, 400 and 450, added on top of whatever the general set already holds.
    /// </summary>
    public void SetDef2BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = false;
      this.LRatio = 0.0;
      this.CheckedLMin1 = false;
      this.LMin1 = 0.0;     
      this.CheckedLMin2 = true;
      // With LRatio and LMin1 off, GetLengthL returns a flat 300 for any beam size.
      this.LMin2 = 300.0;   
      this.CheckedHRatio = true;
      this.HRatio = 4.0;
      this.CheckedHMin = true;
      // H becomes max(depth / 4, 100); depth 300 gives 100 and depth 800 gives 200.
      this.HMin = 100.0;    
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0;
      this.CheckedSmallPenetration = false;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 0.0;
      this.CheckedLSMin2 = false;
      this.LSMin2 = 0.0;
      this.CheckedHSRatio = false;
      this.HSRatio = 0.0;
      this.CheckedHSMin = false;
      this.HSMin = 0.0;
      generalSleeveSettings.Add(250.0, false, 1.0, true,   0.0);
      generalSleeveSettings.Add(300.0, false, 1.0, true, 100.0);
      generalSleeveSettings.Add(350.0, false, 1.0, true, 125.0);
      generalSleeveSettings.Add(400.0, false, 1.0, true, 150.0);
      generalSleeveSettings.Add(450.0, false, 1.0, true, 200.0);
      generalSleeveSettings.SetDefaultSetting(true, 2.0, false, 0.0);
      this.CheckedSmallDiameter = false;
      smallSleeveSettings.SetDefaultSetting(false, 1.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 3.0;
      this.PRatio1Room = 0.0;
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }
    /// <summary>
    /// Same as the first preset except that HMin and HSMin are switched on at 200, so H and HS
    /// never fall below 200. SetDef5BeamPenetrationArea assigns identical values.
    /// </summary>
    public void SetDef3BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = true;
      this.LRatio = 4.0;
      this.CheckedLMin1 = false;
      this.LMin1 = 1.0;   
      this.CheckedLMin2 = false;
      this.LMin2 = 0.0;     
      this.CheckedHRatio = true;
      this.HRatio = 4.0;
      this.CheckedHMin = true;
      this.HMin = 200.0;    
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0; 
      this.CheckedSmallPenetration = true;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 1.0;
      this.CheckedLSMin2 = true;
      this.LSMin2 = 300.0;
      this.CheckedHSRatio = true;
      this.HSRatio = 3.0;
      this.CheckedHSMin = true;
      this.HSMin = 200.0;   
      generalSleeveSettings.SetDefaultSetting(true, 3.0, false, 0.0);
      this.CheckedSmallDiameter = true;
      smallSleeveSettings.SetDefaultSetting(true, 7.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 4.0;   
      this.PRatio1Room = 0.0; 
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }
    /// <summary>
    /// Preset where L follows LMin1 times the depth (a factor of 1), H and O are fixed at 200 and
    /// 300, and the small group is off. SetDef6BeamPenetrationArea assigns identical values.
    /// </summary>
    public void SetDef4BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = false;
      this.LRatio = 0.0;
      this.CheckedLMin1 = true;
      this.LMin1 = 1.0;     
      this.CheckedLMin2 = false;
      this.LMin2 = 0.0;     
      this.CheckedHRatio = false;
      this.HRatio = 0.0;
      this.CheckedHMin = true;
      this.HMin = 200.0;    
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0;
      this.CheckedSmallPenetration = false;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 0.0;
      this.CheckedLSMin2 = false;
      this.LSMin2 = 0.0;
      this.CheckedHSRatio = false;
      this.HSRatio = 0.0;
      this.CheckedHSMin = false;
      this.HSMin = 0.0;   
      generalSleeveSettings.SetDefaultSetting(true, 3.0, false, 0.0);
      this.CheckedSmallDiameter = false;
      smallSleeveSettings.SetDefaultSetting(false, 1.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 3.0;
      this.PRatio1Room = 0.0; 
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }
    public void SetDef5BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = true;
      this.LRatio = 4.0;
      this.CheckedLMin1 = false;
      this.LMin1 = 1.0;     
      this.CheckedLMin2 = false;
      this.LMin2 = 0.0;     
      this.CheckedHRatio = true;
      this.HRatio = 4.0;
      this.CheckedHMin = true;
      this.HMin = 200.0;    
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0; 
      this.CheckedSmallPenetration = true;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 1.0;
      this.CheckedLSMin2 = true;
      this.LSMin2 = 300.0;
      this.CheckedHSRatio = true;
      this.HSRatio = 3.0;
      this.CheckedHSMin = true;
      this.HSMin = 200.0;   
      generalSleeveSettings.SetDefaultSetting(true, 3.0, false, 0.0);
      this.CheckedSmallDiameter = true;
      smallSleeveSettings.SetDefaultSetting(true, 7.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 4.0;   
      this.PRatio1Room = 0.0;  
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }
    public void SetDef6BeamPenetrationArea()
    {
      this.LayerName = "梁貫通可能領域";
      this.CheckedLRatio = false;
      this.LRatio = 0.0;
      this.CheckedLMin1 = true;
      this.LMin1 = 1.0;     
      this.CheckedLMin2 = false;
      this.LMin2 = 0.0;     
      this.CheckedHRatio = false;
      this.HRatio = 0.0;
      this.CheckedHMin = true;
      this.HMin = 200.0;    
      this.CheckedORatio = false;
      this.ORatio = 0.0;
      this.CheckedOMin = true;
      this.OMin = 300.0;
      this.CheckedSmallPenetration = false;
      this.CheckedLSRatio = false;
      this.LSRatio = 0.0;
      this.CheckedLSMin1 = false;
      this.LSMin1 = 0.0;
      this.CheckedLSMin2 = false;
      this.LSMin2 = 0.0;
      this.CheckedHSRatio = false;
      this.HSRatio = 0.0;
      this.CheckedHSMin = false;
      this.HSMin = 0.0;   
      generalSleeveSettings.SetDefaultSetting(true, 3.0, false, 0.0);
      this.CheckedSmallDiameter = false;
      smallSleeveSettings.SetDefaultSetting(false, 1.0, true, 100.0);
      this.CheckedPRatio1 = true;
      this.PRatio1 = 3.0;   
      this.PRatio1Room = 0.0;
      this.CheckedPRatio2 = false;
      this.PRatio2 = 1.0;
      this.CheckedPMin = false;
      this.PMin = 0.0;
    }

    /// <summary>
    /// Three candidates, each 0 unless its flag is on and its value is positive: beamWidth /
    /// LRatio, LMin1 * beamDepth, and LMin2. The result is their maximum. Example: LRatio 4, LMin1
    /// 1, LMin2 300, width 400 and depth 600 give max(100, 600, 300) = 600.
    /// </summary>
    public double GetLengthL(double beamWidth, double beamDepth)
    {
      double retLength;
      double dimension0 = 0.0;
      if (this.CheckedLRatio)
      {
        Double dRatio = this.LRatio;
        // The positive check skips zero and negative ratios, which also keeps the division from
        // producing infinity.
        if (dRatio > 0)
        {
          dimension0 = beamWidth / dRatio;
        }
      }
      double dimension1 = 0.0;
      if (this.CheckedLMin1)
      {
        Double dMin1 = this.LMin1;
        if (dMin1 > 0)
        {
          dimension1 = dMin1 * beamDepth;
        }
      }
      double dimension2 = 0.0;
      if (this.CheckedLMin2)
      {
        Double dMin2 = this.LMin2;
        if (dMin2 > 0)
        {
          dimension2 = dMin2;
        } 
      }
      // Returns 0 when no candidate qualifies; a non-positive input width or depth yields a
      // candidate of 0 or less, which the other candidates can override.
      retLength = System.Math.Max(System.Math.Max(dimension0, dimension1), dimension2);
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// Returns max(beamDepth / HRatio, HMin), counting only terms whose flag is on and whose value
    /// is positive. Example: HRatio 4 and HMin 200 give 200 at depth 600 and 250 at depth 1000.
    /// </summary>
    public double GetLengthH(double beamDepth)
    {
      double retLength;
      double dimension0 = 0.0;
      if (this.CheckedHRatio)
      {
        Double dRatio = this.HRatio;
        if (dRatio > 0)
        {
          dimension0 = beamDepth / dRatio;
        }
      }
      double dimension1 = 0.0;
      if (this.CheckedHMin)
      {
        Double dMin = this.HMin;
        if (dMin > 0)
        {
          dimension1 = dMin;
        }
      }
      retLength = System.Math.Max(dimension0, dimension1);
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// Same pattern as GetLengthH using ORatio and OMin; with only OMin 300 enabled, as in every
    /// preset, the result is 300 at any depth.
    /// </summary>
    public double GetLengthO(double beamDepth)
    {
      double retLength;
      double dimension0 = 0.0;
      if (this.CheckedORatio)
      {
        Double dRatio = this.ORatio;
        if (dRatio > 0)
        {
          dimension0 = beamDepth / dRatio;
        }
      }
      double dimension1 = 0.0;
      if (this.CheckedOMin)
      {
        Double dMin = this.OMin;
        if (dMin > 0)
        {
          dimension1 = dMin;
        }
      }
      retLength = System.Math.Max(dimension0, dimension1);
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// Computed like GetLengthL from the LS fields, but returns 0 outright while the
    /// small-penetration group is off.
    /// </summary>
    public double GetLengthLS(double beamWidth, double beamDepth)
    {
      if (this.CheckedSmallPenetration == false)
      {
        return 0.0;
      }
      double retLength;
      double dimension0 = 0.0;
      if (this.CheckedLSRatio)
      {
        Double dRatio = this.LSRatio;
        if (dRatio > 0)
        {
          dimension0 = beamWidth / dRatio;
        }
      }
      double dimension1 = 0.0;
      if (this.CheckedLSMin1)
      {
        Double dMin1 = this.LSMin1;
        if (dMin1 > 0)
        {
          dimension1 = dMin1 * beamDepth;
        }
      }
      double dimension2 = 0.0;
      if (this.CheckedLSMin2)
      {
        Double dMin2 = this.LSMin2;
        if (dMin2 > 0)
        {
          dimension2 = dMin2;
        } 
      }
      retLength = System.Math.Max(System.Math.Max(dimension0, dimension1), dimension2);
      // Caps the result at half the beam width. Example: LSMin2 300 with width 400 gives 300,
      // which is cut to 200.
      if (retLength > beamWidth * 0.5)
      {
        retLength = beamWidth * 0.5;
      }
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// Like GetLengthH with the HS fields, gated by CheckedSmallPenetration, and without the
    /// half-width cap used in GetLengthLS. Example: HSRatio 3 at depth 600 gives 200.
    /// </summary>
    public double GetLengthHS(double beamDepth)
    {
      if (this.CheckedSmallPenetration == false)
      {
        return 0.0;
      }
      double retLength;
      double dimension0 = 0.0;
      if (this.CheckedHSRatio)
      {
        Double dRatio = this.HSRatio;
        if (dRatio > 0)
        {
          dimension0 = beamDepth / dRatio;
        }
      }
      double dimension1 = 0.0;
      if (this.CheckedHSMin)
      {
        Double dMin = this.HSMin;
        if (dMin > 0)
        {
          dimension1 = dMin;
        }
      }
      retLength = System.Math.Max(dimension0, dimension1);
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// The Small area uses its own set only when CheckedSmallDiameter is on; otherwise both areas
    /// read the general set, so switching that flag off changes Small results without touching
    /// smallSleeveSettings.
    /// </summary>
    public double GetSleeveMaxDiameter(PeneterationAreaKbn areaKbn, double beamDepth)
    {
      double retLength;
      if (this.CheckedSmallDiameter && (areaKbn == PeneterationAreaKbn.Small))
      {
        retLength = this.smallSleeveSettings.GetSleeveMaxDiameter(beamDepth);
      }
      else
      {
        retLength = this.generalSleeveSettings.GetSleeveMaxDiameter(beamDepth);;
      }
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// Takes the largest of three enabled terms: PRatio1Room plus PRatio1 times the mean of the two
    /// diameters (floored at 0), PRatio2 times beamDepth, and PMin. Example: PRatio1 4, room 0,
    /// diameters 100 and 150 give 125 * 4 = 500.
    /// </summary>
    public double GetSleeveMinDistance(double diameter1, double diameter2, double beamDepth)
    {
      double retLength = 0.0;
      double dimension3 = 0.0;
      if (this.CheckedPRatio1)
      {
        double dimension0 = 0.0;
        Double dimension1 = this.PRatio1;
        if (dimension1 > 0)
        {
          // The room is added only when PRatio1 is positive; with a non-positive ratio the whole
          // first term stays 0.
          dimension0 = this.PRatio1Room + (diameter1 + diameter2) * 0.5 * dimension1;
        }
        dimension3 = System.Math.Max(dimension0, 0.0);
      }
      double dimension4 = 0.0;
      if (this.CheckedPRatio2)
      {
        Double dimension2 = this.PRatio2;
        if (dimension2 > 0)
        {
          dimension4 = dimension2 * beamDepth;
        }
        // Each later term is folded in with Max against the running value in dimension3, so
        // enabling more rules can only raise the distance, never lower it.
        dimension3 = System.Math.Max(dimension4, dimension3);
      }
      double dimension5 = 0.0;
      if (this.CheckedPMin)
      {
        Double dimension1 = this.PMin;
        if (dimension1 > 0)
        {
          dimension5 = dimension1;
        } 
        dimension3 = System.Math.Max(dimension5, dimension3);
      }
      // Returns 0 when none of the three flags is on.
      retLength = dimension3;
      GC.KeepAlive(this);
      return retLength;
    }

    /// <summary>
    /// 自動作成対象かを判定します。
    /// </summary>
    /// <returns>true:対象、false:対象外</returns>
    public Boolean EnableLengthLH()
    {
      // Only the flags are tested, not the values, so a group reported as enabled can still yield
      // a length of 0 when its enabled values are zero or negative. The O rules play no part in
      // this check.
      if ((this.CheckedLRatio == false)
        && (this.CheckedLMin1 == false)
        && (this.CheckedLMin2 == false))
      {
        return false;
      }
      if ((this.CheckedHRatio == false)
        && (this.CheckedHMin == false))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 自動作成対象かを判定します。
    /// </summary>
    /// <returns>true:対象、false:対象外</returns>
    public Boolean EnableLengthLSHS()
    {
      // Requires the small-penetration switch plus at least one LS flag and at least one HS flag,
      // mirroring EnableLengthLH for the small group.
      if (this.CheckedSmallPenetration == false)
      {
        return false;
      }
      if ((this.CheckedLSRatio == false)
        && (this.CheckedLSMin1 == false)
        && (this.CheckedLSMin2 == false))
      {
        return false;
      }
      if ((this.CheckedHSRatio == false)
        && (this.CheckedHSMin == false))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// 自動作成対象かを判定します。
    /// </summary>
    /// <returns>true:対象、false:対象外</returns>
    public Boolean EnableSleeveDistance()
    {
      // True as soon as any one of the three spacing flags is on, matching the terms that
      // GetSleeveMinDistance can contribute.
      if ((this.CheckedPRatio1 == false)
        && (this.CheckedPRatio2 == false)
        && (this.CheckedPMin == false))
      {
        return false;
      }
      return true;
    }

  }
}
