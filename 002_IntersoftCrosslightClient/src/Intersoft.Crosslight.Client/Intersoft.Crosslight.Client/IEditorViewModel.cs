/*
 * An editor view model exposing its form metadata type, dirty and new-item flags, and save and
 * cancel commands.
 */
using System;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight
{
    public interface IEditorViewModel
    {
        Type FormMetadataType { get; }

        bool IsDirty { get; set; }

        bool IsNewItem { get; set; }

        DelegateCommand SaveCommand { get; set; }

        DelegateCommand CancelCommand { get; set; }
    }
}
