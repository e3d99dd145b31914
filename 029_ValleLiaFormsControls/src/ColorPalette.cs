/*
 * Paints a fixed palette of 255 numbered color swatches, plus an optional "by layer" box (number
 * 0) and "paper" box (number 999), and a caption line that describes the selected color.
 * GetColorBox gives every box in logical units, and ToScale converts them to device pixels.
 * OnPaint and GetColorNo both go through that pair, so what is drawn and what is hit-tested stay
 * aligned. The SelectedColor setter is the one place that repaints and raises
 * SelectedColorChanged. Mouse handling feeds it either on hover or only on button release,
 * depending on SelectByClick.
 */
namespace ValleLia.Forms.Controls {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using ValleLia.Tools;
    using ControlPaint = ValleLia.Forms.ControlPaint;

    [Designer(typeof(ColorPaletteDesigner))]
    public class ColorPalette : UserControl {
	private ValleLia.Tools.Colors colors;
	private bool byLayer;
	private string byLayerText;
	private int layerColorNo;
	private bool byPaper;
	private Color paperColor;
	private int selectedColorNo;
	private int defaultColorNo;
	private bool selectByClick;

	/// <summary>
	/// Both numbers start at -1, which means no box; GetColorNo uses the same value for a point
	/// outside every box. If font setup throws, the half-built control is disposed before the
	/// exception is rethrown.
	/// </summary>
	public ColorPalette() {
	    try {
		this.selectedColorNo = -1;
		this.defaultColorNo = -1;

		this.DoubleBuffered = true;

		ValleLia.Application.DpiHelper.SetupDefaultFont(this);
	    }catch(System.Exception) {
		this.Dispose(true);
		throw;
	    }
	}

	[Browsable(false)]
	public ValleLia.Tools.Colors Colors {
	    get { return this.colors; }
	    set {
		this.colors = value;
		this.Invalidate();
	    }
	}

	[Category("ColorPalette")]
	[Description("レイヤー色を表示")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool ByLayer {
	    get { return this.byLayer; }
	    set {
		this.byLayer = value;
		this.Invalidate();
	    }
	}

	[Category("ColorPalette")]
	[Description("バイレイヤーの文字列")]
	[Browsable(true)]
	[Localizable(true)]
	[DefaultValue("")]
	public string ByLayerText {
	    // The setter does not invalidate, so a new text appears only at the next repaint.
	    get { return this.byLayerText; }
	    set { this.byLayerText = value; }
	}

	[Category("ColorPalette")]
	[Description("レイヤー色番号")]
	[Browsable(true)]
	[DefaultValue(0)]
	public int LayerColor {
	    get { return this.layerColorNo; }
	    set {
		this.layerColorNo = value;
		this.Invalidate();
	    }
	}

	[Category("ColorPalette")]
	[Description("用紙色を表示")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool ByPaper {
	    get { return this.byPaper; }
	    set {
		this.byPaper = value;
		this.Invalidate();
	    }
	}

	[Category("ColorPalette")]
	[Description("用紙色")]
	[Browsable(true)]
	[DefaultValue(0)]
	public Color PaperColor {
	    get { return this.paperColor; }
	    set {
		this.paperColor = value;
		this.Invalidate();
	    }
	}

	[Category("ColorPalette")]
	[Description("選択されている色番号")]
	[Browsable(true)]
	[DefaultValue(-1)]
	public int SelectedColor {
	    get { return this.selectedColorNo; }
	    set {
		// Repaint and the event happen only on a real change, so hovering within one box raises
		// SelectedColorChanged once, not on every mouse move.
		if(this.selectedColorNo != value) {
		    this.selectedColorNo = value;
		    this.Invalidate();
		    this.OnSelectedColorChanged(EventArgs.Empty);
		}
	    }
	}

	[Category("ColorPalette")]
	[Description("デフォルト色番号")]
	[Browsable(true)]
	[DefaultValue(-1)]
	public int DefaultColor {
	    get { return this.defaultColorNo; }
	    // Only stored here; it is read in OnMouseLeave to restore the selection when the pointer
	    // leaves in hover mode.
	    set {
		if(this.defaultColorNo != value) {
		    this.defaultColorNo = value;
		}
	    }
	}

	[Category("ColorPalette")]
	[Description("クリックでSelectedColorを更新")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool SelectByClick {
	    get { return this.selectByClick; }
	    set { this.selectByClick = value; }
	}

	protected override Size DefaultSize {
	    get { return new Size(369, 223); }
	}

	[Category("ColorPalette")]
	[Description("色をクリックされたときのイベント")]
	[Browsable(true)]
	public event EventHandler ClickColorBox;
	[Category("ColorPalette")]
	[Description("選択されている色番号が変更されたときのイベント")]
	[Browsable(true)]
	public event EventHandler SelectedColorChanged;

	protected virtual void OnClickColorBox(EventArgs e) {
	    // The delegate is copied to a local first, so an unsubscribe between the null check and
	    // the call cannot leave a null to invoke.
	    EventHandler handler = this.ClickColorBox;
	    if(handler != null) {
		handler(this, e);
	    }
	}
	protected virtual void OnSelectedColorChanged(EventArgs e) {
	    EventHandler handler = this.SelectedColorChanged;
	    if(handler != null) {
		handler(this, e);
	    }
	}

	protected override void OnPaint(PaintEventArgs pe) {
	    Rectangle rect = new Rectangle();
	    string str = string.Empty;

	    // One logical unit in device pixels; it is the pen width and drives the half-pen insets
	    // below.
	    int size = ValleLia.Application.DpiHelper.ToDevice(1);

	    SolidBrush brush = new SolidBrush(this.ForeColor);
	    Pen boldPen = new Pen(this.ForeColor, size);

	    float em = ValleLia.Application.DpiHelper.ToDevice(12);
	    Font font = new Font(this.Font.FontFamily, em,
					 GraphicsUnit.Pixel);

	    // The caption uses layer text only when number 0 is selected and ByLayer is set, and paper
	    // text only for 999 with ByPaper set. Anything else, including 0 without ByLayer, takes
	    // the generic branch. If there is no color set or the index is not enabled, that branch
	    // leaves the caption empty.
	    if(this.selectedColorNo == 0 && this.byLayer) {
		if(!String.IsNullOrEmpty(this.byLayerText)) {
		    str = this.byLayerText;
		}else {
		    str = "レイヤー色";
		}
		if(colors != null) {
		    if(colors.IsEnableIndex(this.layerColorNo)) {
			    Color col = colors[this.layerColorNo].Color;
			    str += " （" + Colors[this.layerColorNo].Name +
				   String.Format(" RGB=( {0} , {1} , {2} )",
						 col.R, col.G, col.B) + "）";
		    }
		}
	    }else if(this.selectedColorNo == 999 && byPaper) {
		str =  "用紙色" +
			 String.Format(" RGB=( {0} , {1} , {2} )",
				       this.paperColor.R,
				       this.paperColor.G,
				       this.paperColor.B);
	    }else {
		if(this.colors != null) {
		    if(this.colors.IsEnableIndex(this.selectedColorNo)) {
			Color col = this.colors[this.selectedColorNo].Color;
			str = this.Colors[this.selectedColorNo].Name +
				 String.Format(" RGB=( {0} , {1} , {2} )",
					       col.R, col.G, col.B);
		    }
		}
	    }
	    PointF pointf = this.ToScale(6,206);
	    pe.Graphics.DrawString(str, font, brush,
				   pointf);

	    if(byLayer) {
		rect = this.GetColorBox(0);
		Rectangle rect1 = this.ToScale(rect);
		// A pen stroke is centred on the rectangle edge, so the frame is moved in by half the pen
		// width and shrunk by one pen width to keep it inside the box. For example, size 2 gives
		// offset 1 and a box 2 pixels narrower and shorter.
		int offset = size / 2;
		rect1.X += offset;
		rect1.Y += offset;
		rect1.Width -= size;
		rect1.Height -= size;
		pe.Graphics.DrawRectangle(boldPen, rect1);
		rect.X += 1;
		rect.Y += 1;
		rect.Width -= 2;
		rect.Height -= 2;
		// Black is used when there is no color set; gray is flagged only when a set exists but the
		// layer number is not enabled in it.
		var color = Color.Black;
		var gray = false;
		if(this.colors != null) {
		    if(this.colors.IsEnableIndex(this.layerColorNo)) {
		 	color = this.colors[this.layerColorNo].Color;
		    }else {
			gray = true;
		    }
		}
		if(!String.IsNullOrEmpty(this.byLayerText)) {
		    ControlPaint.DrawColorItem(
			pe.Graphics, color,
			this.byLayerText, gray,
			font, this.ToScale(rect),
			this.ForeColor, this.BackColor);
		}else {
		    ControlPaint.DrawColorItem(
			pe.Graphics, color,
			"レイヤー色", gray,
			font, this.ToScale(rect),
			this.ForeColor, this.BackColor);
		}
		// The 1-unit inset is undone and 2 more units are added on each side, so the selection
		// frame sits 2 logical units outside the box.
		if(this.selectedColorNo == 0) {
		    rect.X -= 3;
		    rect.Y -= 3;
		    rect.Width += 6;
		    rect.Height += 6;
		    Rectangle rect2 = this.ToScale(rect);
		    rect2.X += offset;
		    rect2.Y += offset;
		    rect2.Width -= size;
		    rect2.Height -= size;
		    pe.Graphics.DrawRectangle(boldPen, rect2);
		}
	    }

	    if(byPaper) {
		rect = this.GetColorBox(999);
		// The paper frame is shrunk by one logical unit instead of the half-pen offset used for
		// the layer box.
		rect.Width -= 1;
		rect.Height -= 1;
		pe.Graphics.DrawRectangle(boldPen, ToScale(rect));
		rect.X += 1;
		rect.Y += 1;
		rect.Width -= 2;
		rect.Height -= 2;
		ControlPaint.DrawColorItem(
		    pe.Graphics, this.paperColor,
		    "用紙色", false,
		    font, ToScale(rect),
		    this.ForeColor, this.BackColor);
		if(this.selectedColorNo == 999) {
		    rect.X -= 3;
		    rect.Y -= 3;
		    rect.Width += 6;
		    rect.Height += 6;
		    Rectangle rect3 = ToScale(rect);
		    pe.Graphics.DrawRectangle(boldPen,
					      rect3);
		}
	    }

	    // With no color set, the brush keeps ForeColor, so every swatch is filled in the
	    // foreground color.
	    int i = 1;
	    do {
		if(this.colors != null) {
		    Color col = this.colors[i].Color;
		    brush.Color = col;
		}
		Rectangle rect2 = this.GetColorBox(i);
		Rectangle rect3 = this.ToScale(rect2);
		pe.Graphics.FillRectangle(brush, rect3);

		if(this.selectedColorNo == i) {
		    // The selection ring surrounds the swatch by 2 logical units on each side before
		    // scaling and the half-pen inset.
		    rect2.X -= 2;
		    rect2.Y -= 2;
		    rect2.Width += 4;
		    rect2.Height += 4;
		    Rectangle rect4 = ToScale(rect2);
		    int offset = size / 2;
		    rect4.X += offset;
		    rect4.Y += offset;
		    rect4.Width -= size;
		    rect4.Height -= size;
		    pe.Graphics.DrawRectangle(boldPen,
					      rect4);
		}
		i++;
	    }while(i <= 255);
	    // The font, pen and brush are all created in this method, so each paint releases its own.
	    if(font != null) {
		font.Dispose();
	    }
	    if(boldPen != null) {
		boldPen.Dispose();
	    }
	    if(brush != null) {
		brush.Dispose();
	    }
	}

	protected override void OnMouseMove(MouseEventArgs e) {
	    // In hover mode, moving over a box selects it. Moving over a gap returns -1, which leaves
	    // the previous selection in place.
	    if(!this.selectByClick) {
		Point point = e.Location;
		int colorNo = this.GetColorNo(point);
		if(colorNo >= 0) {
		    this.SelectedColor = colorNo;
		}
	    }
	}
	/// <summary>
	/// Overridden without calling the base, so the MouseDown event is not raised.
	/// </summary>
	protected override void OnMouseDown(MouseEventArgs e) {
	}
	/// <summary>
	/// Selection on release happens whatever SelectByClick is. ClickColorBox fires whenever some
	/// number is selected, even when the release is outside all boxes and the earlier selection is
	/// kept. The base is not called, so MouseUp is not raised.
	/// </summary>
	protected override void OnMouseUp(MouseEventArgs e) {
	    Point point = e.Location;
	    int colorno = GetColorNo(point);
	    if(colorno >= 0) {
		this.SelectedColor = colorno;
	    }
	    if(this.SelectedColor >= 0) {
		this.OnClickColorBox(EventArgs.Empty); // ColorBoxをクリックしたら
	    }
	}
	protected override void OnMouseLeave(EventArgs e) {
	    if(!this.selectByClick) {
		this.SelectedColor = this.defaultColorNo;
	    }
	    base.OnMouseLeave(e);
	}

	/// <summary>
	/// Layout in logical units. Numbers 0 and 999 share one 85x16 slot at x 181, with the ternary
	/// putting 0 at y 0 and 999 at y 22. Numbers 1–9 form a top row and 250–255 a second row, both
	/// 16-unit boxes on a 19-unit pitch. All boxes are then shifted by a 6-unit margin.
	/// </summary>
	private Rectangle GetColorBox(int colorNo) {
	    Rectangle rect = new Rectangle();
	    switch(colorNo){
	    case 0:
		rect.Width = 85;
		rect.Height = 16;
		rect.X = 181;
		rect.Y = ((colorNo != 0) ? (22) : (0));
		break;
	    default:
		if(colorNo <= 9) {
		    rect.Width = 16;
		    rect.Height = 16;
		    rect.X = (rect.Width+3)*(colorNo-1);
		    rect.Y = 0;
		    break;
		}
		if(colorNo >= 250) {
		    rect.Width = 16;
		    rect.Height = 16;
		    rect.X = (rect.Width+3)*(colorNo-250);
		    rect.Y = 22;
		    break;
		}
		rect.Width = 12;
		rect.Height = 12;
		// The tens digit picks the column on a 15-unit pitch and the last digit picks the row. The
		// row cases give y = 44, 59, 74, 89, 104, 122, 137, 152, 167, 182 for digits 8, 6, 4, 2,
		// 0, 1, 3, 5, 7, 9. For example, 37 has index 3, giving x = 30, and digit 7, giving y =
		// 167, so the box lands at (36, 173) after the margin.
		int index = Convert.ToInt32(Math.Floor((double)(colorNo / 10)));
		rect.X = (rect.Width+3)*(index-1);
		switch(colorNo-((int)index*10)) {
		case 0:
		    rect.Y = (rect.Height+14)*4;
		    break;
		case 1:
		    rect.Y = rect.Height*5+62;
		    break;
		case 2:
		    rect.Y = rect.Height*3+53;
		    break;
		case 3:
		    rect.Y = rect.Height*6+65;
		    break;
		case 4:
		    rect.Y = (rect.Height+25)*2;
		    break;
		case 5:
		    rect.Y = rect.Height*7+68;
		    break;
		case 6:
		    rect.Y = rect.Height*1+47;
		    break;
		case 7:
		    rect.Y = rect.Height*8+71;
		    break;
		case 8:
		    rect.Y = 44;
		    break;
		case 9:
		    rect.Y = rect.Height*9+74;
		    break;
		}
		break;
	    case 999:
		rect.Width = 85;
		rect.Height = 16;
		rect.X = 181;
		rect.Y = ((colorNo != 0) ? (22) : (0));
		break;
	    }
	    rect.X += 6;
	    rect.Y += 6;
	    return rect;
	}
	/// <summary>
	/// The mouse point is in device pixels, so each logical box is scaled before testing. Swatches
	/// are tried first, then the layer and paper boxes, which are tested only when they are shown.
	/// </summary>
	private int GetColorNo(Point point) {
	    int i = 1;
	    do {
		Rectangle rect = this.GetColorBox(i);
		Rectangle rect2 = this.ToScale(rect);
		if(rect2.Contains(point)) {
		    return i;
		}
		i++;
	    }while(i <= 255);
	    if(byLayer) {
		Rectangle rect3 = this.GetColorBox(0);
		Rectangle rect4 = this.ToScale(rect3);
		if(rect4.Contains(point)) {
		    return 0;
		}
	    }
	    if(byPaper) {
		Rectangle rect3 = this.GetColorBox(999);
		Rectangle rect4 = this.ToScale(rect3);
		if(rect4.Contains(point)) {
		    return 999;
		}
	    }
	    return -1;
	}

	private Rectangle ToScale(Rectangle rect) {
	    return ValleLia.Application.DpiHelper.ToDevice(rect);
	}

	private Point ToScale(int x, int y) {
	    Point point = new Point(x, y);
	    return ValleLia.Application.DpiHelper.ToDevice(point);
	}
    }
}
