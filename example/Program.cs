/*
 * Runs the game's scripts from the console. Build recreates in code the scene an editor would
 * hold: the camera with Manager and the curtain stay in the scene, while the three views and the
 * bubble are kept out of it as prefabs. Main then reads one command per line. Command turns each
 * command into mouse, key or touch input and runs engine frames. Shown then prints one line
 * summing up the screen, with Pixel turning bubble positions into the pixel coordinates that
 * commands take.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part and no more. It builds the scene that the editor would hold,
/// then plays frames from the commands on standard input and prints what the screen shows.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Build();
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
        {
            try
            {
                // Parse errors, unknown words, missing numbers and failures inside Shown all end
                // up in the usage line, so a bad line never ends the session.
                Command(line);
                Console.WriteLine(Shown());
            }
            catch (Exception)
            {
                Console.WriteLine("commands: wait N, click X Y, press X Y, release X Y, touch X Y ..., hold X Y ..., esc");
            }
        }
    }

    /// <summary>
    /// The main camera with Manager, the curtain, and the view prefabs that Manager's fields hold.
    /// </summary>
    public static Manager Build()
    {
        Engine.Reset();
        // One material serves every Text part, and Instantiate keeps fields that point outside the
        // original, so cloned texts share it too and an alpha change shows in every view.
        var font = new Material { color = new Color { a = 1 } };
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        var manager = camera.AddComponent<Manager>();
        manager.audioSource = camera.AddComponent<AudioSource>();
        manager.pop = new AudioClip { name = "pop" };
        manager.curtain = new GameObject("Curtain");
        manager.curtain.AddComponent<Renderer>().material = new Material { color = new Color { a = 1 } };

        manager.logoView = new GameObject("Logo") { tag = "View" };
        manager.logoView.AddComponent<Logo>();
        var tap = Part(manager.logoView, font);
        tap.GetComponent<Text>().text = "TAP TO PLAY";
        tap.AddComponent<Blink>();

        manager.mainView = new GameObject("Menu") { tag = "View" };
        var menu = manager.mainView.AddComponent<Menu>();
        menu.curText = Part(manager.mainView, font);
        menu.bestText = Part(manager.mainView, font);
        var play = new GameObject("Play");
        play.transform.parent = manager.mainView.transform;
        play.AddComponent<Collider2D>();

        manager.gameView = new GameObject("Game") { tag = "View" };
        var game = manager.gameView.AddComponent<Game>();
        game.curText = Part(manager.gameView, font);
        // Not a child of the game view, so a cloned view's bubble field still points at this
        // prefab rather than at a copy.
        game.bubble = new GameObject("Bubble") { tag = "Bubble" };
        game.bubble.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        game.bubble.AddComponent<Collider2D>();
        game.bubble.AddComponent<Bubble>();

        // Objects join the scene when constructed; taking these trees out keeps their scripts from
        // getting Start and Update, leaving only the camera and curtain to run.
        Array.ForEach(new[] { manager.logoView, manager.mainView, manager.gameView, game.bubble }, Engine.Prefab);
        return manager;
    }

    private static GameObject Part(GameObject view, Material font)
    {
        var part = new GameObject("Text");
        part.transform.parent = view.transform;
        part.AddComponent<Text>().material = font;
        return part;
    }

    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] numbers = words.Skip(1).Select(int.Parse).ToArray();
        // Two numbers set the mouse in pixels from the bottom left, so 'click 240 400' aims at the
        // centre of the 480 by 800 screen.
        if (numbers.Length > 1)
        {
            Input.mousePosition = new Vector3(numbers[0], numbers[1]);
        }
        switch (words[0])
        {
            case "wait":
                // Returns before the trailing frame, so 'wait N' runs exactly N frames, or fewer
                // once quit is set.
                for (int i = 0; i < numbers[0] && !Engine.quit; i++)
                {
                    Engine.Frame();
                }
                return;
            case "click":
                // A click spans two frames: the press is seen in the first, which Frame then
                // clears, and the release is seen in the trailing one.
                Input.pressed.Add(KeyCode.Mouse0);
                Engine.Frame();
                Input.released.Add(KeyCode.Mouse0);
                break;
            case "press":
                Input.pressed.Add(KeyCode.Mouse0);
                break;
            case "release":
                Input.released.Add(KeyCode.Mouse0);
                break;
            case "esc":
                Input.released.Add(KeyCode.Escape);
                break;
            case "touch":
            case "hold":
                Input.touchSupported = true;
                // One touch per pair of numbers; 'hold' makes Stationary touches and 'touch' makes
                // Began ones.
                Input.touches = numbers.Chunk(2).Select(pair => new Touch { position = new Vector3(pair[0], pair[1]), phase = words[0] == "hold" ? TouchPhase.Stationary : TouchPhase.Began }).ToArray();
                break;
            default:
                throw new FormatException();
        }
        Engine.Frame();
        Input.touchSupported = false;
    }

    /// <summary>
    /// The view, its texts, the Play button's scale, the curtain's alpha and the bubbles' pixels.
    /// </summary>
    public static string Shown()
    {
        var texts = Engine.scene.Select(obj => obj.GetComponent<Text>()?.text).Where(text => text != null);
        // Only a clone's root gets '(Clone)' added to its name, so this finds the button inside
        // the menu clone.
        var play = GameObject.Find("Play");
        var bubbles = Engine.scene.Where(obj => obj.tag == "Bubble").Select(obj => Pixel(obj.transform.position));
        return "view " + GameObject.FindGameObjectWithTag("View")?.name + " | " + string.Join(" | ", texts)
            + (play == null ? "" : " | play " + play.transform.localScale.x)
            + " | curtain " + Camera.main.GetComponent<Manager>().curtain.GetComponent<Renderer>().material.color.a.ToString("0.00")
            + " | bubbles " + string.Join(", ", bubbles);
    }

    /// <summary>
    /// World to pixels, the inverse of the camera's ScreenToWorldPoint.
    /// </summary>
    public static string Pixel(Vector3 point)
    {
        // Gives 80 pixels per unit, from 800 / (2 * 5), so world (1, 0) prints as 320 400; the
        // camera's x and y are left out, and Build sets both to 0.
        float scale = Screen.height / (2 * Camera.main.orthographicSize);
        return Math.Round(point.x * scale + Screen.width / 2f) + " " + Math.Round(point.y * scale + Screen.height / 2f);
    }
}
