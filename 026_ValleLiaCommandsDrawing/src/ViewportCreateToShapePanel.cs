/*
 * Settings panel for the convert-to-shape command. It exposes the view name, scale denominator,
 * colour-by-layer and frame options, plus a read-only view direction name. The constructor
 * collects every viewport from the layouts in layout order. Those viewports fill the name
 * drop-down, after a placeholder entry, and supply the names used to pick a unique default view
 * name. The scale, colour and frame options are loaded and saved through application parameters by
 * AcquireParameters and UpdateParameters.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
	public class ViewportCreateToShapePanel : UserControl, ICommandChildPanel
	{
		private Label label1;
		private CheckBox checkBoxColorByLayer;
		private CheckBox checkBoxFrame;
		private ValueBox comboBoxScale;
		private ValueBox textBoxDirection;
		private ValueBox textBoxName;

		private System.ComponentModel.Container components = null;

		private List<Viewport> viewportList;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportCreateToShapePanel(Command command, Viewport viewportBar)
		{
			// If any step below throws, the finally block disposes the control, so a half-built
			// panel is not left holding resources.
			bool initialized = false;
			try{

			InitializeComponent();
			// ローカル言語フォントを有効化
			Application.DpiHelper.SetupDefaultFont(this);


			this.Text = "設定";
			this.viewportList = new List<Viewport>();
			// Layout IDs that resolve to null are skipped.
			foreach(uint id in command.LayoutOrder){
				Layout layout = command.Layouts[id];
				if(layout != null){
					this.viewportList.AddRange(layout.ViewportList.List);
				}
			}

			textBoxName.Items.Clear();

			string str = "(レイアウト名と同じ)";
			textBoxName.Items.Add(str);
			// Each viewport name is added only once. ContainsValue also blocks a viewport name
			// that equals the placeholder text.
			foreach(Viewport viewport in this.viewportList){
				if(!textBoxName.ContainsValue(viewport.Name)){
					str = viewport.Name;
					textBoxName.Items.Add(str);
				}
			}

			this.InitializeDirectionName(viewportBar);

			string scaleName = "ScaleDenominator";
			ValueList vl = Application.ValueLists[scaleName];
			if(vl != null){
				// When the "ScaleDenominator" value list is absent, the scale drop-down stays
				// empty.
				comboBoxScale.Items.AddRange(vl.GetValueArray());
			}
			this.SetViewName();

			initialized = true;
			}finally{
				if(!initialized){
					base.Dispose(true);
				}
			}
		}


		#region 破棄
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing )
		{
			if(disposing){
				// When disposing, the designer components are released first, and the finally
				// block still disposes the base even if that throws.
				try{
					if(components != null){
						components.Dispose();
					}
				}finally{
					base.Dispose(disposing);
				}
			}else{
				base.Dispose(disposing);
			}
		}
		#endregion

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportCreateToShapePanel));
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxColorByLayer = new System.Windows.Forms.CheckBox();
			this.checkBoxFrame = new System.Windows.Forms.CheckBox();
			this.comboBoxScale = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxDirection = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxName = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = Color.Black;
			this.label1.Name = "label1";
			// 
			// checkBoxColorByLayer
			// 
			resources.ApplyResources(this.checkBoxColorByLayer, "checkBoxColorByLayer");
			this.checkBoxColorByLayer.Name = "checkBoxColorByLayer";
			this.checkBoxColorByLayer.UseVisualStyleBackColor = true;
			// 
			// checkBoxFrame
			// 
			resources.ApplyResources(this.checkBoxFrame, "checkBoxFrame");
			this.checkBoxFrame.Name = "checkBoxFrame";
			this.checkBoxFrame.UseVisualStyleBackColor = true;
			// 
			// comboBoxScale
			// 
			resources.ApplyResources(this.comboBoxScale, "comboBoxScale");
			this.comboBoxScale.Name = "comboBoxScale";
			this.comboBoxScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxDirection
			// 
			resources.ApplyResources(this.textBoxDirection, "textBoxDirection");
			this.textBoxDirection.Name = "textBoxDirection";
			this.textBoxDirection.ReadOnly = true;
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.EmptyValueDispleyGrayText = true;
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.textBoxName.SelectedIndexChanged += new System.EventHandler(this.TextBoxName_SelectedIndexChanged);
			// 
			// ViewportCreateToShapePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.textBoxDirection);
			this.Controls.Add(this.comboBoxScale);
			this.Controls.Add(this.checkBoxFrame);
			this.Controls.Add(this.checkBoxColorByLayer);
			this.Controls.Add(this.label1);
			this.Name = "ViewportCreateToShapePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// 視点方向の名前
		/// </summary>
		public string DirectionName{
			get{
				return this.textBoxDirection.Value;
			}
			set{
				this.textBoxDirection.Value = value;
			}
		}

		/// <summary>
		/// ビュー名
		/// </summary>
		public string ViewName{
			get{
				return this.textBoxName.Value;
			}
			set{
				this.textBoxName.Value = value;
			}
		}

		/// <summary>
		/// 縮尺
		/// </summary>
		public double Scale{
			get{
				return this.comboBoxScale.ValueDouble;
			}
			set{
				this.comboBoxScale.ValueDouble = value;
			}
		}

		/// <summary>
		/// レイヤ色で固定
		/// </summary>
		public bool ColorByLayer{
			get{
				return this.checkBoxColorByLayer.Checked;
			}
			set{
				this.checkBoxColorByLayer.Checked = value;
			}
		}

		/// <summary>
		/// 枠線出力
		/// </summary>
		public bool Frame{
			get{
				return this.checkBoxFrame.Checked;
			}
			set{
				this.checkBoxFrame.Checked = value;
			}
		}

		#region ICommandChildPanel members
		/// <summary>
		/// パラメータを取込
		/// </summary>
		public virtual void AcquireParameters()
		{
			string scaleParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.Scale";
			// The scale defaults to 50 and both check boxes default to false when no stored
			// parameter exists.
			this.Scale = Application.Parameters.GetDouble(scaleParameterName, 50);

			string colorByLayerParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.ColorByLayer";
			this.ColorByLayer = Application.Parameters.GetBoolean(colorByLayerParameterName, false);

			string frameParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.Frame";
			this.Frame = Application.Parameters.GetBoolean(frameParameterName, false);
		}

		/// <summary>
		/// パラメータを更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			string scaleParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.Scale";
			Application.Parameters.set_Double(scaleParameterName, this.Scale);

			string colorByLayerParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.ColorByLayer";
			Application.Parameters.set_Boolean(colorByLayerParameterName, this.ColorByLayer);

			string frameParameterName = "Cmd.Drawing.ViewportCreateToShapePanel.Frame";
			Application.Parameters.set_Boolean(frameParameterName, this.Frame);
		}
		#endregion
		#region private

		private bool InitializeDirectionName(Viewport viewportBar)
		{
			double[] vCheck;
			ValueList vList = Application.ValueLists["View"];
			foreach(ValueListItem item in vList){
				// Each list value is parsed into doubles. Entries with fewer than two numbers are
				// ignored.
				vCheck = StringConvert.ToDoubleArray(item.Value);
				if(vCheck.Length >= 2){
					// Direction and elevation must match the first two numbers exactly, because ==
					// is used on doubles. The first matching entry wins.
					if(vCheck[0] == viewportBar.View.Direction){
						if(vCheck[1] == viewportBar.View.Elevation){
							this.DirectionName = item.Name;
							return true;
						}
					}
				}
			}
			// When no entry matches, the direction name is set to "カスタム" and the method returns
			// false.
			this.DirectionName = "カスタム";
			return false;
		}

		private void SetViewName()
		{
			List<string> names = new List<string>();
			foreach(Viewport viewport in this.viewportList){
				names.Add(viewport.Name);
			}
			// GetUniqueName receives every viewport name collected in the constructor, so the
			// default view name avoids all of them.
			this.ViewName = StringConvert.GetUniqueName("部分図", names);
		}
		#endregion

		private void TextBoxName_SelectedIndexChanged(object sender, EventArgs e)
		{
			string str = "(レイアウト名と同じ)";
			// Choosing the placeholder entry clears the text box and moves focus back to the
			// active drawing panel.
			if(this.textBoxName.Value == str){
				this.textBoxName.Value = "";
				Application.MainForm.FocusToActiveDrawingPanel(false);
			}

		}
	}
}
