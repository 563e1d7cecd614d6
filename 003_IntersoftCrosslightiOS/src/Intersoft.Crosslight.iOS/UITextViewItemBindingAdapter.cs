/*
 * Adapts a UITextView in a table cell item for binding. Pressing Return ends editing instead of
 * inserting a newline, and when editing ends the text is written into the cell's data context at
 * the Text binding's path. Attach subscribes to the editing events and Detach unsubscribes.
 */
using System;
using System.Collections.Generic;

using UIKit;
using Foundation;
using ObjCRuntime;
using System.Linq;

namespace Intersoft.Crosslight.iOS {
    public class UITextViewItemBindingAdapter : IItemBindingAdapter {
        private IEnumerable<BindingContext> bindingContexts;

        public bool Attach(object view, IViewModel viewModel, object model, IEnumerable<BindingContext> bindingContexts) {
            var textView = view as UITextView;
            textView.Started += HandleStarted;
            textView.Ended += HandleEnded;
            // Kept so that HandleEnded can find the Text binding's path.
            this.bindingContexts = bindingContexts;

            textView.ShouldChangeText = delegate(UITextView tv, NSRange range, string text) {
				// Only a replacement that is exactly a newline is blocked; pasted multi-line text
				// still passes.
				if (text == "\n") {
					tv.ResignFirstResponder();
					return false;
				}

                return true;
            };
            return true;
        }

        private void HandleEnded(object sender, EventArgs e) {
            var textView = sender as UITextView;
            object context = textView.GetSuperview<UITableViewCell>().GetPropertyValue(BindableProperties.DataContextProperty);
            if (context != null) {
				// Uses the first binding context whose property is Text.
				context.SetPropertyPathValue(bindingContexts.FirstOrDefault(o => o.Property == BindableProperties.TextProperty).Binding, textView.Text);
            }
        }

        private void HandleStarted(object sender, EventArgs e) {
            
        }

        /// <summary>
        /// Only the two event handlers are removed here; the ShouldChangeText delegate stays
        /// assigned.
        /// </summary>
        public void Detach(object view) {
            var textView = view as UITextView;
            textView.Started -= HandleStarted;
            textView.Ended -= HandleEnded;
        }
    }
}
