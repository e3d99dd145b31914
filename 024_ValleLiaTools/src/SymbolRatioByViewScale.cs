/*
 * Stores twelve symbol-size ratios, one for each view-scale band (up to 10, 20, 30, 50, 60, 100,
 * 200, 300, 400, 500 and 600, plus a catch-all), and maps a view scale to the ratio of its band.
 * GetSymbolRatio finds the band by comparing the scale with each limit plus 0.001. When the stored
 * ratio is below 0.001 it falls back to the fixed table in GetDefaultSymbolRatio, and it caps the
 * result at MaxPaperMarkSize. The same twelve values move through three paired formats: Read/Write
 * with a dictionary, Load/Save with a settings provider, and ToString/TryParse with pipe-separated
 * text. Each format keys a value by its band limit or by "Other", and each load path copies the
 * 100 band into the 60 band when no 60 entry is found. A small Monitor-based lock class sits in
 * the same namespace.
 */
using System;




using ValleLia.Math;



namespace ValleLia.Tools

{
	/// <summary>
	/// 大きな歯抜き記号の大きさの倍もと尺度毎の規定の倍率を設定するクラス
	/// </summary>
	public class SymbolRatioByViewScale

	{
		/// <summary>
		/// Caps what GetSymbolRatio returns, not what the fields hold: a stored Ratio10 of 5000
		/// stays 5000 and is still read back as 1000.
		/// </summary>
		public const double MaxPaperMarkSize = 1000;

		#region フィールド


		//////////////////// 倍率 ////////////////////



		/// <summary>
		/// 10以下の倍率
		/// </summary>
		public double Ratio10;

		/// <summary>
		/// 20以下の倍率
		/// </summary>
		public double Ratio20;

		/// <summary>
		/// 30以下の倍率
		/// </summary>
		public double Ratio30;

		/// <summary>
		/// 50以下の倍率
		/// </summary>
		public double Ratio50;

		/// <summary>
		/// 60以下の倍率
		/// </summary>
		public double Ratio60;

		/// <summary>
		/// 100以下の倍率
		/// </summary>
		public double Ratio100;

		/// <summary>
		/// 200以下の倍率
		/// </summary>
		public double Ratio200;

		/// <summary>
		/// 300以下の倍率
		/// </summary>
		public double Ratio300;

		/// <summary>
		/// 400以下の倍率
		/// </summary>
		public double Ratio400;

		/// <summary>
		/// 500以下の倍率
		/// </summary>
		public double Ratio500;

		/// <summary>
		/// 600以下の倍率
		/// </summary>
		public double Ratio600;

		/// <summary>
		/// その他の倍率
		/// </summary>
		public double RatioOther;
		#endregion フィールド



		#region コンストラクタ

		/// <summary>
		/// 初期化された値でインスタンスを生成するコンストラクタ
		/// </summary>
		public SymbolRatioByViewScale(double ratio10, double ratio20, double ratio30, double ratio50, double ratio60, double ratio100, double ratio200, double ratio300, double ratio400, double ratio500, double ratio600, double ratioOther)
		{
			// Arguments run in band order from the smallest limit to Other, the same order the
			// indexer uses, so ratio10 is this[0] and ratioOther is this[11].
			Ratio10 = ratio10;
			Ratio20 = ratio20;
			Ratio30 = ratio30;
			Ratio50 = ratio50;
			Ratio60 = ratio60;
			Ratio100 = ratio100;
			Ratio200 = ratio200;
			Ratio300 = ratio300;
			Ratio400 = ratio400;
			Ratio500 = ratio500;
			Ratio600 = ratio600;
			RatioOther = ratioOther;
		}

		/// <summary>
		/// 初期値は SymbolRatioByViewScale.GetDefaultSymbolRatio(double viewScale) より定められる
		/// </summary>
		public SymbolRatioByViewScale()
			: this(1.25, 1.25, 1.25, 1.25, 1.00, 1.00, 0.80, 0.80, 0.80, 0.80, 0.80, 0.80)
		{
		}
		#endregion コンストラクタ

		/// <summary>
		/// Exposes the bands by position 0 to 10 in ascending limit order; any other index,
		/// including negatives and 11 or more, reads or writes RatioOther.
		/// </summary>
		public double this[int index]
		{
			get
			{
				switch (index)
				{
					case 0:
						return Ratio10;
					case 1:
						return Ratio20;
					case 2:
						return Ratio30;
					case 3:
						return Ratio50;
					case 4:
						return Ratio60;
					case 5:
						return Ratio100;
					case 6:
						return Ratio200;
					case 7:
						return Ratio300;
					case 8:
						return Ratio400;
					case 9:
						return Ratio500;
					case 10:
						return Ratio600;
					default:
						return RatioOther;
				}
			}
			// The setter falls back the same way as the getter, so this[-1] = 2 and this[99] = 2
			// both overwrite RatioOther.
			set
			{
				switch (index)
				{
					case 0:
						Ratio10 = value;
						break;
					case 1:
						Ratio20 = value;
						break;
					case 2:
						Ratio30 = value;
						break;
					case 3:
						Ratio50 = value;
						break;
					case 4:
						Ratio60 = value;
						break;
					case 5:
						Ratio100 = value;
						break;
					case 6:
						Ratio200 = value;
						break;
					case 7:
						Ratio300 = value;
						break;
					case 8:
						Ratio400 = value;
						break;
					case 9:
						Ratio500 = value;
						break;
					case 10:
						Ratio600 = value;
						break;
					default:
						RatioOther = value;
						break;
				}
			}
		}

		/// <summary>
		/// Fixed fallback table used by GetSymbolRatio and Load: 1.25 up to the 50 band, 1.00 for
		/// the 60 and 100 bands, and 0.80 above that. The parameterless constructor holds the same
		/// values band by band.
		/// </summary>
		public static double GetDefaultSymbolRatio(double viewScale)
		{
			// Each limit has 0.001 of slack: a scale of 50.0005 still returns 1.25, while 50.002
			// drops to the 60 branch and returns 1.00. There is no separate 600 branch here; every
			// scale above 500.001 takes the final 0.80.
			if (viewScale <= 10.001)
				return 1.25;
			else if (viewScale <= 20.001)
				return 1.25;
			else if (viewScale <= 30.001)
				return 1.25;
			else if (viewScale <= 50.001)
				return 1.25;
			else if (viewScale <= 60.001)
				return 1.00;
			else if (viewScale <= 100.001)
				return 1.00;
			else if (viewScale <= 200.001)
				return 0.80;
			else if (viewScale <= 300.001)
				return 0.80;
			else if (viewScale <= 400.001)
				return 0.80;
			else if (viewScale <= 500.001)
				return 0.80;
			else
				return 0.80;
		}


		#region









		/// <summary>
		/// Overwrites all twelve ratios with the source's values; the source must not be null,
		/// because each field is read directly.
		/// </summary>
		public void Copy(SymbolRatioByViewScale source)
		{
			Ratio10 = source.Ratio10;
			Ratio20 = source.Ratio20;
			Ratio30 = source.Ratio30;
			Ratio50 = source.Ratio50;
			Ratio60 = source.Ratio60;
			Ratio100 = source.Ratio100;
			Ratio200 = source.Ratio200;
			Ratio300 = source.Ratio300;
			Ratio400 = source.Ratio400;
			Ratio500 = source.Ratio500;
			Ratio600 = source.Ratio600;
			RatioOther = source.RatioOther;
		}
		#endregion



		#region クローン

		/// <summary>
		/// クローンを生成します。
		/// </summary>
		public SymbolRatioByViewScale Clone()
		{
			// The default values from the parameterless constructor are all replaced by Copy, so
			// the clone matches this instance field for field.
			SymbolRatioByViewScale ret = new SymbolRatioByViewScale();
			ret.Copy(this);
			return ret;
		}
		#endregion クローン


		/// <summary>
		/// Uses the same band limits as GetDefaultSymbolRatio, then checks the stored ratio. For
		/// example, a scale of 55 selects Ratio60: a value of 0 returns the default 1.00, 1500
		/// returns 1000, and 1.1 is returned unchanged.
		/// </summary>
		public double GetSymbolRatio(double viewScale)
		{
			if (viewScale <= 10.001)
			{
				double ratio = this.Ratio10;
				// A ratio below 0.001, which includes zero and negative values, counts as unset,
				// so the default for the same view scale is returned instead.
				if (ratio < 0.001)
				{
					// Keeps this instance reachable up to this call; it does not change the
					// returned value.
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				// The upper clamp is checked only after the unset check, so a stored value can be
				// either replaced by the default or capped, never both.
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 20.001)
			{
				double ratio = this.Ratio20;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 30.001)
			{
				double ratio = this.Ratio30;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 50.001)
			{
				double ratio = this.Ratio50;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 60.001)
			{
				double ratio = this.Ratio60;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 100.001)
			{
				double ratio = this.Ratio100;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 200.001)
			{
				double ratio = this.Ratio200;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 300.001)
			{
				double ratio = this.Ratio300;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 400.001)
			{
				double ratio = this.Ratio400;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if (viewScale <= 500.001)
			{
				double ratio = this.Ratio500;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else if(viewScale <= 600.001)
			{
				// The 600 band has its own stored ratio, but its fallback comes from the final
				// 0.80 branch of the default table, which has no 600 limit.
				double ratio = this.Ratio600;
				if (ratio < 0.001)
				{
					GC.KeepAlive(this);
					return GetDefaultSymbolRatio(viewScale); ;
				}
				if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
					return SymbolRatioByViewScale.MaxPaperMarkSize;
				return ratio;
			}
			else
			{
				{
					// Every scale above 600.001 lands here, as do NaN and any other value that
					// fails all the comparisons, because comparisons with NaN are false.
					double ratio = this.RatioOther;
					if (ratio < 0.001)
					{
						GC.KeepAlive(this);
						return GetDefaultSymbolRatio(viewScale); ;
					}
					if (ratio > SymbolRatioByViewScale.MaxPaperMarkSize)
						return SymbolRatioByViewScale.MaxPaperMarkSize;
					return ratio;
				}
			}
		}



		/// <summary>
		/// 全ての倍率を指定値倍する
		/// </summary>
		/// <param name="scale">倍率</param>
		public void Scale(double scale)
		{
			// Multiplies every band with no range check: a scale of 0 makes all ratios 0, and
			// GetSymbolRatio then treats each of them as unset and returns the defaults.
			this.Ratio10 *= scale;
			this.Ratio20 *= scale;
			this.Ratio30 *= scale;
			this.Ratio50 *= scale;
			this.Ratio60 *= scale;
			this.Ratio100 *= scale;
			this.Ratio200 *= scale;
			this.Ratio300 *= scale;
			this.Ratio400 *= scale;
			this.Ratio500 *= scale;
			this.Ratio600 *= scale;
			this.RatioOther *= scale;
		}






		/// <summary>
		/// ディクショナリーから値を読み出します。
		/// </summary>
		public bool Read(DictionaryReader reader, string key)
		{
			// The Other entry acts as the gate: if its read reports false, the method returns
			// false before reading any band and leaves the remaining fields as they were.
			if (reader.ReadDouble(key + "Other", ref this.RatioOther) == false)
				return false;

			// The results of these reads are ignored, so a band whose read reports false keeps its
			// previous value.
			reader.ReadDouble(key + "10", ref this.Ratio10);
			reader.ReadDouble(key + "20", ref this.Ratio20);
			reader.ReadDouble(key + "30", ref this.Ratio30);
			reader.ReadDouble(key + "50", ref this.Ratio50);
			// Only the 60 entry's result is kept, so that a dictionary written without a 60 key
			// can be told apart later.
			bool isExist60 = reader.ReadDouble(key + "60", ref this.Ratio60);

			reader.ReadDouble(key + "100", ref this.Ratio100);
			reader.ReadDouble(key + "200", ref this.Ratio200);
			reader.ReadDouble(key + "300", ref this.Ratio300);
			reader.ReadDouble(key + "400", ref this.Ratio400);
			reader.ReadDouble(key + "500", ref this.Ratio500);
			reader.ReadDouble(key + "600", ref this.Ratio600);

			// Runs after Ratio100 has been read, so the 60 band takes the newly read 100 value and
			// not the old one.
			if (isExist60 == false)
			{
				Ratio60 = Ratio100;
			}
			return true;
		}

		/// <summary>
		/// ディクショナリに値を書き込みます。
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			// Writes all twelve values, including the 60 entry, under the key prefix plus the band
			// name; with a key of "Sym" the keys run from "Sym10" to "SymOther". Read then finds
			// every entry, and its 60 fallback is not triggered.
			double val10 = this.Ratio10;
			writer.WriteDouble(key + "10", val10);

			double val20 = this.Ratio20;
			writer.WriteDouble(key + "20", val20);

			double val30 = this.Ratio30;
			writer.WriteDouble(key + "30", val30);

			double val50 = this.Ratio50;
			writer.WriteDouble(key + "50", val50);

			double val60 = this.Ratio60;
			writer.WriteDouble(key + "60", val60);

			double val100 = this.Ratio100;
			writer.WriteDouble(key + "100", val100);

			double val200 = this.Ratio200;
			writer.WriteDouble(key + "200", val200);

			double val300 = this.Ratio300;
			writer.WriteDouble(key + "300", val300);

			double val400 = this.Ratio400;
			writer.WriteDouble(key + "400", val400);

			double val500 = this.Ratio500;
			writer.WriteDouble(key + "500", val500);

			double val600 = this.Ratio600;
			writer.WriteDouble(key + "600", val600);

			double valOther = this.RatioOther;
			writer.WriteDouble(key + "Other", valOther);
		}


		public void Load(SettingsProvider settings, string key)
		{
			// Each value starts at the table default for its band limit and is replaced only by
			// what GetValue writes through the ref argument, so keys missing from the settings
			// fall back to the table.
			double val10 = SymbolRatioByViewScale.GetDefaultSymbolRatio(10);
			settings.GetValue(key + "10", ref val10);
			this.Ratio10 = val10;

			double val20 = SymbolRatioByViewScale.GetDefaultSymbolRatio(20);
			settings.GetValue(key + "20", ref val20);
			this.Ratio20 = val20;

			double val30 = SymbolRatioByViewScale.GetDefaultSymbolRatio(30);
			settings.GetValue(key + "30", ref val30);
			this.Ratio30 = val30;

			double val50 = SymbolRatioByViewScale.GetDefaultSymbolRatio(50);
			settings.GetValue(key + "50", ref val50);
			this.Ratio50 = val50;

			// The 60 key is checked beforehand so that missing settings can be detected, just as
			// Read does with its returned flag.
			bool isExist60 = settings.ContainsKey(key + "60");
			if (isExist60)
			{
				// Seeded from the 100 limit, which gives 1.00; the table yields 1.00 for the 60
				// limit as well.
				double val60 = SymbolRatioByViewScale.GetDefaultSymbolRatio(100);
				settings.GetValue(key + "60", ref val60);
				this.Ratio60 = val60;
			}

			double val100 = SymbolRatioByViewScale.GetDefaultSymbolRatio(100);
			settings.GetValue(key + "100", ref val100);
			this.Ratio100 = val100;

			double val200 = SymbolRatioByViewScale.GetDefaultSymbolRatio(200);
			settings.GetValue(key + "200", ref val200);
			this.Ratio200 = val200;

			double val300 = SymbolRatioByViewScale.GetDefaultSymbolRatio(300);
			settings.GetValue(key + "300", ref val300);
			this.Ratio300 = val300;

			double val400 = SymbolRatioByViewScale.GetDefaultSymbolRatio(400);
			settings.GetValue(key + "400", ref val400);
			this.Ratio400 = val400;

			double val500 = SymbolRatioByViewScale.GetDefaultSymbolRatio(500);
			settings.GetValue(key + "500", ref val500);
			this.Ratio500 = val500;

			double val600 = SymbolRatioByViewScale.GetDefaultSymbolRatio(600);
			settings.GetValue(key + "600", ref val600);
			this.Ratio600 = val600;

			// A limit of 1000 falls in the table's final branch, so Other defaults to 0.80.
			double valOther = SymbolRatioByViewScale.GetDefaultSymbolRatio(1000);
			settings.GetValue(key + "Other", ref valOther);
			this.RatioOther = valOther;

			// When the 60 key is absent, Ratio60 is not assigned in the block above and takes the
			// 100 value loaded just before.
			if (isExist60 == false)
			{
				Ratio60 = Ratio100;
			}
		}

		public void Save(SettingsProvider settings, string key)
		{
			// Stores all twelve values under the same key names that Load reads, including the 60
			// entry.
			double val10 = this.Ratio10;
			settings.SetValue(key + "10", val10);

			double val20 = this.Ratio20;
			settings.SetValue(key + "20", val20);

			double val30 = this.Ratio30;
			settings.SetValue(key + "30", val30);

			double val50 = this.Ratio50;
			settings.SetValue(key + "50", val50);

			double val60 = this.Ratio60;
			settings.SetValue(key + "60", val60);

			double val100 = this.Ratio100;
			settings.SetValue(key + "100", val100);

			double val200 = this.Ratio200;
			settings.SetValue(key + "200", val200);

			double val300 = this.Ratio300;
			settings.SetValue(key + "300", val300);

			double val400 = this.Ratio400;
			settings.SetValue(key + "400", val400);

			double val500 = this.Ratio500;
			settings.SetValue(key + "500", val500);

			double val600 = this.Ratio600;
			settings.SetValue(key + "600", val600);

			double valOther = this.RatioOther;
			settings.SetValue(key + "Other", valOther);
		}



		#region メソッド






		/// <summary>
		/// 比較します
		/// </summary>
		/// <param name="object">比較対象</param>
		public override bool Equals(object @object)
		{
			// The as-cast makes a null argument or an object of any other type unequal, with no
			// exception.
			SymbolRatioByViewScale viewScale = @object as SymbolRatioByViewScale;
			if (viewScale == null)
				return false;
			// Doubles are compared exactly, so values that differ only by rounding are unequal
			// here; IsNear compares with a tolerance instead.
			if (this.Ratio10 != viewScale.Ratio10)
				return false;
			if (this.Ratio20 != viewScale.Ratio20)
				return false;
			if (this.Ratio30 != viewScale.Ratio30)
				return false;
			if (this.Ratio50 != viewScale.Ratio50)
				return false;
			if (this.Ratio60 != viewScale.Ratio60)
				return false;
			if (this.Ratio100 != viewScale.Ratio100)
				return false;
			if (this.Ratio200 != viewScale.Ratio200)
				return false;
			if (this.Ratio300 != viewScale.Ratio300)
				return false;
			if (this.Ratio400 != viewScale.Ratio400)
				return false;
			if (this.Ratio500 != viewScale.Ratio500)
				return false;
			if (this.Ratio600 != viewScale.Ratio600)
				return false;
			if (this.RatioOther != viewScale.RatioOther)
				return false;

			return true;
		}



		/// <summary>
		/// Builds the form that TryParse reads, in ascending band order, for example
		/// "10:1.25|20:1.25|...|600:0.8|Other:0.8", using each double's default ToString.
		/// </summary>
		public override string ToString()
		{
			double valOther = this.RatioOther;
			double val600 = this.Ratio600;
			double val500 = this.Ratio500;
			double val400 = this.Ratio400;
			double val300 = this.Ratio300;
			double val200 = this.Ratio200;
			double val100 = this.Ratio100;
			double val60 = this.Ratio60;
			double val50 = this.Ratio50;
			double val30 = this.Ratio30;
			double val20 = this.Ratio20;
			double val10 = this.Ratio10;
			string tex0 = "|Other:";
			string tex600 = "|600:";
			string tex500 = "|500:";
			string tex400 = "|400:";
			string tex300 = "|300:";
			string tex200 = "|200:";
			string tex100 = "|100:";
			string tex60 = "|60:";
			string tex50 = "|50:";
			string tex30 = "|30:";
			string tex20 = "|20:";
			string ret = "10:" + val10.ToString() + tex20 + val20.ToString() + tex30 + val30.ToString() + tex50 + val50.ToString() + tex60 + val60.ToString() + tex100 + val100.ToString() + tex200 + val200.ToString() + tex300 + val300.ToString() + tex400 + val400.ToString() + tex500 + val500.ToString() + tex600 + val600.ToString() + tex0 + valOther.ToString();
			// Keeps this instance reachable until the string has been built.
			GC.KeepAlive(this);
			return ret;
		}



		#endregion メソッド







		/// <summary>
		/// 他のインスタンスと全ての倍率が近いか判定します。
		/// </summary>
		/// <param name="otherViewScale">比較対象</param>
		public bool IsNear(SymbolRatioByViewScale otherViewScale)
		{
			// Compares the bands in ascending order with a tolerance of 1e-05 and stops at the
			// first band whose comparison fails; the argument must not be null.
			if (Calc.IsNearValue(this.Ratio10, otherViewScale.Ratio10, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio20, otherViewScale.Ratio20, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio30, otherViewScale.Ratio30, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio50, otherViewScale.Ratio50, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio60, otherViewScale.Ratio60, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio100, otherViewScale.Ratio100, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio200, otherViewScale.Ratio200, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio300, otherViewScale.Ratio300, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio400, otherViewScale.Ratio400, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio500, otherViewScale.Ratio500, 1e-05) == false)
				return false;
			if (Calc.IsNearValue(this.Ratio600, otherViewScale.Ratio600, 1e-05) == false)
				return false;
			return Calc.IsNearValue(this.RatioOther, otherViewScale.RatioOther, 1e-05);
		}






		/// <summary>
		/// 文字列に変換した値からインスタンスを生成します。
		/// </summary>
		/// <param name="str">文字列</param>
		public static SymbolRatioByViewScale Parse(string str)
		{
			// Starts from null, so a null or empty string, for which TryParse returns false
			// without assigning anything, gives null. A malformed string also ends as null,
			// because TryParse resets its result to null.
			SymbolRatioByViewScale ret = null;
			TryParse(str, ref ret);
			return ret;
		}

		/// <summary>
		/// 文字列に変換した値からインスタンスを生成します。
		/// </summary>
		/// <param name="str">文字列</param>
		public static bool TryParse(string str, ref SymbolRatioByViewScale symbolRatioByViewScale)
		{
			// Returning here leaves the caller's ref variable untouched; the later failure paths
			// set it to null.
			if (string.IsNullOrEmpty(str))
				return false;

			// A trailing or doubled '|' produces an empty segment, which the loop rejects.
			string[] ary0 = str.Split('|');

			bool is60Exist = false;

			// Starts from the constructor defaults, so any band missing from the text keeps its
			// default value and not zero.
			symbolRatioByViewScale = new SymbolRatioByViewScale();
			for (int i = 0; i < ary0.Length; i++)
			{
				string tex = ary0[i];
				if (string.IsNullOrEmpty(tex))
				{
					symbolRatioByViewScale = null;
					return false;
				}

				string[] ary1 = tex.Split(':');
				// Each segment must contain exactly one ':'; both "10" and "10:1:2" fail the whole
				// parse.
				if (ary1.Length != 2)
				{
					symbolRatioByViewScale = null;
					return false;
				}

				string name = ary1[0];
				double val = StringConvert.ToDouble(ary1[1]);

				// Names that match no case are skipped without error, and a repeated name keeps
				// the last value given for it.
				switch (name)
				{
					case "10":
						symbolRatioByViewScale.Ratio10 = val;
						break;
					case "20":
						symbolRatioByViewScale.Ratio20 = val;
						break;
					case "30":
						symbolRatioByViewScale.Ratio30 = val;
						break;
					case "50":
						symbolRatioByViewScale.Ratio50 = val;
						break;
					case "60":
						symbolRatioByViewScale.Ratio60 = val;
						break;
					case "100":
						symbolRatioByViewScale.Ratio100 = val;
						break;
					case "200":
						symbolRatioByViewScale.Ratio200 = val;
						break;
					case "300":
						symbolRatioByViewScale.Ratio300 = val;
						break;
					case "400":
						symbolRatioByViewScale.Ratio400 = val;
						break;
					case "500":
						symbolRatioByViewScale.Ratio500 = val;
						break;
					case "600":
						symbolRatioByViewScale.Ratio600 = val;
						break;
					case "Other":
						symbolRatioByViewScale.RatioOther = val;
						break;
				}
				if (name == "60")
				{
					is60Exist = true;
				}
			}

			// Runs after every segment has been read, so a missing 60 entry copies the final 100
			// value wherever the 100 entry appeared in the text.
			if (is60Exist == false)
			{
				symbolRatioByViewScale.Ratio60 = symbolRatioByViewScale.Ratio100;
			}

			return true;
		}






		/// <summary>
		/// JECA 式の値のインスタンスを生成します。
		/// </summary>
		public static SymbolRatioByViewScale NewInstanceByJECA()
		{


			// Values in constructor order: 2 for the 10 and 20 bands, 1.667 for 30, 1.333 for 50,
			// 1 for 60 and 100, and 0.767 for the 200 band and every band above it.
			return new SymbolRatioByViewScale(2, 2, 1.667, 1.333, 1, 1, 0.767, 0.767, 0.767, 0.767, 0.767, 0.767);
		}






		/// <summary>
		/// SHASE 式の値のインスタンスを生成します。
		/// </summary>
		public static SymbolRatioByViewScale NewInstanceBySHASE()
		{
			// Returns the parameterless-constructor values, which match the GetDefaultSymbolRatio
			// table.
			return new SymbolRatioByViewScale();
		}
	}






	/// <summary>
	/// Wraps Monitor on the instance itself, so any other code that locks on the same object shares
	/// this lock.
	/// </summary>
	public class SyncLocker
	{


		public SyncLocker()
		{
		}

		public void Lock()
		{
			// Monitor is reentrant, so one thread may call Lock more than once, but it must then
			// call Unlock the same number of times before another thread can enter.
			System.Threading.Monitor.Enter(this);
		}

		public void Unlock()
		{
			// Must be called on the thread that holds the lock; Monitor.Exit throws
			// SynchronizationLockException otherwise.
			System.Threading.Monitor.Exit(this);
		}
	}
}
