/*
 * Writes the section file layout that SectionFileReader reads. Open writes the header string, and
 * BeginSection writes a section name and an Int64 placeholder. EndSection seeks back to fill that
 * placeholder with the section's end offset, and Close appends the SectionFileEnd marker and
 * closes the file. Section bodies are written between BeginSection and EndSection through Stream,
 * WriteMemory, WriteFile or WriteFiles. Only one placeholder offset is held in position, so a
 * section must be ended before the next begins.
 */
using System;
using System.IO;

namespace ValleLia.Tools
{
	/// <summary>
	/// セクション付きファイルの書きだし
	/// </summary>
	public class SectionFileWriter
	{
		/// <summary>
		/// ファイルストリーム
		/// </summary>
		private FileStream stream;
		/// <summary>
		/// セクションヘッダの書き込み位置
		/// </summary>
		private long position;

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SectionFileWriter()
		{
		}
		#endregion
		/// <summary>
		/// ファイルストリーム
		/// </summary>
		public Stream Stream
		{
			get { return this.stream; }
		}

		#region ファイルを開く/閉じる
		/// <summary>
		/// ファイルを開く
		/// </summary>
		/// <param name="filename">ファイル名</param>
		/// <param name="header">最初に書き込むヘッダ文字列</param>
		public void Open(String filename, string header)
		{
			// FileMode.Create replaces an existing file of the same name.
			this.stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			BinaryWriter bw = new BinaryWriter(this.stream);
			bw.Write(header);
			bw.Flush();

			GC.KeepAlive(this);
		}
		/// <summary>
		/// ファイルを閉じる
		/// </summary>
		public void Close()
		{
			// The reader's BeginSection turns this terminator into null, which ends its section
			// loop.
			BinaryWriter bw = new BinaryWriter(this.stream);
			bw.Write("SectionFileEnd");
			bw.Flush();

			this.stream.Close();
			this.stream = null;
		}

		#endregion

		#region セクションの開始、終了

		/// <summary>
		/// セクションヘッダを書き込み、位置をポジションに保存
		/// </summary>
		/// <param name="sectionName">セクション名</param>
		public void BeginSection(string sectionName)
		{
			BinaryWriter bw = new BinaryWriter(this.stream);
			bw.Write(sectionName);
			bw.Flush();
			// Flushed first so Position is the placeholder's offset; the reader's BeginSection
			// reads an Int64 at this same point.
			this.position = this.stream.Position;
			bw.Write(0L);
			bw.Flush();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// セクションを書き終わったときにポジションに戻ってセクションの終了位置を書き込む
		/// </summary>
		public void EndSection()
		{
			// 現在位置の記憶
			long lngNowPos = this.stream.Position;
			// ポジションへ移動
			this.stream.Seek(this.position, SeekOrigin.Begin);
			if (this.stream.Position != this.position)
			{
				throw new IOException("シークエラー");
			}
			// セクションの終了位置を書き込む
			BinaryWriter bw = new BinaryWriter(this.stream);
			// The value is the absolute offset just past the body. For example, a placeholder at
			// 20 and a body ending at 1500 writes 1500 into bytes 20 to 27, and the stream then
			// returns to 1500 for the next section.
			bw.Write(lngNowPos);
			bw.Flush();
			// 現在位置に戻る
			this.stream.Seek(lngNowPos, SeekOrigin.Begin);
			if (this.stream.Position != lngNowPos)
			{
				throw new IOException("シークエラー");
			}

			GC.KeepAlive(this);
		}

		#endregion

		/// <summary>
		/// メモリストリームの内容をストリームに書き込む
		/// </summary>
		/// <param name="memoryStream">メモリストリーム</param>
		public void WriteMemory(MemoryStream memoryStream)
		{
			// MemoryStream.WriteTo copies the whole buffer regardless of the memory stream's
			// Position.
			memoryStream.WriteTo(this.stream);

			GC.KeepAlive(this);
		}

		#region ファイルコピー

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="filename">ファイル名</param>
		public static void WriteFile(Stream stream, string filename)
		{
			Int64 lngLength;
			Int32 i;
			Byte[] bytBuf = new Byte[1024];
			BinaryWriter bw = new BinaryWriter(stream);
			// 読み込み専用でファイルを開く
			FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
			// ファイルサイズの取得
			lngLength = fs.Length;
			// The byte count is taken from the file's length at open and written before the bytes,
			// the layout SectionFileReader.ReadFile expects.
			bw.Write(lngLength);
			if (lngLength > 0)
			{
				while (lngLength > 1024)
				{
					// 1024Byteずつ読む
					fs.Read(bytBuf, 0, 1024);
					// 1024Byteずつ書く
					bw.Write(bytBuf, 0, 1024);
					lngLength = lngLength - 1024;
					if (lngLength <= 0)
					{
						break;
					}
				}
				i = (Int32)lngLength;
				// 残りを読む
				fs.Read(bytBuf, 0, i);
				// 残りを書く
				bw.Write(bytBuf, 0, i);
			}

			fs.Close();
		}

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="filename">ファイル名</param>
		public void WriteFile(string filename)
		{
			WriteFile(this.stream, filename);

			GC.KeepAlive(this);
		}
		#endregion

		#region 指定フォルダの中身のファイルコピー

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="folder">フォルダ名</param>
		/// <param name="searchPattern">対象ファイルパターン</param>
		public static void WriteFiles(Stream stream, string folder, string searchPattern)
		{
			Int64 lngLength;
			Int32 i;
			Int32 j;
			String[] files;
			Byte[] bytBuf = new Byte[1024];
			if (Directory.Exists(folder))       // 普通は存在する
			{
				files = Directory.GetFiles(folder, searchPattern);
			}
			else
			{
				// A missing folder still writes a count of zero, which ReadFiles turns into an
				// empty folder.
				files = new string[0];
			}
			BinaryWriter bw = new BinaryWriter(stream);
			// ファイルの個数を書き込む
			bw.Write(files.Length);
			for (i = 0; i < files.Length; i++)
			{
				// 読み込み専用でファイルを開く
				string filename = Path.GetFileName(files[i]);
				FileStream fs = new FileStream(files[i], FileMode.Open, FileAccess.Read);
				// ファイルサイズの取得
				lngLength = fs.Length;
				// Only the file name without its folder is written, which matches the name check
				// in ReadFiles. GetFiles searches the top directory only.
				bw.Write(filename);
				bw.Write(lngLength);
				if (lngLength > 0)
				{
					while (lngLength > 1024)
					{
						// 1024Byteずつ読む
						fs.Read(bytBuf, 0, 1024);
						// 1024Byteずつ書く
						bw.Write(bytBuf, 0, 1024);
						lngLength = lngLength - 1024;
						if (lngLength <= 0)
						{
							break;
						}
					}
					j = (Int32)lngLength;
					// 残りを読む
					fs.Read(bytBuf, 0, j);
					// 残りを書く
					bw.Write(bytBuf, 0, j);
				}

				fs.Close();
			}
		}

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="folder">フォルダ名</param>
		public static void WriteFiles(Stream stream, string folder)
		{
			// The pattern * takes every file at the folder's top level.
			WriteFiles(stream, folder, "*");
		}

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="folder">フォルダ名</param>
		/// <param name="searchPattern">対象ファイルパターン</param>
		public void WriteFiles(string folder, string searchPattern)
		{
			WriteFiles(this.stream, folder, searchPattern);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// ファイルストリームにファイルコピー
		/// </summary>
		/// <param name="folder">フォルダ名</param>
		public void WriteFiles(string folder)
		{
			WriteFiles(this.stream, folder, "*");

			GC.KeepAlive(this);
		}
		#endregion
	}
}
