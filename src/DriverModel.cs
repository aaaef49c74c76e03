/*
 * Describes how a driver Function maps to a LUA function: its name, whether it returns a value,
 * and its arguments, each tied to a driver parameter. ValueLUAString turns that parameter's
 * default value into LUA literal text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;



using System.Xml.Schema;

using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;

namespace QuaraRix.Shared
{
    [Serializable]
    public class LUAFunction
    {
        public string LUAFunctionName { get; set; }
        public Function DriverFunction { get; set; }
        public List<LUAFunctionArg> Args { get; set; }
        public bool IsVoid { get; set; } = true;
        public ControlType ControlType { get; set; }

        public LUAFunction() { }
    }

    [Serializable]
    public class LUAFunctionArg
    {
        public string ArgName { get; private set; }
        /// <summary>
        /// The private setters carry JsonProperty so that Json.NET fills them when deserializing.
        /// </summary>
        [JsonProperty]
        public string MappedParameterName { get; private set; }
        [JsonProperty]
        public ParameterDefinition MappedParameter { get; private set; }

        public LUAFunctionArg(string argName, string mappedParamName, ParameterDefinition mappedParam = null)
        {
            ArgName = argName;
            MappedParameterName = mappedParamName;
            MappedParameter = mappedParam;
        }

        public string ValueLUAString
        {
            get
            {
                // Needs MappedParameter to be set. For example, a String default of abc gives
                // 'abc', a Boolean True gives true, and a number gives its ToString text.
                string valStr = MappedParameter.DefaultValue.ToString();
                if (MappedParameter.Type == ParameterType.OneOf || MappedParameter.Type == ParameterType.String)
                {
                    valStr = "'" + valStr + "'";
                }
                if (MappedParameter.Type == ParameterType.Boolean)
                {
                    valStr = valStr.ToLower();
                }

                return valStr;
            }
        }
    }
}
