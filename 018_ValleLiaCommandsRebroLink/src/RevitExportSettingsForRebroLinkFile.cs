/*
 * Extends the export options with nine per-category switches and links them into the base class's
 * parameter load, parameter save and checkbox hooks. Each override of AcquireParameters and
 * UpdateParameters runs the base version first, then handles the nine flags under the same key
 * prefix. The same nine string keys tie together the checkbox list, GetTargetEntityTypes and
 * SetTargetEntityTypes. A caller can build checkboxes from the first, fill in their state from the
 * second, and push edits back through the third.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class RevitExportSettingsForRebroLinkFile : RevitExportSettings
    {

        //書出対象データ
        public bool EnablePipe;
        /// <summary>
        /// Each flag matches one key in the target-type dictionary and one stored parameter named
        /// "Enable" plus that key.
        /// </summary>
        public bool EnableDuct;
        public bool EnableDiffuser;
        public bool EnableElectric;
        public bool EnableMachine;
        public bool EnableSleeve;
        public bool EnableSteel;
        public bool EnableZone;
        public bool EnableRoom;

        /// <summary>
        /// Nothing extra to set up; all nine flags start false until AcquireParameters or
        /// SetTargetEntityTypes assigns them.
        /// </summary>
        public RevitExportSettingsForRebroLinkFile(Command command) : base(command)
        {
        }

        /// <summary>
        /// パラメータを取得
        /// </summary>
        public override void AcquireParameters()
        {
            // Base values load first; each of the nine flags then defaults to true when its key is
            // absent, so every category is exported until switched off.
            base.AcquireParameters();
            //対象データ
            string baseParameterName = "Cmd.RebroLink.RevitExportSettings.";
            //設備
            string parameterName = baseParameterName + "EnablePipe";
            EnablePipe = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableDuct";
            EnableDuct = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableDiffuser";
            EnableDiffuser = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableElectric";
            EnableElectric = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableMachine";
            EnableMachine = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableSleeve";
            EnableSleeve = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableSteel";
            EnableSteel = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableZone";
            EnableZone = Parameters.GetBoolean(parameterName, true);

            parameterName = baseParameterName + "EnableRoom";
            EnableRoom = Parameters.GetBoolean(parameterName, true);
        }

        /// <summary>
        /// パラメータを記録
        /// </summary>
        public override void UpdateParameters()
        {
            // Saving mirrors loading: base settings, DebugMode and the debug store first, then the
            // nine flags.
            base.UpdateParameters();

            string baseParameterName = "Cmd.RebroLink.RevitExportSettings.";
            string parameterName = baseParameterName + "EnablePipe";

            Parameters.set_Boolean(parameterName, EnablePipe);

            parameterName = baseParameterName + "EnableDuct";
            Parameters.set_Boolean(parameterName, EnableDuct);

            parameterName = baseParameterName + "EnableDiffuser";
            Parameters.set_Boolean(parameterName, EnableDiffuser);

            parameterName = baseParameterName + "EnableElectric";
            Parameters.set_Boolean(parameterName, EnableElectric);

            parameterName = baseParameterName + "EnableMachine";
            Parameters.set_Boolean(parameterName, EnableMachine);

            parameterName = baseParameterName + "EnableSleeve";
            Parameters.set_Boolean(parameterName, EnableSleeve);

            parameterName = baseParameterName + "EnableSteel";
            Parameters.set_Boolean(parameterName, EnableSteel);

            parameterName = baseParameterName + "EnableZone";
            Parameters.set_Boolean(parameterName, EnableZone);

            parameterName = baseParameterName + "EnableRoom";
            Parameters.set_Boolean(parameterName, EnableRoom);
        }

        /// <summary>
        /// 対象エンティティのチェックボックスリストを取得
        /// </summary>
        /// <param name="rowCount">項目数</param>
        /// <returns> value : タグリスト</returns>
        public override List<Tuple<string, string, bool>> GetTargetEntityCheckBoxies(ref int rowCount)
        {
            List<Tuple<string, string, bool>> ret = new List<Tuple<string, string, bool>>();
            // Each tuple is a key, a label and a flag that is always false here; the current state
            // is looked up separately through GetTargetEntityTypes under the same key, and
            // rowCount is not changed.
            ret.Add(new Tuple<string, string, bool>("Pipe", "配管", false));
            ret.Add(new Tuple<string, string, bool>("Sleeve", "スリーブ", false));
            ret.Add(new Tuple<string, string, bool>("Duct", "ダクト", false));
            ret.Add(new Tuple<string, string, bool>("Steel", "鋼材", false));
            ret.Add(new Tuple<string, string, bool>("Diffuser", "制気口", false));
            ret.Add(new Tuple<string, string, bool>("Zone", "ゾーン", false));
            ret.Add(new Tuple<string, string, bool>("Electric", "電気", false));
            ret.Add(new Tuple<string, string, bool>("Room", "部屋", false));
            ret.Add(new Tuple<string, string, bool>("Machine", "機器・器具", false));

            return ret;
        }

        /// <summary>
        /// 対象エンティティにチェックマークを付ける
        /// </summary>
        /// <returns> key : 要素名，value : チェック有無</returns>
        public override Dictionary<string, bool> GetTargetEntityTypes()
        {
            // Built fresh on each call from the current fields, so edits to the returned
            // dictionary reach this object only when passed to SetTargetEntityTypes.
            Dictionary<string, bool> ret = new Dictionary<string, bool>();

            ret["Pipe"] = EnablePipe;
            ret["Duct"] = EnableDuct;
            ret["Diffuser"] = EnableDiffuser;
            ret["Electric"] = EnableElectric;
            ret["Machine"] = EnableMachine;
            ret["Sleeve"] = EnableSleeve;
            ret["Steel"] = EnableSteel;
            ret["Zone"] = EnableZone;
            ret["Room"] = EnableRoom;

            return ret;
        }

        /// <summary>
        /// チェックしたエンティティ
        /// </summary>
        /// <param name="targetEntityTypes">チェック有無</param>
        public override void SetTargetEntityTypes(Dictionary<string, bool> targetEntityTypes)
        {
            // All nine keys must be present: the dictionary indexer throws KeyNotFoundException on
            // a missing one, and flags assigned before that point keep their new values. Extra
            // keys are ignored, so an edited result of GetTargetEntityTypes round-trips.
            EnablePipe = targetEntityTypes["Pipe"];
            EnableDuct = targetEntityTypes["Duct"];
            EnableDiffuser = targetEntityTypes["Diffuser"];
            EnableElectric = targetEntityTypes["Electric"];
            EnableMachine = targetEntityTypes["Machine"];
            EnableSleeve = targetEntityTypes["Sleeve"];
            EnableSteel = targetEntityTypes["Steel"];
            EnableZone = targetEntityTypes["Zone"];
            EnableRoom = targetEntityTypes["Room"];

        }
    }
}
