/*
 * Reads the Text, Value, Enabled, Hidden, Alpha and Image members of several UIKit controls, and
 * writes to Value and Image, inside a constructor. Each access counts as a static reference to
 * that member, so static analysis such as the Xamarin linker sees the members used by
 * property-name bindings as in use.
 */
using Intersoft.Crosslight.Bindings;
using Intersoft.Crosslight;
using UIKit;
using Foundation;


namespace Intersoft.Crosslight.iOS
{
	#region Mapping UIView property bindings
#pragma warning disable 168,219,1591

	public class iOSLinker
	{
		public iOSLinker()
		{
            UITextView aTextView = null;

            // UI
            UITextField aTextField = null;
            UISlider aSlider = null;
            UIStepper aStepper = null;
            UILabel aLabel = null;
            UIButton aButton = null;
            UIView aView = null;
            UIImageView anImageView = null;

            // The condition reads every listed getter, and the body writes to the Value and Image
            // setters, so each property is referenced in the directions shown here.
            if (!(aTextField.Text != null && aTextView.Text != null && 
                aSlider.Value != 0f && aStepper.Value != 0f && 
                aLabel.Text != null && !aButton.Enabled && 
                !aView.Hidden && ((float)aView.Alpha) != 0f && 
                anImageView.Image != null))
            {
                aSlider.Value = 1f;
                aStepper.Value = 1f;
                anImageView.Image = null;
            }
		}
		
	}
	
#pragma warning restore 168,219,1591
	#endregion
}
