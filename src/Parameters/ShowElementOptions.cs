/*
 * Describes configurable parameters and holds their current values. A ParameterDescriptor maps
 * names to definitions that give a type, a description, a default, a numeric range or list of
 * choices, and an activation test. Its Generate methods turn each default into a ParameterVar
 * through CreateDynamic and collect the results in a ParametersList. A ParametersList raises
 * ParameterValueChanged from Set and keeps masked option names that clone and CopyFrom carry
 * along. ParameterVar compares values by type and converted value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace QuaraRix.Shared.Parameters
{
    /// <summary>
    /// Builds the ShowElementOptionsList subclass, and leaves out any key whose default
    /// CreateDynamic cannot convert, such as a null default or one of a type it has no branch for.
    /// </summary>
    [Serializable()]
    public class ShowElementOptionsDescriptor : ParameterDescriptor
    {
        public ShowElementOptionsList GenerateOptionsList()
        {
            ShowElementOptionsList list = new ShowElementOptionsList();
            foreach (var key in this.Keys)
            {
                var v = ParameterVar.CreateDynamic(this[key].DefaultValue);
                if (v != null)
                    list.Set(key, v, false);
            }
            return list;
        }

    }

    [Serializable()]
    public class ParameterDescriptor : Dictionary<string, ParameterDefinition>
    {
        public ParametersList GenerateParametersList()
        {
            ParametersList list = new ParametersList();
            foreach (var key in this.Keys)
            {
                // Unlike the options descriptor, this stores a default that CreateDynamic rejects
                // as a null entry instead of skipping it. Set raises ParameterValueChanged here,
                // but a freshly built list has no handler yet.
                list.Set(key, ParameterVar.CreateDynamic(this[key].DefaultValue), false);
            }
            return list;
        }
    }

    [Serializable()]
    public class ParameterDefinition
    {
        /// <summary>
        /// JSON skips this field, so a definition read back from JSON keeps the default test and
        /// counts as always active. ToString(ParameterDescriptor) uses this test to hide inactive
        /// entries.
        /// </summary>
        [JsonIgnoreAttribute]
        public Func<ParametersList, bool> ActivateFunc = (ParametersList o) => { return true; };
        public ParameterType Type;
        public string Description;
        public object DefaultValue;
        public object NumberMinValue;
        public object NumberMaxValue;
        public object NumberIncrement;
        public List<string> OneOfList = null;

        public ParameterDefinition SetActivateFunction(Func<ParametersList, bool> fun)
        {
            this.ActivateFunc = fun;
            return this;
        }

        /// <summary>
        /// Range and step are stored boxed as float, with a step of 0.1. Nothing here checks that
        /// the default lies between min and max.
        /// </summary>
        public static ParameterDefinition CreateFloat(string description, float defaultValue, float min = -9999, float max = 9999)
        {
            ParameterDefinition newObj = new ParameterDefinition();
            newObj.Type = ParameterType.Float;
            newObj.Description = description;
            newObj.DefaultValue = defaultValue;
            newObj.NumberMinValue = min;
            newObj.NumberMaxValue = max;
            newObj.NumberIncrement = 0.1f;
            return newObj;
        }

        public static ParameterDefinition CreateInt(string description, int defaultValue, int min = Int32.MinValue, int max = 1000000)
        {
            ParameterDefinition newObj = new ParameterDefinition();
            newObj.Type = ParameterType.Int;
            newObj.Description = description;
            newObj.DefaultValue = defaultValue;
            newObj.NumberMinValue = min;
            newObj.NumberMaxValue = max;
            newObj.NumberIncrement = 1;
            return newObj;
        }

        public static ParameterDefinition CreateString(string description, string defaultValue = "")
        {
            ParameterDefinition newObj = new ParameterDefinition();
            newObj.Type = ParameterType.String;
            newObj.Description = description;
            newObj.DefaultValue = defaultValue;
            return newObj;
        }

        public static ParameterDefinition CreateBoolean(string description, bool defaultValue)
        {
            ParameterDefinition newObj = new ParameterDefinition();
            newObj.Type = ParameterType.Boolean;
            newObj.Description = description;
            newObj.DefaultValue = defaultValue;
            return newObj;
        }

        /// <summary>
        /// With no default given, the first list entry becomes the default. An empty list leaves
        /// the default null, which CreateDynamic then rejects, and a null list throws on Count.
        /// </summary>
        public static ParameterDefinition CreateOneOf(string description, List<string> list, string defaultValue = null)
        {
            if (defaultValue == null)
                if (list.Count > 0)
                    defaultValue = list[0];

            ParameterDefinition newObj = new ParameterDefinition();
            newObj.Type = ParameterType.OneOf;
            newObj.Description = description;
            newObj.OneOfList = list;
            newObj.DefaultValue = defaultValue;

            return newObj;
        }

        /// <summary>
        /// Formats the default value, not a current one. Booleans print as ON/OFF and floats with
        /// two decimals, so 0.1 gives "0.10". The bool cast throws if a Boolean definition holds a
        /// non-bool default.
        /// </summary>
        public override string ToString()
        {
            switch(Type)
            {
                case ParameterType.Boolean:
                    if ((bool)DefaultValue) return "ON"; else return "OFF";
                case ParameterType.Int:
                    return Convert.ToInt32(DefaultValue).ToString();
                case ParameterType.Float:
                    return Convert.ToDouble(DefaultValue).ToString("F2");
                default:
                    return Convert.ToString(DefaultValue);
            }
        }
        
        public int ToDefaultInt()
        {
            return Convert.ToInt32(DefaultValue);
        }

        public float ToDefaultFloat()
        {
            return (float)Convert.ToDouble(DefaultValue);
        }

        public bool ToDefaultBoolean()
        {
            return (bool)DefaultValue;
        }
    }

    [Serializable()]
    public class ShowElementOptionsList : ParametersList
    {
        /// <summary>
        /// This hides the base clone rather than overriding it, so a call made through a
        /// ParametersList reference still yields a plain ParametersList.
        /// </summary>
        public new ShowElementOptionsList clone()
        {
            var list = new ShowElementOptionsList();
            foreach (var p in Keys)
            {
                list.Set(p, this[p].clone(), false);
            }
            foreach (var p in MaskOptions)
            {
                list.MaskOptions.Add(p);
            }
            return list;
        }
    }


    [Serializable()]
    public class ParametersList : Dictionary<string, ParameterVar>
    {
        /// <summary>
        /// This is a public delegate field rather than an event, so outside code can also assign or
        /// invoke it. Handlers receive the changed key.
        /// </summary>
        public EventHandler<string> ParameterValueChanged;
        protected List<string> MaskOptions = new List<string>();

        public void Set(string key, ParameterVar value, bool suppressEvent = false)
        {
            this[key] = value;
            if (!suppressEvent)
                ParameterValueChanged?.Invoke(this, key);
        }

        /// <summary>
        /// Entries are copied through ParameterVar.clone, which shares the boxed Value. Handlers on
        /// ParameterValueChanged are not copied.
        /// </summary>
        public ParametersList clone()
        {
            var list = new ParametersList();
            foreach (var p in Keys)
            {
                list[p] = this[p].clone();
            }
            foreach (var p in MaskOptions)
            {
                list.MaskOptions.Add(p);
            }
            return list;
        }

        /// <summary>
        /// An existing key is replaced by a clone only when the raw values differ by object.Equals;
        /// a key missing here is added only with createIfNew. emitEvent decides whether each change
        /// raises ParameterValueChanged. Boxed types count, so an int 5 against a long 5 is
        /// replaced.
        /// </summary>
        public void CopyFrom(ParametersList list, bool createIfNew = false, bool emitEvent = true)
        {
            foreach (var p in list.Keys)
            {
                if (this.ContainsKey(p))
                {
                    if (!object.Equals(this[p].Value, list[p].Value))
                        this.Set(p, list[p].clone(), !emitEvent);
                }
                else
                {
                    if (createIfNew)
                        this.Set(p, list[p].clone(), !emitEvent);
                }
            }

            // Masks are only ever added here, never cleared, so the result is the union of both
            // mask lists.
            foreach (var p in list.MaskOptions)
            {
                if (!MaskOptions.Contains(p))
                    MaskOptions.Add(p);
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ParametersList);
        }

        /// <summary>
        /// Lists are equal when they have the same keys and every pair of values is equal by
        /// ParameterVar.Equals. Masks and handlers are not compared.
        /// </summary>
        private bool Equals(ParametersList other)
        {
            if (other == null) return false;
            if (this.Count != other.Count) return false;

            foreach (var p in this.Keys)
            {
                if (!other.ContainsKey(p)) return false;
                if (!object.Equals(this[p], other[p])) return false;
            }
            return true;
        }

        public override string ToString()
        {
            string displayStr = "";
            bool first = true;
            foreach (var p in Keys)
            {
                if (!first) displayStr += ", ";

                displayStr += p + "=" + this[p].ToString();

                first = false;
            }
            return displayStr;
        }

        /// <summary>
        /// A key is shown when there is no descriptor, the descriptor lacks the key, or its
        /// ActivateFunc returns true for this list. Because first stays true until something is
        /// written, a hidden first key leaves no leading comma.
        /// </summary>
        public string ToString(ParameterDescriptor descriptor)
        {
            string displayStr = "";
            bool first = true;
            foreach (var p in Keys)
            {
                if (descriptor == null || !descriptor.ContainsKey(p) || descriptor[p].ActivateFunc(this))
                {
                    if (!first) displayStr += ", ";
                    displayStr += p + "=" + this[p].ToString();
                    first = false;
                }
            }
            return displayStr;
        }

        public void SetMask(string option, bool mask = true)
        {
            if (mask)
            {
                if (!MaskOptions.Contains(option))
                    MaskOptions.Add(option);
            }
            else
            {
                if (MaskOptions.Contains(option))
                    MaskOptions.Remove(option);
            }

        }

        public bool IsMasked(string option)
        {
            return MaskOptions.Contains(option);
        }

        /// <summary>
        /// Missing keys are ignored. For a non-Int value, IncrementInt2 returns the same object,
        /// yet Set still runs and raises ParameterValueChanged.
        /// </summary>
        public void IncrementInt(string param, int incrementBy = 1)
        {
            if (!this.ContainsKey(param)) return;
            this.Set(param, this[param].IncrementInt2(incrementBy));
        }

        public void DecrementInt(string param, int decrementBy = 1)
        {
            if (!this.ContainsKey(param)) return;
            this.Set(param, this[param].DecrementInt2(decrementBy));
        }

        /// <summary>
        /// The options come from the caller, not from any definition, so they must match the values
        /// this parameter can hold.
        /// </summary>
        public void NextOption(string param, List<string> options)
        {
            if (options == null) return;
            if (!this.ContainsKey(param)) return;
            if (this[param].ValueType != ParameterType.OneOf) return;
            this.Set(param, this[param].NextOption2(options));
        }
    }

    [Serializable()]
    public class ParameterVar
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ParameterType ValueType;
        public object Value;

        private ParameterVar(ParameterType ValueType, object Value)
        {
            this.ValueType = ValueType;
            this.Value = Value;
        }

        private ParameterVar()
        {
            this.ValueType = ParameterType.Invalid;
            this.Value = null;
        }

        public override string ToString()
        {
            switch(ValueType)
            {
                case ParameterType.Boolean:
                    if ((bool)Value) return "ON"; else return "OFF";
                case ParameterType.Int:
                    return Convert.ToInt32(Value).ToString();
                case ParameterType.Float:
                    return Convert.ToDouble(Value).ToString("F3");
                default:
                    return Convert.ToString(Value);
            }
        }

        public int ToInt()
        {
            return Convert.ToInt32(Value);
        }

        public float ToFloat()
        {
            return (float)Convert.ToDouble(Value);
        }

        public bool ToBoolean()
        {
            return (bool)Value;
        }

        public ParameterVar IncrementInt2(int incrementBy = 1)
        {
            if (this.ValueType != ParameterType.Int)
                return this;
            return CreateInt(ToInt() + incrementBy);
        }

        public ParameterVar DecrementInt2(int decrementBy = 1)
        {
            if (this.ValueType != ParameterType.Int)
                return this;
            return CreateInt(ToInt() - decrementBy);
        }

        /// <summary>
        /// With options A, B, C and value C, i is 2 and (2 + 1) % 3 is 0, giving A. A value that is
        /// not in the list returns this unchanged, and a null Value throws on ToString.
        /// </summary>
        public ParameterVar NextOption2(List<string> options)
        {
            if (options == null)
                return this;
            if (this.ValueType != ParameterType.OneOf)
                return this;
            int i = options.IndexOf(this.Value.ToString());
            if (i >= 0)
                return CreateOneOf(options[(i + 1) % options.Count]);
            return this;
        }

        internal ParameterVar clone()
        {
            return new ParameterVar(this.ValueType, this.Value);
        }

        public static ParameterVar CreateString(string value)
        {
            return new ParameterVar(ParameterType.String, value);
        }

        public static ParameterVar CreateInt(int value)
        {
            return new ParameterVar(ParameterType.Int, value);
        }

        public static ParameterVar CreateFloat(float value)
        {
            return new ParameterVar(ParameterType.Float, value);
        }

        public static ParameterVar CreateBoolean(bool value)
        {
            return new ParameterVar(ParameterType.Boolean, value);
        }

        public static ParameterVar CreateOneOf(string value)
        {
            return new ParameterVar(ParameterType.OneOf, value);
        }

        /// <summary>
        /// Newtonsoft reads JSON integers as long and reals as double, so those branches accept
        /// values read back from JSON. A long outside the int range throws, and the catch turns
        /// that into null, as it does for any other type or null. A double 2.5 goes through "2.5"
        /// to become 2.5f.
        /// </summary>
        public static ParameterVar CreateDynamic(object o)
        {
            try
            {
                if (o is string) return CreateString((string)o);
                if (o is int) return CreateInt((int)o);
                if (o is long) return CreateInt(Convert.ToInt32(o));
                if (o is float) return CreateFloat(float.Parse(o.ToString()));
                if (o is double) return CreateFloat(float.Parse(o.ToString()));
                if (o is bool) return CreateBoolean((bool)o);
            }
            catch 
            {
            }
            return null;
        }

        /// <summary>
        /// Vars are equal when their types match, with Invalid and OneOf counting as a match, and
        /// their values agree after conversion. Int compares as Int32, so a boxed int 5 equals a
        /// long 5. Float compares as Single, so double 0.1 equals 0.1f. Other objects fall back to
        /// reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj?.GetType() == typeof(ParameterVar))
            {
                ParameterVar o = (ParameterVar)obj;
                bool same = o.ValueType == ValueType;
                if (ValueType == ParameterType.Invalid && o.ValueType == ParameterType.OneOf)
                    same = true; // json doesn't support invalid
                if (ValueType == ParameterType.OneOf && o.ValueType == ParameterType.Invalid)
                    same = true; // json doesn't support invalid
                if (!same) return false;
                switch(ValueType)
                {
                    case ParameterType.Boolean:
                        return (bool)Value == (bool)o.Value;
                    case ParameterType.Int:
                        return Convert.ToInt32(Value) == Convert.ToInt32(o.Value);
                    case ParameterType.Float:
                        return Convert.ToSingle(Value) == Convert.ToSingle(o.Value);
                    default:
                        return Convert.ToString(Value).Equals(Convert.ToString(o.Value));
                }
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            var hashCode = -1174030940;
            hashCode = hashCode * -1521134295 + ValueType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Value);
            return hashCode;
        }
    }


}
