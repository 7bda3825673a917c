// The phone as a console program: `Host [--tablet]`, then one command a line on stdin (see Phone).
using System;
using System.Linq;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone();
            Console.Write(phone.Start(args.Contains("--tablet")));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                if (line.Trim().Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
                Console.Write(phone.Do(line));
            }
            return 0;
        }
    }
}
