/*
 * Key made of two strings and used by CustomProperties, with value equality on both names so that
 * keys built separately find the same dictionary entry. The constructor maps the literal category
 * shown to UnCategorizedKey.
 */
using System;

namespace ValleLia.Tools
{
	public class CustomPropertiesKey
	{
		// Fields
		public string CategoryName;

		public string PropertyName;

		// Methods
		public CustomPropertiesKey(string categoryName, string propertyName)
		{
			if (categoryName == "未設定")
			{
				categoryName = "UnCategorizedKey";
			}
			this.CategoryName = categoryName;
			this.PropertyName = propertyName;
		}

		/// <summary>
		/// XOR of the two string hashes; both names must be non-null or hashing throws.
		/// </summary>
		public override int GetHashCode()
		{
			int categoryHash = this.CategoryName.GetHashCode();
			int result = this.PropertyName.GetHashCode() ^ categoryHash;
			GC.KeepAlive(this);
			return result;
		}

		public virtual bool Equals(CustomPropertiesKey key)
		{
			int result;
			if (key.CategoryName == this.CategoryName && key.PropertyName == this.PropertyName)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			GC.KeepAlive(this);
			// Compares with string ==, so matching is ordinal and case-sensitive.
			return (byte)result != 0;
		}

		public override bool Equals(object @object)
		{
			CustomPropertiesKey customPropertiesKey = @object as CustomPropertiesKey;
			bool result;
			if (customPropertiesKey == null)
			{
				result = false;
			}
			else
			{
				int equal;
				if (customPropertiesKey.CategoryName == this.CategoryName && customPropertiesKey.PropertyName == this.PropertyName)
				{
					equal = 1;
				}
				else
				{
					equal = 0;
				}
				GC.KeepAlive(this);
				result = ((byte)equal != 0);
			}
			return result;
		}

		/// <summary>
		/// Goes back through the constructor, so the category mapping is applied again.
		/// </summary>
		public CustomPropertiesKey Clone()
		{
			CustomPropertiesKey result = new CustomPropertiesKey(this.CategoryName, this.PropertyName);
			return result;
		}
	}
}
