/*
 * Keeps cut lengths keyed by a pipe path string, each value being a CutLengthPipeSettings that
 * maps a metric size to a length. Lookups take either one path whose last backslash segment is the
 * size, or a parent path and a size. The table goes to and from XML (Pipe elements holding Item
 * elements) or a binary stream, and can be cloned, merged from another instance by language,
 * extended, or re-keyed through PathConvertInfos. Language flags live in the same dictionary as
 * "Contains"-prefixed keys with empty settings, so saving, writing, cloning and converting carry
 * them along with real pipes.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValleLia.Tools
{	//////////////////////////////////////////////////////////////////////////
	public class CutLengthSettings
	{	//////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Holds both real pipe paths and "Contains"+language flag keys; a flag key's value is an
		/// empty settings object.
		/// </summary>
		private Dictionary<string,CutLengthPipeSettings>	pipes;
		//////////////////////////////////////////////////////////////////////
		public CutLengthSettings()
		{	//////////////////////////////////////////////////////////////////
			pipes	=	new Dictionary<string, CutLengthPipeSettings>();
		}
		/// <summary>Length(pipePath) と同じ</summary>
		public double get_Length(string pipePath) { return Length(pipePath); }

		public double Length(string pipePath)
		{	//	パイプ取得
			if (string.IsNullOrEmpty(pipePath)) {
				return 0;
			}	//	if (string.IsNullOrEmpty(pipePath)) {
			//	パイプのサイズを取得する
			int	lastIndex	=	pipePath.LastIndexOf(@"\");
			// lastIndex is -1 when there is no backslash and 0 when it is the first character;
			// both return 0.
			if(lastIndex > 0){// 先頭位置ではダメ
				string	metricsize_str	=	pipePath.Substring(lastIndex + 1);
				///////////////////////////////////////////////////////
				if (string.IsNullOrEmpty(metricsize_str) || 0 <= metricsize_str.IndexOf("～")) {
					return 0;
				}	//	if (string.IsNullOrEmpty(metricsize_str) || 0 <= metricsize_str.IndexOf("～")) {
				///////////////////////////////////////////////////////
				double	metricsize	=	StringConvert.ToDouble(metricsize_str);
				string	parent_path	=	pipePath.Substring(0,lastIndex);
				///////////////////////////////////////////////////////
				return Length(parent_path, metricsize);
			}	//	if(lastIndex > 0){// 先頭位置ではダメ
			return 0;
		}
		public double Length(string pipePath,double size)
		{	//	指定のパイプ配管ならば
			// An unknown parent path yields 0 instead of throwing.
			if (!pipes.ContainsKey(pipePath)) {
				return 0;
			}	//	if (!pipes.ContainsKey(pipePath)) {
			///////////////////////////////////////////////////////
			return pipes[pipePath][size];
		}
		/// <summary>
		/// Exposed to other .NET languages under the name LanguageFlag. Setting true replaces any
		/// entry under the flag key with a new empty settings object; setting false removes it.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("LanguageFlag")]
		public bool this[SpotPartsTreeLanguage language] {
			get {
				return pipes.ContainsKey("Contains" + language.ToString());
			}
			set {
				string	key	=	"Contains" + language.ToString();
				if (value) {
					pipes[key]	=	new CutLengthPipeSettings();
				}
				else {
					pipes.Remove(key);
				}	//	if (value) {
			}
		}
		//////////////////////////////////////////////////////////////////////
		public bool Load(string filename)
		{
			// Merges into the current entries without clearing them, and returns false only when
			// the document or its root element cannot be had.
			XmlDocument	xmlDocument	=	Xml.OpenXmlDocument(filename);
			if(xmlDocument == null){
				return false;
			}
			XmlElement	xmlElement	=	xmlDocument.DocumentElement;
			if(xmlElement == null){
				return false;
			}
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement	child_element	=	node as XmlElement;
				if(child_element == null){
					continue;
				}
				if(child_element.Name != "Pipe"){
					continue;
				}
				// Every child element is read as a size/length pair whatever its name; a repeated
				// Size overwrites the earlier length, and a repeated Name replaces the whole
				// earlier pipe.
				CutLengthPipeSettings	pipe	=	new CutLengthPipeSettings();
				foreach (XmlNode child_node in child_element.ChildNodes)
				{
					XmlElement	metric_element	=	child_node as XmlElement;
					if(metric_element == null){
						continue;
					}
					double	metric	=	StringConvert.ToDouble(metric_element.GetAttribute("Size"));
					double	length	=	StringConvert.ToDouble(metric_element.GetAttribute("Length"));
					pipe.Lengths[metric]	=	length;
				}
				pipes[child_element.GetAttribute("Name")]	=	pipe;
			}
			return true;
		}
		/// <summary>
		/// Writes one Pipe element per key, including flag keys, so Load restores the flags too;
		/// returns true once xmlDocument.Save returns.
		/// </summary>
		public bool Save(string filename)
		{
			XmlDocument	xmlDocument	=	Xml.CreateXmlDocument();
			if(xmlDocument == null){
				return false;
			}
			XmlElement	xmlElement	=	xmlDocument.DocumentElement;
			if(xmlElement == null){
				return false;
			}
			///////////////////////////////////////////////////////////////
			XmlElement	child_elem;	//	Pipe
			///////////////////////////////////////////////////////////////
			foreach (string key in pipes.Keys)
			{
				child_elem=	xmlDocument.CreateElement("Pipe",xmlElement.NamespaceURI);
				///////////////////////////////////////////////////////////
				if(child_elem!=null){
					///////////////////////////////////////////////////////
					xmlElement.AppendChild(child_elem);
					///////////////////////////////////////////////////////
					child_elem.SetAttribute("Name",key);	// 配管ファイルのパス
					///////////////////////////////////////////////////////
					CutLengthPipeSettings	pipe	=	pipes[key];
					///////////////////////////////////////////////////////
					XmlElement[]	child_child_elem	=	new XmlElement[1];
					///////////////////////////////////////////////////////
					foreach (double metric in pipe.Lengths.Keys)
					{
						child_child_elem[0]	=	xmlDocument.CreateElement("Item",xmlElement.NamespaceURI);//	配管のメトリックサイズ
						///////////////////////////////////////////////////
						if(child_child_elem[0]!=null){
							///////////////////////////////////////////////
							child_elem.AppendChild(child_child_elem[0]);
							///////////////////////////////////////////////
							child_child_elem[0].SetAttribute("Size",metric.ToString());
							// The length is read through the pipe's indexer, not straight from
							// Lengths.
							child_child_elem[0].SetAttribute("Length",pipe[metric].ToString());
						}
					}
				}
			}
			xmlDocument.Save(filename);
			return true;
		}
		//////////////////////////////////////////////////////////////////////
		public void Read(Stream stream)
		{	//	ストリームからクリア状態から読み込む。
			// Layout must match Write: an Int32 count, then per pipe a length-prefixed path string
			// and the pipe's own data. Entries are added over existing ones, so call Clear first
			// to hold only the stream contents.
			BinaryReader	reader	=	new BinaryReader(stream);
			//	読み込んだ配管の本数
			int		size	=	reader.ReadInt32();
			//	その配管の本数分データを読み込む
			for (int i = 0; i < size; i++)
			{	//	切断長さのデータ配管のパス読込
				string					file;
				file	=	reader.ReadString();
				CutLengthPipeSettings	pipe	=	new CutLengthPipeSettings();
				pipe.Read(reader);
				pipes[file]	=	pipe;
			}	//	for (int i = 0; i < size; i++)
		}
		//////////////////////////////////////////////////////////////////////
		public void Write(Stream stream)
		{	//	ストリームに内容を書き出す。
			// The writer is flushed but not disposed, so the stream stays open for the caller.
			BinaryWriter	writer	=	new BinaryWriter(stream);
			//	今回書き込むパイプの本数
			int		length	=	pipes.Count;
			//	今回書き込むパイプの本数を書き込み
			writer.Write(length);
			//	パイプ本数分配管のパス文字列と切断長さのデータを書き出し
			foreach(string path in pipes.Keys){
				//	配管のパス文字列
				writer.Write(path);
				//	配管データ書込
				pipes[path].Write(writer);
			}
			//	バッファをフラッシュして終水
			writer.Flush();
		}
		//////////////////////////////////////////////////////////////////////
		public void Clear()
		{
			pipes.Clear();
		}
		//////////////////////////////////////////////////////////////////////
		public CutLengthSettings Clone()
		{	//	クローン作成
			// Each value is cloned, so editing the copy leaves this instance untouched.
			CutLengthSettings	clone	=	new CutLengthSettings();
			foreach(string path in pipes.Keys){
				clone.pipes[path]	=	pipes[path].Clone();
			}
			//	正常終水
			return clone;
		}
		//	内容のコピー
		public void Copy(CutLengthSettings source, bool allCopy) {
			//全変換の場合の言語フラグ
			bool ContainsJP = source[SpotPartsTreeLanguage.JP];
			// The languages to replace come from the source's flag keys, not from this instance's.
			bool ContainsCN = source[SpotPartsTreeLanguage.CN];
			bool ContainsEN = source[SpotPartsTreeLanguage.EN];

			//	全言語指定ならばターゲットを全てクリア
			if (ContainsJP && ContainsCN && ContainsEN) {
				// With all three flags set on the source, the target is emptied before anything
				// else.
				pipes.Clear();
			}	//	if (ContainsJP && ContainsCN && ContainsEN) {
			//言語指定されている場合は
			//言語タイプで必要なパイプのみ取得する
			//先にsource側の言語情報を調べる
			if (!ContainsJP && !ContainsCN && !ContainsEN) {
				// With no flags, languages are inferred from the source paths via PartsID.
				// Example: a source holding only a CN path turns on only CN; a source with no
				// recognisable path falls back to JP.
				foreach (string path in source.pipes.Keys) {
					//config ファイルの記述がないもの
					SpotPartsTreeLanguage type = (new PartsID(path)).GetPartsLanguage();
					switch (type)  {
						case SpotPartsTreeLanguage.JP:	//	日本語
						ContainsJP = true;
						break;
						//////////////////////////////////////////////////
						case SpotPartsTreeLanguage.CN:	//	簡体中国語
						ContainsCN = true;
						break;
						//////////////////////////////////////////////////
						case SpotPartsTreeLanguage.EN:	//	英語
						ContainsEN = true;
						break;
					}	//	switch (type)  {
				}	//	foreach (string path in source.pipes.Keys) {
				//	該当無しならば日本語を前提とする
				if (!ContainsJP && !ContainsCN && !ContainsEN) {
					ContainsJP	=	true;
				}	//	if (!ContainsJP && !ContainsCN && !ContainsEN) {
			}	//	if (!ContainsJP && !ContainsCN && !ContainsEN) {
			//	ターゲット―クリアが有効ならば
			List<string>	removepipes	=	new List<string>();
			// Collects the target's flag keys and the paths of enabled languages; removal happens
			// after the loop because removing during enumeration of Keys would throw
			// InvalidOperationException.
			foreach (string path in pipes.Keys) {
				//Ⅰ．フラグ言語の時
				if(path.StartsWith("Contains")) {
					removepipes.Add(path);
					continue;
				}	//	if(path.StartsWith("Contains")) {
				//	2.ターゲットファイルのパース
				SpotPartsTreeLanguage type = (new PartsID(path)).GetPartsLanguage();
				switch (type) {
					////////////////////////////////////////////////////////
					case SpotPartsTreeLanguage.JP:	//	日本語
						if(!ContainsJP) {
							continue;
						}	//	if(!ContainsJP) {
					break;
					//////////////////////////////////////////////////////////
					case SpotPartsTreeLanguage.CN:	//	簡体中国語
						if(!ContainsCN) {
							continue;
						}	//	if(!ContainsCN) {
						break;
					case SpotPartsTreeLanguage.EN:
						if(!ContainsEN) {
							continue;
						}	//	if(!ContainsEN) {
						break;
					// Paths of any other language stay in the target.
					default:
						continue;
				}	//	switch (type) {
				removepipes.Add(path);
			}	//	foreach (string path in pipes.Keys) {
			//	リストに記録された配管設定情報をクリア
			foreach(string path in removepipes) {
				pipes.Remove(path);
			}	//	foreach(string path in removepipes) {
			//	ソース―配管がパスをチェック
			foreach (string path in source.pipes.Keys) {
				//	フラグ言語以外は言語を判定する
				if(!path.StartsWith("Contains")) {
					// Flag keys skip this check and are always copied. Example: with only JP
					// enabled, source JP paths are copied, while source CN and EN paths are
					// skipped and the target's own CN and EN paths remain.
					bool copyEnable = false;
					SpotPartsTreeLanguage type = (new PartsID(path)).GetPartsLanguage();
					switch (type) {
						case SpotPartsTreeLanguage.JP:
						copyEnable = ContainsJP;
						break;
						case SpotPartsTreeLanguage.CN:
						copyEnable = ContainsCN;
						break;
						case SpotPartsTreeLanguage.EN:
						copyEnable = ContainsEN;
						break;
					}	//	switch (type) {
					if(!copyEnable) {
						continue;
					}	//	if(!copyEnable) {
				}	//	if(!path.StartsWith("Contains")) {
				// Cloned so the two instances share no settings objects.
				pipes[path]	=	source.pipes[path].Clone();
			}	//	foreach (string path in source.pipes.Keys) {
		}
		//////////////////////////////////////////////////////////////////////
		public void Copy(CutLengthSettings source) {
			Copy(source, true);
		}
		//////////////////////////////////////////////////////////////////////
		//	指定したパイプと指定した配管のサイズに長さを追加
		public void Add(string pipePath,double size,double length){
			// An existing pipe keeps its other sizes and only the given size's length is
			// overwritten.
			if (pipes.ContainsKey(pipePath)) {
				pipes[pipePath].Lengths[size]	=	length;
			}
			else {
				CutLengthPipeSettings	pipe	=	new CutLengthPipeSettings();
				///////////////////////////////////////////////////////
				pipe.Lengths[size]	=	length;
				///////////////////////////////////////////////////////
				//	切断の追加
				pipes.Add(pipePath,pipe);
			}
		}
		//////////////////////////////////////////////////////////////////////
		public void Convert(PathConvertInfos pathConvertInfos) {
			//	パス情報の変更が必要な場合は
			if(pipes == null || pipes.Count == 0 || pathConvertInfos == null) {
				return;
			}	//	if(pipes == null || pipes.Count == 0 || pathConvertInfos == null) {
			// Values are moved into the new dictionary, not cloned. A path whose conversion is
			// null or empty is dropped, and when two paths convert to the same key the later one
			// enumerated wins.
			Dictionary<string, CutLengthPipeSettings>	clone	=	new Dictionary<string, CutLengthPipeSettings>();
			foreach(string path in pipes.Keys) {
				string	path_convert	=	pathConvertInfos.Convert(path);
				if(!string.IsNullOrEmpty(path_convert)) {
					clone[path_convert]	=	pipes[path];
				}
			}	//	foreach(string path in pipes.Keys) {
			pipes	=	clone;
		}
		//	public void Convert(PathConvertInfos pathConvertInfos) {
		//////////////////////////////////////////////////////////////////////
	}
	//////////////////////////////////////////////////////////////////////////
}
