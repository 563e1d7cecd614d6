namespace Intersoft.Crosslight
{
    public enum EditAction
    {
        Add,
        Delete,
        Update,
        CustomAction
    }

    /// <summary>
    /// The parameter of a list's edit commands: the item, its position and the action.
    /// </summary>
    public class EditingParameter
    {
        public object Item { get; set; }

        public EditAction Action { get; set; }

        public int RowIndex { get; set; }

        public int SectionIndex { get; set; }

        public string CustomAction { get; set; }

        /// <summary>
        /// Gets or sets whether the list leaves edit mode after the command.
        /// </summary>
        public bool ShouldEndEditing { get; set; }
    }

    /// <summary>
    /// The parameter of a list's reorder command.
    /// </summary>
    public class ReorderParameter
    {
        public object Item { get; set; }

        public int RowIndex { get; set; }

        public int ProposedRowIndex { get; set; }

        public ReorderAction Action { get; set; }
    }
}
