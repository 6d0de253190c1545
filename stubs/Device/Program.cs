// The device's console: starts the app and runs one command a line from standard input, printing
// what the phone shows after each. `dotnet run --project stubs/Device [APP_DATA_DIR]`.
using System;
using Mileren.DeviceHost;

var phone = new Phone();
phone.Start(args.Length > 0 ? args[0] : null);
foreach (var line in phone.NewLogLines())
    Console.WriteLine(line);
Console.Write(phone.ScreenText());
string command;
while (phone.IsRunning && (command = Console.ReadLine()) != null)
{
    if (command.Trim().Length == 0 || command.TrimStart().StartsWith("#"))
        continue;
    Console.WriteLine("> " + command.Trim());
    Console.Write(phone.Execute(command));
}
phone.Quit();
