namespace ValleLia.Tools
{
	/// <summary>
	/// Class for setting settings to be targeted in this tool.
	/// </summary>
	public class RoomSpecificationEquipmentTarget
	{
		/// <summary>
		/// Names of floors, layers and entities to leave out of the search; Load stores each one
		/// once and never stores an empty one.
		/// </summary>
		private StringCollection disableFloor;
		private StringCollection disableLayer;
		private StringCollection disableEntity;
		private bool isExternal;

		#region Initialize
		/// <summary>
		/// Initialize this class.
		/// </summary>
		public RoomSpecificationEquipmentTarget()
		{
			// リストを初期化
			this.disableFloor = new StringCollection();
			this.disableLayer = new StringCollection();
			this.disableEntity = new StringCollection();

			// External references are searched by default; a missing key in Load keeps this true.
			this.isExternal = true;
		}
		#endregion

		#region Public values
		/// <summary>
		/// Settings for floors to be excluded from the search target.
		/// </summary>
		public StringCollection DisableFloor
		{
			get { return this.disableFloor; }
		}	// public StringCollection DisableFloor

		/// <summary>
		/// Settings for layer to be excluded from the search target.
		/// </summary>
		public StringCollection DisableLayer
		{
			get { return this.disableLayer; }
		}	// public StringCollection DisableLayer

		/// <summary>
		/// Settings of entities to be excluded from search target.
		/// </summary>
		public StringCollection DisableEntity
		{
			get { return this.disableEntity; }
		}	// public StringCollection DisableEntity

		/// <summary>
		/// Search flag for external reference settings drawing.
		/// </summary>
		public bool IsExternal
		{
			get { return this.isExternal; }
			set { this.isExternal = value; }
		}	// public bool IsExternal
		#endregion

		#region Method to use common settings.
		/// <summary>
		/// Read the setting data.
		/// </summary>
		/// <param name="baseKey">Base setting key</param>
		/// <param name="settings">Setting provider pointer.</param>
		public void Load(string baseKey, SettingsProvider settings)
		{
			string key;
			key = null;
			string key2;
			key2 = null;
			string key3;
			key3 = null;

			// とりあえず削除しておく
			this.disableFloor.Clear();
			int countFloor = 0;
			settings.GetValue(baseKey + ".FloorCount", ref countFloor);
			for (int i = 0; i < countFloor; ++i)
			{
				key = "";
				string floor_key = baseKey + ".Floor." + i;
				settings.GetValue(floor_key, ref key);
				string temp = key;
				// Empty names and duplicates are dropped, so the loaded count can be less than
				// ".FloorCount".
				if (!string.IsNullOrEmpty(temp) && !this.disableFloor.Contains(temp))
				{
					this.disableFloor.Add(temp);
				}
			}

			this.disableLayer.Clear();
			int countLayer = 0;
			settings.GetValue(baseKey + ".LayerCount", ref countLayer);
			for (int i = 0; i < countLayer; ++i)
			{
				key2 = "";
				string layer_key = baseKey + ".Layer." + i;
				settings.GetValue(layer_key, ref key2);
				string temp = key2;
				if (!string.IsNullOrEmpty(temp) && !this.disableLayer.Contains(temp))
				{
					this.disableLayer.Add(temp);
				}
			}

			this.disableEntity.Clear();
			int countEntity = 0;
			settings.GetValue(baseKey + ".EntityCount", ref countEntity);
			for (int i = 0; i < countEntity; ++i)
			{
				key3 = "";
				string entity_key = baseKey + ".Entity." + i;
				settings.GetValue(entity_key, ref key3);
				string temp = key3;
				if (!string.IsNullOrEmpty(temp) && !this.disableEntity.Contains(temp))
				{
					this.disableEntity.Add(temp);
				}
			}

			bool externalLink = true;
			settings.GetValue(baseKey + ".IsExternal", ref externalLink);
			this.isExternal = externalLink;
		}	// public void Load(string baseKey, SettingsProvider settings)

		/// <summary>
		/// Write to setting data.
		/// </summary>
		/// <param name="baseKey">Base setting key</param>
		/// <param name="settings">Setting provider pointer.</param>
		public void Save(string baseKey, SettingsProvider settings)
		{
			int i;

			i = 0;
			foreach (string temp in this.disableFloor)
			{
				string floor_key = baseKey + ".Floor." + i;
				settings.SetValue(floor_key, temp);
				++i;
			}	// foreach (string temp in this.disableFloor)
			// The count is written after the loop from the number of entries actually written, so
			// it always matches the indexed keys.
			settings.SetValue(baseKey + ".FloorCount", i);

			i = 0;
			foreach (string temp in this.disableLayer)
			{
				string layer_key = baseKey + ".Layer." + i;
				settings.SetValue(layer_key, temp);
				++i;
			}	// foreach (string temp in this.disableLayer)
			settings.SetValue(baseKey + ".LayerCount", i);

			i = 0;
			foreach (string temp in this.disableEntity)
			{
				string entity_key = baseKey + ".Entity." + i;
				settings.SetValue(entity_key, temp);
				++i;
			}	// foreach (string temp in this.disableEntity)
			settings.SetValue(baseKey + ".EntityCount", i);

			bool externalLink = this.isExternal;
			settings.SetValue(baseKey + ".IsExternal", externalLink);
		}	// public void Save(string baseKey, SettingsProvider settings)

		/// <summary>
		/// Clone to this class instance.
		/// </summary>
		/// <returns>Cloned class instance.</returns>
		public RoomSpecificationEquipmentTarget Clone()
		{
			RoomSpecificationEquipmentTarget clone = new RoomSpecificationEquipmentTarget();
			clone.Copy(this);

			return clone;
		}	// public RoomSpecificationEquipmentTarget Clone()

		/// <summary>
		/// Copy to clone the member.
		/// </summary>
		/// <param name="source">Copy source instance.</param>
		public void Copy(RoomSpecificationEquipmentTarget source)
		{
			// Copy goes through StringCollection.Copy, so the clone's lists are filled in place
			// and not shared with the source.
			this.disableFloor.Copy(source.disableFloor);
			this.disableLayer.Copy(source.disableLayer);
			this.disableEntity.Copy(source.disableEntity);

			this.isExternal = source.isExternal;
		}	// public void Copy(RoomSpecificationEquipmentTarget source)

		/// <summary>
		/// Equals this values.
		/// </summary>
		/// <param name="source">This vectors agains by source.</param>
		/// <returns></returns>
		public bool Equals(RoomSpecificationEquipmentTarget source)
		{
			// All three name lists and the external flag must match; how list order counts is
			// decided by IsEqual.
			if (this.disableFloor.IsEqual(source.disableFloor)
			&& this.disableLayer.IsEqual(source.disableLayer)
			&& this.disableEntity.IsEqual(source.disableEntity)
			&& this.isExternal == source.isExternal)
			{
				return true;
			}
			else
			{
				return false;
			}
		}	// public bool Equals(RoomSpecificationEquipmentTarget source)

		/// <summary>
		/// Appends the default value to be stored in the setting file.
		/// </summary>
		public void AddDefSetting()
		{
			// Adds to the current list without checking, so calling this twice adds duplicates in
			// memory; a later Load drops them.
			this.disableEntity.Add("配管.スプリンクラーヘッド");
			this.disableEntity.Add("ダクト.金網");
			this.disableEntity.Add("ダクト.制気口");

			this.disableEntity.Add("機器・器具.メンテナンススペース");
			this.disableEntity.Add("機器・器具.ユーザー接続口");
			this.disableEntity.Add("機器・器具.ユーザー有意点");
			this.disableEntity.Add("機器・器具.単線記号用接続口");
			this.disableEntity.Add("機器・器具.単線記号用有意点");
		}	// public void AddDefSetting()
		#endregion
	}	// public class RoomSpecificationEquipmentTarget
}	// namespace ValleLia.Tools
