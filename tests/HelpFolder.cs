/*
 * Sets up a throwaway control panel folder per instance and runs the built tool on it under mono.
 * Tests lay out pages, service folders and indexes, call run, then check pages with read; Dispose
 * deletes the whole tree.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ServiceHelp.Tests
{
	/// <summary>
	/// A control panel install folder in a temp folder, and runs of the built tool on it under mono.
	/// </summary>
	class HelpFolder : IDisposable
	{
		/// <summary>
		/// Resolved from the test output folder, so the tool must be built in Debug before the
		/// tests run.
		/// </summary>
		static readonly string exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/ServiceHelpMaker.exe"));
		public readonly string Root = Directory.CreateTempSubdirectory("servicehelp").FullName;

		public void service(string level, string subPages)
		{
			string dir = Path.Combine(Root, "help", level, "Services", "Mail", "1.0");
			Directory.CreateDirectory(dir);
			// Null leaves the service folder without helpSubData.xml.
			if(subPages != null)
				File.WriteAllText(Path.Combine(dir, "helpSubData.xml"), "<HelpSub>" + subPages + "</HelpSub>");
		}

		public void index(string level, string pages)
		{
			Directory.CreateDirectory(Path.Combine(Root, level, "common"));
			File.WriteAllText(Path.Combine(Root, level, "common", "helpData.xml"), "<Help>" + pages + "</Help>");
		}

		public void page(string level, string name, string text)
		{
			Directory.CreateDirectory(Path.Combine(Root, "help", level));
			File.WriteAllText(Path.Combine(Root, "help", level, name), text);
		}

		public string read(string level, string name)
		{
			return File.ReadAllText(Path.Combine(Root, "help", level, name));
		}

		public (int exit, string output) run(params string[] args)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardOutput = true, RedirectStandardError = true };
			start.Environment["MONO_IOMAP"] = "all";
			start.ArgumentList.Add(exe);
			foreach (string arg in args)
				start.ArgumentList.Add(arg.Replace("{cp}", Root));
			using Process process = Process.Start(start);
			// Standard error drains in the background while standard output is read, so neither
			// full pipe blocks the tool.
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd() + error.Result;
			process.WaitForExit();
			return (process.ExitCode, output);
		}

		public void Dispose()
		{
			Directory.Delete(Root, true);
		}
	}
}
