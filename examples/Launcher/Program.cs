// The example that plays Android's part: it launches the app on the stand-in device, then passes it touches, scans and screenshots read from stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android;

static class Program
{
    // mono Launcher.exe [--changeSettings a.xml] [--sessionSettings b.xml] [--shot out.png]
    static void Main(string[] args)
    {
        var extras = new Dictionary<string, string>();
        var shot = "screen.png";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--shot") shot = args[i + 1];
            else extras[args[i].TrimStart('-')] = args[i + 1];
        }
        StandInDevice.Launch(typeof(ElteNex.Droid.MainActivity).Assembly, extras);
        ((ElteNex.App)Xamarin.Forms.Application.Current).IntentBasedScannerController.ScanReceived += data => Console.WriteLine("scanned " + data);
        Shot(shot);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1] : "";
            var n = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0).ToArray();
            if (words[0] == "quit") return;
            else if (words[0] == "tap" && n.Length == 2) StandInDevice.Tap(n[0], n[1]);
            else if (words[0] == "swipe" && n.Length == 4) StandInDevice.Swipe(n[0], n[1], n[2], n[3]);
            else if (words[0] == "scan" && rest != "") DataWedge.Scan(rest);
            else if (words[0] == "shot" && rest != "") Shot(rest);
            else if (words[0] != "") Console.Error.WriteLine("commands: tap X Y | swipe X1 Y1 X2 Y2 | scan DATA | shot FILE | quit");
        }
    }

    // Lets animations finish, then writes the screen as a PNG.
    static void Shot(string file)
    {
        StandInDevice.DrawFrames();
        File.WriteAllBytes(file, StandInDevice.Screenshot());
        Console.WriteLine("wrote " + file);
    }
}
