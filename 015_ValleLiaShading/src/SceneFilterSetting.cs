/*
 * Combines a topic-status filter and a topic-type filter into one scene filter. Filter chains each
 * item's Filter with Where, and only when that item's Active flag is set. A scene therefore comes
 * through only if it passes every active item. Read and Write pass each item its own key prefix,
 * "TopicStatus." or "TopicType.", and first create any item that is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Shading
{
	[Serializable]
	public class SceneFilterSetting
	{
		public SceneFilterItem TopicStatus;
		public SceneFilterBCFStatusItem TopicType;

		public SceneFilterSetting()
		{
			this.TopicStatus = new SceneFilterItem();
			this.TopicType = new SceneFilterBCFStatusItem();
		}

		public void ResetAllActive()
		{
			if (this.TopicStatus != null)
				this.TopicStatus.Active = false;
			if (this.TopicType != null)
				this.TopicType.Active = false;
		}

		/// <summary>
		/// The result is a deferred query. Active is checked now, but each item's Filter runs only
		/// when the result is enumerated. The method groups match Where's (Scene, int) overload, so
		/// the position of each scene is passed as index.
		/// </summary>
		public IEnumerable<Scene> Filter(IEnumerable<Scene> scenes)
		{
			{
				IEnumerable<Scene> x0;
				if (this.TopicStatus.Active)
					x0 = scenes.Where(this.TopicStatus.Filter);
				else
					x0 = scenes;
				if (this.TopicType.Active)
					return x0.Where(this.TopicType.Filter);
				else
					return x0;
			}
		}

		public void Copy(SceneFilterSetting source)
		{
			if (source.TopicStatus != null)
				this.TopicStatus = source.TopicStatus.Clone();
			else
				this.TopicStatus = null;

			// The static type here is SceneFilterBCFStatusItem, so its hiding Clone runs and the
			// type set is copied as well.
			if (source.TopicType != null)
				this.TopicType = source.TopicType.Clone();
			else
				this.TopicType = null;
		}

		public SceneFilterSetting Clone()
		{
			var x = new SceneFilterSetting();
			x.Copy(this);
			return x;
		}

		public void Read(ValleLia.Tools.DictionaryReader reader, string key)
		{
			if (this.TopicStatus == null)
				this.TopicStatus = new SceneFilterItem();
			this.TopicStatus.Read(reader, key + "TopicStatus.");

			if (this.TopicType == null)
				this.TopicType = new SceneFilterBCFStatusItem();
			this.TopicType.Read(reader, key + "TopicType.");
		}

		public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
		{
			// Creating the missing items first means both key groups are always written.
			if (this.TopicStatus == null)
				this.TopicStatus = new SceneFilterItem();
			this.TopicStatus.Write(writer, key + "TopicStatus.");

			if (this.TopicType == null)
				this.TopicType = new SceneFilterBCFStatusItem();
			this.TopicType.Write(writer, key + "TopicType.");
		}
	}
}
