// Part of the stand-in for AppKit: the main run loop of the console program. The main thread takes, in turn,
// work posted to it (InvokeOnMainThread...) and the lines the user types. A line runs the command named by its
// first word: the stand-in windows add their commands (stubs/Frameworks); "help" lists them, "quit" or the end
// of the input ends the loop. Alerts and modal windows run nested loops. Before the loop runs (and after it
// has ended), work for the main thread runs at once on the calling thread and an alert reads its answer
// straight from the input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MonoMac.AppKit
{
	public static class MainLoop
	{
		static readonly BlockingCollection<object> queue = new BlockingCollection<object> ();
		static readonly object endOfInput = new object ();
		static readonly List<Tuple<string, string, Action<string []>>> commands = new List<Tuple<string, string, Action<string []>>> ();
		static Thread main;

		public static bool Quitting { get; private set; }

		// A typed command: its name, its arguments as typed, what it does.
		public static void AddCommand (string name, string usage, Action<string []> run)
		{
			lock (commands) {
				commands.RemoveAll (c => c.Item1 == name);
				commands.Add (Tuple.Create (name, usage, run));
			}
		}

		public static void Print (string line)
		{
			Console.WriteLine (line);
		}

		static bool OnLoop {
			get { return main == null || Quitting || Thread.CurrentThread == main; }
		}

		internal static void Invoke (Action action)
		{
			if (OnLoop) {
				action ();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim ()) {
				queue.Add ((Action) (() => {
					try {
						action ();
					} catch (Exception e) {
						error = e;
					} finally {
						done.Set ();
					}
				}));
				done.Wait ();
			}
			if (error != null)
				throw new System.Reflection.TargetInvocationException (error);
		}

		internal static void Post (Action action)
		{
			if (main == null || Quitting)
				action ();
			else
				queue.Add (action);
		}

		internal static void Quit ()
		{
			Quitting = true;
		}

		// Runs the loop on this thread until done() or the end.
		internal static void Run (Func<bool> done)
		{
			if (main == null) {
				main = Thread.CurrentThread;
				var reader = new Thread (() => {
					string line;
					while ((line = Console.In.ReadLine ()) != null)
						queue.Add (line);
					queue.Add (endOfInput);
				}) { IsBackground = true };
				reader.Start ();
			}
			while (!done () && !Quitting) {
				var line = Next ();
				if (line != null)
					Execute (line);
			}
		}

		// The next line typed, running posted work meanwhile; null at the end.
		internal static string ReadLine ()
		{
			if (main == null || Quitting)
				return Console.In.ReadLine ();
			while (!Quitting) {
				var line = Next ();
				if (line != null)
					return line;
			}
			return null;
		}

		static string Next ()
		{
			var item = queue.Take ();
			if (item == endOfInput)
				Quitting = true;
			else if (item is Action)
				Safely ((Action) item);
			return item as string;
		}

		public static void Execute (string line)
		{
			var words = line.Split (new [] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return;
			if (words [0] == "quit") {
				NSApplication.SharedApplication.Terminate (null);
				return;
			}
			Tuple<string, string, Action<string []>> command;
			lock (commands)
				command = commands.FirstOrDefault (c => c.Item1 == words [0]);
			if (command == null) {
				Print ("commands: quit, " + string.Join (", ", commands.Select (c => c.Item1 + (c.Item2.Length > 0 ? " " + c.Item2 : ""))));
				return;
			}
			Safely (() => command.Item3 (words.Skip (1).ToArray ()));
		}

		// As AppKit logs an exception that escapes an event and goes on (a mistyped argument: its message).
		static void Safely (Action action)
		{
			try {
				action ();
			} catch (Exception e) {
				Print ("error: " + (e is ArgumentException || e is FormatException ? e.Message : e.ToString ()));
			}
		}
	}
}
