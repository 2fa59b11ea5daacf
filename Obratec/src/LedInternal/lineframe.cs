/*
 * Kinds of file in a sign's memory; AlphaLineFrame lays out its text file as Text.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Obratec.Connections;
using LedControls;
using LedConnections;

namespace LedInternal
{
	public enum LedFileType {
		None = 0x00,
		Text = 0x01,
		String = 0x02,
		Picture = 0x03
	};
}
