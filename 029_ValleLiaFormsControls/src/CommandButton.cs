/*
 * Provides a flat button that sends a command string to Application.MainForm and mirrors that
 * command's status. A click sends the command, or "command|argument" when Argument is non-empty,
 * through MainForm.OnCommand, and passes the button's own form when CommandOnCurrentForm is set.
 * UpdateState asks MainForm.OnCommandStatus to fill a CommandStatus and copies its Enabled and
 * Checked onto the button. Caption, help topic and image fall back from explicit button settings
 * to Application.CommandInfos and to the image lists keyed by the command. CreateContextMenu
 * builds a ContextMenuStrip from CommandItem records in the same way, and the designer hides the
 * inherited text and image properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// CommandButton
	/// </summary>
	[Designer(typeof(CommandButtonDesigner))]
	public class CommandButton : ValleLia.Forms.Controls.FlatButton, IContainsCommand
	{
		#region フィールド
		/// <summary>
		/// Command key sent to MainForm; it is also the lookup key for name, help topic and image
		/// when nothing explicit is set.
		/// </summary>
		private string command;
		/// <summary>
		/// Appended after a "|" only when non-empty.
		/// </summary>
		private string argument;
		private bool commandOnCurrentForm;
		private bool ignoreWhenChecked;
		/// <summary>
		/// When true, clicks still run FlatButton's click handling, but no command is sent to
		/// MainForm.
		/// </summary>
		public bool PreviewMode;
		#endregion

		#region コンストラクタ

		/// <summary>
		/// Both strings start empty, so by default no "|" suffix is added in UpdateState or
		/// OnButtonClick.
		/// </summary>
		public CommandButton()
			: base()
		{
			this.command = "";
			this.argument = "";
		}

		#endregion

		#region プロパティ

		[Description("コマンド")]
		[Category("CommandButton")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Command
		{
			get { return this.command; }
			set
			{
				this.command = value;
				// Repaints because the caption and image fall back to lookups by command.
				this.Invalidate();
			}
		}

		[Description("引数")]
		[Category("CommandButton")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Argument
		{
			get { return this.argument; }
			set { this.argument = value; }
		}

		[Description("オンにすると、ボタンが配置されたフォームのChildForm/Documentでコマンドが実行されます")]
		[Category("CommandButton")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool CommandOnCurrentForm
		{
			get { return this.commandOnCurrentForm; }
			set { this.commandOnCurrentForm = value; }
		}

		[Description("オンにすると、チェックがオンの場合はコマンドを起動しないようになります")]
		[Category("CommandButton")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool IgnoreWhenChecked
		{
			get { return this.ignoreWhenChecked; }
			set { this.ignoreWhenChecked = value; }
		}

		#endregion

		#region メソッド
		/// <summary>
		/// Copies an item's command binding and display settings; a null item throws before
		/// anything is assigned.
		/// </summary>
		public void SetCommand(CommandItem item)
		{
			this.Command = item.Command;
			this.Argument = item.Argument;
			this.CommandOnCurrentForm = item.CommandOnCurrentForm;
			this.ButtonText = item.Text;
			this.ButtonImageKey = item.ImageKey;
		}
		public void AddShortcutKeyText()
		{
			var m_shortcutKey = Application.ShortcutKeys.GetDisplayString(Command);
			if (!string.IsNullOrEmpty(m_shortcutKey))
			{
				// Each call appends: ButtonText "Save" with display string "X" becomes "Save (X)",
				// and a second call adds the suffix again.
				ButtonText = ButtonText + " (" + m_shortcutKey + ")";
			}
		}
		public void UpdateState()
		{
			// Fresh status object that MainForm's status handler fills in for this command.
			var s = new ValleLia.Tools.CommandStatus();

			//CommandButtonが配置されたフォームのChildForm経由でコマンドを実行する場合はFindForm()の戻り値を渡す必要があります
			if (string.IsNullOrEmpty(argument))
			{
				if (this.commandOnCurrentForm)
					Application.MainForm.OnCommandStatus(command, s, this.FindForm());
				else
					Application.MainForm.OnCommandStatus(command, s);
			}
			else
			{
				// Command "Open" with Argument "Recent" queries "Open|Recent", the same key format
				// a click sends.
				if (this.commandOnCurrentForm)
					Application.MainForm.OnCommandStatus(command + "|" + argument, s, this.FindForm());
				else
					Application.MainForm.OnCommandStatus(command + "|" + argument, s);
			}
			{
				// Assigns only on change, so repeated UpdateState calls leave unchanged properties
				// untouched.
				if(this.Enabled != s.Enabled)
					this.Enabled = s.Enabled;
			}
			{
				if(this.Checked != s.Checked)
					this.Checked = s.Checked;
			}

		}
		public virtual bool ContainsCommand(string command)
		{
			// Exact, case-sensitive match against the bound command only.
			return this.command == command;
		}
		public override string GetHelpTopic()
		{
			// Lookup order is the explicit HelpTopic, then the CommandInfos entry's HelpTopic,
			// then the raw command string.
			if (!string.IsNullOrEmpty(HelpTopic))
				return HelpTopic;
			if (Application.CommandInfos != null)
			{
				var info = Application.CommandInfos[command];
				if (info != null)
					return info.HelpTopic;
			}
			// Reached when CommandInfos is null or has no entry for the command.
			return command;
		}
		public override string GetButtonText()
		{
			// An explicit ButtonText wins; otherwise the CommandInfos entry's Name is used,
			// falling back to the command string.
			if (!string.IsNullOrEmpty(ButtonText))
				return ButtonText;
			string text = command;
			if (Application.CommandInfos != null)
			{
				var info = Application.CommandInfos[command];
				if (info != null)
					text = info.Name;
			}
			return text;
		}
		public override Image GetButtonImage()
		{
			// An assigned Image overrides everything; otherwise the key is ButtonImageKey, or the
			// command when that is empty, and LargeImage picks the large or small set.
			var image = Image;
			if (image == null)
			{
				var key = ButtonImageKey;
				if (!string.IsNullOrEmpty(key))
				{
					if (LargeImage)
					{
						if (Application.LargeImages != null)
						{
							image = Application.LargeImages[key];
						}
						else
						{
							// With no loaded image list, the image is created by key through the
							// designer helper instead.
							image = Application.CreateLargeImageForDesigner(key);
						}
					}
					else
					{
						if (Application.SmallImages != null)
						{
							image = Application.SmallImages[key];
						}
						else
						{
							image = Application.CreateSmallImageForDesigner(key);
						}
					}
				}
				else
				{
					if (LargeImage)
					{
						if (Application.LargeImages != null)
						{
							image = Application.LargeImages[command];
						}
						else
						{
							image = Application.CreateLargeImageForDesigner(command);
						}
					}
					else
					{
						if (Application.SmallImages != null)
						{
							image = Application.SmallImages[command];
						}
						else
						{
							image = Application.CreateSmallImageForDesigner(command);
						}
					}
				}
			}
			return image;
		}

		#endregion
		#region 継承メソッドのオーバーライド
		protected override void OnButtonClick(EventArgs e)
		{
			// Returning here also skips base.OnButtonClick, so no click handling of any kind runs
			// while checked.
			if (this.IgnoreWhenChecked && this.Checked)
				return;

			// Base click handling runs before the command is sent, and it still runs in
			// PreviewMode.
			base.OnButtonClick(e);
			if (!PreviewMode)
			{
				//CommandButtonが配置されたフォームのChildForm経由でコマンドを実行する場合はFindForm()の戻り値を渡す必要があります
				if (string.IsNullOrEmpty(argument))
				{
					if (this.commandOnCurrentForm)
						Application.MainForm.OnCommand(command, this.FindForm());
					else
						Application.MainForm.OnCommand(command);
				}
				else
				{
					if (this.commandOnCurrentForm)
						Application.MainForm.OnCommand(command + "|" + argument, this.FindForm());
					else
						Application.MainForm.OnCommand(command + "|" + argument);
				}
			}


		}

		#endregion
		#region 汎用メソッド

		/// <summary>
		/// Builds one menu entry per item: each entry's Name is the command key, its Tag is the
		/// CommandItem, and menuClickHandler is attached to every entry.
		/// </summary>
		public static ContextMenuStrip CreateContextMenu(Control owner, List<CommandItem> items, EventHandler menuClickHandler)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			// One status object serves every item and is cleared with Reset before each query.
			var status = new ValleLia.Tools.CommandStatus();

			foreach (var itm in items)
			{
				// Commands named "Separator" or "Break" become a disabled separator instead of a
				// menu item.
				if ((itm.Command != "Separator") & (itm.Command != "Break"))
				{
					var menuItem = new ToolStripMenuItem();

					if (string.IsNullOrEmpty(itm.Argument))
						menuItem.Name = itm.Command;
					else
						menuItem.Name = itm.Command + "|" + itm.Argument;

					// Only a null Text, not an empty one, triggers the CommandInfos name lookup,
					// which is keyed by Command without the argument.
					if (itm.Text == null)
					{
						string text = itm.Command;
						ValleLia.Tools.CommandInfo info = Application.CommandInfos[text];
						if (info != null)
							text = info.Name;
						menuItem.Text = text;
					}
					else
						menuItem.Text = itm.Text;

					Image image;
					// The image key is ImageKey when non-null, else Command; a null lookup leaves
					// the item without an image.
					if (itm.ImageKey == null)
						image = Application.SmallImages[itm.Command];
					else
						image = Application.SmallImages[itm.ImageKey];
					if (image != null)
						menuItem.Image = image;

					menuItem.Click += menuClickHandler;
					menuItem.Tag = itm;

					// Clears the previous item's result before the status query below.
					status.Reset();

					//CommandButtonが配置されたフォームのChildForm経由でコマンドを実行する場合はFindForm()の戻り値を渡す必要があります
					if (itm.CommandOnCurrentForm)
						Application.MainForm.OnCommandStatus(menuItem.Name, status, owner.FindForm());
					else
						Application.MainForm.OnCommandStatus(menuItem.Name, status);

					// Status is read once, when the menu is built.
					menuItem.Enabled = status.Enabled;
					menuItem.Checked = status.Checked;

					menu.Items.Add(menuItem);
				}
				else
				{
					menu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
				}
			}
			return menu;
		}
		#endregion
	}

	/// <summary>
	/// ToolStripSeparator
	/// </summary>
	public class ToolStripSeparator : System.Windows.Forms.ToolStripSeparator
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ToolStripSeparator()
			: base()
		{
			// Disabled and named "Separator", the same name CreateContextMenu treats as a
			// separator command.
			this.Enabled = false;
			this.Name = "Separator";
		}
	}

	/// <summary>
	/// CommandItem
	/// </summary>
	public class CommandItem
	{
		/// <summary>
		/// Command
		/// </summary>
		public string Command;

		/// <summary>
		/// Argument
		/// </summary>
		public string Argument;

		/// <summary>
		/// CommandOnCurrentForm
		/// </summary>
		public bool CommandOnCurrentForm;

		/// <summary>
		/// Text
		/// </summary>
		public string Text;

		/// <summary>
		/// ImageKey
		/// </summary>
		public string ImageKey;

		/// <summary>
		/// ToolTipInfoID
		/// </summary>
		public string ToolTipInfoID;
		
		/// <summary>
		/// ButtonWidth
		/// </summary>
		public int ButtonWidth;
	}

	/// <summary>
	/// CommandButtonのデザイナークラスです
	/// </summary>
	public class CommandButtonDesigner : FlatButtonDesigner
	{
		/// <summary>
		/// PostFilterProperties
		/// </summary>
		/// <param name="properties"></param>
		protected override void PostFilterProperties(IDictionary properties)
		{
			// Removes the inherited caption, image, checked and similar entries from the property
			// grid; the button takes its text, image and checked state from the command binding
			// instead.
			base.PostFilterProperties(properties);

			properties.Remove("AutoSize");
			properties.Remove("Image");
			properties.Remove("ImageKey");
			properties.Remove("ImageIndex");
			properties.Remove("ImageList");
			properties.Remove("ImageAlign");
			properties.Remove("Text");
			properties.Remove("TextAlign");
			properties.Remove("RightToLeft");
			properties.Remove("IconColor");
			properties.Remove("DropDownButton");
			properties.Remove("Checked");

		}

	}

}
