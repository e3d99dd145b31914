/*
 * Holds fabrication numbering data and processing method names as two serializable classes, each
 * copied field by field through its own Clone method. YFabricateData pairs a numbering type, taken
 * from a heavily aliased enum, with system name, sub-code and number fields, and uses -1 and empty
 * strings to mean "unset". Its static helpers turn a numbering type into a dictionary key or a
 * display label. SetUnitChartUse folds two booleans into the unit chart flag, and
 * GetDebugToolTipMessage formats the state as text. MethodDB stores seven method strings and
 * reports itself empty when none is set.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace ValleLia.Entities.Facility
{
    [Serializable()]
    public class YFabricateData
    {
        /// <summary>
        /// Only five distinct values exist here, and every other name is an alias that shares one
        /// of them. Comparing against any alias therefore matches its base value: Eda == PipeGroup
        /// is true, and so is Standard == NoSet.
        /// </summary>
        public enum NumberingTypeFlag
        {
            NoSet,
            PipeFabricate,        // 加工集計
            PipeUnit,             // ユニット図
            PipeGroup,            // グループ
            PipeSingle,           // 単品
            Standard = NoSet,     // 既定（番号区分を指定しない）
            // Other names the commands give the same three data slots (the main one, the group one,
            // the single one) and the pipe numbering types.
            None = NoSet,
            NONE = NoSet,
            Default = NoSet,
            Systematic = NoSet,
            SystematicNo = NoSet,
            Systematics = NoSet,
            UnitChartNo = NoSet,
            FabricateNumbering = NoSet,
            UNIT = NoSet,
            WithCount = NoSet,    // 本体の採番（系統名・枝番・番号）
            製作図 = NoSet,
            BendingDuct = NoSet,
            FDR = NoSet,
            HEAD = NoSet,
            Normal = PipeFabricate,
            Fabricate = PipeFabricate,
            Pipe = PipeFabricate, // 配管加工
            Unit = PipeUnit,
            Group = PipeGroup,
            GROUP = PipeGroup,
            UnitGroup = PipeGroup,
            SystematicNameGroup = PipeGroup,
            PipePeace = PipeGroup,
            AssemblyChartNo = PipeGroup,
            FabricateNo3 = PipeGroup,
            Eda = PipeGroup,
            Single = PipeSingle,
            ONLY = PipeSingle,
            SystematicNameSingle = PipeSingle,
            PipeStick = PipeSingle,
            BomNo = PipeSingle,
            FabricateNo4 = PipeSingle,
            EdaParent = PipeSingle,
            Sprinkler = PipeSingle,
        }

        /// <summary>
        /// Before and Next record which side uses a unit chart; NoSet means the flag was never
        /// assigned, while None means neither side uses one.
        /// </summary>
        public enum UnitChartFlag
        {
            NoSet,            // 未設定
            None,            // ユニット図不使用
            Before,          // 〇：前　×：次
            Next,            // ×：前　〇：次
            Both,            // 〇：前　〇：次
        }

        public  string SystematicName = "";                        //属する系統の名称
 
        public string SystematicSubCode = "";                   //複数階を識別する情報が存在する場合、その名称を格納する

        /// <summary>
        /// -1 marks the number as unset.
        /// </summary>
        public short SystematicNumber = -1;         //属する系統の情報を出力する場合、系統ごとに固有の番号
  
	    /// <summary>
	    /// -1 means no joint; GetDebugToolTipMessage leaves this field out of its text in that
	    /// case.
	    /// </summary>
	    public  short SystematicJointNumber = -1;      //単体図出力に必要な継手の番号
 
	    public NumberingTypeFlag PipeNumberingType = NumberingTypeFlag.NoSet;             // ユニット図・加工集計・単品を指す
   
	    public UnitChartFlag UnitChartUse= UnitChartFlag.NoSet;                 // ユニット図状態

         public bool DuctUnit = false;

        public bool SpiralDuctFabricate = false;


        /// <summary>
        /// A fresh provider is created for each instance; Clone replaces it with a copy of the
        /// source's provider.
        /// </summary>
        public ValleLia.Tools.SettingsProvider Settings = new ValleLia.Tools.SettingsProvider();

        /// <summary>
        /// Resets the numbering fields to their unset markers: NoSet for both flags, empty names
        /// and -1 numbers. DuctUnit, SpiralDuctFabricate and Settings keep their field initializer
        /// values.
        /// </summary>
        public YFabricateData()
        {
            PipeNumberingType = YFabricateData.NumberingTypeFlag.NoSet;
   
	        UnitChartUse= UnitChartFlag.NoSet;  
  
            SystematicName = "";
            SystematicSubCode = "";
            SystematicNumber = -1;
            SystematicJointNumber = -1;
        }


        /// <summary>
        ///  生成された番号タイプごとにキーを作成
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string get_SystematicDicKey(NumberingTypeFlag type)
        {
	        // Only the group and single types get a key, so aliases such as Eda or BomNo also map
	        // here. Eda yields "PipeGroup", while PipeUnit, PipeFabricate and NoSet all yield "".
	        if( type == YFabricateData.NumberingTypeFlag.PipeGroup || 
		        type == YFabricateData.NumberingTypeFlag.PipeSingle )
		        return type == YFabricateData.NumberingTypeFlag.PipeGroup ? "PipeGroup" : "PipeSingle";
	        return "";
        }

        /// <summary>
        /// Maps the four combinations one to one: (true, true) gives Both, (true, false) gives
        /// Before, (false, true) gives Next and (false, false) gives None. This method never
        /// produces NoSet.
        /// </summary>
        public void SetUnitChartUse(bool before, bool next)
        {
	        if( before == true )
	        {
		        if( next == true )
	                UnitChartUse = YFabricateData.UnitChartFlag.Both;
		        else
			        UnitChartUse = YFabricateData.UnitChartFlag.Before;
	        }
	        else
	        {
		        if( next == true )
			        UnitChartUse = YFabricateData.UnitChartFlag.Next;
		        else
			        UnitChartUse = YFabricateData.UnitChartFlag.None;
	        }
        }

        /// <summary>
        /// NoSet and all of its aliases fall through every branch and return an empty label.
        /// </summary>
        public static string GetNumberingTypeName(NumberingTypeFlag type)
        {
            string name = "";

            if (type == NumberingTypeFlag.PipeFabricate) name = "加工集計";
            else if (type == NumberingTypeFlag.PipeUnit) name = "ユニット図";
            else if (type == NumberingTypeFlag.PipeGroup) name = "グループ";
            else if (type == NumberingTypeFlag.PipeSingle) name = "単品";

            return name;
        }

        public YFabricateData Clone()
        {
            YFabricateData data = new YFabricateData();

            data.SystematicName = SystematicName;
            data.SystematicSubCode = SystematicSubCode;
            
            data.SystematicNumber = SystematicNumber;
            data.SystematicJointNumber = SystematicJointNumber;
            data.PipeNumberingType = PipeNumberingType;

            data.UnitChartUse = UnitChartUse;
            data.DuctUnit = DuctUnit;
            data.SpiralDuctFabricate = SpiralDuctFabricate;

            // When Settings is null, the copy keeps the new provider it got from its own field
            // initializer instead of a null.
            ValleLia.Tools.SettingsProvider settings = Settings;
            if (settings != null)
            {
                data.Settings = settings.Clone();
            }

            // Keeps this instance reachable until the copy is complete.
            GC.KeepAlive(this);
            return data;
        }


        public string GetDebugToolTipMessage()
        {


            string ret = "\n";
            // The enum has aliases that share values, so ToString may print an alias name rather
            // than PipeFabricate or NoSet.
            ret += "PipeNumberingType =" + ((YFabricateData.NumberingTypeFlag)PipeNumberingType).ToString() + ", DuctUnit = " + DuctUnit.ToString() + ", SpiralDuctFabricate = " + SpiralDuctFabricate.ToString() + "\n";
            ret += "SystematicName = " + SystematicName + ", SystematicNumber = " + SystematicNumber;
            // The sub-code is appended only when it is non-empty, so the second line usually ends
            // after the number.
            if (string.IsNullOrEmpty(SystematicSubCode) == false)
                            ret += ", SystematicSubCode = " + SystematicSubCode;
            ret += "\n";

            // Skipped when the value is -1, the unset marker, so the last line then begins with
            // UnitChartUse.
            if (SystematicJointNumber != -1)
            {

                short shortValue = SystematicJointNumber;
                ret += "SystematicJointNumber = " + shortValue.ToString() + ", ";
            }

            ret += "UnitChartUse = " + ((UnitChartFlag)UnitChartUse).ToString() + "\n";

            GC.KeepAlive(this);
            return ret;
        }
    }

   

    [Serializable()]
    public class MethodDB
    {
        public string Weld;                     //溶接加工方法
        public string Flare;                    //拡管方法
        public string Grooving;                 //転造加工方法
        public string Expansion;
        public string Clincher;                 //クリンチャー加工方法
        public string Bend;
        public string Burring;                  //配管フランジ穴加工方法

        public MethodDB()
        {}

        public MethodDB Clone()
        {
            MethodDB clone = new MethodDB();

            clone.Weld = Weld;
            clone.Flare = Flare;
            clone.Grooving = Grooving;
            clone.Expansion = Expansion;
            clone.Clincher = Clincher;
            clone.Bend = Bend;
            clone.Burring = Burring;

            return clone;
        }

        /// <summary>
        /// Marshals the result as a single byte when this method is called through native interop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEmpty()
        {
            bool ret = false;
            // True only when all seven strings are null; an empty string counts as set and makes
            // the result false.
            if (Weld == null && Flare == null && Grooving == null && Expansion == null && Clincher == null && Bend == null && Burring == null)
            {
                ret = true;
            }

           
            GC.KeepAlive(this);
            return ret;
        }
    }
}
