using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// What the test classes share: a fresh temporary folder, the messages logged while an action runs
// (and the URLs it opened), and frames stepped at a fixed time.
static class Host
{
    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static List<string> Logged(Action act)
    {
        List<string> lines = new List<string>();
        Action<string> log = lines.Add;
        Debug.Logged += log;
        try { act(); } finally { Debug.Logged -= log; }
        return lines;
    }

    public static List<string> Opened(Action act)
    {
        const string prefix = "Application.OpenURL: ";
        return Logged(act).Where(m => m.StartsWith(prefix)).Select(m => m.Substring(prefix.Length)).ToList();
    }

    public static void Frames(int count, float dt = 0.05f)
    {
        for (int i = 0; i < count; i++) EngineHost.Frame(dt);
    }
}
