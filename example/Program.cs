using System;
using System.IO;
using System.Linq;

namespace UvEditorExample
{
	/// <summary>
	/// dotnet run --project example -- MESH.obj [MESH.obj...] [--imported MESH.obj...] [--events FILE]
	/// A mesh after --imported is held as an imported model's. Event lines come from FILE, or
	/// from standard input without it.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int eventsAt = Array.IndexOf(args, "--events");
			int importedAt = Array.IndexOf(args, "--imported");
			string[] meshes = args.Where((a, i) => (i != eventsAt && i != eventsAt + 1 || eventsAt < 0) && i != importedAt).ToArray();
			string[] imported = importedAt < 0 ? new string[0] : args.Skip(importedAt + 1).TakeWhile(a => a != "--events").ToArray();
			if (meshes.Length == 0) {
				Console.Error.WriteLine("usage: UvEditorExample MESH.obj [MESH.obj...] [--imported MESH.obj...] [--events FILE]");
				return 2;
			}
			TextReader input = eventsAt >= 0 ? new StreamReader(args[eventsAt + 1]) : Console.In;
			EditorHost host = new EditorHost(meshes, imported);
			string line;
			while ((line = input.ReadLine()) != null) {
				string output = host.Run(line);
				if (output != null) Console.Write(output);
			}
			Console.Write(host.Print());
			return 0;
		}
	}
}
