// The stand-in phone's console: one command a line from standard input, the screen on standard output.
var data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(Path.GetTempPath(), "wmsmobile-phone");
using var phone = new WMSMobile.Phone.Phone(data, Console.Out);
while (Console.ReadLine() is { } line)
{
    if (line.Trim().Length > 0)
        phone.Run(line.Trim());
}
