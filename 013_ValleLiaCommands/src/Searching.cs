namespace ValleLia.Commands
{
    /// <summary>
    /// The search kinds under the name that Command.CreateSelectedPoints compares a pick with.
    /// Near, an entity found by nearness rather than picked at the cursor, is like External a way
    /// that no pick of this version records (SelectedEntity.SelectMethod ends at 10), so every
    /// pick passes its own point to the snap.
    /// </summary>
    public static class Searching
    {
        public static class Method
        {
            public const SelectedEntity.SelectMethod Near = (SelectedEntity.SelectMethod)11;
        }
    }
}
