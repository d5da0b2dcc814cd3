// Starts the SABLE portal stand-in: dotnet run --project stubs/SablePortal -- ACCOUNTS.json [PORT] [server.conf to write]
using System;
using System.Threading;

namespace SablePortal {
	public static class Program {
		public static int Main(string[] args) {
			if (args.Length < 1) {
				Console.Error.WriteLine("usage: SablePortal ACCOUNTS.json [PORT] [SERVER_CONF]");
				return 2;
			}
			using (PortalServer server = new PortalServer(args[0])) {
				server.Start(args.Length > 1 ? int.Parse(args[1]) : 0);
				if (args.Length > 2) server.WriteServerConf(args[2]);
				Console.WriteLine("SABLE portal stand-in at " + server.BaseURL + " (Ctrl+C stops it)");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}
}
