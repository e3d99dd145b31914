/*
 * Describes fabrication-list and drawing templates and where their files live. A template is
 * either built in, resolved under the application's Templates directory, or a user copy kept in a
 * FabricateTemplate subfolder of the local data directory. Static factories build the built-in
 * templates. The GetCustom* readers load user entries from a key/value configuration, filtering
 * them through CheckParam, and the matching Save* methods write a whole list back. The CreateNew*
 * instance methods copy a chosen file into the user folder under the first free numbered name,
 * filling only Filename. DeleteTemplateFile removes a user copy's file. Each category uses its own
 * key prefix and file-name pattern in the same configuration and folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 加工テンプレート。
	/// </summary>
	public class FabricateTemplate
	{
		/// <summary>
		/// システムテンプレートかどうか。
		/// </summary>
		public bool SystemTemplate;

		/// <summary>
		/// 名称。
		/// </summary>
		public string Name;

		/// <summary>
		/// ファイル名。
		/// </summary>
		public string Filename;

		/// <summary>
		/// フルパス。
		/// </summary>
		public string FullPath{
			get{
				// System templates resolve under the Templates directory and user templates under
				// LocalDataFiles plus FabricateTemplateFolder. The parts are joined by plain
				// string concatenation with no separator added, so a user Filename of
				// Template3.xlsx gives LocalDataFiles + "FabricateTemplate\Template3.xlsx". The
				// result depends on SystemTemplate at the time of the call, so changing that flag
				// moves the path to the other directory.
				if(this.SystemTemplate)
				{
					return ValleLia.Application.Directories.Templates + this.Filename;
				}
				else
				{
					return (ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder) + this.Filename;
				}
			}
		}

		/// <summary>
		/// 単製品図テンプレートかどうか。
		/// </summary>
		public bool UnitMode;

		public const string UnitUserPrefix = "***";

		/// <summary>
		/// Returns Name, so any display that formats the object through ToString shows the
		/// template's name rather than the type name.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		#region 標準の加工表テンプレート

		/// <summary>
		/// システムテンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplateXlsx1()
		{
			FabricateTemplate element;
			
			// Each call builds a fresh instance and reads nothing from disk or configuration, so
			// the file is not checked to exist here. SystemTemplate makes FullPath point into the
			// Templates directory and makes DeleteTemplateFile refuse the object. UnitMode stays
			// at its default of false for these list templates.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.Name = "模板１(xlsx)";
			element.Filename = "PipeFabricateListTemplate1.xlsx";

			return element;
		}

		/// <summary>
		/// システムテンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplateXlsx2()
		{
			FabricateTemplate element;
			
			// Same pattern as GetSystemTemplateXlsx1; only the display name and the file name
			// differ.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.Name = "模板２(xlsx)";
			element.Filename = "PipeFabricateListTemplate2.xlsx";

			return element;
		}

		/// <summary>
		/// システムテンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplateXls1()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.Name = "模板１(xls)";
			element.Filename = "PipeFabricateListTemplate1.xls";

			return element;
		}

		/// <summary>
		/// システムテンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplateXls2()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.Name = "模板２(xls)";
			element.Filename = "PipeFabricateListTemplate2.xls";

			return element;
		}

		/// <summary>
		/// ユーザーテンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			// The list starts empty, so a missing or zero count yields an empty list rather than
			// null.
			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			// A new configuration object is loaded from LocalDataFiles on every call, so the
			// result reflects what was last saved there, not edits still held in memory elsewhere.
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// The count defaults to 0 when the key is absent, which skips the loop entirely.
			count = config.Parameters.GetInt32("FabricateListup.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				// Entries sit under indexed keys: for a count of 2 the loop reads
				// TemplateName0/TemplatePath0 and TemplateName1/TemplatePath1, with empty strings
				// for missing keys. Despite the key name, the path value is used as a bare file
				// name that FullPath joins to the user folder.
				element.Name = config.Parameters.GetString("FabricateListup.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateListup.TemplatePath" + i, "");
				// CheckParam drops entries with an empty name or file name, or whose file no
				// longer exists in the user folder. Dropping is silent: with a stored count of 3
				// and the second file deleted, the list holds 2 entries, and saving that list
				// rewrites indices 0 and 1 with a count of 2. UnitMode stays false for this
				// category.
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーテンプレートを保存する。
		/// </summary>
		public static void SaveCustomTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			// Loading before writing keeps every other key in the configuration, including the
			// other template categories stored alongside this one.
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				// The count is written first, then indices 0 to Count-1 in list order, so a
				// template's list position becomes its stored index. Keys for higher indices left
				// from an earlier, longer list are not removed here; readers ignore them because
				// they stop at the count.
				config.Parameters.SetInt32("FabricateListup.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateListup.TemplateName" + i, list[i].Name);
					// Only Name and Filename are persisted. SystemTemplate and UnitMode are not
					// stored, and each reader sets UnitMode by category instead.
					config.Parameters.SetString("FabricateListup.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				// A null or empty list stores a count of 0, which makes GetCustomTemplates return
				// an empty list. The old indexed keys stay in place but are never read.
				config.Parameters.SetInt32("FabricateListup.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewTemplateFile(string refTemplateFile)
		{
			string filename;
			string sFormat;
		          
			// When the source file is missing, returns false before Filename is touched.
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			// The suffix test is case-insensitive through ToLower. Any source that does not end in
			// .xlsx, whatever its extension, gets the .xls name pattern.
			if(refTemplateFile.ToLower().EndsWith(".xlsx"))
			{
				sFormat = FabricateTemplate.FabricateTemplateFilenameXLSX;
			}
			else
			{
				sFormat = FabricateTemplate.FabricateTemplateFilenameXLS;
			}

			// Tries numbers 1 through 99 and takes the first name not yet present in the user
			// folder. {0:d} prints the plain integer, so with Template1.xlsx and Template2.xlsx
			// present the copy becomes Template3.xlsx. Gaps are reused: if only Template2.xlsx
			// exists, Template1.xlsx is chosen. If all 99 names are taken, the loop ends and false
			// is returned.
			for (int i = 1; i < 100; i++)
			{
				filename = String.Format(sFormat, i);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					// Filename is set before the copy because FullPath is built from it. The copy
					// lands at FullPath, which matches the path checked above only while
					// SystemTemplate is false, as on a new instance. If the copy then throws,
					// Filename keeps the attempted name while the method returns false.
					this.Filename = filename;
					try
					{
						// The user folder is created on first use; Directory.CreateDirectory also
						// creates any missing parent directories.
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						// File.Copy without the overwrite flag throws if the target exists by now.
						// That exception, or any other raised in this block, ends in the catch
						// below with a false result.
						File.Copy(refTemplateFile, this.FullPath);
						// A copy keeps the source's attributes, so a read-only source would
						// produce a read-only user template. XOR toggles the bit, and the guard
						// means it only ever clears it here.
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					// Returns at the first success, so exactly one copy is made. Only Filename is
					// filled. Name must still be set for the entry to pass CheckParam, and nothing
					// reaches the configuration until a Save method runs.
					return true;
				}
			}

			return false;

		}

		/// <summary>
		/// Relative subfolder under LocalDataFiles shared by every user template category. It ends
		/// in a backslash because FullPath and the existence checks append the file name to it
		/// directly.
		/// </summary>
		public const string FabricateTemplateFolder = "FabricateTemplate\\";
		/// <summary>
		/// Composite format strings for CreateNewTemplateFile; {0:d} takes the sequence number, so
		/// 7 gives Template7.xlsx or Template7.xls.
		/// </summary>
		public const string FabricateTemplateFilenameXLSX = "Template{0:d}.xlsx";
		public const string FabricateTemplateFilenameXLS = "Template{0:d}.xls";

		#endregion

		#region 単製品図テンプレート

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemUnitTemplate1()
		{
			FabricateTemplate element;
			
			// Unit-drawing system templates set UnitMode to true, unlike the list templates above.
			// Their .reb files are looked up in the Templates directory through FullPath.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单元图(A4)";
			element.Filename = "PipeUnitTemplate(A4).reb";

			return element;
		}

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemUnitTemplate2()
		{
			FabricateTemplate element;
			
			// Same as GetSystemUnitTemplate1 apart from the display name and file name.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单元图(A3)";
			element.Filename = "PipeUnitTemplate(A3).reb";

			return element;
		}

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemUnitTemplate3()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单品加工图(3段)";
			element.Filename = "PipeSingleFabricateTemplate3.reb";

			return element;
		}

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemUnitTemplate4()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单品加工图(5段)";
			element.Filename = "PipeSingleFabricateTemplate5.reb";

			return element;
		}

		/// <summary>
		/// ユーザーの単製品図テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomUnitTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Same read pattern as GetCustomTemplates under the FabricateUnit key prefix. UnitMode
			// is set before CheckParam, although CheckParam does not look at it.
			count = config.Parameters.GetInt32("FabricateUnit.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateUnit.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateUnit.TemplatePath" + i, "");
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーの単製品図テンプレートを保存する。
		/// </summary>
		public static void SaveCustomUnitTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			// Same save pattern as SaveCustomTemplates under the FabricateUnit prefix, so the two
			// categories keep separate counts and indices in one configuration.
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateUnit.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateUnit.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateUnit.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateUnit.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewUnitTemplateFile(string refTemplateFile)
		{
			string filename;
			string sExtension;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			// With AcademicOption the source extension is kept as is; otherwise the copy is always
			// named .reb, whatever the source extension. Path.GetExtension includes the valvavan, e.g.
			// ".areb", and returns an empty string when the source has no extension.
			if(ValleLia.Application.Info.AcademicOption)
			{
				sExtension = Path.GetExtension(refTemplateFile);
			}
			else
			{
				sExtension = ".reb";
			}

			for (int i = 1; i < 100; i++)
			{
				// {0:d} is the sequence number and {1} the extension with its valvavan, e.g. 3 and
				// ".reb" give Template3.reb.
				filename = String.Format(FabricateTemplate.FabricateTemplateUnitFilename, i, sExtension);
				// The existence check uses the same user folder as the list templates, and the
				// Template prefix is shared with CreateNewTemplateFile. Only the extension keeps
				// the names apart, so a .reb copy can take number 1 even when Template1.xlsx
				// exists.
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;

		}

		/// <summary>
		/// Used with String.Format by CreateNewUnitTemplateFile. No dot is inserted between the
		/// number and the extension, because the extension string carries its own.
		/// </summary>
		public const string FabricateTemplateUnitFilename = "Template{0:d}{1}";

		#endregion

		#region ダクト単製品図テンプレート

		/// <summary>
		/// システムのダクト単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemDuctUnitTemplate()
		{
			FabricateTemplate element;
			
			// The only system template for duct unit drawings: both SystemTemplate and UnitMode
			// are true.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "风管构件图";
			element.Filename = "DuctUnitTemplate.reb";

			return element;
		}

		/// <summary>
		/// ユーザーのダクト単製品図テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomDuctUnitTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Reads the FabricateDuctUnit prefix. Entries come back with UnitMode true and go
			// through the same CheckParam filter as the other categories.
			count = config.Parameters.GetInt32("FabricateDuctUnit.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateDuctUnit.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateDuctUnit.TemplatePath" + i, "");
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーのダクト単製品図テンプレートを保存する。
		/// </summary>
		public static void SaveCustomDuctUnitTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			// Saves under the FabricateDuctUnit prefix, with the same rules as the other Save
			// methods: existing keys are kept, and a null or empty list writes a count of 0.
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateDuctUnit.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateDuctUnit.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateDuctUnit.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateDuctUnit.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewDuctUnitTemplateFile(string refTemplateFile)
		{
			string filename;
			string sExtension;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			// The extension rule matches CreateNewUnitTemplateFile. Path.GetExtension keeps the
			// original case, so under AcademicOption a source named a.REB yields a copy ending in
			// .REB.
			if(ValleLia.Application.Info.AcademicOption)
			{
				sExtension = Path.GetExtension(refTemplateFile);
			}
			else
			{
				sExtension = ".reb";
			}

			for (int i = 1; i < 100; i++)
			{
				// The DuctTemplate prefix keeps these copies apart from Template{n} files in the
				// same folder. With DuctTemplate1.reb present and the .reb extension chosen, the
				// copy becomes DuctTemplate2.reb.
				filename = String.Format(FabricateTemplate.FabricateTemplateDuctUnitFilename, i, sExtension);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;

		}

		public const string FabricateTemplateDuctUnitFilename = "DuctTemplate{0:d}{1}";

		#endregion

		#region ダクト 単品図テンプレート

		/// <summary>
		/// システムのダクト　単品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemFabricateDuctTemplate1()
		{
			FabricateTemplate element;
			
			// The number in the method name does not follow the file name: this factory returns
			// FabricateDuctTemplate2.reb, and GetSystemFabricateDuctTemplate2 returns
			// FabricateDuctTemplate.reb.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "风管单品图";
			element.Filename = "FabricateDuctTemplate2.reb";

			return element;
		}

		/// <summary>
		/// システムのダクト　単品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemFabricateDuctTemplate2()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "风管单品图(按厚度)";
			element.Filename = "FabricateDuctTemplate.reb";

			return element;
		}

		/// <summary>
		/// ユーザーのダクト　単品図テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomFabricateDuctTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Reads the FabricateDuct prefix, returning entries with UnitMode true.
			count = config.Parameters.GetInt32("FabricateDuct.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateDuct.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateDuct.TemplatePath" + i, "");
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーのダクト　単品図テンプレートを保存する。
		/// </summary>
		public static void SaveCustomFabricateDuctTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			// Saves under the FabricateDuct prefix, with the same overwrite and zero-count rules
			// as the other Save methods.
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateDuct.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateDuct.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateDuct.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateDuct.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewFabricateDuctTemplateFile(string refTemplateFile)
		{
			string filename;
			string sExtension;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			if(ValleLia.Application.Info.AcademicOption)
			{
				sExtension = Path.GetExtension(refTemplateFile);
			}
			else
			{
				sExtension = ".reb";
			}

			for (int i = 1; i < 100; i++)
			{
				// User copies named FabricateDuctTemplate{n} live in the user folder, while system
				// templates live in the Templates directory. A user copy named
				// FabricateDuctTemplate2.reb therefore does not replace the system file of that
				// name.
				filename = String.Format(FabricateTemplate.FabricateDuctTemplateFilename, i, sExtension);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;

		}

		public const string FabricateDuctTemplateFilename = "FabricateDuctTemplate{0:d}{1}";

		#endregion

        #region ダクト直管清単テンプレート

		/// <summary>
		/// システムのダクト直管清単テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemFabricateDuctStraightListTemplate()
		{
			FabricateTemplate element;
			
			// A list template, so UnitMode is left at false here.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.Name = "直管清单";
			element.Filename = "FabricateDuctStraightListTemplate.xlsx";

			return element;
		}

		/// <summary>
		/// ユーザーのダクト　直管清単テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomFabricateDuctStraightListTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			count = config.Parameters.GetInt32("FabricateDuctStraightList.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateDuctStraightList.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateDuctStraightList.TemplatePath" + i, "");
				// User entries in this category get UnitMode true here, while
				// GetSystemFabricateDuctStraightListTemplate leaves it false. The flag is not
				// persisted, so this line alone decides it for loaded entries.
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーのダクト　直管清単テンプレートを保存する。
		/// </summary>
		public static void SaveCustomFabricateDuctStraightListTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateDuctStraightList.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateDuctStraightList.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateDuctStraightList.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateDuctStraightList.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewFabricateDuctStraightListTemplateFile(string refTemplateFile)
		{
			string filename;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			for (int i = 1; i < 100; i++)
			{
				// The pattern has a single placeholder and fixes the extension at .xlsx,
				// independent of the source file's extension.
				filename = String.Format(FabricateTemplate.FabricateDuctStraightListTemplateFilename, i);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;

		}

		public const string FabricateDuctStraightListTemplateFilename = "FabricateDuctStraightListTemplate{0:d}.xlsx";
		
		#endregion

        #region ダクト法兰、加固、扁铁清単テンプレート

		/// <summary>
		/// システムのダクト法兰、加固、扁铁清単テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemFabricateDuctFlangeListTemplate()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			// A list template, so UnitMode stays false, as for the straight-list system template.
			element.Name = "法兰、加固、扁铁清单";
			element.Filename = "FabricateDuctFlangeListTemplate.xlsx";

			return element;
		}

		/// <summary>
		/// ユーザーのダクト　法兰、加固、扁铁清単テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomFabricateDuctFlangeListTemplates()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Reads the FabricateDuctFlangeList prefix. As with the straight list, loaded entries
			// get UnitMode true.
			count = config.Parameters.GetInt32("FabricateDuctFlangeList.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateDuctFlangeList.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateDuctFlangeList.TemplatePath" + i, "");
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーのダクト　法兰、加固、扁铁清単テンプレートを保存する。
		/// </summary>
		public static void SaveCustomFabricateDuctFlangeListTemplates(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateDuctFlangeList.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateDuctFlangeList.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateDuctFlangeList.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateDuctFlangeList.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewFabricateDuctFlangeListTemplateFile(string refTemplateFile)
		{
			string filename;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			for (int i = 1; i < 100; i++)
			{
				// As with the straight list, the extension is fixed by the pattern, so number 4
				// gives FabricateDuctFlangeListTemplate4.xlsx.
				filename = String.Format(FabricateTemplate.FabricateDuctFlangeListTemplateFilename, i);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;

		}

		public const string FabricateDuctFlangeListTemplateFilename = "FabricateDuctFlangeListTemplate{0:d}.xlsx";
 		
		#endregion

		#region 螺旋ダクト単製品図テンプレート

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplate1ForSpiralDuct()
		{
			FabricateTemplate element;
			
			// This region mixes unit drawings (UnitMode true, .reb files) with Excel lists
			// (UnitMode false, .xlsx or .xls). The Excel factories set UnitMode false explicitly,
			// which matches the default.
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单品加工图(3段)";
			element.Filename = "SpiralDuctSingleFabricateTemplate3.reb";

			return element;
		}

		/// <summary>
		/// システムの単製品図テンプレートを取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplate2ForSpiralDuct()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "单品加工图(5段)";
			element.Filename = "SpiralDuctSingleFabricateTemplate5.reb";

			return element;
		}

		/// <summary>
		/// システムのExcel形式加工表テンプレート(螺旋ダクト)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplate3ForSpiralDuctXlsx()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "模板(xlsx)";
			element.Filename = "SpiralDuctFabricateListTemplate1.xlsx";

			return element;
		}

		/// <summary>
		/// システムのExcel形式加工表テンプレート(螺旋ダクト)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemTemplate3ForSpiralDuctXls()
		{
			FabricateTemplate element;
			
			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "模板(xls)";
			element.Filename = "SpiralDuctFabricateListTemplate1.xls";

			return element;
		}

		/// <summary>
		/// システムのプレハブリストテンプレート(スパイラルダクト、3段)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemPrefabListTemplate1ForSpiralDuct()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			// Prefab list templates are .reb files and are flagged as unit templates like the
			// drawings above.
			element.UnitMode = true;
			element.Name = "プレハブリスト(3段)";
			element.Filename = "SpiralDuctPrefabListTemplate1.reb";

			return element;
		}

		/// <summary>
		/// システムのプレハブリストテンプレート(スパイラルダクト、5段)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemPrefabListTemplate2ForSpiralDuct()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = true;
			element.Name = "プレハブリスト(5段)";
			element.Filename = "SpiralDuctPrefabListTemplate2.reb";

			return element;
		}

		/// <summary>
		/// システムの直管リストテンプレート(スパイラルダクト、xlsx)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemStraightListTemplateForSpiralDuctXlsx()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "直管リスト(xlsx)";
			element.Filename = "SpiralDuctStraightListTemplate.xlsx";

			return element;
		}

		/// <summary>
		/// システムの直管リストテンプレート(スパイラルダクト、xls)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemStraightListTemplateForSpiralDuctXls()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "直管リスト(xls)";
			element.Filename = "SpiralDuctStraightListTemplate.xls";

			return element;
		}

		/// <summary>
		/// システムの継手リストテンプレート(スパイラルダクト)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemJointListTemplateForSpiralDuctXlsx()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "継手リスト(xlsx)";
			element.Filename = "SpiralDuctJointListTemplate.xlsx";

			return element;
		}

		/// <summary>
		/// システムのフレキシブルダクトリストテンプレート(スパイラルダクト)を取得する。
		/// </summary>
		public static FabricateTemplate GetSystemFlexibleDuctListTemplateForSpiralDuctXlsx()
		{
			FabricateTemplate element;

			element = new FabricateTemplate();
			element.SystemTemplate = true;
			element.UnitMode = false;
			element.Name = "フレキシブルダクトリスト(xlsx)";
			element.Filename = "SpiralDuctFlexibleDuctListTemplate.xlsx";

			return element;
		}

		/// <summary>
		/// テンプレートファイルをコピーして取得する。
		/// </summary>
		public bool CreateNewTemplateFileForSpiralDuct(string refTemplateFile, bool isRebro)
		{
			string filename;
			string sExtension;
		          
			if(!File.Exists(refTemplateFile))
			{
				return false;
			}
		          
			// isRebro picks the extension rule. True follows the .reb/AcademicOption rule of the
			// other unit templates. False keeps the Excel format through a case-insensitive .xlsx
			// test and falls back to .xls for any other source.
			if(isRebro)
			{
				if(ValleLia.Application.Info.AcademicOption)
				{
					sExtension = Path.GetExtension(refTemplateFile);
				}
				else
				{
					sExtension = ".reb";
				}
			}
			else
			{
				if(refTemplateFile.ToLower().EndsWith(".xlsx"))
				{
					sExtension = ".xlsx";
				}
				else
				{
					sExtension = ".xls";
				}
			}

			for (int i = 1; i < 100; i++)
			{
				// Both kinds share the SpiralDuctTemplate prefix, and numbering is tracked per
				// extension. With SpiralDuctTemplate1.reb present, an Excel copy can still be
				// named SpiralDuctTemplate1.xlsx.
				filename = String.Format(FabricateTemplate.FabricateTemplateSpiralDuctFilename, i, sExtension);
				if ((!File.Exists(ValleLia.Application.Directories.LocalDataFiles+FabricateTemplate.FabricateTemplateFolder+filename)))
				{
					this.Filename = filename;
					try
					{
						if(!Directory.Exists(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder))
						{
							Directory.CreateDirectory(ValleLia.Application.Directories.LocalDataFiles + FabricateTemplate.FabricateTemplateFolder);
						}
						File.Copy(refTemplateFile, this.FullPath);
						if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
						}
					}
					catch(Exception)
					{
						return false;
					}
				
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// ユーザーの単製品図テンプレートを取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomRebroTemplatesForSpiralDuct()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Entries under the FabricateSpiralDuct prefix come back with UnitMode true.
			count = config.Parameters.GetInt32("FabricateSpiralDuct.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateSpiralDuct.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateSpiralDuct.TemplatePath" + i, "");
				element.UnitMode = true;
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーのExcel形式加工表テンプレート(螺旋ダクト)を取得する。
		/// </summary>
		public static List<FabricateTemplate> GetCustomExcelTemplatesForSpiralDuct()
		{
			List<FabricateTemplate> results;
			ValleLia.Tools.FabricateTemplates config;
			int count;
			FabricateTemplate element;
			int i;

			results = new List<FabricateTemplate>();

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Excel entries use the separate FabricateListupSpiralDuct prefix and keep UnitMode
			// false. Loading one kind therefore never returns the other, even though their files
			// share one folder and one name prefix.
			count = config.Parameters.GetInt32("FabricateListupSpiralDuct.TemplateCount", 0);
			for(i=0;i<count;i++)
			{
				element = new FabricateTemplate();
				element.Name = config.Parameters.GetString("FabricateListupSpiralDuct.TemplateName" + i, "");
				element.Filename = config.Parameters.GetString("FabricateListupSpiralDuct.TemplatePath" + i, "");
				if(element.CheckParam())
				{
					results.Add(element);
				}
			}
			return results;
		}

		/// <summary>
		/// ユーザーの単製品図テンプレートを保存する。
		/// </summary>
		public static void SaveCustomRebroTemplatesForSpiralDuct(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Writes only the FabricateSpiralDuct keys, leaving the Excel list under
			// FabricateListupSpiralDuct untouched.
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateSpiralDuct.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateSpiralDuct.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateSpiralDuct.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateSpiralDuct.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// ユーザーのExcel形式加工表テンプレート(螺旋ダクト)を保存する。
		/// </summary>
		public static void SaveCustomExcelTemplatesForSpiralDuct(List<FabricateTemplate> list)
		{
			ValleLia.Tools.FabricateTemplates config;
			int i;

			config = new ValleLia.Tools.FabricateTemplates();
			config.Load(ValleLia.Application.Directories.LocalDataFiles);
			// Writes only the FabricateListupSpiralDuct keys, with the same count-then-index
			// layout as every other Save method.
			if(list!=null && list.Count>0)
			{
				config.Parameters.SetInt32("FabricateListupSpiralDuct.TemplateCount", list.Count);
				for(i=0;i<list.Count;i++)
				{
					config.Parameters.SetString("FabricateListupSpiralDuct.TemplateName" + i, list[i].Name);
					config.Parameters.SetString("FabricateListupSpiralDuct.TemplatePath" + i, list[i].Filename);
				}
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
			else
			{
				config.Parameters.SetInt32("FabricateListupSpiralDuct.TemplateCount", 0);
				config.Save(ValleLia.Application.Directories.LocalDataFiles);
			}
		}

		/// <summary>
		/// Used by CreateNewTemplateFileForSpiralDuct for both kinds; {1} is whichever extension
		/// the isRebro branch chose.
		/// </summary>
		public const string FabricateTemplateSpiralDuctFilename = "SpiralDuctTemplate{0:d}{1}";

		#endregion

		#region UI

		/// <summary>
		/// テンプレートファイルを削除する。
		/// </summary>
		public bool DeleteTemplateFile()
		{
			// System templates are never deleted; the method returns false before touching the
			// Templates directory.
			if(this.SystemTemplate)
			{
				return false;
			}
		          
			try
			{
				// File.GetAttributes throws when the file is missing, so deleting an entry whose
				// file is already gone returns false. The read-only bit is cleared first because
				// File.Delete refuses read-only files.
				if((File.GetAttributes(this.FullPath) & FileAttributes.ReadOnly) != 0)
				{
					File.SetAttributes(this.FullPath, File.GetAttributes(this.FullPath) ^ FileAttributes.ReadOnly);
				}
				// Only the file is removed. The configuration still lists the entry until its list
				// is saved without it, and until then the readers drop it because CheckParam
				// fails.
				File.Delete(this.FullPath);
			}
			catch(Exception)
			{
				return false;
			}
		          
			return true;

		}

		/// <summary>
		/// パラメータチェック。
		/// </summary>
		public bool CheckParam()
		{
			// Checks run in order: non-empty Name, non-empty Filename, then existence at FullPath.
			// Short-circuiting means FullPath is built only once Filename is known to be
			// non-empty.
			if(string.IsNullOrEmpty(this.Name))
			{
				return false;
			}
			if(string.IsNullOrEmpty(this.Filename))
			{
				return false;
			}
			// For a user template this looks in the user folder and for a system template in the
			// Templates directory, following FullPath.
			if(!File.Exists(this.FullPath))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies sourceFile to destFile. Under AcademicOption the work goes to
		/// MainForm.FileCopyForAcademic, and the destination is made to end in .areb: a.reb becomes
		/// a.reb.areb, while b.AREB is kept because the extension is compared in lower case.
		/// </summary>
		public static void FileCopy(string sourceFile, string destFile)
		{
			if(ValleLia.Application.Info.AcademicOption)
			{
				if(System.IO.Path.GetExtension(destFile).ToLowerInvariant() != ".areb")
				{
					destFile = destFile + ".areb";
				}
				// A false result from the academic copy becomes an ApplicationException, so
				// callers learn of failure only through the exception; the method returns no
				// status.
				if(!ValleLia.Application.MainForm.FileCopyForAcademic(sourceFile, destFile))
				{
					throw new System.ApplicationException("Fail to convert");
				}
			}

			else
			{
				// Outside AcademicOption a plain File.Copy with overwrite set to true replaces any
				// existing destFile.
				File.Copy(sourceFile, destFile, true);
			}
		}

		#endregion
	}
}
