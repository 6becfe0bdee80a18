using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>   The scene Unity would load (Main Camera, Canvas, GlobalControl) and the player's typed commands.
/// Screen points are Unity's: x right, y up, from the bottom left of the 1080x1920 screen.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Host is reset before any object is made, so the camera, canvas and GlobalControl below are
    /// made on a fresh host.
    /// </summary>
    public GameScene()
    {
        Host.Reset();
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        (canvas.transform as RectTransform).sizeDelta = new Vector2(Screen.width, Screen.height);
        new GameObject("GlobalControl").AddComponent<GlobalControl>();
    }

    /// <summary>   Runs one command; returns what it prints, or null.
    /// </summary>
    public string Run(string line)
    {
        // Repeated spaces give no empty arguments. A blank line gives an empty array, which the
        // switch maps to "" and so to the help text.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Func<int, float> f = i => float.Parse(a[i], CultureInfo.InvariantCulture);
        // Every argument after the command must parse as an invariant float, so f cannot throw in
        // the cases guarded by numbers.
        bool numbers = a.Length > 1 && Array.TrueForAll(a[1..], s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        switch (a.Length == 0 ? "" : a[0])
        {
            case "tap" when a.Length == 3 && numbers:
                Tap(f(1), f(2));
                return null;
            // This case comes after the numeric tap, so "tap 5" looks for an object named "5".
            case "tap" when a.Length == 2:
                return TapName(a[1]) ? null : "nothing named " + a[1] + " takes a tap";
            case "drag" when a.Length == 5 && numbers:
                Drag(f(1), f(2), f(3), f(4));
                return null;
            case "pinch" when a.Length == 5 && numbers:
                Pinch(f(1), f(2), f(3), f(4));
                return null;
            case "wait" when a.Length == 2 && numbers:
                Wait(f(1));
                return null;
            // show and quit ignore any extra arguments.
            case "show":
                return Show();
            case "quit":
                Host.Quit();
                return null;
            default:
                return "commands: tap X Y | tap NAME | drag X1 Y1 X2 Y2 | pinch X Y FROM TO | wait SECONDS | show | quit";
        }
    }

    /// <summary>
    /// Down and up land in separate frames, so the UI sees a press followed by a release.
    /// </summary>
    public void Tap(float x, float y)
    {
        Host.PointerDown(-1, new Vector2(x, y));
        Host.Frame();
        Host.PointerUp(-1);
        Host.Frame();
    }

    /// <summary>   Taps the center of the topmost raycastable object of that name.
    /// </summary>
    public bool TapName(string name)
    {
        // FindLast takes the last match, which the summary treats as the topmost. Names with
        // Unity's "(Clone)" suffix from Instantiate also match.
        ScreenItem item = Host.ListScreen().FindLast(i => i.raycastable && (i.gameObject.name == name || i.gameObject.name == name + "(Clone)"));
        if (item != null) Tap(item.rect.center.x, item.rect.center.y);
        return item != null;
    }

    /// <summary>   One finger from (x1, y1) to (x2, y2), 20 px a frame.
    /// </summary>
    public void Drag(float x1, float y1, float x2, float y2)
    {
        Vector2 from = new Vector2(x1, y1), to = new Vector2(x2, y2);
        // For example, 50 px gives ceil(2.5) = 3 moves of about 16.7 px. A zero-length drag still
        // makes one move.
        int steps = Math.Max(1, (int)Math.Ceiling((to - from).magnitude / 20));
        Host.PointerDown(-1, from);
        Host.Frame();
        for (int i = 1; i <= steps; i++)
        {
            // The last step, i == steps, lands exactly on `to`.
            Host.PointerMove(-1, from + (to - from) * ((float)i / steps));
            Host.Frame();
        }
        Host.PointerUp(-1);
        Host.Frame();
    }

    /// <summary>   Two fingers around (x, y), side by side, from FROM px apart to TO px apart.
    /// </summary>
    public void Pinch(float x, float y, float from, float to)
    {
        // Fingers 0 and 1 are pressed in the same frame. They are lifted in reverse order, also in
        // one frame.
        Host.PointerDown(0, new Vector2(x - from / 2, y));
        Host.PointerDown(1, new Vector2(x + from / 2, y));
        Host.Frame();
        // For example, 100 to 300 px gives 10 steps, with d = 120, 140, … 300. Spreading and
        // closing both work, since only the distance counts.
        int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(to - from) / 20));
        for (int i = 1; i <= steps; i++)
        {
            float d = from + (to - from) * i / steps;
            Host.PointerMove(0, new Vector2(x - d / 2, y));
            Host.PointerMove(1, new Vector2(x + d / 2, y));
            Host.Frame();
        }
        Host.PointerUp(1);
        Host.PointerUp(0);
        Host.Frame();
    }

    public void Wait(float seconds)
    {
        // For example, 1 s at a deltaTime of 0.02 gives 50 frames. Zero or negative seconds run no
        // frame.
        for (int i = 0; i < Mathf.RoundToInt(seconds / Time.deltaTime); i++) Host.Frame();
    }

    /// <summary>   The visible screen: path, screen rect, text / texture / fill, a line each.
    /// </summary>
    public string Show()
    {
        List<string> lines = Host.ListScreen().ConvertAll(item => item.ToString());
        return string.Join(Environment.NewLine, lines);
    }
}
