/*
 * Holds the options for a Revit export run and moves them between three places: the application
 * parameter tree under "Cmd.RebroLink.BimRvExportSettings.", the string-keyed dictionaries and
 * check-box rows used to pick entity categories, and an XML file passed to the engine.
 * AcquireParameters loads the stored values and UpdateParameters writes the same keys back. Debug
 * options travel separately through a BimRvExportSettingExDebugPanel between the ".Debug" branch
 * and DebugSettings. RebroLinkRvEngineVersion is compared against fixed thresholds to choose the
 * file format version and which extra flags SaveToXML writes.
 */
using static ValleLia.Application;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Text;

namespace ValleLia.Commands.RebroLink
{
    public class BimRvExportSettings : RevitExportSettings
    {
        /// <summary>
        /// Packed engine version, not loaded or stored by this class's parameter methods, and
        /// compared numerically in FileFormatVersion and SaveToXML.
        /// </summary>
        public uint RebroLinkRvEngineVersion;
        public bool EnablePipe;
        public bool EnableDuct;
        public bool EnableDiffuser;
        public bool EnableElectric;
        public bool EnableMachine;
        public bool EnableArchiFrame;
        public bool EnableSleeve;
        public bool EnableSteel;
        public bool EnableGeneral3D;
        public bool EnableSpace;
        public bool EnableFireCompartment;
        /// <summary>
        /// This field, OutputRevitProjectFileName and RebroLinkRvExePath are not read from or
        /// written to application parameters here; they only reach the XML written by SaveToXML.
        /// </summary>
        public bool IsSaveFileOverwrite;
        public string OutputRevitProjectFileName;
        public string ParameterPrefix;
        public string RebroLinkRvExePath;
        public string TargetRevitProduct;
        public bool IsGeometryConvertToForm;
        public bool DebugUseManualExe;
        public string DebugManualExePath;

        public BimRvExportSettings(Command command)
          : base(command)
          {
        }

        public override void AcquireParameters()
        {
            base.AcquireParameters();
            //
            // 「Cmd.RebroLink.BimRvExportSettings.Debug.xxx」パラメータを読み込みます。
            //
            BimRvExportSettingExDebugPanel panel = new BimRvExportSettingExDebugPanel();
            // The panel acts as a go-between: it reads the ".Debug" parameter branch and then
            // copies its values into DebugSettings under an empty prefix, which
            // UpdateDebugParameters reverses.
            panel.AcquireParameters("Cmd.RebroLink.BimRvExportSettings.Debug", ValleLia.Application.Parameters);
            panel.UpdateParameters("", DebugSettings);
            //
            // 「Cmd.RebroLink.BimRvExportSettings」～のパラメータを読み込みます。
            //
            string parameterPath = "Cmd.RebroLink.BimRvExportSettings.";
            // Every category flag passes true as its default, while the geometry-conversion and
            // manual-exe options pass false.
            EnablePipe = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnablePipe", true);
            EnableDuct = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableDuct", true);
            EnableDiffuser = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableDiffuser", true);
            EnableElectric = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableElectric", true);
            EnableMachine = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableMachine", true);
            EnableArchiFrame = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableArchiFrame", true);
            EnableSleeve = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableSleeve", true);
            EnableSteel = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableSteel", true);
            EnableGeneral3D = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableGeneral3D", true);
            EnableSpace = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableSpace", true);
            EnableFireCompartment = ValleLia.Application.Parameters.GetBoolean(parameterPath + "EnableFireCompartment", true);
            TargetRevitProduct = ValleLia.Application.Parameters.GetString(parameterPath + "TargetRevitProduct", "");
            ParameterPrefix = ValleLia.Application.Parameters.GetString(parameterPath + "ParameterPrefix", "TALDEVIA_");
            IsGeometryConvertToForm = ValleLia.Application.Parameters.GetBoolean(parameterPath + "IsGeometryConvertToForm", false);
            DebugUseManualExe = ValleLia.Application.Parameters.GetBoolean(parameterPath + "DebugUseManualExe", false);
            DebugManualExePath = ValleLia.Application.Parameters.GetString(parameterPath + "DebugManualExePath", "");
        }

        public override void UpdateParameters()
        {
            base.UpdateParameters();
            //
            // 「Cmd.RebroLink.BimRvExportSettings」～のパラメータへ値を保存（記憶）します。
            //
            string parameterPath = "Cmd.RebroLink.BimRvExportSettings.";
            // Writes exactly the keys AcquireParameters reads, so saving and reloading restores
            // the same values; the debug branch is saved only by UpdateDebugParameters.
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnablePipe", EnablePipe);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableDuct", EnableDuct);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableDiffuser", EnableDiffuser);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableElectric", EnableElectric);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableMachine", EnableMachine);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableArchiFrame", EnableArchiFrame);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableSleeve", EnableSleeve);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableSteel", EnableSteel);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableGeneral3D", EnableGeneral3D);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableSpace", EnableSpace);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "EnableFireCompartment", EnableFireCompartment);
            ValleLia.Application.Parameters.set_String(parameterPath + "TargetRevitProduct", TargetRevitProduct);
            ValleLia.Application.Parameters.set_String(parameterPath + "ParameterPrefix", ParameterPrefix);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "IsGeometryConvertToForm", IsGeometryConvertToForm);
            ValleLia.Application.Parameters.set_Boolean(parameterPath + "DebugUseManualExe", DebugUseManualExe);
            ValleLia.Application.Parameters.set_String(parameterPath + "DebugManualExePath", DebugManualExePath);
        }

        public override void UpdateDebugParameters()
        {
            base.UpdateDebugParameters();
            //
            // 「Cmd.RebroLink.BimRvExportSettings.Debug.xxx」パラメータへ値を保存（記憶）します。
            //
            BimRvExportSettingExDebugPanel panel = new BimRvExportSettingExDebugPanel();
            // Runs the copy in the opposite direction to AcquireParameters, from DebugSettings
            // back into the ".Debug" parameter branch.
            panel.AcquireParameters("", DebugSettings);
            panel.UpdateParameters("Cmd.RebroLink.BimRvExportSettings.Debug", ValleLia.Application.Parameters);
        }

        public override List<Tuple<string, string, bool>> GetTargetEntityCheckBoxies(ref int rowCount)
        {
            List<Tuple<string, string, bool>> result = new List<Tuple<string, string, bool>>();
            // Entries are listed in groups of three to match rowCount, and the "__Blank__" keys
            // hold empty slots. The 13 entries make four full groups plus a fifth holding only
            // Machine. The third tuple value is true only for Space and FireCompartment.
            rowCount = 3;
            result.Add(new Tuple<string, string, bool>("Pipe", "配管", false));
            result.Add(new Tuple<string, string, bool>("ArchiFrame", "建築", false));
            result.Add(new Tuple<string, string, bool>("Space", "スペース(汎用)", true));
            result.Add(new Tuple<string, string, bool>("Duct", "ダクト", false));
            result.Add(new Tuple<string, string, bool>("Sleeve", "スリーブ", false));
            result.Add(new Tuple<string, string, bool>("__Blank1__", "", false));
            result.Add(new Tuple<string, string, bool>("Diffuser", "制気口", false));
            result.Add(new Tuple<string, string, bool>("Steel", "鋼材", false));
            result.Add(new Tuple<string, string, bool>("FireCompartment", "防火・防煙区画(汎用)", true));
            result.Add(new Tuple<string, string, bool>("Electric", "電気", false));
            result.Add(new Tuple<string, string, bool>("General3D", "3D図形", false));
            result.Add(new Tuple<string, string, bool>("__Blank2__", "", false));
            result.Add(new Tuple<string, string, bool>("Machine", "機器・器具", false));
            return result;
        }

        /// <summary>
        /// Uses the same keys as the check-box rows, without the blank placeholders, giving 11
        /// entries.
        /// </summary>
        public override Dictionary<string, bool> GetTargetEntityTypes()
        {
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result["Pipe"] = EnablePipe;
            result["Duct"] = EnableDuct;
            result["Diffuser"] = EnableDiffuser;
            result["Electric"] = EnableElectric;
            result["Machine"] = EnableMachine;
            result["ArchiFrame"] = EnableArchiFrame;
            result["Sleeve"] = EnableSleeve;
            result["Steel"] = EnableSteel;
            result["General3D"] = EnableGeneral3D;
            result["Space"] = EnableSpace;
            result["FireCompartment"] = EnableFireCompartment;
            return result;
        }

        public override void SetTargetEntityTypes(Dictionary<string, bool> targetEntityTypes)
        {
            // The Dictionary indexer throws KeyNotFoundException if any of the 11 keys is absent,
            // so the input must carry the full set, as GetTargetEntityTypes returns.
            EnablePipe = targetEntityTypes["Pipe"];
            EnableDuct = targetEntityTypes["Duct"];
            EnableDiffuser = targetEntityTypes["Diffuser"];
            EnableElectric = targetEntityTypes["Electric"];
            EnableMachine = targetEntityTypes["Machine"];
            EnableArchiFrame = targetEntityTypes["ArchiFrame"];
            EnableSleeve = targetEntityTypes["Sleeve"];
            EnableSteel = targetEntityTypes["Steel"];
            EnableGeneral3D = targetEntityTypes["General3D"];
            EnableSpace = targetEntityTypes["Space"];
            EnableFireCompartment = targetEntityTypes["FireCompartment"];
        }

        /// <summary>
        /// 33554432 is 0x02000000, so a version of 0x01FFFFFF gives 1028 and 0x02000000 or higher
        /// gives 1029.
        /// </summary>
        public override int FileFormatVersion => RebroLinkRvEngineVersion < 33554432u ? 1028 : 1029;

        /// <summary>
        /// Reads SerialTask from DebugSettings only while DebugMode is on, and is false otherwise.
        /// </summary>
        public bool DebugSerialTask => DebugMode && DebugSettings.GetBoolean("SerialTask", false);

        /// <summary>
        /// All three conditions must hold, so OutputLog has no effect while SerialTask is false.
        /// </summary>
        public bool DebugOutputLog => DebugMode && DebugSerialTask && DebugSettings.GetBoolean("OutputLog", false);

        public override bool EnablePartsInstance => false;

        public void SaveToXML(string fileName)
        {
            SettingsProvider settingsProvider = new SettingsProvider();
            settingsProvider.set_Boolean("IsSaveFileOverwrite", IsSaveFileOverwrite);
            settingsProvider.set_String("OutputRevitProjectFileName", OutputRevitProjectFileName);
            // When DebugUseManualExe is set, the manual path replaces the computed executable path
            // in the file, even if the manual path is empty.
            settingsProvider.set_String("RebroLinkRvExePath", DebugUseManualExe ? DebugManualExePath : RebroLinkRvExePath);
            settingsProvider.set_String("TargetRevitProduct", TargetRevitProduct);
            settingsProvider.set_String("ParameterPrefix", ParameterPrefix);
            settingsProvider.set_Boolean("IsGeometryConvertToForm", IsGeometryConvertToForm);
            settingsProvider.set_Boolean("DebugSerialTask", DebugSerialTask);
            settingsProvider.set_Boolean("DebugOutputLog", DebugOutputLog);
            // 16842752 is 0x01010000, so a version of 0x01010000 writes the five form flags as
            // false, and 0x01010001 or higher writes none of them.
            if (RebroLinkRvEngineVersion <= 16842752u)
            {
                settingsProvider.set_Boolean("DebugCreateFormExtrusion", false);
                settingsProvider.set_Boolean("DebugCreateFormBlend", false);
                settingsProvider.set_Boolean("DebugCreateFormRevolution", false);
                settingsProvider.set_Boolean("DebugCreateFormSweep", false);
                settingsProvider.set_Boolean("DebugCreateFormSweptBlend", false);
            }
            // Only the keys set above are written; the category flags and FileFormatVersion are
            // not part of this file.
            settingsProvider.Save(fileName);
        }
    }
}
