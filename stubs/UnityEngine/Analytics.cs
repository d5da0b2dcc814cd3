// Stand-in for UnityEngine.Analytics (engine absent): no analytics service is configured, so events are not sent.
// Owned by the core engine stand-in.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics {
		public static AnalyticsResult CustomEvent(string customEventName) => AnalyticsResult.NotInitialized;
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.NotInitialized;
	}
}
