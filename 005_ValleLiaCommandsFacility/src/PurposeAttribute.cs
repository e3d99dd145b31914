/*
 * Holds the settings of a facility drawing purpose (joint mark set, manual and quote code, code
 * parts path, section mark type, the insulation flag and the pipe and duct insulation thickness
 * data) and compares them with a ValleLia.Entities.Facility.Purpose entity. Set copies the scalar
 * settings from such an entity, and each IsSame method checks one group of settings, returning
 * false at the first difference. Every IsSame method treats null, or any entity that is not a
 * Purpose, as matching. Thickness values go through Calc.IsNearValue, while strings, flags and the
 * section mark type use exact equality. The two tables are copied when assigned but handed out
 * directly by their getters, so callers can change them in place.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using DB = ValleLia.Databases;
using EG = ValleLia.Entities.General;

namespace ValleLia.Commands.Facility
{
	/// <summary>
    /// 用途属性
	/// </summary>
	public class PurposeAttribute 
	{
		string jointMarkSubSet;
		string manualCode;
		bool quoteCode;
		string codePartsPath;
		int sectionMarkType; // 添付図面に記入する切断記号の種類
		bool isAddThermalInsulationThickness = false; // 保温厚を付加する
		/// <summary>
		/// Keys are matched exactly by Dictionary lookup in the comparison methods; only the values
		/// go through Calc.IsNearValue.
		/// </summary>
		Dictionary<double, double> pipeThermalInsulationThicknessDic; // 配管保温厚みテーブル
		double overSizePipeThermalInsulationThickness; // 32超配管保温厚
		Dictionary<double, double> ductThermalInsulationThicknessDic; // ダクト保温厚みテーブル
		double overSizeDuctThermalInsulationThickness; // 32超ダクト保温厚

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PurposeAttribute()
		{
			// The tables start empty, and the setters always install a fresh dictionary, so these
			// fields are never null.
			pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
			ductThermalInsulationThicknessDic = new Dictionary<double, double>();
		}
		/// <summary>
        /// 継手符号名称セット(名称)
		/// </summary>
		public string JointMarkSubSet 
		{
			get { return jointMarkSubSet; }
			set { jointMarkSubSet = value; } 
		}
		/// <summary>
        /// 手入力コード(コード)
		/// </summary> 
		public string ManualCode 
		{
			get { return manualCode; }
			set { manualCode = value; } 
		}
		/// <summary>
        /// 見積コード(フラグ)
		/// </summary> 
		public bool QuoteCode
		{
			get { return quoteCode; }
			set { quoteCode = value; } 
		}
		/// <summary>
        /// コード部品パス
		/// </summary> 
		public string CodePartsPath 
		{
			get { return codePartsPath; }
			set { codePartsPath = value; } 
		}
		/// <summary>
        /// 添付図面に記入する切断記号の種類
		/// </summary> 
		public int SectionMarkType 
		{
			get { return sectionMarkType; }
			set { sectionMarkType = value; } 
		}
		/// <summary>
        /// 保温厚を付加する
		/// </summary> 
		public bool IsAddThermalInsulationThickness 
		{
			get { return isAddThermalInsulationThickness; }
			set { isAddThermalInsulationThickness = value; } 
		}
		/// <summary>
        /// 配管保温厚みテーブルセット
		/// </summary>
		public Dictionary<double, double> PipeThermalInsulationThicknessDic 
		{
			get { return pipeThermalInsulationThicknessDic; }
			set {
				// Copies the entries into a new dictionary, so later changes to the passed
				// dictionary don't reach this object. The value must not be null: reading
				// value.Keys would throw after the field had already been replaced by an empty
				// table.
				pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
				foreach (double key in value.Keys) {
					pipeThermalInsulationThicknessDic[key] = value[key];
				}
			} 
		}
		/// <summary>
        /// 32超配管保温厚セット
		/// </summary>
		public double OverSizePipeThermalInsulationThickness 
		{
			get { return overSizePipeThermalInsulationThickness; }
			set { overSizePipeThermalInsulationThickness = value; } 
		}
		/// <summary>
        /// ダクト保温厚みテーブル
		/// </summary>
		public Dictionary<double, double> DuctThermalInsulationThicknessDic 
		{
			get { return ductThermalInsulationThicknessDic; }
			set {
				// Same copy as the pipe table setter, with the same non-null precondition on
				// value.
				ductThermalInsulationThicknessDic = new Dictionary<double, double>();
				foreach (double key in value.Keys) {
					ductThermalInsulationThicknessDic[key] = value[key];
				}						
			} 
		}
		/// <summary>
        /// 32超ダクト保温厚セット
		/// </summary>
		public double OverSizeDuctThermalInsulationThickness 
		{
			get { return overSizeDuctThermalInsulationThickness; }
			set { overSizeDuctThermalInsulationThickness = value; } 
		}
        /// <summary>
        /// 継手伏図項目セット
        /// </summary>
        /// <param name="ent">設定元の設備図面用途</param>
        public void Set(DbEntity ent) {
            ValleLia.Entities.Facility.Purpose setEnt;
			// The as cast yields null both for a null argument and for any entity that is not a
			// facility Purpose; in either case nothing is copied.
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {
				// Only the six scalar settings are copied. Both thickness tables and both over-32
				// thicknesses keep their current values.
				this.JointMarkSubSet = setEnt.JointMarkSubSet;
				ManualCode = setEnt.ManualCode;
				QuoteCode = setEnt.QuoteCode;
				codePartsPath = setEnt.CodePartsPath;
				sectionMarkType = setEnt.SectionMarkType;
				isAddThermalInsulationThickness = setEnt.IsAddThermalInsulationThickness;
			}
		}
        /// <summary>
        /// 用途属性の継手符号名称が同一かどうかを判定する
        /// </summary>
        /// <param name="ent">判定対象の設備図面用途</param>
        /// <returns>同一ならtrue</returns>
        public bool IsSameJointMarkSubSet(DbEntity ent)
        {
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			// A null or non-Purpose entity skips the check, so the method returns true.
			if (setEnt != null) {
				if (jointMarkSubSet != setEnt.JointMarkSubSet) {     
					return false;
				}
			}
			return true;
		}
        /// <summary>
        /// 切断記号の種類等が同一かどうかを判定する
        /// </summary>
        /// <param name="ent">判定対象の設備図面用途</param>
        /// <returns>同一ならtrue</returns>
        public bool IsSameSectionMarkType(DbEntity ent)
        {
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {
				// Exact integer comparison; any different section mark type counts as a
				// difference.
				if (sectionMarkType != setEnt.SectionMarkType) {
					return false;
				}
			}
			return true;
		}
        /// <summary>
        /// コードが同一であるかどうかを判定する
        /// </summary>
        /// <param name="ent">判定対象の設備図面用途</param>
        /// <returns>同一ならtrue</returns>
        public bool IsSameCode(DbEntity ent)
        {
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {
				// The three code settings are checked in order, and a mismatch in any one returns
				// false. Strings compare by value, and two null strings count as equal.
				if (this.ManualCode != setEnt.ManualCode) {
					return false;
				}
				if (this.QuoteCode != setEnt.QuoteCode) {
					return false;
				}
				if (codePartsPath != setEnt.CodePartsPath) {
					return false;
				}
			}
			return true;
		}
        /// <summary>
        /// 保温厚を付加するが同一であるかどうかを判定する
        /// </summary>
        /// <param name="ent">判定対象の設備図面用途</param>
        /// <returns>同一ならtrue</returns>
        public bool IsSameIsAddThermalInsulationThickness(DbEntity ent)
        {
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {
				if (this.isAddThermalInsulationThickness != setEnt.IsAddThermalInsulationThickness) {
					return false;
				}
			}
			return true;
		}
        /// <summary>
        /// 配管保温厚みテーブルが同一であるかどうかを判定する
        /// </summary>
        /// <param name="ent">判定対象の設備図面用途</param>
        /// <returns>同一ならtrue</returns>
        public bool IsSamePipeThermalInsulationThicknessDic(DbEntity ent)
        {
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {				
				// Only the other entity's keys are walked, so the check is one-way. Example: this
				// {15:20, 20:25} against another {15:20} gives true, but this {15:20} against
				// another {15:20, 20:25} gives false because key 20 is missing here.
				foreach ( double key in setEnt.PipeThermalInsulationThicknessDic.Keys) {
					if (this.pipeThermalInsulationThicknessDic.ContainsKey(key)) {
						if (Calc.IsNearValue(this.pipeThermalInsulationThicknessDic[key], setEnt.PipeThermalInsulationThicknessDic[key]) == false) {
							return false;		
						}
					}  else {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// 32超配管保温厚が同一であるかどうかを判定する
		/// </summary>
		/// <param name="ent">判定対象の設備図面用途</param>
		/// <returns>同一ならtrue</returns>
		public bool IsSameOverSizePipeThermalInsulationThickness(DbEntity ent)
		{
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {				
				// The local shadows the field with the same value. The near-value check then
				// compares it with the entity's over-32 pipe thickness.
				double overSizePipeThermalInsulationThickness = this.overSizePipeThermalInsulationThickness;
				if (Calc.IsNearValue(overSizePipeThermalInsulationThickness, setEnt.OverSizePipeThermalInsulationThickness) == false) {
					return false;		
				}
			}
			return true;
		}
		/// <summary>
		/// ダクト保温厚みテーブルが同一であるかどうかを判定する
		/// </summary>
		/// <param name="ent">判定対象の設備図面用途</param>
		/// <returns>同一ならtrue</returns>
		public bool IsSameDuctThermalInsulationThicknessDic(DbEntity ent)
		{
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {				
				// Same one-way check as the pipe table. Extra keys in this duct table are ignored,
				// while keys found only in the entity's table return false.
				foreach ( double key in setEnt.DuctThermalInsulationThicknessDic.Keys) {
					if (this.ductThermalInsulationThicknessDic.ContainsKey(key)) {
						if (Calc.IsNearValue(this.ductThermalInsulationThicknessDic[key], setEnt.DuctThermalInsulationThicknessDic[key]) == false) {
							return false;		
						}
					}  else {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// 32超ダクト保温厚が同一であるかどうかを判定する
		/// </summary>
		/// <param name="ent">判定対象の設備図面用途</param>
		/// <returns>同一ならtrue</returns>
		public bool IsSameOverSizeDuctThermalInsulationThickness(DbEntity ent)
		{
			ValleLia.Entities.Facility.Purpose setEnt;
			setEnt = ent as ValleLia.Entities.Facility.Purpose;
			if (setEnt != null) {				
				// Compared with Calc.IsNearValue rather than ==, like the other thickness checks.
				double overSizeDuctThermalInsulationThickness = this.overSizeDuctThermalInsulationThickness;
				if (Calc.IsNearValue(overSizeDuctThermalInsulationThickness, setEnt.OverSizeDuctThermalInsulationThickness) == false) {
					return false;		
				}
			}
			return true;
		}
	}
}
