/*
 * Describes what a driver offers. ElementControl names a physical control and tests its
 * ControlType bits. Function describes a callable action with its control type, parameters and
 * feedback flag. Function.Clone returns a copy that gets its own Descriptor container and a
 * ParameterList from clone().
 */
using System;
using System.Text;

using QuaraRix.Shared.Parameters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QuaraRix.Shared
{
    [Serializable]
    public class ElementControl
    {
        public String ID;
        public ControlType Type;
        public Boolean Feedback;

        public ElementControl(String id, ControlType type, Boolean feedback = false)
        {
            ID = id;
            Type = type;
            Feedback = feedback;
        }

        /// <summary>
        /// ControlType is tested as bit flags, so a control whose Type combines Button and Fader
        /// answers true to both IsButtonType and IsFaderType.
        /// </summary>
        public bool IsButtonType() { return (Type & ControlType.Button) != 0; }
        public bool IsFaderType() { return (Type & ControlType.Fader) != 0; }
        public bool IsEncoderType() { return (Type & ControlType.Encoder) != 0; }
    }

    [Serializable]
    public class Function
    {
        public String ID { get; set; }

        public String Description { get; set; }

        /// <summary>
        /// Json.NET writes and reads this enum by its member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ControlType ControlType { get; set; }

        public ParametersList ParameterList { get; set; }

        public ParameterDescriptor Descriptor { get; set; }

        public Boolean ProvidesFeedback { get; set; }

        public Function(String functionID, String desc, ControlType controlType, ParameterDescriptor paramDescriptor = null, ParametersList parameters = null, Boolean providesFeedback = false)
        {
            ID = functionID;
            Description = desc;
            ControlType = controlType;
            ParameterList = parameters;
            Descriptor = paramDescriptor;
            ProvidesFeedback = providesFeedback;
        }

        public override string ToString()
        {
            return ID;
        }

        public Function Clone()
        {
            // Starts with null parameters and feedback false, then fills each one below, copying
            // the descriptor entry by entry into a new ParameterDescriptor.
            Function f = new Function(ID, Description, ControlType, null, null, false);
            if (ParameterList != null) { f.ParameterList = ParameterList.clone(); }
            if (Descriptor != null) {
                f.Descriptor = new ParameterDescriptor();
                foreach (String key in Descriptor.Keys) {
                    f.Descriptor[key] = Descriptor[key];
                }
            }
            f.ProvidesFeedback = ProvidesFeedback;       
            return f;
        }
    }
}
