/*
 * A GroupBox that tracks the RadioButtons placed in it. Adding or removing a child hooks or
 * unhooks its CheckedChanged, and each button that becomes checked fires the box's
 * SelectedChanged. SelectedRadioButton and SelectedIndex read and set the checked button, with
 * indexes counted from the end of the Controls collection. HideBorder suppresses the GroupBox
 * frame and caption so that only the children are drawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ラジオグループボックスです。<br/>
	/// グループボックスに含めたラジオグループボックスで<br/>
	/// ラジオボタンの状態を取得できます。<br/>
	/// グループボックスを非表示にすることができ（HideBorder）<br/>
	/// ラジオボタンのみを配置することができます。<br/>
	/// </summary>
	[Designer( typeof(RadioGroupBoxDesigner))]
	public class RadioGroupBox : GroupBox
	{
		#region 変数定義
		/// <summary>
		/// SelectedChagedイベントハンドラ
		/// </summary>
		private readonly ArrayList	SelectedChanged_EventHandler;
		
		/// <summary>
		/// 枠を隠す？
		/// </summary>
		private bool	hideBorder;
		#endregion

		#region 初期化関数
		/// <summary>
		/// 初期化。
		/// </summary>
		public RadioGroupBox()
		{
			// Backing list for the SelectedChanged event. It must exist before any handler is
			// added through the custom add accessor.
			this.SelectedChanged_EventHandler  = new ArrayList();
			
			this.Name = "RadioGroupBox";
			this.Size = new Size(150,78);
			// Hooking ControlAdded and ControlRemoved here means every RadioButton added later,
			// including by designer code, is watched.
			this.ControlRemoved += new ControlEventHandler(Control_Removed);
			this.ControlAdded   += new ControlEventHandler(Control_Added);
		}
		#endregion

		#region 基本プロパティ
		/// <summary>
		/// 選択されているラジオボタンを取得／設定
		/// </summary>
		/// <remarks>
		/// すべてのラジオボタンが未選択の場合はnullが返ります
		/// </remarks>
		public RadioButton	SelectedRadioButton
		{
			get
			{
				if(this.Controls != null && this.Controls.Count > 0)
				{
					// Returns the first checked RadioButton in Controls order; children that are
					// not radios are skipped.
					foreach (Control child in this.Controls)
					{
						RadioButton radio = child as RadioButton;
						
						if(radio != null && radio.Checked)
						{
							return radio;
						}
					}
					
					return null;
				}
				else
				{
					return null;
				}
			}
			set
			{
				// A null value is ignored, so this setter cannot clear the selection; an
				// out-of-range SelectedIndex does that instead.
				if(value != null)
				{
					value.Checked = true;
				}
			}
		}

		/// <summary>
		/// 選択されているラジオボタンのインデックスを設定します。
		/// </summary>
		[Description("選択されているラジオボタンの番号を設定します")]
		[DefaultValue(-1)]
		[Category("RadioGroupBox")]
		[Browsable(true)]
		public int SelectedIndex
		{
			get
			{
				RadioButton radio = this.SelectedRadioButton;
				
				return GetRadioButtonIndex(radio);
			}
			set
			{
				if(	this.Controls != null &&
					this.Controls.Count > 0)
				{
					// The range counts all child controls, not just radios, and the index is
					// reversed: with 3 children, index 0 selects Controls[2]. If that child is not
					// a RadioButton, nothing changes.
					if(value >= 0 && value < this.Controls.Count)
					{
						value = this.Controls.Count - value - 1;
						
						RadioButton	radio = this.Controls[value] as RadioButton;
						
						if(radio != null)
						{
							radio.Checked = true;
						}	
					}
					else
					{
						// Any out-of-range value, such as -1, unchecks every RadioButton.
						foreach (Control child in this.Controls)
						{
							RadioButton radio = child as RadioButton;
							
							if(radio != null)
							{
								radio.Checked = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// グループボックスを非表示にします。
		/// </summary>
		[Description("枠やタイトルを表示しないようにします")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("RadioGroupBox")]
		public bool HideBorder
		{
			get
			{
				return hideBorder;
			}
			set
			{
				hideBorder = value;
				
				this.Invalidate();
			}
		}
		#endregion

		#region プライベート関数
		/// <summary>
		/// ラジオボタンのCheckedChangedイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベントの発生元オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void RadioButton_CheckedChanged(object sender,EventArgs e)
		{
			RadioButton radio = sender as RadioButton;
			
			// Only the newly checked button raises the event. The one being unchecked is ignored,
			// so switching from A to B fires once.
			if(radio != null && radio.Checked)
			{
				// Iterates over a copy so a handler may add or remove SelectedChanged handlers
				// while it is being called.
				foreach(EventHandler  elem in SelectedChanged_EventHandler.ToArray())
				{
					EventArgs evt = new EventArgs();
					elem(this,evt);
				}
			}
		}

		/// <summary>
		/// グループボックスにコントロールが追加された場合のイベントハンドラ。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Added(object sender,ControlEventArgs e)
		{
			RadioButton radio = e.Control as RadioButton;
			
			if(radio != null)
			{
				radio.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);	
			}
		}
		
		/// <summary>
		/// グループボックスからコントロールが削除された場合のイベントハンドラ。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Control_Removed(object sender,ControlEventArgs e)
		{
			RadioButton radio = e.Control as RadioButton;
			
			if(radio != null)
			{
				radio.CheckedChanged -= new EventHandler(this.RadioButton_CheckedChanged);	
			}
		}

		/// <summary>
		/// 枠を表示しないように。（継承メソッド）
		/// </summary>
		/// <param name="e">描画オブジェクト</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// With HideBorder set, the base painting is skipped entirely, so no frame or caption
			// text appears; child controls still paint themselves.
			if(!hideBorder)
			{
				base.OnPaint(e);
			}
		}
		#endregion
		
		#region パブリック関数
		/// <summary>
		/// 指定したラジオボタンのインデックスを返します。
		/// </summary>
		/// <param name="radio">ラジオボタン</param>
		/// <returns>-1 指定したラジオボタンが見つからない場合<br/>
		/// 0 以上 指定したラジオボタンのインデックス
		/// </returns>
		public int GetRadioButtonIndex(RadioButton radio)
		{
			if(radio != null)
			{
				int index = this.Controls.IndexOf(radio);
				
				if(index >= 0)
				{
					// Same reversal as the SelectedIndex setter: IndexOf returning 0 with 3
					// children gives 2. A button that is not in this box stays -1.
					index = this.Controls.Count - index - 1;
				}
				
				return index;
			}
			else
			{
				return -1;
			}
		}
		#endregion

		#region ユーザー操作イベント
		/// <summary>
		/// ラジオボタンのチェック状態が変わったときに発生するイベントです。
		/// </summary>
		[Description("ラジオボタンのチェック状態が変わったときに発生するイベントです。")]
		[Category("プロパティ変更")]
		[Browsable(true)]
		public event EventHandler SelectedChanged
		{
			add
			{
				// Handlers are kept in the list and are called only from
				// RadioButton_CheckedChanged.
				SelectedChanged_EventHandler.Add(value);
			}
			remove
			{
				SelectedChanged_EventHandler.Remove(value);
			}
		}
		#endregion
	}
}
