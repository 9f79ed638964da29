// Stand-in for the phone: the console over Phone. One command a line from standard input.
using System;
using System.Linq;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: PhoneHost neurons|ralbezo [--launch QUERY] [--storage DIR]");
                return 2;
            }
            string launch = null, storage = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--launch") launch = args[i + 1];
                else if (args[i] == "--storage") storage = args[i + 1];
            }
            using (var phone = new Phone(args[0], launch, storage, output: Console.Out))
            {
                phone.Start();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.WriteLine("> " + line);
                    if (!phone.Run(line)) Console.WriteLine("unknown command: " + line);
                }
            }
            return 0;
        }
    }
}
