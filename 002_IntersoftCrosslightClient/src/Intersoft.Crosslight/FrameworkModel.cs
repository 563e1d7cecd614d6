/*
 * Base class supplying INotifyPropertyChanged: derived models call OnPropertyChanged from their
 * setters, and outside code can raise the same event through RaisePropertyChanged.
 */
using System.ComponentModel;

namespace Intersoft.Crosslight
{
    public class FrameworkModel : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			// With no subscribers the event is null, so raising is skipped.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}
    }
}
