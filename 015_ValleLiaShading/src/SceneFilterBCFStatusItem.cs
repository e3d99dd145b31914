/*
 * Hides scenes by their topic type instead of by their topic status text. It turns off the two
 * base-class rules by overriding their properties: InactiveSet always reads null and stores null,
 * and InactiveSpace always reads false and stores false. When the base Filter reaches its
 * Indeterminate branch, the only test left is whether the scene's TopicType is in InactiveTypeSet.
 * Copy, Clone, Read and Write pass the base state on first, then handle the type set.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Shading
{
	[Serializable]
	public class SceneFilterBCFStatusItem: SceneFilterItem
	{
		/// <summary>
		/// Null means no type is hidden, so in the Indeterminate state FilterCollection passes
		/// every scene.
		/// </summary>
		public HashSet<SceneComment.TopicTypes> InactiveTypeSet;

		public SceneFilterBCFStatusItem()
		{
			this.InactiveTypeSet = null;
		}

		public override StringCollection InactiveSet
		{
			get { return null; }
			set { base.InactiveSet = null; }
		}

		public override bool InactiveSpace
		{
			get { return false; }
			set { base.InactiveSpace = false; }
		}

		protected override bool FilterCollection(Scene scene, int index)
		{
			if (null != this.InactiveTypeSet)
				return !this.InactiveTypeSet.Contains(scene.TopicType);

			return true;
		}

		public void Copy(SceneFilterBCFStatusItem source)
		{
			base.Copy(source);

			// Copy Sets
			if (source.InactiveTypeSet != null)
				this.InactiveTypeSet = new HashSet<SceneComment.TopicTypes>(source.InactiveTypeSet, new SceneComment.TopicTypesComparer());
			else
				this.InactiveTypeSet = null;
		}

		/// <summary>
		/// This hides the base Clone rather than overriding it, so calling Clone through a
		/// SceneFilterItem reference produces a plain SceneFilterItem without the type set.
		/// </summary>
		public new SceneFilterBCFStatusItem Clone()
		{
			var x = new SceneFilterBCFStatusItem();
			x.Copy(this);
			return x;
		}

		public override void Read(ValleLia.Tools.DictionaryReader reader, string key)
		{
			base.Read(reader, key);

			int count;
			SceneComment.TopicTypes sStatus;

			bool tempB = false;
			reader.ReadBoolean(key + "InactiveTypeSet", ref tempB);
			if (tempB)
			{
				// An existing set is cleared and reused. If the stored count is 0 and no set
				// existed before, InactiveTypeSet stays null even though the flag was true.
				if (this.InactiveTypeSet != null)
					this.InactiveTypeSet.Clear();
				count = 0;
				reader.ReadInt32(key + "InactiveTypeSetCount", ref count);
				for (int ix = 0; ix < count; ix++)
				{
					sStatus = SceneComment.TopicTypes.Unknown;
					reader.ReadEnum<SceneComment.TopicTypes>(key + "InactiveTypeSet" + ix.ToString(), ref sStatus);
					if (this.InactiveTypeSet == null)
						this.InactiveTypeSet = new HashSet<SceneComment.TopicTypes>(new SceneComment.TopicTypesComparer());
					this.InactiveTypeSet.Add(sStatus);
				}
			}
			else
			{
				this.InactiveTypeSet = null;
			}
		}

		public override void Write(ValleLia.Tools.DictionaryWriter writer, string key)
		{
			base.Write(writer, key);

			if (null != this.InactiveTypeSet)
			{
				writer.WriteBoolean(key + "InactiveTypeSet", true);

				int count = 0;
				// Entries get indices in the set's enumeration order. The count is written
				// afterwards, and Read finds it by key.
				foreach (var s in this.InactiveTypeSet)
				{
					writer.WriteEnum(key + "InactiveTypeSet" + count.ToString(), s);
					count++;
				}
				writer.WriteInt32(key + "InactiveTypeSetCount", count);
			}
			else
			{
				writer.WriteBoolean(key + "InactiveTypeSet", false);
			}
		}
	}
}
