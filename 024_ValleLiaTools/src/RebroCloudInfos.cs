/*
 * Keeps connection settings for the file-storage service in a small UTF-8 text file, where each
 * line is a tag such as <Server> followed directly by its value. The constructor loads the file at
 * once and Save rewrites it. URL combines Server and Port into the base address used by
 * RebroCloudCommand.
 */
using ValleLia.Math;
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace ValleLia.Tools{
    public class RebroCloudInfos{
		#region メンバ変数

		///<summary>INIファイル名</summary>
		private string		path;

		/// <summary>ユーザーID</summary>
		public string		UserID;

		/// <summary>ユーザーパスワード</summary>
		public string		UserPassword;

		/// <summary>ユーザーパスワードを保存するか</summary>
		public bool			SaveUserPassword;

		/// <summary>サーバー名称</summary>
		public string		Server;

		/// <summary>ポート番号</summary>
		public string		Port;

		#endregion

		/// <summary>URL</summary>
		public string URL{
			get{
				string	copy_01;
				string	link_0;
				link_0	= ":";
				copy_01	= this.Port;
				string	ret_var	= "http://" + this.Server + link_0 + copy_01 + "/";
				GC.KeepAlive(this);
				return ret_var;
			}
		}

		#region コンストラクタ

		/// <summary>INIファイルのパスを指定してコンストラクタ</summary>
		/// <param name="fileName">INIファイルのパス</param>
		public RebroCloudInfos(string fileName){
			this.path	= fileName;
			Load();
		}
		#endregion

		#region iniファイル入出力

		/// <summary>iniファイルから読み込み</summary>
		public void Load(){
			// A missing file leaves every field as it was. Unknown lines are skipped and a
			// repeated tag keeps the last value. An error stops reading but keeps what was already
			// parsed.
			if(System.IO.File.Exists(this.path)){
				StreamReader sr = null;
				try{
					sr	= new StreamReader(this.path, Encoding.UTF8);

					while(sr.Peek() >= 0){
						string	tmp_01	= sr.ReadLine();
						if(string.IsNullOrEmpty(tmp_01))
							continue;
						if(tmp_01.StartsWith("<UserID>")){
							this.UserID				= this.GetVal(tmp_01, "<UserID>");
						}else if(tmp_01.StartsWith("<SaveUserPassword>")){
							this.SaveUserPassword	= StringConvert.ToBoolean(this.GetVal(tmp_01, "<SaveUserPassword>"));
						}else if(tmp_01.StartsWith("<UserPassword>")){
							this.UserPassword		= this.GetVal(tmp_01, "<UserPassword>");
						}else if(tmp_01.StartsWith("<Server>")){
							this.Server				= this.GetVal(tmp_01, "<Server>");
						}else if(tmp_01.StartsWith("<Port>")){
							this.Port				= this.GetVal(tmp_01, "<Port>");
						}
					}
				}catch(Exception){
				}finally{
					if(sr != null)
						sr.Close();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>iniファイルに書き込み</summary>
		public void Save(){
			StreamWriter	tmp_01 = null;
			try{
				tmp_01	= new StreamWriter(this.path, false, Encoding.UTF8);

				tmp_01.WriteLine("<UserID>" + this.UserID);
                bool	tmp_03 = this.SaveUserPassword;
                string	tmp_02 = "<SaveUserPassword>";
                tmp_01.WriteLine(tmp_02 + tmp_03.ToString());
                string	tmp_05;
				// When SaveUserPassword is false an empty value is written, so the next Load
				// yields an empty password.
				if(this.SaveUserPassword){
					tmp_05 = this.UserPassword;
				}else{
					tmp_05 = "";
				}
				string	tmp_04 = tmp_05;
				tmp_01.WriteLine("<UserPassword>" + tmp_04);
				tmp_01.WriteLine("<Server>" + this.Server);
				tmp_01.WriteLine("<Port>" + this.Port);
			}catch(Exception){
			}finally{
				if(tmp_01 != null)
					tmp_01.Close();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ユーティリティ

		/// <summary>値を取得</summary>
		/// <param name="line">１行分文字列</param>
		/// <param name="key">キー</param>
		/// <returns></returns>
		private string GetVal(string line, string key){
			// Returns everything after the tag without trimming; it relies on the tag sitting at
			// the start of the line, which callers check with StartsWith first.
			string	ret_var	= line.Substring(key.Length);
			GC.KeepAlive(this);
			return ret_var;
		}
		#endregion
	}
}
