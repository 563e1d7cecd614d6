/*
 * Carries options for opening an image picker: a map of extra commands keyed by string, and a flag
 * for using the default picker. A new instance turns that flag on.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Intersoft.Crosslight.Forms
{
    public class ImagePickerActivateParameter
    {
        #region Private members

        /// <summary>
        /// Null until assigned, so code reading it must handle the case of no custom commands.
        /// </summary>
        private Dictionary<string, ICommand> customCommands;
        private bool useDefaultPicker;

        #endregion

        #region Constructor

        public ImagePickerActivateParameter()
        {
            UseDefaultPicker = true;
        }

        #endregion

        #region Public properties

        public Dictionary<string, ICommand> CustomCommands
        {
            get { return this.customCommands; }
            set { this.customCommands = value; }
        }

        public bool UseDefaultPicker
        {
            get { return this.useDefaultPicker; }
            set { this.useDefaultPicker = value; }
        }
        #endregion
    }
}
