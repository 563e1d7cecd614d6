/*
 * Converts a Crosslight Color to a UIColor, and treats a UIColor as empty when its CGColor
 * components are all zero.
 */
using System;
using System.Linq;
using UIKit;
using Intersoft.Crosslight.Drawing;

namespace Intersoft.Crosslight.iOS
{
	public static class ColorExtensions
	{
		public static UIColor ToUIColor (this Color color)
		{
			return UIColor.FromRGBA (color.R, color.G, color.B, color.A);
		}
		
		public static bool IsEmpty (this UIColor color)
		{
			// Alpha is one of the components, so opaque black is not empty; a color with no
			// components at all counts as empty, because Any returns false on an empty sequence.
			if (color.CGColor.Components.Any((component) => component != (nfloat)0) == false)
				return true;
				
			return false;
		}
	}
}
