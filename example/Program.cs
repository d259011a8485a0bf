// The engine's part and no more: makes the scene's objects, calls Start on the scripts once and
// Update about 60 times a second, counts an arrow key typed here as held for one frame, and prints
// a line whenever the camera, the lamps or the blinds changed, in place of drawing them.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main()
    {
        var right = Lamp("Point light desna");
        var left = Lamp("Point light leva");
        new GameObject("Directional Light").AddComponent<Light>();
        var blinds = new GameObject("Blinds");
        blinds.transform.position = new Vector3(0, 27, 0);
        var camera = new GameObject("Main Camera");
        camera.AddComponent<camera_movement>();
        camera.AddComponent<connection>();

        camera.SendMessage("Start");
        var frame = Stopwatch.StartNew();
        string shown = null;
        while (true)
        {
            Input.heldKeys.Clear();
            while (Console.KeyAvailable)
            {
                if (Enum.TryParse(Console.ReadKey(true).Key.ToString(), out KeyCode key))
                {
                    Input.heldKeys.Add(key);
                }
            }
            Time.deltaTime = (float)frame.Elapsed.TotalSeconds;
            frame.Restart();
            camera.SendMessage("Update");

            var state = $"camera {camera.transform.position} | right lamp {right.intensity} {right.color}"
                + $" | left lamp {left.intensity} {left.color} | blinds {blinds.transform.position.y}";
            if (state != shown)
            {
                Console.WriteLine(shown = state);
            }
            Thread.Sleep(1000 / 60);
        }
    }

    static Light Lamp(string name)
    {
        var lamp = new GameObject(name).AddComponent<Light>();
        lamp.intensity = 3;
        lamp.color = Color.white;
        return lamp;
    }
}
