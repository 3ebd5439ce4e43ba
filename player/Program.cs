// The start: does Unity's part. Registers the scene builders, loads the first scene and runs the player loop on
// commands read one a line (standard input, or --script FILE), one frame after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static bool Debugger;

        public static int Main(string[] args)
        {
            string scene = "SplashScreen", script = null;
            bool debugger = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i] == "--debugger") debugger = true;
                else { Console.Error.WriteLine("usage: Game [--script FILE] [--scene NAME] [--debugger]"); return 2; }
            }
            using (var input = script == null ? Console.In : new StreamReader(script))
            {
                Host.Start(scene, null, null, debugger);
                string line;
                while (!Engine.QuitRequested && (line = input.ReadLine()) != null && Host.Execute(line)) { }
            }
            return 0;
        }
    }

    // What the tests call (by reflection, from their own load context): the same start and commands as Main.
    public static class Host
    {
        public static void Start(string scene, string dataDir, TextWriter output, bool debugger = false)
        {
            if (dataDir != null) Engine.DataPath = dataDir;
            if (output != null) Engine.Out = output;
            Program.Debugger = debugger;
            Scenes.Register();
            SceneManager.LoadScene(scene);
            OnMainThread(Engine.Frame);
        }

        public static bool Execute(string line)
        {
            if (Engine.QuitRequested) return false;
            bool ran = true;
            try
            {
                OnMainThread(() => ran = Commands.Run(line));
                if (!ran) return true;
            }
            catch (CommandError e) { Engine.Out.WriteLine(e.Message); }
            catch (Exception e) { Engine.Out.WriteLine("error: " + e); }
            if (!Engine.QuitRequested) OnMainThread(Engine.Frame);
            return !Engine.QuitRequested;
        }

        // Runs body as a task on an inline scheduler, so the game's task continuations (ContinueWith on the Parse
        // stand-in's tasks) run at once on this thread, as Unity's main-thread synchronization context would.
        static void OnMainThread(Action body)
        {
            var task = new Task(body);
            task.RunSynchronously(Inline);
            if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
        }

        static readonly InlineScheduler Inline = new InlineScheduler();

        sealed class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) => TryExecuteTask(task);
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => null;
        }
    }
}
