/*
 * Remembers the latest control event for each control ID and control type, replacing any earlier
 * one. GetLastControlEvent returns null when nothing has been stored for that pair.
 */
using QuaraRix.Shared.Messages;
using System;
using System.Collections.Generic;

namespace QuaraRix.Shared
{
    public class PageCache
    {
        /// <summary>
        /// The outer key is the control ID and the inner key is the control type. A null ID throws
        /// from the dictionary.
        /// </summary>
        private Dictionary<String, Dictionary<ControlType, MsgControlEvent>> lastControlEvent = new Dictionary<string, Dictionary<ControlType, MsgControlEvent>>();

        public MsgControlEvent GetLastControlEvent(String controlId, ControlType type)
        {
            if (!lastControlEvent.ContainsKey(controlId)) return null;
            if (!lastControlEvent[controlId].ContainsKey(type)) return null;

            return lastControlEvent[controlId][type];
        }

        public void SetLastControlEvent(String controlId, ControlType type, MsgControlEvent ev)
        {
            if (!lastControlEvent.ContainsKey(controlId)) lastControlEvent[controlId] = new Dictionary<ControlType, MsgControlEvent>();
            lastControlEvent[controlId][type] = ev;
        }
    }
}
