/*
 * Carries what an image picker returned: the string id of the chosen command and the media picker
 * result. Both keep their type defaults until set.
 */
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.Forms
{
    public class ImagePickerResultParameter
    {
        #region Private members

        private string selectedCommandId;
        private MediaPickerResult result;

        #endregion

        #region Public properties

        public string SelectedCommandId
        {
            get { return this.selectedCommandId; }
            set { this.selectedCommandId = value; }
        }

        public MediaPickerResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        #endregion
    }
}
