/*
 * Flag set of control kinds; the powers of two combine, so Button | Fader is 3.
 */
using System;

namespace QuaraRix.Shared 
{
    [Serializable]
    [Flags]
	public enum ControlType
	{
		None = 0, 
		Button = 1, 
		Fader = 2, 
		Encoder = 4, 
		Axis = 8, 
		Selector = 16,
		Signal = 32,
		TimecodeSync = 64,
		DMXSync = 128,
		MIDIData = 256,
        Pose = 512
	}
}
