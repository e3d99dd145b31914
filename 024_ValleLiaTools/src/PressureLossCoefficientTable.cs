/*
 * Table with numeric column headers plus one extra scalar, Value. Value is stored under baseKey +
 * "Value" beside the base table keys. It is set only from settings, never from the workbook sheet.
 */
namespace ValleLia.Tools
{
	public class PressureLossCoefficientTable : XmlTable
	{
		private double value;			//	摩擦抵抗減少剤による損失低減率

		public PressureLossCoefficientTable() : base()
		{
			columnNumber = true;		//	横は数値のヘッダ
		}
		public double Value { get { return value; } set { this.value = value; } }

		public override void Load(SettingsProvider settings, string baseKey)
		{
			base.Load(settings, baseKey);
			string strKey = null;
			double fValue = 0;
			strKey = baseKey + "Value";
			settings.GetValue(strKey, ref fValue);
			value = fValue;
		}
        /// <summary>
        /// Excelから取得
        /// </summary>
        /// <param name="filename"></param>
		public bool Load(string filename, string sheetName)
		{
			return base.Load(filename, sheetName);
		}
		public override void Save(SettingsProvider settings, string baseKey)
		{
			base.Save(settings, baseKey);
			string strKey = null;
			double fValue= value;
			strKey = baseKey + "Value";
			settings.SetValue(strKey, fValue);
		}

		public PressureLossCoefficientTable Clone()
		{
			PressureLossCoefficientTable table = new PressureLossCoefficientTable();
			table.Copy(this);
			// XmlTable.Copy does not know about the scalar, so Clone has to copy it itself.
			table.value = value;
			return table;
		}
	}
}
