namespace ValleLia.Commands.Parts
{
    public partial class DesignSymbolCtrl
    {
        /// <summary>Raises DesignSymbolCopyAddClicked (the copy-and-add menu of the symbol list).</summary>
        protected void raise_DesignSymbolCopyAddClicked(object sender, DesignSymbolCopyEventArgs e)
        {
            DesignSymbolCopyAddClicked?.Invoke(sender, e);
        }
    }
}
