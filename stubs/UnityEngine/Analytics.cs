// Stand-in for UnityEngine.Analytics (engine absent): no analytics service is configured, so events are not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { NotInitialized = 1 }

	public static class Analytics {
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.NotInitialized;
	}
}
