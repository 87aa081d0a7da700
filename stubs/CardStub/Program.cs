// Stand-in for the Wi-Fi SD card (a device): see CardServer.cs.
// Usage: CardStub.exe <card folder>   (serves it on 127.0.0.1 port 80 until Enter or end of input)
using System;

namespace CardStub
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: CardStub.exe <card folder>");
                return 1;
            }
            using (var server = new CardServer(args[0]))
            {
                server.Start();
                Console.WriteLine("card on http://127.0.0.1/ serving " + args[0]);
                if (Console.ReadLine() == null)
                {
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
