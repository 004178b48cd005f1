// Stand-in for the ZenvaRen web service (see ../../README.md): starts it and runs until stopped.
using System;
using System.Threading;

namespace ZenvaRenServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            ZenvaRenService service = new ZenvaRenService(prefix);
            service.Start();
            Console.WriteLine("ZenvaRen service stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
