// Stand-in for Microsoft SQL Server: starts the TDS front end on 127.0.0.1 (see TdsServer.cs).
// Usage: SqlServer PORT DATA_FOLDER USER PASSWORD [CATALOG=SCRIPT.sql ...]
// A catalog whose file is not in DATA_FOLDER yet is made from its script (T-SQL batches separated by GO).
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var engine = new SqlEngine(args[1]);
            for (int i = 4; i < args.Length; i++)
            {
                string[] catalog = args[i].Split('=', 2);
                if (!engine.Exists(catalog[0])) engine.RunScript(catalog[0], File.ReadAllText(catalog[1]));
            }
            using (var server = new TdsServer(engine, args[2], args[3], int.Parse(args[0])))
            {
                Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
