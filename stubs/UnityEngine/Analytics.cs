// Stands in for UnityEngine.Analytics.Analytics, Unity's analytics service (a server).
// A custom event is not sent anywhere: it is logged through Debug.Log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + string.Join(", ", eventData.Select(e => e.Key + ": " + e.Value)) + "}");
        }
    }
}
