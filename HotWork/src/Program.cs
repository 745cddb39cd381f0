/*
 * Starts the web host, opens the default browser at the local address, then blocks until the host
 * shuts down. The Startup class supplies the services and the request pipeline. How the browser is
 * launched depends on the operating system.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace HotWork
{
    public class Program
    {
        public static void Main(string[] args)
        {
            IHost host = CreateHostBuilder(args).Build();
            // Start returns once the server is listening, so the browser opens against a live
            // site; WaitForShutdown then keeps Main alive.
            host.Start();
            OpenBrowser("http://localhost:5000");
            host.WaitForShutdown();
        }

        public static void OpenBrowser(string url)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Windows uses cmd's start command, Linux uses xdg-open and macOS uses open; on
                // any other platform nothing is launched.
                Process.Start(new ProcessStartInfo("cmd", "/c start " + url));
                return;
            }
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                Process.Start("xdg-open", url);
                return;
            }
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                Process.Start("open", url);
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });
        }
    }
}
