// Starts the game and plays one line of standard input a frame until the input ends or the game quits.
using System;
using UnityEngine;

Host.Boot();
string line;
while (!Application.quitting && (line = Console.ReadLine()) != null)
{
    Host.Play(line);
}
