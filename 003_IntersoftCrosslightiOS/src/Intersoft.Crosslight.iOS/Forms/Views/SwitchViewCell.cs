/*
 * Builds a UISwitch as this form cell's editor, seeds its On state from the property's initial
 * value, binds it to the Value property and reports it as an accessory control; the switch is
 * released when the cell is disposed.
 */
using System;
using Intersoft.Crosslight.Forms;
using UIKit;


namespace Intersoft.Crosslight.iOS.Views
{
    /// <summary>
    /// Represents a Boolean switch input control.
    /// </summary>
    public class SwitchViewCell : FormViewCell
    {
        UISwitch editor;

        #region Constructors

        public SwitchViewCell(UITableViewController controller, PropertyDefinition property)
            : base(controller, property)
        {
        }

        #endregion

        #region Methods

        protected override UIView CreateEditor()
        {
            editor = new UISwitch();

            editor.BackgroundColor = UIColor.Clear;
            
            // An initial value that is not a bool is ignored, leaving the switch at its default
            // state.
            if (Property.InitialValue != null && 
                Property.InitialValue is bool)
            {
                editor.On = (bool)Property.InitialValue;
            }

            ConfigureBinding(editor, BindableProperties.ValueProperty);

            return editor;
        }

        #endregion

        public override EditorControlType EditorControlType
        {
            get { return EditorControlType.AccessoryControl; }
        }

        #region Dispose Methods

        protected override void Dispose(bool disposing)
        {

            // Only managed disposal releases the switch, and the field is cleared afterward.
            if (disposing && editor != null)
            {
                editor.Dispose();

                editor = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
