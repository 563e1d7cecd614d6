/*
 * Binds a UITextView's Text property and pushes edits back to the source when editing ends
 * (Default or LostFocus trigger) or on each change (PropertyChanged trigger). Attach installs
 * shared delegates chosen by the trigger, and Detach removes the Changed handler. Every update
 * goes through UpdateSourceSafe, which tolerates failures.
 */
using UIKit;
using System;


namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Defines a data-binding adapter for the <see cref="UITextView"/> control.
    /// </summary>
    public class UITextViewBindingAdapter : ControlBindingAdapterBase<UITextView>
    {
        /// <summary>
        /// Each delegate is created once and reused for every attached view, so it keeps no
        /// per-view state.
        /// </summary>
        static UITextViewCondition ShouldEndEditingCondition;
        static UITextViewChange ShouldChangeTextChange;

        /// <summary>
        /// Adds the default properties supported by this adapter.
        /// </summary>
        public UITextViewBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.TextProperty, true, true, UpdateSourceTrigger.LostFocus);
        }


        public override void Attach(UITextView obj, BindingContext context)
        {
            var trigger = context.Binding.UpdateSourceTrigger;

            if (context.Property == BindableProperties.TextProperty)
            {
                if (trigger == UpdateSourceTrigger.Default || trigger == UpdateSourceTrigger.LostFocus)
                {
                    // The delegate updates the source and then returns true, so editing is always
                    // allowed to end.
                    obj.ShouldEndEditing = ShouldEndEditingCondition ?? (ShouldEndEditingCondition = tv => { UpdateSourceSafe(tv); return true; });
                }
                else if (trigger == UpdateSourceTrigger.PropertyChanged)
                {
                    obj.ShouldChangeText = ShouldChangeTextChange ?? (ShouldChangeTextChange = (tv, range, text) =>
                    {
                        // Only a lone inserted newline counts as Return, so pasted multi-line text
                        // passes through.
                        var isReturn = text == "\n";

                        if (isReturn && tv.GetPropertyValue<bool>(BindableProperties.HideKeyboardOnReturnProperty))
                        {
                            tv.ResignFirstResponder();

                            // Returning false keeps the newline out of the text once the keyboard
                            // is dismissed.
                            return false;
                        }

                        return true;
                    });

                    obj.Changed += HandleAllEditingEvents;
                }
            }
        }

        public override void Detach(UITextView obj, BindingContext context)
        {
            if (context.Property == BindableProperties.TextProperty)
            {
                // Unsubscribing is a no-op when the LostFocus path never subscribed.
                obj.Changed -= HandleAllEditingEvents;
            }

            base.Detach(obj, context);
        }

        private static void HandleAllEditingEvents(object sender, EventArgs e)
        {
            UpdateSourceSafe(sender);
        }

        private static void UpdateSourceSafe(object sender)
        {
            try
            {
                UpdateSource(sender, BindableProperties.TextProperty);
            }
            catch
            {
                UITextView tv = sender as UITextView;

                var bindingContext = sender.GetBindingContext(BindableProperties.TextProperty);

                // When the update throws, the text is reset to the binding's effective value,
                // except under PropertyChanged, where the typed text stays.
                if (bindingContext != null &&
                    bindingContext.Binding.UpdateSourceTrigger != UpdateSourceTrigger.PropertyChanged)
                {
                    tv.Text = bindingContext.GetEffectiveValue().ToString();
                }
            }
        }
    }
}
