/*
 * Holds the settings for automatic shaft route creation: a list of shaft items, a list of flow
 * items, a table of diagonal-line display heights keyed by floor name, and one depth value
 * measured from the top floor. Every shaft and flow item is constructed with this setting passed
 * in, whether it comes from AddShaftItem, AddFlowItem, Read or Copy. Read and Write use the same
 * key layout in the same order. Copy builds new items rather than reusing the source's objects,
 * and Clone is Copy into a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Tools
{
	/// <summary>
	/// ルート作成を行うためのパラメータリストを保持します。
	/// </summary>
	public class AutomaticShaftRouteCreateSetting
	{
		/// <summary>
		/// Items stay in insertion order, and Equals compares them position by position, so
		/// reordering the list makes two settings unequal.
		/// </summary>
		List<AutomaticShaftRouteCreateShaftItem> shaftItemList;
		List<AutomaticShaftRouteCreateFlowItem> flowItemList;
		/// <summary>
		/// Maps a floor name to its display height. Keys are exact, case-sensitive strings, so each
		/// floor name appears at most once.
		/// </summary>
		Dictionary<string, double> horizonDrawHeightOfFloorNames;

		/// <summary>
		/// Public field that Read, Write, Copy and Equals use directly; it starts at 0.
		/// </summary>
		public double DepthOfToppestFloor;

		public AutomaticShaftRouteCreateSetting()
		{
			shaftItemList = new List<AutomaticShaftRouteCreateShaftItem>();
			flowItemList = new List<AutomaticShaftRouteCreateFlowItem>();
			horizonDrawHeightOfFloorNames = new Dictionary<string, double>();
		}

		/// <summary>
		/// ShaftParameter のリストを取得します
		/// </summary>
		public List<AutomaticShaftRouteCreateShaftItem> ShaftItemList
		{
			get
			{
				return shaftItemList;
			}
		}

		/// <summary>
		/// FlowOfRouteCreateParameter のリストを取得します
		/// </summary>
		public List<AutomaticShaftRouteCreateFlowItem> FlowItemList
		{
			get
			{
				return flowItemList;
			}
		}

		/// <summary>
		/// シャフトの個数を取得します。
		/// </summary>
		public int ShaftCount
		{
			get
			{
				return shaftItemList.Count;
			}
		}


		/// <summary>
		/// 斜線表示高を取得します。
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("HorizonDrawHeight")]
		public double this[string floorName]
		{
			get
			{
				double retHeight;
				// A floor with no entry gives 0, so here an unset floor and a floor set to 0 look
				// the same; TryGetHorizonDrawHeight tells them apart.
				if (horizonDrawHeightOfFloorNames.TryGetValue(floorName, out retHeight))
				{
					return retHeight;
				}
				else
				{
					return 0;
				}

			}
		}

		/// <summary>
		/// 斜線の集合を取得します。
		/// </summary>
		public Dictionary<string, double> HorizonDrawHeightOfFloorNames
		{
			get
			{
				// Returns the live dictionary, so a caller that edits it changes this setting
				// directly.
				return horizonDrawHeightOfFloorNames;
			}
		}

        /// <summary>
        /// シャフトを追加します。
        /// 生成された　ParameterForShaftCreateは インスタンスは listに格納されます。
        /// </summary>
        /// <param name="name">シャフト名称</param>
        /// <returns></returns>
        public AutomaticShaftRouteCreateShaftItem AddShaftItem(string name)
        {
            // The new item is given this setting, stored and then returned, so the caller
            // configures it in place after it has joined the list. Names are not checked, so the
            // same name can be added twice.
            AutomaticShaftRouteCreateShaftItem item = new AutomaticShaftRouteCreateShaftItem(this);
            item.SetName(name);
            shaftItemList.Add(item);

            return item;

        }

        /// <summary>
        /// フローを追加します。
        /// </summary>
        /// <param name="name">フロー名称の</param>
        /// <returns></returns>
        public AutomaticShaftRouteCreateFlowItem AddFlowItem(string name)
        {
            // No duplicate check is made, and the item is already in the list when it is returned.
            AutomaticShaftRouteCreateFlowItem item = new AutomaticShaftRouteCreateFlowItem(this);
            item.FlowAttribute.Name = name;
            flowItemList.Add(item);

            return item;
        }

        /// <summary>
        /// 斜線表示高を追加設定 もしくは 更新します。
        /// </summary>
        /// <param name="floorName">階名</param>
        /// <param name="heightValue">スラブ天端からの斜線表示高</param>
        public void SetHorizonDrawHeight(string floorName, double heightValue)
        {
            // Indexer assignment adds a new floor or overwrites the height of an existing one.
            horizonDrawHeightOfFloorNames[floorName] = heightValue;
        }

        /// <summary>
        /// Keeps only floors whose names appear exactly in existFloorNames; an empty collection
        /// removes every height.
        /// </summary>
        public void ClearNotExistFloorDrawHeight(StringCollection existFloorNames)
        {
            // Names are gathered in one pass and removed in a second, so the dictionary is not
            // changed while its Keys are being enumerated.
            StringCollection removeFloorNames = new StringCollection();
            foreach (string floorName in horizonDrawHeightOfFloorNames.Keys)
            {
                if (!existFloorNames.Contains(floorName))
                {
                    removeFloorNames.Add(floorName);
                }

            }
            foreach (string removeFloorName in removeFloorNames)
            {
                horizonDrawHeightOfFloorNames.Remove(removeFloorName);
            }
        }

        /// <summary>
        /// 斜線表示高を取得を試み、取得できたら true が　返ります。
        /// </summary>
        /// <param name="floorName">検索する階名</param>
        /// <param name="heightValue">返り値</param>
        /// <returns>成功したら true</returns>
        public bool TryGetHorizonDrawHeight(string floorName, ref double heightValue)
        {
            // TryGetValue always assigns its out argument, so heightValue becomes 0 when the floor
            // is missing, even though the method then returns false.
            if (!horizonDrawHeightOfFloorNames.TryGetValue(floorName, out heightValue))
                return false;
            return true;

        }//TryGetHorizonDrawHeight

        /// <summary>
        /// フローを取得を試み、取得できたら true が　返ります。
        /// </summary>
        /// <param name="flowName">検索するフロー名</param>
        /// <param name="retFlowItem">返り値</param>
        /// <returns>成功したら true</returns>
        public bool TryGetFlowItem(string flowName, ref AutomaticShaftRouteCreateFlowItem retFlowItem)
        {
            // Linear search in list order: the first flow whose Name equals flowName is returned,
            // and retFlowItem is left untouched when none matches.
            foreach (AutomaticShaftRouteCreateFlowItem flow in flowItemList)
            {
                if (flow.Name == flowName)
                {
                    retFlowItem = flow;
                    return true;
                }

            }
            return false;

        }//TryGetFlowItem
		/// <summary>
		/// Replaces all contents. The keys are key + "ShaftItemCount" followed by a prefix key +
		/// "ShaftItem.{i}." for each item, the same pattern for flows and floor heights, and
		/// finally key + "DepthOfToppestFloor". With key "Route." and two shafts, the items are
		/// read from "Route.ShaftItem.0." and "Route.ShaftItem.1.".
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			//----------------------------------------------------------------------
			//【0    】シャフトの設定データを　読み込みます。
			//----------------------------------------------------------------------
			shaftItemList.Clear();

			// The count starts at 0, so if the reader leaves it unchanged the loop does not run
			// and the list stays empty.
			int shaftCount = 0;
			reader.ReadInt32(key + "ShaftItemCount", ref shaftCount);
			for (int shaftIndex = 0; shaftIndex < shaftCount; ++shaftIndex)
			{
				String itemKey = key + "ShaftItem." + shaftIndex + ".";
				// Each item is constructed with this setting before it reads its own fields under
				// its prefix.
				AutomaticShaftRouteCreateShaftItem item1 = new AutomaticShaftRouteCreateShaftItem(this);
				item1.Read(reader, itemKey);
				shaftItemList.Add(item1);
			}

			//----------------------------------------------------------------------
			//【1      】フローパターンの設定データを　読み込みます。
			//----------------------------------------------------------------------

			flowItemList.Clear();
			int flowCount = 0;
			reader.ReadInt32(key + "FlowItemCount", ref flowCount);
			for (int flowIndex = 0; flowIndex < flowCount; ++flowIndex)
			{
				String itemKey = key + "FlowItem." + flowIndex + ".";

				AutomaticShaftRouteCreateFlowItem item1 = new AutomaticShaftRouteCreateFlowItem(this);
				item1.Read(reader, itemKey);
				flowItemList.Add(item1);
			}

			//----------------------------------------------------------------------
			//【1      】階毎の斜線表示高さを　読み込みます。
			//----------------------------------------------------------------------
			horizonDrawHeightOfFloorNames.Clear();
            string floorKey = null;
			double height = 0.0;
			int floorHorizonDrawHeightCount = 0;
			reader.ReadInt32(key + "HorizonDrawHeightCount", ref floorHorizonDrawHeightCount);
			for (int index = 0; index < floorHorizonDrawHeightCount; ++index)
			{
				String itemKey = key + "HorizonDrawHeight." + index + ".";
				// Reset on each pass so one floor's name is not carried into the next; a null key
				// would make the dictionary indexer throw.
				floorKey = null;
				reader.ReadString(itemKey + "FloorNameKey", ref floorKey);
				reader.ReadDouble(itemKey + "HeightValue", ref height);
				// Because this uses indexer assignment, a repeated floor name keeps the last
				// height read.
				horizonDrawHeightOfFloorNames[floorKey] = height;
			}

			//----------------------------------------------------------------------
			//【1      】最上階天井面からの距離を読み込みます。
			//----------------------------------------------------------------------
			reader.ReadDouble(key + "DepthOfToppestFloor", ref DepthOfToppestFloor);
		}//Read

		/// <summary>
		/// Writes in the order and key layout that Read expects. Each count is written before its
		/// items so that Read knows how many prefixes to visit.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			//----------------------------------------------------------------------
			//【0    】シャフトの設定データを　書き込みます。
			//----------------------------------------------------------------------
			writer.WriteInt32(key + "ShaftItemCount", shaftItemList.Count);
			int index = 0;
			foreach (AutomaticShaftRouteCreateShaftItem shaftItem in shaftItemList)
			{
				string itemKey = key + "ShaftItem." + index + ".";

				shaftItem.Write(writer, itemKey);

				++index;
			}

			//----------------------------------------------------------------------
			//【1      】フローパターンの設定データを　書き込みます。
			//----------------------------------------------------------------------
			writer.WriteInt32(key + "FlowItemCount", flowItemList.Count);
			index = 0;
			foreach (AutomaticShaftRouteCreateFlowItem flowItem in flowItemList)
			{
				string itemKey = key + "FlowItem." + index + ".";
				flowItem.Write(writer, itemKey);

				++index;
			}

			//----------------------------------------------------------------------
			//【1      】階毎の斜線表示高さを　書き込みます。
			//----------------------------------------------------------------------
			writer.WriteInt32(key + "HorizonDrawHeightCount", horizonDrawHeightOfFloorNames.Count);
			index = 0;
			// Floors are numbered in dictionary enumeration order. The index only has to pair each
			// name key with its height key, because Read puts the entries back into a dictionary.
			foreach (string floorName in horizonDrawHeightOfFloorNames.Keys)
			{
				string itemKey = key + "HorizonDrawHeight." + index + ".";
				writer.WriteString(itemKey + "FloorNameKey", floorName);
				writer.WriteDouble(itemKey + "HeightValue", horizonDrawHeightOfFloorNames[floorName]);
				++index;
			}

			//----------------------------------------------------------------------
			//【1      】最上階天井面からの距離を書き込みます。
			//----------------------------------------------------------------------
			writer.WriteDouble(key + "DepthOfToppestFloor", DepthOfToppestFloor);

		}//Write

		/// <summary>
		/// The cheap checks come first: list sizes, table size and depth. Then shafts and flows are
		/// compared by position through their own Equals, and floor heights by name. With equal
		/// table sizes and every key here found in the target, the two key sets are identical.
		/// Doubles are compared exactly.
		/// </summary>
		public override bool Equals(object obj)
		{
			AutomaticShaftRouteCreateSetting targetItem = obj as AutomaticShaftRouteCreateSetting;
			if (targetItem == null)
			{

				return false;
			}
			if (shaftItemList.Count != targetItem.shaftItemList.Count)
			{

				return false;
			}
			if (flowItemList.Count != targetItem.flowItemList.Count)
			{

				return false;
			}
			if (horizonDrawHeightOfFloorNames.Count != targetItem.horizonDrawHeightOfFloorNames.Count)
			{

				return false;
			}
			if (DepthOfToppestFloor != targetItem.DepthOfToppestFloor)
			{
				return false;
			}
			for (int index = 0; index < shaftItemList.Count; ++index)
			{
				if (!shaftItemList[index].Equals(targetItem.shaftItemList[index]))
				{

					return false;
				}
			}
			for (int index = 0; index < flowItemList.Count; ++index)
			{
				if (!flowItemList[index].Equals(targetItem.flowItemList[index]))
				{

					return false;
				}
			}
			foreach (string floorName in horizonDrawHeightOfFloorNames.Keys)
			{
				double targetValue = 0.0;
				if (!targetItem.horizonDrawHeightOfFloorNames.TryGetValue(floorName, out targetValue))
				{

					return false;
				}
				else
				{
					if (horizonDrawHeightOfFloorNames[floorName] != targetValue)
					{

						return false;
					}
				}
			}
			return true;

		}//== 

		/// <summary>
		/// Copy
		/// </summary>
		public void Copy(AutomaticShaftRouteCreateSetting setting)
		{
			// Existing items are dropped. New ones are built with this setting and take their
			// values through their own Copy, so the lists never hold the source's item objects.
			shaftItemList.Clear();
			foreach (AutomaticShaftRouteCreateShaftItem srcShaftItem in setting.shaftItemList)
			{
				AutomaticShaftRouteCreateShaftItem newShaftItem = new AutomaticShaftRouteCreateShaftItem(this);
				newShaftItem.Copy(srcShaftItem);
				shaftItemList.Add(newShaftItem);
			}
			flowItemList.Clear();
			foreach (AutomaticShaftRouteCreateFlowItem srcFlowItem in setting.flowItemList)
			{
				AutomaticShaftRouteCreateFlowItem newFlowItem = new AutomaticShaftRouteCreateFlowItem(this);
				newFlowItem.Copy(srcFlowItem);
				flowItemList.Add(newFlowItem);
			}

			horizonDrawHeightOfFloorNames.Clear();
			foreach (string floorName in setting.horizonDrawHeightOfFloorNames.Keys)
			{
				horizonDrawHeightOfFloorNames[floorName] = setting.horizonDrawHeightOfFloorNames[floorName];
			}

			DepthOfToppestFloor = setting.DepthOfToppestFloor;
        }

		/// <summary>
		/// Clone
		/// </summary>
		public AutomaticShaftRouteCreateSetting Clone()
		{
			// The new instance is filled by Copy, so adding or removing items in the clone's lists
			// does not affect this instance.
			AutomaticShaftRouteCreateSetting setting = new AutomaticShaftRouteCreateSetting();
			setting.Copy(this);
			return setting;
        }
    }
}
