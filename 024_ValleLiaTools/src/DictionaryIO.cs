/*
 * Stores typed key/value entries in compact interned tables and moves them to and from a binary
 * stream. Each value kind has its own key list with a reverse lookup dictionary. Strings, floats,
 * doubles and point or vector components are pooled, so a stored value is often just a position in
 * a pool. The per-kind values dictionaries map a key index to that position, to a PointIndex
 * triple, or to the raw value. Add methods fill these tables on demand, and Get methods follow key
 * text to key index to value. WriteBuffer then WriteValues emit the tables, and ReadBuffer and
 * ReadValues must consume them in the same order with the same format.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Math = ValleLia.Math;

namespace ValleLia.Tools {

	public partial class DictionaryIO {

        /// <summary>
        /// Three positions into coordinate pools, one per component. For pointf and point entries
        /// the X, Y and Z positions address three separate pools. For vectorf and vector entries
        /// all three address one shared pool.
        /// </summary>
        public struct PointIndex {
            /// <summary>
            /// Serialized as three consecutive varints in X, Y, Z order by WritePointIndex and read
            /// back in the same order by ReadPointIndex.
            /// </summary>
            public int X, Y, Z;
        }

        // WriteObject で書かれる値は画像（Bitmap）とバイト配列だけなので、Bitmap のほかの型は
        // 復元せずに例外とする。バイト配列は型名を持たないのでここを通らない。
        private sealed class ObjectBinder : SerializationBinder {
            /// <summary>
            /// Only the full type name is compared and the assembly name is ignored, so a Bitmap
            /// name from any assembly binds to the locally loaded Bitmap type. The thrown exception
            /// carries the rejected type name as its message, which ends the surrounding ReadObject
            /// and ReadValues call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) {
                if(typeName == typeof(System.Drawing.Bitmap).FullName) return typeof(System.Drawing.Bitmap);
                throw new SerializationException(typeName);
            }
        }

        /// <summary>
        /// Layout switch fixed at construction. Zero or a negative value selects the layout without
        /// array sections and without the values flag word. A positive value enables both. Reader
        /// and writer must use the same value, because the stream holds no marker telling the two
        /// layouts apart.
        /// </summary>
        int format = 0;

        /// <summary>
        /// Four general string tables filled through Value1ToIndex to Value4ToIndex. Each list
        /// holds strings in first-use order, and the paired dictionary maps a string back to its
        /// position in that list. They are the first four tables WriteBuffer emits.
        /// </summary>
        List<string> buffer1 = null;
        Dictionary<string, int> buffer1Indexes = null;
		List<string> buffer2 = null;
		Dictionary<string, int> buffer2Indexes = null;
		List<string> buffer3 = null;
        Dictionary<string, int> buffer3Indexes = null;
		List<string> buffer4 = null;
        Dictionary<string, int> buffer4Indexes = null;
        /// <summary>
        /// Per-kind key tables. Each kind keeps its own key list and reverse dictionary, so the
        /// same key text can get different indexes in different kinds. A key index is only
        /// meaningful together with the values dictionary of its own kind.
        /// </summary>
        List<string> stringKeys = null;
        Dictionary<string, int> stringKeyIndexes = null;
		List<string> singleKeys = null;
        Dictionary<string, int> singleKeyIndexes = null;
		List<string> doubleKeys = null;
        Dictionary<string, int> doubleKeyIndexes = null;
		List<string> pointfKeys = null;
        Dictionary<string, int> pointfKeyIndexes = null;
		List<string> vectorfKeys = null;
        Dictionary<string, int> vectorfKeyIndexes = null;
		List<string> pointKeys = null;
        Dictionary<string, int> pointKeyIndexes = null;
		List<string> vectorKeys = null;
        Dictionary<string, int> vectorKeyIndexes = null;
		List<string> boolKeys = null;
        Dictionary<string, int> boolKeyIndexes = null;
		List<string> byteKeys = null;
        Dictionary<string, int> byteKeyIndexes = null;
		List<string> uint16Keys = null;
        Dictionary<string, int> uint16KeyIndexes = null;
		List<string> uint32Keys = null;
        Dictionary<string, int> uint32KeyIndexes = null;
		List<string> uint64Keys = null;
        Dictionary<string, int> uint64KeyIndexes = null;
        List<string> idKeys = null;
        Dictionary<string, int> idKeyIndexes = null;
        List<string> objectKeys = null;
        Dictionary<string, int> objectKeyIndexes = null;
        /// <summary>
        /// Key tables for the eight array kinds, which appear in the stream only when format is
        /// positive.
        /// </summary>
        List<string> stringArrayKeys = null;
        Dictionary<string, int> stringArrayKeyIndexes = null;
		List<string> singleArrayKeys = null;
        Dictionary<string, int> singleArrayKeyIndexes = null;
		List<string> doubleArrayKeys = null;
        Dictionary<string, int> doubleArrayKeyIndexes = null;
		List<string> boolArrayKeys = null;
        Dictionary<string, int> boolArrayKeyIndexes = null;
		List<string> byteArrayKeys = null;
        Dictionary<string, int> byteArrayKeyIndexes = null;
		List<string> uint16ArrayKeys = null;
        Dictionary<string, int> uint16ArrayKeyIndexes = null;
		List<string> uint32ArrayKeys = null;
        Dictionary<string, int> uint32ArrayKeyIndexes = null;
		List<string> uint64ArrayKeys = null;
        Dictionary<string, int> uint64ArrayKeyIndexes = null;
		/// <summary>
		/// Value pools for the string, single and double kinds. Each distinct value is stored once,
		/// and stringValues, singleValues and doubleValues hold positions in these lists rather
		/// than the values themselves.
		/// </summary>
		List<string> strings = null;
        Dictionary<string, int> stringIndexes = null;
		List<float> singles = null;
        Dictionary<float, int> singleIndexes = null;
		List<double> doubles = null;
        Dictionary<double, int> doubleIndexes = null;
		/// <summary>
		/// Separate float pools for the X, Y and Z coordinates of pointf entries. A PointIndex in
		/// pointfValues addresses each pool with its own position, so the same number can sit at
		/// different positions in different pools.
		/// </summary>
		List<float> pointfxs = null;
        Dictionary<float, int> pointfxIndexes = null;
        List<float> pointfys = null;
        Dictionary<float, int> pointfyIndexes = null;
        List<float> pointfzs = null;
        Dictionary<float, int> pointfzIndexes = null;
        /// <summary>
        /// One float pool shared by all three components of vectorf entries, so equal numbers in X,
        /// Y or Z share one slot.
        /// </summary>
        List<float> vectorfs = null;
        Dictionary<float, int> vectorfIndexes = null;
		/// <summary>
		/// Separate double pools for the X, Y and Z coordinates of point entries, numbered
		/// independently like the pointf pools.
		/// </summary>
		List<double> pointxs = null;
        Dictionary<double, int> pointxIndexes = null;
        List<double> pointys = null;
        Dictionary<double, int> pointyIndexes = null;
        List<double> pointzs = null;
        Dictionary<double, int> pointzIndexes = null;
        /// <summary>
        /// One double pool shared by all three components of vector entries.
        /// </summary>
        List<double> vectors = null;
        Dictionary<double, int> vectorIndexes = null;
        /// <summary>
        /// Distinct non-null strings that occur in any string array. stringArrayValues stores each
        /// array as positions in this list, and -1 marks a null item.
        /// </summary>
        List<string> stringArrayItems = null;
        Dictionary<string, int> stringArrayItemIndexes = null;
		/// <summary>
		/// Values dictionaries keyed by the position of the key in that kind's key list. String,
		/// single and double kinds map to a pool position, and point and vector kinds map to a
		/// PointIndex. The remaining kinds hold the value or array itself.
		/// </summary>
		Dictionary<int, int> stringValues = null;
		Dictionary<int, int> singleValues = null;
		Dictionary<int, int> doubleValues = null;
		Dictionary<int, PointIndex> pointfValues = null;
		Dictionary<int, PointIndex> vectorfValues = null;
		Dictionary<int, PointIndex> pointValues = null;
		Dictionary<int, PointIndex> vectorValues = null;
		Dictionary<int, bool> boolValues = null;
		Dictionary<int, byte> byteValues = null;
		Dictionary<int, ushort> uint16Values = null;
		Dictionary<int, uint> uint32Values = null;
		Dictionary<int, ulong> uint64Values = null;
		Dictionary<int, uint> idValues = null;
		/// <summary>
		/// Holds the object references as given to AddObject. They are serialized only when
		/// WriteValues runs.
		/// </summary>
		Dictionary<int, object> objectValues = null;
		Dictionary<int, int[]> stringArrayValues = null;
		Dictionary<int, float[]> singleArrayValues = null;
		Dictionary<int, double[]> doubleArrayValues = null;
		Dictionary<int, bool[]> boolArrayValues = null;
		Dictionary<int, byte[]> byteArrayValues = null;
		Dictionary<int, ushort[]> uint16ArrayValues = null;
		Dictionary<int, uint[]> uint32ArrayValues = null;
		Dictionary<int, ulong[]> uint64ArrayValues = null;
        /// <summary>
        /// Exposed read-only through Version, BasePath and CloudStorageService and copied by the
        /// copying constructor. No write method shown here puts them in the stream.
        /// </summary>
        protected uint version = 0;
        protected string basePath = null;
        protected string cloudStorageService = null;

		/// <summary>
		/// Shares, rather than copies, every table of the source. Both instances then point at the
		/// same lists and dictionaries, so an Add through one is seen through the other. A later
		/// write through either one nulls only its own references, and the shared collections stay
		/// reachable from the other instance. A table that was null in the source gets created
		/// separately on each side when first needed.
		/// </summary>
		protected DictionaryIO(DictionaryIO dictionaryIO) {
            this.format = dictionaryIO.format;
			this.buffer1 = dictionaryIO.buffer1;
            this.buffer1Indexes = dictionaryIO.buffer1Indexes;
			this.buffer2 = dictionaryIO.buffer2;
            this.buffer2Indexes = dictionaryIO.buffer2Indexes;
			this.buffer3 = dictionaryIO.buffer3;
            this.buffer3Indexes = dictionaryIO.buffer3Indexes;
			this.buffer4 = dictionaryIO.buffer4;
            this.buffer4Indexes = dictionaryIO.buffer4Indexes;
			this.stringKeys = dictionaryIO.stringKeys;
            this.stringKeyIndexes = dictionaryIO.stringKeyIndexes;
			this.singleKeys = dictionaryIO.singleKeys;
            this.singleKeyIndexes = dictionaryIO.singleKeyIndexes;
			this.doubleKeys = dictionaryIO.doubleKeys;
            this.doubleKeyIndexes = dictionaryIO.doubleKeyIndexes;
			this.pointfKeys = dictionaryIO.pointfKeys;
            this.pointfKeyIndexes = dictionaryIO.pointfKeyIndexes;
			this.vectorfKeys = dictionaryIO.vectorfKeys;
            this.vectorfKeyIndexes = dictionaryIO.vectorfKeyIndexes;
			this.pointKeys = dictionaryIO.pointKeys;
            this.pointKeyIndexes = dictionaryIO.pointKeyIndexes;
			this.vectorKeys = dictionaryIO.vectorKeys;
            this.vectorKeyIndexes = dictionaryIO.vectorKeyIndexes;
			this.boolKeys = dictionaryIO.boolKeys;
            this.boolKeyIndexes = dictionaryIO.boolKeyIndexes;
			this.byteKeys = dictionaryIO.byteKeys;
            this.byteKeyIndexes = dictionaryIO.byteKeyIndexes;
			this.uint16Keys = dictionaryIO.uint16Keys;
            this.uint16KeyIndexes = dictionaryIO.uint16KeyIndexes;
			this.uint32Keys = dictionaryIO.uint32Keys;
            this.uint32KeyIndexes = dictionaryIO.uint32KeyIndexes;
			this.uint64Keys = dictionaryIO.uint64Keys;
            this.uint64KeyIndexes = dictionaryIO.uint64KeyIndexes;
			this.idKeys = dictionaryIO.idKeys;
            this.idKeyIndexes = dictionaryIO.idKeyIndexes;
			this.objectKeys = dictionaryIO.objectKeys;
            this.objectKeyIndexes = dictionaryIO.objectKeyIndexes;
			this.stringArrayKeys = dictionaryIO.stringArrayKeys;
            this.stringArrayKeyIndexes = dictionaryIO.stringArrayKeyIndexes;
			this.singleArrayKeys = dictionaryIO.singleArrayKeys;
            this.singleArrayKeyIndexes = dictionaryIO.singleArrayKeyIndexes;
			this.doubleArrayKeys = dictionaryIO.doubleArrayKeys;
            this.doubleArrayKeyIndexes = dictionaryIO.doubleArrayKeyIndexes;
			this.boolArrayKeys = dictionaryIO.boolArrayKeys;
            this.boolArrayKeyIndexes = dictionaryIO.boolArrayKeyIndexes;
			this.byteArrayKeys = dictionaryIO.byteArrayKeys;
            this.byteArrayKeyIndexes = dictionaryIO.byteArrayKeyIndexes;
			this.uint16ArrayKeys = dictionaryIO.uint16ArrayKeys;
            this.uint16ArrayKeyIndexes = dictionaryIO.uint16ArrayKeyIndexes;
			this.uint32ArrayKeys = dictionaryIO.uint32ArrayKeys;
            this.uint32ArrayKeyIndexes = dictionaryIO.uint32ArrayKeyIndexes;
			this.uint64ArrayKeys = dictionaryIO.uint64ArrayKeys;
            this.uint64ArrayKeyIndexes = dictionaryIO.uint64ArrayKeyIndexes;
			this.strings = dictionaryIO.strings;
            this.stringIndexes = dictionaryIO.stringIndexes;
			this.singles = dictionaryIO.singles;
            this.singleIndexes = dictionaryIO.singleIndexes;
			this.doubles = dictionaryIO.doubles;
            this.doubleIndexes = dictionaryIO.doubleIndexes;
			this.pointfxs = dictionaryIO.pointfxs;
            this.pointfxIndexes = dictionaryIO.pointfxIndexes;
			this.pointfys = dictionaryIO.pointfys;
            this.pointfyIndexes = dictionaryIO.pointfyIndexes;
			this.pointfzs = dictionaryIO.pointfzs;
            this.pointfzIndexes = dictionaryIO.pointfzIndexes;
			this.vectorfs = dictionaryIO.vectorfs;
            this.vectorfIndexes = dictionaryIO.vectorfIndexes;
			this.pointxs = dictionaryIO.pointxs;
            this.pointxIndexes = dictionaryIO.pointxIndexes;
			this.pointys = dictionaryIO.pointys;
            this.pointyIndexes = dictionaryIO.pointyIndexes;
			this.pointzs = dictionaryIO.pointzs;
            this.pointzIndexes = dictionaryIO.pointzIndexes;
			this.vectors = dictionaryIO.vectors;
            this.vectorIndexes = dictionaryIO.vectorIndexes;
			this.stringArrayItems = dictionaryIO.stringArrayItems;
            this.stringArrayItemIndexes = dictionaryIO.stringArrayItemIndexes;
			this.stringValues = dictionaryIO.stringValues;
			this.singleValues = dictionaryIO.singleValues;
			this.doubleValues = dictionaryIO.doubleValues;
			this.pointfValues = dictionaryIO.pointfValues;
			this.vectorfValues = dictionaryIO.vectorfValues;
			this.pointValues = dictionaryIO.pointValues;
			this.vectorValues = dictionaryIO.vectorValues;
			this.boolValues = dictionaryIO.boolValues;
			this.byteValues = dictionaryIO.byteValues;
			this.uint16Values = dictionaryIO.uint16Values;
			this.uint32Values = dictionaryIO.uint32Values;
			this.uint64Values = dictionaryIO.uint64Values;
			this.idValues = dictionaryIO.idValues;
			this.objectValues = dictionaryIO.objectValues;
			this.stringArrayValues = dictionaryIO.stringArrayValues;
			this.singleArrayValues = dictionaryIO.singleArrayValues;
			this.doubleArrayValues = dictionaryIO.doubleArrayValues;
			this.boolArrayValues = dictionaryIO.boolArrayValues;
			this.byteArrayValues = dictionaryIO.byteArrayValues;
			this.uint16ArrayValues = dictionaryIO.uint16ArrayValues;
			this.uint32ArrayValues = dictionaryIO.uint32ArrayValues;
			this.uint64ArrayValues = dictionaryIO.uint64ArrayValues;
            this.version = dictionaryIO.version;
            this.basePath = dictionaryIO.basePath;
            this.cloudStorageService = dictionaryIO.cloudStorageService;
            // This call and the other GC.KeepAlive(this) calls only keep the instance reachable up
            // to that point; they read and change no data.
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Starts with every table null. Add methods create what they need, or CreateBuffer
		/// allocates all key lists and pools at once.
		/// </summary>
		protected DictionaryIO(int format) {
            this.format = format;
        }

        public int Format {
            get {
                return format;
            }
        }

        public uint Version {
            get {
                return version;
            }
        }

        public string BasePath {
            get {
                return basePath;
            }
        }

        public string CloudStorageService {
            get {
                return cloudStorageService;
            }
        }

        /// <summary>
        /// Replaces every key list, every pool and their dictionaries with new empty ones,
        /// discarding any entries they held. The values dictionaries are left as they are. Call it
        /// before any Add, since existing values would otherwise keep positions into the discarded
        /// tables.
        /// </summary>
        protected void CreateBuffer() {
            buffer1 = new List<string>();
            buffer1Indexes = new Dictionary<string, int>();
            buffer2 = new List<string>();
            buffer2Indexes = new Dictionary<string, int>();
            buffer3 = new List<string>();
            buffer3Indexes = new Dictionary<string, int>();
            buffer4 = new List<string>();
            buffer4Indexes = new Dictionary<string, int>();
            stringKeys = new List<string>();
            stringKeyIndexes = new Dictionary<string, int>();
            singleKeys = new List<string>();
            singleKeyIndexes = new Dictionary<string, int>();
            doubleKeys = new List<string>();
            doubleKeyIndexes = new Dictionary<string, int>();
            pointfKeys = new List<string>();
            pointfKeyIndexes = new Dictionary<string, int>();
            vectorfKeys = new List<string>();
            vectorfKeyIndexes = new Dictionary<string, int>();
            pointKeys = new List<string>();
            pointKeyIndexes = new Dictionary<string, int>();
            vectorKeys = new List<string>();
            vectorKeyIndexes = new Dictionary<string, int>();
            boolKeys = new List<string>();
            boolKeyIndexes = new Dictionary<string, int>();
            byteKeys = new List<string>();
            byteKeyIndexes = new Dictionary<string, int>();
            uint16Keys = new List<string>();
            uint16KeyIndexes = new Dictionary<string, int>();
            uint32Keys = new List<string>();
            uint32KeyIndexes = new Dictionary<string, int>();
            uint64Keys = new List<string>();
            uint64KeyIndexes = new Dictionary<string, int>();
            idKeys = new List<string>();
            idKeyIndexes = new Dictionary<string, int>();
            objectKeys = new List<string>();
            objectKeyIndexes = new Dictionary<string, int>();
            stringArrayKeys = new List<string>();
            stringArrayKeyIndexes = new Dictionary<string, int>();
            singleArrayKeys = new List<string>();
            singleArrayKeyIndexes = new Dictionary<string, int>();
            doubleArrayKeys = new List<string>();
            doubleArrayKeyIndexes = new Dictionary<string, int>();
            boolArrayKeys = new List<string>();
            boolArrayKeyIndexes = new Dictionary<string, int>();
            byteArrayKeys = new List<string>();
            byteArrayKeyIndexes = new Dictionary<string, int>();
            uint16ArrayKeys = new List<string>();
            uint16ArrayKeyIndexes = new Dictionary<string, int>();
            uint32ArrayKeys = new List<string>();
            uint32ArrayKeyIndexes = new Dictionary<string, int>();
            uint64ArrayKeys = new List<string>();
            uint64ArrayKeyIndexes = new Dictionary<string, int>();
            strings = new List<string>();
            stringIndexes = new Dictionary<string, int>();
            singles = new List<float>();
            singleIndexes = new Dictionary<float, int>();
            doubles = new List<double>();
            doubleIndexes = new Dictionary<double, int>();
            pointfxs = new List<float>();
            pointfxIndexes = new Dictionary<float, int>();
            pointfys = new List<float>();
            pointfyIndexes = new Dictionary<float, int>();
            pointfzs = new List<float>();
            pointfzIndexes = new Dictionary<float, int>();
            vectorfs = new List<float>();
            vectorfIndexes = new Dictionary<float, int>();
            pointxs = new List<double>();
            pointxIndexes = new Dictionary<double, int>();
            pointys = new List<double>();
            pointyIndexes = new Dictionary<double, int>();
            pointzs = new List<double>();
            pointzIndexes = new Dictionary<double, int>();
            vectors = new List<double>();
            vectorIndexes = new Dictionary<double, int>();
            stringArrayItems = new List<string>();
            stringArrayItemIndexes = new Dictionary<string, int>();
        }

        /// <summary>
        /// Drops key lists and pools by setting them to null. Every Get method needs its key
        /// dictionary, so each one returns false afterwards until tables are read or added again.
        /// Add methods recreate the tables on demand, with positions starting again at 0.
        /// </summary>
        protected void ClearBuffer() {
            buffer1 = null;
            buffer1Indexes = null;
            buffer2 = null;
            buffer2Indexes = null;
            buffer3 = null;
            buffer3Indexes = null;
            buffer4 = null;
            buffer4Indexes = null;
            stringKeys = null;
            stringKeyIndexes = null;
            singleKeys = null;
            singleKeyIndexes = null;
            doubleKeys = null;
            doubleKeyIndexes = null;
            pointfKeys = null;
            pointfKeyIndexes = null;
            vectorfKeys = null;
            vectorfKeyIndexes = null;
            pointKeys = null;
            pointKeyIndexes = null;
            vectorKeys = null;
            vectorKeyIndexes = null;
            boolKeys = null;
            boolKeyIndexes = null;
            byteKeys = null;
            byteKeyIndexes = null;
            uint16Keys = null;
            uint16KeyIndexes = null;
            uint32Keys = null;
            uint32KeyIndexes = null;
            uint64Keys = null;
            uint64KeyIndexes = null;
            idKeys = null;
            idKeyIndexes = null;
            objectKeys = null;
            objectKeyIndexes = null;
            stringArrayKeys = null;
            stringArrayKeyIndexes = null;
            singleArrayKeys = null;
            singleArrayKeyIndexes = null;
            doubleArrayKeys = null;
            doubleArrayKeyIndexes = null;
            boolArrayKeys = null;
            boolArrayKeyIndexes = null;
            byteArrayKeys = null;
            byteArrayKeyIndexes = null;
            uint16ArrayKeys = null;
            uint16ArrayKeyIndexes = null;
            uint32ArrayKeys = null;
            uint32ArrayKeyIndexes = null;
            uint64ArrayKeys = null;
            uint64ArrayKeyIndexes = null;
            strings = null;
            stringIndexes = null;
            singles = null;
            singleIndexes = null;
            pointfxs = null;
            pointfxIndexes = null;
            pointfys = null;
            pointfyIndexes = null;
            pointfzs = null;
            pointfzIndexes = null;
            vectorfs = null;
            vectorfIndexes = null;
            pointxs = null;
            pointxIndexes = null;
            pointys = null;
            pointyIndexes = null;
            pointzs = null;
            pointzIndexes = null;
            vectors = null;
            vectorIndexes = null;
            stringArrayItems = null;
            stringArrayItemIndexes = null;
        }

        /// <summary>
        /// Drops every values dictionary. Key lists and pools stay, but each Get method tests its
        /// values dictionary first and returns false until values are read or added again.
        /// </summary>
        protected void ClearValues() {
			stringValues = null;
			singleValues = null;
			doubleValues = null;
			pointfValues = null;
			vectorfValues = null;
			pointValues = null;
			vectorValues = null;
			boolValues = null;
			byteValues = null;
			uint16Values = null;
			uint32Values = null;
			uint64Values = null;
			idValues = null;
			objectValues = null;
			stringArrayValues = null;
			singleArrayValues = null;
			doubleArrayValues = null;
			boolArrayValues = null;
			byteArrayValues = null;
			uint16ArrayValues = null;
			uint32ArrayValues = null;
			uint64ArrayValues = null;
        }

		/// <summary>
		/// Writes one double table as a varint count followed by each item as 8 little-endian
		/// bytes. A null list is written as count 0, which ReadBuffer reads back without allocating
		/// a table, so null and empty both come back as absent.
		/// </summary>
		void WriteBuffer(BinaryWriter writer, List<double> buffer) {
            if(buffer == null) {
                WriteIndex(writer, 0);
                return;
            }
			int length = buffer.Count;
			WriteIndex(writer, length);
			foreach (var item in buffer) { 
                writer.Write(item); 
                GC.KeepAlive(this); 
            }
		}

		/// <summary>
		/// Float counterpart: varint count, then each item as 4 little-endian bytes; null writes
		/// only the count 0.
		/// </summary>
		void WriteBuffer(BinaryWriter writer, List<float> buffer) {
            if(buffer == null) {
                WriteIndex(writer, 0);
                return;
            }
			int length = buffer.Count;
			WriteIndex(writer, length);
			foreach (var item in buffer) { 
                writer.Write(item); 
                GC.KeepAlive(this); 
            }
		}

		/// <summary>
		/// String counterpart: varint count, then each item in BinaryWriter's length-prefixed form,
		/// which BinaryReader.ReadString in ReadBuffer reads back. A null list writes only the
		/// count 0.
		/// </summary>
		void WriteBuffer(BinaryWriter writer, List<string> buffer) {
            if(buffer == null) {
                WriteIndex(writer, 0);
                return;
            }
			int length = buffer.Count;
			WriteIndex(writer, length);
			foreach (var item in buffer) { 
                writer.Write(item); 
                GC.KeepAlive(this); 
            }
		}

		/// <summary>
		/// Emits the tables in a fixed order: the four general string tables, the fourteen scalar
		/// key lists, the eight array key lists when format is positive, the eleven value pools,
		/// and the string array item pool when format is positive. ReadBuffer reads the same
		/// sequence with no markers in between. Any added table or change of order must be made in
		/// both methods, and it changes the stream layout.
		/// </summary>
		protected void WriteBuffer(BinaryWriter writer) {
			WriteBuffer(writer, this.buffer1);
			WriteBuffer(writer, this.buffer2);
			WriteBuffer(writer, this.buffer3);
			WriteBuffer(writer, this.buffer4);
			WriteBuffer(writer, this.stringKeys);
			WriteBuffer(writer, this.singleKeys);
			WriteBuffer(writer, this.doubleKeys);
			WriteBuffer(writer, this.pointfKeys);
			WriteBuffer(writer, this.vectorfKeys);
			WriteBuffer(writer, this.pointKeys);
			WriteBuffer(writer, this.vectorKeys);
			WriteBuffer(writer, this.boolKeys);
			WriteBuffer(writer, this.byteKeys);
			WriteBuffer(writer, this.uint16Keys);
			WriteBuffer(writer, this.uint32Keys);
			WriteBuffer(writer, this.uint64Keys);
			WriteBuffer(writer, this.idKeys);
			WriteBuffer(writer, this.objectKeys);
            // Array key tables exist in the stream only for a positive format. With format zero,
            // array keys added earlier are not written, and ReadBuffer does not expect them.
            if(format > 0) {
                WriteBuffer(writer, this.stringArrayKeys);
                WriteBuffer(writer, this.singleArrayKeys);
                WriteBuffer(writer, this.doubleArrayKeys);
                WriteBuffer(writer, this.boolArrayKeys);
                WriteBuffer(writer, this.byteArrayKeys);
                WriteBuffer(writer, this.uint16ArrayKeys);
                WriteBuffer(writer, this.uint32ArrayKeys);
                WriteBuffer(writer, this.uint64ArrayKeys);
            }
			// Pools follow all key lists. The vectorf and vector pools appear once each because
			// all three components share them.
			WriteBuffer(writer, this.strings);
			WriteBuffer(writer, this.singles);
			WriteBuffer(writer, this.doubles);
			WriteBuffer(writer, this.pointfxs);
			WriteBuffer(writer, this.pointfys);
			WriteBuffer(writer, this.pointfzs);
			WriteBuffer(writer, this.vectorfs);
			WriteBuffer(writer, this.pointxs);
			WriteBuffer(writer, this.pointys);
			WriteBuffer(writer, this.pointzs);
			WriteBuffer(writer, this.vectors);
            // The string array item pool is the last table and is written only for a positive
            // format, like the array key lists.
            if(format > 0) {
                WriteBuffer(writer, this.stringArrayItems);
            }
			// Drops the tables just written, so this instance stops answering Get calls until
			// ReadBuffer or new Add calls fill them again. WriteValues does the same for the
			// values dictionaries.
			ClearBuffer();
		}
		/// <summary>
		/// Reads one table written by WriteBuffer: a varint count, then count doubles. It rebuilds
		/// the reverse dictionary from each value's position, so with count 2 followed by 1.5 and
		/// 3.0 the list is [1.5, 3.0] and the dictionary is {1.5 → 0, 3.0 → 1}. A count of zero
		/// leaves both ref targets untouched. Dictionary.Add throws ArgumentException if the stream
		/// holds the same value twice.
		/// </summary>
		void ReadBuffer(BinaryReader reader, ref List<double> buffer, ref Dictionary<double, int> bufferIndexes) {
            int count = ReadIndex(reader);
			if (0 < count) {
				buffer = new List<double>(count);
                bufferIndexes = new Dictionary<double, int>(count);
                for (int index = 0; index < count; ++index) {
                    double value = reader.ReadDouble(); 
                    GC.KeepAlive(this);
                    buffer.Add(value);
                    bufferIndexes.Add(value, index);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Float version of the same table reader: varint count, then 4-byte floats, each recorded
		/// with its position. Zero leaves the ref targets as they were.
		/// </summary>
		void ReadBuffer(BinaryReader reader, ref List<float> buffer, ref Dictionary<float, int> bufferIndexes) {
            int count = ReadIndex(reader);
			if (0 < count) {
				buffer = new List<float>(count);
                bufferIndexes = new Dictionary<float, int>(count);
                for (int index = 0; index < count; ++index) {
                    float value = reader.ReadSingle(); 
                    GC.KeepAlive(this);
                    buffer.Add(value);
                    bufferIndexes.Add(value, index);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// String version used for key lists, the general tables and the string pools. Items come
		/// from BinaryReader.ReadString, and a repeated string in the stream makes Dictionary.Add
		/// throw.
		/// </summary>
		void ReadBuffer(BinaryReader reader, ref List<string> buffer, ref Dictionary<string, int> bufferIndexes) {
            int count = ReadIndex(reader);
			if (0 < count) {
				buffer = new List<string>(count);
                bufferIndexes = new Dictionary<string, int>(count);
                for (int index = 0; index < count; ++index) {
                    string value = reader.ReadString(); 
                    GC.KeepAlive(this);
                    buffer.Add(value);
                    bufferIndexes.Add(value, index);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Must start where WriteBuffer started and run with the same format, because nothing in
		/// the stream marks which table is which. It clears first. A key list read with count 0
		/// therefore stays null, and the matching Get method returns false.
		/// </summary>
		protected void ReadBuffer(BinaryReader reader) {
            ClearBuffer();
			ReadBuffer(reader, ref this.buffer1, ref this.buffer1Indexes); 
			ReadBuffer(reader, ref this.buffer2, ref this.buffer2Indexes);
			ReadBuffer(reader, ref this.buffer3, ref this.buffer3Indexes);
			ReadBuffer(reader, ref this.buffer4, ref this.buffer4Indexes);
			ReadBuffer(reader, ref this.stringKeys, ref this.stringKeyIndexes);
			ReadBuffer(reader, ref this.singleKeys, ref this.singleKeyIndexes);
			ReadBuffer(reader, ref this.doubleKeys, ref this.doubleKeyIndexes); 
			ReadBuffer(reader, ref this.pointfKeys, ref this.pointfKeyIndexes);
			ReadBuffer(reader, ref this.vectorfKeys, ref this.vectorfKeyIndexes);
			ReadBuffer(reader, ref this.pointKeys, ref this.pointKeyIndexes);
			ReadBuffer(reader, ref this.vectorKeys, ref this.vectorKeyIndexes);
			ReadBuffer(reader, ref this.boolKeys, ref this.boolKeyIndexes);
			ReadBuffer(reader, ref this.byteKeys, ref this.byteKeyIndexes);
			ReadBuffer(reader, ref this.uint16Keys, ref this.uint16KeyIndexes);
			ReadBuffer(reader, ref this.uint32Keys, ref this.uint32KeyIndexes);
			ReadBuffer(reader, ref this.uint64Keys, ref this.uint64KeyIndexes);
			ReadBuffer(reader, ref this.idKeys, ref this.idKeyIndexes);
			ReadBuffer(reader, ref this.objectKeys, ref this.objectKeyIndexes);
            // Array key tables are read only for a positive format, mirroring WriteBuffer.
            if(format > 0) {
                ReadBuffer(reader, ref this.stringArrayKeys, ref this.stringArrayKeyIndexes);
                ReadBuffer(reader, ref this.singleArrayKeys, ref this.singleArrayKeyIndexes);
                ReadBuffer(reader, ref this.doubleArrayKeys, ref this.doubleArrayKeyIndexes);
                ReadBuffer(reader, ref this.boolArrayKeys, ref this.boolArrayKeyIndexes);
                ReadBuffer(reader, ref this.byteArrayKeys, ref this.byteArrayKeyIndexes);
                ReadBuffer(reader, ref this.uint16ArrayKeys, ref this.uint16ArrayKeyIndexes);
                ReadBuffer(reader, ref this.uint32ArrayKeys, ref this.uint32ArrayKeyIndexes);
                ReadBuffer(reader, ref this.uint64ArrayKeys, ref this.uint64ArrayKeyIndexes);
            }
			// Pools come after all key lists, in the same order WriteBuffer used; the pointf and
			// point pools are read per coordinate.
			ReadBuffer(reader, ref this.strings, ref this.stringIndexes); 
			ReadBuffer(reader, ref this.singles, ref this.singleIndexes);
			ReadBuffer(reader, ref this.doubles, ref this.doubleIndexes);
			ReadBuffer(reader, ref this.pointfxs, ref this.pointfxIndexes);
			ReadBuffer(reader, ref this.pointfys, ref this.pointfyIndexes);
			ReadBuffer(reader, ref this.pointfzs, ref this.pointfzIndexes); 
			ReadBuffer(reader, ref this.vectorfs, ref this.vectorfIndexes);
			ReadBuffer(reader, ref this.pointxs, ref this.pointxIndexes);
			ReadBuffer(reader, ref this.pointys, ref this.pointyIndexes);
			ReadBuffer(reader, ref this.pointzs, ref this.pointzIndexes);
			ReadBuffer(reader, ref this.vectors, ref this.vectorIndexes);
            // The string array item pool closes the table block only for a positive format.
            if(format > 0) {
                ReadBuffer(reader, ref this.stringArrayItems, ref this.stringArrayItemIndexes);
            }
		}

		/// <summary>
		/// For a positive format, builds a flag word with one bit per non-empty values dictionary
		/// and writes it as a varint. It then writes only those dictionaries, in bit order.
		/// Example: with only strings and booleans present the flags are 0x101, written as bytes
		/// 0x81 0x02, followed by the string section and then the boolean section. For format zero
		/// no flags are written, the fourteen scalar sections are always written, and array values
		/// are left out.
		/// </summary>
		protected void WriteValues(BinaryWriter writer) {
            if(format > 0) {
                uint flags = 0x00;
                if(this.stringValues != null && this.stringValues.Count > 0) flags |= (uint)0x00000001;
                if(this.singleValues != null && this.singleValues.Count > 0) flags |= (uint)0x00000002;
                if(this.doubleValues != null && this.doubleValues.Count > 0) flags |= (uint)0x00000004;
                if(this.pointfValues != null && this.pointfValues.Count > 0) flags |= (uint)0x00000010; // caution: 0x00000008 not included
                if(this.vectorfValues != null && this.vectorfValues.Count > 0) flags |= (uint)0x00000020;
                if(this.pointValues != null && this.pointValues.Count > 0) flags |= (uint)0x00000040;
                if(this.vectorValues != null && this.vectorValues.Count > 0) flags |= (uint)0x00000080;
                if(this.boolValues != null && this.boolValues.Count > 0) flags |= (uint)0x00000100;
                if(this.byteValues != null && this.byteValues.Count > 0) flags |= (uint)0x00000200;
                if(this.uint16Values != null && this.uint16Values.Count > 0) flags |= (uint)0x00000400;
                if(this.uint32Values != null && this.uint32Values.Count > 0) flags |= (uint)0x00000800;
                if(this.uint64Values != null && this.uint64Values.Count > 0) flags |= (uint)0x00001000;
                if(this.idValues != null && this.idValues.Count > 0) flags |= (uint)0x00002000;
                if(this.objectValues != null && this.objectValues.Count > 0) flags |= (uint)0x00004000;
                if(this.stringArrayValues != null && this.stringArrayValues.Count > 0) flags |= (uint)0x00010000;
                if(this.singleArrayValues != null && this.singleArrayValues.Count > 0) flags |= (uint)0x00020000;
                if(this.doubleArrayValues != null && this.doubleArrayValues.Count > 0) flags |= (uint)0x00040000;
                if(this.boolArrayValues != null && this.boolArrayValues.Count > 0) flags |= (uint)0x00080000;
                if(this.byteArrayValues != null && this.byteArrayValues.Count > 0) flags |= (uint)0x00100000;
                if(this.uint16ArrayValues != null && this.uint16ArrayValues.Count > 0) flags |= (uint)0x00200000;
                if(this.uint32ArrayValues != null && this.uint32ArrayValues.Count > 0) flags |= (uint)0x00400000;
                if(this.uint64ArrayValues != null && this.uint64ArrayValues.Count > 0) flags |= (uint)0x00800000;
                // The flag word precedes all sections so ReadValues knows which of them follow. A
                // null or empty dictionary gets no bit and no section at all.
                WriteUInt32(writer, flags);
                if((flags & (uint)0x00000001) != 0) WriteValues(writer, this.stringValues); 
                if((flags & (uint)0x00000002) != 0) WriteValues(writer, this.singleValues);
                if((flags & (uint)0x00000004) != 0) WriteValues(writer, this.doubleValues); 
                if((flags & (uint)0x00000010) != 0) WriteValues(writer, this.pointfValues); 
                if((flags & (uint)0x00000020) != 0) WriteValues(writer, this.vectorfValues);  
                if((flags & (uint)0x00000040) != 0) WriteValues(writer, this.pointValues); 
                if((flags & (uint)0x00000080) != 0) WriteValues(writer, this.vectorValues); 
                if((flags & (uint)0x00000100) != 0) WriteValues(writer, this.boolValues); 
                if((flags & (uint)0x00000200) != 0) WriteValues(writer, this.byteValues); 
                if((flags & (uint)0x00000400) != 0) WriteValues(writer, this.uint16Values); 
                if((flags & (uint)0x00000800) != 0) WriteValues(writer, this.uint32Values); 
                if((flags & (uint)0x00001000) != 0) WriteValues(writer, this.uint64Values); 
                if((flags & (uint)0x00002000) != 0) WriteValues(writer, this.idValues); 
                if((flags & (uint)0x00004000) != 0) WriteValues(writer, this.objectValues); 
                if((flags & (uint)0x00010000) != 0) WriteValues(writer, this.stringArrayValues); 
                if((flags & (uint)0x00020000) != 0) WriteValues(writer, this.singleArrayValues); 
                if((flags & (uint)0x00040000) != 0) WriteValues(writer, this.doubleArrayValues);  
                if((flags & (uint)0x00080000) != 0) WriteValues(writer, this.boolArrayValues); 
                if((flags & (uint)0x00100000) != 0) WriteValues(writer, this.byteArrayValues); 
                if((flags & (uint)0x00200000) != 0) WriteValues(writer, this.uint16ArrayValues); 
                if((flags & (uint)0x00400000) != 0) WriteValues(writer, this.uint32ArrayValues); 
                if((flags & (uint)0x00800000) != 0) WriteValues(writer, this.uint64ArrayValues); 
            } else {
                WriteValues(writer, this.stringValues); 
                WriteValues(writer, this.singleValues);
                WriteValues(writer, this.doubleValues); 
                WriteValues(writer, this.pointfValues); 
                WriteValues(writer, this.vectorfValues); 
                WriteValues(writer, this.pointValues); 
                WriteValues(writer, this.vectorValues); 
                WriteValues(writer, this.boolValues); 
                WriteValues(writer, this.byteValues); 
                WriteValues(writer, this.uint16Values); 
                WriteValues(writer, this.uint32Values); 
                WriteValues(writer, this.uint64Values); 
                WriteValues(writer, this.idValues); 
                WriteValues(writer, this.objectValues); 
            }
            // Values are dropped after writing, like the tables in WriteBuffer.
            ClearValues();
		}
		/// <summary>
		/// Reads one values section: a varint count, then for each entry a varint key index and the
		/// value in the matching write format. A count of zero leaves the ref target as it was,
		/// which after ClearValues is null. A repeated key index in the stream makes Dictionary.Add
		/// throw ArgumentException.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, ulong[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, ulong[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    ulong[] value = ReadUInt64Array(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array comes back through ReadUInt32Array, so every element takes one to five varint
		/// bytes after the length varint.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, uint[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, uint[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    uint[] value = ReadUInt32Array(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Elements are read as ushort varints of one to three bytes each, matching
		/// WriteUInt16Array.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, ushort[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, ushort[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    ushort[] value = ReadUInt16Array(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array element is one raw byte rather than a varint, matching WriteByteArray.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, byte[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, byte[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    byte[] value = ReadByteArray(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array element is one byte read by BinaryReader.ReadBoolean, matching
		/// WriteBooleanArray.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, bool[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, bool[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    bool[] value = ReadBooleanArray(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array element is 8 little-endian bytes, matching WriteDoubleArray.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, double[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, double[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    double[] value = ReadDoubleArray(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each array element is 4 little-endian bytes, matching WriteSingleArray.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, float[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, float[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    float[] value = ReadSingleArray(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Serves the string array kind, whose elements are positions in stringArrayItems. A -1
		/// written for a null item comes back as -1 because the varint keeps all 32 bits.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, int[]> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, int[]>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    int[] value = ReadIndexArray(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each value is a BinaryFormatter graph read straight from the underlying stream by
		/// ReadObject. The next key index is then read from wherever the formatter stopped, so any
		/// misread graph shifts all later reads.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, object> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, object>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    object value = ReadObject(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Values are ulong varints of up to ten bytes each.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, ulong> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, ulong>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    ulong value = ReadUInt64(reader);
					values.Add(key, value);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Serves both the uint32 kind and the ID kind; each value is a uint varint.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, uint> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, uint>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    uint value = ReadUInt32(reader);
					values.Add(key, value);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each value is a ushort varint of one to three bytes.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, ushort> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, ushort>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    ushort value = ReadUInt16(reader);
					values.Add(key, value);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// The byte value is raw, not a varint, matching WriteByte.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, byte> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, byte>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    byte value = reader.ReadByte(); GC.KeepAlive(this);
					values.Add(key, value);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// The boolean value is one byte, matching WriteBoolean.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, bool> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, bool>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    bool value = reader.ReadBoolean(); GC.KeepAlive(this);
					values.Add(key, value);
				}
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Serves pointf, vectorf, point and vector entries. Each value is three varint positions,
		/// and whether they address one pool or three depends on the kind.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, PointIndex> values) {
            int count = ReadIndex(reader);
            if(0 < count) {
				values = new Dictionary<int, PointIndex>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader);
                    PointIndex value = ReadPointIndex(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Serves the string, single and double kinds, whose values are pool positions; key index
		/// and position are both varints.
		/// </summary>
		void ReadValues(BinaryReader reader, ref Dictionary<int, int> values) {
            int count = ReadIndex(reader);
			if(0 < count) {
				values = new Dictionary<int, int>(count);
                for(; 0 < count; --count) {
                    int key = ReadIndex(reader), value = ReadIndex(reader);
                    values.Add(key, value);
                }
            }
            GC.KeepAlive(this);
		}

		// ReadValues の対：件数（null は 0 件）、続いてキーと値の組
		void WriteValues<T>(BinaryWriter writer, Dictionary<int, T> values, Action<BinaryWriter, T> write) {
            // Example: a dictionary holding {3 → 7}, written with WriteIndex, produces 0x01, 0x03,
            // 0x07: the count, the key index, then the value.
            WriteIndex(writer, values == null ? 0 : values.Count);
            if(values != null) {
                foreach(KeyValuePair<int, T> pair in values) {
                    WriteIndex(writer, pair.Key);
                    write(writer, pair.Value);
                }
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Each overload only picks the element writer that mirrors the ReadValues overload for the
		/// same dictionary type. The pairs must stay in step; for example, ushort values go through
		/// WriteUInt16 and ReadUInt16 varints on both sides.
		/// </summary>
		void WriteValues(BinaryWriter writer, Dictionary<int, int> values) { WriteValues(writer, values, WriteIndex); }
		void WriteValues(BinaryWriter writer, Dictionary<int, PointIndex> values) { WriteValues(writer, values, WritePointIndex); }
		void WriteValues(BinaryWriter writer, Dictionary<int, bool> values) { WriteValues(writer, values, WriteBoolean); }
		void WriteValues(BinaryWriter writer, Dictionary<int, byte> values) { WriteValues(writer, values, WriteByte); }
		void WriteValues(BinaryWriter writer, Dictionary<int, ushort> values) { WriteValues(writer, values, WriteUInt16); }
		void WriteValues(BinaryWriter writer, Dictionary<int, uint> values) { WriteValues(writer, values, WriteUInt32); }
		void WriteValues(BinaryWriter writer, Dictionary<int, ulong> values) { WriteValues(writer, values, WriteUInt64); }
		/// <summary>
		/// Objects go through WriteObject, so each value here is a full BinaryFormatter graph in
		/// the stream.
		/// </summary>
		void WriteValues(BinaryWriter writer, Dictionary<int, object> values) { WriteValues(writer, values, WriteObject); }
		/// <summary>
		/// Used for string arrays: each stored array of pool positions is written as a length
		/// varint followed by one varint per position.
		/// </summary>
		void WriteValues(BinaryWriter writer, Dictionary<int, int[]> values) { WriteValues(writer, values, WriteIndexArray); }
		void WriteValues(BinaryWriter writer, Dictionary<int, float[]> values) { WriteValues(writer, values, WriteSingleArray); }
		void WriteValues(BinaryWriter writer, Dictionary<int, double[]> values) { WriteValues(writer, values, WriteDoubleArray); }
		void WriteValues(BinaryWriter writer, Dictionary<int, bool[]> values) { WriteValues(writer, values, WriteBooleanArray); }
		void WriteValues(BinaryWriter writer, Dictionary<int, byte[]> values) { WriteValues(writer, values, WriteByteArray); }
		void WriteValues(BinaryWriter writer, Dictionary<int, ushort[]> values) { WriteValues(writer, values, WriteUInt16Array); }
		void WriteValues(BinaryWriter writer, Dictionary<int, uint[]> values) { WriteValues(writer, values, WriteUInt32Array); }
		void WriteValues(BinaryWriter writer, Dictionary<int, ulong[]> values) { WriteValues(writer, values, WriteUInt64Array); }

		/// <summary>
		/// Must run with the writer's format value and start exactly where the values sections
		/// begin. With a positive format it reads the flag word, then only the flagged sections, in
		/// the same bit order WriteValues used; kinds without a bit stay null after the clear. With
		/// format zero it reads the fourteen scalar sections in order.
		/// </summary>
		protected void ReadValues(BinaryReader reader) {
            ClearValues();
            if(format > 0) {
                // Only the bits tested below trigger a read, so the order of these tests is the
                // section order in the stream.
                uint flags = ReadUInt32(reader);
                if((flags & (uint)0x00000001) != 0) ReadValues(reader, ref this.stringValues); 
                if((flags & (uint)0x00000002) != 0) ReadValues(reader, ref this.singleValues);
                if((flags & (uint)0x00000004) != 0) ReadValues(reader, ref this.doubleValues); 
                if((flags & (uint)0x00000010) != 0) ReadValues(reader, ref this.pointfValues); 
                if((flags & (uint)0x00000020) != 0) ReadValues(reader, ref this.vectorfValues);  
                if((flags & (uint)0x00000040) != 0) ReadValues(reader, ref this.pointValues); 
                if((flags & (uint)0x00000080) != 0) ReadValues(reader, ref this.vectorValues); 
                if((flags & (uint)0x00000100) != 0) ReadValues(reader, ref this.boolValues); 
                if((flags & (uint)0x00000200) != 0) ReadValues(reader, ref this.byteValues); 
                if((flags & (uint)0x00000400) != 0) ReadValues(reader, ref this.uint16Values); 
                if((flags & (uint)0x00000800) != 0) ReadValues(reader, ref this.uint32Values); 
                if((flags & (uint)0x00001000) != 0) ReadValues(reader, ref this.uint64Values); 
                if((flags & (uint)0x00002000) != 0) ReadValues(reader, ref this.idValues); 
                if((flags & (uint)0x00004000) != 0) ReadValues(reader, ref this.objectValues); 
                if((flags & (uint)0x00010000) != 0) ReadValues(reader, ref this.stringArrayValues); 
                if((flags & (uint)0x00020000) != 0) ReadValues(reader, ref this.singleArrayValues); 
                if((flags & (uint)0x00040000) != 0) ReadValues(reader, ref this.doubleArrayValues);  
                if((flags & (uint)0x00080000) != 0) ReadValues(reader, ref this.boolArrayValues); 
                if((flags & (uint)0x00100000) != 0) ReadValues(reader, ref this.byteArrayValues); 
                if((flags & (uint)0x00200000) != 0) ReadValues(reader, ref this.uint16ArrayValues); 
                if((flags & (uint)0x00400000) != 0) ReadValues(reader, ref this.uint32ArrayValues); 
                if((flags & (uint)0x00800000) != 0) ReadValues(reader, ref this.uint64ArrayValues); 
            } else {
                ReadValues(reader, ref this.stringValues);
                ReadValues(reader, ref this.singleValues);
                ReadValues(reader, ref this.doubleValues);
                ReadValues(reader, ref this.pointfValues);
                ReadValues(reader, ref this.vectorfValues);
                ReadValues(reader, ref this.pointValues);
                ReadValues(reader, ref this.vectorValues);
                ReadValues(reader, ref this.boolValues);
                ReadValues(reader, ref this.byteValues);
                ReadValues(reader, ref this.uint16Values);
                ReadValues(reader, ref this.uint32Values);
                ReadValues(reader, ref this.uint64Values);
                ReadValues(reader, ref this.idValues);
                ReadValues(reader, ref this.objectValues);
            }
		}

		/// <summary>
		/// Counts use the same varint as indexes; ReadCount is the pair.
		/// </summary>
		protected void WriteCount(BinaryWriter writer, int count) {
			WriteIndex(writer, count);
		}

		/// <summary>
		/// Writes the int as an unsigned little-endian base-128 varint: seven bits per byte, lowest
		/// first, with the high bit set on every byte but the last. Example: 300 is 0x12C, giving
		/// 0xAC then 0x02, and 0 gives the single byte 0x00. A negative int is taken as its uint
		/// bit pattern, so -1 takes five bytes FF FF FF FF 0F, which ReadIndex turns back into -1.
		/// </summary>
		protected void WriteIndex(BinaryWriter writer, int index) {
            // The cast keeps the 32-bit pattern, so the loop ends after at most five bytes.
            uint number = (uint)index; 
            while(true) {
                byte val = (byte)(number & 0x7f);
				number >>= 7;
                if(number != 0) val |= (byte)(0x80);
				writer.Write(val);
                if(number == 0) break;
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Three varints in X, Y, Z order; ReadPointIndex reads them back the same way.
		/// </summary>
		protected void WritePointIndex(BinaryWriter writer, PointIndex index) {
			WriteIndex(writer, index.X);
			WriteIndex(writer, index.Y);
			WriteIndex(writer, index.Z);
		}

		/// <summary>
		/// BinaryWriter's string form: a 7-bit encoded byte length, then the string's bytes in the
		/// writer's encoding. BinaryReader.ReadString reads it back, and a null value makes
		/// BinaryWriter throw ArgumentNullException.
		/// </summary>
		protected void WriteString(BinaryWriter writer, string value) {
			writer.Write(value); GC.KeepAlive(this);
		}

		/// <summary>
		/// Fixed four bytes, little-endian, as BinaryWriter writes every float.
		/// </summary>
		protected void WriteSingle(BinaryWriter writer, float value) {
			writer.Write(value); GC.KeepAlive(this);
		}

		/// <summary>
		/// Fixed eight bytes, little-endian.
		/// </summary>
		protected void WriteDouble(BinaryWriter writer, double value) {
			writer.Write(value); GC.KeepAlive(this);
		}

		/// <summary>
		/// One byte, 1 for true and 0 for false.
		/// </summary>
		protected void WriteBoolean(BinaryWriter writer, bool value) {
			writer.Write(value); GC.KeepAlive(this);
		}

		/// <summary>
		/// One raw byte; unlike the unsigned integer writers, no varint is used.
		/// </summary>
		protected void WriteByte(BinaryWriter writer, byte value) {
			writer.Write(value); GC.KeepAlive(this);
		}

		/// <summary>
		/// Same varint loop as WriteIndex on a ushort, so at most three bytes. Example: 0xFFFF
		/// gives FF FF 03.
		/// </summary>
		protected void WriteUInt16(BinaryWriter writer, ushort value) {
            while(true) {
                byte val = (byte)(value & 0x007f);
				value >>= 7;
				if (value != 0) val |= (byte)(0x80);
				writer.Write(val);
				if (value == 0) break;
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Same varint loop on a uint, at most five bytes. Example: 128 gives 0x80 then 0x01.
		/// </summary>
		protected void WriteUInt32(BinaryWriter writer, uint value) {
            while(true) {
                byte val = (byte)(value & 0x7f);
				value >>= 7;
                if(value != 0) val |= (byte)(0x80);
				writer.Write(val);
                if(value == 0) break;
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Same varint loop on a ulong, at most ten bytes for the full 64 bits.
		/// </summary>
		protected void WriteUInt64(BinaryWriter writer, ulong value) {
            while(true) {
                byte val = (byte)(value & 0x7f);
				value >>= 7;
                if(value != 0) val |= (byte)(0x80);
				writer.Write(val);
                if(value == 0) break;
            }
            GC.KeepAlive(this);
		}

		/// <summary>
		/// Serializes the whole graph with BinaryFormatter directly into the writer's underlying
		/// stream at its current position. No length is written before it, so the reader relies on
		/// BinaryFormatter to stop at the end of the graph. A type BinaryFormatter cannot serialize
		/// fails here, at write time, not when it is added.
		/// </summary>
		protected void WriteObject(BinaryWriter writer, object @object) {
			new BinaryFormatter().Serialize(writer.BaseStream, @object); GC.KeepAlive(this);
		}

		/// <summary>
		/// Length as a varint, then each int as a varint, so a -1 marker takes five bytes. The
		/// array must not be null, because its Length is read first; the Add methods refuse null
		/// arrays before storing them.
		/// </summary>
		protected void WriteIndexArray(BinaryWriter writer, int[] indexArray) {
            WriteIndex(writer, indexArray.Length);
            for(int item = 0; item < indexArray.Length; ++item) WriteIndex(writer, indexArray[item]);
		}

		/// <summary>
		/// Length varint followed by each string in BinaryWriter form; ReadStringArray is its pair.
		/// A null item makes BinaryWriter throw ArgumentNullException.
		/// </summary>
		protected void WriteStringArray(BinaryWriter writer, string[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) { writer.Write(valueArray[item]); GC.KeepAlive(this); }
		}

		/// <summary>
		/// Length varint followed by each float as four little-endian bytes.
		/// </summary>
		protected void WriteSingleArray(BinaryWriter writer, float[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) { float value = valueArray[item]; writer.Write(value); GC.KeepAlive(this); }
		}

		/// <summary>
		/// Length varint followed by each double as eight little-endian bytes.
		/// </summary>
		protected void WriteDoubleArray(BinaryWriter writer, double[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) {writer.Write(valueArray[item]); GC.KeepAlive(this);}
		}

		/// <summary>
		/// Length varint followed by one byte per boolean.
		/// </summary>
		protected void WriteBooleanArray(BinaryWriter writer, bool[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) {writer.Write(valueArray[item]); GC.KeepAlive(this);}
		}

		/// <summary>
		/// Length varint followed by the bytes one by one, matching ReadByteArray.
		/// </summary>
		protected void WriteByteArray(BinaryWriter writer, byte[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) {writer.Write(valueArray[item]); GC.KeepAlive(this);}
		}

		/// <summary>
		/// Length varint followed by one ushort varint per element.
		/// </summary>
		protected void WriteUInt16Array(BinaryWriter writer, ushort[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) WriteUInt16(writer, valueArray[item]);
		}

		/// <summary>
		/// Length varint followed by one uint varint per element.
		/// </summary>
		protected void WriteUInt32Array(BinaryWriter writer, uint[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) WriteUInt32(writer, valueArray[item]);
		}

		/// <summary>
		/// Length varint followed by one ulong varint per element.
		/// </summary>
		protected void WriteUInt64Array(BinaryWriter writer, ulong[] valueArray) {
            WriteIndex(writer, valueArray.Length);
            for(int item = 0; item < valueArray.Length; ++item) WriteUInt64(writer, valueArray[item]);
		}

		/// <summary>
		/// Counts share the index varint, so a count written by WriteCount is read here.
		/// </summary>
		protected int ReadCount(BinaryReader reader) {
			return ReadIndex(reader);
		}

		/// <summary>
		/// Reassembles a WriteIndex varint by OR-ing each byte's low seven bits at shifts 0, 7, 14
		/// and so on, until a byte without the high bit. Example: 0xAC 0x02 gives 0x2C | (2
		/// &lt;&lt; 7) = 300. The final cast to int restores a negative value from its 32-bit
		/// pattern. If the stream ends first, ReadByte throws EndOfStreamException.
		/// </summary>
		protected int ReadIndex(BinaryReader reader) {
            int shift = 0; uint number = 0;
            byte val;
            do {
                val = reader.ReadByte(); GC.KeepAlive(this);
                number |= ((uint)val & 0x7f) << shift;
				shift += 7;
            } while((val & 0x80) != 0);
            GC.KeepAlive(this);
            return (int)number;
		}

        /// <summary>
        /// Reads the three varints written by WritePointIndex into a new struct, X first.
        /// </summary>
        protected PointIndex ReadPointIndex(BinaryReader reader) {
            PointIndex pointIndex = new PointIndex();
			pointIndex.X = ReadIndex(reader);
			pointIndex.Y = ReadIndex(reader);
			pointIndex.Z = ReadIndex(reader);
			return pointIndex;
		}

		/// <summary>
		/// Reads BinaryWriter's length-prefixed string form.
		/// </summary>
		protected string ReadString(BinaryReader reader) {
			string @string = reader.ReadString(); GC.KeepAlive(this);
            return @string;
		}

		/// <summary>
		/// Four little-endian bytes.
		/// </summary>
		protected float ReadSingle(BinaryReader reader) {
			float single = reader.ReadSingle(); GC.KeepAlive(this);
            return single;
		}

		/// <summary>
		/// Eight little-endian bytes.
		/// </summary>
		protected double ReadDouble(BinaryReader reader) {
			double @double = reader.ReadDouble(); GC.KeepAlive(this);
            return @double;
		}

		/// <summary>
		/// One byte; BinaryReader treats any nonzero byte as true.
		/// </summary>
		protected bool ReadBoolean(BinaryReader reader) {
			bool boolean = reader.ReadBoolean(); GC.KeepAlive(this);
            return boolean;
		}

		/// <summary>
		/// One raw byte, the pair of WriteByte.
		/// </summary>
		protected byte ReadByte(BinaryReader reader) {
			byte @byte = reader.ReadByte(); GC.KeepAlive(this);
            return @byte;
		}

		/// <summary>
		/// Same scheme as ReadIndex for a ushort. Example: FF FF 03 gives 0x7F | (0x7F &lt;&lt; 7)
		/// | (3 &lt;&lt; 14) = 0xFFFF.
		/// </summary>
		protected ushort ReadUInt16(BinaryReader reader) {
            int shift = 0; ushort number = 0;
            byte val;
            do {
                val = reader.ReadByte(); GC.KeepAlive(this);
                // The shift is done in int and then cut back to ushort on each pass, so bits above
                // 16 are dropped.
                number = (ushort)(((val & 0x7f) << shift) | number);
                shift += 7;
            } while((val & 0x80) != 0);
            GC.KeepAlive(this);
            return number;
		}

		/// <summary>
		/// Same scheme as ReadIndex, returning the uint without the cast to int.
		/// </summary>
		protected uint ReadUInt32(BinaryReader reader) {
            int shift = 0; uint number = 0;
            byte val;
            do {
                val = reader.ReadByte(); GC.KeepAlive(this);
                number |= ((uint)val & 0x7f) << shift;
                shift += 7;
            } while((val & 0x80) != 0);
            GC.KeepAlive(this);
            return number;
		}

		/// <summary>
		/// Same scheme for a ulong, up to ten bytes.
		/// </summary>
		protected ulong ReadUInt64(BinaryReader reader) {
            uint shift = 0; ulong number = 0;
            byte val;
            do {
                val = reader.ReadByte(); GC.KeepAlive(this);
                // The byte is widened to ulong before shifting, so chunks at shift 35 and above
                // keep their bits. The counter is cast because C# takes an int shift count.
                number |= ((ulong)val & 0x7f) << (int)shift;
                shift += 7;
            } while((val & 0x80) != 0);
            GC.KeepAlive(this);
            return number;
		}

		/// <summary>
		/// Attaches ObjectBinder before deserializing one graph from the reader's underlying
		/// stream, so name resolution for every type in the graph goes through BindToType. The
		/// stream position after the call is where the formatter stopped.
		/// </summary>
		protected object ReadObject(BinaryReader reader) {
			object @object = new BinaryFormatter { Binder = new ObjectBinder() }.Deserialize(reader.BaseStream); GC.KeepAlive(this);
			return @object;
		}

		/// <summary>
		/// Reads the length varint, allocates exactly that many ints, then reads each as a varint.
		/// A length of 0 yields an empty array, not null.
		/// </summary>
		protected int[] ReadIndexArray(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            int[] indexArray = new int[count];
            for(; index < count; ++index)indexArray[index] = ReadIndex(reader);
			return indexArray;
		}

		/// <summary>
		/// Length varint, then each string in BinaryReader.ReadString form; pairs with
		/// WriteStringArray.
		/// </summary>
		protected string[] ReadStringArray(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            string[] valueArray = new string[count];
            for(; index < count; ++index) {
                string value = reader.ReadString(); GC.KeepAlive(this);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// The array size comes from the length varint, so the allocation happens before any
		/// element is read; each element is then four bytes.
		/// </summary>
		protected float[] ReadSingleArray(BinaryReader reader) {
            int count = ReadIndex(reader), 
                index = 0;
            float[] valueArray = new float[count];
            for(; index < count; ++index) {
                float value = reader.ReadSingle(); GC.KeepAlive(this);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then eight bytes per element.
		/// </summary>
		protected double[] ReadDoubleArray(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            double[] valueArray = new double[count];
            for(; index < count; ++index) {
                double value = reader.ReadDouble(); GC.KeepAlive(this);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then one byte per element.
		/// </summary>
		protected bool[] ReadBooleanArray(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            bool[] valueArray = new bool[count];
            for(; index < count; ++index) {
                bool value = reader.ReadBoolean(); GC.KeepAlive(this);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then the raw bytes one at a time.
		/// </summary>
		protected byte[] ReadByteArray(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            byte[] valueArray = new byte[count];
            for(; index < count; ++index) {
                byte value = reader.ReadByte(); GC.KeepAlive(this);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then one ushort varint per element.
		/// </summary>
		protected ushort[] ReadUInt16Array(BinaryReader reader) {
            int count = ReadIndex(reader), 
                index = 0;
            ushort[] valueArray = new ushort[count];
            for(; index < count; ++index) {
                ushort value = ReadUInt16(reader);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then one uint varint per element.
		/// </summary>
		protected uint[] ReadUInt32Array(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            uint[] valueArray = new uint[count];
            for(; index < count; ++index) {
                uint value = ReadUInt32(reader);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Length varint, then one ulong varint per element.
		/// </summary>
		protected ulong[] ReadUInt64Array(BinaryReader reader) {
            int count = ReadIndex(reader),
                index = 0;
            ulong[] valueArray = new ulong[count];
            for(; index < count; ++index) {
                ulong value = ReadUInt64(reader);
                valueArray[index] = value;
            }
            return valueArray;
		}

		/// <summary>
		/// Interns a string in the first general table and returns its position. A new string is
		/// appended and gets the next position, and a known string returns its first position;
		/// interning "a", "b", "a" returns 0, 1, 0. Tables are created on first use, so this also
		/// works after a write has cleared them. The value must not be null, because the dictionary
		/// lookup throws ArgumentNullException on a null key.
		/// </summary>
		protected int Value1ToIndex(string value){
            if(buffer1 == null) buffer1 = new List<string>();
            if(buffer1Indexes == null) buffer1Indexes = new Dictionary<string, int>();
            int index = KeyToIndex(buffer1, buffer1Indexes, value); 
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Reverse of Value1ToIndex. It returns null when the table is absent or the index is
        /// negative or past the end, so a null result does not tell those cases apart.
        /// </summary>
        protected string IndexToValue1(int index) {
            List<string> buffer = this.buffer1;
            if(buffer != null && index >= 0 && index < buffer.Count) {
                string value = buffer1[index]; GC.KeepAlive(this);
                return value;
            } GC.KeepAlive(this);
            return null;
        }

		/// <summary>
		/// Same interning as Value1ToIndex on the second table. Positions from different tables are
		/// unrelated.
		/// </summary>
		protected int Value2ToIndex(string value){
            if(buffer2 == null) buffer2 = new List<string>();
            if(buffer2Indexes == null) buffer2Indexes = new Dictionary<string, int>();
            int index = KeyToIndex(buffer2, buffer2Indexes, value); 
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Reverse lookup in the second table, with the same null result for an absent table or an
        /// index out of range.
        /// </summary>
        protected string IndexToValue2(int index) {
            List<string> buffer = this.buffer2;
            if(buffer != null && index >= 0 && index < buffer.Count) {
                string value = buffer2[index]; GC.KeepAlive(this);
                return value;
            } GC.KeepAlive(this);
            return null;
        }

		/// <summary>
		/// Same interning on the third table.
		/// </summary>
		protected int Value3ToIndex(string value){
            if(buffer3 == null) buffer3 = new List<string>();
            if(buffer3Indexes == null) buffer3Indexes = new Dictionary<string, int>();
            int index = KeyToIndex(buffer3, buffer3Indexes, value); 
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Reverse lookup in the third table.
        /// </summary>
        protected string IndexToValue3(int index) {
            List<string> buffer = this.buffer3;
            if(buffer != null && index >= 0 && index < buffer.Count) {
                string value = buffer3[index]; GC.KeepAlive(this);
                return value;
            } GC.KeepAlive(this);
            return null;
        }

		/// <summary>
		/// Same interning on the fourth table.
		/// </summary>
		protected int Value4ToIndex(string value){
            if(buffer4 == null) buffer4 = new List<string>();
            if(buffer4Indexes == null) buffer4Indexes = new Dictionary<string, int>();
            int index = KeyToIndex(buffer4, buffer4Indexes, value); 
            GC.KeepAlive(this);
            return index;
        }

        /// <summary>
        /// Reverse lookup in the fourth table.
        /// </summary>
        protected string IndexToValue4(int index) {
            List<string> buffer = this.buffer4;
            if(buffer != null && index >= 0 && index < buffer.Count) {
                string value = buffer4[index]; GC.KeepAlive(this);
                return value;
            } GC.KeepAlive(this);
            return null;
        }

		/// <summary>
		/// Records a string under a key. The key is interned in the string key list, the value in
		/// the shared strings pool, and stringValues maps the key index to the pool position, so
		/// equal strings under different keys share one pool slot. It returns false without changes
		/// for a null or empty key or a null value; an empty string value is accepted.
		/// </summary>
		protected bool AddString(string key, string value) {
            if(string.IsNullOrEmpty(key) || value == null) { GC.KeepAlive(this); return false; }
            if(strings == null) strings = new List<string>();
            if(stringIndexes == null) stringIndexes = new Dictionary<string, int>();
			if(stringValues == null) stringValues = new Dictionary<int, int>();
            if(stringKeys == null) stringKeys = new List<string>();
            if(stringKeyIndexes == null) stringKeyIndexes = new Dictionary<string, int>();
            // Example: AddString("a", "x") then AddString("b", "x") give key indexes 0 and 1, both
            // mapped to pool position 0.
            int keyIndex = KeyToIndex(stringKeys, stringKeyIndexes, key), valueIndex;
            if(!stringIndexes.TryGetValue(value, out valueIndex)) {
                valueIndex = strings.Count; strings.Add(value); stringIndexes[value] = valueIndex;
            }
			// Dictionary.Add throws ArgumentException when this key already has a string value, so
			// a key can be set once per kind until values are cleared. The key and value interned
			// above stay in their tables when that happens.
			stringValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same scheme as AddString with the float pool. Any float is accepted; only the key is
		/// checked.
		/// </summary>
		protected bool AddSingle(string key, float value) {
			if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(singles == null) singles = new List<float>();
            if(singleIndexes == null) singleIndexes = new Dictionary<float, int>();
			if(singleValues == null) singleValues = new Dictionary<int, int>();
            if(singleKeys == null) singleKeys = new List<string>();
            if(singleKeyIndexes == null) singleKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(singleKeys, singleKeyIndexes, key), valueIndex;
            if(!singleIndexes.TryGetValue(value, out valueIndex)) {
                valueIndex = singles.Count; singles.Add(value); singleIndexes[value] = valueIndex;
            }
			// A second float under the same key throws here, like AddString.
			singleValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same scheme with the double pool; a repeated key throws ArgumentException at the Add
		/// below.
		/// </summary>
		protected bool AddDouble(string key, double value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
            if(doubles == null) doubles = new List<double>();
            if(doubleIndexes == null) doubleIndexes = new Dictionary<double, int>();
			if(doubleValues == null) doubleValues = new Dictionary<int, int>();
            if(doubleKeys == null) doubleKeys = new List<string>();
            if(doubleKeyIndexes == null) doubleKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(doubleKeys, doubleKeyIndexes, key), valueIndex;
            if(!doubleIndexes.TryGetValue(value, out valueIndex)) {
                valueIndex = doubles.Count; doubles.Add(value); doubleIndexes[value] = valueIndex;
            }
			doubleValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Pools each coordinate separately: X in pointfxs, Y in pointfys, Z in pointfzs, each with
		/// its own numbering. It stores the three positions as one PointIndex. Example: adding
		/// (1,2,3) then (1,5,3) yields PointIndex (0,0,0) and then (0,1,0).
		/// </summary>
		protected bool AddPointF(string key, Math.PointF point) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(pointfxs == null) pointfxs = new List<float>();
            if(pointfys == null) pointfys = new List<float>();
            if(pointfzs == null) pointfzs = new List<float>();
			if(pointfxIndexes == null) pointfxIndexes = new Dictionary<float, int>();
            if(pointfyIndexes == null) pointfyIndexes = new Dictionary<float, int>();
            if(pointfzIndexes == null) pointfzIndexes = new Dictionary<float, int>();
			if(pointfValues == null) pointfValues = new Dictionary<int, PointIndex>();
            if(pointfKeys == null) pointfKeys = new List<string>();
            if(pointfKeyIndexes == null) pointfKeyIndexes = new Dictionary<string, int>();
            float value;
            PointIndex valueIndex;
            int keyIndex = KeyToIndex(pointfKeys, pointfKeyIndexes, key);
            valueIndex = new PointIndex();
            value = point.X;
            // TryGetValue writes a found position straight into the struct field. On a miss the
            // field is then set to the new pool slot.
            if(!pointfxIndexes.TryGetValue(value, out valueIndex.X)) {
                valueIndex.X = pointfxs.Count; pointfxs.Add(value); pointfxIndexes[value] = valueIndex.X;
            }
            value = point.Y;
            if(!pointfyIndexes.TryGetValue(value, out valueIndex.Y)) {
                valueIndex.Y = pointfys.Count; pointfys.Add(value); pointfyIndexes[value] = valueIndex.Y;
            }
            value = point.Z;
            if(!pointfzIndexes.TryGetValue(value, out valueIndex.Z)) {
                valueIndex.Z = pointfzs.Count; pointfzs.Add(value); pointfzIndexes[value] = valueIndex.Z;
            }
			pointfValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Unlike AddPointF, all three components go into the single vectorfs pool, so equal
		/// numbers share one slot across X, Y and Z. Example: (1,1,2) on an empty pool stores
		/// vectorfs [1, 2] and PointIndex (0,0,1).
		/// </summary>
		protected bool AddVectorF(string key, Math.PointF vector) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(vectorfs == null) vectorfs = new List<float>();
			if(vectorfIndexes == null) vectorfIndexes = new Dictionary<float, int>();
			if(vectorfValues == null) vectorfValues = new Dictionary<int, PointIndex>();
            if(vectorfKeys == null) vectorfKeys = new List<string>();
            if(vectorfKeyIndexes == null) vectorfKeyIndexes = new Dictionary<string, int>();
            float value;
            PointIndex valueIndex;
            int keyIndex = KeyToIndex(vectorfKeys, vectorfKeyIndexes, key);
            valueIndex = new PointIndex();
            value = vector.X;
            if(!vectorfIndexes.TryGetValue(value, out valueIndex.X)) {
                valueIndex.X = vectorfs.Count; vectorfs.Add(value); vectorfIndexes[value] = valueIndex.X;
            }
            value = vector.Y;
            if(!vectorfIndexes.TryGetValue(value, out valueIndex.Y)) {
                valueIndex.Y = vectorfs.Count; vectorfs.Add(value); vectorfIndexes[value] = valueIndex.Y;
            }
            value = vector.Z;
            if(!vectorfIndexes.TryGetValue(value, out valueIndex.Z)) {
                valueIndex.Z = vectorfs.Count; vectorfs.Add(value); vectorfIndexes[value] = valueIndex.Z;
            }
			vectorfValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Double counterpart of AddPointF, with separate X, Y and Z pools, each numbered on its
		/// own.
		/// </summary>
		protected bool AddPoint(string key, Math.Point point) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(pointxs == null) pointxs = new List<double>();
			if(pointxIndexes == null) pointxIndexes = new Dictionary<double, int>();
			if(pointys == null) pointys = new List<double>();
			if(pointyIndexes == null) pointyIndexes = new Dictionary<double, int>();
			if(pointzs == null) pointzs = new List<double>();
			if(pointzIndexes == null) pointzIndexes = new Dictionary<double, int>();
			if(pointValues == null) pointValues = new Dictionary<int, PointIndex>();
            if(pointKeys == null) pointKeys = new List<string>();
            if(pointKeyIndexes == null) pointKeyIndexes = new Dictionary<string, int>();
            double value;
            PointIndex valueIndex;
            int keyIndex = KeyToIndex(pointKeys, pointKeyIndexes, key);
            valueIndex = new PointIndex();
            value = point.X;
            if(!pointxIndexes.TryGetValue(value, out valueIndex.X)) {
                valueIndex.X = pointxs.Count; pointxs.Add(value); pointxIndexes[value] = valueIndex.X;
            }
            value = point.Y;
            if(!pointyIndexes.TryGetValue(value, out valueIndex.Y)) {
                valueIndex.Y = pointys.Count; pointys.Add(value); pointyIndexes[value] = valueIndex.Y;
            }
            value = point.Z;
            if(!pointzIndexes.TryGetValue(value, out valueIndex.Z)) {
                valueIndex.Z = pointzs.Count; pointzs.Add(value); pointzIndexes[value] = valueIndex.Z;
            }
			pointValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Double counterpart of AddVectorF: one shared pool for all components. Example: (0.5, 2,
		/// 0.5) on an empty pool stores [0.5, 2] and PointIndex (0,1,0).
		/// </summary>
		protected bool AddVector(string key, Math.Point vector) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(vectors == null) vectors = new List<double>();
			if(vectorIndexes == null) vectorIndexes = new Dictionary<double, int>();
			if(vectorValues == null) vectorValues = new Dictionary<int, PointIndex>();
            if(vectorKeys == null) vectorKeys = new List<string>();
            if(vectorKeyIndexes == null) vectorKeyIndexes = new Dictionary<string, int>();
            double value;
            PointIndex valueIndex;
            int keyIndex = KeyToIndex(vectorKeys, vectorKeyIndexes, key);
            valueIndex = new PointIndex();
            value = vector.X;
            if(!vectorIndexes.TryGetValue(value, out valueIndex.X)) {
                valueIndex.X = vectors.Count; vectors.Add(value); vectorIndexes[value] = valueIndex.X;
            }
            value = vector.Y;
            if(!vectorIndexes.TryGetValue(value, out valueIndex.Y)) {
                valueIndex.Y = vectors.Count; vectors.Add(value); vectorIndexes[value] = valueIndex.Y;
            }
            value = vector.Z;
            if(!vectorIndexes.TryGetValue(value, out valueIndex.Z)) {
                valueIndex.Z = vectors.Count; vectors.Add(value); vectorIndexes[value] = valueIndex.Z;
            }
			vectorValues.Add(keyIndex, valueIndex);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Kinds without a pool store the value itself under the key index, so only the key is
		/// interned. A repeated key throws ArgumentException at the Add.
		/// </summary>
		protected bool AddBoolean(string key, bool value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(boolValues == null) boolValues = new Dictionary<int, bool>();
            if(boolKeys == null) boolKeys = new List<string>();
            if(boolKeyIndexes == null) boolKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(boolKeys, boolKeyIndexes, key);
			boolValues.Add(keyIndex, value);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same raw-value scheme; the byte is later written as one raw byte.
		/// </summary>
		protected bool AddByte(string key, byte value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(byteValues == null) byteValues = new Dictionary<int, byte>();
            if(byteKeys == null) byteKeys = new List<string>();
            if(byteKeyIndexes == null) byteKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(byteKeys, byteKeyIndexes, key);
			byteValues.Add(keyIndex, value);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same raw-value scheme; the value is later written as a ushort varint.
		/// </summary>
		protected bool AddUInt16(string key, ushort value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(uint16Values == null) uint16Values = new Dictionary<int, ushort>();
            if(uint16Keys == null) uint16Keys = new List<string>();
            if(uint16KeyIndexes == null) uint16KeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint16Keys, uint16KeyIndexes, key);
			uint16Values.Add(keyIndex, value);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same raw-value scheme; the value is later written as a uint varint.
		/// </summary>
		protected bool AddUInt32(string key, uint value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(uint32Values == null) uint32Values = new Dictionary<int, uint>();
            if(uint32Keys == null) uint32Keys = new List<string>();
            if(uint32KeyIndexes == null) uint32KeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint32Keys, uint32KeyIndexes, key);
			uint32Values.Add(keyIndex, value);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same raw-value scheme; the value is later written as a ulong varint.
		/// </summary>
		protected bool AddUInt64(string key, ulong value) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(uint64Values == null) uint64Values = new Dictionary<int, ulong>();
            if(uint64Keys == null) uint64Keys = new List<string>();
            if(uint64KeyIndexes == null) uint64KeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint64Keys, uint64KeyIndexes, key);
			uint64Values.Add(keyIndex, value);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Kept in its own key list and values dictionary, apart from the uint32 kind, so the same
		/// key can hold both an ID and a uint32 value. It is written as a uint varint.
		/// </summary>
		protected bool AddID(string key, uint id) {
            if(string.IsNullOrEmpty(key)) { GC.KeepAlive(this); return false; }
			if(idValues == null) idValues = new Dictionary<int, uint>();
            if(idKeys == null) idKeys = new List<string>();
            if(idKeyIndexes == null) idKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(idKeys, idKeyIndexes, key);
			idValues.Add(keyIndex, id);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the reference itself and serializes nothing until WriteValues runs WriteObject on
		/// it. It returns false for a null object or an empty key.
		/// </summary>
		protected bool AddObject(string key, object @object) {
            if(string.IsNullOrEmpty(key) || @object == null) { GC.KeepAlive(this); return false; }
			if(objectValues == null) objectValues = new Dictionary<int, object>();
            if(objectKeys == null) objectKeys = new List<string>();
            if(objectKeyIndexes == null) objectKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(objectKeys, objectKeyIndexes, key);
			objectValues.Add(keyIndex, @object);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Interns each non-null item in stringArrayItems and stores the array as positions, with
		/// -1 for a null item; the key is interned only after all items. Example: ["x", null, "x"]
		/// on an empty pool stores [0, -1, 0] with one pool entry. A null array or empty key
		/// returns false, and an empty array is stored as an empty position array.
		/// </summary>
		protected bool AddStringArray(string key, string[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
            if(stringArrayItems == null) stringArrayItems = new List<string>();
            if(stringArrayItemIndexes == null) stringArrayItemIndexes = new Dictionary<string, int>();
			if(stringArrayValues == null) stringArrayValues = new Dictionary<int, int[]>();
            if(stringArrayKeys == null) stringArrayKeys = new List<string>();
            if(stringArrayKeyIndexes == null) stringArrayKeyIndexes = new Dictionary<string, int>();
            int valueIndex; 
            int[] valueIndexArray = new int[valueArray.Length];
            for(int item = 0; item < valueArray.Length; ++item) {
                if(valueArray[item] != null) {
                    if(!stringArrayItemIndexes.TryGetValue(valueArray[item], out valueIndex)) {
                        valueIndex = stringArrayItems.Count; stringArrayItems.Add(valueArray[item]); stringArrayItemIndexes[valueArray[item]] = valueIndex;
                    }
                    valueIndexArray[item] = valueIndex;
                } else {
                    valueIndexArray[item] = -1;
                }
            }
            int keyIndex = KeyToIndex(stringArrayKeys, stringArrayKeyIndexes, key);
			stringArrayValues.Add(keyIndex, valueIndexArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's array reference itself, not a copy. Later changes to that array
		/// before WriteValues change what is written and what GetSingleArray returns. A null array
		/// or empty key returns false.
		/// </summary>
		protected bool AddSingleArray(string key, float[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(singleArrayValues == null) singleArrayValues = new Dictionary<int, float[]>();
            if(singleArrayKeys == null) singleArrayKeys = new List<string>();
            if(singleArrayKeyIndexes == null) singleArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(singleArrayKeys, singleArrayKeyIndexes, key);
			singleArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's double array reference as given, under the same rules as
		/// AddSingleArray.
		/// </summary>
		protected bool AddDoubleArray(string key, double[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(doubleArrayValues == null) doubleArrayValues = new Dictionary<int, double[]>();
            if(doubleArrayKeys == null) doubleArrayKeys = new List<string>();
            if(doubleArrayKeyIndexes == null) doubleArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(doubleArrayKeys, doubleArrayKeyIndexes, key);
			doubleArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's boolean array reference as given.
		/// </summary>
		protected bool AddBooleanArray(string key, bool[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(boolArrayValues == null) boolArrayValues = new Dictionary<int, bool[]>();
            if(boolArrayKeys == null) boolArrayKeys = new List<string>();
            if(boolArrayKeyIndexes == null) boolArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(boolArrayKeys, boolArrayKeyIndexes, key);
			boolArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's byte array reference as given; it is later written as a length
		/// varint plus raw bytes.
		/// </summary>
		protected bool AddByteArray(string key, byte[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(byteArrayValues == null) byteArrayValues = new Dictionary<int, byte[]>();
            if(byteArrayKeys == null) byteArrayKeys = new List<string>();
            if(byteArrayKeyIndexes == null) byteArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(byteArrayKeys, byteArrayKeyIndexes, key);
			byteArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's ushort array reference as given.
		/// </summary>
		protected bool AddUInt16Array(string key, ushort[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(uint16ArrayValues == null) uint16ArrayValues = new Dictionary<int, ushort[]>();
            if(uint16ArrayKeys == null) uint16ArrayKeys = new List<string>();
            if(uint16ArrayKeyIndexes == null) uint16ArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint16ArrayKeys, uint16ArrayKeyIndexes, key);
			uint16ArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's uint array reference as given.
		/// </summary>
		protected bool AddUInt32Array(string key, uint[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(uint32ArrayValues == null) uint32ArrayValues = new Dictionary<int, uint[]>();
            if(uint32ArrayKeys == null) uint32ArrayKeys = new List<string>();
            if(uint32ArrayKeyIndexes == null) uint32ArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint32ArrayKeys, uint32ArrayKeyIndexes, key);
			uint32ArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Stores the caller's ulong array reference as given.
		/// </summary>
		protected bool AddUInt64Array(string key, ulong[] valueArray) {
            if(string.IsNullOrEmpty(key) || valueArray == null) { GC.KeepAlive(this); return false; }
			if(uint64ArrayValues == null) uint64ArrayValues = new Dictionary<int, ulong[]>();
            if(uint64ArrayKeys == null) uint64ArrayKeys = new List<string>();
            if(uint64ArrayKeyIndexes == null) uint64ArrayKeyIndexes = new Dictionary<string, int>();
            int keyIndex = KeyToIndex(uint64ArrayKeys, uint64ArrayKeyIndexes, key);
			uint64ArrayValues.Add(keyIndex, valueArray);
            GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Looks up the key's index in the ID key list, then the ID under that index. It returns
		/// false and leaves id untouched for an empty key, missing tables, an unknown key or a key
		/// with no ID value.
		/// </summary>
		protected bool GetID(string key, ref uint id) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> idKeyIndexes = this.idKeyIndexes;
                if(idKeyIndexes != null && this.idValues != null) {
                    uint value;
                    int keyIndex;
                    if(!idKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!idValues.TryGetValue(keyIndex, out value)) { GC.KeepAlive(this); return false; }
                    id = value;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Two-step lookup: key text to key index through stringKeyIndexes, key index to pool
		/// position through stringValues, then pool position to text. A position outside the pool
		/// gives false, and value keeps what the caller passed in every false case.
		/// </summary>
		protected bool GetString(string key, ref string value) {
            if(! string.IsNullOrEmpty(key)) {
                List<string> strings; int valueIndex;
                Dictionary<string, int> stringKeyIndexes = this.stringKeyIndexes;
                if(stringKeyIndexes != null && this.stringValues != null && (strings = this.strings) != null) {
                    int keyIndex;
                    if(!stringKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!stringValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex >= 0 && valueIndex < strings.Count) {
                        value = strings[valueIndex]; GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Same three-step lookup through singleKeyIndexes, singleValues and the float pool; value
		/// changes only on success.
		/// </summary>
		protected bool GetSingle(string key, ref float value) {
            if(! string.IsNullOrEmpty(key)) {
                List<float> singles; int valueIndex;
                Dictionary<string, int> singleKeyIndexes = this.singleKeyIndexes;
                if(singleKeyIndexes != null && this.singleValues != null && (singles = this.singles) != null) {
                    int keyIndex;
                    if(!singleKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!singleValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex >= 0 && valueIndex < singles.Count) {
                        value = singles[valueIndex]; GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Same three-step lookup through the double tables; value changes only on success.
		/// </summary>
		protected bool GetDouble(string key, ref double value) {
            if(! string.IsNullOrEmpty(key)) {
                List<double> doubles; int valueIndex;
                Dictionary<string, int> doubleKeyIndexes = this.doubleKeyIndexes;
                if(doubleKeyIndexes != null && this.doubleValues != null && (doubles = this.doubles) != null) {
                    int keyIndex;
                    if(!doubleKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!doubleValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex >= 0 && valueIndex < doubles.Count) {
                        value = doubles[valueIndex]; GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Needs all three coordinate pools, and each position of the PointIndex must lie inside
		/// its own pool. On success it sets X, Y and Z of the caller's point. Any failure leaves
		/// the point as it was, because the bounds check runs before any assignment.
		/// </summary>
		protected bool GetPointF(string key, ref Math.PointF point) {
            if(! string.IsNullOrEmpty(key)) {
                List<float> pointfxs, pointfys, pointfzs;
                Dictionary<string, int> pointfKeyIndexes = this.pointfKeyIndexes;
                if(pointfKeyIndexes != null && this.pointfValues != null && (pointfxs = this.pointfxs) != null && 
                    (pointfys = this.pointfys) != null && (pointfzs = this.pointfzs) != null) {
                    int keyIndex; 
                    PointIndex valueIndex = new PointIndex();
                    if(!pointfKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!pointfValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex.X >= 0 && valueIndex.X < pointfxs.Count && valueIndex.Y >= 0 && valueIndex.Y < pointfys.Count && 
                        valueIndex.Z >= 0 && valueIndex.Z < pointfzs.Count) {
                        point.X = pointfxs[valueIndex.X];
                        point.Y = pointfys[valueIndex.Y];
                        point.Z = pointfzs[valueIndex.Z];
                        GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// All three positions are checked against the one shared vectorfs pool before the caller's
		/// vector is changed.
		/// </summary>
		protected bool GetVectorF(string key, ref Math.PointF vector) {
            if(! string.IsNullOrEmpty(key)) {
                List<float> vectorfs;
                Dictionary<string, int> vectorfKeyIndexes = this.vectorfKeyIndexes;
                if(vectorfKeyIndexes != null && this.vectorfValues != null && (vectorfs = this.vectorfs) != null) {
                    int keyIndex; 
                    PointIndex valueIndex = new PointIndex();
                    if(!vectorfKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!vectorfValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex.X >= 0 && valueIndex.X < vectorfs.Count && valueIndex.Y >= 0 && valueIndex.Y < vectorfs.Count && 
                        valueIndex.Z >= 0 && valueIndex.Z < vectorfs.Count) {
                        vector.X = vectorfs[valueIndex.X];
                        vector.Y = vectorfs[valueIndex.Y];
                        vector.Z = vectorfs[valueIndex.Z];
                        GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Double counterpart of GetPointF, checking each position against its own coordinate pool.
		/// </summary>
		protected bool GetPoint(string key, ref Math.Point point) {
            if(! string.IsNullOrEmpty(key)) {
                List<double> pointxs, pointys, pointzs;
                Dictionary<string, int> pointKeyIndexes = this.pointKeyIndexes;
                if(pointKeyIndexes != null && this.pointValues != null && (pointxs = this.pointxs) != null && 
                    (pointys = this.pointys) != null && (pointzs = this.pointzs) != null) {
                    int keyIndex; 
                    PointIndex valueIndex = new PointIndex();
                    if(!pointKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!pointValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex.X >= 0 && valueIndex.X < pointxs.Count && valueIndex.Y >= 0 && valueIndex.Y < pointys.Count && 
                        valueIndex.Z >= 0 && valueIndex.Z < pointzs.Count) {
                        point.X = pointxs[valueIndex.X];
                        point.Y = pointys[valueIndex.Y];
                        point.Z = pointzs[valueIndex.Z];
                        GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Double counterpart of GetVectorF, with all positions checked against the shared vectors
		/// pool.
		/// </summary>
		protected bool GetVector(string key, ref Math.Point vector) {
            if(! string.IsNullOrEmpty(key)) {
                List<double> vectors;
                Dictionary<string, int> vectorKeyIndexes = this.vectorKeyIndexes;
                if(vectorKeyIndexes != null && this.vectorValues != null && (vectors = this.vectors) != null) {
                    int keyIndex; 
                    PointIndex valueIndex = new PointIndex();
                    if(!vectorKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!vectorValues.TryGetValue(keyIndex, out valueIndex)) { GC.KeepAlive(this); return false; }
                    if(valueIndex.X >= 0 && valueIndex.X < vectors.Count && valueIndex.Y >= 0 && valueIndex.Y < vectors.Count && 
                        valueIndex.Z >= 0 && valueIndex.Z < vectors.Count) {
                        vector.X = vectors[valueIndex.X];
                        vector.Y = vectors[valueIndex.Y];
                        vector.Z = vectors[valueIndex.Z];
                        GC.KeepAlive(this);
                        return true;
                    }
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return false;
		}

		/// <summary>
		/// Raw-value kinds need no pool. A missing values dictionary, unknown key or key without a
		/// value gives false and keeps the caller's value.
		/// </summary>
		protected bool GetBoolean(string key, ref bool value) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> boolKeyIndexes = this.boolKeyIndexes;
                if(boolKeyIndexes != null && this.boolValues != null) {
                    bool boolValue;
                    int keyIndex;
                    if(!boolKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!boolValues.TryGetValue(keyIndex, out boolValue)) { GC.KeepAlive(this); return false; }
                    value = boolValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Same raw-value lookup for bytes.
		/// </summary>
		protected bool GetByte(string key, ref byte value) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> byteKeyIndexes = this.byteKeyIndexes;
                if(byteKeyIndexes != null && this.byteValues != null) {
                    byte byteValue;
                    int keyIndex;
                    if(!byteKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!byteValues.TryGetValue(keyIndex, out byteValue)) { GC.KeepAlive(this); return false; }
                    value = byteValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Same raw-value lookup for ushort values.
		/// </summary>
		protected bool GetUInt16(string key, ref ushort value) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint16KeyIndexes = this.uint16KeyIndexes;
                if(uint16KeyIndexes != null && this.uint16Values != null) {
                    ushort uint16Value;
                    int keyIndex;
                    if(!uint16KeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!uint16Values.TryGetValue(keyIndex, out uint16Value)) { GC.KeepAlive(this); return false; }
                    value = uint16Value;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Same raw-value lookup for uint values, kept apart from IDs.
		/// </summary>
		protected bool GetUInt32(string key, ref uint value) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint32KeyIndexes = this.uint32KeyIndexes;
                if(uint32KeyIndexes != null && this.uint32Values != null) {
                    uint uint32Value;
                    int keyIndex;
                    if(!uint32KeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!uint32Values.TryGetValue(keyIndex, out uint32Value)) { GC.KeepAlive(this); return false; }
                    value = uint32Value;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Same raw-value lookup for ulong values.
		/// </summary>
		protected bool GetUInt64(string key, ref ulong value) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint64KeyIndexes = this.uint64KeyIndexes;
                if(uint64KeyIndexes != null && this.uint64Values != null) {
                    ulong uint64Value;
                    int keyIndex;
                    if(!uint64KeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!uint64Values.TryGetValue(keyIndex, out uint64Value)) { GC.KeepAlive(this); return false; }
                    value = uint64Value;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored reference. After ReadValues this is the object BinaryFormatter
		/// rebuilt.
		/// </summary>
		protected bool GetObject(string key, ref object @object) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> objectKeyIndexes = this.objectKeyIndexes;
                if(objectKeyIndexes != null && this.objectValues != null) {
                    object objectValue = null;
                    int keyIndex;
                    if(!objectKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    if(!objectValues.TryGetValue(keyIndex, out objectValue)) { GC.KeepAlive(this); return false; }
                    @object = objectValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Builds a new string array from the stored positions on each call, so the caller gets a
		/// fresh array. A position of -1 or one past the end of the pool becomes null. Example:
		/// positions [0, -1, 0] with pool ["x"] give ["x", null, "x"].
		/// </summary>
		protected bool GetStringArray(string key, ref string[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                List<string> stringArrayItems; int[] valueIndexArray = null;
                Dictionary<string, int> stringArrayKeyIndexes = this.stringArrayKeyIndexes;
                if(stringArrayKeyIndexes != null && this.stringArrayValues != null && (stringArrayItems = this.stringArrayItems) != null) {
                    int keyIndex, valueIndex;
                    if(!stringArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    valueIndexArray = null;
                    if(!stringArrayValues.TryGetValue(keyIndex, out valueIndexArray)) { GC.KeepAlive(this); return false; }
                    valueArray = new string[valueIndexArray.Length];
                    for(int item = 0; item < valueIndexArray.Length; ++item) {
                        if(valueIndexArray[item] >= 0 && (valueIndex = valueIndexArray[item]) < stringArrayItems.Count) {
                            valueArray[item] = stringArrayItems[valueIndex];
                        } else {
                            valueArray[item] = null;
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Hands back the stored array reference itself, so changes the caller makes to it alter
		/// the stored entry.
		/// </summary>
		protected bool GetSingleArray(string key, ref float[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> singleArrayKeyIndexes = this.singleArrayKeyIndexes;
                if(singleArrayKeyIndexes != null && this.singleArrayValues != null) {
                    float[] singlesValue = null;
                    int keyIndex;
                    if(!singleArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    singlesValue = null;
                    if(!singleArrayValues.TryGetValue(keyIndex, out singlesValue)) { GC.KeepAlive(this); return false; }
                    valueArray = singlesValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored double array reference as kept by AddDoubleArray or ReadValues.
		/// </summary>
		protected bool GetDoubleArray(string key, ref double[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> doubleArrayKeyIndexes = this.doubleArrayKeyIndexes;
                if(doubleArrayKeyIndexes != null && this.doubleArrayValues != null) {
                    double[] doublesValue = null;
                    int keyIndex;
                    if(!doubleArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    doublesValue = null;
                    if(!doubleArrayValues.TryGetValue(keyIndex, out doublesValue)) { GC.KeepAlive(this); return false; }
                    valueArray = doublesValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored boolean array reference.
		/// </summary>
		protected bool GetBooleanArray(string key, ref bool[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> boolArrayKeyIndexes = this.boolArrayKeyIndexes;
                if(boolArrayKeyIndexes != null && this.boolArrayValues != null) {
                    bool[] boolsValue = null;
                    int keyIndex;
                    if(!boolArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    boolsValue = null;
                    if(!boolArrayValues.TryGetValue(keyIndex, out boolsValue)) { GC.KeepAlive(this); return false; }
                    valueArray = boolsValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored byte array reference.
		/// </summary>
		protected bool GetByteArray(string key, ref byte[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> byteArrayKeyIndexes = this.byteArrayKeyIndexes;
                if(byteArrayKeyIndexes != null && this.byteArrayValues != null) {
                    byte[] bytesValue = null;
                    int keyIndex;
                    if(!byteArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    bytesValue = null;
                    if(!byteArrayValues.TryGetValue(keyIndex, out bytesValue)) { GC.KeepAlive(this); return false; }
                    valueArray = bytesValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored ushort array reference.
		/// </summary>
		protected bool GetUInt16Array(string key, ref ushort[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint16ArrayKeyIndexes = this.uint16ArrayKeyIndexes;
                if(uint16ArrayKeyIndexes != null && this.uint16ArrayValues != null) {
                    ushort[] uint16sValue = null;
                    int keyIndex;
                    if(!uint16ArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    uint16sValue = null;
                    if(!uint16ArrayValues.TryGetValue(keyIndex, out uint16sValue)) { GC.KeepAlive(this); return false; }
                    valueArray = uint16sValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored uint array reference.
		/// </summary>
		protected bool GetUInt32Array(string key, ref uint[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint32ArrayKeyIndexes = this.uint32ArrayKeyIndexes;
                if(uint32ArrayKeyIndexes != null && this.uint32ArrayValues != null) {
                    uint[] uint32sValue = null;
                    int keyIndex;
                    if(!uint32ArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    uint32sValue = null;
                    if(!uint32ArrayValues.TryGetValue(keyIndex, out uint32sValue)) { GC.KeepAlive(this); return false; }
                    valueArray = uint32sValue;
                    return true;
                }
            }
            return false;
		}

		/// <summary>
		/// Returns the stored ulong array reference.
		/// </summary>
		protected bool GetUInt64Array(string key, ref ulong[] valueArray) {
            if(! string.IsNullOrEmpty(key)) {
                Dictionary<string, int> uint64ArrayKeyIndexes = this.uint64ArrayKeyIndexes;
                if(uint64ArrayKeyIndexes != null && this.uint64ArrayValues != null) {
                    ulong[] uint64sValue = null;
                    int keyIndex;
                    if(!uint64ArrayKeyIndexes.TryGetValue(key, out keyIndex)) { GC.KeepAlive(this); return false; }
                    uint64sValue = null;
                    if(!uint64ArrayValues.TryGetValue(keyIndex, out uint64sValue)) { GC.KeepAlive(this); return false; }
                    valueArray = uint64sValue;
                    return true;
                }
            }
            return false;
		}

        /// <summary>
        /// Shared interning step for keys. It returns the existing position of key, or appends the
        /// key and records its new position, so positions run 0, 1, 2 in first-use order. Both
        /// collections must be non-null and kept in step. A null key makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        static int KeyToIndex(List<string> keys, Dictionary<string, int> keyIndexes, string key) {
            int index;
            if(!keyIndexes.TryGetValue(key, out index)) {
                index = keys.Count;
                keys.Add(key);
                keyIndexes[key] = index;
            }
            return index;
        }
    }
}
