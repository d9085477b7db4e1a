// Stand-in for the analytics SDK: purchases and events are only logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Umeng
{
    /// <summary>Game analytics: purchase reports.</summary>
    public static class GA
    {
        public static void Buy(string item, int amount, double price)
        {
            Debug.Log("Analytics Buy: " + item + " x" + amount + " price " + price);
        }
    }

    /// <summary>Custom event reports.</summary>
    public static class Analytics
    {
        public static void Event(string id, Dictionary<string, string> data)
        {
            Debug.Log("Analytics Event: " + id + " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}");
        }

        public static void Event(string id, string label)
        {
            Debug.Log("Analytics Event: " + id + " " + label);
        }
    }
}
