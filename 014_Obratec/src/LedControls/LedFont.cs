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

		public LedFont()
		{
		}


		/// <summary>
		/// Color for the leds
		/// </summary>
		public LedColor Colour
		{
			// A literal 0 converts implicitly to any enum type, so this yields LedColor's zero
			// value.
			get { return 0; }
			set { }
		}
		/// <summary>
		/// Fonts for charactes
		/// </summary>
		public LedCharacterSet CharSet
		{
			get { return 0; }
			set { }
		}
		/// <summary>
		/// Width information for LEDS
		/// </summary>
		public int Width
		{
			// Width is a plain int, while Height is limited to the LedFontHeight enum.
			get { return 0; }
			set { }
		}
		/// <summary>
		/// Size information for the Leds
		/// </summary>
		public LedFontHeight Height 
		{
			// Returns LedFontHeight's zero value through the implicit conversion of literal 0.
			get { return 0; }
			set { }
		}
		/// <summary>
		/// To confirm special effects for fonts
		/// </summary>
		public bool Fancy
		{
			// Fancy, Flash and TrueDescender are independent flags; any combination can be set.
			get { return true; }
			set { }
		}
		/// <summary>
		/// True for flashing fonts
		/// </summary>
		public bool Flash
		{
			get { return true; }
			set { }
		}
		/// <summary>
		/// True for fonts with true descenders
		/// </summary>
		public bool TrueDescender
		{
			get { return true; }
			set { }
		}
	}
}
