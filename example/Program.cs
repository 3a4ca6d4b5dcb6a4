/*
 * Takes the data folder from --data, or ./data by default, then passes each non-blank input line
 * to Host until quit or end of input.
 */
using System;
using System.IO;

string data = null;
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--data") data = args[i + 1];
}
if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "data");

Console.WriteLine($"Goalkeeper game host, data folder {data}: type help for commands");
var host = new Host(data);
string line;
while (!host.Quit && (line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line);
    host.Run(line);
}
