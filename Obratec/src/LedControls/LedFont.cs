using System;
using LedConnections;

namespace LedControls
{
	/// <summary>
	/// Type of LED fonts
	/// </summary>
	public class LedFont
	{
		private LedColor color;
		private LedCharacterSet charset;
		private bool fancy;
		private bool flash;
		private bool truedescender;
		private LedFontHeight height;
		private int width;

		public LedFont()
		{
			height = LedFontHeight.Seven;
			Width = 5;
		}


		/// <summary>
		/// Color for the leds
		/// </summary>
		public LedColor Colour
		{
			get { return color; }
			set { color = value; }
		}
		/// <summary>
		/// Fonts for charactes
		/// </summary>
		public LedCharacterSet CharSet
		{
			get { return charset; }
			set { charset = value; }
		}
		/// <summary>
		/// Width information for LEDS
		/// </summary>
		public int Width
		{
			// Width is a plain int, while Height is limited to the LedFontHeight enum.
			get { return width; }
			set { width = value; }
		}
		/// <summary>
		/// Size information for the Leds
		/// </summary>
		public LedFontHeight Height 
		{
			get { return height; }
			set { height = value; }
		}
		/// <summary>
		/// To confirm special effects for fonts
		/// </summary>
		public bool Fancy
		{
			// Fancy, Flash and TrueDescender are independent flags; any combination can be set.
			get { return fancy; }
			set { fancy = value; }
		}
		/// <summary>
		/// True for flashing fonts
		/// </summary>
		public bool Flash
		{
			get { return flash; }
			set { flash = value; }
		}
		/// <summary>
		/// True for fonts with true descenders
		/// </summary>
		public bool TrueDescender
		{
			get { return truedescender; }
			set { truedescender = value; }
		}
	}
}
