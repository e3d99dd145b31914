namespace ValleLia.Forms {
	using System;
	using System.Windows.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Tools;
	using static ValleLia.Application;

	/// <summary>
	/// A class that represents a command input dialog box.
	/// </summary>
	public partial class CommandInputDialog : Form, IMoveFocusByEnterKey {
        /// <summary>
        ///A member function that obtains the parameter of command.<br/>
        ///コマンドのパラメータを取得する関数です。
        ///</summary>
        public void AcquireParameters() {
			string value = Parameters.GetString("CommandInputDialog.Main", "Cmd");
			this.mainComboBox.Text = value;
			value = Parameters.GetString("CommandInputDialog.Project", "Facility");
			this.projectComboBox.Text = value;
			value = Parameters.GetString("CommandInputDialog.Name", "PipingCreate");
			this.nameComboBox.Text = value;
			value = Parameters.GetString("CommandInputDialog.Mode", "");
			this.modeComboBox.Text = value;
			value = Parameters.GetString("CommandInputDialog.Argv", "");
			this.argvTextBox.Text = value;
			// The remembered parts are put into the combo boxes before the suggestions are built,
			// because each level is filled only from keys whose earlier parts match the current
			// texts.
			this.SetComboBox();
			this.commandGridView.Rows.Clear();
            // The user's own file is read first; the default copy is read only when the user file
            // does not exist, while saving always writes to the user location.
            string filepath = Directories.LocalDataFiles + "DebugCommands.xml";
            if (!System.IO.File.Exists(filepath)) {
                filepath = Directories.DefaultLocalDataFiles + "DebugCommands.xml";
            }
            // A file that cannot be opened or has no root element leaves the grid empty, since the
            // rows were already cleared above.
            System.Xml.XmlDocument xml = Xml.OpenXmlDocument(filepath);
			if (xml == null) {
                System.GC.KeepAlive(this);
                return;
            }
			System.Xml.XmlElement xelement = xml.DocumentElement;
			if (xelement == null) {
                System.GC.KeepAlive(this);
                return;
            }
            // Only direct child elements named Command or Separator become rows; other elements,
            // comments and text nodes are skipped, and the file order becomes the grid row order.
            foreach(System.Xml.XmlNode node in xelement) {
				System.Xml.XmlElement element = node as System.Xml.XmlElement;
				if (element != null) {
					if (element.Name == "Command") {
						string id = element.GetAttribute("ID");
						string arg = element.GetAttribute("Arg");
						string text = element.GetAttribute("Name");
						// Column 0 holds the display name and column 1 the command ID, with the
						// argument string kept in that cell's Tag rather than in a column of its
						// own.
						int index = this.commandGridView.Rows.Add();
						this.commandGridView.Rows[index].Cells[0].Value = text;
						this.commandGridView.Rows[index].Cells[1].Value = id;
						this.commandGridView.Rows[index].Cells[1].Tag = arg;
					} else if (element.Name == "Separator") {
						int index = this.commandGridView.Rows.Add();
						string text = "----";
						this.commandGridView.Rows[index].Cells[0].Value = text;
						string id = @"\Separator\";
						this.commandGridView.Rows[index].Cells[1].Value = id;
						string arg = "";
						this.commandGridView.Rows[index].Cells[1].Tag = arg;
					}
				}
			}
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that updates the parameter of command.<br/>
        ///コマンドのパラメータを更新する関数です。
        ///</summary>
        public void UpdateParameters() {
			// The five fields are stored first, so they are remembered even when the XML document
			// cannot be created and the list is not saved.
			Parameters.set_String("CommandInputDialog.Main", this.mainComboBox.Text);
			Parameters.set_String("CommandInputDialog.Project", this.projectComboBox.Text);
			Parameters.set_String("CommandInputDialog.Name", this.nameComboBox.Text);
			Parameters.set_String("CommandInputDialog.Mode", this.modeComboBox.Text);
			Parameters.set_String("CommandInputDialog.Argv", this.argvTextBox.Text);
			System.Xml.XmlDocument xdocument = Xml.CreateXmlDocument();
            if (xdocument == null) {
                System.GC.KeepAlive(this);
                return;
            }
            System.Xml.XmlElement xelement = xdocument.DocumentElement;
			if (xelement == null) {
                System.GC.KeepAlive(this);
                return;
            }
            foreach (DataGridViewRow row in this.commandGridView.Rows) {
				// Rows whose ID cell holds the marker \Separator\ are written as bare Separator
				// elements, so any name or argument kept on such a row is dropped on save; on
				// reload they come back as "----" with an empty argument.
				if ((string)row.Cells[1].Value == @"\Separator\") {
					string tag = "Separator";
					System.Xml.XmlElement xml = xdocument.CreateElement(tag, xelement.NamespaceURI);
                    if (xml != null) {
                        xelement.AppendChild(xml);
                    }
                } else {
					string tag = "Command";
					System.Xml.XmlElement xml = xdocument.CreateElement(tag, xelement.NamespaceURI);
					if (xml != null) {
						xelement.AppendChild(xml);
						string name = "ID";
						xml.SetAttribute(name, (string)row.Cells[1].Value);
						name = "Name";
						xml.SetAttribute(name, (string)row.Cells[0].Value);
						name = "Arg";
						xml.SetAttribute(name, (string)row.Cells[1].Tag);
					}
				}
			}
			// The whole list is rewritten, so rows deleted in the grid also disappear from the
			// file.
			string text1 = Directories.LocalDataFiles + "DebugCommands.xml";

            xdocument.Save(text1);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Get command.
		/// </summary>
		public string Command {
			get {
				string divider = "|";
				// The ID and the arguments are joined with "|", and the divider is still present
				// when there are no arguments, for example "Cmd.Facility.PipingCreate|".
				string command = (this.CommandID + divider + this.CommandArgv);
				System.GC.KeepAlive(this);
				return command;
			}
		}

		public string CommandText {
			get {
				string text = this.nameTextBox.Text;
				System.GC.KeepAlive(this);
				return text;
			}
		}

        /// <summary>
        ///A member function that obtain the command ID.
        /// </summary>
        public string CommandID {
			get {
				string text = this.mainComboBox.Text;
				// Empty parts are skipped rather than written as empty segments, so main "Cmd"
				// with project "Facility", a blank name and mode "Edit" gives "Cmd.Facility.Edit".
				if (!string.IsNullOrEmpty(this.projectComboBox.Text)) {
					string tag = ".";
					text += tag + this.projectComboBox.Text;
                }
                if (!string.IsNullOrEmpty(this.nameComboBox.Text)) {
					string tag = ".";
					text += tag + this.nameComboBox.Text;
                }
                if (!string.IsNullOrEmpty(this.modeComboBox.Text)) {
					string tag = ".";
					text += tag + this.modeComboBox.Text;
                }
                System.GC.KeepAlive(this);
				return text;
			}
		}

        /// <summary>
        ///A member function that obtain the command arguments.
        ///</summary>
        public string CommandArgv {
			get {
				if (!string.IsNullOrEmpty(this.argvTextBox.Text)) {
					string text = this.argvTextBox.Text;
					System.GC.KeepAlive(this);
					return text;
				}
				System.GC.KeepAlive(this);
				return "";
			}
		}

        /// <summary>
        ///A member function to set a combo box.
        ///</summary>
        private void SetComboBox() {
			// Clear items in the combo box
			this.mainComboBox.Items.Clear();
			this.projectComboBox.Items.Clear();
			this.nameComboBox.Items.Clear();
			this.modeComboBox.Items.Clear();
			// Loop processing to process the data
			foreach (string text in ValleLia.Application.CommandInfos.Keys) {
				// Split by separator "."
				string[] words = text.Split('.');
				if (words.Length < 1) continue;
				// Add unadded text to the items in the combo box
				if (!this.mainComboBox.Items.Contains(words[0])) {
					string str = words[0];
					this.mainComboBox.Items.Add(str);
				}
				// Compare the text in combo box of first ID with first of splits
				if (words.Length < 2 || words[0] != this.mainComboBox.Text) continue;
				// Add unadded text to the items in the combo box
				if (!this.projectComboBox.Items.Contains(words[1])) {
					string str = words[1];
					this.projectComboBox.Items.Add(str);
				}
				// A key stops feeding deeper levels as soon as one of its parts differs from the
				// current text, so a blank project box leaves the name and mode lists empty.
				if (words.Length < 3 || words[1] != this.projectComboBox.Text) continue;
				// Add unadded text to the items in the combo box
				if (!this.nameComboBox.Items.Contains(words[2])) {
					string str = words[2];
					this.nameComboBox.Items.Add(str);
				}
				if (words.Length < 4 || words[2] != this.nameComboBox.Text) continue;
				// Add unadded text to the items in the combo box
				if (!this.modeComboBox.Items.Contains(words[3])) {
					string str = words[3];
					this.modeComboBox.Items.Add(str);
				}
			}
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that controls the movement of the frame when enter is pressed.<br/>
        ///エンターキーによるフォーカス移動をコントロールする関数です。
        ///</summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            // These five inputs, in this order, are the fields that the Enter key moves focus
            // through.
            list.Add(this.mainComboBox, 0);
			list.Add(this.projectComboBox, 0);
			list.Add(this.nameComboBox, 0);
			list.Add(this.modeComboBox, 0);
			list.Add(this.argvTextBox, 0);
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that set a combo box.
        ///</summary>
        private void MainComboBox_LostFocus(object sender, EventArgs e) {
			// Leaving a part rebuilds the suggestions for the later parts, because each level is
			// filtered by the text of the parts before it.
			SetComboBox();
		}

        /// <summary>
        ///A member function that set a combo box.
        ///</summary>
        private void ProjectComboBox_LostFocus(object sender, EventArgs e) {
			SetComboBox();
		}

        /// <summary>
        ///A member function that set a combo box.
        ///</summary>
        private void NameComboBox_LostFocus(object sender, EventArgs e) {
			SetComboBox();
		}

        /// <summary>
        ///A member function that processes the event after clicking the add button.
        ///</summary>
        private void AddButton_ButtonClick(object sender, EventArgs e) {
			// The new row always goes at the end, holding the current name, ID and arguments, and
			// no check is made for an existing row with the same ID.
			int index = this.commandGridView.Rows.Add();
			this.commandGridView.Rows[index].Cells[0].Value = this.CommandText;
			this.commandGridView.Rows[index].Cells[1].Value = this.CommandID;
			this.commandGridView.Rows[index].Cells[1].Tag = this.CommandArgv;
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that handles events after clicking the edit button.<br/>
        ///編集ボタンを押した際の処理を行う関数です。
        ///</summary>
        private void EditButton_ButtonClick(object sender, EventArgs e) {
			int row = -1;
            // Only the first entry in SelectedRows is used; with several rows selected, the other
            // rows are not changed.
            foreach (DataGridViewRow rows in this.commandGridView.SelectedRows) {
				row = rows.Index;
				break;
            }
            // Nothing is selected in an empty grid, so the edit then does nothing.
            if (row != -1) {
				this.commandGridView.Rows[row].Cells[0].Value = this.CommandText;
				this.commandGridView.Rows[row].Cells[1].Value = this.CommandID;
				this.commandGridView.Rows[row].Cells[1].Tag = this.CommandArgv;
			}
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that processes the event after clicking the delete button.<br/>
        ///削除ボタンを押した際の処理を行う関数です。
        ///</summary>
        private void DeleteButton_ButtonClick(object sender, EventArgs e) {
			int row = -1;
            foreach (DataGridViewRow rows in this.commandGridView.SelectedRows) {
				row = rows.Index;
				break;
            }
            // With no row selected, nothing is removed.
            if (row != -1) {
                this.commandGridView.Rows.RemoveAt(row);
            }
			System.GC.KeepAlive(this);
		}

        /// <summary>
        ///A member function that process the selection of data grid view.
        ///</summary>
        private void CommandGridView_SelectionChanged(object sender, EventArgs e) {
			int row = -1;
            foreach (DataGridViewRow rows in this.commandGridView.SelectedRows) {
				row = rows.Index;
				break;
            }
            if (row != -1) {
				string tag = this.commandGridView.Rows[row].Cells[0].Value as string;
				string tag2 = this.commandGridView.Rows[row].Cells[1].Value as string;
				string argv = this.commandGridView.Rows[row].Cells[1].Tag as string;
                // A blank ID leaves the input fields unchanged. The ID is split back into up to
                // four parts and any missing part is set to an empty text, which undoes the
                // joining in CommandID only when no middle part had been left empty.
                if (!string.IsNullOrEmpty(tag2)) {
					// Split by separator "."
					char[] chr = { '.' };
					string[] words = tag2.Split(chr);
					this.nameTextBox.Text = tag;
					this.mainComboBox.Text = words[0];
					string projectComboBoxText = "";
                    if (words.Length > 1) {
						projectComboBoxText = words[1];
                    }
					this.projectComboBox.Text = projectComboBoxText;
					string nameComboBoxText = "";
                    if (words.Length > 2) {
						nameComboBoxText = words[2];
                    }
					this.nameComboBox.Text = nameComboBoxText;
					string modeComboBoxText = "";
                    if (words.Length > 3) {
						modeComboBoxText = words[3];
                    }
					this.modeComboBox.Text = modeComboBoxText;
					this.argvTextBox.Text = argv;
				}
			}
			System.GC.KeepAlive(this);
		}
	}
}
