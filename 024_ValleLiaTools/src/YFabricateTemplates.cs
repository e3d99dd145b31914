using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;

namespace ValleLia.Tools
{
	/// <summary>
	/// Holds the fabrication list-up template settings stored in FabricateTemplate\Template2.xml
	/// under the user settings folder. userSettingsFolder is concatenated directly, so it must end
	/// with a path separator.
	/// </summary>
	public class YFabricateTemplates
	{
		private SettingsProvider parameters;

		public SettingsProvider Parameters
		{
			get
			{
				return this.parameters;
			}
		}

		public YFabricateTemplates()
		{
			this.parameters = new SettingsProvider();
		}

		/// <summary>
		/// If Template2.xml cannot be loaded, it is built once from the older Template.xml and then
		/// loaded again. Any exception gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Load(string userSettingsFolder)
		{
			try
			{
				if (this.parameters.Load(userSettingsFolder + "FabricateTemplate\\Template2.xml"))
				{
					return true;
				}
				this.CreateTemplateXMLFromOld(userSettingsFolder);
				bool flag = this.parameters.Load(userSettingsFolder + "FabricateTemplate\\Template2.xml");
				GC.KeepAlive(this);
				return flag;
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
			return false;
		}

		public void Save(string userSettingsFolder)
		{
			try
			{
				if (!Directory.Exists(userSettingsFolder + "FabricateTemplate\\"))
				{
					Directory.CreateDirectory(userSettingsFolder + "FabricateTemplate\\");
				}
				this.parameters.Save(userSettingsFolder + "FabricateTemplate\\Template2.xml");
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies the list-up and unit template name and path entries, numbered 0 to count-1, from
		/// the older option-setting keys to the new keys. Keys that are missing are read into the
		/// preset defaults of 0 and "".
		/// </summary>
		public void LoadOldVersion(SettingsProvider optionSettings)
		{
			int num = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateCount", ref num);
			this.parameters.SetValue<int>("FabricateListup.TemplateCount", num);
			int num2 = 0;
			if (0 < num)
			{
				do
				{
					string text = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateName" + num2.ToString(), ref text);
					string text2 = text;
					this.parameters.SetValue("FabricateListup.TemplateName" + num2.ToString(), text2);
					text = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplatePath" + num2.ToString(), ref text);
					text2 = text;
					this.parameters.SetValue("FabricateListup.TemplatePath" + num2.ToString(), text2);
					num2++;
				}
				while (num2 < num);
			}
			int num3 = 0;
			optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitCount", ref num3);
			this.parameters.SetValue<int>("FabricateUnit.TemplateCount", num3);
			int num4 = 0;
			if (0 < num3)
			{
				do
				{
					string text3 = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitName" + num4.ToString(), ref text3);
					string text4 = text3;
					this.parameters.SetValue("FabricateUnit.TemplateName" + num4.ToString(), text4);
					text3 = "";
					optionSettings.GetValue("StaticSettings.Drawing.FabricateListupDialog.TemplateUnitPath" + num4.ToString(), ref text3);
					text4 = text3;
					this.parameters.SetValue("FabricateUnit.TemplatePath" + num4.ToString(), text4);
					num4++;
				}
				while (num4 < num3);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The stream format is an Int32 count followed by that many pairs of strings (name, path),
		/// then the section files, which are extracted into folder. The order of these reads has to
		/// match the writer.
		/// </summary>
		public void ReadOldVersion(Stream stream, string folder)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			int num = binaryReader.ReadInt32();
			this.parameters.SetValue<int>("FabricateListup.TemplateCount", num);
			int num2 = 0;
			if (0 < num)
			{
				do
				{
					string text = binaryReader.ReadString();
					this.parameters.SetValue("FabricateListup.TemplateName" + num2.ToString(), text);
					string text2 = binaryReader.ReadString();
					this.parameters.SetValue("FabricateListup.TemplatePath" + num2.ToString(), text2);
					num2++;
				}
				while (num2 < num);
			}
			SectionFileReader.ReadFiles(stream, folder);
			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
			int num3 = 0;
			this.parameters.GetValue("FabricateUnit.TemplateCount", ref num3);
			int num4 = 0;
			if (0 < num3)
			{
				do
				{
					list.Add(this.parameters.get_String("FabricateUnit.TemplateName" + num4.ToString()));
					list2.Add(this.parameters.get_String("FabricateUnit.TemplatePath" + num4.ToString()));
					num4++;
				}
				while (num4 < num3);
			}
			// Every Template*.reb file in folder whose name is not already a unit path, compared
			// case-insensitively, is registered under the first generated name not yet in use,
			// counting up from 1.
			string[] files = Directory.GetFiles(folder, "Template*.reb");
			int num5 = 0;
			if (0 < files.Length)
			{
				do
				{
					string text3 = Path.GetFileName(files[num5]);
					string text4 = text3.ToLowerInvariant();
					bool flag = false;
					using (List<string>.Enumerator enumerator = list2.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							if (enumerator.Current.ToLowerInvariant() == text4)
							{
								flag = true;
								break;
							}
						}
					}
					if (!flag)
					{
						int num6 = 0;
						string text5;
						do
						{
							num6++;
							text5 = string.Format("テンプレート({0})", num6);
							flag = false;
							using (List<string>.Enumerator enumerator2 = list.GetEnumerator())
							{
								while (enumerator2.MoveNext())
								{
									if (enumerator2.Current == text5)
									{
										flag = true;
										break;
									}
								}
							}
						}
						while (flag);
						list.Add(text5);
						list2.Add(text3);
					}
					num5++;
				}
				while (num5 < files.Length);
			}
			// The unit count and entries are rewritten in full, so the existing entries keep their
			// indexes and the new files follow them.
			int count = list.Count;
			this.parameters.SetValue<int>("FabricateUnit.TemplateCount", count);
			int num7 = 0;
			if (0 < list.Count)
			{
				do
				{
					string text6 = list[num7];
					this.parameters.SetValue("FabricateUnit.TemplateName" + num7.ToString(), text6);
					string text7 = list2[num7];
					this.parameters.SetValue("FabricateUnit.TemplatePath" + num7.ToString(), text7);
					num7++;
				}
				while (num7 < list.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only the FabricateTemplate folder is written. optionSettings is not used.
		/// </summary>
		public static void Export(SectionFileWriter swriter, string userSettingsFolder, SettingsProvider optionSettings)
		{
			new BinaryWriter(swriter.Stream);
			swriter.WriteFiles(userSettingsFolder + "FabricateTemplate");
		}

		/// <summary>
		/// The imported files are extracted into a separate folder first, then the existing
		/// template folder is removed and the new one put in its place. ReadOnly is cleared first
		/// on every file, because File.Delete throws on read-only files. Any failure is swallowed;
		/// a failed read leaves the existing templates in place.
		/// </summary>
		public static void Import(SectionFileReader sreader, string userSettingsFolder, SettingsProvider optionSettings)
		{
			try
			{
				string text = userSettingsFolder + "FabricateTemplate";
				string text6 = text + "_import";
				if (Directory.Exists(text6))
				{
					Directory.Delete(text6, true);
				}
				Directory.CreateDirectory(text6);
				sreader.ReadFiles(text6);
				if (Directory.Exists(text))
				{
					string text2 = "Template*.xls";
					string[] files = Directory.GetFiles(userSettingsFolder + "FabricateTemplate", text2);
					foreach (string text3 in files)
					{
						if ((File.GetAttributes(text3) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(text3, File.GetAttributes(text3) ^ FileAttributes.ReadOnly);
						}
						File.Delete(text3);
					}
					string text4 = "Template*.xlsx";
					files = Directory.GetFiles(userSettingsFolder + "FabricateTemplate", text4);
					string[] array2 = files;
					for (int i = 0; i < array2.Length; i++)
					{
						string text5 = array2[i];
						if ((File.GetAttributes(text5) & FileAttributes.ReadOnly) != 0)
						{
							File.SetAttributes(text5, File.GetAttributes(text5) ^ FileAttributes.ReadOnly);
						}
						File.Delete(text5);
					}
					foreach (string text7 in Directory.GetFiles(text, "*", SearchOption.AllDirectories))
					{
						File.SetAttributes(text7, FileAttributes.Normal);
					}
					Directory.Delete(text, true);
				}
				Directory.Move(text6, text);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs only when Template2.xml is missing and Template.xml exists. It copies the old file
		/// and then suffixes every list-up and spiral duct template name with "(xls)". When the
		/// suffixed name collides with an existing name, "(2)", "(3)" and so on are added: "A"
		/// becomes "A(xls)", or "A(xls)(2)" if "A(xls)" is taken. If saving fails, the unmodified
		/// copy is kept.
		/// </summary>
		private void CreateTemplateXMLFromOld(string userSettingsFolder)
		{
			string text = userSettingsFolder + "FabricateTemplate\\";
			string text2 = "Template.xml";
			string text3 = "Template2.xml";
			if (File.Exists(text + text3))
			{
				GC.KeepAlive(this);
				return;
			}
			if (!File.Exists(text + text2))
			{
				GC.KeepAlive(this);
				return;
			}
			try
			{
				File.Copy(text + text2, text + text3);
			}
			catch (Exception)
			{
				return;
			}
			XmlDocument xmlDocument = Xml.OpenXmlDocument(text + text3);
			if (xmlDocument == null)
			{
				GC.KeepAlive(this);
				return;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement != null && documentElement.Name == "root" && documentElement.ChildNodes.Count != 0)
			{
				string text4 = "FabricateListup.TemplateName";
				string text5 = "FabricateListupSpiralDuct.TemplateName";
				List<string> list = new List<string>();
				List<string> list2 = new List<string>();
				foreach (object obj in documentElement.ChildNodes)
				{
					XmlElement xmlElement = obj as XmlElement;
					if (xmlElement != null)
					{
						string attribute = xmlElement.GetAttribute("Key");
						if (!string.IsNullOrEmpty(attribute))
						{
							if (attribute.StartsWith(text4))
							{
								list.Add(xmlElement.InnerText);
							}
							else if (attribute.StartsWith(text5))
							{
								list2.Add(xmlElement.InnerText);
							}
						}
					}
				}
				// If there are no template name entries, the copied file is left exactly as it
				// was.
				if (list.Count == 0 && list2.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				foreach (object obj2 in documentElement.ChildNodes)
				{
					XmlElement xmlElement2 = obj2 as XmlElement;
					if (xmlElement2 != null)
					{
						string attribute2 = xmlElement2.GetAttribute("Key");
						if (!string.IsNullOrEmpty(attribute2))
						{
							if (attribute2.StartsWith(text4))
							{
								string text6 = xmlElement2.InnerText + "(xls)";
								string text7 = text6;
								int num = 2;
								while (list.Contains(text6))
								{
									text6 = text7 + "(" + num.ToString() + ")";
									num++;
								}
								xmlElement2.InnerText = text6;
							}
							else if (attribute2.StartsWith(text5))
							{
								string text6 = xmlElement2.InnerText + "(xls)";
								string text8 = text6;
								int num2 = 2;
								while (list2.Contains(text6))
								{
									text6 = text8 + "(" + num2.ToString() + ")";
									num2++;
								}
								xmlElement2.InnerText = text6;
							}
						}
					}
				}
				try
				{
					xmlDocument.Save(text + text3);
					return;
				}
				catch (Exception)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
