/*
 * One control event as it moves between elements. It holds the element and control that raised it,
 * its ControlEventType, an untyped value whose runtime type depends on that kind, a local-clock
 * creation time in ticks, and the IDs of the elements it has passed. Typed accessors cast the
 * value, the Is* helpers test Type, and Clone gives a copy with its own path lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public class MsgControlEvent : EventArgs, IMsgComm
    {
        // Control that triggered the event (Driver ID, Control ID)
        public string ElementID;
        public string ControlID;
        public ControlEventType Type;

        // Value associated with the event. Basically *any* type.
        // Messages being serialized in JSON *do* survive a round trip.
        public object value;
        /// <summary>
        /// JsonIgnore keeps these getters out of serialization, which would otherwise call them and
        /// fail for events whose value is of another type.
        /// </summary>
        [JsonIgnore]
        public double ValueDouble { get { return Convert.ToDouble(value); } }
        /// <summary>
        /// Each cast throws InvalidCastException when value holds a different type.
        /// </summary>
        [JsonIgnore]
        public TimecodeSyncState ValueTimecodeSync { get { return (TimecodeSyncState)value; } }
        [JsonIgnore]
        public DMXUniverseSync ValueDMXUniverse { get { return (DMXUniverseSync)value; } }
        [JsonIgnore]
        public MIDIRawMessage ValueMIDIData { get { return (MIDIRawMessage)value; } }
        [JsonIgnore]
        public PoseState ValuePose { get { return (PoseState)value; } }

        // Default timestamp when Event Message is being created
        public long Timestamp = DateTime.Now.Ticks;

        // We track where the signal goes, and on what path.
        public List<String> ElementsOnPath = new List<String>();

        // Signal Flow (traced)
        [JsonIgnore]
        public SignalFlow SignalFlow = new SignalFlow();

        /// <summary>
        /// The path lists are copied, but value is shared, so a reference-typed payload such as a
        /// DMXUniverseSync is the same object in both copies.
        /// </summary>
        public MsgControlEvent Clone(){
            return new MsgControlEvent(){
                ElementID = ElementID,
                ControlID = ControlID,
                Timestamp = Timestamp,
                Type = Type,
                value = value,
                ElementsOnPath = new List<String>(ElementsOnPath),
                SignalFlow = this.SignalFlow.Clone()
            };
        }
        public bool IsButtonType()
        {
            return (Type == ControlEventType.ButtonPressed || Type == ControlEventType.ButtonReleased);
        }
        public bool IsButtonPressType()
        {
            return (Type == ControlEventType.ButtonPressed);
        }
        public bool IsButtonReleaseType()
        {
            return (Type == ControlEventType.ButtonReleased);
        }
        public bool IsFaderMoveEvent()
        {
            return (Type == ControlEventType.FaderMoved);
        }
        public bool IsFaderTouchEvent()
        {
            return (Type == ControlEventType.FaderTouch);
        }
        public bool IsEncoderMoveEvent()
        {
            return (Type == ControlEventType.EncoderMoved);
        }
        public bool IsAxisMoveEvent()
        {
            return (Type == ControlEventType.AxisMoved);
        }

    }
}
