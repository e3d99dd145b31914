/*
 * Keeps a list of length values, a separate single Length and a manual/auto flag, and saves the
 * list in run-length form. Add normalizes each value before storing it. Write turns the list into
 * (count, value) runs with Compress and stores them as numbered Sames/Value keys plus an
 * Item.Count key. Read rebuilds the runs, drops those whose count is zero or less, and expands
 * them again with Decompress. ExistsValue reports whether anything non-zero is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValleLia.Tools
{
	/// <summary>長さを表現するデータ型</summary>
	[Serializable]
	public class DataLinkCellLength
	{
		private bool isManual;
		private List<double> whlengthList;
		private double hwlength;

		public DataLinkCellLength()
		{
			this.isManual = false;
			this.whlengthList = new List<double>();
			this.hwlength = 0.0;
		}

		/// <summary>
		/// Only isManual is stored; AutoMode reads and writes its negation.
		/// </summary>
		public bool AutoMode
		{
			get { return (false == this.isManual); }
			set { this.isManual = (false == value); }
		}

		public int Count
		{
			get
			{
				int dataResult = this.whlengthList.Count;
				GC.KeepAlive(this);
				return dataResult;
			}
		}

		/// <summary>
		/// Indices outside 0..Count-1 yield 0.0 instead of throwing.
		/// </summary>
		public double this[int index]
		{
			get
			{
				if (0 <= index && index < this.whlengthList.Count)
				{
					double dataResult = this.whlengthList[index];
					GC.KeepAlive(this);
					return dataResult;
				}
				GC.KeepAlive(this);
				return 0.0;
			}
		}

		public double Length
		{
			get
			{
				return this.hwlength;
			}
			set
			{
				this.hwlength = value;
			}
		}

		/// <summary>
		/// True when Length or any list item is not near zero according to Calc.IsNearZero. An
		/// empty list with a zero Length gives false.
		/// </summary>
		public bool ExistsValue
		{
			get
			{
				if (false == ValleLia.Math.Calc.IsNearZero(this.hwlength)) { GC.KeepAlive(this); return true; }
				foreach (var item in this.whlengthList)
				{
					if (false == ValleLia.Math.Calc.IsNearZero(item)) { GC.KeepAlive(this); return true; }
				}
				return false;
			}
		}

		public void Add(double value)
		{
			double val = value;
			// The value goes through its string form and Normalize, so negatives become 0.0 and
			// non-negative values are passed through Calc.Round with 2.
			this.whlengthList.Add((double)DataLinkCellLength.Normalize(val.ToString()));
			GC.KeepAlive(this);
		}

		// ### 複製関連
		public void Copy(DataLinkCellLength source)
		{
			this.isManual = source.isManual;
			// The list is copied into a new List, so later Adds on either instance do not affect
			// the other.
			this.whlengthList = new List<double>(source.whlengthList);
			this.hwlength = source.hwlength;
		}

		public DataLinkCellLength Clone()
		{
			var result = new DataLinkCellLength();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// Swaps only the two references; no data inside the objects moves.
		/// </summary>
		public static void Swap(ref DataLinkCellLength x, ref DataLinkCellLength y)
		{
			var work = y;
			y = x;
			x = work;
		}

		public static double Normalize(object o)
		{
			if (o != null)
			{
				var value = ValleLia.Math.StringConvert.ToDouble(o.ToString());
				if (value >= 0.0)
					return ValleLia.Math.Calc.Round(value, 2);
				else
					return 0.0;
			}
			return 0.0;
		}

		// ### データ読込/書込み関連
		public void Read(SettingsProvider settings, string key)
		{
			int counter;
			string subKey;
			List<(int, double)> tryList;
			string subKey1, subKey2, subKey3;
			(int, double) trySet;
			string subKey4;
			double dblValue;
			string subKey5;

			bool flagValue = false;
			subKey5 = key + ".IsManual";
			settings.GetValue(subKey5, ref flagValue);
			this.isManual = flagValue;
			subKey = key + ".Item";
			tryList = new List<(int, double)>();
			this.whlengthList.Clear();
			int countOfItem = 0;
			subKey2 = subKey + ".Count";
			settings.GetValue(subKey2, ref countOfItem);
			counter = 0;
			// Runs are read at indices 0..Count-1. Entries whose Sames value is 0 or less are
			// skipped, so their values are dropped.
			if (0 < countOfItem)
			{
				do
				{
					int savedSames = 0;
					subKey1 = subKey + ".Sames" + counter.ToString();
					settings.GetValue(subKey1, ref savedSames);
					dblValue = 0.0;
					subKey4 = subKey + ".Value" + counter.ToString();
					settings.GetValue(subKey4, ref dblValue);
					if (savedSames > 0)
					{
						trySet = (savedSames, dblValue);
						tryList.Add(trySet);
					}
					counter = counter + 1;
				} while (counter < countOfItem);
			}
			// Decompress clears the list again and expands each run. For example, runs (2, 1.5)
			// and (1, 3.0) become 1.5, 1.5, 3.0.
			this.Decompress(tryList);
			double dblValue2 = 0.0;
			subKey3 = key + ".Length";
			settings.GetValue(subKey3, ref dblValue2);
			this.hwlength = dblValue2;
			GC.KeepAlive(this);
		}

		public void Read(string key, DictionaryReader reader)
		{
			// isManual and Length are reset before their reads. The item keys mirror the
			// SettingsProvider overload key for key.
			this.isManual = false;
			reader.ReadBoolean(key + ".IsManual", ref this.isManual);

			int counter;
			string subKey = key + ".Item";
			List<(int, double)> tryList = new List<(int, double)>();
			this.whlengthList.Clear();
			int countOfItem = 0;

			reader.ReadInt32(subKey + ".Count", ref countOfItem);
			counter = 0;
			if (0 < countOfItem)
			{
				do
				{
					int savedSames = 0;
					reader.ReadInt32(subKey + ".Sames" + counter.ToString(), ref savedSames);
					(int, double) trySet;
					double dblValue = 0.0;
					reader.ReadDouble(subKey + ".Value" + counter.ToString(), ref dblValue);
					if (savedSames > 0)
					{
						trySet = (savedSames, dblValue);
						tryList.Add(trySet);
					}
					counter = counter + 1;
				} while (counter < countOfItem);
			}
			this.Decompress(tryList);

			this.hwlength = 0.0;
			reader.ReadDouble(key + ".Length", ref this.hwlength);
			GC.KeepAlive(this);
		}

		public void Write(SettingsProvider settings, string key)
		{
			int counter;
			string subKey;
			double dblValue;
			string subKey1, subKey2, subKey3, subKey4, subKey5;

			bool flagValue = this.isManual;
			subKey5 = key + ".IsManual";
			settings.SetValue(subKey5, flagValue);
			subKey = key + ".Item";
			counter = 0;
			// Sames and Value keys are numbered per run, not per item. Count is written after the
			// loop and holds the number of runs.
			foreach (var item in this.Compress())
			{
				subKey3 = subKey + ".Sames" + counter.ToString();
				settings.SetValue(subKey3, item.Item1);
				subKey4 = subKey + ".Value" + counter.ToString();
				settings.SetValue(subKey4, item.Item2);
				counter = counter + 1;
			}
			subKey1 = subKey + ".Count";
			settings.SetValue(subKey1, counter);
			dblValue = this.hwlength;
			subKey2 = key + ".Length";
			settings.SetValue(subKey2, dblValue);
			GC.KeepAlive(this);
		}

		public void Write(string key, DictionaryWriter writer)
		{
			bool flagValue = this.isManual;
			writer.WriteBoolean(key + ".IsManual", flagValue);

			int counter;
			string subKey = key + ".Item";
			counter = 0;
			foreach (var item in this.Compress())
			{
				writer.WriteInt32(subKey + ".Sames" + counter.ToString(), item.Item1);
				writer.WriteDouble(subKey + ".Value" + counter.ToString(), item.Item2);
				counter = counter + 1;
			}
			writer.WriteInt32(subKey + ".Count", counter);
			double dblValue = this.hwlength;
			writer.WriteDouble(key + ".Length", dblValue);
			GC.KeepAlive(this);
		}

		// ### 圧縮関連
		private List<(int, double)> Compress()
		{
			var result = new List<(int, double)>();
			int seq = 0;
			double? last = null;
			foreach (double item in this.whlengthList)
			{
				if (false == last.HasValue)
				{
					last = item;
					seq = 1;
				}
				else
				{
					// Each item is compared with the run's first value, not with the previous
					// item, because last is only updated when a new run starts.
					if (false == ValleLia.Math.Calc.IsNearValue(last.Value, item))
					{
						(int, double) saveData = (seq, last.Value);
						result.Add(saveData);
						last = item;
						seq = 1;
					}
					else
					{
						seq++;
					}
				}
			}
			// Flushes the final run, which the loop never emits by itself.
			if (last.HasValue)
			{
				(int, double) saveData = (seq, last.Value);
				result.Add(saveData);
			}
			GC.KeepAlive(this);
			return result;
		}

		private void Decompress(List<(int, double)> list)
		{
			this.whlengthList.Clear();
			foreach (var item in list)
			{
				double dblValue = item.Item2;
				ulong sameCount = (ulong)item.Item1;
				// Each run adds its value sameCount times; a count of zero adds nothing.
				if (0u < sameCount)
				{
					ulong loopcnt = sameCount;
					do
					{
						this.whlengthList.Add(dblValue);
						loopcnt = loopcnt - 1u;
					} while (loopcnt > 0u);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
