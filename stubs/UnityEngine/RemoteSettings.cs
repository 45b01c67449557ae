// Stands in for UnityEngine.RemoteSettings, Unity's remote settings service (a server).
// The keys are read from RemoteSettings.json in Application.persistentDataPath: a JSON object whose
// fields are the settings. A value that is a JSON object or array is given to GetString as its JSON text.
// ForceUpdate reads the file again and raises Updated, as a fetch from the server would.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        static Dictionary<string, string> values;
        // The data folder the values were read from; another folder is another install.
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != Application.persistentDataPath)
                {
                    Load();
                }
                return values;
            }
        }

        static void Load()
        {
            loadedFrom = Application.persistentDataPath;
            values = new Dictionary<string, string>();
            string path = Path.Combine(loadedFrom ?? "", "RemoteSettings.json");
            if (!File.Exists(path))
            {
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : "";
        }

        public static void ForceUpdate()
        {
            Load();
            if (Updated != null)
            {
                Updated();
            }
        }
    }
}
