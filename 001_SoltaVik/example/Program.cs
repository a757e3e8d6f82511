using System;
using SoltaVik;

// Loads the settings (defaults, then Stage2Settings.xml beside SoltaVik.dll), changes one, saves and
// loads them again.
internal static class Program
{
    private static void Main()
    {
        var settings = new S2Settings();
        Console.WriteLine(settings);
        settings.InSerialPortBaudRate = 19200;
        settings.PutSettings();
        Console.WriteLine(new S2Settings());
    }
}
