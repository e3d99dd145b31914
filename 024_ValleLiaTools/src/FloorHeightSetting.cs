/*
 * Stores an ordered list of named floor levels and converts absolute heights to floor-relative
 * values and text ("name+offset"), and back again. The list index is the floor number, and the
 * searches assume levels ascend; AddFloor with sorting keeps that order, while plain AddFloor
 * leaves it to the caller. The current floor is the one at level near zero, and
 * TemporaryCurrentFloorName breaks ties. Persistence writes the keys key+"Count", key+i+".Name",
 * key+i+".Height" and key+"TemporaryCurrentFloorName"; the stream and file overloads use an empty
 * key. ExternalOffset is added to heights by several conversions but is never saved, copied or
 * compared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	[Serializable]
	public class FloorHeightSetting : IEnumerable
	{
		/// <summary>
		/// Index order is floor order; every index-based accessor range-checks against this list.
		/// </summary>
		private List<FloorHeightSetting.FloorData> floorDatas;

		/// <summary>
		/// Chooses among several floors at level zero; it is copied, compared and persisted with
		/// the floors.
		/// </summary>
		public string TemporaryCurrentFloorName;

		/// <summary>
		/// Not part of serialization, Save/Write, Copy or IsEqual, so it must be set again after
		/// loading or cloning.
		/// </summary>
		[NonSerialized]
		public double ExternalOffset;

		/// <summary>
		/// Static, so it is shared by every instance; it picks the boundary rule used by the
		/// overloads that take no lookup flag.
		/// </summary>
		public static bool LookUp;

		public int FloorCount
		{
			get
			{
				List<FloorHeightSetting.FloorData> list = this.floorDatas;
				int result;
				if (list == null)
				{
					result = 0;
				}
				else
				{
					int count = list.Count;
					GC.KeepAlive(this);
					result = count;
				}
				return result;
			}
		}

		/// <summary>階の名前への添え字（FloorName[no]、get_FloorName / set_FloorName と同じ）</summary>
		public sealed class FloorNames
		{
			private readonly FloorHeightSetting owner;
			internal FloorNames(FloorHeightSetting owner) { this.owner = owner; }
			public string this[int no] { get { return owner.get_FloorName(no); } set { owner.set_FloorName(no, value); } }
		}

		/// <summary>
		/// Returns a new wrapper on each access; it holds only the owner, so reads and writes go
		/// through the range-checked get_FloorName and set_FloorName.
		/// </summary>
		public FloorNames FloorName { get { return new FloorNames(this); } }

		/// <summary>
		/// Out-of-range numbers, including negatives, give an empty string instead of throwing.
		/// </summary>
		public string get_FloorName(int no)
		{
			string result;
			if (0 <= no && this.floorDatas.Count > no)
			{
				result = this.floorDatas[no].Name;
			}
			else
			{
				result = "";
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Writes to an out-of-range number are ignored without error.
		/// </summary>
		public void set_FloorName(int no, string value)
		{
			if (0 <= no && this.floorDatas.Count > no)
			{
				this.floorDatas[no].Name = value;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Exposed to other .NET languages under the name FloorHeight. Out-of-range reads return
		/// 0.0, which cannot be told apart from a real floor at level 0, and out-of-range writes
		/// are ignored.
		/// </summary>
		[IndexerName("FloorHeight")]
		public double this[int no]
		{
			get
			{
				double result;
				if (0 <= no && this.floorDatas.Count > no)
				{
					result = this.floorDatas[no].Height;
				}
				else
				{
					result = 0.0;
				}
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (0 <= no && this.floorDatas.Count > no)
				{
					this.floorDatas[no].Height = value;
				}
				GC.KeepAlive(this);
			}
		}

		public string CurrentFloorName
		{
			get
			{
				return this.get_FloorName(this.CurrentFloorNo);
			}
		}

		/// <summary>
		/// The first floor whose level is near zero is the default; a later near-zero floor
		/// replaces it only when its name equals TemporaryCurrentFloorName. Example: with
		/// [B1:-3000, 1F:0, M:0] and the name "M", the result is 2; with no name it is 1. With no
		/// near-zero floor, or an empty list, the result is 0.
		/// </summary>
		public int CurrentFloorNo
		{
			get
			{
				int floorNo = -1;
				int i = 0;
				if (0 < this.floorDatas.Count)
				{
					do
					{
						if (Calc.IsNearZero(this.floorDatas[i].Height))
						{
							if (floorNo < 0)
							{
								floorNo = i;
							}
							else
							{
								string temporaryCurrentFloorName = this.TemporaryCurrentFloorName;
								int chosen;
								if (this.floorDatas[i].Name == temporaryCurrentFloorName)
								{
									chosen = i;
								}
								else
								{
									chosen = floorNo;
								}
								floorNo = chosen;
							}
						}
						i++;
					}
					while (i < this.floorDatas.Count);
				}
				GC.KeepAlive(this);
				int result;
				if (floorNo >= 0)
				{
					result = floorNo;
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// True only when some floor is near zero, which tells a real current floor apart from
		/// CurrentFloorNo's fallback of 0.
		/// </summary>
		public bool EnableCurrentFloor
		{
			get
			{
				bool result;
				int i = 0;
				if (0 < this.floorDatas.Count)
				{
					while (!Calc.IsNearZero(this.floorDatas[i].Height))
					{
						i++;
						if (i >= this.floorDatas.Count)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					result = true;
				}
				else
				{
					GC.KeepAlive(this);
					result = false;
				}
				return result;
			}
		}

		public FloorHeightSetting()
		{
			this.floorDatas = new List<FloorHeightSetting.FloorData>();
		}

		public FloorHeightSetting Clone()
		{
			FloorHeightSetting result = new FloorHeightSetting();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// Makes new FloorData objects, so later edits to either instance do not leak into the
		/// other.
		/// </summary>
		public void Copy(FloorHeightSetting source)
		{
			this.floorDatas.Clear();
			foreach (FloorHeightSetting.FloorData floorData in source.floorDatas)
			{
				FloorHeightSetting.FloorData floorData2 = new FloorHeightSetting.FloorData();
				floorData2.Name = floorData.Name;
				floorData2.Height = floorData.Height;
				this.floorDatas.Add(floorData2);
			}
			this.TemporaryCurrentFloorName = source.TemporaryCurrentFloorName;
		}

		/// <summary>
		/// Order-sensitive and exact: heights are compared with != and no tolerance.
		/// </summary>
		public bool IsEqual(FloorHeightSetting source)
		{
			int count = source.floorDatas.Count;
			bool result;
			if (this.floorDatas.Count != count)
			{
				GC.KeepAlive(this);
				result = false;
			}
			else if (this.TemporaryCurrentFloorName != source.TemporaryCurrentFloorName)
			{
				GC.KeepAlive(this);
				result = false;
			}
			else
			{
				int i = 0;
				if (0 < this.floorDatas.Count)
				{
					do
					{
						FloorHeightSetting.FloorData floorData = this.floorDatas[i];
						FloorHeightSetting.FloorData floorData2 = source.floorDatas[i];
						if (floorData.Name != floorData2.Name)
						{
							return false;
						}
						if (floorData.Height != floorData2.Height)
						{
							return false;
						}
						i++;
					}
					while (i < this.floorDatas.Count);
				}
				GC.KeepAlive(this);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// A negative number's ToString supplies its own minus sign, so only the non-negative case
		/// needs "+". Example: with floor 2F at 3000 and height 3500, the text is "2F+500".
		/// </summary>
		public int GetReviceHeight(double height, ref string floorNameAndHeight)
		{
			string text = null;
			double relativeHeight = 0.0;
			int reviceHeight = this.GetReviceHeight(FloorHeightSetting.LookUp, height, ref text, ref relativeHeight);
			if (relativeHeight < 0.0)
			{
				floorNameAndHeight = text + relativeHeight;
			}
			else
			{
				floorNameAndHeight = text + "+" + relativeHeight;
			}
			GC.KeepAlive(this);
			return reviceHeight;
		}

		/// <summary>
		/// With lookup true, the result is the last floor whose level is at or below height, and
		/// heights below the first floor map to floor 0 with a negative offset. With lookup false,
		/// it is the first floor whose level is at or above height, and heights above the top map
		/// to the last floor. Example with [1F:0, 2F:3000] and height 1500: true gives 1F and
		/// +1500, false gives 2F and -1500.
		/// </summary>
		public int GetReviceHeight(bool lookup, double height, ref string floorName, ref double reviceHeight)
		{
			floorName = "";
			// This value survives only when there are no floors (the result is then -1); otherwise
			// it is replaced by height minus the floor level, without ExternalOffset.
			reviceHeight = this.ExternalOffset + height;
			int floorCount = this.FloorCount;
			int result;
			if (floorCount <= 0)
			{
				result = -1;
			}
			else
			{
				int floorIndex;
				if (lookup)
				{
					floorIndex = 0;
					for (int i = 0; i < floorCount; i++)
					{
						if (height < this[i])
						{
							break;
						}
						floorIndex = i;
					}
					floorName = this.get_FloorName(floorIndex);
					reviceHeight = height - this[floorIndex];
					result = floorIndex;
				}
				else
				{
					int j = 0;
					floorIndex = 0;
					while (j < floorCount)
					{
						floorIndex = j;
						if (height <= this[j])
						{
							break;
						}
						j++;
					}
					floorName = this.get_FloorName(floorIndex);
					reviceHeight = height - this[floorIndex];
					result = floorIndex;
				}
			}
			return result;
		}

		public int GetReviceHeight(double height, ref string floorName, ref double reviceHeight)
		{
			return this.GetReviceHeight(FloorHeightSetting.LookUp, height, ref floorName, ref reviceHeight);
		}

		/// <summary>
		/// An unknown floor name subtracts nothing, which leaves ExternalOffset + height.
		/// </summary>
		public double GetReviceHeightFromFloor(double height, string floorName)
		{
			double revised = this.ExternalOffset + height;
			double floorLevel = 0.0;
			if (this.GetFloorLevel(floorName, ref floorLevel) >= 0)
			{
				revised -= floorLevel;
			}
			return revised;
		}

		/// <summary>
		/// The name prefix is written even when baseFloor is unknown and nothing was subtracted.
		/// Example: baseFloor 2F at 3000 with height 2500 gives "2F-500".
		/// </summary>
		public string GetHeightString(double height, string baseFloor)
		{
			double revised = this.ExternalOffset + height;
			double floorLevel = 0.0;
			if (this.GetFloorLevel(baseFloor, ref floorLevel) >= 0)
			{
				revised -= floorLevel;
			}
			string result;
			if (revised < 0.0)
			{
				result = baseFloor + revised;
			}
			else
			{
				result = baseFloor + "+" + revised;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns the stored instance and not a copy; changing its Height does not re-sort the
		/// list.
		/// </summary>
		public FloorHeightSetting.FloorData GetFloorData(string floorName)
		{
			for (int i = 0; i < this.FloorCount; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					FloorHeightSetting.FloorData result = this.floorDatas[i];
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Adds the relative height to the floor level without subtracting ExternalOffset; for an
		/// unknown floor the relative value comes back unchanged.
		/// </summary>
		public double GetHeight(string floorName, double reviceHeight)
		{
			double level = 0.0;
			if (this.GetFloorLevel(floorName, ref level) < 0)
			{
				level = 0.0;
			}
			level += reviceHeight;
			return level;
		}

		/// <summary>
		/// Splits at the first '+', or at the first '-' when there is no '+'. Example: "2F+500"
		/// with 2F at 3000 gives 3500, and "-500" has an empty name, so it gives -500 with no floor
		/// lookup. An unknown floor name returns only the offset part.
		/// </summary>
		public double GetHeight(string floorNameAndHeight)
		{
			string text = "";
			bool isNegative = false;
			int signIndex = floorNameAndHeight.IndexOf('+');
			if (signIndex == -1)
			{
				signIndex = floorNameAndHeight.IndexOf('-');
				if (signIndex >= 0)
				{
					isNegative = true;
				}
			}
			double value;
			if (signIndex >= 0)
			{
				text = floorNameAndHeight.Substring(0, signIndex);
				value = StringConvert.ToDouble(floorNameAndHeight.Substring(signIndex + 1));
				if (isNegative)
				{
					value *= -1.0;
				}
			}
			else
			{
				value = StringConvert.ToDouble(floorNameAndHeight);
			}
			if (!string.IsNullOrEmpty(text))
			{
				double floorLevel = 0.0;
				if (this.GetFloorLevel(text, ref floorLevel) >= 0)
				{
					value = floorLevel + value;
				}
			}
			return value;
		}

		/// <summary>
		/// Returns the first matching index; height is left untouched when the result is -1.
		/// </summary>
		public int GetFloorLevel(string floorName, ref double height)
		{
			int floorCount = this.FloorCount;
			for (int i = 0; i < floorCount; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					height = this[i];
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Gives the floor at or below height, the first floor for heights below all floors, and ""
		/// for an empty list. Example with [1F:0, 2F:3000]: 2999 gives 1F, 3000 gives 2F, and -10
		/// gives 1F.
		/// </summary>
		public string GetNearFloorName(double height)
		{
			int floorCount = this.FloorCount;
			for (int i = 0; i < floorCount; i++)
			{
				if (this[i] > height)
				{
					if (i > 0)
					{
						return this.get_FloorName(i - 1);
					}
					return this.get_FloorName(0);
				}
			}
			if (floorCount > 0)
			{
				return this.get_FloorName(floorCount - 1);
			}
			return "";
		}

		public bool Contains(string floorName)
		{
			for (int i = 0; i < this.FloorCount; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Reverses list order, so with ascending levels the top floor comes first.
		/// </summary>
		public string[] GetNamesArray()
		{
			string[] array = new string[this.FloorCount];
			for (int i = 0; i < this.FloorCount; i++)
			{
				string text = this.get_FloorName(this.FloorCount - i - 1);
				array[i] = text;
			}
			return array;
		}

		public void ClearFloor()
		{
			this.floorDatas.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The sorted insert places the new floor before the first existing floor with an equal or
		/// higher level; duplicate names are not checked.
		/// </summary>
		public void AddFloor(string floorName, double floorLevel, bool isSort)
		{
			FloorHeightSetting.FloorData floorData = new FloorHeightSetting.FloorData();
			floorData.Name = floorName;
			floorData.Height = floorLevel;
			if (isSort)
			{
				this.SortFloorHeight(floorData);
			}
			else
			{
				this.floorDatas.Add(floorData);
			}
			GC.KeepAlive(this);
		}

		public void AddFloor(string floorName, double floorLevel)
		{
			this.AddFloor(floorName, floorLevel, false);
		}

		/// <summary>
		/// Does nothing and returns false if a near-zero floor already exists. Otherwise it adds a
		/// level-0 floor named "Z=0", or "Z=0(2)" up to "Z=0(99)" if that name is taken. It returns
		/// false once all of those names are in use.
		/// </summary>
		public bool AddDefaultCurrentFloor()
		{
			bool result;
			if (this.EnableCurrentFloor)
			{
				result = false;
			}
			else
			{
				int i = 1;
				while (i < 100)
				{
					string text = "Z=0";
					if (i > 1)
					{
						text = text + "(" + i.ToString() + ")";
					}
					if (!this.Contains(text))
					{
						this.AddFloor(text, 0.0, true);
						return true;
					}
					i++;
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Story height is the next floor's level minus this floor's level; the loop stops one
		/// short, so the top floor and unknown names return false and leave height unchanged.
		/// </summary>
		public bool GetFloorHeight(string floorName, ref double height)
		{
			int floorCount = this.FloorCount;
			for (int i = 0; i < floorCount - 1; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					height = this[i + 1] - this[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A missing name returns 0, which is the same as the first floor; use Find when a miss
		/// must be detected.
		/// </summary>
		public int GetOrderIndex(string floorName)
		{
			int floorCount = this.FloorCount;
			int result = 0;
			for (int i = 0; i < floorCount; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					result = i;
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Inserts relative to the existing order, so the result is sorted only if the list already
		/// was.
		/// </summary>
		public void SortFloorHeight(FloorHeightSetting.FloorData data)
		{
			for (int i = 0; i < this.floorDatas.Count; i++)
			{
				if (data.Height <= this.floorDatas[i].Height)
				{
					this.floorDatas.Insert(i, data);
					GC.KeepAlive(this);
					return;
				}
			}
			this.floorDatas.Add(data);
			GC.KeepAlive(this);
		}

		public int Find(string floorName)
		{
			int floorCount = this.FloorCount;
			for (int i = 0; i < floorCount; i++)
			{
				if (this.get_FloorName(i) == floorName)
				{
					GC.KeepAlive(this);
					return i;
				}
			}
			GC.KeepAlive(this);
			return -1;
		}

		/// <summary>
		/// Scans upward for the first floor clearly above height; levels within Calc.IsNearValue
		/// tolerance of height are skipped. Returns -1 if there is none.
		/// </summary>
		public int GetNextIndex(double height)
		{
			int floorCount = this.FloorCount;
			int i;
			for (i = 0; i < floorCount; i++)
			{
				if (this[i] > height && !Calc.IsNearValue(this[i], height))
				{
					GC.KeepAlive(this);
					return i;
				}
			}
			GC.KeepAlive(this);
			return -1;
		}

		/// <summary>
		/// Mirror of GetNextIndex, scanning from the top for the first floor clearly below height.
		/// </summary>
		public int GetPrevIndex(double height)
		{
			for (int i = this.FloorCount - 1; i >= 0; i--)
			{
				if (this[i] < height && !Calc.IsNearValue(this[i], height))
				{
					GC.KeepAlive(this);
					return i;
				}
			}
			GC.KeepAlive(this);
			return -1;
		}

		/// <summary>
		/// Returns the level of the first floor at or above height, counting near-equal levels;
		/// returns height itself when no floor qualifies.
		/// </summary>
		public double GetCeilingSpaceHeight(double height)
		{
			int floorCount = this.FloorCount;
			for (int i = 0; i < floorCount; i++)
			{
				if (this[i] > height || Calc.IsNearValue(this[i], height))
				{
					return this[i];
				}
			}
			return height;
		}

		/// <summary>
		/// Names that are not found fall back to CurrentFloorNo. Example with [B1, 1F, 2F]: base 1F
		/// and floor 2F give 1.
		/// </summary>
		public int GetOffset(string baseFloorName, string floorName)
		{
			int baseIndex = this.Find(baseFloorName);
			if (baseIndex < 0)
			{
				baseIndex = this.CurrentFloorNo;
			}
			int floorIndex = this.Find(floorName);
			if (floorIndex < 0)
			{
				floorIndex = this.CurrentFloorNo;
			}
			return floorIndex - baseIndex;
		}

		/// <summary>
		/// The index is clamped into range. Example: base 1F (index 1) with offset 5 in three
		/// floors clamps to 2. With no floors, the clamp ends at -1 and get_FloorName returns "".
		/// </summary>
		public string GetFloorName(string baseFloorName, int offset)
		{
			int index = this.Find(baseFloorName);
			if (index < 0)
			{
				index = this.CurrentFloorNo;
			}
			index += offset;
			if (index < 0)
			{
				index = 0;
			}
			if (index >= this.FloorCount)
			{
				index = this.FloorCount - 1;
			}
			return this.get_FloorName(index);
		}

		/// <summary>
		/// A negative result from GetReviceHeight means there are no floors; the raw Z is then
		/// shown rounded, without ExternalOffset.
		/// </summary>
		public string GetZPositionText(Point point)
		{
			double relativeHeight = 0.0;
			string text = null;
			text = null;
			double z = point.Z;
			double reviceHeight = z;
			string result2;
			if (this.GetReviceHeight(FloorHeightSetting.LookUp, reviceHeight, ref text, ref relativeHeight) < 0)
			{
				double roundedZ = Calc.Round(z, 0);
				result2 = roundedZ.ToString();
			}
			else
			{
				// Rounding happens before the sign test, so a small negative offset that rounds to
				// zero is shown with "+".
				relativeHeight = Calc.Round(relativeHeight, 0);
				// The name is empty only when the matching floor was stored with an empty name.
				if (!string.IsNullOrEmpty(text))
				{
					if (relativeHeight < 0.0)
					{
						double value = relativeHeight;
						result2 = text + value.ToString();
					}
					else
					{
						double value = relativeHeight;
						result2 = text + "+" + value.ToString();
					}
				}
				else
				{
					double value = relativeHeight;
					result2 = value.ToString();
				}
			}
			GC.KeepAlive(this);
			return result2;
		}

		/// <summary>
		/// ExternalOffset and the floor subtraction apply only when a floor name is given; an empty
		/// name formats z unchanged.
		/// </summary>
		public string GetHeightText(string floorName, double z)
		{
			if (!string.IsNullOrEmpty(floorName))
			{
				double revised = this.ExternalOffset + z;
				double floorLevel = 0.0;
				if (this.GetFloorLevel(floorName, ref floorLevel) >= 0)
				{
					revised -= floorLevel;
				}
				z = revised;
			}
			string result = StringConvert.ToStringFromHeight(floorName, z);
			GC.KeepAlive(this);
			return result;
		}

		public List<FloorHeightSetting.FloorData> GetReverseList()
		{
			List<FloorHeightSetting.FloorData> list = new List<FloorHeightSetting.FloorData>();
			IEnumerator enumerator = this.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					FloorHeightSetting.FloorData item = (FloorHeightSetting.FloorData)enumerator.Current;
					// Inserting at the front reverses the order; the items are the stored
					// instances, not copies.
					list.Insert(0, item);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		public List<FloorHeightSetting.FloorData> GetList()
		{
			List<FloorHeightSetting.FloorData> list = new List<FloorHeightSetting.FloorData>();
			IEnumerator enumerator = this.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					FloorHeightSetting.FloorData item = (FloorHeightSetting.FloorData)enumerator.Current;
					list.Add(item);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Walks down from the top floor, adding names up to and including the first floor at
		/// exactly 0.0, then walks up from the bottom, adding names below that floor. Example with
		/// [B1:-3000, 1F:0, 2F:3000]: the result is [2F, 1F, B1]. With no floor at exactly 0.0,
		/// every name is added twice.
		/// </summary>
		public List<string> GetMoveFloorToEntitiesList()
		{
			List<string> list = new List<string>();
			List<FloorHeightSetting.FloorData> floors = this.GetList();
			List<FloorHeightSetting.FloorData> reverseList = this.GetReverseList();
			for (int i = 0; i < reverseList.Count; i++)
			{
				list.Add(reverseList[i].Name);
				if (reverseList[i].Height == 0.0)
				{
					break;
				}
			}
			for (int j = 0; j < floors.Count; j++)
			{
				if (floors[j].Height == 0.0)
				{
					break;
				}
				list.Add(floors[j].Name);
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Midpoints between adjacent floors, with the top pair first, giving one fewer value than
		/// there are floors. Example: levels [0, 3000, 6000] give [4500, 1500].
		/// </summary>
		public List<double> GetBeamSortHeights()
		{
			List<double> list = new List<double>();
			for (int i = this.floorDatas.Count - 1; i > 0; i--)
			{
				int lowerIndex = i - 1;
				double height = this.floorDatas[lowerIndex].Height;
				double height2 = this.floorDatas[i].Height;
				list.Add((height2 + height) * 0.5);
			}
			GC.KeepAlive(this);
			return list;
		}

		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator enumerator = this.floorDatas.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		/// <summary>
		/// Clears the floors, then rebuilds them in stored order from the keys described above; it
		/// always reports true.
		/// </summary>
		public bool Load(SettingsProvider reader, string key)
		{
			string text = null;
			string currentFloorName = null;
			this.floorDatas.Clear();
			int count = 0;
			reader.GetValue(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				string prefix = key + i + ".";
				FloorHeightSetting.FloorData floorData = new FloorHeightSetting.FloorData();
				text = "";
				reader.GetValue(prefix + "Name", ref text);
				floorData.Name = text;
				double height = 0.0;
				reader.GetValue(prefix + "Height", ref height);
				floorData.Height = height;
				this.floorDatas.Add(floorData);
			}
			currentFloorName = null;
			reader.GetValue(key + "TemporaryCurrentFloorName", ref currentFloorName);
			this.TemporaryCurrentFloorName = currentFloorName;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Any exception is caught and reported as false.
		/// </summary>
		public bool Load(string filename)
		{
			bool result = false;
			try
			{
				FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
				this.Read(fileStream);
				fileStream.Close();
				result = true;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return result;
		}

		public bool Save(SettingsProvider writer, string key)
		{
			int count = this.floorDatas.Count;
			writer.SetValue<int>(key + "Count", count);
			for (int i = 0; i < this.floorDatas.Count; i++)
			{
				string text = key + i + ".";
				FloorHeightSetting.FloorData floorData = this.floorDatas[i];
				string name = floorData.Name;
				writer.SetValue(text + "Name", name);
				double height = floorData.Height;
				writer.SetValue<double>(text + "Height", height);
			}
			string temporaryCurrentFloorName = this.TemporaryCurrentFloorName;
			writer.SetValue(key + "TemporaryCurrentFloorName", temporaryCurrentFloorName);
			GC.KeepAlive(this);
			return true;
		}

		public bool Save(string filename)
		{
			bool result = false;
			try
			{
				// FileMode.Create overwrites an existing file.
				FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
				this.Write(fileStream);
				fileStream.Close();
				result = true;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Uses the same key layout as Load, but reads straight into the new FloorData fields
		/// through ref.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			this.floorDatas.Clear();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			for (int i = 0; i < count; i++)
			{
				string text = key + i + ".";
				FloorHeightSetting.FloorData floorData = new FloorHeightSetting.FloorData();
				reader.ReadString(text + "Name", ref floorData.Name);
				reader.ReadDouble(text + "Height", ref floorData.Height);
				this.floorDatas.Add(floorData);
			}
			reader.ReadString(key + "TemporaryCurrentFloorName", ref this.TemporaryCurrentFloorName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The empty key makes the stream keys plain "Count", "0.Name" and so on.
		/// </summary>
		public bool Read(Stream stream)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.Read(stream);
			return this.Load(settingsProvider, "");
		}

		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteInt32(key + "Count", this.floorDatas.Count);
			for (int i = 0; i < this.floorDatas.Count; i++)
			{
				string text = key + i + ".";
				FloorHeightSetting.FloorData floorData = this.floorDatas[i];
				writer.WriteString(text + "Name", floorData.Name);
				writer.WriteDouble(text + "Height", floorData.Height);
			}
			writer.WriteString(key + "TemporaryCurrentFloorName", this.TemporaryCurrentFloorName);
			GC.KeepAlive(this);
		}

		public bool Write(Stream stream)
		{
			// Fills a fresh provider first, then writes it to the stream; the return value comes
			// from Save and does not reflect the stream write.
			SettingsProvider settingsProvider = new SettingsProvider();
			bool result = this.Save(settingsProvider, "");
			settingsProvider.Write(stream);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Name and level of one floor; ToString returns the name, so string conversion shows the
		/// floor name.
		/// </summary>
		[Serializable]
		public class FloorData
		{
			public string Name;

			public double Height;

			public FloorData()
			{
			}

			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}
