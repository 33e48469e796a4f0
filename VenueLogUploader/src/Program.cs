/*
 * Takes one log file path, prints what HttpPostClient.PostLogFile returns and exits 0; any other
 * argument count exits 1.
 */
using System;

namespace VenueLogUploader
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: VenueLogUploader <logfile>");
                return 1;
            }
            Console.WriteLine(HttpPostClient.PostLogFile(args[0]));
            return 0;
        }
    }
}
