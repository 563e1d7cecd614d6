using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Foundation;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Input;
using WatchKit;
using BindingExpression = Intersoft.Crosslight.Runtime.BindingExpression;
using BindingMode = Intersoft.Crosslight.Runtime.BindingMode;

namespace Intersoft.Crosslight.iOS.Watch
{
    [KeepAlive]
    public class WKTableSelectionSettings
    {
        public string SelectedStateImage { get; set; }

        public string NormalStateImage { get; set; }

        public StyleAttributes SelectedStyle { get; set; }
    }
}
