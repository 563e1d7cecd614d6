/*
 * A collection view controller that reports the current selection, kept in SelectedItems on its
 * IListViewModel. When nothing is selected, a centered status label shows NoSelectionStatusText
 * and the navigation title shows TitleText. When items are selected, the label fades out and the
 * title becomes a count formatted from the single- or multiple-selection text. InitializeViewModel
 * subscribes to selection changes if the collection raises them, and Dispose removes that handler.
 * InitializeView builds the label and applies the first status. Grouping is turned off once the
 * view exists.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	public class UISelectionDetailViewController<TViewModel> : UICollectionViewController<TViewModel> where TViewModel : class, IViewModel
	{
		private UILabel lblText;
		private string titleText;
		private string titleSingleSelectionText;
		private string titleMultipleSelectionText;
		private string noSelectionText;

		public UISelectionDetailViewController (string nibName, NSBundle bundle) : base (nibName, bundle)
		{
		}

		public UISelectionDetailViewController (TViewModel viewModel) : base (viewModel)
		{
		}

		public UISelectionDetailViewController (string nibName, NSBundle bundle, TViewModel viewModel)
			: base (nibName, bundle, viewModel)
		{
		}

		/// <summary>
		/// Null until InitializeView has created the label.
		/// </summary>
		public UILabel StatusTextLabel
		{
			get { return lblText; }
		}

		public string TitleText
		{
			get { return titleText; }
			set { titleText = value; }
		}

		public string TitleSingleSelectionText
		{
			get { return titleSingleSelectionText; }
			set { titleSingleSelectionText = value; }
		}

		public string TitleMultipleSelectionText
		{
			get { return titleMultipleSelectionText; }
			set { titleMultipleSelectionText = value; }
		}

		/// <summary>
		/// Read once, when InitializeView creates the label, so setting it later doesn't change the
		/// label's text.
		/// </summary>
		public string NoSelectionStatusText
		{
			get { return noSelectionText; }
			set { noSelectionText = value; }
		}

		protected override void InitializeViewModel()
		{
			base.InitializeViewModel();

			IListViewModel viewModel = ViewModel as IListViewModel;
			// A SelectedItems collection without change notification is shown only once, when the
			// view is initialized.
			INotifyCollectionChanged notifyCollectionChanged = viewModel.SelectedItems as INotifyCollectionChanged;

			if (notifyCollectionChanged != null)
				notifyCollectionChanged.CollectionChanged += OnSelectedItemsCollectionChanged;
		}

		private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IListViewModel viewModel = ViewModel as IListViewModel;
			UpdateSelectionStatus(viewModel.SelectedItems);
		}

		/// <summary>
		/// Removes the handler so the selection collection stops calling back into a disposed
		/// controller. The null check allows disposal when the view model isn't an IListViewModel.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IListViewModel viewModel = ViewModel as IListViewModel;
				INotifyCollectionChanged notifyCollectionChanged = viewModel != null ? viewModel.SelectedItems as INotifyCollectionChanged : null;

				if (notifyCollectionChanged != null)
					notifyCollectionChanged.CollectionChanged -= OnSelectedItemsCollectionChanged;
			}

			base.Dispose(disposing);
		}

		protected override void InitializeView()
		{
			base.InitializeView();

			// The 300 by 44 frame holds two word-wrapped lines. Flexible margins on all sides keep
			// the label centered when the view resizes.
			lblText = new UILabel(new CGRect(0, 0, 300, 44)) {
				AutoresizingMask = UIViewAutoresizing.FlexibleTopMargin | UIViewAutoresizing.FlexibleRightMargin | 
					UIViewAutoresizing.FlexibleBottomMargin | UIViewAutoresizing.FlexibleLeftMargin,
				BackgroundColor = UIColor.Clear,
				TextColor = UIColor.White,
				ShadowColor = UIColor.Black.ColorWithAlpha(0.7f),
				ShadowOffset = new CGSize(1, 1),
				Lines = 2,
				LineBreakMode = UILineBreakMode.WordWrap,
				Text = NoSelectionStatusText,
				TextAlignment = UITextAlignment.Center
			};

			lblText.Center = new CGPoint(View.Bounds.Width / 2, View.Bounds.Height / 2);

			View.AddSubview(lblText);

			UpdateSelectionStatus(((IListViewModel)ViewModel).SelectedItems);
		}

		/// <summary>
		/// After the base creates the view, grouping is disabled on the ObservableCollectionSource,
		/// so items show as one flat list.
		/// </summary>
		protected override void OnViewCreated()
		{
			base.OnViewCreated();

			((ObservableCollectionSource)CollectionSource).EnableGrouping = false;
		}

		/// <summary>
		/// The label's alpha fades over 0.3 seconds rather than switching at once.
		/// </summary>
		private void UpdateSelectionStatus(IList selectedItems)
		{
			if (selectedItems.Count != 0)
			{
				UIView.Animate(0.3, () => StatusTextLabel.Alpha = 0);

				// The count is passed as format argument {0}. For example, "{0} items selected"
				// with 3 items gives "3 items selected".
				if (selectedItems.Count == 1)
					NavigationItem.Title = String.Format(TitleSingleSelectionText, selectedItems.Count);
				else
					NavigationItem.Title = String.Format(TitleMultipleSelectionText, selectedItems.Count);
			}
			else
			{
				UIView.Animate(0.3, () => StatusTextLabel.Alpha = 1);
				NavigationItem.Title = TitleText;
			}
		}
	}
}
