/*
 * A drop-down form for picking a purpose at three levels: a kind from four radio buttons, a group
 * from a list box filtered to that kind, and a name from a second list box filled with the items
 * of the chosen group. Checking a radio button rebuilds the group list, and that rebuild also
 * rebuilds the name list; choosing another group rebuilds only the names. The caller passes a
 * PurposeList, may call SetData and CalcBounds, and sets Selected. On close, unless Escape was
 * pressed or the data was left empty, the handler gets kind, group and name joined by backslashes.
 */
namespace ValleLia.Forms.Controls
{
    #region 使用宣言

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Math;
    using ValleLia.Tools;
    using Rectangle = System.Drawing.Rectangle;
    using Application = ValleLia.Application;
    using ControlPaint = ValleLia.Forms.ControlPaint;

    #endregion 使用宣言

    /// <summary>
    /// DropDownFormSystemPurpose の概要の説明です。
    /// </summary>
    public class DropDownFormSystemPurpose : System.Windows.Forms.Form
    {
        #region データメンバ

        private System.Windows.Forms.RadioButton kindPipeRadioButton;
        private System.Windows.Forms.RadioButton kindDuctRadioButton;
        private System.Windows.Forms.RadioButton kindElectricRadioButton;
        private ListBox purposeGroupListBox;
        private System.Windows.Forms.RadioButton kindNoneRadioButton;
        private ListBox purposeListBox;
        /// <summary>
        /// Source for both list-building methods, which enumerate it, so it must be assigned before
        /// SetPurposeGroupNameList first runs.
        /// </summary>
        private PurposeList purposeList = null;

        #endregion データメンバ

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

        #region 新規メソッド

        /// <summary>
        /// フォームを作成します。
        /// </summary>
        /// <param name="purposeList">用途分類のリスト。</param>
		public DropDownFormSystemPurpose(PurposeList purposeList)
		{
			// ポインタの破壊を防止するために例外ハンドラを追加
			bool fSucceeded = false ;
			// If any step throws, fSucceeded stays false and the finally disposes the form through
			// the base class before the exception propagates.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

                // DPIを考慮しCO設定ファイルからフォントを復元する
                Application.DpiHelper.SetupDefaultFont(this);

				// Replaces the None border set in InitializeComponent so the user can resize the
				// drop-down; that size is saved in OnClosed and restored in CalcBounds.
				this.FormBorderStyle = FormBorderStyle.SizableToolWindow;

                // Assigned before the list build on the next line, which reads it.
                this.purposeList = purposeList;
				this.SetPurposeGroupNameList();

				fSucceeded = true ;
			}
			finally
			{
				if( fSucceeded == false )
					base.Dispose( true ) ;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
        private void DisposeComponents()
		{
			// Null when no designer component needed the container, so the check is required.
			if( components != null )
				components.Dispose();
		}

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormSystemPurpose));
            this.kindPipeRadioButton = new System.Windows.Forms.RadioButton();
            this.kindDuctRadioButton = new System.Windows.Forms.RadioButton();
            this.kindElectricRadioButton = new System.Windows.Forms.RadioButton();
            this.kindNoneRadioButton = new System.Windows.Forms.RadioButton();
            this.purposeListBox = new ListBox();
            this.purposeGroupListBox = new ListBox();
            this.SuspendLayout();
            // 
            // kindPipeRadioButton
            // 
            resources.ApplyResources(this.kindPipeRadioButton, "kindPipeRadioButton");
            this.kindPipeRadioButton.Name = "kindPipeRadioButton";
            this.kindPipeRadioButton.TabStop = true;
            this.kindPipeRadioButton.UseVisualStyleBackColor = true;
            this.kindPipeRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // kindDuctRadioButton
            // 
            resources.ApplyResources(this.kindDuctRadioButton, "kindDuctRadioButton");
            this.kindDuctRadioButton.Name = "kindDuctRadioButton";
            this.kindDuctRadioButton.TabStop = true;
            this.kindDuctRadioButton.UseVisualStyleBackColor = true;
            this.kindDuctRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // kindElectricRadioButton
            // 
            resources.ApplyResources(this.kindElectricRadioButton, "kindElectricRadioButton");
            this.kindElectricRadioButton.Name = "kindElectricRadioButton";
            this.kindElectricRadioButton.TabStop = true;
            this.kindElectricRadioButton.UseVisualStyleBackColor = true;
            this.kindElectricRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // kindNoneRadioButton
            // 
            resources.ApplyResources(this.kindNoneRadioButton, "kindNoneRadioButton");
            this.kindNoneRadioButton.Name = "kindNoneRadioButton";
            this.kindNoneRadioButton.TabStop = true;
            this.kindNoneRadioButton.UseVisualStyleBackColor = true;
            this.kindNoneRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // purposeListBox
            // 
            resources.ApplyResources(this.purposeListBox, "purposeListBox");
            this.purposeListBox.Name = "purposeListBox";
            this.purposeListBox.SelectedByMouseMove = true;
            this.purposeListBox.ItemClick += new System.EventHandler(this.PurposeListBox_ItemClick);
            // 
            // purposeGroupListBox
            // 
            resources.ApplyResources(this.purposeGroupListBox, "purposeGroupListBox");
            this.purposeGroupListBox.Name = "purposeGroupListBox";
            this.purposeGroupListBox.SelectedIndexChanged += new System.EventHandler(this.PurposeGroupListBox_SelectedIndexChanged);
            // 
            // DropDownFormSystemPurpose
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.purposeListBox);
            this.Controls.Add(this.kindNoneRadioButton);
            this.Controls.Add(this.purposeGroupListBox);
            this.Controls.Add(this.kindElectricRadioButton);
            this.Controls.Add(this.kindDuctRadioButton);
            this.Controls.Add(this.kindPipeRadioButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DropDownFormSystemPurpose";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 用途の種類をアクセスします。
        /// </summary>
        /// <returns>"配管" "ダクト" "電気" "未定"</returns>
        public string PurposeKind
        {
            get
            {
                // The first checked button among pipe, duct and electric wins; when none of them
                // is checked, including when only the none button is, the result is 未定.
                if (this.kindPipeRadioButton.Checked == true)
                {
                    return "配管";
                }
                if (this.kindDuctRadioButton.Checked == true)
                {
                    return "ダクト";
                }
                if (this.kindElectricRadioButton.Checked == true)
                {
                    return "電気";
                }
                return "未定";
            }
            set
            {
                // Clearing all four first leaves exactly one checked afterwards; a button that
                // actually flips raises RadioButton_CheckedChanged, so after the set the group and
                // name lists match the new kind.
                this.kindPipeRadioButton.Checked = false;
                this.kindDuctRadioButton.Checked = false;
                this.kindElectricRadioButton.Checked = false;
                this.kindNoneRadioButton.Checked = false;
                // Any other string, null included, falls to the none button; for example an
                // unknown kind selects 未定.
                if (value == "配管")
                {
                    this.kindPipeRadioButton.Checked = true;
                }
                else if (value == "ダクト")
                {
                    this.kindDuctRadioButton.Checked = true;
                }
                else if (value == "電気")
                {
                    this.kindElectricRadioButton.Checked = true;
                }
                else
                {
                    this.kindNoneRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// 用途分類のグループ名称をアクセスします。
        /// </summary>
        public string PurposeGroupName
        {
            get
            {
                // The range check covers SelectedIndex -1, which SetData sets for empty input;
                // index 0 is the placeholder whose GroupName is also 未定.
                if (this.purposeGroupListBox.SelectedIndex >= 0 && 
                    this.purposeGroupListBox.SelectedIndex < this.purposeGroupListBox.Items.Count)
                {
                    return ((TagPurposeGroup)this.purposeGroupListBox.Items[this.purposeGroupListBox.SelectedIndex]).GroupName;
                }
                return "未定";
            }
            set
            {
                // Selects the first item whose GroupName matches; with no match the selection
                // stays as it was. A new index raises SelectedIndexChanged, which rebuilds the
                // name list.
                for (int i = 0; i < this.purposeGroupListBox.Items.Count; ++i)
                {
                    TagPurposeGroup tagPurposeGroup = this.purposeGroupListBox.Items[i] as TagPurposeGroup;
                    if (tagPurposeGroup != null && tagPurposeGroup.GroupName == value)
                    {
                        this.purposeGroupListBox.SelectedIndex = i;
                        break;
                    }
                }
			}
		}

        /// <summary>
        /// 用途名称をアクセスします。
        /// </summary>
        public string PurposeName
        {
            get
            {
                if (this.purposeListBox.SelectedIndex >= 0 &&
                    this.purposeListBox.SelectedIndex < this.purposeListBox.Items.Count)
                {
                    return ((TagPurposeItem)this.purposeListBox.Items[this.purposeListBox.SelectedIndex]).Name;
                }
                return "未定";
            }
            set
            {
                // Same linear match on Name; an unknown name leaves the current selection, often
                // the 未定 placeholder at index 0.
                for (int i = 0; i < this.purposeListBox.Items.Count; ++i)
                {
                    TagPurposeItem tagPurposeItem = this.purposeListBox.Items[i] as TagPurposeItem;
                    if (tagPurposeItem != null && tagPurposeItem.Name == value)
                    {
                        this.purposeListBox.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        #endregion プロパティ

        /// <summary>
        /// プライベート メソッド、用途分類情報を設定します。
        /// </summary>
        #region プライベート メソッド

        /// <summary>
        /// この関数は、用途分類の情報をリストに展開します。
        /// </summary>
        private void SetPurposeGroupNameList()
        {
            // The list is rebuilt from scratch; the placeholder goes in at index 0 and is
            // selected, so PurposeGroupName reads 未定 until the user picks a group.
            this.purposeGroupListBox.Items.Clear();

            // 未定
            string unknown = "未定";
            this.purposeGroupListBox.Items.Add(new TagPurposeGroup(unknown, unknown));
            this.purposeGroupListBox.SelectedIndex = 0;

            // ドキュメントの種類のチェック
            string purposeKind = this.PurposeKind;

            ValleLia.Tools.StringCollection groupList = new ValleLia.Tools.StringCollection();
            // groupList keeps one entry per GroupName for the current kind, and the first category
            // seen supplies the displayed name; for example categories (配管, A), (配管, A), (ダクト, B)
            // under kind 配管 give entries 未定 and A.
            foreach (PurposeCategory purposeCategory in purposeList)
            {
                // ドキュメントの種類が同じで重複しない分類だけ展開する
                if (purposeCategory.Kind == purposeKind && !groupList.Contains(purposeCategory.GroupName))
				{
                    this.purposeGroupListBox.Items.Add(new TagPurposeGroup(purposeCategory));
                    groupList.Add(purposeCategory.GroupName);
				}
            }
			// The selection is still the placeholder here, so the name list is built for group 未定.
			this.SetPurposeNameList();
        }

        /// <summary>
        /// この関数は、用途名の情報を展開します。
        /// </summary>
        private void SetPurposeNameList()
        {
            this.purposeListBox.Items.Clear();

            // 未定
            string unknown = "未定";
            this.purposeListBox.Items.Add(new TagPurposeItem(unknown, unknown));
            this.purposeListBox.SelectedIndex = 0;

            // グループ名称のチェック
            string purposeGroupName = this.PurposeGroupName;

            // Only GroupName is compared, not Kind, so every category carrying the selected group
            // name adds all of its items, in list order.
            foreach (PurposeCategory purposeCategory in this.purposeList)
            {
                // グループ名称が同じ分類だけ展開する
                if (purposeCategory.GroupName == purposeGroupName)
                {
                    foreach (PurposeItem purposeItem in purposeCategory)
                    {
                        this.purposeListBox.Items.Add(new TagPurposeItem(purposeItem));
                    }
                }
            }
        }

        /// <summary>
        /// リストに表示する用途分類情報のデータクラスです。
        /// </summary>
        private class TagPurposeGroup
        {
            // メンバ
            public string GroupName;
            /// <summary>
            /// Shown text, since ToString returns it; GroupName is what the properties match on and
            /// report.
            /// </summary>
            public string DisplayGroupName;

            // コンストラクタ
            public TagPurposeGroup(string groupName, string displayGroupName)
            {
                this.GroupName = groupName;
                this.DisplayGroupName = displayGroupName;
            }

            // コンストラクタ
            public TagPurposeGroup(PurposeCategory purposeCategory)
            {
                this.GroupName = purposeCategory.GroupName;
                this.DisplayGroupName = purposeCategory.DisplayGroupName;
            }

            // 表示文字列
            public override string ToString()
            {
                return this.DisplayGroupName;
            }
        }

        /// <summary>
        /// リストに表示する用途情報のデータクラスです。
        /// </summary>
        private class TagPurposeItem
        {
            // メンバ
            public string Name;
            /// <summary>
            /// Shown text via ToString; Name is the value matched by PurposeName and sent in the
            /// result.
            /// </summary>
            public string DisplayName;

            // コンストラクタ
            public TagPurposeItem(string name, string displayName)
            {
                this.Name = name;
                this.DisplayName = displayName;
            }

            // コンストラクタ
            public TagPurposeItem(PurposeItem purposeItem)
            {
                this.Name = purposeItem.Name;
                this.DisplayName = purposeItem.DisplayName;
            }

            // 表示文字列
            public override string ToString()
            {
                return this.DisplayName;
            }
        }

        #endregion プライベート メソッド

        #region イベント

        // ドロップダウンフォームで値選択した際のイベント
        private ValueChangedEventHandler eventHandler;

        /// <summary>
        /// 値が変更されたときイベントハンドラを設定または取得する。
        /// </summary>
        /// <returns>イベントハンドラ。</returns>
        public ValueChangedEventHandler Selected
        {
            get
            {
                return this.eventHandler;
            }
            set
            {
                this.eventHandler = value;
            }
        }

        #endregion イベント

		/// <summary>
		/// この関数は、フォームの座標をアクセスします。
		/// </summary>
		public void CalcBounds(Rectangle cellBounds)
		{
			//座標計算、ここから、
			//フォームサイズ制御機能
			Application.Parameters.GetWindowSize("DropDownFormSystemPurpose",this);
			// GetWindowSize above applies the saved size first, so the size read here is the
			// remembered one and GetDropDownBounds places a form of that size relative to the
			// cell.
			Rectangle rcBaseBound;
			Size szFormSize = this.Size;
			rcBaseBound = ControlPaint.GetDropDownBounds(cellBounds, szFormSize);
			base.Bounds = rcBaseBound;
			//ここまで
		}

		/// <summary>
		/// この関数は、フォーム制御の値を指定して展開を行います。
		/// </summary>
        /// <param name="value">"配管\配管工事\VP" の様な文字列を指定</param>
		public void SetData(string value)
		{
			// Empty input clears both selections and marks the form empty, so closing without any
			// change reports nothing.
			if(string.IsNullOrEmpty(value) == true)
			{
				this.purposeGroupListBox.SelectedIndex = -1;
				this.purposeListBox.SelectedIndex = -1;
				// Set after the two resets because their change handlers clear isEmpty.
				this.isEmpty = true;
				return;
			}
            
			// For example "配管\配管工事\VP" splits into three parts. Kind must be set first because it
			// rebuilds the group list, then group, which rebuilds the names, then name; fewer than
			// three parts changes nothing and parts past the third are ignored.
			string[] values = value.Split(new char[] {'\\'});
			if (values.Length > 2)
			{
				this.PurposeKind = values[0];
				this.PurposeGroupName = values[1];
				this.PurposeName = values[2];
			}
		}

        #region メンバ

        /// <summary>
        /// Cleared by any user change and read by OnClosed to decide whether to report.
        /// </summary>
        private bool isEmpty = false;
        /// <summary>
        /// Set only by Escape so OnClosed skips the handler.
        /// </summary>
        private bool escape = false;

        #endregion メンバ

        // ドロップダウンリストを表示するとき
        #region オーバーライド メソッド

        /// <summary>
        /// この関数は、リターンキーとESCキーでフォームを閉じます。
        /// </summary>
        /// <param name="keyData">処理するキー。</param>
        /// <returns>キーが処理された場合 true。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
		{
			//リターンキー
			if ( keyData == (Keys.Return) )
			{
				// Closing reports the current selection through OnClosed.
				this.Close();
				return true;
			}
			//ESCキー
			if ( keyData == (Keys.Escape) )
			{
				// Must be set before Close, because OnClosed runs during Close and checks it.
				this.escape = true;
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

        /// <summary>
        /// この関数は、フォーム表示で発生するイベントをトラップします。
        /// </summary>
        /// <param name="e">イベントのデータを格納している System.EventArgs。</param>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Registered while shown and removed again in OnClosed.
            Application.FormManager.AddDropDown(this);
		}

        /// <summary>
        /// この関数は、フォーム閉じるで発生するイベントをトラップします。
        /// </summary>
        /// <param name="e">イベントのデータを格納している System.EventArgs。</param>
        protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
            Application.FormManager.Remove(this);
            // Saves under the same key that CalcBounds reads, so the next drop-down reopens at
            // this size.
            Application.Parameters.SetWindowSize("DropDownFormSystemPurpose", this);
			if (this.escape == false && this.isEmpty == false)
			{
                // Any level without a selection contributes 未定, for example 配管\未定\未定.
                this.eventHandler(this.PurposeKind + @"\" + this.PurposeGroupName + @"\" + this.PurposeName);
			}
		}

        #endregion オーバーライド メソッド

        #region イベント処理メソッド

        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.isEmpty = false;
            // Unchecking one button and checking another each raise this, so the lists may rebuild
            // twice for one click.
            this.SetPurposeGroupNameList();
        }

        private void PurposeGroupListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
            this.isEmpty = false;
			this.SetPurposeNameList();
		}

		private void PurposeListBox_ItemClick(object sender, EventArgs e)
		{
            this.isEmpty = false;
			// A click closes the form, and the clicked item is reported through OnClosed.
			this.Close();
		}

        #endregion イベント処理メソッド

        // ポインタの破壊を防止するために例外ハンドラを追加

        #region ユーティリティ メソッド

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
        {
            // Components are disposed first; the finally still disposes the base form if that
            // throws.
            if( disposing == true )
            {
                try
                {
                    this.DisposeComponents( );
                }
                finally
                {
                    base.Dispose( true );
                }
            }
            else
                base.Dispose( false );
        }

        #endregion ユーティリティ メソッド
    }
}
