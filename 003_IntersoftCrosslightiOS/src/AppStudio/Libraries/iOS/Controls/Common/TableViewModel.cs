namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// It contains configuration options that the view model exposes to its view.
    /// </summary>
    internal class TableViewModel
    {
        TableViewInteraction _interaction;
        TableViewAppearance _appearance;
        TableViewCellStyle _style;
        ChoiceInputMode _choicesInput;

        /// <summary>
        /// Gets or sets the interaction mode in the table view.
        /// </summary>
        /// <value>The indication for the interaction mode.</value>
        internal TableViewInteraction Interaction
        {
            get { return _interaction; }
            set { _interaction = value; }
        }

        /// <summary>
        /// Gets or sets the appearance. It is the preferred method to use for customizing the appearance of the control.
        /// </summary>
        /// <value>The appearance access (customization).</value>
        internal TableViewAppearance Appearance
        {
            get { return _appearance; }
            set { _appearance = value; }
        }

        /// <summary>
        /// Gets or sets the style of the cell in the table view.
        /// </summary>
        /// <value>The cell style indication.</value>
        internal TableViewCellStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        /// <summary>
        /// Gets or sets the input mode for the choices.
        /// </summary>
        /// <value>The choice input mode.</value>
        internal ChoiceInputMode ChoiceInput
        {
            get { return _choicesInput; }
            set { _choicesInput = value; }
        }
    }
}
