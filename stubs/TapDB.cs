// Stand-in for TapTap's TapDB analytics SDK, written for this project; it is not TapTap's code.
// Each call prints itself to standard output and does nothing else.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class TapDB
{
    public static void onStart(string appId, string channel, string version)
    {
        Console.WriteLine("TapDB.onStart " + appId + " " + channel + " " + version);
    }

    public static void setUser(string userId) { Console.WriteLine("TapDB.setUser " + userId); }

    public static void setLevel(int level) { Console.WriteLine("TapDB.setLevel " + level); }

    public static void onEvent(string eventName, Dictionary<string, object> properties)
    {
        var options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        Console.WriteLine("TapDB.onEvent " + eventName + " " + JsonSerializer.Serialize(properties, options));
    }
}
