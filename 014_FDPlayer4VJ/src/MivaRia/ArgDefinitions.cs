/*
 * Enumerations for MIDI text detail and MIDI activation state.
 */
using Sanford.Multimedia.Midi;


namespace MivaRia
{
	public enum eMidiText
	{
		OnlyCode,
		CodeAndChannel,
		CodeAndData,
		All
	}

	public enum eMidiState
	{
		Off,
		Activated,
		Prepared,
		Playing
	}
}
