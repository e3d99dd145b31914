/*
 * A command that asks for a UTF-8 text list and packs the files it names into AppendFile.dat in
 * the startup directory. Each list line is a relative path whose segments may hold wildcards. Each
 * segment is matched under the startup directory, taking the first match, and the result is
 * written as a length-prefixed path, an 8-byte size and the raw bytes. When done, the number of
 * packed files is shown. Any exception, including a segment with no match, stops the run and shows
 * its message with the list line being processed.
 */
using System;
using System.Text;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using System.Windows.Forms;
using System.IO;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 追加ファイルセットアップデータ作成
	/// </summary>
	public class AppendParts : Command
	{
		/// <summary>
		/// 初期化
		/// 継承元をオーバーライド
		/// </summary>
		public override Boolean OnInitialize( string[] cmd , string[] args , SelectEntity selectEntity )
        {
            //継承先で必要な初期化処理
            selectEntity.Clear();
            // Nothing is selected for this command, so the selection is cleared.
            GC.KeepAlive(this);
            return true;
        }
		/// <summary>
		/// コマンド実行開始
		/// </summary>
		public override void OnStart()
		{
            OpenFileDialog ofd_sub = new OpenFileDialog();
            ofd_sub.InitialDirectory = Application.Directories.Startup;
            ofd_sub.Filter = "リストファイル (*.txt)|*.txt";

            // If the dialog is cancelled, the command ends at once and no output file is written.
            if (Application.ModalDialog.Show(ofd_sub) != DialogResult.OK)
            {
                base.CommandEnd();
                return;
            }

            CreateAppendFile(ofd_sub.FileName);

            base.CommandEnd();
        }
		/// <summary>
		/// コマンド実行終了
		/// </summary>
		public override void OnEnd()
		{
		}

        /// <summary>
        /// The output file is opened with FileMode.Create, so each run replaces any earlier
        /// AppendFile.dat.
        /// </summary>
        static private void CreateAppendFile(string filename)
        {
            string file = string.Empty;
            string filelog = string.Empty ;
            try
            {

                // Joined directly to the startup directory string, as are the relative paths
                // below.
                string outputfilename = "AppendFile.dat";

                FileStream stRead;
                FileStream stWrite = new FileStream(Application.Directories.Startup + outputfilename, FileMode.Create, FileAccess.Write);

                BinaryWriter brWrite = new BinaryWriter(stWrite);
                byte[] baBuffer = new byte[1024];

                //注文リストの読み込み
                StreamReader srRead = new StreamReader(filename, System.Text.Encoding.UTF8);

                //	１行づつ読み込む
                file = null;
                // Counts the files packed; it is shown in the closing message.
                int cntFile = 0;
                while ((file = srRead.ReadLine()) != null)
                {
                    // Keeps the raw list line so an error message can show which entry failed.
                    filelog = file;
                    //			\で文字列を分割
                    char[] charFileSepa = { '\\' };
                    // Splits on backslash. Every segment but the last is a directory pattern, and
                    // the last is a file name pattern.
                    string[] extFile = file.Split(charFileSepa);	//文字を分割する。

                    file = string.Empty;

                    for (int i = 0; i < extFile.Length; i++)
                    {
                        // Each match is searched inside the path built so far, so "D*\x*.dat"
                        // first resolves D* under the startup directory, then x*.dat inside that
                        // match. Only the first match is kept, and an empty match array throws,
                        // which the catch reports.
                        if (i == extFile.Length - 1)
                        {
                            //		ワイルドカード検索をする為その値で検索
                            string FilePath = extFile[i];
                            string[] FileName = Directory.GetFiles(Application.Directories.Startup + file, FilePath);
                            file += Path.GetFileName(FileName[0]);
                        }
                        else
                        {
                            //ワイルドカード検索をする為その値で検索
                            string Dir = extFile[i];
                            string[] DirName = Directory.GetDirectories(Application.Directories.Startup + file, Dir);
                            file += Path.GetFileName(DirName[0]) + "\\";
                        }
                    }

                    //	ファイル読み込み
                    stRead = new FileStream(Application.Directories.Startup + file, FileMode.Open, FileAccess.Read);

                    //	ファイルサイズを求める
                    long actualSize = stRead.Length;

                    //	ファイル名とサイズを書き込む
                    brWrite.Write(file);
                    // BinaryWriter writes the path with a length prefix and the size as 8 bytes. A
                    // reader must read a string, an Int64, then that many bytes.
                    brWrite.Write(actualSize);

                    // Copies in 1024-byte blocks. For a 2500-byte file that is 1024, 1024, then
                    // the last 452 bytes.
                    while (actualSize > 0)
                    {
                        if (actualSize > baBuffer.Length)
                        {
                            stRead.Read(baBuffer, 0, 1024);
                            brWrite.Write(baBuffer, 0, 1024);

                            actualSize -= 1024;
                        }
                        else
                        {
                            int l = (int)actualSize;
                            stRead.Read(baBuffer, 0, l);
                            brWrite.Write(baBuffer, 0, l);

                            actualSize = 0;
                        }
                    }

                    // Counted only after the file's bytes are fully written, so a failing entry is
                    // not included.
                    cntFile++;

                    stRead.Close();
                }
                // Reached only when every line succeeded; the success message follows.
                srRead.Close();
                stWrite.Close();

                string caption = "追加ファイルセットアップデータ作成";
                Application.MessageBox.ShowInformation(string.Format("{0}個のファイルを登録しました。", cntFile), caption);

            }
            catch (Exception ex)
            {
                // The message box caption is the method name, and the failing list line is shown
                // after a newline.
                string name = "CreateAppendFile";
                string caption = "\n";

                Application.MessageBox.ShowError(ex.Message + caption + filelog, name);
            }
        }
    }
}
