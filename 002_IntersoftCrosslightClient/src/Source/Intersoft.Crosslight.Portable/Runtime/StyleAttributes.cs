/*
 * Groups styling values: background, foreground and border colors, plus a strikethrough flag that
 * can be left null.
 */
using Intersoft.Crosslight.Drawing;
namespace Intersoft.Crosslight
{
	public class StyleAttributes
	{
		
		public Color BackgroundColor
		{
			get; set;
		}
		
		public Color ForegroundColor
		{
			get; set;
		}
		
		public Color BorderColor
		{
			get; set;
		}
		
		public bool? Strikethrough
		{
			get; set;
		}
	}
}
