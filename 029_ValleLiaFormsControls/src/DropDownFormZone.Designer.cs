using System.Windows.Forms;
namespace ValleLia.Forms.Controls;
public partial class DropDownFormZone : Form
{
  //Form は、StartPosition プロパティ値が Manual の場合にのみ、Bounds プロパティの値を設定できる。

  public delegate void SelectedEventHandler(int index);
  public event SelectedEventHandler Selected;

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }
}
