// Stand-in for an LED sign: the device that LedControls.LedDisplay writes to through the line
// frames of LedInternal. It reads the frames AlphaProtocol produces (five NULs, SOH, type 'Z', the
// address in two hex digits, STX, command code, file label, data, EOT), keeps its memory (text and
// string files as laid out by the memory configuration), its clock, speaker and the tones it
// sounded, and answers the reads.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace LedSignStandIn
{
	/// <summary>
	/// A tone the sign sounded: its kind code, frequency, duration and repetitions.
	/// </summary>
	public class SignTone
	{
		public char Kind;
		public int Frequency;
		public int Duration;
		public int Repetitions;

		public override string ToString()
		{
			return Kind + " " + Frequency + "/" + Duration + "/" + Repetitions;
		}
	}

	/// <summary>
	/// The sign. Receive takes the bytes of the link and returns the answers to send back.
	/// </summary>
	public class LedSign
	{
		private const byte SOH = 0x01, STX = 0x02, ETX = 0x03, EOT = 0x04;

		/// <summary>
		/// One file of the sign's memory.
		/// </summary>
		private class SignFile
		{
			public byte Type;
			public int Size;
			public byte[] Content = new byte[0];
		}

		private ArrayList _pending = new ArrayList();
		private SortedList _files = new SortedList();
		private ArrayList _tones = new ArrayList();

		public int Address;
		public int FirmWare = 4;
		public DateTime ReleaseDate = new DateTime(2005, 3, 1);
		public string Time = "";
		public int TimeFormat = 24;
		public bool Speaker = true;
		public char DisplayMode;
		/// <summary>
		/// Frames refused: malformed, of another type, or for a file not laid out in memory.
		/// </summary>
		public int Rejected;

		/// <summary>
		/// Raised after a frame changed the sign.
		/// </summary>
		public event EventHandler Changed;

		public LedSign(int address)
		{
			Address = address;
		}

		public SignTone[] Tones
		{
			get { lock (this) return (SignTone[])_tones.ToArray(typeof(SignTone)); }
		}

		/// <summary>
		/// Takes bytes from the link; each EOT ends a frame. Returns the answers to the reads.
		/// </summary>
		public byte[] Receive(byte[] data, int count)
		{
			ArrayList answers = new ArrayList();
			bool changed = false;
			lock (this)
			{
				for (int i = 0; i < count; i++)
				{
					if (data[i] != EOT)
					{
						_pending.Add(data[i]);
						continue;
					}
					byte[] frame = (byte[])_pending.ToArray(typeof(byte));
					_pending.Clear();
					try
					{
						changed |= Execute(frame, answers);
					}
					catch (Exception)
					{
						// A frame whose data does not parse.
						Rejected++;
					}
				}
			}
			if (changed && Changed != null)
				Changed(this, EventArgs.Empty);
			return (byte[])answers.ToArray(typeof(byte));
		}

		/// <summary>
		/// Runs one frame (without its EOT); true when it changed the sign.
		/// </summary>
		private bool Execute(byte[] frame, ArrayList answers)
		{
			int start = 0;
			while (start < frame.Length && frame[start] == 0x00)
				start++;
			int address;
			if (frame.Length - start < 7 || frame[start] != SOH || frame[start + 1] != 'Z' || frame[start + 4] != STX
				|| !int.TryParse(Encoding.ASCII.GetString(frame, start + 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
			{
				Rejected++;
				return false;
			}
			if (address != 0 && address != Address)
				return false;
			byte command = frame[start + 5];
			byte label = frame[start + 6];
			byte[] data = new byte[frame.Length - start - 7];
			Array.Copy(frame, start + 7, data, 0, data.Length);
			string text = Encoding.ASCII.GetString(data);
			SignFile file = (SignFile)_files[label];
			switch ((char)command)
			{
				case 'A':
				case 'G':
					if (file == null || file.Type != (command == 'A' ? 'A' : 'B'))
					{
						Rejected++;
						return false;
					}
					file.Content = new byte[Math.Min(data.Length, file.Size)];
					Array.Copy(data, file.Content, file.Content.Length);
					return true;
				case 'B':
				case 'H':
					Answer(answers, command == 'B' ? 'A' : 'G', label, file == null ? "" : Encoding.ASCII.GetString(file.Content));
					return false;
				case 'E':
					return Special(label, data, text);
				case 'F':
					Answer(answers, 'E', label, ReadSpecial(label));
					return false;
			}
			Rejected++;
			return false;
		}

		private bool Special(byte label, byte[] data, string text)
		{
			switch (label)
			{
				case 0x20:
					Time = text.Substring(0, 2) + ":" + text.Substring(2, 2);
					return true;
				case 0x21:
					Speaker = text == "A";
					return true;
				case 0x24:
					if (data.Length == 0)
						_files.Clear();
					for (int i = 0; i + 6 <= data.Length; i += 6)
					{
						SignFile file = new SignFile();
						file.Type = data[i + 1];
						file.Size = int.Parse(text.Substring(i + 2, 4), NumberStyles.HexNumber);
						_files[data[i]] = file;
					}
					return true;
				case 0x27:
					TimeFormat = text == "S" ? 12 : 24;
					return true;
				case 0x28:
					if (!Speaker)
						return false;
					SignTone tone = new SignTone();
					tone.Kind = text[0];
					tone.Frequency = int.Parse(text.Substring(1, 2), NumberStyles.HexNumber);
					tone.Duration = int.Parse(text.Substring(3, 1), NumberStyles.HexNumber);
					tone.Repetitions = int.Parse(text.Substring(4, 1), NumberStyles.HexNumber);
					_tones.Add(tone);
					return true;
				case 0x2B:
					Address = int.Parse(text, NumberStyles.HexNumber);
					return true;
			}
			Rejected++;
			return false;
		}

		private string ReadSpecial(byte label)
		{
			switch (label)
			{
				case 0x20: return Time.Replace(":", "");
				case 0x2A: return FirmWare.ToString();
				case 0x2B: return Address.ToString("X2");
				case 0x2E: return ReleaseDate.ToString("yyyyMMdd");
			}
			return "";
		}

		private void Answer(ArrayList answers, char command, byte label, string data)
		{
			answers.AddRange(new byte[] { 0, 0, 0, 0, 0, SOH, (byte)'0' });
			answers.AddRange(Encoding.ASCII.GetBytes(Address.ToString("X2")));
			answers.Add(STX);
			answers.Add((byte)command);
			answers.Add(label);
			answers.AddRange(Encoding.ASCII.GetBytes(data));
			answers.Add(ETX);
			answers.Add(EOT);
		}

		/// <summary>
		/// What the lines show: the text files in label order, with the string files they call,
		/// one entry per line. Mode and colour codes are taken, not shown.
		/// </summary>
		public string[] Lines
		{
			get
			{
				lock (this)
				{
					ArrayList lines = new ArrayList();
					StringBuilder line = new StringBuilder();
					foreach (SignFile file in _files.Values)
					{
						if (file.Type != 'A')
							continue;
						byte[] text = file.Content;
						for (int i = 0; i < text.Length; i++)
						{
							switch (text[i])
							{
								case 0x1B:
									if (++i < text.Length)
										DisplayMode = (char)text[i];
									break;
								case 0x1C:
									i++;
									break;
								case 0x10:
									SignFile called = ++i < text.Length ? (SignFile)_files[text[i]] : null;
									if (called != null && called.Type == 'B')
										line.Append(Encoding.ASCII.GetString(called.Content));
									break;
								case 0x0D:
									lines.Add(line.ToString());
									line.Length = 0;
									break;
								default:
									if (text[i] >= 0x20)
										line.Append((char)text[i]);
									break;
							}
						}
						lines.Add(line.ToString());
						line.Length = 0;
					}
					return (string[])lines.ToArray(typeof(string));
				}
			}
		}

		/// <summary>
		/// Lines, clock and tones in a few text lines.
		/// </summary>
		public string Describe()
		{
			StringBuilder text = new StringBuilder();
			string[] lines = Lines;
			for (int i = 0; i < lines.Length; i++)
				text.AppendLine("line " + (i + 1) + ": [" + lines[i] + "]");
			text.AppendLine("time: " + Time + " (" + TimeFormat + " h), speaker " + (Speaker ? "on" : "off") + ", address " + Address);
			foreach (SignTone tone in Tones)
				text.AppendLine("tone: " + tone);
			return text.ToString();
		}
	}
}
