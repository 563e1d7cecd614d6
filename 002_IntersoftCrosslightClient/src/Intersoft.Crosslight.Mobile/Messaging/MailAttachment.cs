/*
 * Describes one mail attachment as a file name, MIME type and raw bytes, set either together
 * through the constructor or one by one after the parameterless one.
 */
namespace Intersoft.Crosslight.Mobile
{
        public class MailAttachment
        {
		public MailAttachment()
		{
		}

		public MailAttachment( string fileName, string mimeType, byte[] data )
		{
			FileName = fileName;
			MimeType = mimeType;
			Data = data;
		}
		
		private string fileName;
		public string FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		private string mimeType;
		public string MimeType
		{
			get
			{
				return this.mimeType;
			}
			set
			{
				this.mimeType = value;
			}
		}

		/// <summary>
		/// The array reference is stored as given, so later changes to the caller's array show
		/// through Data.
		/// </summary>
		private byte[] data;
		public byte[] Data
		{
			get
			{
				return this.data;
			}
			set
			{
				this.data = value;
			}
		}
        }
}
