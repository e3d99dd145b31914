/*
 * A WinForms panel that edits twelve view-scale slots (10, 20, 30, 50, 60, 100, 200, 300, 400,
 * 500, 600 and 601). Each slot pairs a size box with a ratio combo box, linked through the base
 * symbol size. Editing a size sets the ratio to size divided by base and records the size as a
 * manual size; editing a ratio sets the size to base times ratio and clears the manual size. The
 * skipEvent flag mutes both ValueChanged handlers while code writes the boxes, so each edit
 * updates its partner only once. Scale numbers reach controls through switch statements or names
 * like "size100ValueBox", and -1 stands for an empty box throughout.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValueType = ValleLia.Forms.Controls.ValueType;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts {
	/// <summary>選択時図面尺・指定時図面尺</summary>
	public class SymbolRatioByViewScaleSPanel : UserControl, IMoveFocusByEnterKey, ISymbolRatioByViewScalePanel {
		/// <summary>
		/// Each scale has two boxes: a plain DoubleLength size box and a ComboBox ratio box. The
		/// ratio box shows a percentage, while the Ratio properties use a fraction.
		/// </summary>
		private ValueBox size10ValueBox;
		private ValueBox ratio10ValueBox;
		private ValueBox ratio20ValueBox;
		private ValueBox size20ValueBox;
		private ValueBox ratio30ValueBox;
		private ValueBox size30ValueBox;
		private ValueBox ratio50ValueBox;
		private ValueBox size50ValueBox;
		private ValueBox ratio60ValueBox;
		private ValueBox size60ValueBox;
		private ValueBox ratio100ValueBox;
		private ValueBox size100ValueBox;
		private ValueBox ratio200ValueBox;
		private ValueBox size200ValueBox;
		private ValueBox ratio300ValueBox;
		private ValueBox size300ValueBox;
		private ValueBox ratio400ValueBox;
		private ValueBox size400ValueBox;
		private ValueBox ratio500ValueBox;
		private ValueBox size500ValueBox;
		private ValueBox ratio600ValueBox;
		private ValueBox size600ValueBox;
		private ValueBox ratio601ValueBox;
		private ValueBox size601ValueBox;
		private Label label1;
		private Label label2;
		/// <summary>
		/// Disposed by DisposeComponents when it is not null.
		/// </summary>
		private Container components;
		/// <summary>
		/// Set to true whenever code writes the boxes, so that the ValueChanged handlers return at
		/// once instead of rewriting the partner box and firing each other in turn.
		/// </summary>
		private bool skipEvent;
		/// <summary>
		/// Base size used for conversion between size and ratio. A negative value turns on mixed
		/// mode (IsMixedSize), in which conversions give -1 and partner boxes are cleared.
		/// </summary>
		private double symbolSize;
		/// <summary>
		/// Chooses the Enter-key focus order in MoveFocusByEnterKey: pair by pair when true, column
		/// by column when false.
		/// </summary>
		private bool isEnterFocusRight;
		/// <summary>
		/// The last size entered for each scale, or -1 when there is none. Size edits and
		/// SetCoincidenceSizes set these fields, and ratio edits reset them to -1. They are public
		/// fields that callers can read directly.
		/// </summary>
		public double ManualSize10;
		public double ManualSize20;
		public double ManualSize30;
		public double ManualSize50;
		public double ManualSize60;
		public double ManualSize100;
		public double ManualSize200;
		public double ManualSize300;
		public double ManualSize400;
		public double ManualSize500;
		public double ManualSize600;
		public double ManualSize601;

		/// <summary>
		/// isEnterFocusRight and symbolSize are only stored, so later conversions and the focus
		/// order depend on them.
		/// </summary>
		public SymbolRatioByViewScaleSPanel(bool isEnterFocusRight, double symbolSize) {
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				// -1 marks each scale as having no manual size yet.
				ManualSize10 = -1; ManualSize20 = -1; ManualSize30 = -1; ManualSize50 = -1; ManualSize60 = -1; ManualSize100 = -1; ManualSize200 = -1; ManualSize300 = -1; ManualSize400 = -1; ManualSize500 = -1; ManualSize600 = -1; ManualSize601 = -1;
				// If the application has a value list named "Percent", its entries become the
				// drop-down items of every ratio combo box. If the list is missing, the combo
				// boxes stay empty and the rest of construction still runs.
				string listName = "Percent";
				ValueList valueList = Application.ValueLists[listName];
				if(valueList != null) {
					string[] values = valueList.GetValueArray();
					// Only direct children are visited; the "ratio" name prefix picks out the
					// combo boxes and skips the size boxes.
					foreach(Control control in this.Controls) {
						ValueBox valueBox = control as ValueBox;
						if(valueBox != null) {
							string prefix = "ratio";
							if(valueBox.Name.StartsWith(prefix)) {
								valueBox.Items.AddRange(values);
							}
						}
					}
				}
				this.symbolSize = symbolSize;
				this.isEnterFocusRight = isEnterFocusRight;
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		private void DisposeComponents() {
			Container container = components;
			if(container != null) {
				container.Dispose();
			}
			// Keeps the instance reachable until this point; the same call closes most methods
			// that touch child controls.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With disposing true, the component container is released first, and base disposal still
		/// runs in the finally block if that throws. The finalizer path only calls the base.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Creates the 24 value boxes and two labels, takes layout and text from resources, and
		/// wires every size box to SizeValueBox_ValueChanged and every ratio box to
		/// RatioValueBox_ValueChanged. The Name strings set here are what GetControlScaleNum,
		/// SetFocusControlSize and MoveFocusByEnterKey_AddList parse and search for, so renaming a
		/// box breaks its scale mapping.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SymbolRatioByViewScaleSPanel));
			size10ValueBox = new ValueBox();
			ratio10ValueBox = new ValueBox();
			ratio20ValueBox = new ValueBox();
			size20ValueBox = new ValueBox();
			ratio30ValueBox = new ValueBox();
			size30ValueBox = new ValueBox();
			ratio50ValueBox = new ValueBox();
			size50ValueBox = new ValueBox();
			ratio100ValueBox = new ValueBox();
			size100ValueBox = new ValueBox();
			ratio200ValueBox = new ValueBox();
			size200ValueBox = new ValueBox();
			ratio300ValueBox = new ValueBox();
			size300ValueBox = new ValueBox();
			ratio400ValueBox = new ValueBox();
			size400ValueBox = new ValueBox();
			ratio500ValueBox = new ValueBox();
			size500ValueBox = new ValueBox();
			ratio600ValueBox = new ValueBox();
			size600ValueBox = new ValueBox();
			ratio601ValueBox = new ValueBox();
			size601ValueBox = new ValueBox();
			label1 = new Label();
			label2 = new Label();
			ratio60ValueBox = new ValueBox();
			size60ValueBox = new ValueBox();
			SuspendLayout();
			// 
			// size10ValueBox
			// 
			resources.ApplyResources(size10ValueBox, "size10ValueBox");
			size10ValueBox.Name = "size10ValueBox";
			size10ValueBox.ValueType = ValueType.DoubleLength;
			size10ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio10ValueBox
			// 
			resources.ApplyResources(ratio10ValueBox, "ratio10ValueBox");
			ratio10ValueBox.Name = "ratio10ValueBox";
			ratio10ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio10ValueBox.ValueType = ValueType.DoubleLength;
			ratio10ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// ratio20ValueBox
			// 
			resources.ApplyResources(ratio20ValueBox, "ratio20ValueBox");
			ratio20ValueBox.Name = "ratio20ValueBox";
			ratio20ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio20ValueBox.ValueType = ValueType.DoubleLength;
			ratio20ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size20ValueBox
			// 
			resources.ApplyResources(size20ValueBox, "size20ValueBox");
			size20ValueBox.Name = "size20ValueBox";
			size20ValueBox.ValueType = ValueType.DoubleLength;
			size20ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio30ValueBox
			// 
			resources.ApplyResources(ratio30ValueBox, "ratio30ValueBox");
			ratio30ValueBox.Name = "ratio30ValueBox";
			ratio30ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio30ValueBox.ValueType = ValueType.DoubleLength;
			ratio30ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size30ValueBox
			// 
			resources.ApplyResources(size30ValueBox, "size30ValueBox");
			size30ValueBox.Name = "size30ValueBox";
			size30ValueBox.ValueType = ValueType.DoubleLength;
			size30ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio50ValueBox
			// 
			resources.ApplyResources(ratio50ValueBox, "ratio50ValueBox");
			ratio50ValueBox.Name = "ratio50ValueBox";
			ratio50ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio50ValueBox.ValueType = ValueType.DoubleLength;
			ratio50ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size50ValueBox
			// 
			resources.ApplyResources(size50ValueBox, "size50ValueBox");
			size50ValueBox.Name = "size50ValueBox";
			size50ValueBox.ValueType = ValueType.DoubleLength;
			size50ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio100ValueBox
			// 
			resources.ApplyResources(ratio100ValueBox, "ratio100ValueBox");
			ratio100ValueBox.Name = "ratio100ValueBox";
			ratio100ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio100ValueBox.ValueType = ValueType.DoubleLength;
			ratio100ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size100ValueBox
			// 
			resources.ApplyResources(size100ValueBox, "size100ValueBox");
			size100ValueBox.Name = "size100ValueBox";
			size100ValueBox.ValueType = ValueType.DoubleLength;
			size100ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio200ValueBox
			// 
			resources.ApplyResources(ratio200ValueBox, "ratio200ValueBox");
			ratio200ValueBox.Name = "ratio200ValueBox";
			ratio200ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio200ValueBox.ValueType = ValueType.DoubleLength;
			ratio200ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size200ValueBox
			// 
			resources.ApplyResources(size200ValueBox, "size200ValueBox");
			size200ValueBox.Name = "size200ValueBox";
			size200ValueBox.ValueType = ValueType.DoubleLength;
			size200ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio300ValueBox
			// 
			resources.ApplyResources(ratio300ValueBox, "ratio300ValueBox");
			ratio300ValueBox.Name = "ratio300ValueBox";
			ratio300ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio300ValueBox.ValueType = ValueType.DoubleLength;
			ratio300ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size300ValueBox
			// 
			resources.ApplyResources(size300ValueBox, "size300ValueBox");
			size300ValueBox.Name = "size300ValueBox";
			size300ValueBox.ValueType = ValueType.DoubleLength;
			size300ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio400ValueBox
			// 
			resources.ApplyResources(ratio400ValueBox, "ratio400ValueBox");
			ratio400ValueBox.Name = "ratio400ValueBox";
			ratio400ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio400ValueBox.ValueType = ValueType.DoubleLength;
			ratio400ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size400ValueBox
			// 
			resources.ApplyResources(size400ValueBox, "size400ValueBox");
			size400ValueBox.Name = "size400ValueBox";
			size400ValueBox.ValueType = ValueType.DoubleLength;
			size400ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio500ValueBox
			// 
			resources.ApplyResources(ratio500ValueBox, "ratio500ValueBox");
			ratio500ValueBox.Name = "ratio500ValueBox";
			ratio500ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio500ValueBox.ValueType = ValueType.DoubleLength;
			ratio500ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size500ValueBox
			// 
			resources.ApplyResources(size500ValueBox, "size500ValueBox");
			size500ValueBox.Name = "size500ValueBox";
			size500ValueBox.ValueType = ValueType.DoubleLength;
			size500ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio600ValueBox
			// 
			resources.ApplyResources(ratio600ValueBox, "ratio600ValueBox");
			ratio600ValueBox.Name = "ratio600ValueBox";
			ratio600ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio600ValueBox.ValueType = ValueType.DoubleLength;
			ratio600ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size600ValueBox
			// 
			resources.ApplyResources(size600ValueBox, "size600ValueBox");
			size600ValueBox.Name = "size600ValueBox";
			size600ValueBox.ValueType = ValueType.DoubleLength;
			size600ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// ratio601ValueBox
			// 
			resources.ApplyResources(ratio601ValueBox, "ratio601ValueBox");
			ratio601ValueBox.Name = "ratio601ValueBox";
			ratio601ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio601ValueBox.ValueType = ValueType.DoubleLength;
			ratio601ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size601ValueBox
			// 
			resources.ApplyResources(size601ValueBox, "size601ValueBox");
			size601ValueBox.Name = "size601ValueBox";
			size601ValueBox.ValueType = ValueType.DoubleLength;
			size601ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// ratio60ValueBox
			// 
			resources.ApplyResources(ratio60ValueBox, "ratio60ValueBox");
			ratio60ValueBox.Name = "ratio60ValueBox";
			ratio60ValueBox.Style = ValueBoxStyle.ComboBox;
			ratio60ValueBox.ValueType = ValueType.DoubleLength;
			ratio60ValueBox.ValueChanged += new System.EventHandler(RatioValueBox_ValueChanged);
			// 
			// size60ValueBox
			// 
			resources.ApplyResources(size60ValueBox, "size60ValueBox");
			size60ValueBox.Name = "size60ValueBox";
			size60ValueBox.ValueType = ValueType.DoubleLength;
			size60ValueBox.ValueChanged += new System.EventHandler(SizeValueBox_ValueChanged);
			// 
			// SymbolRatioByViewScaleSPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(ratio60ValueBox);
			this.Controls.Add(size60ValueBox);
			this.Controls.Add(label2);
			this.Controls.Add(label1);
			this.Controls.Add(ratio601ValueBox);
			this.Controls.Add(size601ValueBox);
			this.Controls.Add(ratio600ValueBox);
			this.Controls.Add(size600ValueBox);
			this.Controls.Add(ratio500ValueBox);
			this.Controls.Add(size500ValueBox);
			this.Controls.Add(ratio400ValueBox);
			this.Controls.Add(size400ValueBox);
			this.Controls.Add(ratio300ValueBox);
			this.Controls.Add(size300ValueBox);
			this.Controls.Add(ratio200ValueBox);
			this.Controls.Add(size200ValueBox);
			this.Controls.Add(ratio100ValueBox);
			this.Controls.Add(size100ValueBox);
			this.Controls.Add(ratio50ValueBox);
			this.Controls.Add(size50ValueBox);
			this.Controls.Add(ratio30ValueBox);
			this.Controls.Add(size30ValueBox);
			this.Controls.Add(ratio20ValueBox);
			this.Controls.Add(size20ValueBox);
			this.Controls.Add(ratio10ValueBox);
			this.Controls.Add(size10ValueBox);
			this.Name = "SymbolRatioByViewScaleSPanel";
			ResumeLayout(false);
		}

		/// <summary>
		/// The getter reads all twelve ratio boxes as fractions, or -1 when a box is empty. The
		/// setter writes every ratio and its derived size with the handlers muted, and it leaves
		/// the ManualSize fields unchanged.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScale {
			get {
				return new SymbolRatioByViewScale(Ratio10, Ratio20, Ratio30, Ratio50, Ratio60, Ratio100, Ratio200, Ratio300, Ratio400, Ratio500, Ratio600, Ratio601);
			}
			set {
				skipEvent = true;
				// The 601 slot is filled from RatioOther.
				Ratio10 = value.Ratio10; Ratio20 = value.Ratio20; Ratio30 = value.Ratio30; Ratio50 = value.Ratio50; Ratio60 = value.Ratio60; Ratio100 = value.Ratio100; Ratio200 = value.Ratio200; Ratio300 = value.Ratio300; Ratio400 = value.Ratio400; Ratio500 = value.Ratio500; Ratio600 = value.Ratio600; Ratio601 = value.RatioOther;
				// Sizes come from the incoming ratios, not from the boxes. For example, with
				// symbolSize 3 and Ratio100 0.5, size100 shows "1.5"; with a negative symbolSize,
				// every size box is cleared.
				Size10 = GetSymbolSizeByRatio(value.Ratio10); Size20 = GetSymbolSizeByRatio(value.Ratio20); Size30 = GetSymbolSizeByRatio(value.Ratio30); Size50 = GetSymbolSizeByRatio(value.Ratio50); Size60 = GetSymbolSizeByRatio(value.Ratio60); Size100 = GetSymbolSizeByRatio(value.Ratio100); Size200 = GetSymbolSizeByRatio(value.Ratio200); Size300 = GetSymbolSizeByRatio(value.Ratio300); Size400 = GetSymbolSizeByRatio(value.Ratio400); Size500 = GetSymbolSizeByRatio(value.Ratio500); Size600 = GetSymbolSizeByRatio(value.Ratio600); Size601 = GetSymbolSizeByRatio(value.RatioOther);
				skipEvent = false;
			}
		}

		/// <summary>
		/// This panel holds a single set of ratios, so the width variant reads and writes the same
		/// values as SymbolRatioByViewScale.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW {
			get {
				return SymbolRatioByViewScale;
			}
			set {
				SymbolRatioByViewScale = value;
			}
		}

		/// <summary>
		/// Same forwarding as the width variant: the height set is the single shared set.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH {
			get {
				return SymbolRatioByViewScale;
			}
			set {
				SymbolRatioByViewScale = value;
			}
		}

		/// <summary>
		/// Always false here, matching the forwarding W and H members above.
		/// </summary>
		public virtual bool IsWHMode {
			get {
				return false;
			}
		}

		public virtual double SymbolSize {
			get {
				return symbolSize;
			}
		}

		/// <summary>
		/// Fixed at 1; this panel tracks no separate width size.
		/// </summary>
		public virtual double SymbolSizeW {
			get {
				return 1;
			}
		}

		/// <summary>
		/// Fixed at 1; this panel tracks no separate height size.
		/// </summary>
		public virtual double SymbolSizeH {
			get {
				return 1;
			}
		}

		/// <summary>
		/// Picks the first slot whose bound, plus 0.001 of tolerance, is at least viewScale. For
		/// example, 100.0005 maps to 100, 100.5 maps to 200, and anything above 600.001 maps to
		/// 601. It then focuses that slot's size box and returns true, or returns false when no
		/// such box is found.
		/// </summary>
		public virtual bool SetFocusControlSize(double viewScale) {
			int scaleNum;
			if(viewScale <= 10.001) { scaleNum = 10; }
			else if(viewScale <= 20.001) { scaleNum = 20; }
			else if(viewScale <= 30.001) { scaleNum = 30; }
			else if(viewScale <= 50.001) { scaleNum = 50; }
			else if(viewScale <= 60.001) { scaleNum = 60; }
			else if(viewScale <= 100.001) { scaleNum = 100; }
			else if(viewScale <= 200.001) { scaleNum = 200; }
			else if(viewScale <= 300.001) { scaleNum = 300; }
			else if(viewScale <= 400.001) { scaleNum = 400; }
			else if(viewScale <= 500.001) { scaleNum = 500; }
			else if(viewScale <= 600.001) { scaleNum = 600; }
			else { scaleNum = 601; }
			// Only direct children are searched, compared by exact name.
			foreach(Control item in this.Controls) {
				string suffix = "ValueBox";
				string prefix = "size";
				if(item.Name == (prefix + scaleNum.ToString()) + suffix) {
					item.Select();
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Registers the boxes with the list in Enter-key order. When isEnterFocusRight is true,
		/// each scale's size box and then its ratio box go into group i, the scale's position from
		/// 0 to 11. Otherwise all size boxes go into group 0 followed by all ratio boxes in group
		/// 1.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			int[] scaleNums = new int[12] { 10, 20, 30, 50, 60, 100, 200, 300, 400, 500, 600, 601 };
			string[] nameBases = new string[2] { "size", "ratio" };
			if(isEnterFocusRight) {
				for(int i = 0; i < scaleNums.Length; i++) {
					int scaleNum = scaleNums[i];
					for(int j = 0; j < nameBases.Length; j++) {
						MoveFocusByEnterKey_AddList(list, i, nameBases[j], scaleNum);
					}
				}
			} else {
				for(int i = 0; i < nameBases.Length; i++) {
					string nameBase = nameBases[i];
					for(int j = 0; j < scaleNums.Length; j++) {
						MoveFocusByEnterKey_AddList(list, i, nameBase, scaleNums[j]);
					}
				}
			}
		}

		/// <summary>
		/// Writes each non-negative size into its size box and also records it as the manual size.
		/// Because skipEvent is set, the ratio boxes are not recalculated. Negative entries are
		/// skipped and leave their boxes unchanged, and keys outside the twelve scales fall to the
		/// 601 slot.
		/// </summary>
		public virtual void SetCoincidenceSizes(System.Collections.Generic.Dictionary<int, double> dictionary) {
			skipEvent = true;
			foreach(int scaleNum in dictionary.Keys) {
				double size = dictionary[scaleNum];
				if(size >= 0) {
					SetSizeS(scaleNum, size);
					SetManualSize(scaleNum, size);
				}
			}
			skipEvent = false;
		}

		/// <summary>
		/// Has no effect in this panel.
		/// </summary>
		public virtual void SetCoincidenceSizesW(System.Collections.Generic.Dictionary<int, double> dictionary) {
		}

		/// <summary>
		/// Has no effect in this panel.
		/// </summary>
		public virtual void SetCoincidenceSizesH(System.Collections.Generic.Dictionary<int, double> dictionary) {
		}

		/// <summary>
		/// Builds a name such as "ratio50ValueBox" and adds the first direct child that matches. A
		/// name with no match is skipped without error.
		/// </summary>
		private void MoveFocusByEnterKey_AddList(MoveFocusByEnterKeyGroupList list, int groupIndex, string nameBase, int scaleNum) {
			string name = nameBase + scaleNum.ToString() + "ValueBox";
			Control[] ts = this.Controls.Find(name, false);
			if(ts.Length >= 1) {
				list.Add(ts[0], groupIndex);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns 1 when the base size is negative and 0 otherwise; the handlers test it with !=
		/// 0.
		/// </summary>
		private double IsMixedSize {
			get {
				return symbolSize < 0 ? 1 : 0;
			}
		}

		/// <summary>
		/// Maps a scale to its ManualSize field. Any number not listed, including 0, falls to the
		/// 601 slot.
		/// </summary>
		private double GetManualSize(int scaleNum) {
			switch(scaleNum) {
				case 10:
					return ManualSize10;
				case 20:
					return ManualSize20;
				case 30:
					return ManualSize30;
				case 50:
					return ManualSize50;
				case 60:
					return ManualSize60;
				case 100:
					return ManualSize100;
				case 200:
					return ManualSize200;
				case 300:
					return ManualSize300;
				case 400:
					return ManualSize400;
				case 500:
					return ManualSize500;
				case 600:
					return ManualSize600;
				default:
					return ManualSize601;
			}
		}

		/// <summary>
		/// Uses the same mapping as GetManualSize, so an unknown scale writes ManualSize601.
		/// </summary>
		private void SetManualSize(int scaleNum, double value) {
			switch(scaleNum) {
				case 10:
					ManualSize10 = value; break;
				case 20:
					ManualSize20 = value; break;
				case 30:
					ManualSize30 = value; break;
				case 50:
					ManualSize50 = value; break;
				case 60:
					ManualSize60 = value; break;
				case 100:
					ManualSize100 = value; break;
				case 200:
					ManualSize200 = value; break;
				case 300:
					ManualSize300 = value; break;
				case 400:
					ManualSize400 = value; break;
				case 500:
					ManualSize500 = value; break;
				case 600:
					ManualSize600 = value; break;
				default:
					ManualSize601 = value; break;
			}
		}

		/// <summary>
		/// Reads the size box for a scale, or -1 when it is empty; unknown scales read size601.
		/// </summary>
		private double GetSizeS(int scaleNum) {
			switch(scaleNum) {
				case 10:
					return Size10;
				case 20:
					return Size20;
				case 30:
					return Size30;
				case 50:
					return Size50;
				case 60:
					return Size60;
				case 100:
					return Size100;
				case 200:
					return Size200;
				case 300:
					return Size300;
				case 400:
					return Size400;
				case 500:
					return Size500;
				case 600:
					return Size600;
				default:
					return Size601;
			}
		}

		/// <summary>
		/// Writes the size box for a scale; unknown scales write size601. A negative value clears
		/// the box.
		/// </summary>
		private void SetSizeS(int scaleNum, double value) {
			switch(scaleNum) {
				case 10:
					Size10 = value; break;
				case 20:
					Size20 = value; break;
				case 30:
					Size30 = value; break;
				case 50:
					Size50 = value; break;
				case 60:
					Size60 = value; break;
				case 100:
					Size100 = value; break;
				case 200:
					Size200 = value; break;
				case 300:
					Size300 = value; break;
				case 400:
					Size400 = value; break;
				case 500:
					Size500 = value; break;
				case 600:
					Size600 = value; break;
				default:
					Size601 = value; break;
			}
		}

		/// <summary>
		/// Gives by-scale access to the Ratio properties in fraction units. Unknown scales map to
		/// Ratio601, just as in the size accessors.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Ratio")]
		private double this[int scaleNum] {
			get {
				switch(scaleNum) {
					case 10:
						return Ratio10;
					case 20:
						return Ratio20;
					case 30:
						return Ratio30;
					case 50:
						return Ratio50;
					case 60:
						return Ratio60;
					case 100:
						return Ratio100;
					case 200:
						return Ratio200;
					case 300:
						return Ratio300;
					case 400:
						return Ratio400;
					case 500:
						return Ratio500;
					case 600:
						return Ratio600;
					default:
						return Ratio601;
				}
			}
			set {
				switch(scaleNum) {
					case 10:
						Ratio10 = value; break;
					case 20:
						Ratio20 = value; break;
					case 30:
						Ratio30 = value; break;
					case 50:
						Ratio50 = value; break;
					case 60:
						Ratio60 = value; break;
					case 100:
						Ratio100 = value; break;
					case 200:
						Ratio200 = value; break;
					case 300:
						Ratio300 = value; break;
					case 400:
						Ratio400 = value; break;
					case 500:
						Ratio500 = value; break;
					case 600:
						Ratio600 = value; break;
					default:
						Ratio601 = value; break;
				}
			}
		}

		/// <summary>
		/// An empty box reads as -1; otherwise the box's double value is returned. A negative value
		/// writes an empty box; otherwise value.ToString() is written. All twelve Size properties
		/// follow this pattern.
		/// </summary>
		private double Size10 {
			get {
				double result;
				if(string.IsNullOrEmpty(size10ValueBox.Value)) {
					result = -1;
				} else {
					result = size10ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size10ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size20 {
			get {
				double result;
				if(string.IsNullOrEmpty(size20ValueBox.Value)) {
					result = -1;
				} else {
					result = size20ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size20ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size30 {
			get {
				double result;
				if(string.IsNullOrEmpty(size30ValueBox.Value)) {
					result = -1;
				} else {
					result = size30ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size30ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size50 {
			get {
				double result;
				if(string.IsNullOrEmpty(size50ValueBox.Value)) {
					result = -1;
				} else {
					result = size50ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size50ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size60 {
			get {
				double result;
				if(string.IsNullOrEmpty(size60ValueBox.Value)) {
					result = -1;
				} else {
					result = size60ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size60ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size100 {
			get {
				double result;
				if(string.IsNullOrEmpty(size100ValueBox.Value)) {
					result = -1;
				} else {
					result = size100ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size100ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size200 {
			get {
				double result;
				if(string.IsNullOrEmpty(size200ValueBox.Value)) {
					result = -1;
				} else {
					result = size200ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size200ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size300 {
			get {
				double result;
				if(string.IsNullOrEmpty(size300ValueBox.Value)) {
					result = -1;
				} else {
					result = size300ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size300ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size400 {
			get {
				double result;
				if(string.IsNullOrEmpty(size400ValueBox.Value)) {
					result = -1;
				} else {
					result = size400ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size400ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size500 {
			get {
				double result;
				if(string.IsNullOrEmpty(size500ValueBox.Value)) {
					result = -1;
				} else {
					result = size500ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size500ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size600 {
			get {
				double result;
				if(string.IsNullOrEmpty(size600ValueBox.Value)) {
					result = -1;
				} else {
					result = size600ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size600ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Size601 {
			get {
				double result;
				if(string.IsNullOrEmpty(size601ValueBox.Value)) {
					result = -1;
				} else {
					result = size601ValueBox.ValueDouble;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = value.ToString();
				}
				size601ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The box holds a percentage, so the getter multiplies by 0.01 and the setter by 100. For
		/// example, a box showing "150" reads as 1.5, and setting 0.25 writes "25". Empty reads as
		/// -1, and a negative value clears the box. All twelve Ratio properties follow this
		/// pattern.
		/// </summary>
		private double Ratio10 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio10ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio10ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio10ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio20 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio20ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio20ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio20ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio30 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio30ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio30ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio30ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio50 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio50ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio50ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio50ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio60 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio60ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio60ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio60ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio100 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio100ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio100ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio100ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio200 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio200ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio200ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio200ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio300 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio300ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio300ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio300ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio400 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio400ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio400ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio400ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio500 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio500ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio500ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio500ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio600 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio600ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio600ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio600ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		private double Ratio601 {
			get {
				double result;
				if(string.IsNullOrEmpty(ratio601ValueBox.Value)) {
					result = -1;
				} else {
					result = ratio601ValueBox.ValueDouble * 0.01;
				}
				GC.KeepAlive(this);
				return result;
			}
			set {
				string text;
				if(value < 0) {
					text = string.Empty;
				} else {
					text = (value * 100).ToString();
				}
				ratio601ValueBox.Value = text;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns base times ratio, or -1 when either one is negative. For example, base 4 and
		/// ratio 0.75 give 3, and a zero ratio gives 0.
		/// </summary>
		private double GetSymbolSizeByRatio(double ratio) {
			double baseSize = symbolSize;
			if(baseSize >= 0 && ratio >= 0) {
				return baseSize * ratio;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Returns size divided by base, or -1 when either one is negative. For example, size 3
		/// with base 4 gives 0.75. A zero base is not screened out, so the division gives infinity,
		/// or NaN for a zero size.
		/// </summary>
		private double GetSymbolRatioBySize(double symbolSize) {
			double baseSize = this.symbolSize;
			if(baseSize >= 0 && symbolSize >= 0) {
				return symbolSize / baseSize;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Removes the "ratio" prefix (5 characters) or the "size" prefix (4 characters), then cuts
		/// at "ValueBox" and parses the rest. For example, "ratio601ValueBox" becomes
		/// "601ValueBox", then "601", then 601. A sender that is not a Control yields 0, which the
		/// switch accessors send to the 601 slot.
		/// </summary>
		private int GetControlScaleNum(object sender, bool isRatioControl) {
			Control control = sender as Control;
			if(control == null) {
				return 0;
			}
			string name = control.Name;
			int start = isRatioControl ? 5 : 4;
			name = name.Substring(start);
			int index = name.IndexOf("ValueBox");
			if(index >= 0) {
				name = name.Substring(0, index);
			}
			int scaleNum = ValleLia.Math.StringConvert.ToInt32(name);
			GC.KeepAlive(this);
			return scaleNum;
		}

		/// <summary>
		/// Runs when a size box changes outside a muted write. It reads the size (-1 if the box is
		/// empty) and stores it as the manual size. It then sets the partner ratio to size divided
		/// by base, or clears the ratio in mixed mode. For example, with base 2, typing 5 gives a
		/// ratio of 2.5, shown as "250".
		/// </summary>
		private void SizeValueBox_ValueChanged(object sender, System.EventArgs e) {
			if(!skipEvent) {
				// Muting here keeps the ratio write below from running RatioValueBox_ValueChanged,
				// which would reset the manual size just recorded.
				skipEvent = true;
				int scaleNum = GetControlScaleNum(sender, false);
				double size = GetSizeS(scaleNum);
				SetManualSize(scaleNum, size);
				// In mixed mode no ratio can be derived, so the ratio box is emptied.
				if(IsMixedSize != 0) {
					this[scaleNum] = -1;
				} else {
					this[scaleNum] = GetSymbolRatioBySize(size);
				}
				skipEvent = false;
			}
		}

		/// <summary>
		/// Runs when a ratio box changes outside a muted write. It reads the ratio as a fraction
		/// and resets the manual size to -1, then sets the partner size to base times ratio, or
		/// clears it in mixed mode. For example, with base 2, picking "150" gives 1.5 and a size of
		/// 3.
		/// </summary>
		private void RatioValueBox_ValueChanged(object sender, System.EventArgs e) {
			if(!skipEvent) {
				skipEvent = true;
				int scaleNum = GetControlScaleNum(sender, true);
				double ratio = this[scaleNum];
				// A chosen ratio overrides any size typed earlier, so that slot no longer has a
				// manual size.
				SetManualSize(scaleNum, -1);
				if(IsMixedSize != 0) {
					SetSizeS(scaleNum, -1);
				} else {
					SetSizeS(scaleNum, GetSymbolSizeByRatio(ratio));
				}
				skipEvent = false;
			}
		}
	}	// class
}	// namespace
