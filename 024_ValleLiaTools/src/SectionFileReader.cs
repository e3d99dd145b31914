/*
 * Reads a file made of a length-prefixed header string followed by sections. Each section is a
 * name string plus an Int64 absolute offset of the section's end, and the file is closed by the
 * marker string SectionFileEnd. After Open, a caller loops on BeginSection until it returns null.
 * For each section it reads the body through Stream, CreateMemoryStream, ReadFile or ReadFiles,
 * then calls EndSection, which seeks to the recorded end so any unread body is skipped. The
 * position field, set by BeginSection, is shared by ReadMemory and EndSection, and the static
 * ReadFile and ReadFiles read the layouts SectionFileWriter's WriteFile and WriteFiles produce.
 */
using System;
using System.IO;

namespace ValleLia.Tools
{
	/// <summary>
	/// セクション付きファイルの読み込み
	/// </summary>
	public class SectionFileReader
	{
		/// <summary>
		/// ファイルストリーム
		/// </summary>
		private FileStream stream;
		/// <summary>
		/// ヘッダ文字列
		/// </summary>
		private string header;
		/// <summary>
		/// セクションの終わりの位置
		/// </summary>
		private long position;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SectionFileReader()
		{
		}

		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public void Open(string filename)
		{
			this.stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(this.stream);
			this.header = br.ReadString();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ファイルを閉じる
		/// </summary>
		public void Close()
		{
			this.stream.Close();
			this.stream = null;
		}

		/// <summary>
		/// ファイルストリーム
		/// </summary>
		public Stream Stream
		{
			get { return this.stream; }
		}

		/// <summary>
		/// ヘッダ文字列
		/// </summary>
		public string Header
		{
			get { return this.header; }
		}

		/// <summary>
		/// セクション終了位置
		/// </summary>
		public long EndSectionPosition
		{
			get { return this.position; }
		}

		#region セクションの開始、終了

		/// <summary>
		/// セクションを見つけた時にセクション名を返す
		/// </summary>
		/// <returns>セクション名（ファイルの終わりは null）</returns>
		public string BeginSection()
		{
			string s;
			BinaryReader br = new BinaryReader(this.stream);
			this.position = 0;
			s = br.ReadString();
			// The end marker is recognised by its name, so a section cannot be called
			// SectionFileEnd. On the marker, position is zeroed and null is returned.
			if (s == "SectionFileEnd")
			{
				s = null;
				this.position = 0;
			}
			else
			{
				this.position = br.ReadInt64();
			}

			GC.KeepAlive(this);

			return s;
		}

		/// <summary>
		/// セクションを終わる
		/// </summary>
		public void EndSection()
		{
			// The position after Seek is compared with the target, and any mismatch is raised as
			// an IOException.
			this.stream.Seek(this.position, SeekOrigin.Begin);
			if (this.stream.Position != this.position)
			{
				throw new IOException("シークエラー");
			}
		}

		#endregion

		#region 内容をメモリーストリームに読み込む

		/// <summary>
		/// 直前に読み込んだセクションの内容をメモリーストリームに読み込む
		/// </summary>
		/// <param name="memStream">MemoryStream</param>
		public void ReadMemory(MemoryStream memStream)
		{
			long lngLength;
			byte[] bytBuf = new byte[1024];
			// Copies from the current position up to the section end. For example, an end of 5000
			// and a position of 2000 give 3000 bytes, copied as 1024, 1024 and a final 952; a
			// length of 0 or less copies nothing.
			lngLength = this.position - this.stream.Position;
			if (lngLength > 0)
			{
				while (lngLength > 1024)
				{
					// 1024Byteずつ読む
					this.stream.Read(bytBuf, 0, 1024);
					// 1024Byteずつ書く
					memStream.Write(bytBuf, 0, 1024);
					lngLength = lngLength - 1024;
					if (lngLength <= 0)
					{
						break;
					}
				}
				// 残りを読む
				int i = (Int32)lngLength;
				this.stream.Read(bytBuf, 0, i);
				// 残りを書く
				memStream.Write(bytBuf, 0, i);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 読み込んだメモリストリームを作成
		/// </summary>
		/// <returns>セクションの内容を読み込んだ MemoryStream</returns>
		public MemoryStream CreateMemoryStream()
		{
			MemoryStream memStream = new MemoryStream();
			this.ReadMemory(memStream);
			// Rewound so the caller reads the section from its first byte, while the file stream
			// is left at the section end.
			memStream.Position = 0;

			GC.KeepAlive(this);

			return memStream;
		}

		#endregion
		#region ファイルコピー

		/// <summary>
		/// ファイルヘッダに書き込まれているファイルストリームからファイルコピー
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="filename">書き込むファイル名</param>
		public static void ReadFile(Stream stream, string filename)
		{
			long lngLength;
			int j;
			byte[] bytBuf = new byte[1024];
			BinaryReader br = new BinaryReader(stream);
			// 書き込みでファイルを開く
			FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
			// ファイルサイズの取得
			lngLength = br.ReadInt64();
			// The layout is an Int64 byte count followed by that many bytes. FileMode.Create
			// replaces any existing file, and a count of zero leaves an empty file.
			if (lngLength > 0)
			{
				while (lngLength > 1024)
				{
					// 1024Byteずつ読む
					br.Read(bytBuf, 0, 1024);
					// 1024Byteずつ書く
					fs.Write(bytBuf, 0, 1024);
					lngLength = lngLength - 1024;
					if (lngLength <= 0)
					{
						break;
					}
				}
				j = (Int32)lngLength;
				// 残りを読む
				br.Read(bytBuf, 0, j);
				// 残りを書く
				fs.Write(bytBuf, 0, j);
			}

			fs.Close();
		}

		/// <summary>
		/// ファイルヘッダに書き込まれているファイルストリームからファイルコピー
		/// </summary>
		/// <param name="filename">書き込むファイル名</param>
		public void ReadFile(string filename)
		{
			ReadFile(stream, filename);

			GC.KeepAlive(this);
		}
		#endregion

		#region 指定フォルダの中身のファイルコピー

		/// <summary>
		/// ファイルを読み込んで指定フォルダにコピー
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="folder">フォルダ名</param>
		public static void ReadFiles(Stream stream, string folder)
		{
			long lngLength;
			int i;
			int j;
			int k;
			byte[] bytBuf = new byte[1024];
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			BinaryReader br = new BinaryReader(stream);
			// ファイルの個数を取得
			i = br.ReadInt32();
			// The layout is an Int32 file count, then for each file a name string, an Int64 byte
			// count and the bytes.
			for (j = 0; j < i; j++)
			{
				// 書き込みでファイルを開く
				string filename = br.ReadString();
				// Rejects empty names, the dot entries and any name carrying a directory part, so
				// each file is created directly inside folder.
				if (filename.Length == 0 || filename == "." || filename == ".." || filename != Path.GetFileName(filename))
				{
					throw new IOException("ファイル名エラー");
				}
				FileStream fs = new FileStream(folder + "\\" + filename, FileMode.Create, FileAccess.Write);
				// ファイルサイズの取得
				lngLength = br.ReadInt64();
				if (lngLength > 0)
				{
					while (lngLength > 1024)
					{
						// 1024Byteずつ読む
						br.Read(bytBuf, 0, 1024);
						// 1024Byteずつ書く
						fs.Write(bytBuf, 0, 1024);
						lngLength = lngLength - 1024;
						if (lngLength <= 0)
						{
							break;
						}
					}
					k = (Int32)lngLength;
					// 残りを読む
					br.Read(bytBuf, 0, k);
					// 残りを書く
					fs.Write(bytBuf, 0, k);
				}

				fs.Close();
			}
		}

		/// <summary>
		/// ファイルストリームからファイルを読み込んで指定フォルダにコピー
		/// </summary>
		/// <param name="folder">フォルダ名</param>
		public void ReadFiles(string folder)
		{
			ReadFiles(stream, folder);

			GC.KeepAlive(this);
		}

		#endregion
	}
}
