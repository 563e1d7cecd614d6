// Stand-ins for the outside web services of the e-invoice programs, on 127.0.0.1: ETA's identity server and API
// (EtaService.cs), the Elbevia gateway (GatewayService.cs) and the Syrian tax system (SyrianTaxService.cs).
// Usage: TaxServices [PORT] [services.json]   (defaults: 5080 and services.json beside the program)
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace TaxServicesStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "services.json");
            var config = JsonSerializer.Deserialize<ServicesConfig>(File.ReadAllText(file));
            var app = Build(args.Length > 0 ? int.Parse(args[0]) : 5080, new EtaService(config.Eta), new GatewayService(config.Gateway), new SyrianTaxService(config.Syria));
            app.Start();
            Console.WriteLine("Tax services on " + app.Urls.First());
            app.WaitForShutdown();
        }

        /// <summary>The services on one port of 127.0.0.1 (0: a free one; after StartAsync, Urls names it).</summary>
        public static WebApplication Build(int port, EtaService eta, GatewayService gateway, SyrianTaxService syria)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            eta.Map(app);
            gateway.Map(app);
            syria.Map(app);
            return app;
        }

        internal static string Bearer(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? header.Substring(7).Trim() : null;
        }
    }

    public class ServicesConfig
    {
        public EtaConfig Eta { get; set; } = new EtaConfig();
        public GatewayConfig Gateway { get; set; } = new GatewayConfig();
        public SyriaConfig Syria { get; set; } = new SyriaConfig();
    }
}
