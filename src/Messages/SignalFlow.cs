using System;
using System.Collections.Generic;

namespace QuaraRix.Shared.Messages
{
    /// <summary>
    /// SignalFlow is a history path of the signal, along with some other useful data.
    /// </summary>
    [Serializable]
    public class SignalFlow
    {
        // Track the path the signal goes through, one entry per visited element ID
        public List<string> FlowPath = new List<string>();

        // Clone
        public SignalFlow Clone()
        {
            var newFlow = new SignalFlow();

            newFlow.AppendToFlow(FlowPath);

            return newFlow;
        }

        // Append
        public void AppendToFlow(string elementId)
        {
            FlowPath.Add(elementId);
        }

        // Append
        public void AppendToFlow(List<string> elementIds)
        {
            FlowPath.AddRange(elementIds);
        }

        // Count the amount of nodes seen
        public int Count()
        {
            return FlowPath.Count;
        }

        // Count how many time an element was seen on the flow
        public int CountElementOnFlow(string elemId)
        {
            var count = 0;
            foreach(var cur in FlowPath)
            {
                if (cur.Equals(elemId)) count++;
            }

            return count;
        }
    }
}
