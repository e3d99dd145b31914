/*
 * Describes the .xls/.xlsx and .reb/.areb template files and the XML sidecar kept beside each one,
 * which has the same folder and base name and an .xml extension. FabricateTemplateInfo holds a
 * display name and a file path. It derives the file type from the extension and the command type
 * from the start of the file name. FabricateUserTemplateInfo copies a base template into a folder
 * under a numbered name, then writes, reads and deletes its sidecar, which stores Name plus any
 * data added through LoadXmlElement and SaveXmlElement. FabricateTemplateInfos collects templates,
 * scans a folder for user templates of one command type, and moves templates listed in an older
 * folder's Template2.xml or Template.xml into a new folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ValleLia.Tools
{
	/****************************************************************************/
	/*! FabricateTemplateインフォメーション                                     */
	/****************************************************************************/
	public abstract class FabricateTemplateInfo
	{
		/// <summary>
		/// Full path of the template file. Every path-derived property and the sidecar path are
		/// computed from it again on each call.
		/// </summary>
		protected string filePath;
		/************************************************************************/
		/*! テンプレート名                                                      */
		/************************************************************************/
		protected string	name;
		public string Name { get { return name; } }
		/************************************************************************/
		/*! ファイル名取得                                                      */
		/************************************************************************/
		public string FileName { get { string filename = Path.GetFileName( filePath ); GC.KeepAlive((object)this); return filename; } }
		/************************************************************************/
		/*! ファイルの拡張子                                                    */
		/************************************************************************/
		public string Extension { get { string extension = Path.GetExtension( filePath ); GC.KeepAlive((object)this); return extension; } }
		/************************************************************************/
		/*! ファイルのベースパス                                                */
		/************************************************************************/
		public string BasePath { get { string basePath = Path.GetDirectoryName( filePath ); GC.KeepAlive((object)this); return basePath; } }
		/************************************************************************/
		/*! ファイルパス                                                        */
		/************************************************************************/
		public string FilePath { get { return filePath; } }
		/************************************************************************/
		/*! ファイルの種類                                                      */
		/************************************************************************/
		public FabricateTemplateFileType FileType 
		{
			get 
			{ 
				// The extension is matched without regard to case, so "Plan.XLSX" lowers to
				// ".xlsx" and yields Excel. Any extension not listed, including none at all, gives
				// Unknown.
				string extension = Path.GetExtension( filePath );

				GC.KeepAlive((object)this);

				switch ( extension.ToLower() )
				{
					case ".xls":
					case ".xlsx":
						GC.KeepAlive((object)this);
						return FabricateTemplateFileType.Excel;
					case ".reb":
					case ".areb":
						GC.KeepAlive((object)this);
						return FabricateTemplateFileType.Rebro;
				}

				return FabricateTemplateFileType.Unknown;
			} 
		}
		/// <summary>
		/// Maps each command type to the kind of file its template must be. Command types not
		/// listed here, including Unknown, give Unknown.
		/// </summary>
		public static FabricateTemplateFileType GetFileType( FabricateTemplateCommandType commandType )
		{
			switch ( commandType )
			{
				case FabricateTemplateCommandType.RectDuctChart:
					return FabricateTemplateFileType.Rebro;
				case FabricateTemplateCommandType.RectDuctStraightList:
				case FabricateTemplateCommandType.RectDuctFlangeList:
				case FabricateTemplateCommandType.RectDuctPartChart:
					return FabricateTemplateFileType.Excel;
				case FabricateTemplateCommandType.SpiralDuctUnitChart:
					return FabricateTemplateFileType.Rebro;
				case FabricateTemplateCommandType.SpiralDuctFabricateList:
				case FabricateTemplateCommandType.PipeUnitChart:
				case FabricateTemplateCommandType.PipeFabricateList:
					return FabricateTemplateFileType.Excel;
				case FabricateTemplateCommandType.PipeHorizontalUnitChart:
					return FabricateTemplateFileType.Rebro;
			}

			return FabricateTemplateFileType.Unknown;
		}
		public virtual FabricateTemplateCommandType CommandType 
		{ 
			get 
			{ 
				// Parsed from the file name on every read. FabricateSystemTemplateInfo overrides
				// this with a stored value instead.
				var value = GetCommandType( filePath );

				GC.KeepAlive((object)this);

				return value;
			} 
		}
		/// <summary>
		/// Returns the first enum value, in the order GetEnumValues yields them, whose name is a
		/// case-insensitive prefix of the file name. For example, "RectDuctChart_rebTemplate1.reb"
		/// lowers to a name starting with "rectductchart" and gives RectDuctChart. Folder parts are
		/// ignored, and a name that matches no value gives Unknown. Only a prefix is checked, so a
		/// value whose name begins another value's name can claim that other value's files if it
		/// comes first.
		/// </summary>
		public static FabricateTemplateCommandType GetCommandType( string filePath )
		{
			var fileName = Path.GetFileName(filePath);

			foreach( FabricateTemplateCommandType value in typeof( FabricateTemplateCommandType ).GetEnumValues() )
			{
				var e = (FabricateTemplateCommandType)value;
				if ( fileName.ToLower().StartsWith( e.ToString().ToLower() ) )
					return e;
			}

			return FabricateTemplateCommandType.Unknown;
		}

		/// <summary>
		/// Stores the name and path as given; nothing is read from disk.
		/// </summary>
		public FabricateTemplateInfo( string name, string filePath )
		{
			this.name = name;
			this.filePath = filePath;
		}
		/// <summary>
		/// Opens the sidecar beside the file and returns the text of the first direct child element
		/// of its root named Name. The base file name, e.g. "RectDuctChart_rebTemplate2", is
		/// returned instead when Xml.OpenXmlDocument gives null, when there is no root, or when
		/// there is no Name element.
		/// </summary>
		public static string OpenFile_GetTemplateName( string filePath )
		{
			var name = Path.GetFileNameWithoutExtension( filePath );
			// Built by plain concatenation with a backslash, so the sidecar path relies on the
			// Windows separator.
			string xmlPath = Path.GetDirectoryName( filePath ) + "\\" + name + ".xml";
			var xmlDoc = Xml.OpenXmlDocument( xmlPath );
			if ( xmlDoc == null )
				return name;

			var root = xmlDoc.DocumentElement;
			if ( root == null )
				return name;

			foreach( XmlNode value in root.ChildNodes )
			{
				var item = value as XmlElement;
				if ( item == null )
					continue;

				if ( item.Name != "Name" )
					continue;
				
				name = item.InnerText;
				break;
			}

			return name;
		}
		public override string ToString()
		{
			return name;
		}
		/// <summary>
		/// Equal only when both the display name and the path match with ordinal, case-sensitive
		/// comparison. Null, or any object that is not a FabricateTemplateInfo, is unequal.
		/// </summary>
		public override bool Equals( object @object )
		{
			var source = @object as FabricateTemplateInfo;
			if ( source == null )
				return false;

			if ( name != source.name )
			{
				GC.KeepAlive( this );
				return false;
			}
			if ( filePath != source.filePath )
			{
				GC.KeepAlive( this );
				return false;
			}

			return true;
		}
	}
	public partial class FabricateSystemTemplateInfo : FabricateTemplateInfo
	{
		/// <summary>
		/// Stored command type. CommandType returns it directly, so a system template's file name
		/// does not have to start with the command type name.
		/// </summary>
		private FabricateTemplateCommandType commandType;
		public override FabricateTemplateCommandType CommandType { get { return commandType; } }
	}
	public partial class FabricateUserTemplateInfo : FabricateTemplateInfo
	{
		/// <summary>
		/// Changes only the in-memory name. Call SaveFile afterwards to write it to the sidecar, as
		/// ConvertFrom2023 does.
		/// </summary>
		public void SetName( string name )
		{
			this.name = name;
		}

		/// <summary>
		/// Takes either the template path or the sidecar path, because only the folder and base
		/// name are used: both "T1.xls" and "T1.xml" resolve to "T1.xml". Returns false when
		/// Xml.OpenXmlDocument gives null or the document has no root. Otherwise it returns
		/// whatever LoadXmlElement returns. The name is not reloaded here.
		/// </summary>
		public bool LoadFile( string filePath )
		{
			var name = Path.GetFileNameWithoutExtension( filePath );
			string xmlPath = Path.GetDirectoryName( filePath ) + "\\" + name + ".xml";
			var xmlDoc = Xml.OpenXmlDocument( xmlPath );
			if ( xmlDoc == null )
			{
				GC.KeepAlive( this );
				return false;
			}
			var root = xmlDoc.DocumentElement;
			if ( root == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			return LoadXmlElement( xmlDoc, root );
		}
		/// <summary>
		/// Builds a new sidecar from scratch. A Name element holding the current name is appended
		/// to the root first, then SaveXmlElement adds subclass data, and XmlDocument.Save
		/// overwrites any existing file. Nothing is written if Xml.CreateXmlDocument gives null or
		/// a document without a root.
		/// </summary>
		public void SaveFile()
		{
			string xmlPath = Path.GetDirectoryName( filePath ) + "\\" + Path.GetFileNameWithoutExtension( filePath ) + ".xml";
			var doc = Xml.CreateXmlDocument();
			if ( doc == null )
			{
				GC.KeepAlive( this );
				return;
			}
			var root = doc.DocumentElement;
			if ( root == null )
			{
				GC.KeepAlive( this );
				return;
			}
			var element = doc.CreateElement( "Name", root.NamespaceURI );
			if ( element != null )
			{
				root.AppendChild( element );
				element.InnerText = name;
			}
			
			SaveXmlElement( doc, root );

			doc.Save( xmlPath );

			GC.KeepAlive((object)this);
		}
		/// <summary>
		/// Deletes the template file and its sidecar. File.Delete does not throw for a file that is
		/// already absent, so a template with no sidecar is still removed.
		/// </summary>
		public void RemoveFile()
		{
			string xmlPath = Path.GetDirectoryName( filePath ) + "\\" + Path.GetFileNameWithoutExtension( filePath ) + ".xml";

			File.Delete( filePath );
			File.Delete( xmlPath );

			GC.KeepAlive((object)this);
		}
		/// <summary>
		/// Hook for subclasses to read extra sidecar data once the root is found. The base version
		/// accepts any sidecar.
		/// </summary>
		public virtual bool LoadXmlElement( XmlDocument doc, XmlElement root )
		{
			return true;
		}
		/// <summary>
		/// Hook for subclasses to append extra elements after Name. The base version writes nothing
		/// more.
		/// </summary>
		public virtual void SaveXmlElement( XmlDocument doc, XmlElement root )
		{
		}

		public static FabricateUserTemplateInfo CreateInstance( FabricateTemplateCommandType commandType, string name, string filePath )
		{
			return new FabricateUserTemplateInfo( name, filePath );
		}
		/// <summary>
		/// Copies the base template into the target folder under the first free numbered name, then
		/// writes its sidecar. The name joins the command type, the extension with its dot turned
		/// into an underscore, "Template", and a number from 1 upwards. So RectDuctStraightList
		/// with "base.xlsx" gives "RectDuctStraightList_xlsxTemplate1.xlsx", or Template2 if that
		/// exists. This prefix is what GetCommandType reads back later. The folder path must be
		/// non-empty, because its last character is indexed.
		/// </summary>
		public static FabricateUserTemplateInfo Create( string createTemplatePath, string name, FabricateTemplateCommandType commandType, string baseTemplateFilePath )
		{
			if ( createTemplatePath[createTemplatePath.Length - 1] != '\\' )
				createTemplatePath += "\\";

			var extension = Path.GetExtension( baseTemplateFilePath );
			var extensionImageName = extension.Replace( ".", "_" );
			var basePath = createTemplatePath + commandType.ToString() + extensionImageName + "Template";
			var templatePath = "";
			var templateNumber = 1;
			templatePath = basePath + templateNumber.ToString() + extension;
			if ( File.Exists( templatePath ) )
			{
				do
				{
					++templateNumber;
					templatePath = basePath + templateNumber.ToString() + extension;
				}
				while( File.Exists( templatePath ) );
			}

			// File.Copy without overwrite; the loop above chose a name that did not exist when it
			// was checked.
			File.Copy( baseTemplateFilePath, templatePath );

			var info = new FabricateUserTemplateInfo( name, templatePath );
			info.SaveFile();

			return info;
		}
		/// <summary>
		/// Same as the path overload, using the base template's FilePath.
		/// </summary>
		public static FabricateUserTemplateInfo Create( string createTemplatePath, string name, FabricateTemplateCommandType commandType, FabricateTemplateInfo baseTemplateInfo )
		{
			var baseTemplatePath = baseTemplateInfo.FilePath;
			return Create( createTemplatePath, name, commandType, baseTemplatePath );
		}
		/// <summary>
		/// The name comes from the sidecar's Name element, or from the base file name, and LoadFile
		/// then runs the subclass hook on the sidecar. An object is returned even when the sidecar
		/// is missing, so the result is never null.
		/// </summary>
		public static FabricateUserTemplateInfo OpenFile( FabricateTemplateCommandType commandType, string filePath )
		{
			var info = new FabricateUserTemplateInfo( OpenFile_GetTemplateName( filePath ), filePath );
			string xmlPath = Path.GetDirectoryName( filePath ) + "\\" + Path.GetFileNameWithoutExtension( filePath ) + ".xml";
			info.LoadFile( xmlPath );

			return info;
		}
	}
	/****************************************************************************/
	/*! FabricateTemplateインフォメーションリスト                               */
	/****************************************************************************/
	public class FabricateTemplateInfos : IEnumerable
	{
		/// <summary>
		/// Templates in insertion order; enumeration yields them as FabricateTemplateInfo objects.
		/// </summary>
		private List<FabricateTemplateInfo>	infos;

		public FabricateTemplateInfos()
		{
			infos	= new List<FabricateTemplateInfo>();
		}
		public virtual IEnumerator GetEnumerator()
		{
			var enumerator = (IEnumerator)infos.GetEnumerator();
			GC.KeepAlive((object)this);
			return enumerator;
		}
		public void AddTemplate( FabricateTemplateInfo templateInfo )
		{
			infos.Add( templateInfo );
			GC.KeepAlive((object)this);
		}
		public void AddTemplates( FabricateTemplateInfos templateInfos )
		{
			// Appends the other collection's entries in order. The same info objects are shared,
			// not copied.
			infos.AddRange( templateInfos.infos );
			GC.KeepAlive((object)this);
		}
		/// <summary>
		/// Scans only the top level of the folder and skips .xml sidecars, whatever their case.
		/// Keeps files whose name prefix gives exactly the requested command type, opens each with
		/// OpenFile and appends it. Entries already in the list are not checked, so scanning the
		/// same folder twice adds duplicates.
		/// </summary>
		public void LoadUserTemplates( string searchTemplatePath, FabricateTemplateCommandType commandType )
		{
			if ( searchTemplatePath[searchTemplatePath.Length-1] == '\\' )
				searchTemplatePath.Remove( searchTemplatePath.Length - 1 );

			foreach (var file in Directory.EnumerateFiles( searchTemplatePath, "*.*", SearchOption.TopDirectoryOnly) )
			{
				var extension = Path.GetExtension(file);
				if ( extension.ToLower() == ".xml" )
					continue;

				var fileName = Path.GetFileNameWithoutExtension( file );
				if ( commandType != FabricateTemplateInfo.GetCommandType( fileName ) )
					continue;

				var info = FabricateUserTemplateInfo.OpenFile( commandType, file );
				if ( info == null )
					continue;

				infos.Add( info );
			}

			GC.KeepAlive((object)this);
		}

		/****************************************************************************/
		/*! Rebroからのテンプレートの変換(移動)                                     */
		/****************************************************************************/
		public static bool ConvertFrom2023( string templateFolderPath2023, string templateFolderPath2024 )
		{
			// Prefers Template2.xml in the old folder and falls back to Template.xml. Returns
			// false only when neither exists, or when the document or its root cannot be obtained.
			// Otherwise it returns true, even if nothing was moved.
			string xmlPath = templateFolderPath2023 + "\\Template2.xml";
			if ( !File.Exists( xmlPath ) )
				xmlPath = templateFolderPath2023 + "\\Template.xml";
			if ( !File.Exists( xmlPath ) )
				return false;

			var xmlDoc = Xml.OpenXmlDocument( xmlPath );
			if ( xmlDoc == null )
				return false;

			var root = xmlDoc.DocumentElement;
			if ( root == null )
				return false;

			// For each command type, a list indexed by the number taken from each key. Each slot
			// holds a (template name, template path) pair assembled from separate Value elements.
			var pairs = new Dictionary<FabricateTemplateCommandType, List<Tuple<string,string>>>();

			foreach( XmlNode value in root.ChildNodes )
			{
				var item = value as XmlElement;
				if ( item == null )
					continue;

				if ( item.Name != "Value" )
					continue;

				var name = item.GetAttribute( "Key" );
				if ( String.IsNullOrEmpty( name ) )
					continue;

				// Only the first two dot-separated parts of Key are used. The first selects the
				// command type; the second gives a field name and an index.
				var names = name.Split( '.' );
				if ( names.Length < 2 )
					continue;

				var commandType = FabricateTemplateCommandType.Unknown;
				// The FabricateListup and FabricateUnit groups, and any group not listed, are
				// skipped. Every other listed group maps to one command type.
				if ( names[0] == "FabricateListup" )
					continue;
				else if ( names[0] == "FabricateUnit" )
					continue;
				else if ( names[0] == "FabricateDuctUnit" )
					commandType = FabricateTemplateCommandType.RectDuctPartChart;
				else if ( names[0] == "FabricateSpiralDuct" )
					commandType = FabricateTemplateCommandType.SpiralDuctUnitChart;
				else if ( names[0] == "FabricateListupSpiralDuct" )
					commandType = FabricateTemplateCommandType.SpiralDuctFabricateList;
				else if ( names[0] == "FabricateDuct" )
					commandType = FabricateTemplateCommandType.RectDuctChart;
				else if ( names[0] == "FabricateDuctStraightList" )
					commandType = FabricateTemplateCommandType.RectDuctStraightList;
				else if ( names[0] == "FabricateDuctFlangeList" )
					commandType = FabricateTemplateCommandType.RectDuctFlangeList;
				else
					continue;

				List<Tuple<string,string>> items = null;
				// The list for a command type is created as soon as a key maps to it, even if the
				// element is skipped further down.
				if ( !pairs.TryGetValue( commandType, out items ) )
				{
					items = new List<Tuple<string, string>>();
					pairs[commandType] = items;
				}

				string name2 = null;
				int number = 0;

				// A false return skips the element. Otherwise name2 must be TemplateName or
				// TemplatePath, and number picks the slot.
				if ( !ValleLia.Math.StringConvert.DivideStringNumber( names[1], ref name2, ref number ) )
					continue;

				string	content = item.InnerText;

				string	templateName = "";
				string	templatePath = "";
				if ( name2 == "TemplateName" )
					templateName = content;
				else if ( name2 == "TemplatePath" )
					templatePath = content;
				else
					continue;

				// Each element fills one half of its slot and keeps the other half, and an empty
				// value also keeps what the slot had. For example, name2 TemplatePath with number
				// 2 on an empty list pads slots 0 and 1 with empty pairs and stores ("", path) at
				// 2. A later TemplateName for slot 2 keeps that path and stores (name, path).
				if ( number < items.Count )
				{
					var pair = items[number];
					if ( String.IsNullOrEmpty( templateName ) )
						templateName = pair.Item1;
					if ( String.IsNullOrEmpty( templatePath ) )
						templatePath = pair.Item2;
				}
				else
				{
					while( items.Count <= number )
					{
						string	text = "";
						items.Add( new Tuple<string, string>( text, text ) );
					}
				}

				items[number] = new Tuple<string, string>( templateName, templatePath );
			}

			foreach( var key in pairs.Keys )
			{
				var items = pairs[key];
				for ( int i = 0; i < items.Count; ++ i )
				{
					var name = items[i].Item1;
					var filePath = items[i].Item2;

					// Paths are relative to the old folder. A padded slot with an empty path
					// points at the folder itself, which File.Exists reports as absent, so it is
					// skipped.
					if ( !File.Exists( templateFolderPath2023 + "\\" + filePath ) )
						continue;

					var extension = Path.GetExtension( filePath );
					var extensionImageName = extension.Replace( ".", "_" );

					// Picks the first free number in the new folder, starting at 1, with the same
					// naming scheme as Create, e.g. "RectDuctChart_rebTemplate1.reb".
					int templateNumber = 1;
					string	newFileName;
					do
					{
						var number = templateNumber;
						newFileName = key.ToString() + extensionImageName + "Template" + number.ToString() + extension;
						++templateNumber;
					}
					while( File.Exists( templateFolderPath2024 + "\\" + newFileName ) );

					// Moves rather than copies, so the file is gone from the old folder
					// afterwards.
					File.Move( templateFolderPath2023 + "\\" + filePath, templateFolderPath2024 + "\\" + newFileName );

					// Opening reads any sidecar already present at the new name. The name from the
					// old XML then replaces it, and SaveFile writes a new sidecar.
					var templateInfo = FabricateUserTemplateInfo.OpenFile( key, templateFolderPath2024 + "\\" + newFileName );
					if ( templateInfo != null )
					{
						templateInfo.SetName( name );
						templateInfo.SaveFile();
					}
				}
			}

			return true;
		}
	}
}
