// Stand-in for the Tenjin attribution SDK for Unity (Tenjin, BaseTenjin): one instance per API key;
// each call is printed with its values.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
    private static readonly Dictionary<string, BaseTenjin> Instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        if (!Instances.TryGetValue(apiKey, out var instance))
            Instances[apiKey] = instance = new BaseTenjin(apiKey);
        return instance;
    }
}

public class BaseTenjin
{
    private readonly string _apiKey;

    public BaseTenjin(string apiKey)
    {
        _apiKey = apiKey;
    }

    public void OptInParams(List<string> parameters)
    {
        Debug.Log("[Tenjin] OptInParams " + string.Join(", ", parameters));
    }

    public void Connect()
    {
        Debug.Log("[Tenjin] Connect " + _apiKey);
    }

    public void SendEvent(string eventName)
    {
        Debug.Log("[Tenjin] SendEvent " + eventName);
    }

    public void SendEvent(string eventName, string eventValue)
    {
        Debug.Log("[Tenjin] SendEvent " + eventName + " value=" + eventValue);
    }
}
