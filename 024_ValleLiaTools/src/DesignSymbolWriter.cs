/*
 * Serializes a list of symbol items into a stream as one block: a position header, the version,
 * the item count, and then each item's values, keyed by an index prefix such as "0." or "1.".
 * Begin and End must bracket the block, because End patches the header.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ValleLia.Tools
{
	public class DesignSymbolWriter : DictionaryWriter
	{
		public DesignSymbolWriter(Stream stream, uint version)
		{
			this.stream = stream;
			this.version = version;
		}

		protected void Begin()
		{
			this.bakupPosition = this.stream.Position;
			new BinaryWriter(this.stream).Write(this.bakupPosition);
		}

		/// <summary>
		/// Overwrites the header placeholder with the offset where item data ends, then seeks back
		/// there before appending the buffer. For example, a block begun at offset 100 that ends at
		/// 400 gets 400 stored at offset 100.
		/// </summary>
		protected void End()
		{
			long position = this.stream.Position;

			this.stream.Seek(this.bakupPosition, SeekOrigin.Begin);
			if (this.stream.Position != this.bakupPosition)
			{
				throw new IOException("查询错误");
			}

			BinaryWriter binaryWriter = new BinaryWriter(this.stream);
			binaryWriter.Write(position);
			binaryWriter.Flush();
			this.stream.Seek(position, SeekOrigin.Begin);
			if (this.stream.Position != position)
			{
				throw new IOException("查询错误");
			}
			this.WriteBuffer(binaryWriter);
		}

		public void Write(List<DesignSymbolItem> symbolItems)
		{
			this.Begin();
			BinaryWriter writer = new BinaryWriter(this.stream);
			writer.Write(this.version);
			writer.Write(symbolItems.Count);

			int index = 0;
			foreach (DesignSymbolItem current in symbolItems)
			{
				string key = string.Format("{0}.", index);
				current.Write(this, key);
				this.WriteValues(writer);
				index++;
			}
			this.End();
		}

		protected void Write(BinaryWriter writer, DesignSymbolItem symbolItem, string key)
		{
			symbolItem.Write(this, key);
			this.WriteValues(writer);
		}

		private Stream stream;
		private long bakupPosition;
	}
}
