// The start: builds the scene, runs its frames, reads typed commands and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;

// Thirty frames run before the first print, so each active behaviour's Start and its first Updates
// happen before anything is printed.
Scene.Build();
Scene.Run(1f);
Print();
string line;
// Reading stops at end of input, or once Application.Quit has cleared Engine.running.
while (Engine.running && (line = Console.ReadLine()) != null) {
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float seconds = 1f;
    switch (words.FirstOrDefault()) {
        // A name that no active object has prints a notice, and continue then skips both the
        // frames and the print.
        case "tap" when words.Length == 2:
            if (!Scene.Tap(words[1])) {
                Console.WriteLine("There is no " + words[1] + " on the scene.");
                continue;
            }
            break;
        case "back":
            Input.keyDown = KeyCode.Escape;
            break;
        // A number that won't parse falls to the default case; wait 2.5 runs 75 frames.
        case "wait" when words.Length == 2 && float.TryParse(words[1], out seconds):
            break;
        case "pause":
        case "resume":
            Engine.Broadcast("OnApplicationPause", words[0] == "pause");
            break;
        case "quit":
            Application.Quit();
            break;
        default:
            Console.WriteLine("Commands: tap NAME, back, wait SECONDS, pause, resume, quit");
            continue;
    }
    Scene.Run(seconds);
    Print();
}
Console.WriteLine(Engine.running ? "End of input." : "The game has quit.");

static void Print() {
    Console.WriteLine("-- screen at " + Time.realtimeSinceStartup.ToString("0.0") + " s --");
    // An object prints only when it shows and its parent doesn't, so its children's texts print on
    // its line instead of their own.
    foreach (var obj in Engine.scene.Where(o => Shows(o) && !Shows(o.transform.parent?.gameObject))) {
        // Distinct prints a text and its shadow once when they hold the same words; escaped
        // newlines keep each object on one line.
        var texts = obj.GetComponentsInChildren<TextMesh>().Select(t => " \"" + t.text?.Replace("\n", "\\n") + "\"").Distinct();
        var material = obj.renderer?.sharedMaterial;
        Console.WriteLine("  " + obj.name + string.Concat(texts) + (material != null ? " [" + material.name + "]" : "")
            + (obj.GetComponent<BoxCollider>() != null ? " (tap)" : ""));
    }
    var labels = GUI.labels.Where(l => l.style.normal.textColor != Color.black).Select(l => l.text
        + (l.style.alignment == TextAnchor.UpperRight ? " top right" : " top left") + (l.style.normal.textColor == Color.red ? ", red" : ""));
    if (labels.Any()) {
        Console.WriteLine("  HUD: " + string.Join(" | ", labels) + " (" + GUI.labels.Count(l => l.style.normal.textColor == Color.black) + " black outline labels)");
    }
    var audio = Camera.main.GetComponent<AudioSource>();
    Console.WriteLine("  sounds: " + string.Join(", ", audio.heard.Select(c => c.name)));
    audio.heard.Clear();
    Console.WriteLine("  ad banner: " + (AdvertisementHandler.Shown ? "shown" : "hidden"));
}

// Needs an active object in front of the camera (z > 0), projected inside the screen with the
// edges counted, and holding a text at or below it, a renderer or a collider. Null gives false, so
// top-level objects always pass Print's parent test.
static bool Shows(GameObject obj) {
    if (obj == null || !obj.activeInHierarchy) {
        return false;
    }
    var point = Camera.main.WorldToScreenPoint(obj.transform.position);
    return point.z > 0 && point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height
        && (obj.GetComponentInChildren<TextMesh>() != null || obj.renderer != null || obj.GetComponent<BoxCollider>() != null);
}
