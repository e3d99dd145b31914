/*
 * Holds one zone's saved data: placement points and lengths in public fields, optional lengths and
 * fabrication-method amounts in enum-keyed dictionaries, and the pass points and radii along the
 * zone. Optional values are written through setter-only properties or Add methods and read back
 * through TryGet methods, which report whether the value was ever stored.
 * CreateGeometryDataForRoute passes the start point, end point, pass points and radii to a new
 * PropertyDataOnZone through InitGeometryInfo. Copy and Clone duplicate an instance, and the
 * duplicate gets its own dictionaries and radius list.
 */
using ValleLia.Math;

namespace ValleLia.Tools
{
	public class PropertySaveZoneData
	{

		/// <summary>
		/// Keys of valueContainer, with one key per optional length exposed through the setter-only
		/// properties and TryGet methods below.
		/// </summary>
		private enum ValueName
		{
			FakeLength,
			StartSectionDistanceLength,
			EndSectionDistanceLength,
			StartExtraLength,
			EndExtraLength
		}
		/// <summary>
		/// Keys of fablicateDBContainer, with one key per fabrication method that has an Add and a
		/// TryGet pair.
		/// </summary>
		private enum FablicateDbName
		{
			MethodWeld,
			MethodFlare,
			MethodGrooving,
			MethodExpansion,
			MethodClincher,
			MethodBend,
			MethodBurring
		}

		// 配置情報(期間データ)
		public ValleLia.Math.Point StartPoint;  // 入口座標
		public ValleLia.Math.Point EndPoint;  // 終点座標
		public double CenterLength;// 中心線の長さ
		public double RealLength;// 割増しを含む展開長
		public double RectDuctSurfaceAreaCenter;  // 角ダクト表面積
		public double RectDuctSurfaceAreaReal;  // 角ダクト表面積
		public double Radius;  // 半径
		public double StraightLength;  // 直線長計
		public double RightAngleLength;  // 直角直線長計
		public double ShortestLength;  // 最短長計
		public string ProcessingMethodS; // 始点加工方法
		public string ProcessingMethodE; // 終点加工方法
		public bool IsBend;//曲げ区間か(曲がっているか)
		/// <summary>
		/// Holds only the lengths that have been set, so a missing key means "never set" rather
		/// than zero.
		/// </summary>
		private System.Collections.Generic.Dictionary<ValueName, double> valueContainer;
		/// <summary>
		/// Each entry pairs an amount (Key) with a manual flag (Value). The flag decides whether
		/// later Add calls may change the amount.
		/// </summary>
		private System.Collections.Generic.Dictionary<FablicateDbName, System.Collections.Generic.KeyValuePair<double, bool>> fablicateDBContainer;

		private PointArray passPoints;
		private System.Collections.Generic.List<double> radiusArray;

		public PropertySaveZoneData()
		{
			valueContainer = new System.Collections.Generic.Dictionary<ValueName, double>();
			fablicateDBContainer = new System.Collections.Generic.Dictionary<FablicateDbName, System.Collections.Generic.KeyValuePair<double, bool>>();

			passPoints = new PointArray();
			radiusArray = new System.Collections.Generic.List<double>();
		}

		/// <summary>
		/// Setter-only: each assignment overwrites any stored value, while AddFakeLength adds to
		/// it; reading goes through TryGetFakeLength.
		/// </summary>
		public double FakeLength
		{
			set
			{
				SetValueContainer(ValueName.FakeLength,value);
			}
		}
		public double StartSectionDistanceLength
		{
			set
			{
				SetValueContainer(ValueName.StartSectionDistanceLength,value);
			}
		}
		public double EndSectionDistanceLength
		{
			set
			{
				SetValueContainer(ValueName.EndSectionDistanceLength,value);
			}
		}
		public double StartExtraLength
		{
			set
			{
				SetValueContainer(ValueName.StartExtraLength,value);
			}
		}
		public double EndExtraLength
		{
			set
			{
				SetValueContainer(ValueName.EndExtraLength,value);
			}
		}

		public int CountPassPoints => passPoints.Count;

		/// <summary>
		/// Inserts the key or replaces its value, so repeated calls keep one entry per name.
		/// </summary>
		private void SetValueContainer(ValueName name, double value)
		{
			if (this.valueContainer.ContainsKey(name))
			{
				this.valueContainer[name] = value;
			}
			else
			{
				this.valueContainer.Add(name,value);
			}
		}

		/// <summary>
		/// Accumulates onto the stored value, and an unset name starts from the given value.
		/// Example: set 10, then add 2.5, gives 12.5.
		/// </summary>
		private void AddValueContainer(ValueName name, double value)
		{
			if(this.valueContainer.TryGetValue(name,out var item))
			{
				this.SetValueContainer(name, item+value);
			}
			else
			{
				SetValueContainer(name, value);
			}
		}
		/// <summary>
		/// Overwrites unconditionally, ignoring any manual flag already stored; only the first Add
		/// for a name reaches here.
		/// </summary>
		private void SetFablicateDBContainer(FablicateDbName name, double value,bool isManual)
		{
			var item = new System.Collections.Generic.KeyValuePair<double, bool>(value, isManual);
			if (this.fablicateDBContainer.ContainsKey(name))
			{
				this.fablicateDBContainer[name] = item;
			}
			else
			{
				this.fablicateDBContainer.Add(name, item);
			}
		}

		/// <summary>
		/// The first call for a name stores the value and flag as given. After that, amounts are
		/// summed only while both the stored entry and the incoming call are non-manual.
		/// </summary>
		private void AddFablicateDBContainer(FablicateDbName name, double value, bool isManual)
		{
			if (this.fablicateDBContainer.TryGetValue(name, out var item))
			{
				// A manual entry is never changed again, and a manual call onto an existing entry
				// is dropped. Example: (2,false) then (3,false) gives (5,false); a following
				// (4,true) leaves (5,false). Starting with (1,true), a later (3,false) keeps
				// (1,true).
				if (item.Value == false && isManual == false)
				{
					var newitem = new System.Collections.Generic.KeyValuePair<double, bool>(item.Key + value, false);
					this.fablicateDBContainer[name] = newitem;
				}
			}
			else
			{
				SetFablicateDBContainer(name, value,isManual);
			}
		}

		/// <summary>
		/// On a miss the ref arguments are left as the caller passed them, and only the return
		/// value signals absence.
		/// </summary>
		private bool TryGetFablicateDBContainer(FablicateDbName name, ref double value, ref bool isManual)
		{
			bool ret;
			System.Collections.Generic.KeyValuePair<double, bool> item;
			ret = this.fablicateDBContainer.TryGetValue(name, out item);
			if (ret)
			{
				value = item.Key;
				isManual = item.Value;
			}
			return ret;
		}

		/// <summary>
		/// Unlike the fabrication getters, a miss here overwrites the ref argument with 0, because
		/// it is passed as the out argument of TryGetValue. The other length getters below behave
		/// the same way.
		/// </summary>
		public bool TryGetFakeLength(ref double value)
		{
			return this.valueContainer.TryGetValue(ValueName.FakeLength, out value);
		}

		public void AddFakeLength(double value)
		{
			AddValueContainer(ValueName.FakeLength,value);
		}

		public bool TryGetStartSectionDistanceLength(ref double value)
		{
			return this.valueContainer.TryGetValue(ValueName.StartSectionDistanceLength, out value);
		}
		public bool TryGetEndSectionDistanceLength(ref double value)
		{
			return this.valueContainer.TryGetValue(ValueName.EndSectionDistanceLength, out value);
		}
		public bool TryGetStartExtraLength(ref double value)
		{
			return this.valueContainer.TryGetValue(ValueName.StartExtraLength, out value);
		}
		public bool TryGetEndExtraLength(ref double value)
		{
			return this.valueContainer.TryGetValue(ValueName.EndExtraLength, out value);
		}
		/// <summary>
		/// Pass points and radii are kept in separate lists, and nothing here keeps their counts
		/// equal.
		/// </summary>
		public void AddPassPoint(ValleLia.Math.Point point)
		{
			passPoints.Add(point);
		}
		public void AddPassRadius(double radius)
		{
			radiusArray.Add(radius);
		}
		/// <summary>
		/// Each Method* pair maps onto the shared Add/TryGet fabrication helpers with its own key,
		/// so the manual-flag rules apply to all of them.
		/// </summary>
		public void AddMethodWeld(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodWeld, value, isManual);
		}
		public bool TryGetMethodWeld(ref double value,ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodWeld,ref value,ref isManual);
		}
		public void AddMethodFlare(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodFlare, value, isManual);
		}
		public bool TryGetMethodFlare(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodFlare, ref value, ref isManual);
		}
		public void AddMethodGrooving(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodGrooving, value, isManual);
		}
		public bool TryGetMethodGrooving(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodGrooving, ref value, ref isManual);
		}
		public void AddMethodExpansion(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodExpansion, value, isManual);
		}
		public bool TryGetMethodExpansion(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodExpansion, ref value, ref isManual);
		}
		public void AddMethodClincher(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodClincher, value, isManual);
		}
		public bool TryGetMethodClincher(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodClincher, ref value, ref isManual);
		}
		public void AddMethodBend(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodBend, value, isManual);
		}
		public bool TryGetMethodBend(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodBend, ref value, ref isManual);
		}
		public void AddMethodBurring(double value, bool isManual)
		{
			AddFablicateDBContainer(FablicateDbName.MethodBurring, value, isManual);
		}
		public bool TryGetMethodBurring(ref double value, ref bool isManual)
		{
			return TryGetFablicateDBContainer(FablicateDbName.MethodBurring, ref value, ref isManual);
		}
		//データを構築
		public PropertyDataOnZone CreateGeometryDataForRoute(ValleLia.Math.Point externalBasePoint, double radius, bool isPaper)
		{
			var outdata = new PropertyDataOnZone();
			// This local list shadows the radiusArray field, so radii stored through AddPassRadius
			// are ignored by this overload.
			var radiusArray = new System.Collections.Generic.List<double>();

			// Uses one copy of the given radius per pass point. Example: 3 pass points and radius
			// 100 give [100, 100, 100], and no pass points give an empty list.
			for (int i = 0; i < this.passPoints.Count; i++)
			{
				radiusArray.Add(radius);
			}


			// isPaper is forwarded unchanged, whereas the other overload always passes false.
			outdata.InitGeometryInfo(externalBasePoint, this.StartPoint, this.EndPoint, passPoints, radiusArray,isPaper);

			return outdata;
		}

		public PropertyDataOnZone CreateGeometryDataForRoute(ValleLia.Math.Point externalBasePoint)
		{
			var outdata = new PropertyDataOnZone();

			// Uses the radii gathered by AddPassRadius as they stand, so their count may differ
			// from CountPassPoints if callers added them unevenly.
			outdata.InitGeometryInfo(externalBasePoint, this.StartPoint, this.EndPoint, passPoints,this.radiusArray, false);
			return outdata;
		}

		/// <summary>
		/// Replaces every field of this instance with the values from data, so nothing from this
		/// instance's previous state survives.
		/// </summary>
		public void Copy(PropertySaveZoneData data)
		{
			this.StartPoint = data.StartPoint;
			this.EndPoint = data.EndPoint;

			this.CenterLength = data.CenterLength;
			this.RealLength = data.RealLength;

			this.RectDuctSurfaceAreaCenter = data.RectDuctSurfaceAreaCenter;
			this.RectDuctSurfaceAreaReal = data.RectDuctSurfaceAreaReal;

			this.Radius = data.Radius;
			this.StraightLength = data.StraightLength;
			this.RightAngleLength = data.RightAngleLength;
			this.ShortestLength = data.ShortestLength;

			this.ProcessingMethodS = data.ProcessingMethodS;
			this.ProcessingMethodE = data.ProcessingMethodE;

			this.IsBend = data.IsBend;


			// New dictionaries are built from the source's entries, so later Set/Add calls on
			// either instance do not affect the other.
			this.valueContainer = new System.Collections.Generic.Dictionary<PropertySaveZoneData.ValueName,double>(data.valueContainer);
			this.fablicateDBContainer = new System.Collections.Generic.Dictionary<PropertySaveZoneData.FablicateDbName, System.Collections.Generic.KeyValuePair<double, bool>>(data.fablicateDBContainer);

			// Pass points are copied through PointArray.Copy rather than by sharing the reference.
			this.passPoints.Copy(data.passPoints);

			// Clearing first keeps the source's radii from being appended after this instance's
			// old ones.
			this.radiusArray.Clear();
			this.radiusArray.AddRange(data.radiusArray);
		}

		/// <summary>
		/// Builds an empty instance and then fills it through Copy, so any field added to the class
		/// is cloned only if Copy also handles it.
		/// </summary>
		public PropertySaveZoneData Clone()
		{
			var obj = new PropertySaveZoneData();
			obj.Copy(this);
			return obj;
		}
	}
}
