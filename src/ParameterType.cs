/*
 * Parameter value kinds; Invalid is -1, and String through OneOf run from 0 to 4.
 */
using System;

namespace QuaraRix.Shared
{

    [Serializable]
    public enum ParameterType
    {
        Invalid=-1,
        String,
        Int,
        Float,
        Boolean,
        OneOf
    }
}
