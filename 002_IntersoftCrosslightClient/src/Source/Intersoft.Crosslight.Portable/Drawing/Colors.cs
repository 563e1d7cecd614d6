namespace Intersoft.Crosslight.Drawing
{
	public sealed class Colors
	{
		Colors() { }

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF000000.
		/// </summary>
		public static Color Black
		{
			get { return Color.FromUInt32(0xff000000); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF0000FF.
		/// </summary>
		public static Color Blue
		{
			get { return Color.FromUInt32(0xff0000ff); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFA52A2A.
		/// </summary>
		public static Color Brown
		{
			get { return Color.FromUInt32(0xffa52a2a); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF00FFFF.
		/// </summary>
		public static Color Cyan
		{
			get { return Color.FromUInt32(0xff00ffff); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFA9A9A9.
		/// </summary>
		public static Color DarkGray
		{
			get { return Color.FromUInt32(0xffa9a9a9); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF808080.
		/// </summary>
		public static Color Gray
		{
			get { return Color.FromUInt32(0xff808080); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF008000.
		/// </summary>
		public static Color Green
		{
			get { return Color.FromUInt32(0xff008000); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFD3D3D3.
		/// </summary>
		public static Color LightGray
		{
			get { return Color.FromUInt32(0xffd3d3d3); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFFF00FF.
		/// </summary>
		public static Color Magenta
		{
			get { return Color.FromUInt32(0xffff00ff); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFFFA500.
		/// </summary>
		public static Color Orange
		{
			get { return Color.FromUInt32(0xffffa500); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FF800080.
		/// </summary>
		public static Color Purple
		{
			get { return Color.FromUInt32(0xff800080); }
		}

		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFFF0000.
		/// </summary>
		public static Color Red
		{
			get { return Color.FromUInt32(0xffff0000); }
		}
		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #00FFFFFF.
		/// </summary>
		public static Color Transparent
		{
			get { return Color.FromUInt32(0x00ffffff); }
		}
		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFFFFFFF.
		/// </summary>
		public static Color White
		{
			get { return Color.FromUInt32(0xffffffff); }
		}
		
		/// <summary>
		/// Gets a system-defined color that has an ARGB value of #FFFFFF00.
		/// </summary>
		public static Color Yellow
		{
			get { return Color.FromUInt32(0xffffff00); }
		}
		
	}
}
