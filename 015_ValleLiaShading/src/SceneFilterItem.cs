/*
 * Decides for each scene whether it passes a filter on its topic status text. Filter first checks
 * InactiveItems: All rejects every scene and None passes every scene. Any other value goes to the
 * virtual FilterCollection, which rejects blank statuses when inactiveSpace is set and rejects
 * statuses listed in inactiveSet. Filter itself never reads Active; the caller is expected to
 * check it. Read and Write keep each value under the given key plus a fixed suffix. Active is not
 * written, and Read resets it to false.
 */
using System;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    [Serializable]
    public class SceneFilterItem
    {
        [NonSerialized]
        public bool Active;
		public  enum State : int
		{
			None = 0,
			All = 1,
			Indeterminate = 2
		}
		/// <summary>
		/// This chooses the branch in Filter. Only a value other than None or All applies the
		/// status set and the blank-status rule.
		/// </summary>
		public State InactiveItems;


		StringCollection inactiveSet;
		public virtual StringCollection InactiveSet
		{
			get { return inactiveSet; }
			set { inactiveSet = value; }
		}

		bool inactiveSpace;
		public virtual bool InactiveSpace
		{
			get { return inactiveSpace; }
			set { inactiveSpace = value; }
		}

		public SceneFilterItem()
		{
			this.Active = false;
			this.InactiveItems = State.None;
			this.inactiveSet = null;
			this.inactiveSpace = false;
		}

		public bool Filter(Scene scene, int index)
		{
			switch (this.InactiveItems)
			{
				case State.All:
					return false;
				case State.None:
					return true;
				default:
					return this.FilterCollection(scene, index);
			}
		}

		/// <summary>
		/// Examples: with inactiveSpace set, a status of "  " trims to empty and is rejected. A
		/// status of "Closed" is rejected when it is in inactiveSet. A null status with
		/// inactiveSpace clear skips both tests and passes.
		/// </summary>
		protected virtual bool FilterCollection(Scene scene, int index)
		{
			if (this.inactiveSpace)
				if ((null == scene.TopicStatus) || String.IsNullOrEmpty(scene.TopicStatus.Trim()))
					return false;

			// The lookup uses the status as it is, untrimmed. The trim only decides whether the
			// status counts as blank.
			if (null != this.inactiveSet &&
				null != scene.TopicStatus && !String.IsNullOrEmpty(scene.TopicStatus.Trim()))
				if (this.inactiveSet.Contains(scene.TopicStatus))
					return false;

			return true;
		}

		/// <summary>
		/// The string set is cloned so the two items don't share one collection. Active is copied
		/// here, although Read always clears it.
		/// </summary>
		public void Copy(SceneFilterItem source)
		{
			this.Active = source.Active;
			this.InactiveItems = source.InactiveItems;
			StringCollection ss = source.inactiveSet;
			if (ss != null)
				this.inactiveSet = ss.Clone();
			else
				this.inactiveSet = null;

			this.inactiveSpace = source.inactiveSpace;
		}

		public SceneFilterItem Clone()
		{
			var x = new SceneFilterItem();
			x.Copy(this);
			return x;
		}

        public virtual void Read(ValleLia.Tools.DictionaryReader reader, string key)
        {
            int count;
            string s= null;

            this.Active = false;
            this.InactiveItems = State.None;
            // These presets are what the fields keep if the reader leaves the ref arguments
            // unchanged.
            reader.ReadEnum<State>(key + "InactiveItems", ref this.InactiveItems);

            bool tempB = false;
            reader.ReadBoolean(key + "InactiveSet", ref tempB);
            if (tempB)
            {
                this.inactiveSet = new StringCollection();
                count = 0;
                reader.ReadInt32(key + "InactiveSetCount", ref count);
                for (int ix = 0; ix < count; ix++)
                {
                    s = "";
                    reader.ReadString(key + "InactiveSet" + ix.ToString(), ref s);
                    if (null == this.inactiveSet)
                        this.inactiveSet = new StringCollection();
                    // Duplicates are skipped, so a stored list with repeated entries reads back
                    // with fewer items than its count.
                    if (!this.inactiveSet.Contains(s))
                        this.inactiveSet.Add(s);
                }
            }
            else
            {
                this.inactiveSet = null;
            }

            this.inactiveSpace = false;
            reader.ReadBoolean(key + "InactiveSpace", ref this.inactiveSpace);
        }

        public virtual void Write(ValleLia.Tools.DictionaryWriter writer, string key)
        {
            int count;
            
            SceneFilterItem.State temp = this.InactiveItems;
            writer.WriteEnum(key + "InactiveItems", temp);
            // A null set writes only a false flag, and Read turns that back into null. An empty
            // but non-null set writes true with a count of 0.
            if (null != this.inactiveSet)
            {
                writer.WriteBoolean(key + "InactiveSet", true);

                count = 0;
                foreach (var s in this.inactiveSet)
                {
                    writer.WriteString(key + "InactiveSet" + count.ToString(), s);
                    count++;
                }
                writer.WriteInt32(key + "InactiveSetCount", count);
            }
            else
            {
                writer.WriteBoolean(key + "InactiveSet", false);
            }

            bool temp1 = this.inactiveSpace;
            writer.WriteBoolean(key + "InactiveSpace", temp1);
        }

    }
}
