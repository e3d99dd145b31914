/*
 * Shows a two-level tree of buildings and their calculation conditions, lets the user pick one
 * condition, and restores the previous choice each time the dialog opens. A caller fills the tree
 * with AddBuilding before showing the dialog. OnLoad then reads the last building and condition
 * names from Parameters and selects the matching node, and OnFormClosed writes the current
 * selection back under the same keys. Selecting a building node passes the selection on to its
 * first child, so the two name properties normally describe one leaf. The start button closes with
 * OK only once a condition is selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Commands.Facility
{
	public class NorleTiaCalculateDialog : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.TreeView conditionTreeView;
		private System.Windows.Forms.Button startButton;
		private System.Windows.Forms.Button cancelButton;
		private HelpIcon helpIcon1;

		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		public NorleTiaCalculateDialog()
		{
			//
			// デザイナ サポートに必要なメソッドです。
			// コード エディットで変更しないでください。
			//
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// The size reached after designer layout and font setup becomes the smallest allowed
			// size, and the border is made sizable here, replacing the designer's None.
			this.MinimumSize = this.Size;
			this.FormBorderStyle = FormBorderStyle.Sizable;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaCalculateDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.conditionTreeView = new ValleLia.Forms.Controls.TreeView();
			this.cancelButton = new System.Windows.Forms.Button();
			this.startButton = new System.Windows.Forms.Button();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// conditionTreeView
			// 
			resources.ApplyResources(this.conditionTreeView, "conditionTreeView");
			this.conditionTreeView.Name = "conditionTreeView";
			this.conditionTreeView.RowsDownButton = null;
			this.conditionTreeView.RowsUpButton = null;
			this.conditionTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ConditionTreeView_AfterSelect);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// startButton
			// 
			resources.ApplyResources(this.startButton, "startButton");
			this.startButton.Name = "startButton";
			this.startButton.UseVisualStyleBackColor = true;
			this.startButton.Click += new System.EventHandler(this.StartButton_Click);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "NorleTiaBuildingAndCalc";
			// 
			// NorleTiaCalculateDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.startButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.conditionTreeView);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NorleTiaCalculateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the selected node's Name when it is a top-level building, or its parent's Name
		/// when it is a condition; null when nothing is selected.
		/// </summary>
		public string BuildingName
		{
			get
			{
				if (this.conditionTreeView.SelectedNode == null)
				{
					GC.KeepAlive(this);
					return null;
				}

				if (this.conditionTreeView.SelectedNode.Parent == null)
				{
					string name = this.conditionTreeView.SelectedNode.Name;
					GC.KeepAlive(this);
					return name;
				}

				string parentName = this.conditionTreeView.SelectedNode.Parent.Name;
				GC.KeepAlive(this);
				return parentName;
			}
		}

		/// <summary>
		/// Returns a Name only for a selected child node; for a building node or no selection it
		/// returns null, which StartButton_Click treats as no condition chosen.
		/// </summary>
		public string CalculationConditionName
		{
			get
			{
				if (this.conditionTreeView.SelectedNode == null)
				{
					GC.KeepAlive(this);
					return null;
				}

				// もし親がなければ、それは空白とする。
				if (this.conditionTreeView.SelectedNode.Parent == null)
				{
					GC.KeepAlive(this);
					return null;
				}

				// 親がある場合には、自分自身を返す
				string name = this.conditionTreeView.SelectedNode.Name;
				GC.KeepAlive(this);
				return name;
			}
		}

		/// <summary>
		/// Each name is used as both node key and text, so the later lookups by Name match exactly
		/// the strings passed here; an empty sequence gives a building with no children.
		/// </summary>
		public void AddBuilding(string buildingName, System.Collections.Generic.IEnumerable<string> calculationConditionNames)
		{
			var node =
				this.conditionTreeView.Nodes.Add(buildingName, buildingName);

			foreach (var calcName in calculationConditionNames)
			{
				var childNode =
					node.Nodes.Add(calcName, calcName);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Takes the first building whose Name matches, then the first matching child; if no child
		/// matches, the building is selected and AfterSelect moves on to its first child. An empty
		/// building name or no matching building leaves the selection as it is.
		/// </summary>
		private void SelectCalculationConditionName(string buildingName, string calculationConditionName)
		{
			if (string.IsNullOrEmpty(buildingName))
			{
				GC.KeepAlive(this);
				return;
			}

			foreach (System.Windows.Forms.TreeNode node in this.conditionTreeView.Nodes)
			{
				// 見つからなかったらスキップ
				if (node.Name != buildingName)
				{
					continue;
				}

				foreach (System.Windows.Forms.TreeNode childNode in node.Nodes)
				{
					// 見つからない場合はスキップ
					if (childNode.Name != calculationConditionName)
					{
						continue;
					}

					// 選択したノード展開しておく
					childNode.Parent.Expand();
					this.conditionTreeView.SelectedNode = childNode;
					GC.KeepAlive(this);
					return;
				}

				// 親を選択する
				this.conditionTreeView.SelectedNode = node;
				GC.KeepAlive(this);
				return;
			}

			// 見つからなかったら見つからないで、ほっとこう
			GC.KeepAlive(this);
			return;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			// These keys must match the ones written in OnFormClosed; the "" default on first use
			// selects nothing.
			string buildingName = Parameters.GetString("Cmd.Facility.NorleTiaCalculateDialog.BuildingName","");
			string calculationConditionName = Parameters.GetString("Cmd.Facility.NorleTiaCalculateDialog.CalcName", "");

			// 建物と計算条件をハイライトする
			this.SelectCalculationConditionName(buildingName, calculationConditionName);
		}

		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
		{
			// Runs on every close, Cancel included, so a canceled selection is still restored next
			// time; the properties may pass null when nothing or only a building is selected.
			Parameters.set_String("Cmd.Facility.NorleTiaCalculateDialog.BuildingName", this.BuildingName);
			Parameters.set_String("Cmd.Facility.NorleTiaCalculateDialog.CalcName", this.CalculationConditionName);
			base.OnFormClosed(e);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択の変更を感知して、建物を選んだら、計算条件を自動的に選択させる
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ConditionTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (this.conditionTreeView.SelectedNode == null)
			{
				GC.KeepAlive(this);
				return;
			}

			// もし子供がいなければ、なにもしない
			if (this.conditionTreeView.SelectedNode.Nodes.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// 子供がいれば、先頭の子供を選択する。
			this.conditionTreeView.SelectedNode = this.conditionTreeView.SelectedNode.FirstNode;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// This is the only place that sets OK; Cancel comes from cancelButton's DialogResult.
		/// </summary>
		private void StartButton_Click(object sender, System.EventArgs e)
		{
			if (string.IsNullOrEmpty(this.CalculationConditionName))
			{
				ValleLia.Application.MessageBox.Show(
					"計算条件を選択してください。",
					this.Text);

				GC.KeepAlive(this);
				return;
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

	}
}
