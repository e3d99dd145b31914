/*
 * Holds the values of one dimension style as public fields, with constructor defaults,
 * field-by-field copy and comparison, and round-tripping to a SettingsProvider under a prefix the
 * caller supplies. Load and Save append the same suffixes to that prefix, so a prefix such as
 * "MeasureStyleSettings.0." yields keys like "MeasureStyleSettings.0.Offset". MeasureStyleSettings
 * builds these prefixes and skips entries whose StyleName is empty after Load.
 */
using System;
namespace ValleLia.Tools
{
	/// <summary>寸法スタイル設定</summary>
	public class MeasureStyleSetting
	{
		public bool Custom;
		public Int16 Color;
		public string StyleName;
		public double Offset;
		public double Gap;
		public string FormatName;
		public string ArrowType1;
		public string ArrowType2;
		public double ArrowWidth;
		public double ArrowLength;
		public double ArrowDiameter;
		public Int32 DigitNumber;
		public bool ShowComma;
		public bool ShowZero;
		public Alignment BasePosition;

		/// <summary>寸法線の相対基点</summary>
		public enum Alignment
		{
			/// <summary>下</summary>
			Bottom,
			/// <summary>中</summary>
			Center,
			/// <summary>上</summary>
			Top,
			// 呼び出し側が使う項目
			Above = 3,
			Below = 4,
			Left = 5,
			Right = 6,
			Under = 7,
		}

		/// <summary>
		/// An empty StyleName marks a setting as unnamed; MeasureStyleSettings.CreateSetting
		/// replaces it with a generated new-style name.
		/// </summary>
		public MeasureStyleSetting()
		{
			this.Custom = false;
			this.StyleName = "";
			this.Offset = 2.0;
			this.Gap = 2.0;
			this.FormatName = "";
			this.ArrowType1 = "FillCircle";
			this.ArrowType2 = "FillCircle";
			this.ArrowWidth = 1.6;
			this.ArrowLength = 3.0;
			this.ArrowDiameter = 0.8;
			this.DigitNumber = 0;
			this.ShowZero = false;
			this.ShowComma = true;
			this.BasePosition = Alignment.Bottom;
		}

		/// <summary>
		/// Copies the fields that Load and Save handle, plus Custom. A null baseSetting leaves this
		/// instance unchanged.
		/// </summary>
		public void Copy(MeasureStyleSetting baseSetting)
		{
			if (baseSetting != null)
			{
				this.Custom = baseSetting.Custom;
				this.StyleName = baseSetting.StyleName;
				this.Offset = baseSetting.Offset;
				this.FormatName = baseSetting.FormatName;
				this.Gap = baseSetting.Gap;
				this.ArrowType1 = baseSetting.ArrowType1;
				this.ArrowType2 = baseSetting.ArrowType2;
				this.ArrowWidth = baseSetting.ArrowWidth;
				this.ArrowLength = baseSetting.ArrowLength;
				this.ArrowDiameter = baseSetting.ArrowDiameter;
				this.DigitNumber = baseSetting.DigitNumber;
				this.ShowZero = baseSetting.ShowZero;
				this.ShowComma = baseSetting.ShowComma;
				this.BasePosition = baseSetting.BasePosition;
			}
		}

		/// <summary>
		/// The clone starts from defaults and then receives Copy, so it ends up with exactly the
		/// fields Copy transfers. Its fields are values or strings, so changing them does not
		/// affect the source.
		/// </summary>
		public MeasureStyleSetting Clone()
		{
			MeasureStyleSetting setting = new MeasureStyleSetting();
			setting.Copy(this);
			return setting;
		}

		/// <summary>
		/// A custom setting displays as an asterisk-marked custom-style label whatever its
		/// StyleName is. Any other setting displays its StyleName, which may be empty.
		/// </summary>
		public override string ToString()
		{
			if (this.Custom)
			{
				const string markCustomStyle = "*";
				string name = markCustomStyle + "カスタムスタイル";
				return name;
			}

			return this.StyleName;
		}

		/// <summary>
		/// Compares the persisted fields by value. Custom is not compared, so a custom setting and
		/// a non-custom setting with equal values count as equal here. setting must not be null,
		/// because its fields are read without a check.
		/// </summary>
		public bool EqualsData(MeasureStyleSetting setting)
		{
			if ((
				   (this.StyleName == setting.StyleName)
				&& (this.Offset == setting.Offset)
				&& (this.Gap == setting.Gap)
				&& (this.ArrowType1 == setting.ArrowType1)
				&& (this.FormatName == setting.FormatName)
				&& (this.ArrowType2 == setting.ArrowType2)
				&& (this.ArrowWidth == setting.ArrowWidth)
				&& (this.ArrowLength == setting.ArrowLength)
				&& (this.ArrowDiameter == setting.ArrowDiameter)
				&& (this.DigitNumber == setting.DigitNumber)
				&& (this.ShowZero == setting.ShowZero)
				&& (this.ShowComma == setting.ShowComma)
				&& (this.BasePosition == setting.BasePosition)
			))
			{
				return true;
			}
			return false;
		}

		#region データ辞書アクセス
		/// <summary>
		/// Each value is read into a local seeded with the current field, passed by ref, and then
		/// assigned back, so the field takes whatever GetValue leaves in the local. Only StyleName
		/// is seeded with an empty string instead of its current value.
		/// </summary>
		public bool Load(string key, SettingsProvider settingsProvider)
		{
			string id = "";
			settingsProvider.GetValue(key + "StyleName", ref id);
			this.StyleName = id;

			double offset = this.Offset;
			settingsProvider.GetValue(key + "Offset", ref offset);
			this.Offset = offset;

			double gap = this.Gap;
			settingsProvider.GetValue(key + "Gap", ref gap);
			this.Gap = gap;

			string format = this.FormatName;
			settingsProvider.GetValue(key + "FormatName", ref format);
			this.FormatName = format;

			string arrow1 = this.ArrowType1;
			settingsProvider.GetValue(key + "ArrowType1", ref arrow1);
			this.ArrowType1 = arrow1;

			string arrow2 = this.ArrowType2;
			settingsProvider.GetValue(key + "ArrowType2", ref arrow2);
			this.ArrowType2 = arrow2;

			double arrowWidth = this.ArrowWidth;
			settingsProvider.GetValue(key + "ArrowWidth", ref arrowWidth);
			this.ArrowWidth = arrowWidth;

			double arrowLength = this.ArrowLength;
			settingsProvider.GetValue(key + "ArrowLength", ref arrowLength);
			this.ArrowLength = arrowLength;

			double arrowDiameter = this.ArrowDiameter;
			settingsProvider.GetValue(key + "ArrowDiameter", ref arrowDiameter);
			this.ArrowDiameter = arrowDiameter;

			int digitNumber = this.DigitNumber;
			settingsProvider.GetValue(key + "DigitNumber", ref digitNumber);
			this.DigitNumber = digitNumber;

			bool showZero = this.ShowZero;
			settingsProvider.GetValue(key + "ShowZero", ref showZero);
			this.ShowZero = showZero;

			bool showComma = this.ShowComma;
			settingsProvider.GetValue(key + "ShowComma", ref showComma);
			this.ShowComma = showComma;

			Alignment basePosition = this.BasePosition;
			// GetEnum receives the current value as its second argument and returns the value to
			// store.
			this.BasePosition = settingsProvider.GetEnum(key + "BasePosition", basePosition);

			// The result reports only whether the StyleName key exists under this prefix, whatever
			// the other reads found.
			bool result = settingsProvider.ContainsKey(key + "StyleName");
			return result;
		}

		/// <summary>
		/// Writes under the same suffixes that Load reads, so Save followed by Load with the same
		/// key restores those fields; Custom is not written.
		/// </summary>
		public void Save(string key, SettingsProvider settingsProvider)
		{
			settingsProvider.SetValue(key + "StyleName", this.StyleName);
			settingsProvider.SetValue(key + "Offset", this.Offset);
			settingsProvider.SetValue(key + "Gap", this.Gap);
			settingsProvider.SetValue(key + "FormatName", this.FormatName);
			settingsProvider.SetValue(key + "ArrowType1", this.ArrowType1);
			settingsProvider.SetValue(key + "ArrowType2", this.ArrowType2);
			settingsProvider.SetValue(key + "ArrowWidth", this.ArrowWidth);
			settingsProvider.SetValue(key + "ArrowLength", this.ArrowLength);
			settingsProvider.SetValue(key + "ArrowDiameter", this.ArrowDiameter);
			settingsProvider.SetValue(key + "DigitNumber", this.DigitNumber);
			settingsProvider.SetValue(key + "ShowZero", this.ShowZero);
			settingsProvider.SetValue(key + "ShowComma", this.ShowComma);
			settingsProvider.SetValue(key + "BasePosition", this.BasePosition);
		}
		#endregion
	}
}
