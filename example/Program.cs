using System;

// The start: makes the scene and reads typed commands, one a line, until quit or the end of input.
GameScene scene = new GameScene();
Console.WriteLine("填色画册: tap X Y | tap NAME | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | wait SECONDS | show | quit");
string line;
while ((line = Console.ReadLine()) != null)
{
    // Blank lines and lines starting with # are skipped, so a script of commands can hold notes.
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#")) continue;
    string output = scene.Run(line);
    if (output != null) Console.WriteLine(output);
    // Run has already called Host.Quit here. Only a bare "quit" ends the loop.
    if (line == "quit") break;
}
