// The start: does the engine's part for the game's scripts. It builds the scene, runs one frame,
// then takes one typed command a button, runs one second of frames and prints the screen.
using System;
using UnityEngine;

GameScene scene = new GameScene();
scene.RunFrames(1);
Console.WriteLine(scene.Screen());
string command;
while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
{
    Engine.log.Clear();
    try
    {
        scene.Press(command);
    }
    catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException)
    {
        Console.WriteLine("No such button: " + command);
    }
    scene.RunFrames(10);
    Console.WriteLine(scene.Screen());
}
