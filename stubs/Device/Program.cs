// The device console: plays the phone that the app runs on (see README for its commands).
using System;
var device = new Stubs.Device(typeof(GarroTra.Android.Resource).Assembly);
Console.Write(device.Launch());
for (string line; (line = Console.ReadLine()) != null;)
{
	try { Console.Write(device.Run(line)); }
	catch (Exception e) { Console.WriteLine($"error: {e.GetType().Name}: {e.Message}"); }
}
