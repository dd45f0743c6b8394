// The example host's start: `dotnet run --project examples/Host -- [scene]`. It plays the engine's part:
// builds the scene named (calibration by default), then reads one command a line from standard input.
using System;
using System.Linq;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = args.FirstOrDefault() ?? "calibration";
            if (scene == "-h" || scene == "--help")
            {
                Console.Out.WriteLine("usage: Host [" + string.Join("|", Session.SceneNames) + "]");
                Console.Out.Write(Session.Help);
                return 0;
            }
            Session session;
            try
            {
                session = new Session(scene, Console.Out);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 2;
            }
            session.Run(Console.In);
            Console.Out.Flush();
            return 0;
        }
    }
}
