using System;
using UnityEngine;

// The start: builds the scenes, loads the main menu and reads typed commands until the input ends
// or the game quits.
public static class Program
{
	public static void Main()
	{
		Scenes.Setup();
		Engine.LoadScene("MainMenu");
		Commands.RunAll(Console.In, Console.IsInputRedirected);
	}
}
