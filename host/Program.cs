// The start of the program. In the engine, a scene file creates the game's objects and the engine
// runs them; here this host does that part and no more. It builds the scene in code (Scene.cs),
// runs the stand-in engine loop at its 0.02 s step, and turns typed commands into touches that go
// through the engine's Input to the game's InputController.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    static class Program
    {
        static Camera camera;

        /// <summary>Places on the touch screen itself, for swipes where no object is named (as a fraction of the screen).</summary>
        static readonly Dictionary<string, Vector2> ScreenPoints = new Dictionary<string, Vector2>
        {
            { "ScreenLeft", new Vector2(0.1f, 0.5f) }, { "ScreenRight", new Vector2(0.9f, 0.5f) },
            { "ScreenTop", new Vector2(0.5f, 0.75f) }, { "ScreenBottom", new Vector2(0.5f, 0.25f) }
        };

        static int Main(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--save") PlayerPrefs.FilePath = args[i + 1];

            camera = Scene.Build();
            // Boot: the title screen opens and the black fader fades out.
            EngineLoop.Run(1f);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                RunCommand(line);
            }
            return 0;
        }

        static void RunCommand(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            float seconds;
            if (words[0] == "tap" && words.Length == 2) Touch(words.Skip(1).ToArray());
            else if (words[0] == "drag" && words.Length >= 3) Touch(words.Skip(1).ToArray());
            else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) EngineLoop.Run(seconds);
            else if (words[0] == "screen" && words.Length == 1) PrintScreen();
            else Console.WriteLine("unknown command: " + line.Trim() + " (use: tap NAME, drag NAME NAME ..., wait SECONDS, screen)");
        }

        /// <summary>
        /// Presses on the first object, holds a moment and moves over each of the others in turn
        /// when there are more, then releases on the last and lets the game react.
        /// </summary>
        static void Touch(string[] names)
        {
            var points = new List<Vector2>();
            foreach (string name in names)
            {
                Vector2 point;
                if (!ScreenPointOf(name, out point))
                {
                    Console.WriteLine("not on screen: " + name);
                    return;
                }
                points.Add(point);
            }

            Frame(points[0], TouchPhase.Began);
            if (points.Count > 1)
            {
                for (int i = 0; i < 10; i++) Frame(points[0], TouchPhase.Stationary);
                for (int i = 1; i < points.Count; i++)
                    for (int step = 1; step <= 8; step++)
                        Frame(points[i - 1] + (points[i] - points[i - 1]) * (step / 8f), TouchPhase.Moved);
            }
            Frame(points[points.Count - 1], TouchPhase.Ended);
            Input.touches = new Touch[0];
            EngineLoop.Run(0.3f);
        }

        static void Frame(Vector2 position, TouchPhase phase)
        {
            Input.touches = new[] { new Touch { fingerId = 0, position = position, phase = phase } };
            EngineLoop.Step();
        }

        /// <summary>The centre of the object's collider (or of the object) on the screen, if it is active and on it.</summary>
        static bool ScreenPointOf(string name, out Vector2 point)
        {
            if (ScreenPoints.TryGetValue(name, out point))
            {
                point = new Vector2(point.x * camera.pixelWidth, point.y * camera.pixelHeight);
                return true;
            }
            GameObject target = GameObject.Find(name);
            if (target == null) return false;
            BoxCollider2D box = target.GetComponent<BoxCollider2D>();
            Vector3 world = box != null ? target.transform.TransformPoint(box.offset) : target.transform.position;
            point = camera.WorldToScreenPoint(world);
            return OnScreen(world);
        }

        static bool OnScreen(Vector3 world)
        {
            Vector3 p = camera.WorldToScreenPoint(world);
            return p.x >= 0 && p.x <= camera.pixelWidth && p.y >= 0 && p.y <= camera.pixelHeight;
        }

        /// <summary>The active director, then the text on screen in reading order, then what can be touched.</summary>
        static void PrintScreen()
        {
            GameDirector director = GameDirectorManager.ActiveGameDirector;
            Console.WriteLine("director: " + (director == null ? "none" : director.DirectorID));

            var labels = Object.FindObjectsOfType<SuperTextMesh>().Select(l => new { l.transform, text = l.Text })
                .Concat(Object.FindObjectsOfType<TextMesh>().Select(l => new { l.transform, text = l.text }))
                .Where(l => !string.IsNullOrEmpty(l.text) && OnScreen(l.transform.position) && Math.Abs(l.transform.lossyScale.x) > 0.01f)
                .OrderByDescending(l => Math.Round(l.transform.position.y, 1)).ThenBy(l => l.transform.position.x);
            foreach (var label in labels)
                Console.WriteLine("  " + label.transform.name + ": " + label.text + " " + Position(label.transform.position));

            var touchable = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled && OnScreen(b.transform.position)).Select(b => b.name);
            Console.WriteLine("touch: " + string.Join(" ", touchable));
        }

        static string Position(Vector3 p)
        {
            return "(" + p.x.ToString("F1", CultureInfo.InvariantCulture) + ", " + p.y.ToString("F1", CultureInfo.InvariantCulture) + ")";
        }
    }
}
