// Stand-in for the rest of Unity's small services: Debug (log lines to the console), Resources and
// TextAsset (data files beside the program), JsonUtility (handed on to System.Text.Json), WWW (file:// from
// disk, http:// through HttpClient), QualitySettings and Screen.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        /// <summary>
        /// Writes to standard output just as Log does, so errors look the same as ordinary lines
        /// here, unlike Unity, which logs them as error entries.
        /// </summary>
        public static void LogError(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogException(Exception exception) { Console.Out.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace); }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
    }

    public static class Resources
    {
        /// <summary>TextAsset only: reads Resources/&lt;path&gt;.json (or .txt, .bytes) beside the program; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                if (File.Exists(basePath + ext))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(basePath + ext));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing here; in Unity it unloads assets that are no longer referenced and returns
        /// an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Unity's JsonUtility on System.Text.Json: fields only (no properties), Unity objects left out, enums as numbers.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = MakeOptions();

        static JsonSerializerOptions MakeOptions()
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object) return;
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                {
                    JsonPropertyInfo p = info.Properties[i];
                    if (!(p.AttributeProvider is FieldInfo) || typeof(Object).IsAssignableFrom(p.PropertyType)
                        || typeof(Delegate).IsAssignableFrom(p.PropertyType))
                        info.Properties.RemoveAt(i);
                }
            });
            // IncludeFields takes public fields only, so private [SerializeField] fields are left
            // out here, unlike Unity's JsonUtility, which writes and reads them.
            return new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = resolver };
        }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }

        public static string ToJson(object obj)
        {
            if (obj == null) return string.Empty;
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        /// <summary>Sets the public fields named in the JSON; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Type t = objectToOverwrite.GetType();
                foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
                {
                    FieldInfo f = t.GetField(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (f == null || f.IsInitOnly || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(objectToOverwrite, prop.Value.Deserialize(f.FieldType, options));
                }
            }
        }
    }

    /// <summary>Unity's WWW: file:// URLs read from disk, http(s):// fetched by HttpClient off the main thread.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient();
        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                try
                {
                    m_Bytes = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    m_Error = "Couldn't open file " + path + ": " + e.Message;
                }
                m_Done = true;
            }
            else
            {
                Task.Run(async () =>
                {
                    try
                    {
                        using (HttpResponseMessage response = await http.GetAsync(url))
                        {
                            byte[] body = await response.Content.ReadAsByteArrayAsync();
                            if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                            m_Bytes = body;
                        }
                    }
                    catch (Exception e)
                    {
                        m_Error = e.Message;
                    }
                    m_Done = true;
                });
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached here, so each call loads the URL again;
        /// Unity keeps a cache keyed by the version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return m_Done; } }
        /// <summary>null when the load worked.</summary>
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return m_Done && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }

        public override bool keepWaiting { get { return !m_Done; } }
    }

    public static class QualitySettings
    {
        /// <summary>The stand-in has one quality level, the first.</summary>
        public static int GetQualityLevel() { return 0; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }
}
