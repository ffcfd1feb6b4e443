/*
 * Plays the game end to end through the static Engine and Scene helpers. Each test builds the
 * scene, taps named objects and advances simulated time. It then reads the results back from scene
 * objects, GUI labels, the audio clips heard, and PlayerPrefs. Small helpers turn those readings
 * into numbers: Question parses the cloud's text into a product, Answers reads the five button
 * labels, and Button picks the button whose answer matches. The tests cover the menu, scoring and
 * penalties, the HUD, the round end, navigation, ad removal, touches, animation, analytics
 * sessions and localization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics: the tests of this one class run one after another.
public class GameTests {
    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one. It clears the
    /// engine, hides ads and sets the store answer back to Unpaid, so that state from one test or
    /// theory case cannot carry over into the next.
    /// </summary>
    public GameTests() {
        Engine.Reset();
        AdvertisementHandler.HideAds();
        IAP.Answer = IAP.StoreAnswer.Unpaid;
    }

    static void Start() {
        Scene.Build();
        Scene.Run(1f);
    }

    static void Tap(string name, float seconds = 1f) {
        // A failed tap fails the test here, so a wrong object name shows up at the tap and not at
        // a later assertion.
        Assert.True(Scene.Tap(name));
        Scene.Run(seconds);
    }

    static void Back() {
        Input.keyDown = KeyCode.Escape;
        Scene.Run(1f);
    }

    static string[] Texts(string name) {
        return GameObject.Find(name).GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray();
    }

    static string[] Heard() {
        // The list fills with each clip played on the main camera, and Heard clears it. Each call
        // returns only the sounds since the previous call, which is why tests call Heard() on its
        // own to drop earlier clicks.
        var heard = Camera.main.GetComponent<AudioSource>().heard;
        var names = heard.Select(c => c.name).ToArray();
        heard.Clear();
        return names;
    }

    static GameObject Cloud() {
        // The last cloud is taken because a consumed cloud stays in the scene for a moment beside
        // the new one.
        return Engine.scene.Last(o => o.name == "Cloud");
    }

    static int Question() {
        // For example, "7x8=?" trims to "7x8", which splits into 7 and 8, giving 56.
        var factors = Cloud().GetComponentInChildren<TextMesh>().text.TrimEnd('=', '?').Split('x');
        return int.Parse(factors[0]) * int.Parse(factors[1]);
    }

    static int Worth(int product) {
        // The points a product earns. For example, 9 gives 4, 10 and 12 give 8, and 20 and 56 give
        // 10.
        return product < 10 ? 4 : product < 20 ? 8 : 10;
    }

    static int[] Answers() {
        return Enumerable.Range(1, 5).Select(i => int.Parse(Texts("ButtonPrefab" + i)[0])).ToArray();
    }

    static string Button(Predicate<int> answer) {
        // FindIndex is zero-based and the names are one-based. If no answer matches, the result is
        // "ButtonPrefab0", and the tap assertion then fails.
        return "ButtonPrefab" + (Array.FindIndex(Answers(), answer) + 1);
    }

    static string Material(string name) {
        // Button state is read from the shared material's name: buttonGood, buttonWrong or
        // buttonCorrect.
        return GameObject.Find(name).renderer.sharedMaterial.name;
    }

    static int Score() {
        // Substring(7) drops the seven characters of "Score: ". Last takes the topmost copy of the
        // label.
        return int.Parse(GUI.labels.Last(l => l.text.StartsWith("Score: ")).text.Substring(7));
    }

    static void CameraAt(float y) {
        // The camera position is allowed to be within 0.5 of the target height.
        Assert.InRange(Camera.main.transform.position.y, y - 0.5f, y + 0.5f);
    }

    /// <summary>
    /// Each HUD text must be drawn as exactly four black copies plus a final copy in the given
    /// color. All copies must share the same anchor.
    /// </summary>
    static void AssertHud(string text, TextAnchor corner, Color color) {
        var labels = GUI.labels.Where(l => l.text == text).ToList();
        Assert.Equal(4, labels.Count(l => l.style.normal.textColor == Color.black));
        Assert.Equal(color, labels.Last().style.normal.textColor);
        Assert.All(labels, l => Assert.Equal(corner, l.style.alignment));
    }

    [Fact]
    public void StartShowsTheMenuInEnglishWithTheBanner() {
        Start();
        // Menu texts come in pairs of TextMesh children, and both must match.
        Assert.Equal(new[] { "Please wait", "Please wait" }, Texts("PlzWait"));
        Assert.Equal("Remove\nads", Texts("RemoveAds")[0]);
        Assert.Equal("- Ad space -", Texts("BannerPlugText")[0]);
        Assert.Null(GameObject.Find("HighScore"));
        Assert.True(AdvertisementHandler.Shown);
        // While the banner shows, the camera covers 0.9 of the screen height.
        Assert.Equal(0.9f, Camera.main.rect.height);
    }

    [Fact]
    public void StartWithAdsOffAndABestScoreHidesTheBalloon() {
        PlayerPrefs.SetInt("ads", 0);
        PlayerPrefs.SetInt("highscore", 12);
        Start();
        Assert.Equal(new[] { "High score: 12", "High score: 12" }, Texts("HighScore"));
        Assert.Null(GameObject.Find("Baloon"));
        Assert.False(AdvertisementHandler.Shown);
        Assert.Equal(1f, Camera.main.rect.height);
    }

    [Fact]
    public void PlayAsksAQuestionWithFiveAnswers() {
        Start();
        Tap("Play");
        Assert.Equal(new[] { "click" }, Heard());
        // The first factor is 2–9 and the second is 1–9.
        Assert.Matches(@"^[2-9]x[1-9]=\?$", Cloud().GetComponentInChildren<TextMesh>().text);
        Assert.Equal(5, Answers().Distinct().Count());
        Assert.Contains(Question(), Answers());
        AssertHud("60", TextAnchor.UpperRight, Color.white);
    }

    [Fact]
    public void RightAnswerScoresItsWorthConsumesTheCloudAndAsksTheNext() {
        Start();
        Tap("Play");
        Heard();
        var worths = new HashSet<int>();
        // The loop stops once all three worth bands (4, 8, 10) have been seen, and gives up after
        // 40 questions.
        for (int i = 0; i < 40 && worths.Count < 3; i++) {
            int product = Question(), score = Score();
            var cloud = Cloud();
            Tap(Button(a => a == product), 0.5f);
            Assert.Equal(new[] { "correct" }, Heard());
            Assert.Equal(score + Worth(product), Score());
            // A consumed cloud is reparented to the camera. It is gone from the scene 1.1 s after
            // the tap.
            Assert.Same(Camera.main.transform, cloud.transform.parent);
            Assert.NotSame(cloud, Cloud());
            Scene.Run(0.6f);
            Assert.DoesNotContain(cloud, Engine.scene);
            worths.Add(Worth(product));
        }
        Assert.Equal(3, worths.Count);
    }

    [Fact]
    public void WrongAnswerMarksTheButtonsLocksThemAndAsksTheNextTwoSecondsLater() {
        Start();
        Tap("Play");
        Heard();
        int product = Question();
        var cloud = Cloud();
        string wrong = Button(a => a != product), right = Button(a => a == product);
        Tap(wrong, 0.5f);
        Assert.Equal(new[] { "wrong" }, Heard());
        Assert.Equal("buttonWrong", Material(wrong));
        Assert.Equal("buttonCorrect", Material(right));
        Assert.Equal(0, Score());

        // After a wrong answer the buttons are locked: tapping the right one plays nothing, scores
        // nothing and keeps the same cloud.
        Tap(right, 0.5f);
        Assert.Empty(Heard());
        Assert.Equal(0, Score());
        Assert.Same(cloud, Cloud());

        Scene.Run(2f);
        Assert.NotSame(cloud, Cloud());
        Assert.All(Enumerable.Range(1, 5), i => Assert.Equal("buttonGood", Material("ButtonPrefab" + i)));

        product = Question();
        Tap(Button(a => a == product));
        int score = Score();
        product = Question();
        Tap(Button(a => a != product));
        // The penalty is half the worth, rounded down by integer division, and the score never
        // goes below zero. For example, a score of 8 and a wrong 12 (worth 8) gives 4; a score of
        // 4 and a wrong 56 (worth 10) gives max(0, −1), which is 0.
        Assert.Equal(Math.Max(0, score - Worth(product) / 2), Score());
    }

    [Fact]
    public void HudShowsTheScoreAndTheSecondsLeftRedUnderTen() {
        Start();
        Tap("Play");
        AssertHud("Score: 0", TextAnchor.UpperLeft, Color.white);
        AssertHud("60", TextAnchor.UpperRight, Color.white);
        // Late in the round the countdown reads 9 and turns red.
        Scene.Run(50.5f);
        AssertHud("9", TextAnchor.UpperRight, Color.red);
    }

    [Fact]
    public void RoundEndAwardsTheMedalCountsUpAndKeepsTheBest() {
        Start();
        Tap("Play");
        int product = Question();
        Tap(Button(a => a == product));
        Heard();
        // The shown score counts up: mid-way it is between 1 and 3, and 1.1 s later it reaches its
        // final value.
        Scene.Run(59f);
        Assert.InRange(int.Parse(Texts("ScoreNum")[0]), 1, 3);
        Scene.Run(1.1f);
        Assert.Equal(new[] { "4", "4" }, Texts("ScoreNum"));
        Assert.Equal("medalHighScore", Material("Medal"));
        Assert.Equal(new[] { "New high score", "New high score" }, Texts("Score"));
        Assert.Equal(new[] { "winHighscore" }, Heard());
        Assert.Equal(4, PlayerPrefs.GetInt("highscore", 0));

        Tap("MenuButton");
        Assert.Equal(new[] { "High score: 4", "High score: 4" }, Texts("HighScore"));
        // A whole round with no answers scores 0. That does not beat the stored 4, so the normal
        // medal and "win" sound appear and the best score is left alone.
        Tap("Play", 61f);
        Assert.Equal("medalNormal", Material("Medal"));
        Assert.Equal("Score", Texts("Score")[0]);
        Assert.Equal("win", Heard().Last());
        Assert.Equal(4, PlayerPrefs.GetInt("highscore", 0));
    }

    [Fact]
    public void RepeatMenuAndBackMoveBetweenTheScreens() {
        Start();
        Tap("Play");
        int product = Question();
        // Back is pressed 0.1 s after a wrong answer. The camera returns to the menu, the HUD is
        // gone, and two seconds later exactly one cloud exists.
        Tap(Button(a => a != product), 0.1f);
        Back();
        CameraAt(0f);
        Assert.Empty(GUI.labels);
        Scene.Run(2f);
        Assert.Single(Engine.scene, o => o.name == "Cloud");

        Tap("Play");
        product = Question();
        Tap(Button(a => a != product), 0.1f);
        Back();
        Tap("Play", 0.5f);
        var cloud = Cloud();
        Scene.Run(2f);
        // A next question left pending from the abandoned round does not replace the new round's
        // cloud.
        Assert.Same(cloud, Cloud());
        Scene.Run(59f);
        // The results screen sits at camera height 10.
        CameraAt(10f);
        Tap("RepeatButton");
        AssertHud("60", TextAnchor.UpperRight, Color.white);
        Scene.Run(60f);
        Back();
        CameraAt(0f);
        Back();
        // Back from the menu stops the engine.
        Assert.False(Engine.running);
    }

    [Theory]
    [InlineData(IAP.StoreAnswer.Unpaid, true)]
    [InlineData(IAP.StoreAnswer.Paid, false)]
    [InlineData(IAP.StoreAnswer.AlreadyOwned, false)]
    public void RemoveAdsWaitsForTheStoreAndTurnsTheAdsOffWhenPaid(IAP.StoreAnswer answer, bool adsStay) {
        IAP.Answer = answer;
        Start();
        Tap("Baloon");
        // The store screen sits at camera height 40. Back is ignored while it waits for the
        // store's answer.
        CameraAt(40f);
        Assert.Equal("Please wait", Texts("PlzWait")[0]);
        Back();
        CameraAt(40f);
        Scene.Run(4f);
        CameraAt(0f);
        Assert.Equal(adsStay, AdvertisementHandler.Shown);
        Assert.Equal(adsStay, GameObject.Find("Baloon") != null);
        // A Paid or AlreadyOwned answer stores ads as 0, hides the balloon and banner, and gives
        // the camera full height.
        Assert.Equal(adsStay ? 1 : 0, PlayerPrefs.GetInt("ads", 1));
        Assert.Equal(adsStay ? 0.9f : 1f, Camera.main.rect.height);
    }

    [Fact]
    public void TouchHelperReportsDownDragAndUpPerFinger() {
        Start();
        var seen = new List<string>();
        TouchHelper.Instance.OnTouchDown += (p, finger) => seen.Add("down " + finger);
        TouchHelper.Instance.OnDrag += (p, finger) => seen.Add("drag " + finger);
        TouchHelper.Instance.OnTouchUp += (p, finger) => seen.Add("up " + finger);
        Input.touches = new[] { new Touch { fingerId = 0 } };
        Engine.Frame(1f / 30);
        Input.touches = new[] { new Touch { fingerId = 0, deltaPosition = new Vector2(5f, 0f) }, new Touch { fingerId = 1 } };
        Engine.Frame(1f / 30);
        Engine.Frame(1f / 30);
        // Events are listed frame by frame: finger 0 goes down in the first frame; finger 0 drags
        // and finger 1 goes down in the second; both fingers go up in the third.
        Assert.Equal(new[] { "down 0", "drag 0", "down 1", "up 0", "up 1" }, seen);
    }

    [Fact]
    public void BaloonBobsTheHourglassSwingsAndAShakenCloudRocksHalfASecond() {
        Start();
        var baloon = GameObject.Find("Baloon").transform;
        var hourglass = GameObject.Find("Hourglass").transform;
        var position = baloon.position;
        var swing = hourglass.rotation;
        Scene.Run(0.5f);
        Assert.NotEqual(position, baloon.position);
        // The balloon moves, but stays within 0.04 of (0, 1.6, 5).
        Assert.InRange((baloon.position - new Vector3(0f, 1.6f, 5f)).magnitude, 0f, 0.04f);
        Assert.NotEqual(swing, hourglass.rotation);

        Tap("Play");
        int product = Question();
        var cloud = Cloud().transform;
        Tap(Button(a => a != product), 0.2f);
        Assert.NotEqual(Quaternion.identity, cloud.rotation);
        Scene.Run(0.4f);
        // By 0.6 s after the wrong tap the rocking has ended, so the rotation no longer changes.
        var rocked = cloud.rotation;
        Scene.Run(0.5f);
        Assert.Equal(rocked, cloud.rotation);
    }

    [Fact]
    public void AnalyticsSessionFollowsStartPauseResumeAndQuit() {
        var agent = FlurryAgent.Instance;
        // The agent instance outlives the test, so session starts are counted from this baseline.
        // Start and the resume make the two new sessions.
        int started = agent.SessionsStarted;
        Start();
        Assert.True(agent.SessionOpen);
        Engine.Broadcast("OnApplicationPause", true);
        Assert.False(agent.SessionOpen);
        Engine.Broadcast("OnApplicationPause", false);
        Assert.True(agent.SessionOpen);
        Assert.Equal(started + 2, agent.SessionsStarted);
        Back();
        Assert.False(agent.SessionOpen);
    }

    [Fact]
    public void StringsFollowTheDeviceLanguageWhereItsFileExists() {
        // The language file is written into the output Resources folder and deleted in finally.
        // The culture is restored there too, so other tests are unaffected.
        var file = Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "russian.xml");
        var culture = CultureInfo.CurrentCulture;
        try {
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            Localization.Init();
            Assert.Equal("english", Localization.CurrentLanguage);
            Assert.Equal("Score", Strings.Translate("score"));
            // With no Russian file, the language falls back to English, and unknown keys come back
            // wrapped in '#'.
            Assert.Equal("#missing#", Strings.Translate("missing"));
            File.WriteAllText(file, "<Locale><score>Счёт</score></Locale>");
            Localization.Init();
            Assert.Equal("russian", Localization.CurrentLanguage);
            Assert.Equal("Счёт", Strings.Translate("score"));
        } finally {
            File.Delete(file);
            CultureInfo.CurrentCulture = culture;
        }
    }
}
