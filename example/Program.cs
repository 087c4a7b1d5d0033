// The start: launches the game, prints the screen, then reads commands from standard input, one a
// line, and prints the screen after each: tap NAME, drag X1 Y1 X2 Y2, key space, wait SECONDS, quit.
using System;

var scene = Scene.Launch();
Console.Write(scene.Show());
for (string line = Console.ReadLine(); line != null && scene.Run(line); line = Console.ReadLine())
{
    Console.Write(scene.Show());
}
