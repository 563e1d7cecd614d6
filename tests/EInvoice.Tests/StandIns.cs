using Microsoft.AspNetCore.Builder;
using SqlServerStandIn;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TaxServicesStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EInvoice.Tests
{
    /// <summary>The shipped database in the SQL Server stand-in, the web stand-ins with the shipped services.json, and a program folder with the shipped settings pointed at them.</summary>
    public sealed class StandIns : IAsyncDisposable
    {
        /// <summary>
        /// The folder ends with "/" because callers append file names to it directly.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("einvoice").FullName + "/";
        public readonly ServicesConfig Config = JsonSerializer.Deserialize<ServicesConfig>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "services.json")));
        public EtaService Eta;
        public SyrianTaxService Syria;
        public TdsServer Sql;
        public string Url;
        public TestDatabase Database;
        WebApplication web;

        public async Task<StandIns> Start()
        {
            var engine = new SqlEngine(Folder + "data");
            engine.RunScript("EInvoice", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "EInvoice.sql")));
            Sql = new TdsServer(engine, "sa", "Elbevia#2024");
            Eta = new EtaService(Config.Eta);
            Syria = new SyrianTaxService(Config.Syria);
            web = TaxServicesStandIn.Program.Build(0, Eta, new GatewayService(Config.Gateway), Syria);
            Database = new TestDatabase(Sql.Port);
            await web.StartAsync();
            // Url is only known once the web app has started.
            Url = web.Urls.First();
            Database.Execute("UPDATE mnrFileinfo SET Value = '" + Url + "' WHERE Type = 'EINVOICE_URL'");
            // The identity change writes the shipped settings with only the addresses rewritten.
            Settings(text => text);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Signer.pfx"), Folder + "Signer.pfx");
            return this;
        }

        /// <summary>Writes the shipped UserInfo.json, pointed at the stand-ins, into the program folder, changed by <paramref name="change"/>.</summary>
        public void Settings(Func<string, string> change)
        {
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "UserInfo.json"))
                .Replace("http://127.0.0.1:5080", Url).Replace("127.0.0.1,14330", "127.0.0.1," + Sql.Port);
            File.WriteAllText(Folder + "UserInfo.json", change(text));
        }

        public async ValueTask DisposeAsync()
        {
            await web.StopAsync();
            Sql.Dispose();
            // Clearing pools keeps the next test from reusing connections to this stopped server.
            SqlConnection.ClearAllPools();
        }
    }
}
