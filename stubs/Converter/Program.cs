// A plain stand-in for the converter programs (the CAD conversion engines) that IxneVan's format
// table names: it converts nothing. Called as the converters are, with the input file, the
// output file and a settings file, it writes the output file from the input file's bytes and
// exits with 0; with no input file it exits with 1. The build puts it in each converter folder.
using System;
using System.IO;

namespace Converter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: <converter> input output [settings]; the input file must exist");
                return 1;
            }
            File.WriteAllBytes(args[1], File.ReadAllBytes(args[0]));
            return 0;
        }
    }
}
