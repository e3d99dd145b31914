/*
 * Lists the joining methods of one PartsSubSetPipe in a link-enabled list view and lets the user
 * add, edit, copy, delete and reorder them. The caller sets Pipe and SubSetName before the dialog
 * is shown, and the Load handler fills the list and labels. Add, edit and copy each open a
 * PartsSubsetJoiningMethodDialog modally on a copy of a method; only on OK does SetMethod write
 * the result into Pipe.JoiningMethods and update the matching row. Deletes and row moves change
 * Pipe.JoiningMethods directly, so list rows and model entries are kept in the same order
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using static ValleLia.Application;

namespace ValleLia.Commands
{
	public class PartsSubsetPipeDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.LinkedListView linkedListViewJointingMethod;
		private System.Windows.Forms.ColumnHeader columnHeaderJointingMethod;
		private System.Windows.Forms.ColumnHeader columnHeaderParts;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelPipe;
		private System.Windows.Forms.Label labelSubSet;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.ColumnHeader columnHeaderLimit;
		private System.Windows.Forms.Button buttonAdd;
		private ValleLia.Forms.Controls.FlatButton buttonDown;
		private ValleLia.Forms.Controls.FlatButton buttonUp;
		private System.Windows.Forms.Button buttonCopy;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Used to look up parts folders for display names and passed on to every
		/// PartsSubsetJoiningMethodDialog this class opens.
		/// </summary>
		private PartsSheets partsSheets;
		/// <summary>
		/// Must be set before the dialog loads; with it null the list stays empty, and the add,
		/// edit and move paths dereference it.
		/// </summary>
		public PartsSubSetPipe Pipe=null;
		public string SubSetName=null;


		public PartsSubsetPipeDialog(PartsSheets sheets)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			partsSheets = sheets;
			// The "Construction" key in this image list is the one
			// PartsSubsetPipeJoinningMethodToListViewItem assigns to each row.
			this.linkedListViewJointingMethod.SmallImageList = Application.SmallImages.CreateImageList(16,16,"Construction","NewConstruction");
			this.linkedListViewJointingMethod.LinkClick += new ValleLia.Forms.Controls.LinkedListView.LinkClickEventHandler(this.linkedListViewJointingMethod_LinkClick);
			this.buttonUp.Image = Application.SmallImages["ArrowUp"];
			this.buttonDown.Image = Application.SmallImages["ArrowDown"];
		}


		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナ生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetPipeDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelPipe = new System.Windows.Forms.Label();
			this.labelSubSet = new System.Windows.Forms.Label();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDown = new ValleLia.Forms.Controls.FlatButton();
			this.buttonUp = new ValleLia.Forms.Controls.FlatButton();
			this.linkedListViewJointingMethod = new ValleLia.Forms.Controls.LinkedListView();
			this.columnHeaderJointingMethod = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderParts = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLimit = new System.Windows.Forms.ColumnHeader();
			this.buttonCopy = new System.Windows.Forms.Button();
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
			// labelPipe
			// 
			resources.ApplyResources(this.labelPipe, "labelPipe");
			this.labelPipe.Name = "labelPipe";
			// 
			// labelSubSet
			// 
			resources.ApplyResources(this.labelSubSet, "labelSubSet");
			this.labelSubSet.Name = "labelSubSet";
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.ButtonImageKey = "ArrowDown";
			this.buttonDown.FlatStyle = false;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.ShowImage = true;
			this.buttonDown.ShowText = false;
			// 
			// buttonUp
			// 
			resources.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.ButtonImageKey = "ArrowUp";
			this.buttonUp.FlatStyle = false;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.ShowImage = true;
			this.buttonUp.ShowText = false;
			// 
			// linkedListViewJointingMethod
			// 
			resources.ApplyResources(this.linkedListViewJointingMethod, "linkedListViewJointingMethod");
			this.linkedListViewJointingMethod.AllowDrop = true;
			this.linkedListViewJointingMethod.AllowUserToAddRows = false;
			this.linkedListViewJointingMethod.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderJointingMethod,
            this.columnHeaderParts,
            this.columnHeaderLimit});
			this.linkedListViewJointingMethod.EnabledRowsMoveInsertByDragDrop = true;
			this.linkedListViewJointingMethod.FullRowSelect = true;
			this.linkedListViewJointingMethod.GridLines = true;
			this.linkedListViewJointingMethod.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.linkedListViewJointingMethod.HideSelection = false;
			this.linkedListViewJointingMethod.IntervalScrollByDragDrop = 100;
			this.linkedListViewJointingMethod.Name = "linkedListViewJointingMethod";
			this.linkedListViewJointingMethod.OwnerDraw = true;
			this.linkedListViewJointingMethod.RowsDownButton = this.buttonDown;
			this.linkedListViewJointingMethod.RowsUpButton = this.buttonUp;
			this.linkedListViewJointingMethod.UseCompatibleStateImageBehavior = false;
			this.linkedListViewJointingMethod.View = System.Windows.Forms.View.Details;
			this.linkedListViewJointingMethod.RowsMoveInserted += new ValleLia.Forms.Controls.ListViewRowsMoveInsertEventHandler(this.linkedListViewJointingMethod_RowsMoveInserted);
			this.linkedListViewJointingMethod.SelectedIndexChanged += new System.EventHandler(this.linkedListViewJointingMethod_SelectedIndexChanged);
			this.linkedListViewJointingMethod.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.linkedListViewJointingMethod_PreviewKeyDown);
			// 
			// columnHeaderJointingMethod
			// 
			resources.ApplyResources(this.columnHeaderJointingMethod, "columnHeaderJointingMethod");
			// 
			// columnHeaderParts
			// 
			resources.ApplyResources(this.columnHeaderParts, "columnHeaderParts");
			// 
			// columnHeaderLimit
			// 
			resources.ApplyResources(this.columnHeaderLimit, "columnHeaderLimit");
			// 
			// buttonCopy
			// 
			resources.ApplyResources(this.buttonCopy, "buttonCopy");
			this.buttonCopy.Name = "buttonCopy";
			this.buttonCopy.UseVisualStyleBackColor = true;
			this.buttonCopy.Click += new System.EventHandler(this.ButtonCopy_Click);
			// 
			// PartsSubsetPipeDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCopy);
			this.Controls.Add(this.buttonDown);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.labelSubSet);
			this.Controls.Add(this.labelPipe);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.linkedListViewJointingMethod);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsSubsetPipeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.PartsSubsetPipeDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		protected void UpdateListView()
		{
			// Rebuilds every row from Pipe.JoiningMethods, passing the loop counter so each row's
			// link argument equals its position.
			linkedListViewJointingMethod.Items.Clear();
			if(Pipe!=null)
			{
				string s=Pipe.GetSizeUnit();

				int i=0;
				foreach(PartsSubSetPipeJoiningMethod method in Pipe.JoiningMethods)
				{
					ListViewItem item=new ListViewItem();
					item=PartsSubsetPipeJoinningMethodToListViewItem(i,method);
					linkedListViewJointingMethod.Items.Add(item);
					i++;
				}
			}

			// The rebuilt list has no selection, so calling the handler here with null arguments
			// disables the copy, delete, edit and move buttons.
			this.linkedListViewJointingMethod_SelectedIndexChanged(this,null);
		}


		/// <summary>
		/// Edits the method at row no through the joining method dialog. On OK the edited copy
		/// replaces the entry at the same position in both the model and the list.
		/// </summary>
		protected void EditMethod(int no)
		{
			PartsSubsetJoiningMethodDialog dlg=new PartsSubsetJoiningMethodDialog(this.partsSheets);
			dlg.Pipe=this.Pipe;
			dlg.EditedNo=no;

			PartsSubSetPipeJoiningMethod editMethod=new PartsSubSetPipeJoiningMethod();
			editMethod=this.linkedListViewJointingMethod.SelectedItems[0].Tag as PartsSubSetPipeJoiningMethod;

			if(editMethod==null) return;

			// For each pipe method with a non-negative MethodNo, calls Copy on the dialog method
			// with the same number; the inner break stops at the first match, and -1 entries are
			// never paired.
			foreach(PartsSubSetPipeJoiningMethod method in Pipe.JoiningMethods)
			{
				foreach(PartsSubSetPipeJoiningMethod dlgmethod in dlg.Methods)
				{
					int methodNo=method.MethodNo;
					if(dlgmethod.MethodNo==methodNo && methodNo>=0)
					{
						dlgmethod.Copy(method);
						break;
					}
				}
			}

			// The dialog works on a copy, so a Cancel leaves the stored method unchanged.
			PartsSubSetPipeJoiningMethod editedMethod=editMethod.Copy();

			dlg.method=editedMethod;
			editedMethod.MethodNo=-1;

			dlg.SetAddMode();

			if(Application.ModalDialog.Show(dlg)==DialogResult.OK)
			{
				this.SetMethod(no,dlg.method);
			}

		}


		/// <summary>
		/// Starts a new method with MethodNo -1, borrowing PipeMaterial from the first existing
		/// method when there is one; on OK it is appended at the end of the model and the list.
		/// </summary>
		protected void AddMethod()
		{
			PartsSubsetJoiningMethodDialog dlg=new PartsSubsetJoiningMethodDialog(this.partsSheets);
			dlg.Pipe=this.Pipe;
			dlg.EditedNo=-1;

			PartsSubSetPipeJoiningMethod newMethod=new PartsSubSetPipeJoiningMethod();
			newMethod.Method="ユーザーカスタマイズ";
			newMethod.MethodNo=-1;
			if(this.Pipe!=null && this.Pipe.JoiningMethods!=null && this.Pipe.JoiningMethods.Count>0)
			{
				newMethod.PipeMaterial=this.Pipe.JoiningMethods[0].PipeMaterial;
			}
			dlg.Methods.Add(newMethod);

			dlg.method=newMethod.Copy();

			if(Application.ModalDialog.Show(dlg)==DialogResult.OK)
			{
				this.SetMethod(-1,dlg.method);
			}
		
		}


		protected void DeleteMethod()
		{
			if(this.Pipe!=null && linkedListViewJointingMethod.SelectedItems!=null && linkedListViewJointingMethod.SelectedItems.Count>0)
			{
				// View indexes are collected during the loop so that all selected rows are removed
				// in a single DeleteListViewItem call once the model entries are gone.
				int[] SelectedIndexes=new int[linkedListViewJointingMethod.SelectedItems.Count];
				for(int i=0;i<linkedListViewJointingMethod.SelectedItems.Count;i++)
				{
					PartsSubSetPipeJoiningMethod method=linkedListViewJointingMethod.SelectedItems[i].Tag as PartsSubSetPipeJoiningMethod;
					if(method!=null)
					{
						Pipe.JoiningMethods.Remove(method);
					}
					else
					{
						// A row without a Tag is matched by position. Each earlier pass has removed one
						// method, so the model index is the row index less the rows already handled.
						Pipe.JoiningMethods.RemoveAt(linkedListViewJointingMethod.SelectedItems[i].Index-i);
					}
					SelectedIndexes[i]=linkedListViewJointingMethod.SelectedItems[i].Index;
				}
				linkedListViewJointingMethod.DeleteListViewItem(SelectedIndexes);
			}
		}


		/// <summary>
		/// Stores method at position no. A negative no appends it. Otherwise it is inserted at no,
		/// and with isNoCopy the old entry, now pushed to no+1, is removed and the row is edited in
		/// place. For example, [A,B,C] with no=1 and B' gives [A,B',B,C], then [A,B',C]. Without
		/// isNoCopy a new row is inserted at no and selected.
		/// </summary>
		protected void SetMethod(int no,PartsSubSetPipeJoiningMethod method,bool isNoCopy)
		{
			// Every method stored through this path has its MethodNo set to -1, so it never
			// matches a dialog method in the MethodNo pairing loops.
			method.MethodNo=-1;
			if(no<0)
			{
				this.Pipe.JoiningMethods.Add(method);
				linkedListViewJointingMethod.AddListViewItem(linkedListViewJointingMethod.Items.Count,new ListViewItem[1]{this.PartsSubsetPipeJoinningMethodToListViewItem(linkedListViewJointingMethod.Items.Count,method)});
			}
			else
			{
				this.Pipe.JoiningMethods.Insert(no,method);
				if(isNoCopy)
				{
					this.Pipe.JoiningMethods.RemoveAt(no+1);
					ListViewItem item=this.PartsSubsetPipeJoinningMethodToListViewItem(no,method);
					linkedListViewJointingMethod.EditListViewItem(no,item);
				}
				else
				{
					linkedListViewJointingMethod.AddListViewItem(no,new ListViewItem[1]{this.PartsSubsetPipeJoinningMethodToListViewItem(no,method)});
					linkedListViewJointingMethod.SelectedIndices.Clear();
					linkedListViewJointingMethod.SelectedIndices.Add(no);
				}
			}

		}


		/// <summary>
		/// The two-argument form always replaces the entry in place; EditMethod and AddMethod use
		/// it.
		/// </summary>
		protected void SetMethod(int no,PartsSubSetPipeJoiningMethod method)
		{
			SetMethod(no,method,true);
		}


		/// <summary>
		/// Returns "" when there are no sheets and null when the folder is not found. Otherwise it
		/// returns the folder's first property, and in debug mode adds the second property in
		/// brackets.
		/// </summary>
		protected string GetDisplayName(string folderFullPath)
		{
			if(this.partsSheets==null) return "";

			PartsFolder folder=this.partsSheets.GetPartsFolder(folderFullPath);
			if(folder!=null)
			{
				if(Application.Debug)
				{
					return folder.GetPropertyValue("名称","")+"  ["+folder.GetPropertyValue("通称","")+"]";
				}
				else
				{
					return folder.GetPropertyValue("名称","");
				}
			}
			return null;
		}


		/// <summary>
		/// Builds one three-column row: the method name as a link carrying rowNo, the joint display
		/// names, and the size limit. If Method is null or empty, the item is returned with no
		/// text, tag or sub-items.
		/// </summary>
		protected ListViewItem PartsSubsetPipeJoinningMethodToListViewItem(int rowNo,PartsSubSetPipeJoiningMethod method)
		{
			ListViewItem item=new ListViewItem();
			string unit=this.Pipe.GetSizeUnit();

			if(method.Method!=null && method.Method!="")
			{
				item.Text="<link arg=\""+rowNo+"\">"+method.Method+"</link>";
				item.ImageKey="Construction";
				item.Tag=method;

				if(method.Joints!=null && method.Joints.Length>0)
				{
					bool first=true;
					string tmp="";
					for(int i=0;i<method.Joints.Length;i++)
					{
						// Null or empty joint paths are skipped, and the rest are joined with "、".
						// A null display name adds nothing to the joined text.
						if(method.Joints[i]!=null && method.Joints[i]!="")
						{
							if(first)
							{
								tmp=GetDisplayName(method.Joints[i]);
								first=false;
							}
							else
							{
								tmp+="、"+GetDisplayName(method.Joints[i]);
							}
						}
					}
					item.SubItems.Add(tmp);
				}
				else
				{
					item.SubItems.Add("");
				}

				// The limit column is filled only when a limit is set, and it is formatted in the
				// pipe's size unit.
				if(!method.IsLimitNone())
				{
					item.SubItems.Add("サイズ<link arg=\""+rowNo+"\">"+method.GetLimitText(unit)+"</link>");
				}
				else
				{
					item.SubItems.Add("");
				}
			}
			return item;
		}


		private void PartsSubsetPipeDialog_Load(object sender, System.EventArgs e)
		{
			UpdateListView();
			// A null SubSetName leaves only the fixed prefix in the label.
			labelSubSet.Text="サブセット名："+SubSetName;
			if(Pipe!=null)
			{
				labelPipe.Text=Pipe.Name;
			}

		}


		/// <summary>
		/// リンク情報が入ったセルを選択したときに発生するイベントのハンドラ
		/// </summary>
		private void linkedListViewJointingMethod_LinkClick(ValleLia.Forms.Controls.LinkedListView.LinkClickEventArg e)
		{
			// The clicked row's index becomes the position that SetMethod replaces on OK.
			EditMethod(e.Item.Index);

		}


		/// <summary>
		/// [Delete]キー押下時のイベントハンドラです。
		/// </summary>
		private void linkedListViewJointingMethod_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			if(e.KeyCode==Keys.Delete)
			{
				DeleteMethod();
			}
		}


		/// <summary>
		/// 「削除」ボタン押下時のイベントハンドラです。
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			DeleteMethod();
		}


		/// <summary>
		/// 選択行変更時のイベントハンドラです。
		/// </summary>
		private void linkedListViewJointingMethod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection selectedIndices=this.linkedListViewJointingMethod.SelectedIndices;
			if(selectedIndices!=null && selectedIndices.Count>0)
			{
				if(selectedIndices.Count>0)
				{
					this.buttonCopy.Enabled=true;
					this.buttonDelete.Enabled=true;
					this.buttonEdit.Enabled=true;
					// Move-up stays enabled unless the last selected index is 0, and move-down
					// stays enabled unless the first selected index is the last row. For example,
					// with 5 rows, selecting only row 4 disables move-down.
					this.buttonUp.Enabled = selectedIndices[selectedIndices.Count - 1] != 0;
					this.buttonDown.Enabled = selectedIndices[0] != (linkedListViewJointingMethod.Items.Count - 1);
				}
			}
			else
			{
				this.buttonCopy.Enabled=false;
				this.buttonDelete.Enabled=false;
				this.buttonEdit.Enabled=false;
				this.buttonUp.Enabled=false;
				this.buttonDown.Enabled=false;
			}
		}


		/// <summary>
		/// 「修正」ボタン押下時のイベントハンドラです。
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e)
		{
			if(this.Pipe!=null && linkedListViewJointingMethod.SelectedItems!=null && linkedListViewJointingMethod.SelectedItems.Count>0)
			{
				this.EditMethod(linkedListViewJointingMethod.SelectedIndices[0]);
			}
		}


		/// <summary>
		/// 「追加」ボタン押下時のイベントハンドラです。
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			this.AddMethod();
		}


		/// <summary>
		/// Mirrors a row move in the view onto Pipe.JoiningMethods.
		/// </summary>
		private void linkedListViewJointingMethod_RowsMoveInserted(object sender, ValleLia.Forms.Controls.ListViewRowsMoveInsertEventArgs e)
		{
			int targetRowIndex=e.TargetRowIndex;

			// Moved methods are captured by object before any removal, because each removal shifts
			// the indexes that follow.
			PartsSubSetPipeJoiningMethod[] methods=new PartsSubSetPipeJoiningMethod[e.RowIndexes.Length];
			for(int i=0;i<e.RowIndexes.Length;i++)
			{
				int rowIndex=e.RowIndexes[i];
				PartsSubSetPipeJoiningMethod method=this.Pipe.JoiningMethods[rowIndex];
				methods[i]=method;
			}

			for(int i=0;i<Pipe.JoiningMethods.Count;i++)
			{
				for(int j=0;j<methods.Length;j++)
				{
					if(methods[j]==Pipe.JoiningMethods[i])
					{
						Pipe.JoiningMethods.RemoveAt(i);
						// Each removal ahead of the target moves the target up by one. For
						// example, [A,B,C,D,E] with rows {0,1} moved to 4: the target drops to 2,
						// and the inserts give [C,D,A,B,E].
						if(i<targetRowIndex) targetRowIndex--;
						// Stepping back re-examines the index that the next entry has just shifted
						// into.
						i--;
						break;
					}
				}
			}

			for(int j=0;j<methods.Length;j++)
			{
				PartsSubSetPipeJoiningMethod method=methods[j];
				this.Pipe.JoiningMethods.Insert(j+targetRowIndex,method);
			}
		}


		/// <summary>
		/// 方法(「結合要素」分)コピーボタン押下時のイベントハンドラです。
		/// </summary>
		private void ButtonCopy_Click(object sender, System.EventArgs e)
		{
			if(this.Pipe!=null && linkedListViewJointingMethod.SelectedItems!=null && linkedListViewJointingMethod.SelectedItems.Count>0)
			{
				PartsSubsetJoiningMethodDialog dlg=new PartsSubsetJoiningMethodDialog(this.partsSheets);
				dlg.Pipe=this.Pipe;
				dlg.EditedNo=-1;

				PartsSubSetPipeJoiningMethod copyMethod=new PartsSubSetPipeJoiningMethod();
				copyMethod=this.linkedListViewJointingMethod.SelectedItems[0].Tag as PartsSubSetPipeJoiningMethod;

				if(copyMethod==null) return;

				foreach(PartsSubSetPipeJoiningMethod method in Pipe.JoiningMethods)
				{
					foreach(PartsSubSetPipeJoiningMethod dlgmethod in dlg.Methods)
					{
						int methodNo=method.MethodNo;
						if(dlgmethod.MethodNo==methodNo && methodNo>=0)
						{
							dlgmethod.Copy(method);
							break;
						}
					}
				}

				PartsSubSetPipeJoiningMethod copiedMethod=copyMethod.Copy();

				dlg.method=copiedMethod;
				copiedMethod.MethodNo=-1;

				dlg.SetAddMode();

				// Finds an unused "(n)" suffix. Each pass over i rescans all methods and moves the
				// name to (i) when the current name is taken. For example, if X(2) and X(3) exist,
				// the result is X(4).
				string name=copyMethod.Method+"(2)";
				for(int i=3;i<=1000;i++)
				{
					foreach(PartsSubSetPipeJoiningMethod method in Pipe.JoiningMethods)
					{
						if(method.Method==name)
						{
							name=copyMethod.Method+"("+i+")";
							break;
						}
					}
				}
				dlg.CopyMethodName=name;

				if(Application.ModalDialog.Show(dlg)==DialogResult.OK)
				{
					// On OK the copy is inserted just below the first selected row and becomes the
					// selected row.
					this.SetMethod(this.linkedListViewJointingMethod.SelectedIndices[0]+1,dlg.method,false);
				}
			}
		}
	}
}
