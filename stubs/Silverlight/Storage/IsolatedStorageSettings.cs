// Stand-in for Silverlight's System.IO.IsolatedStorage.IsolatedStorageSettings (the application's
// key/value settings in isolated storage). The values are kept as JSON in a file under the folder
// that TELDALIN_ISOSTORE names (else <temp>/teldalin-isostore). Silverlight writes the settings
// when the application exits; here every change is written at once, so a host that just stops
// keeps them too.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings applicationSettings;
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings(string fileName)
        {
            string folder = Environment.GetEnvironmentVariable("TELDALIN_ISOSTORE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "teldalin-isostore");
            path = Path.Combine(folder, fileName);
            if (File.Exists(path))
            {
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                        values[property.Name] = FromJson(property.Value);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                    applicationSettings = new IsolatedStorageSettings("ApplicationSettings.json");
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get
            {
                if (key == null)
                    throw new ArgumentNullException("key");
                object value;
                if (!values.TryGetValue(key, out value))
                    throw new KeyNotFoundException("The key '" + key + "' is not in the settings.");
                return value;
            }
            set
            {
                if (key == null)
                    throw new ArgumentNullException("key");
                values[key] = value;
                Save();
            }
        }

        public bool Contains(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            values.Add(key, value);
            Save();
        }

        /// <summary>Writes the settings to their file.</summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        static object FromJson(JsonElement element)
        {
            // After a reload, an int comes back as a long and an object or array as its raw JSON
            // text in this stub, unlike Silverlight, whose serializer gives back the types that
            // were stored.
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
                        return whole;
                    return element.GetDouble();
                default:
                    return element.GetRawText();
            }
        }
    }
}
