// The start: builds the level, then reads typed commands, one a line, until input ends or the game quits.
using System;

Host host = new Host();
string line;
while (!host.Quit && (line = Console.ReadLine()) != null)
{
    host.Do(line);
}
