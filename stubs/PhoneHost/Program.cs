// Stands in for the phone itself: a tap on the app's icon starts it (Host.Start, as the Android
// head does), then the screen is printed and the user's commands are read from the terminal or
// from a script piped in.
// Start: dotnet run --project stubs/PhoneHost -- --data DIR --server http://127.0.0.1:PORT
using System;
using System.IO;

namespace PhoneHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            string data = null, server = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                else if (args[i] == "--server")
                    server = args[i + 1];
            }

            if (data == null || !Uri.TryCreate(server, UriKind.Absolute, out var serverUri))
            {
                Console.Error.WriteLine("usage: PhoneHost --data DIR --server http://127.0.0.1:PORT");
                return 2;
            }

            var phone = Host.Start(Path.GetFullPath(data), serverUri, Console.Out);
            phone.RunCommands(Console.In, Console.IsInputRedirected);
            return 0;
        }
    }
}
