// Stands in for the game's own server (the gateway that src/GameServerHelper.cs posts to, its time addresses
// and the config version service of src/GameConfig.cs): a console program on a loopback port.
//   GameServer [--port N] [--state DIR] [--data DIR]
// --port: the port (default: a free one); --state: the folder that keeps what clients sent (default: a new temp
// folder); --data: the folder of its files (default: its own data/ folder). It prints its address, then serves
// until it is stopped (Ctrl-C or a TERM signal).
using System;
using System.IO;

namespace GameServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0;
            string state = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) i++;
                else if (args[i] == "--state" && i + 1 < args.Length) state = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--state DIR] [--data DIR]");
                    return 2;
                }
            }
            using (Server server = Server.Start(port, state, data, Console.Out))
            {
                Console.WriteLine(server.Address);
                Console.Out.Flush();
                server.WaitForShutdown();
            }
            return 0;
        }
    }
}
