// Stand-in for the Exponea analytics SDK (global Exponea, ExponeaProvider): nothing leaves the machine; tracked events
// are kept in memory (read by tests) and logged, the customer's parameters and the identified customer are logged.
// Identifying a customer asks the game for the customer's parameters (UpdateExponeaParametersEvent). Cleared on
// Engine.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Exponea
{
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static event Action UpdateExponeaParametersEvent;

    static Exponea()
    {
        Engine.Resetting += () =>
        {
            TrackedEvents.Clear();
            UpdateExponeaParametersEvent = null;
        };
    }

    static string Describe(Dictionary<string, object> values)
    {
        var parts = new List<string>();
        if (values != null) foreach (var pair in values) parts.Add(pair.Key + "=" + pair.Value);
        return "{" + string.Join(", ", parts) + "}";
    }

    public static void TrackEvent(string eventName, Dictionary<string, object> properties)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, properties));
        Debug.Log("Exponea: track " + eventName + " " + Describe(properties));
    }

    public static void UpdateExponeaParemeters(Dictionary<string, object> parameters)
    {
        Debug.Log("Exponea: customer parameters " + Describe(parameters));
    }

    internal static void RequestParameters() => UpdateExponeaParametersEvent?.Invoke();
}

public static class ExponeaProvider
{
    public static void Identify(string customerId)
    {
        Debug.Log("Exponea: identify " + customerId);
        Exponea.RequestParameters();
    }
}
