// The plain stand-in of the game's server: its start (dotnet run --project stubs/GameServer [DATA_DIR]).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "ServerData");
            Server srv = Server.Start(Path.GetFullPath(dir));
            Console.WriteLine("Data in " + Path.GetFullPath(dir) + "; Ctrl+C stops");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (o, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            srv.Stop();
        }
    }
}
