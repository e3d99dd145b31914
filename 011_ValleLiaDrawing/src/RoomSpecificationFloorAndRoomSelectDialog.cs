/*
 * Builds a two-level check tree from floor and room pairs and lets the user tick which rooms to
 * use. Both constructors fill the tree through SetTree. The two-argument form checks only the
 * rooms found in the selected array, and the one-argument form checks every room. After the dialog
 * closes, GetCheckOnFloorAndRooms and GetCheckOffFloorAndRooms walk the tree and rebuild pairs
 * from the floor and room node texts. Closing with OK is refused while no room is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 室仕様フライアウトで使用します。階と室の選択を行います。
	/// </summary>
	public class RoomSpecificationFloorAndRoomSelectDialog : System.Windows.Forms.Form, IHelpTopic
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBox;
		private ValleLia.Forms.Controls.FlatButton buttonExpand;
		private ValleLia.Forms.Controls.FlatButton buttonCollapse;
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
		private ValleLia.Forms.Controls.FlatButton buttonSelectAll;
		private ValleLia.Forms.Controls.FlatButton buttonClearAll;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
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

		#region Kod generowany przez Projektanta formularzy Windows 

		/// <summary>
		/// Wymagana metoda obsługi projektanta — nie należy modyfikować 
		/// jej zawartości w edytorze kodu.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationFloorAndRoomSelectDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.buttonClearAll = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
			this.buttonExpand = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCollapse = new ValleLia.Forms.Controls.FlatButton();
			this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.buttonClearAll);
			this.groupBox.Controls.Add(this.buttonSelectAll);
			this.groupBox.Controls.Add(this.buttonExpand);
			this.groupBox.Controls.Add(this.buttonCollapse);
			this.groupBox.Controls.Add(this.treeView);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// buttonClearAll
			// 
			resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
			this.buttonClearAll.FlatStyle = false;
			this.buttonClearAll.Name = "buttonClearAll";
			this.buttonClearAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonClearAll.TextSingleLine = true;
			// 
			// buttonSelectAll
			// 
			resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
			this.buttonSelectAll.FlatStyle = false;
			this.buttonSelectAll.Name = "buttonSelectAll";
			this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonSelectAll.TextSingleLine = true;
			// 
			// buttonExpand
			// 
			resources.ApplyResources(this.buttonExpand, "buttonExpand");
			this.buttonExpand.ButtonImageKey = "FolderPlus";
			this.buttonExpand.FlatStyle = false;
			this.buttonExpand.Name = "buttonExpand";
			this.buttonExpand.ShowImage = true;
			this.buttonExpand.ShowText = false;
			// 
			// buttonCollapse
			// 
			resources.ApplyResources(this.buttonCollapse, "buttonCollapse");
			this.buttonCollapse.ButtonImageKey = "FolderMinus";
			this.buttonCollapse.FlatStyle = false;
			this.buttonCollapse.Name = "buttonCollapse";
			this.buttonCollapse.ShowImage = true;
			this.buttonCollapse.ShowText = false;
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.buttonSelectAll;
			this.treeView.CollapseAllButton = this.buttonCollapse;
			this.treeView.ExpandAllButton = this.buttonExpand;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.buttonClearAll;
			// 
			// RoomSpecificationFloorAndRoomSelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationFloorAndRoomSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomSpecificationFloorAndRoomSelectDialog_FormClosing);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region コンストラクタ
		public RoomSpecificationFloorAndRoomSelectDialog(FloorAndRoomKeyPair[] floorAndRoomKeyPairs, FloorAndRoomKeyPair[] selectedFloorAndRoomKeyPairs)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// フォームのデフォルトフォントをDPI値に応じて設定する
			DpiHelper.SetupDefaultFont(this);

			// ウィンドウのサイズが変更できるようにします。
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

			// ウィンドウの初期サイズをウィンドウサイズの最小値に設定します。
			// これはフォーム定義に直接設定することができないためです。
			this.MinimumSize = Size;
			// SetTree must run after InitializeComponent, because it fills the tree control
			// created there.
			this.SetTree(floorAndRoomKeyPairs, selectedFloorAndRoomKeyPairs);
		}

		public RoomSpecificationFloorAndRoomSelectDialog(FloorAndRoomKeyPair[] floorAndRoomKeyPairs)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// フォームのデフォルトフォントをDPI値に応じて設定する
			DpiHelper.SetupDefaultFont(this);

			// ウィンドウのサイズが変更できるようにします。
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

			// ウィンドウの初期サイズをウィンドウサイズの最小値に設定します。
			// これはフォーム定義に直接設定することができないためです。
			this.MinimumSize = Size;
			// Passing null checks every room, because SetTree treats a missing selection array as
			// selecting everything.
			this.SetTree(floorAndRoomKeyPairs, null);
		}
		#endregion

		public virtual string GetHelpTopic()
		{
			return "Main.RoomSpecificationBar";
		}

		/// <summary>
		/// チェックされた（かつ部屋である）ノードに対応する（階と室の）組を取得する。
		/// </summary>
		public FloorAndRoomKeyPair[] GetCheckOnFloorAndRooms()
		{
			return GetFloorAndRoomsCommon(true);
		}

		/// <summary>
		/// チェックされていない（かつ部屋である）ノードに対応する（階と室の）組を取得する。
		/// </summary>
		public FloorAndRoomKeyPair[] GetCheckOffFloorAndRooms()
		{
			return GetFloorAndRoomsCommon(false);
		}

		#region IMPLEMENTATION
		//floorAndRoomKeyPairsをツリーにセットする。
		//ここで、ノードにTagとしてFloorAndRoomKeyPairオブジェクトをセットする。
		private void SetTree(FloorAndRoomKeyPair[] floorAndRoomKeyPairs, FloorAndRoomKeyPair[] selectedFloorAndRoomKeyPairs)
		{
			// A null array leaves the tree exactly as the designer built it, without even clearing
			// it.
			if (floorAndRoomKeyPairs != null)
			{
				// まず、設定する前にクリアしておく
				treeView.Nodes.Clear();
				TreeNode floorNode;
				for (int i = 0; i < floorAndRoomKeyPairs.Length; ++i)
				{
					FloorAndRoomKeyPair floorAndRoomKeyPair = floorAndRoomKeyPairs[i];
					
					// まず階ノードを探して（なければ作って）、それから室ノードを作る。
					if (!treeView.Nodes.ContainsKey(floorAndRoomKeyPair.Floor))
					{
						// Floor nodes are keyed by floor name, so pairs on the same floor share
						// one node even when they are not next to each other. For example,
						// (1F,A),(2F,B),(1F,C) gives 1F with A and C, and 2F with B.
						floorNode = treeView.Nodes.Add(floorAndRoomKeyPair.Floor, floorAndRoomKeyPair.Floor);
						treeView.SetCheckBox(floorNode, true);
					}
					else
					{
						floorNode = treeView.Nodes[floorAndRoomKeyPair.Floor];
					}
					
					// 階ノードがあれば室ノードを作って、Tagに(階と室の)組を覚えさせる。
					if (floorNode != null)
					{
						// Room names are not checked for duplicates, so a repeated pair adds a
						// second room node under the same floor.
						TreeNode roomNode = floorNode.Nodes.Add(floorAndRoomKeyPair.Room, floorAndRoomKeyPair.Room);
						if (roomNode != null)
						{
							// The pair is stored in Tag, but GetFloorAndRoomsCommon does not read
							// it back. It builds new pairs from the node texts instead.
							roomNode.Tag = floorAndRoomKeyPair;
							// Array.IndexOf compares with the type's default equality. A room is
							// pre-checked only if FloorAndRoomKeyPair equality matches the listed
							// pair with one in the selected array.
							bool check = selectedFloorAndRoomKeyPairs == null || System.Array.IndexOf(selectedFloorAndRoomKeyPairs, floorAndRoomKeyPair) >= 0;
							treeView.SetCheckBox(roomNode, check);
						}
					}
				}
				// Called once after every room has been added, so the floor boxes are updated from
				// their complete set of children. The tree is then fully expanded.
				treeView.UpdateCheckBoxByChildNode();
				treeView.ExpandAll();
			}
		}
		
		private FloorAndRoomKeyPair[] GetFloorAndRoomsCommon(bool @checked)
		{
			List<FloorAndRoomKeyPair> floorAndRoomKeyPairList = new List<FloorAndRoomKeyPair>();
			foreach (TreeNode floorNode in treeView.Nodes)
			{
				foreach (TreeNode roomNode in floorNode.Nodes)
				{
					// A room is included when its box state equals the requested one. Together,
					// the On and Off results cover every room node exactly once. Floor nodes
					// themselves are never returned.
					if (treeView.IsCheckBoxChecked(roomNode) == @checked)
					{
						// Node texts were set equal to the floor and room names in SetTree, so
						// this rebuilds those names in tree order.
						floorAndRoomKeyPairList.Add( new FloorAndRoomKeyPair(floorNode.Text,roomNode.Text) );
					}
				}
			}

			FloorAndRoomKeyPair[] floorAndRoomKeyPairs = floorAndRoomKeyPairList.ToArray();

			return floorAndRoomKeyPairs;
		}

		private void RoomSpecificationFloorAndRoomSelectDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// The dialog stays open until at least one room is checked. Cancel closes without
				// this check.
				if (this.GetCheckOnFloorAndRooms().Length == 0)
				{
			 		Application.MessageBox.ShowError("部屋名が選択されていません。",this.Text);
					e.Cancel = true;
				}
			}
		}
		#endregion
	}
}
