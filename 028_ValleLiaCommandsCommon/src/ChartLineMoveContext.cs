namespace ValleLia.Commands.Common {
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1001:所有て所の非マネージド リソースを所有する型はファイナライザを定義しなければならない", Justification = "<保留中>")]
public partial class ChartLineMoveContext : UserControl, ICommandChildPanel{}
}
