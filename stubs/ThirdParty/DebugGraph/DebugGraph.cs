// Stand-in for the DebugGraph debugging asset: nothing is drawn; it holds the last value logged under each key.
using System.Collections.Generic;
using UnityEngine;

public static class DebugGraph
{
    public static readonly Color DefaultGreen = new Color(0.2f, 1f, 0.2f);
    public static readonly Color DefaultRed = new Color(1f, 0.2f, 0.2f);
    public static readonly Color DefaultBlue = new Color(0.2f, 0.4f, 1f);

    public static readonly Dictionary<string, double> LastValues = new Dictionary<string, double>();

    public static void Log(string key, double value)
    {
        LastValues[key] = value;
    }

    public static void Log(string key, double value, Color color)
    {
        LastValues[key] = value;
    }

    public static void MultiLog(string key, Color color, double value)
    {
        LastValues[key] = value;
    }
}
