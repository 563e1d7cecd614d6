/*
 * Hosts a segmented control in the navigation bar title, with one segment per view model item, and
 * shows the child view controller that belongs to the selected segment. InitializeView builds the
 * segments and calls OnSegmentedControlValueChanged for the starting index. That method finds or
 * creates the target controller, switches to it, then pushes the selection, parent link and
 * navigation data into the view models. A view model change to SelectedIndex comes back through
 * OnViewModelPropertyChanged and follows the same path. The active controller and index are set
 * immediately for the first controller and only in the transition's completion handler after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// iOS Segmented Bar Controller
    /// </summary>
    public class UISegmentedBarController<TViewModel> : UIViewController<TViewModel>
        where TViewModel : class, IMultiPageViewModel
    {
        private UISegmentedControl _segmentedControl;
        private UIViewController _activeViewController;
        /// <summary>
        /// -1 means no controller is shown yet; SwitchViewController compares new indexes against
        /// this to choose the slide direction.
        /// </summary>
        private int _activeIndex = -1;
        /// <summary>
        /// Cache keyed by segment index, holding only controllers created by
        /// OnSegmentedControlValueChanged; controllers found among ChildViewControllers are not
        /// stored here.
        /// </summary>
        private readonly Dictionary<int, UIViewController> _subViewControllers = new Dictionary<int, UIViewController>();

        public UISegmentedBarController() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UISegmentedBarController&lt;TViewModel&gt;" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public UISegmentedBarController(TViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Gets a reference to the segmented control.
        /// </summary>
        /// <value>The segmented control.</value>
        public UISegmentedControl SegmentedControl
        {
            get { return _segmentedControl; }
        }

        /// <summary>
        /// Gets a reference to the active view controller.
        /// </summary>
        /// <value>The active view controller.</value>
        public UIViewController ActiveViewController
        {
            get { return _activeViewController; }
        }

        /// <summary>
        /// Gets the active index.
        /// </summary>
        /// <value>The active index.</value>
        public int ActiveIndex
        {
            get { return _activeIndex; }
        }

        /// <summary>
        /// The base value None makes every switch run with zero animation duration; subclasses
        /// override this to get Slide or Fade.
        /// </summary>
        public virtual ViewTransitionMode TransitionMode
        {
            get
            {
                return ViewTransitionMode.None;
            }
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        protected override void InitializeView()
        {
            base.InitializeView();

            _segmentedControl = new UISegmentedControl(new CGRect(0, 0, 0, 30));

            foreach (var item in ViewModel.Items)
            {
                // Inserting at NumberOfSegments appends, so segment indexes match the order of
                // ViewModel.Items, which the ElementAt lookups rely on.
                _segmentedControl.InsertSegment(item.Title, _segmentedControl.NumberOfSegments, false);

                // The image goes on the segment just appended, at NumberOfSegments - 1.
                if (!string.IsNullOrEmpty(item.Image))
                    _segmentedControl.SetImage(UIImage.FromBundle(item.Image), _segmentedControl.NumberOfSegments - 1);
            }

            _segmentedControl.ValueChanged += new EventHandler(HandleSegmentedControlValueChanged);
            _segmentedControl.SelectedSegment = ViewModel.SelectedIndex;
            View.BackgroundColor = UIColor.Clear;

            //Invoke the change in order to set the first screen.
            OnSegmentedControlValueChanged(ViewModel.SelectedIndex);

            NavigationItem.TitleView = _segmentedControl;
        }

        /// <summary>
        /// Called when the view is about to be disposed.
        /// </summary>
        protected override void OnViewDisposed()
        {
            base.OnViewDisposed();

            // The null check covers disposal before InitializeView has created the control.
            if (_segmentedControl != null)
                _segmentedControl.ValueChanged -= new EventHandler(HandleSegmentedControlValueChanged);
        }

        /// <summary>
        /// Called when the value on the control change.
        /// </summary>
        /// <param name="newIndex">The new index.</param>
        protected virtual void OnSegmentedControlValueChanged(int newIndex)
        {
            UIViewController toViewController = null;

            // Lookup order is the cache, then an existing child of the target type, then a new
            // instance built with the parameterless constructor, which is then cached.
            if (_subViewControllers.ContainsKey(newIndex))
            {
                toViewController = _subViewControllers[newIndex];
            }
            else
            {
                var item = ViewModel.Items.ElementAt(newIndex);

                Type type = ApplicationManager.FindViewContextType(item.Target);

                // A matching child is reused but not cached, so every later switch to this index
                // repeats this search.
                toViewController = ChildViewControllers.FirstOrDefault(o => o.GetType() == type);

                if (toViewController == null)
                {
                    toViewController = Activator.CreateInstance(type) as UIViewController;

                    _subViewControllers.Add(newIndex, toViewController);
                }
            }

            // The result is used below without a null check, so each target controller type has to
            // implement ISupportViewModel.
            var viewController = toViewController as ISupportViewModel;

            // The switch runs before the view model is updated; with an animation, ActiveIndex
            // still holds the old index while these lines run.
            SwitchViewController(toViewController, newIndex);

            ViewModel.SelectedIndex = newIndex;
            ViewModel.SelectedViewModel = viewController.ViewModel;

            var navigable = viewController.ViewModel as INavigable;

            var child = viewController.ViewModel as IChildViewModel;

            if (child != null)
                child.ParentViewModel = ViewModel;

            if (navigable != null)
            {
                // The parameter is looked up by the view model's type, matching against each
                // item's Target.Type.
                var navigation = GetNavigationParameter(viewController.ViewModel.GetType());
                var parameter = new NavigatedParameter { Data = navigation.Data, NavigationMode = navigation.NavigationMode, Sender = ViewModel };

                // Without explicit data, the target receives the item for its own segment.
                if (parameter.Data == null)
                    parameter.Data = ViewModel.Items.ElementAt(newIndex);

                navigable.Navigated(parameter);
            }
        }

        /// <summary>
        /// Called when a property of the view model has changed.
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                int index = ViewModel.SelectedIndex;

                // Stops re-entry: OnSegmentedControlValueChanged sets ViewModel.SelectedIndex,
                // which raises this event again. Because the segmented control already shows that
                // index, the second check ends the loop even while ActiveIndex still lags during
                // an animation.
                if (ActiveIndex != index && SegmentedControl.SelectedSegment != index)
                {
                    SegmentedControl.SelectedSegment = index;
                    OnSegmentedControlValueChanged(index);
                }
            }

            base.OnViewModelPropertyChanged(e);
        }

        /// <summary>
        /// Switches the view controller.
        /// </summary>
        /// <param name="viewController">The view controller.</param>
        /// <param name="index">The index.</param>
        protected virtual void SwitchViewController(UIViewController viewController, int index)
        {
            // Reselecting the segment that is already shown does nothing.
            if (ActiveViewController == viewController)
                return ;

            var width = View.Bounds.Width;
            var height = View.Bounds.Height;

            var animationDuration = 0.2;
            // The new view fills the host bounds and resizes with it.
            viewController.View.Frame = new CGRect(0, 0, width, height);
            viewController.View.AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;

            if (ActiveViewController != null)
            {
                var added = false;
                // Only controllers that are not yet children are added, and the added flag limits
                // DidMoveToParentViewController to those.
                if (!ChildViewControllers.Contains(viewController))
                {
                    AddChildViewController(viewController);
                    added = true;
                }

                // Slide starts the new view off screen on the side it comes from. For example,
                // with width 320 and a move from index 0 to 2, the new view starts at x=320 and
                // the old one moves to x=-320.
                if (TransitionMode == ViewTransitionMode.Slide)
                {
                    if (index > _activeIndex)
                    {
                        viewController.View.Frame = new CGRect(width, 0, width, height);
                    }
                    else
                    {
                        viewController.View.Frame = new CGRect(0 - width, 0, width, height);
                    }
                }
                else if (TransitionMode == ViewTransitionMode.Fade)
                {
                    viewController.View.Alpha = 0;
                }
                else
                {
                    // Any other mode swaps the views with no animation.
                    animationDuration = 0;
                }

                Transition(ActiveViewController, viewController, animationDuration,
                    UIViewAnimationOptions.CurveEaseIn | UIViewAnimationOptions.LayoutSubviews,
                    delegate
                    {
                        if (TransitionMode == ViewTransitionMode.Slide)
                        {
                            if (index > _activeIndex)
                            {
                                ActiveViewController.View.Frame = new CGRect(0 - width, 0, width, height);
                                viewController.View.Frame = new CGRect( 0, 0, width, height);
                            }
                            else
                            {
                                ActiveViewController.View.Frame = new CGRect(width, 0, width, height);
                                viewController.View.Frame = new CGRect(0, 0, width, height);
                            }
                        }
                        else if (TransitionMode == ViewTransitionMode.Fade)
                        {
                            ActiveViewController.View.Alpha = 0;
                            viewController.View.Alpha = 1;
                        }
                    },
                    delegate(bool completionHandler)
                    {
                        if (added)
                            viewController.DidMoveToParentViewController(this);

                        // The state is updated only here, so the animation block above still
                        // compares index against the previous _activeIndex.
                        _activeViewController = viewController;
                        _activeIndex = index;
                    });
            }
            else
            {
                AddChildViewController(viewController);
                View.AddSubview(viewController.View);
                viewController.DidMoveToParentViewController(this);
                _activeViewController = viewController;
                _activeIndex = index;
            }
        }

        /// <summary>
        /// Handles the segmented control value changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void HandleSegmentedControlValueChanged(object sender, EventArgs e)
        {
            OnSegmentedControlValueChanged((int)_segmentedControl.SelectedSegment);
        }

        /// <summary>
        /// Returns the Parameter of the first item whose Target.Type equals targetType, or null
        /// when no item matches.
        /// </summary>
        private NavigationParameter GetNavigationParameter(Type targetType)
        {
            foreach (var item in ViewModel.Items)
            {
                if (item.Target != null)
                {
                    if (item.Target.Type == targetType)
                        return item.Target.Parameter;
                }
            }

            return null;
        }
    }
}
