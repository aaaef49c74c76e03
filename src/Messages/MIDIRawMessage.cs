/*
 * Raw MIDI payload: a longData byte array and a shortData unsigned integer.
 */
namespace QuaraRix.Shared.Messages 
{
    public class MIDIRawMessage
    {
        public byte[] longData;

        public uint shortData;
        
        public MIDIRawMessage(){}
    }
}
