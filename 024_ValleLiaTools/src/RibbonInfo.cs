/*
 * Holds a ribbon layout as a tree of three modes, each with tabs, groups, buttons and menu items,
 * and moves it to and from XML. Load and Read(Stream) obtain a document and pass it to the private
 * Read, which empties every mode's tab list and rebuilds it from nested Mode, Tab, Group, Button
 * and MenuItem elements. Save and Write(Stream) create a document and pass it to the private
 * Write, which emits one Mode element per array slot. Convert2026RibbonInfo walks the same tree
 * and rewrites two old command IDs in place. The nested Clone, GetButtons and SetButtons methods
 * copy buttons and menu items, so lists handed out or taken in do not share objects with the tree.
 */
namespace ValleLia.Tools
{
	/// <summary>リボンの設定情報クラスです。</summary>
	public class RibbonInfo
	{
		/// <summary>リボン情報のバージョンです。</summary>
		public const int Version = 1;

		/// <summary>
		/// Sized to three entries by the constructor. Write stores the array position, not
		/// Mode.Index, and Read matches a Mode element's Index attribute against that position.
		/// </summary>
		private RibbonInfo.Mode[] modes;

		/// <summary>初期化します。</summary>
		public RibbonInfo()
		{
			// Each slot gets its own Mode so Read and Write can use modes[i] without null checks;
			// the fixed count of 3 also bounds the clearing loop in Read.
			modes = new RibbonInfo.Mode[3];

			int i = 0;
			do {
				modes[i] = new RibbonInfo.Mode();
				i = i + 1;
			} while (i < 3);
		}

		/// <summary>各モードリストを取得します。</summary>
		public RibbonInfo.Mode[] Modes
		{
			// Returns the live array, so callers edit the same Mode objects that Write serializes
			// and Read refills.
			get { return modes; }
		}

		/// <summary>指定されたファイルにリボンの項目を読込みます。</summary>
		/// <param name="filename">リボンの項目が保存されているファイルの名前。</param>
		public void Load(string filename)
		{
			// A null document means Read is never called, so the current modes stay exactly as
			// they were, tabs included.
			System.Xml.XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);
			if (xmlDocument != null) {
				Read(xmlDocument);
			}
		}

		/// <summary>現在の設定をファイルに保存します。</summary>
		/// <param name="filename">リボン項目が保存される新しいファイルの名前。</param>
		public void Save(string filename)
		{
			// Write appends under the new document's root element, and the result is saved to
			// filename in the same call.
			System.Xml.XmlDocument xmlDocument = Xml.CreateXmlDocument();
			if (xmlDocument != null) {
				Write(xmlDocument);
				xmlDocument.Save(filename);
			}
		}

		/// <summary>
		/// Rebuilds the tree from doc: at each level only element nodes with the exact expected
		/// name are used, and everything else, such as comments, text or unknown elements, is
		/// skipped along with its children.
		/// </summary>
		private void Read(System.Xml.XmlDocument doc)
		{
			int i;
			System.Xml.XmlElement xmlElement3;
			System.Xml.XmlElement xmlElement4;
			System.Xml.XmlElement xmlElement5;
			System.Xml.XmlElement xmlElement6;
			System.Xml.XmlElement xmlElement7;

			// All three modes are emptied first, so a mode that has no Mode element in the
			// document ends with no tabs rather than keeping its old ones.
			i = 0;
			do {
				modes[i].Tabs.Clear();
				i = i + 1;
			} while (i < 3);

			System.Xml.XmlElement xmlElement = doc.DocumentElement;
			if (xmlElement != null) {
				foreach (System.Xml.XmlNode xmlNode in xmlElement.ChildNodes) {
					if (xmlNode is System.Xml.XmlElement) {
						xmlElement3 = (System.Xml.XmlElement)xmlNode;
						if (xmlElement3.Name == "Mode") {
							// The Index attribute picks the target slot; a value outside 0..2,
							// e.g. 3 or -1, drops the whole Mode element and everything under it.
							// Two Mode elements with the same Index both append their tabs to that
							// one mode.
							int index = ValleLia.Math.StringConvert.ToInt32(xmlElement3.GetAttribute("Index"));
							if ((index >= 0) && (index < modes.Length)) {
								RibbonInfo.Mode mode = modes[index];
								foreach (System.Xml.XmlNode xmlNode1 in xmlElement3.ChildNodes) {
									if (xmlNode1 is System.Xml.XmlElement) {
										xmlElement4 = (System.Xml.XmlElement)xmlNode1;
										if (xmlElement4.Name == "Tab") {
											// The Tab is added to the mode before its groups are
											// read; the list holds the reference, so groups added
											// afterwards still appear under the mode.
											RibbonInfo.Tab tab = new RibbonInfo.Tab();
											tab.Index = ValleLia.Math.StringConvert.ToInt32(xmlElement4.GetAttribute("Index"));
											tab.Name = xmlElement4.GetAttribute("Name");
											tab.Text = xmlElement4.GetAttribute("Text");
											mode.Tabs.Add(tab);
											foreach (System.Xml.XmlNode xmlNode2 in xmlElement4.ChildNodes) {
												if (xmlNode2 is System.Xml.XmlElement) {
													xmlElement5 = (System.Xml.XmlElement)xmlNode2;
													if (xmlElement5.Name == "Group") {
														RibbonInfo.Group group = new RibbonInfo.Group();
														group.Index = ValleLia.Math.StringConvert.ToInt32(xmlElement5.GetAttribute("Index"));
														group.Name = xmlElement5.GetAttribute("Name");
														group.Text = xmlElement5.GetAttribute("Text");
														tab.Groups.Add(group);
														foreach (System.Xml.XmlNode xmlNode3 in xmlElement5.ChildNodes) {
															if (xmlNode3 is System.Xml.XmlElement) {
																xmlElement6 = (System.Xml.XmlElement)xmlNode3;
																if (xmlElement6.Name == "Button") {
																	RibbonInfo.Button button = new RibbonInfo.Button();
																	// These attributes hold the text Write produced with
																	// ToString, i.e. enum member names and "True" or
																	// "False".
																	button.Position = ValleLia.Math.StringConvert.ToEnum<RibbonInfo.ButtonPosition>(xmlElement6.GetAttribute("Position"));
																	button.Size = ValleLia.Math.StringConvert.ToEnum<RibbonInfo.ButtonSize>(xmlElement6.GetAttribute("Size"));
																	button.ID = xmlElement6.GetAttribute("ID");
																	button.ShowImage = ValleLia.Math.StringConvert.ToBoolean(xmlElement6.GetAttribute("ShowImage"));
																	button.ShowText = ValleLia.Math.StringConvert.ToBoolean(xmlElement6.GetAttribute("ShowText"));
																	button.Text = xmlElement6.GetAttribute("Text");
																	group.Buttons.Add(button);
																	// Only MenuItem children are read; a button with
																	// none keeps the empty MenuItems list its
																	// constructor made.
																	foreach (System.Xml.XmlNode xmlNode4 in xmlElement6.ChildNodes) {
																		if (xmlNode4 is System.Xml.XmlElement) {
																			xmlElement7 = (System.Xml.XmlElement)xmlNode4;
																			if (xmlElement7.Name == "MenuItem") {
																				RibbonInfo.MenuItem menuItem = new RibbonInfo.MenuItem();
																				menuItem.ID = xmlElement7.GetAttribute("ID");
																				menuItem.Text = xmlElement7.GetAttribute("Text");
																				// XmlElement.GetAttribute returns an empty string
																				// for a missing attribute, so a MenuItem element
																				// without ID yields an item whose IsSeparator is
																				// true.
																				button.MenuItems.Add(menuItem);
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>指定されたストリームからリボン（ribbon）項目を読込みます。</summary>
		/// <param name="stream">ロードする項目を含んでいるストリーム。</param>
		public void Read(System.IO.Stream stream)
		{
			// Stream counterpart of Load; a null document leaves the current modes untouched.
			System.Xml.XmlDocument xmlDocument = Xml.OpenXmlDocument(stream);
			if (xmlDocument != null) {
				Read(xmlDocument);
			}
		}

		/// <summary>
		/// Appends one Mode element per slot under the root, then nests Tab, Group, Button and
		/// MenuItem elements in list order, each created in its parent's namespace. If doc has no
		/// root element nothing is added.
		/// </summary>
		private void Write(System.Xml.XmlDocument doc)
		{
			System.Xml.XmlElement xmlElement;
			System.Xml.XmlElement xmlElement3;
			System.Xml.XmlElement xmlElement4;
			System.Xml.XmlElement xmlElement5;
			System.Xml.XmlElement xmlElement6;
			int i;

			System.Xml.XmlElement xmlElement7 = doc.DocumentElement;
			if (xmlElement7 != null) {
				i = 0;
				// Empty modes are still written as Mode elements with no children, so the output
				// carries one Mode element for each slot.
				if (0 < modes.Length) {
					do {
						xmlElement = doc.CreateElement("Mode", xmlElement7.NamespaceURI);
						if (xmlElement != null) {
							xmlElement7.AppendChild(xmlElement);
							int index = i;
							// Index comes from the loop counter; e.g. the third slot is written as
							// Index "2", which Read maps back to modes[2].
							xmlElement.SetAttribute("Index", index.ToString());
							foreach (RibbonInfo.Tab tab in modes[i].Tabs) {
								xmlElement3 = doc.CreateElement("Tab", xmlElement.NamespaceURI);
								if (xmlElement3 != null) {
									xmlElement.AppendChild(xmlElement3);
									int index3 = tab.Index;
									xmlElement3.SetAttribute("Index", index3.ToString());
									xmlElement3.SetAttribute("Name", tab.Name);
									xmlElement3.SetAttribute("Text", tab.Text);
									foreach (RibbonInfo.Group group in tab.Groups) {
										xmlElement4 = doc.CreateElement("Group", xmlElement3.NamespaceURI);
										if (xmlElement4 != null) {
											xmlElement3.AppendChild(xmlElement4);
											int index2 = group.Index;
											xmlElement4.SetAttribute("Index", index2.ToString());
											xmlElement4.SetAttribute("Name", group.Name);
											xmlElement4.SetAttribute("Text", group.Text);
											foreach (RibbonInfo.Button button in group.Buttons) {
												xmlElement5 = doc.CreateElement("Button", xmlElement4.NamespaceURI);
												if (xmlElement5 != null) {
													xmlElement4.AppendChild(xmlElement5);
													// ToString writes the member name, e.g. FirstLine
													// (2) becomes "FirstLine" while Firstline (5)
													// becomes "Firstline"; a value with no member, such
													// as the 0 a new Button has for Size, is written as
													// "0".
													xmlElement5.SetAttribute("Position", button.Position.ToString());
													xmlElement5.SetAttribute("Size", button.Size.ToString());
													xmlElement5.SetAttribute("ID", button.ID);
													bool showImage = button.ShowImage;
													xmlElement5.SetAttribute("ShowImage", showImage.ToString());
													bool showText = button.ShowText;
													xmlElement5.SetAttribute("ShowText", showText.ToString());
													xmlElement5.SetAttribute("Text", button.Text);
													foreach (RibbonInfo.MenuItem menuItem in button.MenuItems) {
														xmlElement6 = doc.CreateElement("MenuItem", xmlElement5.NamespaceURI);
														if (xmlElement6 != null) {
															xmlElement5.AppendChild(xmlElement6);
															xmlElement6.SetAttribute("ID", menuItem.ID);
															xmlElement6.SetAttribute("Text", menuItem.Text);
														}
													}
												}
											}
										}
									}
								}
							}
						}
						i = i + 1;
					} while (i < modes.Length);
				}
			}
		}

		/// <summary>現在のリボンの項目を指定されたストリームに書き込みます。</summary>
		/// <param name="stream">現在の設定項目が書込む出力ストリーム。</param>
		public void Write(System.IO.Stream stream)
		{
			// Mirrors Save but writes the finished document to a caller-supplied stream.
			System.Xml.XmlDocument xmlDocument = Xml.CreateXmlDocument();
			if (xmlDocument != null) {
				Write(xmlDocument);
				xmlDocument.Save(stream);
			}
		}

		/// <summary>リボンで反映されている旧コマンドから置き換えます。</summary>
		public void Convert2026RibbonInfo()
		{
			int i;
			RibbonInfo.MenuItem menuItem;
			RibbonInfo.Button button;

			// Replaces two old command IDs with new ones across every mode, tab, group, button and
			// menu item, changing only ID and leaving Text and order as they are.
			RibbonInfo.Mode[] modeList = modes;
			i = 0;
			if (0 < modeList.Length) {
				do {
					foreach (var tab in modeList[i].Tabs) {
						foreach (var group in tab.Groups) {
							foreach (var button1 in group.Buttons) {
								button = button1;
								// The two checks run in sequence, but a renamed ID never equals
								// the other old ID, so each button changes at most once; e.g.
								// "Cmd.Drawing.PropertyImport.CheX" becomes
								// "Cmd.Drawing.CheXImport", and any other ID is left alone.
								if (button.ID == "Cmd.Drawing.PropertyImport.DordeNo") {
									button.ID = "Cmd.Drawing.DordeNoImport";
								}

								if (button.ID == "Cmd.Drawing.PropertyImport.CheX") {
									button.ID = "Cmd.Drawing.CheXImport";
								}
								// Menu items under the button get the same two renames.
								foreach (var item in button.MenuItems) {
									menuItem = item;
									if (menuItem.ID == "Cmd.Drawing.PropertyImport.DordeNo") {
										menuItem.ID = "Cmd.Drawing.DordeNoImport";
									}

									if (menuItem.ID == "Cmd.Drawing.PropertyImport.CheX") {
										menuItem.ID = "Cmd.Drawing.CheXImport";
									}
								}
							}
						}
					}
					i = i + 1;
				} while (i < modeList.Length);
			}
		}

		/// <summary>リボンのメニュー項目クラスです。</summary>
		public class MenuItem
		{
			/// <summary>リボンメニューアイテムの基準となる文字列を取得または設定します。</summary>
			/// <value>リボンメニューアイテムの基準となる文字列を示す <see cref="T:System.String"/>値。</value>
			public string ID;

			/// <summary>リボンメニューアイテムに表示される文字列を取得または設定します。</summary>
			/// <value>リボンメニューアイテムに表示される<see cref="T:System.String"/> 値。</value>
			public string Text;

			/// <summary>セパレータかどうかの判定を取得します。</summary>
			/// <value>
			/// <see cref="ID"/> が <see langword="null"/> もしくは空文字の時、<see langword="true"/>を返します。
			/// </value>
			public bool IsSeparator
			{
				get
				{
					// An item counts as a separator when its ID is null or empty, e.g. one read
					// from a MenuItem element that has no ID attribute.
					bool result = System.String.IsNullOrEmpty(ID);
					System.GC.KeepAlive(this);
					return result;
				}
			}

			/// <summary>現在の<see cref="MenuItem"/>インスタンスの複製を作成します。</summary>
			/// <returns><see cref="MenuItem"/>に設定する複製インスタンス</returns>
			public RibbonInfo.MenuItem Clone()
			{
				// Copies both fields into a new instance; strings are immutable, so the copy can
				// be changed without touching the original.
				RibbonInfo.MenuItem result = new RibbonInfo.MenuItem();
				result.ID = ID;
				result.Text = Text;
				return result;
			}
		}

		/// <summary>リボンのボタン項目を表します。</summary>
		public class Button
		{
			/// <summary>
			/// Created by the constructor and never replaced, so MenuItems always hands out this
			/// same list.
			/// </summary>
			private System.Collections.Generic.List<RibbonInfo.MenuItem> menuItems;

			/// <summary>リボンボタンアイテムの位置指定を取得または設定します。</summary>
			/// <value>リボンボタンアイテムの位置指定の<see cref="T:RibbonInfo.ButtonPosition"/>値。</value>
			public RibbonInfo.ButtonPosition Position;

			/// <summary>リボンボタンアイテムのサイズを取得または設定します。</summary>
			/// <value>リボンボタンアイテムのサイズの<see cref="T:RibbonInfo.ButtonSize"/>値。</value>
			public RibbonInfo.ButtonSize Size;

			/// <summary>リボンボタンアイテムの基準となる文字列の識別子を取得または設定します。</summary>
			/// <value>リボンボタンアイテムの基準となる文字列を示す <see cref="T:System.String"/>値。</value>
			public string ID;

			/// <summary>リボンボタンアイテムに表示される画像を取得または設定します。</summary>
			/// <value>表示される画像を示す<see cref="T:System.Boolean"/>値。</value>
			public bool ShowImage;

			/// <summary>リボンボタンアイテムに表示される文字列を取得または設定します。</summary>
			/// <value>表示される文字列を示す<see cref="T:System.Boolean"/>値。</value>
			public bool ShowText;

			/// <summary>リボンボタンアイテムに表示される文字を取得または設定します。</summary>
			/// <value>表示される文字を示す<see cref="T:System.String"/>値。</value>
			public string Text;

			/// <summary>初期化します。</summary>
			public Button()
			{
				menuItems = new System.Collections.Generic.List<RibbonInfo.MenuItem>();
			}

			/// <summary>リボンボタンのメニューリストを取得します。</summary>
			/// <value>リボンボタのメニューリストを示す<see cref="T:System.Collections.List(T)<RibbonInfo+MenuItem>"/>値。</value>
			public System.Collections.Generic.List<RibbonInfo.MenuItem> MenuItems
			{
				get => menuItems;
			}

			/// <summary>現在の<see cref="Button"/>インスタンスの複製を作成します。</summary>
			/// <returns><see cref="Button"/>に設定する複製インスタンス</returns>
			public RibbonInfo.Button Clone()
			{
				// Builds a deep copy: the scalar fields are copied and each menu item is cloned
				// into the new button's own list, so edits to either button's menu do not reach
				// the other.
				RibbonInfo.Button result = new RibbonInfo.Button();
				result.Position = Position;
				result.Size = Size;
				result.ID = ID;
				result.ShowImage = ShowImage;
				result.ShowText = ShowText;
				result.Text = Text;
				System.Collections.Generic.List<RibbonInfo.MenuItem>.Enumerator enumerator = menuItems.GetEnumerator();
				// With no menu items the first MoveNext returns false and the copy keeps its empty
				// list.
				if (enumerator.MoveNext())
				{
					do
					{
						RibbonInfo.MenuItem item = enumerator.Current;
						result.menuItems.Add(item.Clone());
					} while (enumerator.MoveNext());
				}
				System.GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>リボンのグループ項目を表します。</summary>
		public class Group
		{
			private System.Collections.Generic.List<RibbonInfo.Button> buttons;

			/// <summary>リボングループのインデックスを取得または設定します。</summary>
			/// <value>リボングループのインデックスの<see cref="T:System.Int32"/>値。</value>
			public int Index;

			/// <summary>リボングループアイテムの名前を取得または設定します。</summary>
			/// <value>リボングループアイテムの名前の<see cref="T:System.String"/>値。</value>
			public string Name;

			/// <summary>リボングループアイテムに表示される文字列を取得または設定します。</summary>
			/// <value>リボングループアイテムに表示される<see cref="T:System.String"/> 値。</value>
			public string Text;

			/// <summary>初期化します。</summary>
			public Group()
			{
				// Created here and never replaced; later changes only alter its contents.
				buttons = new System.Collections.Generic.List<RibbonInfo.Button>();
			}

			/// <summary>リボングループのボタンリストを取得します。</summary>
			/// <value>リボングループのボタンリストを示す<see cref="T:System.Collections.List(T)<RibbonInfo+Button>"/>値。</value>
			public System.Collections.Generic.List<RibbonInfo.Button> Buttons
			{
				get => buttons;
			}

			/// <summary>リボングループの複製を取得します。</summary>
			/// <returns>リボングループのリストの複製インスタンス</returns>
			public System.Collections.Generic.List<RibbonInfo.Button> GetButtons()
			{
				// Returns fresh clones of every button, so a caller can reorder or edit the
				// result, and changes reach this group only through SetButtons.
				System.Collections.Generic.List<RibbonInfo.Button> result = new System.Collections.Generic.List<RibbonInfo.Button>();
				System.Collections.Generic.List<RibbonInfo.Button>.Enumerator enumerator = buttons.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						RibbonInfo.Button item = enumerator.Current;
						result.Add(item.Clone());
					} while (enumerator.MoveNext());
				}
				System.GC.KeepAlive(this);
				return result;
			}

			/// <summary>リボングループをリボングループリストに登録します。</summary>
			/// <param name="buttonList">追加するリボングループリスト。</param>
			public void SetButtons(System.Collections.Generic.List<RibbonInfo.Button> buttonList)
			{
				// The current buttons are cleared before copying, so passing this group's own
				// Buttons list leaves the group empty; the list should be a separate one, such as
				// a result of GetButtons.
				buttons.Clear();
				System.Collections.Generic.List<RibbonInfo.Button>.Enumerator enumerator = buttonList.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						RibbonInfo.Button item = enumerator.Current;
						// Each incoming button is cloned, so the caller's list and buttons stay
						// independent of the group.
						buttons.Add(item.Clone());
					} while (enumerator.MoveNext());
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>リボンのタブ項目を表します。</summary>
		public class Tab
		{
			private System.Collections.Generic.List<RibbonInfo.Group> groups;

			/// <summary>リボンタブアイテムのインデックスを取得または設定します。</summary>
			/// <value>リボンタブアイテムのインデックスの<see cref="T:System.Int32"/>値。</value>
			public int Index;

			/// <summary>リボンタブアイテムの名前を取得または設定します。</summary>
			/// <value>リボンタブアイテムの名前の<see cref="T:System.String"/>値。</value>
			public string Name;

			/// <summary>リボンタブアイテムに表示される文字列を取得または設定します。</summary>
			/// <value>リボンタブアイテムに表示される<see cref="T:System.String"/> 値。</value>
			public string Text;

			/// <summary>初期化します。</summary>
			public Tab()
			{
				// Created here and never replaced, so Groups always returns this list.
				groups = new System.Collections.Generic.List<RibbonInfo.Group>();
			}

			/// <summary>リボンモードのタブリストを取得します。</summary>
			/// <value>リボンモードのタブリストを示す<see cref="T:System.Collections.List(T)<RibbonInfo+Group>"/>値。</value>
			public System.Collections.Generic.List<RibbonInfo.Group> Groups
			{
				get => groups;
			}
		}

		/// <summary>リボンの各モード項目を表します。</summary>
		public class Mode
		{
			private System.Collections.Generic.List<RibbonInfo.Tab> tabs;

			/// <summary>リボンの各モードのインデックスを取得または設定します。</summary>
			/// <value>リボンの各モードのインデックスの<see cref="T:System.Int32"/>値。</value>
			public int Index;

			/// <summary>初期化します。</summary>
			public Mode()
			{
				// This is the list Read clears and refills, so a held reference to Tabs sees the
				// reloaded content.
				tabs = new System.Collections.Generic.List<RibbonInfo.Tab>();
			}

			/// <summary>リボンの各モードのタブリストを取得します。</summary>
			/// <value>リボンの各モードのタブリストを示す<see cref="T:System.Collections.List(T)<RibbonInfo+Tab>"/>値。</value>
			public System.Collections.Generic.List<RibbonInfo.Tab> Tabs
			{
				get => tabs;
			}
		}

		/// <summary>リボンのボタンの位置指定項目を列挙します。</summary>
		public enum ButtonPosition
		{
			/// <summary>リボンのボタンの位置指定項目の「SameLine」</summary>
			SameLine,

			/// <summary>リボンのボタンの位置指定項目の「NextLine」</summary>
			NextLine,

			/// <summary>リボンのボタンの位置指定項目の「FirstLine」</summary>
			FirstLine,

			/// <summary>リボンのボタンの位置指定項目の「Separator」</summary>
			Separator
			,
			// 呼び出し側が使う項目
			AfterSeparator = 4,
			/// <summary>
			/// These members differ from FirstLine, NextLine and SameLine only in letter case and
			/// carry the distinct values 5, 6 and 8, so ToString in Write gives each its own name.
			/// </summary>
			Firstline = 5,
			Nextline = 6,
			Normal = 7,
			Sameline = 8,
		}

		/// <summary>リボンのボタンのサイズ項目を列挙します。</summary>
		public enum ButtonSize
		{
			/// <summary>リボンのボタンのサイズ項目の「Small」</summary>
			Small = 1,

			/// <summary>リボンのボタンのサイズ項目の「Medium」</summary>
			Medium,

			/// <summary>リボンのボタンのサイズ項目の「Large」</summary>
			Large
		}
	}
}
