using Xunit;

public class TalentTests
{
	[Fact]
	public void Explore()
	{
		var lines = File.ReadAllLines("/tmp/talents-cmds");
		var seed = lines[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var run = new GameRun(GameRun.Seed(GameRun.PastTutorials.Concat(seed).ToArray()));
		using var w = new StreamWriter("/tmp/talents-explore.txt");
		foreach (var l in lines.Skip(1))
		{
			w.WriteLine("> " + l);
			if (l.StartsWith("get ")) { try { w.WriteLine(run.Get(l[4..])); } catch (Exception e) { w.WriteLine(e.InnerException?.Message ?? e.Message); } }
			else if (l.StartsWith("saved ")) w.WriteLine(run.Saved(l[6..]));
			else if (l == "restart") run = new GameRun(run.DataDir);
			else w.WriteLine(run.Do(l));
		}
	}
}
