/*
 * Control event kinds, numbered from zero in order; inserting a member renumbers the ones after
 * it.
 */
using System;

namespace QuaraRix.Shared 
{
    [Serializable]
	public enum ControlEventType
	{
		ButtonPressed = 0, 
		ButtonReleased, 
		FaderMoved, 
		FaderTouch, 
		EncoderMoved, 
		AxisMoved, 
		SelectorChanged,
		Signal,
		TimecodeSync,
		DMXSync,
        MIDIData,
        PoseUpdate,
	}
}
