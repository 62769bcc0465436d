/*
 * Timestamps the file named by the single argument into FILE.tsa through the attached control,
 * verifies that token against the file, and prints each status with the token's time and serial;
 * any other argument count prints usage and returns 1.
 */
using System;
using AxTsaActiveXver4Lib;
using TsaActiveXver4Lib;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: Example FILE   (timestamps FILE into FILE.tsa and verifies it)");
            return 1;
        }
        var ax = new AxTsaActiveXver4();
        TsaActiveXver4.Attach(ax);
        string token = args[0] + ".tsa";
        Console.WriteLine("GetTsa: " + ax.GetTsa(args[0], "SHA1", token));
        Console.WriteLine("VerifyTSAFile: " + ax.VerifyTSAFile(args[0], token));
        Console.WriteLine("time: " + ax.GetTimeStampInfoFromFile(token, 1));
        Console.WriteLine("serial: " + ax.GetTimeStampInfoFromFile(token, 2));
        return 0;
    }
}
