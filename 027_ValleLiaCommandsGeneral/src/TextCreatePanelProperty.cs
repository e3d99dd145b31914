/*
 * Provides a panel for choosing a category and property, plus prefix and suffix text for the
 * chosen pair. For each category/property pair it keeps the last prefix and suffix typed
 * (prevPrefixs, prevSuffixs, kept in Command.Settings). It also keeps a drop-down history per pair
 * (prefixHistories, suffixHistories, kept in Parameters). CustomPropertySettings,
 * LoadedExternalPropertyNames and Command must be set before AcquireParameters runs, because it
 * builds the category list from the first two and reads through Command.Settings. UpdateParameters
 * writes the same keys back. A second instance made through InitContextPanel shows only the
 * property button and forwards selection changes and spuit clicks to the base panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Windows.Forms;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// コマンドコンテキストパネルクラスです。
	/// </summary>
	public class TextCreatePanelProperty : System.Windows.Forms.UserControl, ICommandChildPanel
    {
		private SelectPropertyButton selectPropertyButton;
		private ValueBox valueBoxPrefix;
		private ValueBox valueBoxSuffix;

		private System.ComponentModel.Container components;

		/// <summary>
		/// ユーザ設定プロパティの取得のための情報
		/// </summary>
		public CustomPropertySettings CustomPropertySettings;

		/// <summary>
		/// 参照ファイルのプロパティ名の取得のための情報
		/// </summary>
		public LoadedExternalPropertyNames LoadedExternalPropertyNames;

		/// <summary>
		/// 選択されたコマンドのインスタンスです。
		/// </summary>
		public Command Command;

        /// <summary>
        /// Last prefix and suffix entered, keyed by category and property;
        /// SelectPropertyButton_PropertyUpdated restores them when the pair changes.
        /// </summary>
        private TextCreatePanelPropertyPreviousValues prevPrefixs;
        private TextCreatePanelPropertyPreviousValues prevSuffixs;

        /// <summary>
        /// Drop-down histories keyed by category and property; each list is refilled when its box
        /// opens and is reordered when it closes.
        /// </summary>
        private TextCreatePanelPropertyHistories prefixHistories;
        private TextCreatePanelPropertyHistories suffixHistories;
        
		/// <summary>
		/// The base panel when this instance was set up by InitContextPanel; otherwise null, and
		/// the forwarding in the event handlers is skipped.
		/// </summary>
		private TextCreatePanelProperty panelProperty;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TextCreatePanelProperty()
		{
			// If control creation fails, the partly built control is disposed before the exception
			// is rethrown.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				prevPrefixs = new TextCreatePanelPropertyPreviousValues();
				prevSuffixs = new TextCreatePanelPropertyPreviousValues();

				prefixHistories = new TextCreatePanelPropertyHistories();
				suffixHistories = new TextCreatePanelPropertyHistories();

				Text = "内容";
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用中のリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージリソースを解放する場合はtrue</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextCreatePanelProperty));
			this.selectPropertyButton = new SelectPropertyButton();
			this.valueBoxPrefix = new ValueBox();
			this.valueBoxSuffix = new ValueBox();
			this.SuspendLayout();

			resources.ApplyResources(this.selectPropertyButton, "selectPropertyButton");
			this.selectPropertyButton.HistoryKey = "Cmd.General.TextCreatePanelProperty.History";
			this.selectPropertyButton.Name = "selectPropertyButton";
			this.selectPropertyButton.PropertyCannotEdit = true;
			this.selectPropertyButton.SelectSpuitButton = false;
			this.selectPropertyButton.SpuitButtonClicked += new System.EventHandler(this.SelectPropertyButton_SpuitButtonClicked);
			this.selectPropertyButton.PropertyUpdated += new System.EventHandler(this.SelectPropertyButton_PropertyUpdated);

			resources.ApplyResources(this.valueBoxPrefix, "valueBoxPrefix");
			this.valueBoxPrefix.Name = "valueBoxPrefix";
			this.valueBoxPrefix.Style = ValueBoxStyle.DropDown;
			this.valueBoxPrefix.DropDownClosed += new System.EventHandler(this.ValueBoxPrefix_DropDownClosed);
			this.valueBoxPrefix.DropDown += new System.EventHandler(this.ValueBoxPrefix_DropDown);
			this.valueBoxPrefix.ValueChanged += new System.EventHandler(this.ValueBoxPrefix_ValueChanged);

			resources.ApplyResources(this.valueBoxSuffix, "valueBoxSuffix");
			this.valueBoxSuffix.Name = "valueBoxSuffix";
			this.valueBoxSuffix.Style = ValueBoxStyle.DropDown;
			this.valueBoxSuffix.DropDownClosed += new System.EventHandler(this.ValueBoxSuffix_DropDownClosed);
			this.valueBoxSuffix.DropDown += new System.EventHandler(this.ValueBoxSuffix_DropDown);
			this.valueBoxSuffix.ValueChanged += new System.EventHandler(this.ValueBoxSuffix_ValueChanged);

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.valueBoxSuffix);
			this.Controls.Add(this.valueBoxPrefix);
			this.Controls.Add(this.selectPropertyButton);
			this.Name = "TextCreatePanelProperty";
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// コマンドパネルに影響する変更されたかを発生します。
		/// </summary>
        public event EventHandler PropertyUpdated;

		/// <summary>
		/// スポイトボタンが押下されたイベントを発生します。
		/// </summary>
		public event EventHandler SpuitButtonClicked;

		/// <summary>
		/// 分類名またはグループ名を取得または設定します。
		/// </summary>
		public string CategoryName
		{
			get { return selectPropertyButton.CategoryName; }
			set { selectPropertyButton.CategoryName = value; }
		}

		/// <summary>
		/// プロパティ名を取得または設定します。
		/// </summary>
		public string PropertyName
		{
			get { return selectPropertyButton.PropertyName; }
			set { selectPropertyButton.PropertyName = value; }
		}

        /// <summary>
        /// 外部カテゴリかどうかを取得します。
        /// </summary>
        public bool IsExternalProperty
        {
            get 
            {
                // A category counts as external only when it begins with this text, including the
                // opening parenthesis.
                string key = "カスタム(";
                return CategoryName.StartsWith(key);
            }

        }
        
		/// <summary>
		/// プレフィックス文字列を取得または設定します。
		/// </summary>
		public string PrefixText
		{
			get { return valueBoxPrefix.Value; }
			set { valueBoxPrefix.Value = value; }
		}

		/// <summary>
		/// サフィックス文字列を取得または設定します。
		/// </summary>
		public string SuffixText
		{
			get { return valueBoxSuffix.Value; }
			set { valueBoxSuffix.Value = value; }
		}

		/// <summary>
		/// スポイトボタンが押下状態かを取得または設定します。
		/// </summary>
		public bool SpuitButtonChecked
		{
			get { return selectPropertyButton.SelectSpuitButton; }
			set { selectPropertyButton.SelectSpuitButton = value; }
		}

		/// <summary>
		/// 設定ファイルよりパラメータを取得して設定します。
		/// </summary>
		public virtual void AcquireParameters()
		{
            // Must run first, so that CategoryItems is filled before the saved category is checked
            // against it below.
            InitializePropertyButton();

            string key = "Cmd.General.TextCreatePanelProperty.";
			string def = "カスタム";
			string keyItem;

			string regKey;

			regKey = "CmdPanel.General.TextCreatePanelProperty.Prefix.";
			// Previous values are read from the command's own settings, while the histories below
			// are read from the application Parameters.
			prevPrefixs.Read(this.Command.Settings,regKey);

			regKey = "CmdPanel.General.TextCreatePanelProperty.Suffix.";
			prevSuffixs.Read(this.Command.Settings,regKey);

			regKey = key + "PrefixHistory.";
			prefixHistories.Read(Parameters,regKey);

			regKey = key + "SuffixHistory.";
			suffixHistories.Read(Parameters,regKey);

			keyItem = "Category";
			string category = Parameters.GetString(key + keyItem, def);
			// A saved category is reused only if it is still in the list; otherwise it falls back
			// to the custom category.
			if (selectPropertyButton.CategoryItems.Contains(category))
			{
				selectPropertyButton.CategoryName = category;
			}
            else
			{
                selectPropertyButton.CategoryName = "カスタム";
            }

            string prop = string.Empty;
			keyItem = "Property";
			string property = Parameters.GetString(key + keyItem, prop);
			// The saved property must be non-empty and present in the current list; otherwise no
			// property is selected.
			if (!string.IsNullOrEmpty(property) && selectPropertyButton.PropertyItems.Contains(property))
			{
				selectPropertyButton.PropertyName = property;
			}
            else
            {
                selectPropertyButton.PropertyName = string.Empty;
			}

		}

        /// <summary>
        /// 設定ファイルへパラメータを書き込みを行います。
        /// </summary>
        public virtual void UpdateParameters()
		{
            string key = "Cmd.General.TextCreatePanelProperty.";
			string keyItem;

			keyItem = "Category";
			// Category and property are written first, under the same keys that AcquireParameters
			// reads.
			Parameters.set_String(key + keyItem, selectPropertyButton.CategoryName);

			keyItem = "Property";
			Parameters.set_String(key + keyItem, selectPropertyButton.PropertyName);


			string regKey;

			regKey = "CmdPanel.General.TextCreatePanelProperty.Prefix.";
			prevPrefixs.Write(this.Command.Settings,regKey);

			regKey = "CmdPanel.General.TextCreatePanelProperty.Suffix.";
			prevSuffixs.Write(this.Command.Settings,regKey);

			// The database is flagged with SetDirty right after the previous values are written
			// into Command.Settings, before the histories are written.
			Command.Database.SetDirty(true, false);

			regKey = key + "PrefixHistory.";
			prefixHistories.Write(Parameters,regKey);

			regKey = key + "SuffixHistory.";
			suffixHistories.Write(Parameters,regKey);
		}

		/// <summary>
		/// データエンティティのプロパティの文字列のフォーマット文字列を返します。。
		/// </summary>
		public string GetStringFormat(DbEntity entity)
        {
			// Builds a one-component format string that links the entity's matching property. It
			// takes the first property in GetPropertyIDs order that is not Off and whose ID is
			// among the IDs for the selected category and property. With no match the result is an
			// empty string.
			StringConvert.FormatComponent component;

			StringCollection keys 
					= Application.PropertyInfos.GetIDs(selectPropertyButton.CategoryName,selectPropertyButton.PropertyName);

			string propertyID = null;

			foreach (string id in entity.GetPropertyIDs())
			{
				if(entity.GetPropertyState(id) == DbEntity.PropertyState.Off)
				{
					continue;
				}

				if (keys.Contains(id))
				{
					propertyID = id;
					break;
				}
			}

			if (string.IsNullOrEmpty(propertyID)) 
			{
				return "";
			}

			component = new StringConvert.FormatComponent();
            // The component links to the first text link name, the entity's ID and the found
            // property, and its Value holds the property's current text.
            component.LinkName = PrmName.get_TextLinks(0);
            component.EntityID = entity.ID.ToString();
			component.PropertyID = propertyID;
			component.ParameterType = "";
			component.Value = entity.GetPropertyText(propertyID);
	
			List<StringConvert.FormatComponent> components = new List<StringConvert.FormatComponent>();
			components.Add(component);

			return StringConvert.JoinStringFormat(components);
        }

		/// <summary>
        /// 履歴に現在の未登録のデータを追加します。
        /// </summary>
		public void AddHistory()
		{
            // Records the current prefix and suffix in the history of the pair selected right now.
            selectPropertyButton.AddHistory();

            string category = selectPropertyButton.CategoryName;
            string property = selectPropertyButton.PropertyName;

            prefixHistories.Set(category,property,PrefixText);
            suffixHistories.Set(category,property,SuffixText);
		}

		/// <summary>
		/// プロパティパネルの内容を初期化して設定を行います。
		/// </summary>
        /// <param name="panelProperty">基底のプロパティパネル</param>
		public void InitContextPanel(TextCreatePanelProperty panelProperty)
		{
			// Settings are copied from the base panel before InitializePropertyButton, because the
			// category list is built from them.
			this.CustomPropertySettings = panelProperty.CustomPropertySettings;
			this.LoadedExternalPropertyNames = panelProperty.LoadedExternalPropertyNames;

			InitializePropertyButton();

			CategoryName = panelProperty.CategoryName;
			PropertyName = panelProperty.PropertyName;

			// Assigned after the names are copied; from then on
			// SelectPropertyButton_PropertyUpdated mirrors each selection change back into the
			// base panel.
			this.panelProperty = panelProperty;

			SuspendLayout();

			// The child panel hides both text boxes and shrinks to the height of the property
			// button.
			valueBoxPrefix.Visible = false;
			valueBoxSuffix.Visible = false;

			Height = selectPropertyButton.Height;

			ResumeLayout(false);
			PerformLayout();
		
		}

		/// <summary>
		/// プロパティボタンを設定し初期化を行います。
		/// </summary>
		private void InitializePropertyButton()
        {
            selectPropertyButton.CustomPropertySettings = CustomPropertySettings;
            // Custom expressions become selectable only when settings exist; nothing here sets
            // this back to false.
            if (CustomPropertySettings is object)
            {
                selectPropertyButton.CustomExpressionsPropertySelectable = true;
            }

            selectPropertyButton.LoadedExternalPropertyNames = LoadedExternalPropertyNames;
            // Only categories that begin with the custom prefix are added. If neither source has
            // any entries, the whole panel is disabled instead.
            if (CustomPropertySettings is object && CustomPropertySettings.Count > 0
                || LoadedExternalPropertyNames is object && LoadedExternalPropertyNames.Count > 0)
            {
                foreach (string category in Application.PropertyInfos.GetCategoryList(LoadedExternalPropertyNames, CustomPropertySettings))
				{
					if (category.StartsWith("カスタム"))
					{
						selectPropertyButton.CategoryItems.Add(category);
					}
				}
			}
			else
			{
				this.Enabled = false;
			}
        }
        
		/// <summary>
		/// Restores the remembered prefix and suffix for the newly chosen pair. It then mirrors the
		/// pair into the base panel, if there is one, and raises PropertyUpdated last.
		/// </summary>
		private void SelectPropertyButton_PropertyUpdated(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

			PrefixText = prevPrefixs.Get(category,property);
			SuffixText = prevSuffixs.Get(category,property);

            if (panelProperty is object)
            {
                panelProperty.CategoryName = category;
                panelProperty.PropertyName = property;
            }

            PropertyUpdated?.Invoke(this,EventArgs.Empty);
        }

        /// <summary>
        /// A child panel also raises the base panel's SpuitButtonClicked, with itself as sender,
        /// and then closes the form that hosts it.
        /// </summary>
        private void SelectPropertyButton_SpuitButtonClicked(object sender, EventArgs e)
        {
            SpuitButtonClicked?.Invoke(this,EventArgs.Empty);
            if (panelProperty is object)
            {
                panelProperty.SpuitButtonClicked?.Invoke(this,EventArgs.Empty);
                ParentForm.Close();
            }
        }

		/// <summary>
		/// Every edit is stored for the current pair; it is persisted only when UpdateParameters
		/// runs.
		/// </summary>
		private void ValueBoxPrefix_ValueChanged(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

            prevPrefixs.Set(category,property,PrefixText);
		}

		/// <summary>
		/// The list is rebuilt from the history of the current pair each time it opens, so a change
		/// of pair shows that pair's entries.
		/// </summary>
		private void ValueBoxPrefix_DropDown(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

			valueBoxPrefix.Items.Clear();
			valueBoxPrefix.Items.AddRange(prefixHistories.Get(category,property));
		}

		/// <summary>
		/// The text in the box after the drop-down closes is moved to the top of the pair's
		/// history.
		/// </summary>
		private void ValueBoxPrefix_DropDownClosed(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

			prefixHistories.BringToTop(category,property,PrefixText);
		}

		/// <summary>
		/// Suffix handlers work the same way as the prefix handlers, using the suffix stores.
		/// </summary>
		private void ValueBoxSuffix_ValueChanged(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

            prevSuffixs.Set(category,property,SuffixText);
		}

		private void ValueBoxSuffix_DropDown(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

			valueBoxSuffix.Items.Clear();
			valueBoxSuffix.Items.AddRange(suffixHistories.Get(category,property));
		}

		private void ValueBoxSuffix_DropDownClosed(object sender, EventArgs e)
		{
			string category = selectPropertyButton.CategoryName;
			string property = selectPropertyButton.PropertyName;

			suffixHistories.BringToTop(category,property,SuffixText);
		}
	}
}
