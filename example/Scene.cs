// The engine's part of the start: builds the game's scene in code, as the engine loads it on a phone, and runs
// its frames at 30 a second.
using System;
using UnityEngine;

public static class Scene {
    /// <summary>
    /// The GameObject constructor appends each object to Engine.scene, so this order sets the order
    /// of Start, of Update and of the printed lines.
    /// </summary>
    public static void Build() {
        // The camera sits at the origin and looks along +z, so objects at z 0 never show.
        var camera = Add("Main Camera", 0f, 0f, 0f, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        camera.AddComponent<TouchHelper>();
        var main = camera.AddComponent<Main>();
        var buttons = Add("buttons", 0f, -5f, 0f, parent: camera);
        for (int i = 1; i <= 5; i++) {
            // Boxes 0.3 wide at steps of 0.4 leave gaps of 0.1. Under the parent's y of -5 they
            // sit at world y -6.2 and z 3, which projects far below the screen.
            var button = Add("ButtonPrefab" + i, -0.8f + 0.4f * (i - 1), -1.2f, 3f, "AnswerButton", buttons);
            button.AddComponent<Renderer>();
            button.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            Text("text", button);
        }

        Add("Play", 0f, -0.5f, 5f, "Play").AddComponent<BoxCollider>();
        var baloon = Add("Baloon", 0f, 1.6f, 5f, "BaloonButton");
        baloon.AddComponent<Baloon>();
        baloon.AddComponent<BoxCollider>();
        Text("RemoveAds", baloon);
        var highScore = Add("HighScore", 0f, -1.5f, 5f);
        highScore.AddComponent<TextMesh>();
        Text("Shadow", highScore);
        Add("BannerPlugText", 0f, 2.6f, 5f).AddComponent<TextMesh>();

        // At z 5, a y of 40 projects to about 9500 pixels up, well over the 1280 top, so this
        // group starts out of view. The result group near y 10 starts out of view as well.
        Texts(Add("PlzWait", 0f, 40f, 5f));
        Add("Hourglass", 0f, 39f, 5f).AddComponent<Hourglass>();

        Add("Medal", 0f, 11f, 5f).AddComponent<Renderer>();
        Texts(Add("Score", 0f, 10.4f, 5f));
        Texts(Add("ScoreNum", 0f, 9.9f, 5f));
        Add("RepeatButton", -0.8f, 9f, 5f, "RepeatButton").AddComponent<BoxCollider>();
        Add("MenuButton", 0.8f, 9f, 5f, "MenuButton").AddComponent<BoxCollider>();

        Add("Flurry", 0f, 0f, 0f).AddComponent<Flurry>();
        var cloud = Add("Cloud", 0f, -1000f, 0f);
        cloud.AddComponent<CloudScript>();
        Text("text", cloud);

        main.cloudPrefab = cloud;
        // Each public Material field of Main gets a material named after the field. Each AudioClip
        // field gets a clip named after the field with every "Sound" removed, so a field hitSound
        // yields a clip named hit.
        foreach (var field in typeof(Main).GetFields()) {
            if (field.FieldType == typeof(Material)) {
                field.SetValue(main, new Material { name = field.Name });
            } else if (field.FieldType == typeof(AudioClip)) {
                field.SetValue(main, new AudioClip { name = field.Name.Replace("Sound", "") });
            }
        }
    }

    public static void Run(float seconds) {
        // The condition is checked before each frame: 2.5 s runs 75 frames, zero or less runs
        // none, and a frame that quits the game ends the loop.
        for (int i = 0; i < Math.Round(seconds * 30) && Engine.running; i++) {
            Engine.Frame(1f / 30);
        }
    }

    // A one-frame touch at the object's point on the screen; false when no such object is on the scene.
    public static bool Tap(string name) {
        var target = GameObject.Find(name);
        if (target == null) {
            return false;
        }
        var point = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.touches = new[] { new Touch { position = new Vector2(point.x, point.y) } };
        return true;
    }

    /// <summary>
    /// The parent is set before localPosition because the parent setter keeps the world position;
    /// in the other order x, y, z would end up as world coordinates.
    /// </summary>
    static GameObject Add(string name, float x, float y, float z, string tag = null, GameObject parent = null) {
        var obj = new GameObject(name) { tag = tag };
        obj.transform.parent = parent?.transform;
        obj.transform.localPosition = new Vector3(x, y, z);
        return obj;
    }

    static void Text(string name, GameObject parent) {
        Add(name, 0f, 0f, 0f, parent: parent).AddComponent<TextMesh>();
    }

    static void Texts(GameObject parent) {
        Text("text", parent);
        Text("shadow", parent);
    }
}
