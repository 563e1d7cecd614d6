namespace Intersoft.Crosslight.Mobile
{
	/// <summary>
	/// Represents an Email of the contact model.
	/// </summary>
	public class Email : FrameworkModel
	{
		public EmailType Type { get; set; }

		public string Label { get; set; }

		public string Address { get; set; }
	}
}
