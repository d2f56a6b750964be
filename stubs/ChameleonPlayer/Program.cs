// Stand-in for the Chameleon graphics player, a renderer not rebuilt here: it prints each call that
// the Chameleon.API stand-in sends, and answers nothing.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ChameleonPlayer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 8108);
            listener.Start();
            Console.WriteLine("Chameleon player stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient connection = listener.AcceptTcpClient();
                Task.Run(() =>
                {
                    var reader = new StreamReader(connection.GetStream());
                    for (string line; (line = reader.ReadLine()) != null; )
                    {
                        string[] call = line.Split('\t');
                        string words = call[0] switch
                        {
                            "LoadProject" => "project loaded",
                            "SetOnline" => "scene on air",
                            "Update" => "tags updated",
                            _ => "scene off air",
                        };
                        Console.WriteLine(words + ": " + string.Join(", ", call[1..]));
                    }
                });
            }
        }
    }
}
