/*
 * Styles a table cell from the appearance that the owning controller exposes through
 * ITableViewController, doing nothing when that interface or its appearance is missing. Title and
 * detail label fonts, colors and shadows are copied first, then the plain title and detail colors,
 * then the cell background. A selected-background view tagged with BackgroundViewTag is built once
 * per cell, so a reused cell that already carries it is left alone. IsOS8 picks a
 * UIVisualEffectView or UIColor-backed view, otherwise a UIBlurView.
 */
using System.Drawing;

using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public static class UITableViewControllerExtensions
	{
        /// <summary>
        /// Marks selected-background views built here so later calls on the same cell can recognise
        /// them and skip rebuilding.
        /// </summary>
        private const int BackgroundViewTag = 110;

		public static void ApplyTableCellAppearance(this UITableViewController viewController, UITableViewCell cell)
		{
			var viewOwner = viewController as ITableViewController;
			
			if (viewOwner == null)
				return;

            var appearance = viewOwner.Appearance;

            if (appearance == null)
                return;

			if (cell.TextLabel != null && appearance.TitleTextAttributes != null)
			{
				if (appearance.TitleTextAttributes.Font != null)
					cell.TextLabel.Font = appearance.TitleTextAttributes.Font;

				if (appearance.TitleTextAttributes.TextColor != null)
					cell.TextLabel.TextColor = appearance.TitleTextAttributes.TextColor;

				if (appearance.TitleTextAttributes.TextShadowColor != null)
					cell.TextLabel.ShadowColor = appearance.TitleTextAttributes.TextShadowColor;

				// The shadow offset is always assigned, even when no shadow color was given, so
				// the cell takes whatever offset the attributes carry.
				cell.TextLabel.ShadowOffset = new CGSize(
						appearance.TitleTextAttributes.TextShadowOffset.Horizontal,
						appearance.TitleTextAttributes.TextShadowOffset.Vertical);
			}

			if (cell.DetailTextLabel != null && appearance.DetailTextAttributes != null)
			{
				if (appearance.DetailTextAttributes.Font != null)
					cell.DetailTextLabel.Font = appearance.DetailTextAttributes.Font;

				if (appearance.DetailTextAttributes.TextColor != null)
					cell.DetailTextLabel.TextColor = appearance.DetailTextAttributes.TextColor;

				if (appearance.DetailTextAttributes.TextShadowColor != null)
					cell.DetailTextLabel.ShadowColor = appearance.DetailTextAttributes.TextShadowColor;

				cell.DetailTextLabel.ShadowOffset = new CGSize(
					appearance.DetailTextAttributes.TextShadowOffset.Horizontal,
					appearance.DetailTextAttributes.TextShadowOffset.Vertical);
			}

			// Runs after the attribute block, so a set TitleTextColor wins over
			// TitleTextAttributes.TextColor; the detail color below follows the same order.
			if (cell.TextLabel != null && appearance.TitleTextColor != null)
				cell.TextLabel.TextColor = appearance.TitleTextColor;

			if (cell.DetailTextLabel != null && appearance.DetailTextColor != null)
				cell.DetailTextLabel.TextColor = appearance.DetailTextColor;

            if (appearance.CellBackgroundColor != null)
                cell.BackgroundColor = appearance.CellBackgroundColor;

			// A view is built only when a selected color or blur is asked for and the cell has no
			// selected background, or has one without tag 110.
			if ((appearance.CellSelectedBackgroundColor != null ||
				appearance.CellSelectedBackgroundBlurEnabled) &&
				(cell.SelectedBackgroundView == null ||
				 (cell.SelectedBackgroundView != null && cell.SelectedBackgroundView.Tag != BackgroundViewTag)))
			{
				if (viewController.IsOS8())
				{
                    if (appearance.CellSelectedBackgroundBlurEnabled)
                    {
                        UIBlurEffect blurEffect = UIBlurEffect.FromStyle(UIBlurEffectStyle.Light);

                        // Black gets the dark blur style; every other color, including none, keeps
                        // the light style, and the color itself is not applied on this path.
                        if (appearance.CellSelectedBackgroundColor == UIColor.Black)
                            blurEffect = UIBlurEffect.FromStyle(UIBlurEffectStyle.Dark);

                        UIVisualEffectView backgroundView = new UIVisualEffectView(blurEffect);

                        backgroundView.Tag = BackgroundViewTag;
                        backgroundView.Frame = cell.Frame;

                        cell.SelectedBackgroundView = backgroundView;
                    }
                    else {
                        UIView backgroundView = new UIView(cell.Frame);

                        backgroundView.Tag = BackgroundViewTag;
						backgroundView.BackgroundColor = appearance.CellSelectedBackgroundColor;

      					cell.SelectedBackgroundView = backgroundView;
                    }
				}
                else {
                    var backgroundView = new UIBlurView(cell.Frame);

					backgroundView.IsBlurEnabled = appearance.CellSelectedBackgroundBlurEnabled;
					backgroundView.Tag = BackgroundViewTag;

					if (backgroundView.IsBlurEnabled)
					{
						// With blur on, no color or clear gives a light blur and black a dark
						// blur; any other color is set as the background color instead of a style.
						if (appearance.CellSelectedBackgroundColor == null ||
							appearance.CellSelectedBackgroundColor == UIColor.Clear)
							backgroundView.BlurBackgroundStyle = BlurBackgroundStyle.Light;
						else if (appearance.CellSelectedBackgroundColor == UIColor.Black)
							backgroundView.BlurBackgroundStyle = BlurBackgroundStyle.Dark;
						else
							backgroundView.BackgroundColor = appearance.CellSelectedBackgroundColor;
					}
					else
						backgroundView.BackgroundColor = appearance.CellSelectedBackgroundColor;

					cell.SelectedBackgroundView = backgroundView;
				}
			}
		}
	}
}
