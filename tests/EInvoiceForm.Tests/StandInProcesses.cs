using EInvoice.Tests;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EInvoiceForm.Tests
{
    /// <summary>
    /// The SQL Server stand-in with the shipped database and the web stand-ins with the shipped services.json, each run
    /// by dotnet (they are .NET 10 programs) on a free port, and a program folder with the app's shipped settings pointed at them.
    /// </summary>
    public sealed class StandInProcesses : IDisposable
    {
        /// <summary>
        /// Root and Configuration come from AssemblyMetadata attributes, and First throws if a key
        /// is missing. Root must end with a separator, because paths are concatenated to it.
        /// </summary>
        static readonly string Root = Metadata("RepositoryRoot");
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "einvoice-form-" + Guid.NewGuid().ToString("N")) + "/";
        readonly List<Process> processes = new List<Process>();
        readonly int sqlPort;
        public readonly TestDatabase Database;

        public StandInProcesses()
        {
            Directory.CreateDirectory(Folder);
            string sql = Start("SqlServer", "0 " + Folder + "data sa Elbevia#2024 EInvoice=" + Root + "001_EInvoiceSystem/src/NotifierService/EInvoice.sql", "SQL Server stand-in on ");
            sqlPort = int.Parse(sql.Substring(sql.LastIndexOf(',') + 1));
            Database = new TestDatabase(sqlPort);
            string url = Start("TaxServices", "0", "Tax services on ").Substring("Tax services on ".Length);
            Database.Execute("UPDATE mnrFileinfo SET Value = '" + url + "' WHERE Type = 'EINVOICE_URL'");
            Settings(text => text);
        }

        static string Metadata(string key) =>
            typeof(StandInProcesses).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;

        string Start(string stub, string arguments, string ready)
        {
            // The stub must be built in the same configuration as the tests, for net10.0.
            string program = Root + "stubs/" + stub + "/bin/" + Metadata("Configuration") + "/net10.0/" + stub + ".dll";
            var process = Process.Start(new ProcessStartInfo("dotnet", program + " " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // The process is recorded before waiting for its ready line, so Dispose also kills it.
            processes.Add(process);
            // ReadLine returns null once the process exits, which ends in the exception below. If
            // the process keeps running without printing the line, this waits with no timeout.
            for (string line; (line = process.StandardOutput.ReadLine()) != null;)
            {
                if (line.StartsWith(ready)) return line;
            }
            throw new InvalidOperationException(stub + " did not start");
        }

        /// <summary>Writes the app's shipped SyrianSetting.json, pointed at the stand-ins, into the program folder, changed by <paramref name="change"/>.</summary>
        public void Settings(Func<string, string> change)
        {
            // Only the SQL address is rewritten here. The tax services URL goes into the database
            // row in the constructor.
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyrianSetting.json")).Replace("127.0.0.1,14330", "127.0.0.1," + sqlPort);
            File.WriteAllText(Folder + "SyrianSetting.json", change(text));
        }

        public void Dispose()
        {
            // WaitForExit makes sure each process is gone before the next test starts its own.
            SqlConnection.ClearAllPools();
            foreach (var process in processes)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
