using System.Collections;
using System.Reflection;
using System.Runtime.Loader;

// Boots the game the way player/ does, in its own load context so that each run has fresh static state,
// with a fresh data folder unless one is handed on (a restart), and drives it with the player's commands.
public sealed class GameRun
{
	static readonly string Bin = Path.GetDirectoryName(typeof(GameRun).Assembly.Location);
	readonly Assembly game;
	readonly MethodInfo execute;
	readonly StringWriter output = new StringWriter();
	public readonly string DataDir;

	sealed class Context : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			var path = Path.Combine(Bin, name.Name + ".dll");
			return File.Exists(path) && name.Name != "System.Private.CoreLib" && !name.Name.StartsWith("System.Runtime") ? LoadFromAssemblyPath(path) : null;
		}
	}

	public GameRun(string dataDir = null, string scene = "SplashScreen", bool debugger = false)
	{
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game-").FullName;
		game = new Context().LoadFromAssemblyPath(Path.Combine(Bin, "Game.dll"));
		var host = game.GetType("Player.Host", true);
		execute = host.GetMethod("Execute");
		host.GetMethod("Start").Invoke(null, new object[] { scene, DataDir, output, debugger });
	}

	/// Runs the commands; returns what the game printed meanwhile.
	public string Do(params string[] commands)
	{
		var start = output.GetStringBuilder().Length;
		foreach (var c in commands) execute.Invoke(null, new object[] { c });
		return output.ToString().Substring(start);
	}

	public string Output => output.ToString();

	/// Keys of a player who has seen the story, named themselves and done every tutorial.
	public static readonly string[] PastTutorials = { "player/story", "player/name=Tester", "tutorial/entername", "tutorial/makemoviestudio",
		"tutorial/startstudio", "tutorial/firstmatch", "tutorial/secondtraining", "tutorial/skipmovie", "tutorial/secondslotstart",
		"tutorial/upgradetalentstartkey", "tutorial/upgradesecondtalentstartkey", "tutorial/hirethirdtutorialkey", "tutorial/evolvestart",
		"tutorial/evolvefinish", "tutorial/evolvesecondstart", "tutorial/evolvesecondfinish", "tutorial/tvshowstart", "tutorial/storestart",
		"tutorial/researchstart", "tutorial/prominencetutorial", "tutorial/goldenticket", "tutorial/decoration" };

	/// A veteran (past every tutorial) with these saved keys besides, not started yet.
	public static GameRun Veteran(params string[] keys) => new GameRun(Seed(PastTutorials.Concat(keys).ToArray()));

	/// The FSM's current state, by its type's name (null when the stack is empty).
	public string Current => Get("Belvovia.FSM.Instance.current")?.GetType().Name;

	/// A fresh data folder holding these saved keys ("key=value", or "key" for True), as the game saves them.
	public static string Seed(params string[] entries)
	{
		var dir = Directory.CreateTempSubdirectory("game-").FullName;
		foreach (var entry in entries)
		{
			var eq = entry.IndexOf('=');
			var file = Path.Combine(dir, "Ver_1", eq < 0 ? entry : entry[..eq]);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, new Newtonsoft.Json.Linq.JObject { ["type"] = "System.String", ["value"] = eq < 0 ? "True" : entry[(eq + 1)..] }.ToString());
		}
		return dir;
	}

	/// A saved value (Persistence key, e.g. "player/name") as the game wrote it, or null when it is not saved.
	public string Saved(string key)
	{
		var file = Path.Combine(DataDir, "Ver_1", key);
		return File.Exists(file) ? Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))["value"]?.ToString() : null;
	}

	/// A value reached from a type of the game or its stand-ins by a dotted path, e.g. "PlayerPersistence.Instance.coin.Value".
	public object Get(string path)
	{
		var parts = path.Split('.');
		int n = parts.Length - 1;
		while (n > 1 && FindType(string.Join(".", parts.Take(n)), false) == null) n--;
		var type = FindType(string.Join(".", parts.Take(n)));
		object value = null;
		foreach (var part in parts.Skip(n))
		{
			var t = value?.GetType() ?? type;
			var flags = BindingFlags.Public | BindingFlags.NonPublic | (value == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.FlattenHierarchy;
			var index = part.EndsWith("]") ? int.Parse(part[(part.IndexOf('[') + 1)..^1]) : -1;
			var name = index < 0 ? part : part[..part.IndexOf('[')];
			var field = t.GetField(name, flags);
			var property = field == null ? t.GetProperty(name, flags) ?? throw new ArgumentException($"no {name} on {t}") : null;
			value = field != null ? field.GetValue(value) : property.GetValue(value);
			if (index >= 0) value = ((IList)value)[index];
		}
		return value;
	}

	/// Calls a static method of a game or stand-in type: "IAPAgent.SetPurchaseResult".
	public object Call(string path, params object[] args)
	{
		var dot = path.LastIndexOf('.');
		return FindType(path[..dot]).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
			.First(m => m.Name == path[(dot + 1)..] && m.GetParameters().Length == args.Length).Invoke(null, args);
	}

	Type FindType(string name, bool required = true)
	{
		foreach (var asm in AssemblyLoadContext.GetLoadContext(game).Assemblies.Where(a => a.GetName().Name is "Game" or "Stubs"))
		{
			var t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name);
			if (t != null) return t;
		}
		return required ? throw new ArgumentException("no type " + name) : null;
	}
}
