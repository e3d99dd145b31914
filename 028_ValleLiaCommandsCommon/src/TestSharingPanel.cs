/*
 * A Windows Forms test panel that drives Application.SharingSettings by hand. Three radio buttons
 * pick document, library or parts as the target. Each start/end button pair calls the matching
 * lock/unlock, read start/end or write start/end method, and the start buttons show the boolean
 * result in their group's label. The panel keeps no sharing state of its own: every handler reads
 * the radio buttons at click time, so the target can change between a start call and its end call.
 * The two multi-test buttons start a worker thread that repeats read or write cycles on a chosen
 * file until the UI thread sets a shared wait handle. That happens once the user closes the
 * information box, after which SleepNum and Debug_ShowMsg are set back to 1 and true.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	/// <summary>
	///TestSharingPanel
	/// </summary>
	public class TestSharingPanel : UserControl, ICommandChildPanel
	{
		#region 宣言

		// デザイナ使用変数
		private IContainer components;
		/// <summary> ロックテスト </summary>
		private GroupBox groupBox1;
		/// <summary> リード要否テスト </summary>
		private GroupBox groupBox2;
		/// <summary> リードテスト </summary>
		private GroupBox groupBox3;
		/// <summary> 書き込みテスト </summary>
		private GroupBox groupBox4;
		/// <summary> ラベルロック </summary>
		private Label labelLock;
		/// <summary> ボタンロックE </summary>
		private Button buttonLockE;
		/// <summary> ボタンロックS </summary>
		private Button buttonLockS;
		/// <summary> ラベルリードテスト </summary>
		private Label labelIsNeed;
		/// <summary> ボタンリードテストS </summary>
		private Button buttonIsNeedS;
		/// <summary> ラベルリード </summary>
		private Label labelRead;
		/// <summary> ボタンリードS </summary>
		private Button buttonReadS;
		/// <summary> ボタンリードE </summary>
		private Button buttonReadE;
		/// <summary> ラベル書き込み </summary>
		private Label labelWrite;
		/// <summary> ボタン書き込みS </summary>
		private Button buttonWriteS;
		/// <summary> ボタン書き込みE </summary>
		private Button buttonWriteE;
		/// <summary> 文書ラジオボタン </summary>
		private RadioButton radioButtonTypeDocument;
		/// <summary> ライブラリラジオボタン </summary>
		private RadioButton radioButtonTypeLibrary;
		/// <summary> 部材ラジオボタン </summary>
		private RadioButton radioButtonTypeParts;
		/// <summary> デバッグボタン </summary>
		private Button buttonDebug;
		/// <summary> マルチリードボタン </summary>
		private Button multiReadTest;
		/// <summary> マルチライトボタン </summary>
		private Button multiWriteTest;
		#endregion
		#region プロパティ
		#endregion
		#region　構築/消滅

		#region TestSharingPanel() : 構築
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TestSharingPanel()
		{
			// デザイナ構築
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
			Text = "共有設定";
		}
		#endregion
		#region Dispose(disposing) : 破棄
		/// <summary>
		/// 破棄
		/// </summary>
		/// <param name="disposing">マネージリソースを解放する場合は true</param>
		protected override void Dispose(bool disposing)
		{
			// 使用リソースの解放
			if (disposing)
			{
				// The try/finally makes sure the base control is still disposed if releasing the
				// designer container throws.
				try
				{
					this.Destruction();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path only the base class is called, and the managed designer
				// container is not touched.
				base.Dispose(false);
			}
		}
		#endregion	

		#region Destruction() : 消滅
		/// <summary>
		/// 消滅
		/// </summary>
		private void Destruction()
		{
			// デザイナ使用リソース。
			if (components != null)
			{
				components.Dispose();
			}
		}
		#endregion
		#endregion

		#region InitializeComponent() : 初期化
		/// <summary>
		/// このメソッドはデザイナのサポートで必要です。
		/// </summary>
		/// このメソッドの内容をコード エディタで変更しないでください。
		private void InitializeComponent()
		{
			// 定義
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TestSharingPanel));
			groupBox1 = new GroupBox();
			labelLock = new Label();
			buttonLockE = new Button();
			buttonLockS = new Button();
			groupBox2 = new GroupBox();
			labelIsNeed = new Label();
			buttonIsNeedS = new Button();
			groupBox3 = new GroupBox();
			multiReadTest = new Button();
			labelRead = new Label();
			buttonReadS = new Button();
			buttonReadE = new Button();
			groupBox4 = new GroupBox();
			multiWriteTest = new Button();
			labelWrite = new Label();
			buttonWriteS = new Button();
			buttonWriteE = new Button();
			radioButtonTypeDocument = new RadioButton();
			radioButtonTypeLibrary = new RadioButton();
			radioButtonTypeParts = new RadioButton();
			buttonDebug = new Button();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox4.SuspendLayout();
			SuspendLayout();

			// Control : groupBox1 - lockTest
			resources.ApplyResources(groupBox1, "groupBox1");

			groupBox1.Controls.Add(labelLock);
			groupBox1.Controls.Add(buttonLockE);
			groupBox1.Controls.Add(buttonLockS);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;


			// Control : Label - labelLock
			resources.ApplyResources(labelLock, "labelLock");
			labelLock.Name = "labelLock";

			// Control : Button - buttonLockE
			resources.ApplyResources(buttonLockE, "buttonLockE");
			buttonLockE.Name = "buttonLockE";
			buttonLockE.UseVisualStyleBackColor = true;
			buttonLockE.Click += new EventHandler(this.buttonLockE_Click);

			// Control : Button - buttonLockS
			resources.ApplyResources(buttonLockS, "buttonLockS");
			buttonLockS.Name = "buttonLockS";
			buttonLockS.UseVisualStyleBackColor = true;
			buttonLockS.Click += new EventHandler(this.buttonLockS_Click);


			// Control : groupBox2 - isNeedTest
			resources.ApplyResources(groupBox2, "groupBox2");

			groupBox2.Controls.Add(labelIsNeed);
			groupBox2.Controls.Add(buttonIsNeedS);
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// Control : Label - labelIsNeed
			resources.ApplyResources(labelIsNeed, "labelIsNeed");
			labelIsNeed.Name = "labelIsNeed";

			// Control : Button - buttonIsNeedS
			resources.ApplyResources(buttonIsNeedS, "buttonIsNeedS");
			buttonIsNeedS.Name = "buttonIsNeedS";
			buttonIsNeedS.UseVisualStyleBackColor = true;
			buttonIsNeedS.Click += new EventHandler(this.buttonIsNeedS_Click);


			// Control : groupBox3 - readTest
			resources.ApplyResources(groupBox3, "groupBox3");

			groupBox3.Controls.Add(multiReadTest);
			groupBox3.Controls.Add(labelRead);
			groupBox3.Controls.Add(buttonReadS);
			groupBox3.Controls.Add(buttonReadE);
			groupBox3.Name = "groupBox3";
			groupBox3.TabStop = false;

			// Control : Button - multiReadTest
			resources.ApplyResources(multiReadTest, "multiReadTest");
			multiReadTest.Name = "multiReadTest";
			multiReadTest.UseVisualStyleBackColor = true;
			multiReadTest.Click += new EventHandler(this.multiReadTest_Click);

			// Control : Label - labelRead
			resources.ApplyResources(labelRead, "labelRead");
			labelRead.Name = "labelRead";

			// Control : Button - buttonReadS
			resources.ApplyResources(buttonReadS, "buttonReadS");
			buttonReadS.Name = "buttonReadS";
			buttonReadS.UseVisualStyleBackColor = true;
			buttonReadS.Click += new EventHandler(this.buttonReadS_Click);

			// Control : Button - buttonReadE
			resources.ApplyResources(buttonReadE, "buttonReadE");
			buttonReadE.Name = "buttonReadE";
			buttonReadE.UseVisualStyleBackColor = true;
			buttonReadE.Click += new EventHandler(this.buttonReadE_Click);


			// Control : groupBox4 - writeTest
			resources.ApplyResources(groupBox4, "groupBox4");

			groupBox4.Controls.Add(multiWriteTest);
			groupBox4.Controls.Add(labelWrite);
			groupBox4.Controls.Add(buttonWriteS);
			groupBox4.Controls.Add(buttonWriteE);
			groupBox4.Name = "groupBox4";
			groupBox4.TabStop = false;

			// Control : Button - multiWriteTest
			resources.ApplyResources(multiWriteTest, "multiWriteTest");
			multiWriteTest.Name = "multiWriteTest";
			multiWriteTest.UseVisualStyleBackColor = true;
			multiWriteTest.Click += new EventHandler(this.multiWriteTest_Click);

			// Control : Label - labelWrite
			resources.ApplyResources(labelWrite, "labelWrite");
			labelWrite.Name = "labelWrite";

			// Control : Button - buttonWriteS
			resources.ApplyResources(buttonWriteS, "buttonWriteS");
			buttonWriteS.Name = "buttonWriteS";
			buttonWriteS.UseVisualStyleBackColor = true;
			buttonWriteS.Click += new EventHandler(this.buttonWriteS_Click);

			// Control : Button - buttonWriteE
			resources.ApplyResources(buttonWriteE, "buttonWriteE");
			buttonWriteE.Name = "buttonWriteE";
			buttonWriteE.UseVisualStyleBackColor = true;
			buttonWriteE.Click += new EventHandler(this.buttonWriteE_Click);


			// Control : RadioButton - typeDocument
			resources.ApplyResources(radioButtonTypeDocument, "radioButtonTypeDocument");
			radioButtonTypeDocument.Checked = true;
			radioButtonTypeDocument.Name = "radioButtonTypeDocument";
			radioButtonTypeDocument.TabStop = true;
			radioButtonTypeDocument.UseVisualStyleBackColor = true;


			// Control : RadioButton - typeLibrary
			resources.ApplyResources(radioButtonTypeLibrary, "radioButtonTypeLibrary");
			radioButtonTypeLibrary.Name = "radioButtonTypeLibrary";
			radioButtonTypeLibrary.TabStop = true;
			radioButtonTypeLibrary.UseVisualStyleBackColor = true;


			// Control : RadioButton - radioButtonTypeParts
			resources.ApplyResources(radioButtonTypeParts, "radioButtonTypeParts");
			radioButtonTypeParts.Name = "radioButtonTypeParts";
			radioButtonTypeParts.TabStop = true;
			radioButtonTypeParts.UseVisualStyleBackColor = true;


			// Control : Button - buttonDebug
			resources.ApplyResources(buttonDebug, "buttonDebug");
			buttonDebug.Name = "buttonDebug";
			buttonDebug.UseVisualStyleBackColor = true;
			buttonDebug.Click += new EventHandler(this.buttonDebug_Click);


			// Control : TestSharingPanel
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;



			// 子Controlの組み込み

			Controls.Add(radioButtonTypeParts);
			Controls.Add(radioButtonTypeLibrary);
			Controls.Add(buttonDebug);
			Controls.Add(radioButtonTypeDocument);
			Controls.Add(groupBox4);
			Controls.Add(groupBox3);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);

			Name = "TestSharingPanel";
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			groupBox4.ResumeLayout(false);
			groupBox4.PerformLayout();
			ResumeLayout(false);
			PerformLayout();


		}
		#endregion

		#region メソッド
		#region AquireParameter() : パラメータの獲得
		/// <summary>
		/// パラメータの獲得
		/// </summary>
		public virtual void AcquireParameters()
		{
		}
		#endregion
		#region UpdateParameters() : パラメータの反映
		/// <summary>
		/// パラメータの反映
		/// </summary>
		public virtual void UpdateParameters()
		{
		}
		#endregion

		#region buttonLockS_Click() : ロック開始
		/// <summary>
		/// ロック開始
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonLockS_Click(object sender, EventArgs e)
		{
			// The three radio buttons share one parent, so at most one is checked and at most one
			// Lock call runs; the document button starts checked. If none is checked, lockInfo
			// stays null.
			SharingLockInfo lockInfo = null;


			// The label is cleared first, so a run that yields no lockInfo leaves it blank rather
			// than showing an earlier result.
			labelLock.Text = "";

			if (radioButtonTypeDocument.Checked)
			{
				lockInfo = Application.SharingSettings.LockDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				lockInfo = Application.SharingSettings.LockLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				lockInfo = Application.SharingSettings.LockParts();
			}

			if (lockInfo != null)
			{
				bool success;
				success = lockInfo.Success;
				// The label shows "True" or "False" from the lock's Success flag.
				labelLock.Text = success.ToString();
			}
		}
		#endregion
		#region buttonLockE_Click() : ロック終了
		/// <summary>
		/// ロック終了
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonLockE_Click(object sender, EventArgs e)
		{
			// Unlock results are not reported, so the label is only cleared.
			labelLock.Text = "";

			if (radioButtonTypeDocument.Checked)
			{
				Application.SharingSettings.UnlockDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				Application.SharingSettings.UnlockLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				Application.SharingSettings.UnlockParts();
			}
		}
		#endregion

		#region buttonIsNeedS_Click() : リードテスト
		/// <summary>
		/// リードテスト
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonIsNeedS_Click(object sender, EventArgs e)
		{
			// If no radio button is checked, no query runs and the label shows "False".
			bool result = false;
			if (radioButtonTypeDocument.Checked)
			{
				result = Application.SharingSettings.IsNeedReadDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				result = Application.SharingSettings.IsNeedReadLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				result = Application.SharingSettings.IsNeedReadParts();
			}
			bool value;
			value = result;
			labelIsNeed.Text = value.ToString();
		}
		#endregion

		#region buttonReadS_Click() : リード開始
		/// <summary>
		/// リード開始
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonReadS_Click(object sender, EventArgs e)
		{
			// Same pattern as the need-read test: the result of the chosen ReadStart call, or
			// false when no target is checked, ends up in labelRead.
			bool result = false;
			if (radioButtonTypeDocument.Checked)
			{
				result = Application.SharingSettings.ReadStartDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				result = Application.SharingSettings.ReadStartLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				result = Application.SharingSettings.ReadStartParts();
			}
			bool value;
			value = result;
			labelRead.Text = value.ToString();
		}
		#endregion
		#region buttonReadE_Click() : リード終了
		/// <summary>
		/// リード終了
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonReadE_Click(object sender, EventArgs e)
		{
			// ReadEnd calls return nothing here, so the only feedback is the cleared label.
			labelRead.Text = "";

			if (radioButtonTypeDocument.Checked)
			{
				Application.SharingSettings.ReadEndDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				Application.SharingSettings.ReadEndLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				Application.SharingSettings.ReadEndParts();
			}
		}
		#endregion
		#region buttonWriteS_Click() : 書き込み開始
		/// <summary>
		/// 書き込み開始
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonWriteS_Click(object sender, EventArgs e)
		{
			// Write start mirrors read start: one WriteStart call for the checked target, with its
			// boolean shown in labelWrite.
			bool result = false;
			if (radioButtonTypeDocument.Checked)
			{
				result = Application.SharingSettings.WriteStartDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				result = Application.SharingSettings.WriteStartLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				result = Application.SharingSettings.WriteStartParts();
			}
			bool value;
			value = result;
			labelWrite.Text = value.ToString();
		}
		#endregion
		#region buttonWriteE_Click() : 書き込み終了
		/// <summary>
		/// 書き込み終了
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonWriteE_Click(object sender, EventArgs e)
		{
			labelWrite.Text = "";

			if (radioButtonTypeDocument.Checked)
			{
				Application.SharingSettings.WriteEndDocument();
			}
			if (radioButtonTypeLibrary.Checked)
			{
				Application.SharingSettings.WriteEndLibrary();
			}
			if (radioButtonTypeParts.Checked)
			{
				Application.SharingSettings.WriteEndParts();
			}

		}
		#endregion
		#region buttonDebug_Click() : デバッグボタン
		/// <summary>
		/// デバッグボタン
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void buttonDebug_Click(object sender, EventArgs e)
		{
			// These are the settings the multi tests use during their runs. This button leaves
			// them in place and does not set them back.
			Application.SharingSettings.Debug_ShowMsg = false;
			Application.SharingSettings.SleepNum = 20;

		}
		#endregion
		#region multiReadTest_Click() : マルチリードボタン
		/// <summary>
		/// マルチリードボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void multiReadTest_Click(object sender, EventArgs e)
		{
			// Messages are turned off and SleepNum is raised to 20 for the duration of the run;
			// both are set back after the worker is told to stop.
			Application.SharingSettings.Debug_ShowMsg = false;
			Application.SharingSettings.SleepNum = 20;

			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = Application.SharingSettings.FullPathDocument;
			dialog.Filter = "All Files (*.*)|*.*";
			dialog.Multiselect = true;
			dialog.RestoreDirectory = true;

			if (ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				TagThreadParameter parameter = new TagThreadParameter();
				// Only FileName is passed on, which holds the first selected file even when
				// several are picked, so the loop reads that one file over and over.
				parameter.FileName = dialog.FileName;
				// The handle is created unsignalled and is manual-reset, so once Set it stays
				// signalled and the worker's next poll sees it.
				parameter.WaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

				Thread thread = new Thread(new ParameterizedThreadStart(this.ReadThreadMethod));
				// The thread is started but never joined.
				thread.Start(parameter);

				// The information box blocks the UI thread while the worker loops, and closing it
				// is what ends the test.
				ValleLia.Application.MessageBox.ShowInformation("現在ファイルに連続読み込みを行っています。");

				// Setting the handle only asks the worker to stop. The settings below are reset
				// without waiting for the worker's current cycle to finish.
				parameter.WaitHandle.Set();
				Application.SharingSettings.SleepNum = 1;
				Application.SharingSettings.Debug_ShowMsg = true;
			}
		}
		#endregion
		#region multiWriteTest_Click() : マルチライトボタン
		/// <summary>
		/// マルチライトボタン
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void multiWriteTest_Click(object sender, EventArgs e)
		{
			Application.SharingSettings.Debug_ShowMsg = false;
			Application.SharingSettings.SleepNum = 20;


			SaveFileDialog dialog = new SaveFileDialog();
			dialog.InitialDirectory = Application.SharingSettings.FullPathDocument;
			dialog.Filter = "All Files (*.*)|*.*";
			dialog.RestoreDirectory = true;

			if (ModalDialog.Show(dialog, this) == DialogResult.OK)
			{
				// The write test takes the document lock itself before starting. If that fails, it
				// returns at once, leaving SleepNum at 20 and Debug_ShowMsg false.
				if (Application.SharingSettings.LockDocument().Success == false)
				{
					return;
				}
				TagThreadParameter parameter = new TagThreadParameter();
				parameter.FileName = dialog.FileName;
				parameter.WaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);

				Thread thread = new Thread(new ParameterizedThreadStart(this.WriteThreadMethod));
				thread.Start(parameter);

				ValleLia.Application.MessageBox.ShowInformation("現在ファイルに連続書き込みを行っています。");

				parameter.WaitHandle.Set();
				// The lock is released right after the stop signal, without waiting for the worker
				// to leave its current write cycle.
				Application.SharingSettings.UnlockDocument();

				Application.SharingSettings.SleepNum = 1;
				Application.SharingSettings.Debug_ShowMsg = true;
			}
		}
		#endregion

		/// <summary>
		/// Carries the file name and the stop handle from the UI thread to one worker; each run
		/// creates its own instance.
		/// </summary>
		private class TagThreadParameter
		{
			public string FileName;
			public EventWaitHandle WaitHandle;
		}


		/// <summary>
		/// Repeats ReadStartDocument, Load, ReadEndDocument until the stop handle is set or a read
		/// start is refused.
		/// </summary>
		private void ReadThreadMethod(object data)
		{
			TagThreadParameter parameter = (TagThreadParameter)data;

			// Ten FrameOrder objects are used in turn, so consecutive loads go to different
			// instances; for example, count 12 uses slot 12 % 10 = 2.
			FrameOrder[] frameOrders = new FrameOrder[10];
			for (int i = 0; i < frameOrders.Length; ++i)
			{
				frameOrders[i] = new FrameOrder();
			}

			int count = 0;
			// WaitOne(0) polls without blocking and returns true only after the UI thread has
			// called Set.
			while (parameter.WaitHandle.WaitOne(0) == false)
			{
				if (Application.SharingSettings.ReadStartDocument() == false)
				{
					// When the start is refused, the loop exits without calling ReadEndDocument.
					break;
				}

				frameOrders[count % frameOrders.Length].Load(parameter.FileName);
				Application.SharingSettings.ReadEndDocument();
				++count;
			}
		}

		/// <summary>
		/// The write counterpart of ReadThreadMethod. It cycles WriteStartDocument, Save,
		/// WriteEndDocument over the same ten-slot rotation until stopped or refused.
		/// </summary>
		private void WriteThreadMethod(object data)
		{
			TagThreadParameter parameter = (TagThreadParameter)data;

			FrameOrder[] frameOrders = new FrameOrder[10];
			for (int i = 0; i < frameOrders.Length; ++i)
			{
				frameOrders[i] = new FrameOrder();
			}

			int count = 0;
			while (parameter.WaitHandle.WaitOne(0) == false)
			{
				if (Application.SharingSettings.WriteStartDocument() == false)
				{
					break;
				}

				frameOrders[count % frameOrders.Length].Save(parameter.FileName);
				Application.SharingSettings.WriteEndDocument();
				++count;
			}
		}

		#endregion
		#region プロパティ
		#endregion
	}
}
