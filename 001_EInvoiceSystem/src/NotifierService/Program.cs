/*
 * Starts a generic host whose one registered hosted service is Worker; Run blocks until the host
 * is told to stop.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace EgyptianIntegService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Host.CreateDefaultBuilder(args)
                .ConfigureServices(services => services.AddHostedService<Worker>())
                .Build()
                .Run();
        }
    }
}
