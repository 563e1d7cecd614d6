namespace Intersoft.Crosslight.Drawing
{
	/// <summary>
	/// An ARGB color; the default value is the empty color.
	/// </summary>
	public struct Color
	{
		private readonly uint argb;
		private readonly bool isSet;

		private Color(uint argb)
		{
			this.argb = argb;
			this.isSet = true;
		}

		public byte A
		{
			get { return (byte)(argb >> 24); }
		}

		public byte R
		{
			get { return (byte)(argb >> 16); }
		}

		public byte G
		{
			get { return (byte)(argb >> 8); }
		}

		public byte B
		{
			get { return (byte)argb; }
		}

		/// <summary>
		/// Gets whether the color has not been set.
		/// </summary>
		public bool IsEmpty
		{
			get { return !isSet; }
		}

		public static Color FromUInt32(uint argb)
		{
			return new Color(argb);
		}

		/// <summary>
		/// Creates a color from "#RRGGBB" or "#AARRGGBB".
		/// </summary>
		public static Color FromHex(string hex)
		{
			hex = hex.TrimStart('#');
			var value = uint.Parse(hex, System.Globalization.NumberStyles.HexNumber);

			return new Color(hex.Length <= 6 ? value | 0xff000000 : value);
		}
	}
}
