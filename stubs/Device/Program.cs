// The console phone: starts Codex, prints the screen, then runs one command a line (see README).
using System;
using ConsolePhone;

var phone = new Phone(Console.WriteLine, question =>
{
    Console.WriteLine("? " + question);
    return Console.ReadLine() ?? "";
});
Console.WriteLine(phone.Start());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.WriteLine(phone.Do(line));
