// Stand-in for Easy Save 2 (global class ES2): one file per identifier, at Application.persistentDataPath/<identifier>
// (an identifier "Ver_2/player/coin" is the file "coin" in the folder "Ver_2/player"), holding JSON
// {"type": "<CLR type name>", "value": <value>} so that LoadObject gives back the type that was saved.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2
{
    static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    static string PathOf(string identifier) => Path.Combine(Application.persistentDataPath, identifier);

    public static void Save<T>(T param, string identifier)
    {
        string path = PathOf(identifier);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        Type type = param?.GetType() ?? typeof(T);
        string name = Type.GetType(type.FullName) == type ? type.FullName : type.AssemblyQualifiedName;
        File.WriteAllText(path, JsonConvert.SerializeObject(new { type = name, value = param }));
    }

    static JObject Read(string identifier)
    {
        string path = PathOf(identifier);
        if (!File.Exists(path)) throw new FileNotFoundException("ES2: no data at " + identifier, path);
        return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), Settings);
    }

    public static T Load<T>(string identifier) => Read(identifier)["value"].ToObject<T>();

    public static object LoadObject(string identifier)
    {
        var data = Read(identifier);
        return data["value"].ToObject(Type.GetType((string)data["type"], true));
    }

    public static bool Exists(string identifier) => File.Exists(PathOf(identifier)) || Directory.Exists(PathOf(identifier));

    public static void Delete(string identifier) { if (File.Exists(PathOf(identifier))) File.Delete(PathOf(identifier)); }

    public static string[] GetFiles(string path) =>
        Directory.Exists(PathOf(path)) ? Directory.GetFiles(PathOf(path)).Select(Path.GetFileName).ToArray() : new string[0];

    public static string[] GetFolders(string path) =>
        Directory.Exists(PathOf(path)) ? Directory.GetDirectories(PathOf(path)).Select(Path.GetFileName).ToArray() : new string[0];
}

namespace ES2Save
{
    internal static class Namespace { }
}
