/*
 * Holds a document's product name, version, floor height setting and layouts, each layout carrying
 * its viewports, and converts them to and from a stream through a SettingsProvider key-value
 * store. Read fills a fresh provider from the stream and then runs the private Load; Write runs
 * the private Save into a fresh provider and then writes it out. Nesting is expressed only through
 * key prefixes: the document passes "Ls.{i}." to each Layout, and each Layout appends "Vs.{j}."
 * for its viewports, so viewport 1 of layout 0 stores its scale under "Ls.0.Vs.1.Scale". Load and
 * Save must build the same key strings for values to round-trip.
 */
using System;
using System.IO;
using System.Drawing;

namespace ValleLia.Tools
{
	/// <summary>ドキュメント情報
	/// </summary>
	public class DocumentInformation
	{
		/// <summary>プロダクト名
		/// </summary>
		public string Product;

		/// <summary>バージョン
		/// </summary>
		public uint Version;

		/// <summary>フロアヘルシング
		/// </summary>
		public FloorHeightSetting FloorHeightSetting;

		/// <summary>レイアウト配列
		/// </summary>
		public Layout[] Layouts;


		/// <summary>ビューポート
		/// </summary>
		public class Viewport
		{

			/// <summary>ID
			/// </summary>
			public uint ID;

			/// <summary>子ビューを含む親ビューポートの名前
			/// </summary>
			public string Name;

			/// <summary>このビューポートのユーザー定義の名前
			/// </summary>
			public string Title;

			/// <summary>ビュー
			/// </summary>
			public ValleLia.Math.View View;

			/// <summary>縮尺
			/// </summary>
			public double Scale;

			/// <summary>範囲
			/// </summary>
			public RectangleF Range;

			/// <summary>
			/// Reads each field from key plus a fixed suffix; nothing is inserted between them, so
			/// the caller's prefix must end in a separator such as ".". Each number goes through a
			/// zero-initialised local passed by ref, and that local is what gets stored. Range is
			/// rebuilt field by field from the X, Y, Width and Height suffixes.
			/// </summary>
			public void Load(SettingsProvider settings, string key)
			{
				uint refValue_ID = 0;
				settings.GetValue((key + "ID"), ref refValue_ID);
				ID = refValue_ID;
				Name = settings.get_String((key + "Name"));
				Title = settings.get_String((key + "Title"));
				double refValue_View_Direction = 0;
				settings.GetValue((key + "Direction"), ref refValue_View_Direction);
				View.Direction = refValue_View_Direction;
				double refValue_View_Elevation = 0;
				settings.GetValue((key + "Elevation"), ref refValue_View_Elevation);
				View.Elevation = refValue_View_Elevation;
				double refValue_View_Rotate = 0;
				settings.GetValue((key + "Rotate"), ref refValue_View_Rotate);
				View.Rotate = refValue_View_Rotate;
				double refValue_Scale = 0;
				settings.GetValue((key + "Scale"), ref refValue_Scale);
				Scale = refValue_Scale;
				float refValue_Range_X = 0;
				settings.GetValue((key + "X"), ref refValue_Range_X);
				Range.X = refValue_Range_X;
				float refValue_Range_Y = 0;
				settings.GetValue((key + "Y"), ref refValue_Range_Y);
				Range.Y = refValue_Range_Y;
				float refValue_Range_Width = 0;
				settings.GetValue((key + "Width"), ref refValue_Range_Width);
				Range.Width = refValue_Range_Width;
				float refValue_Range_Height = 0;
				settings.GetValue((key + "Height"), ref refValue_Range_Height);
				Range.Height = refValue_Range_Height;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Writes the same suffixes Load reads, so renaming a key here means renaming it in
			/// Load too.
			/// </summary>
			public void Save(SettingsProvider settings, string key)
			{
				uint tmp_ID = ID;
				settings.SetValue<uint>((key + "ID"), tmp_ID);
				string tmp_Name = Name;
				settings.SetValue((key + "Name"), tmp_Name);
				string tmp_Title = Title;
				settings.SetValue((key + "Title"), tmp_Title);
				double tmp_View_Direction = View.Direction;
				settings.SetValue<double>((key + "Direction"), tmp_View_Direction);
				double tmp_View_Elevation = View.Elevation;
				settings.SetValue<double>((key + "Elevation"), tmp_View_Elevation);
				double tmp_View_Rotate = View.Rotate;
				settings.SetValue<double>((key + "Rotate"), tmp_View_Rotate);
				double tmp_Scale = Scale;
				settings.SetValue<double>((key + "Scale"), tmp_Scale);
				float tmp_Range_X = Range.X;
				settings.SetValue<float>((key + "X"), tmp_Range_X);
				float tmp_Range_Y = Range.Y;
				settings.SetValue<float>((key + "Y"), tmp_Range_Y);
				float tmp_Range_Width = Range.Width;
				settings.SetValue<float>((key + "Width"), tmp_Range_Width);
				float tmp_Range_Height = Range.Height;
				settings.SetValue<float>((key + "Height"), tmp_Range_Height);
				GC.KeepAlive(this);
			}

		}

		/// <summary>レイアウト
		/// </summary>
		public class Layout
		{
			/// <summary>ID
			/// </summary>
			public uint ID;

			/// <summary>名前
			/// </summary>
			public string Name;

			/// <summary>
			/// Page size of the layout, stored under Width and Height; Viewport uses the same
			/// suffixes, but its "Vs.{j}." sub-prefix keeps the keys apart.
			/// </summary>
			public SizeF Size;

			/// <summary>用紙サイズ名
			/// </summary>
			public string PaperName;

			/// <summary>印刷枠表示フラグ
			/// </summary>
			public int PrintMark;

			/// <summary>タブカラー
			/// </summary>
			public uint TabColor;

			/// <summary>タブグループ
			/// </summary>
			public string TabGroup;

			/// <summary>タブ非表示フラグ
			/// </summary>
			public bool TabHide;

			/// <summary>ビューポート配列
			/// </summary>
			public Viewport[] Viewports;

			/// <summary>
			/// Reads the layout's own fields, then the count under "Vs.Count", and replaces
			/// Viewports with a new array of that length, each element created and loaded under
			/// "Vs.{i}.". A zero count gives an empty array; a negative one makes the allocation
			/// throw OverflowException.
			/// </summary>
			public void Load(SettingsProvider settings, string key)
			{
				uint refValue_ID = 0;
				settings.GetValue((key + "ID"), ref refValue_ID);
				ID = refValue_ID;
				Name = settings.get_String((key + "Name"));
				float refValue_Size_Width = 0;
				settings.GetValue((key + "Width"), ref refValue_Size_Width);
				Size.Width = refValue_Size_Width;
				float refValue_Size_Height = 0;
				settings.GetValue((key + "Height"), ref refValue_Size_Height);
				Size.Height = refValue_Size_Height;
				PaperName = settings.get_String((key + "PaperName"));
				int refValue_PrintMark = 0;
				settings.GetValue((key + "PrintMark"), ref refValue_PrintMark);
				PrintMark = refValue_PrintMark;
				uint refValue_TabColor = 0;
				settings.GetValue((key + "TabColor"), ref refValue_TabColor);
				TabColor = refValue_TabColor;
				TabGroup = settings.get_String((key + "TabGroup"));
				bool refValue_TabHide = false;
				settings.GetValue((key + "TabHide"), ref refValue_TabHide);
				TabHide = refValue_TabHide;
				int count = 0;
				settings.GetValue((key + "Vs.Count"), ref count);
				Viewports = new Viewport[count];
				int i = 0;
				if (i < Viewports.Length) {
					do {
						Viewports[i] = new Viewport();
						Viewports[i].Load(settings, (key + "Vs." + i + "."));
						i++;
					} while (i < Viewports.Length);
				}
				GC.KeepAlive(this);
			}

			public void Save(SettingsProvider settings, string key)
			{
				uint tmp_ID = ID;
				settings.SetValue<uint>((key + "ID"), tmp_ID);
				string tmp_Name = Name;
				settings.SetValue((key + "Name"), tmp_Name);
				float tmp_Size_Width = Size.Width;
				settings.SetValue<float>((key + "Width"), tmp_Size_Width);
				float tmp_Size_Height = Size.Height;
				settings.SetValue<float>((key + "Height"), tmp_Size_Height);
				string tmp_PaperName = PaperName;
				settings.SetValue((key + "PaperName"), tmp_PaperName);
				int tmp_PrintMark = PrintMark;
				settings.SetValue<int>((key + "PrintMark"), tmp_PrintMark);
				uint tmp_TabColor = TabColor;
				settings.SetValue<uint>((key + "TabColor"), tmp_TabColor);
				string tmp_TabGroup = TabGroup;
				settings.SetValue((key + "TabGroup"), tmp_TabGroup);
				bool tmp_TabHide = TabHide;
				settings.SetValue<bool>((key + "TabHide"), tmp_TabHide);
				Viewport[] ary_Viewports = Viewports;
				// A null Viewports array writes no "Vs.Count" key, so on reload the count is
				// whatever GetValue leaves in its zero-initialised local. Save is called on each
				// element directly, so every element must be non-null.
				if (ary_Viewports != null) {
					settings.SetValue<int>((key + "Vs.Count"), ary_Viewports.Length);
					int i = 0;
					if (i < Viewports.Length) {
						do {
							Viewports[i].Save(settings, (key + "Vs." + i + "."));
							i++;
						} while (i < Viewports.Length);
					}
				}
				GC.KeepAlive(this);
			}

		}

		public DocumentInformation()
		{
		}

		/// <summary>読み込み
		/// </summary>
		/// <param name="stream">ストリーム
		/// </param>
		public void Read(Stream stream)
		{
			// The provider lives only for this call; Load replaces Product, Version,
			// FloorHeightSetting and Layouts wholesale.
			SettingsProvider settings = new SettingsProvider();
			settings.Read(stream);
			Load(settings);
		}

		/// <summary>書き出し
		/// </summary>
		/// <param name="stream">ストリーム
		/// </param>
		public void Write(Stream stream)
		{
			SettingsProvider settings = new SettingsProvider();
			// The provider must be filled before it is written, so these two calls cannot swap.
			Save(settings);
			settings.Write(stream);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Top-level keys carry no prefix ("Product", "Version", "Ls.Count"); the floor height
		/// setting lives under "FHS.".
		/// </summary>
		private void Load(SettingsProvider settings)
		{
			Product = settings.get_String("Product");
			uint refValue_Version = 0;
			settings.GetValue("Version", ref refValue_Version);
			Version = refValue_Version;
			// The new FloorHeightSetting is stored in the field before its own Load runs, so the
			// field already holds the fresh instance even if that Load throws.
			FloorHeightSetting tmp_FloorHeightSetting = new FloorHeightSetting();
			FloorHeightSetting = tmp_FloorHeightSetting;
			tmp_FloorHeightSetting.Load(settings, "FHS.");
			int count = 0;
			settings.GetValue("Ls.Count", ref count);
			Layout[] tmp_Layouts = new Layout[count];
			Layouts = tmp_Layouts;
			int i = 0;
			if (i < Layouts.Length) {
				do {
					Layouts[i] = new Layout();
					Layouts[i].Load(settings, ("Ls." + i + "."));
					i++;
				} while (i < Layouts.Length);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A null FloorHeightSetting or Layouts array is skipped, leaving its keys absent from the
		/// output.
		/// </summary>
		private void Save(SettingsProvider settings)
		{
			settings.SetValue("Product", Product);
			settings.SetValue<uint>("Version", Version);
			FloorHeightSetting tmp_FloorHeightSetting = FloorHeightSetting;
			if (tmp_FloorHeightSetting != null) {
				tmp_FloorHeightSetting.Save(settings, "FHS.");
			}
			Layout[] ary_Layouts = Layouts;
			if (ary_Layouts != null) {
				settings.SetValue<int>("Ls.Count", ary_Layouts.Length);
				int i = 0;
				if (i < Layouts.Length) {
					do {
						Layouts[i].Save(settings, ("Ls." + i + "."));
						i++;
					} while (i < Layouts.Length);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
