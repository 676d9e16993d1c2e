// Stand-in for the analytics SDKs: Unity Analytics, GameAnalytics, the Facebook SDK's app events
// and Tenjin. Each call prints the event with its values on one stderr line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static UnityEngine.Analytics.EventLog;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only prints; Unity's CustomEvent sends the event and returns an AnalyticsResult, which
        /// this stub does not.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) =>
            EventLog.Print("analytics", customEventName, eventData);
    }

    internal static class EventLog
    {
        internal static void Print(string sdk, string eventName, IEnumerable<KeyValuePair<string, object>> values)
        {
            string text = values == null ? "" : string.Concat(values.Select(v => " " + v.Key + "=" + Format(v.Value)));
            Console.Error.WriteLine("[" + sdk + "] " + eventName + text);
        }

        private static string Format(object value) => value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";

        internal static KeyValuePair<string, object> Value(string key, object value) => new KeyValuePair<string, object>(key, value);
    }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Complete }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Print("gameanalytics", "Progression", new[] { Value("status", progressionStatus), Value("progression", progression01), Value("score", score) });

        public static void NewDesignEvent(string eventName) => Print("gameanalytics", "Design", new[] { Value("event", eventName) });

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) =>
            Print("gameanalytics", "Business", new[] { Value("currency", currency), Value("amount", amount), Value("itemType", itemType),
                Value("itemId", itemId), Value("cartType", cartType), Value("receipt", receipt), Value("signature", signature) });
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Print("facebook", logEvent, new[] { Value("valueToSum", valueToSum) }.Concat(parameters ?? new Dictionary<string, object>()));
    }
}

public class Tenjin
{
    /// <summary>
    /// The apiKey is ignored and each call makes a new object; events are only printed here, while
    /// Tenjin sends them to its service.
    /// </summary>
    public static Tenjin getInstance(string apiKey) => new Tenjin();

    public void SendEvent(string eventName) => Print("tenjin", eventName, null);

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature) =>
        Print("tenjin", "Transaction", new[] { Value("product", productId), Value("currency", currencyCode), Value("quantity", quantity),
            Value("price", unitPrice), Value("transaction", transactionId), Value("receipt", receipt), Value("signature", signature) });
}
