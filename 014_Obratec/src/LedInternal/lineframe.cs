using System;
using System.Collections;
using System.Windows.Forms;
using Obratec.Connections;
using LedControls;
using LedConnections;

namespace LedInternal
{
	/// <summary>
	/// The explicit byte values follow the enum order, starting at 0 for None.
	/// </summary>
	public enum LedFileType {
		None = 0x00,
		Text = 0x01,
		String = 0x02,
		Picture = 0x03
	};

	/// <summary>
	/// Protocol contract for one LED display; the file labels handed out by GetFreeLabel are given
	/// back through FreeLabel.
	/// </summary>
	public interface ILedProtocol
	{
		string Name { get; }
		int Address	{ get; set; }
		ArrayList Header { get; }
		/// <summary>
		/// Maps an enum option or a named code to its single protocol byte.
		/// </summary>
		byte Code(System.Enum enumoption);
		byte Code(string codename); 
		byte End();
		byte GetFreeLabel();
		void FreeLabel(byte flabel);
	}	

	/// <summary>
	/// One field held in display memory, with the byte sequences used to set it, read it, configure
	/// memory and call it.
	/// </summary>
	public interface IintField
	{
		byte FileLabel  {get; }

		int Size { get; set; }

		bool Visible { get; set; }

		void SetSize(int size);

		ArrayList SetCode {	get; }

		ArrayList ReadCode { get; }

		string DecodeAnswer(ArrayList answer);

		ArrayList SetMemoryConfigCode { get; }

		ArrayList CallCode { get; }

		void Set();

		/// <summary>
		/// Takes the connection by ref, so the implementation may replace the caller's reference.
		/// </summary>
		void SetConnection(ref ILedConnection connection);
	}
}
