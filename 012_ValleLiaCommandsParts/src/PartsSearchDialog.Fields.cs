using System.Threading;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class PartsSearchDialog
    {
        // The values behind the dialog's Language and UseSharing properties.
        private SpotPartsTreeLanguage ei;
        private bool ej;

        private sealed partial class SearchArgs
        {
            // The values behind the search arguments' properties (PartsSearchDialog.SearchArgs.cs).
            private SpotPartsTreeLanguage ex;
            private MatchingExpression ey;
            private string ez;
            private CancellationToken fa;
            private string fb;
            private string fc;
            private string fd;
            private string fe;
        }
    }
}
