/*
 * Drives a timed multiplication quiz. StartGame, EndGame, GoMainMenu and GoWait each set the
 * phase, reset startTime and snap this object to a start position, and Update then eases it toward
 * that phase's target. Touches from TouchHelper are raycast to tagged objects in ObjectTouched,
 * which starts games, checks answers or begins the ad-removal purchase. Each question spawns a
 * cloud showing "a x b=?" and fills five buttons with nearby products, while OnGUI draws the score
 * and the 60-second timer. High score and the ad setting persist in PlayerPrefs behind cached
 * properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour {
    
    /// <summary>
    /// Set in Awake so other classes, such as IAPManager, can reach the scene's Main. It stays null
    /// until that Awake has run.
    /// </summary>
    static Main instance;

    public static Main Instance {
        get { return instance; }
    }

    /// <summary>
    /// The prefab must contain a child named "text" with a TextMesh, which SpawnNextCloud fills
    /// with the question.
    /// </summary>
    public GameObject cloudPrefab;

    /// <summary>
    /// buttonGood is reset on all buttons for each question. buttonWrong marks a wrong pick, and
    /// buttonCorrect reveals the right one.
    /// </summary>
    public Material buttonGood;
    public Material buttonCorrect;
    public Material buttonWrong;

    public Material medalNormal;
    public Material medalHighScore;

    public AudioClip clickSound;
    public AudioClip wrongSound;
    public AudioClip correctSound;
    public AudioClip winSound;
    public AudioClip winHighscoreSound;

    AudioSource audioSource;

    /// <summary>
    /// Parent of the five answer buttons. Its child order must match the ButtonPrefab1..5 names,
    /// because ObjectTouched colours GetChild(i) by currentAnswers[i].
    /// </summary>
    GameObject buttons;
    TextMesh highScoreText;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// -1 means not yet read. Any stored high score is zero or more, so the first read replaces it.
    /// </summary>
    int highScoreCache = -1;

    int HighScore {
        get {
            if (highScoreCache < 0) {
                highScoreCache = PlayerPrefs.GetInt("highscore", 0);
            }
            return highScoreCache;
        }
        // Writes through to PlayerPrefs and saves at once, so a new record survives the app being
        // killed.
        set {
            highScoreCache = value;
            PlayerPrefs.SetInt("highscore", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// With ads on, the camera draws only the bottom 90% of the screen, leaving the top strip for
    /// the banner that AdMobSelector places at the top. OnGUI shifts its labels down by the same
    /// share.
    /// </summary>
    void UpdateScreenViewport() {
        if(AdsShow) {
            camera.rect = new Rect(0f, 0f, 1f, 0.9f);
        } else {
            camera.rect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    /// <summary>
    /// Uses the same lazy cache as highScoreCache. "ads" defaults to 1, so ads stay on until a
    /// purchase turns them off.
    /// </summary>
    int adsShowCache = -1;

    public bool AdsShow {
        get {
            if (adsShowCache < 0) {
                adsShowCache = PlayerPrefs.GetInt("ads", 1);
            }
            return adsShowCache != 0;
        }
        // IAPManager sets this to false after a purchase. That persists the choice, restores the
        // full viewport, hides the "Baloon" buy button and hides the banner.
        set {
            adsShowCache = value ? 1 : 0;
            PlayerPrefs.SetInt("ads", adsShowCache);
            PlayerPrefs.Save();
            UpdateScreenViewport();
            if (value) {
                AdMobSelector.Instance.Show();
            } else {
                GameObject.Find("Baloon").SetActive(false);
                AdMobSelector.Instance.Hide();
            }
        }
    }

    /// <summary>
    /// Hides the high-score label while it is 0. The label and its "Shadow" child get the same text
    /// so they stay aligned.
    /// </summary>
    void CheckHighScoreVisible() {
        if (HighScore == 0) {
            highScoreText.gameObject.SetActive(false);
        } else {
            highScoreText.gameObject.SetActive(true);
            highScoreText.text = Strings.Translate("highscore") + ": " + HighScore;
            highScoreText.transform.FindChild("Shadow").GetComponent<TextMesh>().text = Strings.Translate("highscore") + ": " + HighScore;
        }
    }

	/// <summary>
	/// Localization.Init must run before ApplyLocalization and CheckHighScoreVisible, since both
	/// translate strings and GetString needs the loaded dictionary. Subscribing to TouchHelper here
	/// relies on its Awake having already set TouchHelper.Instance.
	/// </summary>
	void Start () {
        Localization.Init();
        ApplyLocalization();

        TouchHelper.Instance.OnTouchDown += Instance_OnTouchDown;

        audioSource = GetComponent<AudioSource>();

        buttons = transform.Find("buttons").gameObject;

        highScoreText = GameObject.Find("HighScore").GetComponent<TextMesh>();
        CheckHighScoreVisible();

        if (AdsShow) {
            AdMobSelector.Instance.Show();
        } else {
            GameObject.Find("Baloon").SetActive(false);
        }

        UpdateScreenViewport();

        // Builds allAnswers from every distinct product of 1..9 by 1..9 in the order first met:
        // 1..9, then 10, 12, 14, 16, 18 from the 2 row, and so on. The list is not sorted, and
        // UpdateButtonsText takes its wrong answers as neighbours in this order.
        List<int> list = new List<int>();

        for (int i = 1; i < 10; i++) {
            for (int j = 1; j < 10; j++) {
                if (!list.Contains(i * j)) {
                    list.Add(i * j);
                }
            }
        }

        allAnswers = list.ToArray();
	}

    /// <summary>
    /// Translations may hold a literal backslash-n, which becomes a real line break for these
    /// multi-line TextMeshes.
    /// </summary>
    void ApplyLocalization() {
        foreach (var txt in GameObject.Find("PlzWait").GetComponentsInChildren<TextMesh>()) {
            txt.text = Strings.Translate("please_wait");
        }
        
        GameObject.Find("RemoveAds")
            .GetComponentInChildren<TextMesh>().text = Strings.Translate("remove_ads").Replace("\\n", "\n");

        GameObject.Find("BannerPlugText")
            .GetComponentInChildren<TextMesh>().text = "- " + Strings.Translate("ads_place").Replace("\\n", "\n") + " -";
    }

    /// <summary>
    /// trueAnswer is the product on the current cloud. currentAnswers holds the five shown values,
    /// indexed like the button children.
    /// </summary>
    int trueAnswer;
    int[] allAnswers;
    int[] currentAnswers;

    /// <summary>
    /// Set after a wrong pick so further taps are ignored until UpdateButtonsText prepares the next
    /// question.
    /// </summary>
    bool lockButtons;

    /// <summary>
    /// startTime is the real time at which the current phase began, and the round timer, the score
    /// count-up and the wait screen are measured from it. cloudNum counts questions this round and
    /// widens the range of the second factor.
    /// </summary>
    float startTime;
    int cloudNum;

	/// <summary>
	/// Turns the touch into a ray from the main camera. Only colliders can be hit, and the nearest
	/// hit decides which object was pressed.
	/// </summary>
	void Instance_OnTouchDown(Vector2 pos, int finger) {
        Ray r = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y));
        RaycastHit hit;
        if (Physics.Raycast(r, out hit)) {
            Debug.DrawRay(r.origin, r.direction);
            ObjectTouched(hit.collider.gameObject);
        }
    }

    /// <summary>
    /// The tag decides the action. Each tag test runs separately, and an object has one tag, so
    /// only one branch acts.
    /// </summary>
    void ObjectTouched(GameObject obj) {
        Debug.Log("Object touched: " + obj.name);

        if (obj.tag == "Play") {
            audioSource.PlayOneShot(clickSound);
            StartGame();
        }

        // A wrong pick costs half the question's value, floored at zero: with nextScore 10 and
        // score 3, score becomes max(0, 3 - 5) = 0. The next cloud comes after 2 seconds so the
        // player can see the correct button.
        if (obj.tag == "AnswerButton" && !lockButtons) {
            if (int.Parse(obj.transform.GetComponentInChildren<TextMesh>().text) != trueAnswer) {
                audioSource.PlayOneShot(wrongSound);

                lockButtons = true;
                // Started by name so StartGame can cancel it with StopCoroutine using the same
                // name.
                StartCoroutine("SpawnNextCloudDelay", 2.0f);
                nextCloud.SendMessage("Shake");

                obj.renderer.sharedMaterial = buttonWrong;
                for (int i = 0; i < 5; i++) {
                    if (currentAnswers[i] == trueAnswer) {
                        buttons.transform.GetChild(i).renderer.sharedMaterial = buttonCorrect;
                    }
                }

                score = Mathf.Max(0, score - (int)(nextScore * 0.5f));
            } else {
                // The solved cloud is consumed and then the next is spawned. SpawnNextCloud
                // destroys the old cloud only after one second, which leaves time for the consume
                // animation.
                audioSource.PlayOneShot(correctSound);

                score += nextScore;
                nextCloud.SendMessage("Consume");
                SpawnNextCloud();
            }
        }

        if (obj.tag == "RepeatButton") {
            audioSource.PlayOneShot(clickSound);
            StartGame();
        }

        if (obj.tag == "MenuButton") {
            audioSource.PlayOneShot(clickSound);
            GoMainMenu();
        }

        // Starts the purchase and parks the view in the Wait phase until IAPManager stops being
        // busy.
        if (obj.tag == "BaloonButton") {
            audioSource.PlayOneShot(clickSound);
            IAPManager.Instance.RemoveBanner();
            GoWait();
        }
    }

    /// <summary>
    /// The answer buttons go to y -5, out of view, until a game phase slides them back up.
    /// </summary>
    public void GoWait() {
        phase = PhaseEnum.Wait;
        startTime = Time.realtimeSinceStartup;
        buttons.transform.localPosition = new Vector3(0f, -5f, 0f);
        transform.localPosition = new Vector3(0f, 35.0f, 0f);
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Destroys the current cloud so none is left behind the menu.
    /// </summary>
    public void GoMainMenu() {
        if (nextCloud != null) {
            Destroy(nextCloud);
        }

        phase = PhaseEnum.Menu;
        startTime = Time.realtimeSinceStartup;
        buttons.transform.localPosition = new Vector3(0f, -5f, 0f);
        transform.localPosition = new Vector3(0f, -5.0f, 0f);
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Cancels any delayed spawn still pending from a wrong answer, so a quick restart does not get
    /// an extra cloud besides the one spawned here.
    /// </summary>
    void StartGame() {
        StopCoroutine("SpawnNextCloudDelay");
        phase = PhaseEnum.Game;
        startTime = Time.realtimeSinceStartup;
        score = 0;
        cloudNum = 0;
        transform.localPosition = new Vector3(0f, 0f, 5.0f);
        transform.rotation = Quaternion.identity;
        SpawnNextCloud();
    }

    /// <summary>
    /// Called from Update once the round timer reaches zero. Only a strictly higher score becomes
    /// the new high score, with its own sound, medal material and label text; an equal score counts
    /// as a normal finish.
    /// </summary>
    void EndGame() {
        if (nextCloud != null) {
            Destroy(nextCloud);
        }
        phase = PhaseEnum.EndGame;
        startTime = Time.realtimeSinceStartup;
        buttons.transform.localPosition = new Vector3(0f, -5f, 0f);
        transform.localPosition = new Vector3(0f, 15.0f, 0f);
        transform.rotation = Quaternion.identity;

        String scoretext = Strings.Translate("score");
        if (score  > HighScore) {
            audioSource.PlayOneShot(winHighscoreSound);
            HighScore = score;
            CheckHighScoreVisible();

            GameObject.Find("Medal").renderer.sharedMaterial = medalHighScore;
            scoretext = Strings.Translate("new_highscore");
        } else {
            audioSource.PlayOneShot(winSound);
            GameObject.Find("Medal").renderer.sharedMaterial = medalNormal;
        }

        foreach (var txt in GameObject.Find("Score").GetComponentsInChildren<TextMesh>()) {
            txt.text = scoretext;
        }
    }

    /// <summary>
    /// Update and OnGUI branch on the phase. Wait is the purchase screen and ignores Escape.
    /// </summary>
    enum PhaseEnum {
        Menu, Game, EndGame, Wait
    }

    PhaseEnum phase;

    /// <summary>
    /// score is this round's total, and nextScore is what the current question is worth. nextPoint
    /// is where the camera rig heads for this question, and nextCloud is the cloud showing it.
    /// </summary>
    int score;
    int nextScore;
    Vector3 nextPoint;
    GameObject nextCloud;

    /// <summary>
    /// Returns the seconds left of a 60-second round, counting whole elapsed seconds: 12.7 s after
    /// startTime gives 60 - 12 = 48. It never goes below 0.
    /// </summary>
    int GetLevelTimeLeft() {
        int levelTime = 60;

        return Mathf.Max(0, levelTime - (int)(Time.realtimeSinceStartup - startTime));
    }

    /// <summary>
    /// Rechecks the phase after waiting, so no cloud appears if the player left the game in the
    /// meantime.
    /// </summary>
    IEnumerator SpawnNextCloudDelay(float delay) {
        yield return new WaitForSeconds(delay);
        if (phase == PhaseEnum.Game) {
            SpawnNextCloud();
        }
    }

	/// <summary>
	/// Places the next stop at a random point up to 2 units off the current position on each axis
	/// and about 5 further along z. The cloud sits slightly above and beyond that stop.
	/// </summary>
	void SpawnNextCloud() {
        if (nextCloud != null) {
            Destroy(nextCloud, 1);
        }
        nextPoint = new Vector3(transform.position.x + UnityEngine.Random.Range(-2f, 2f),
            transform.position.y + UnityEngine.Random.Range(-2f, 2f),
            transform.position.z + 5.0f + UnityEngine.Random.Range(-2f, 2f));
        nextCloud = Instantiate(cloudPrefab, nextPoint + new Vector3(0, 0.35f, 1.2f), Quaternion.identity) as GameObject;

        // Random.Range with ints excludes the upper bound, so a is 2..9 and b is
        // 1..min(cloudNum+2,10)-1. The first question always has b = 1, the second has b in 1..2,
        // and from the ninth on b is 1..9.
        int a = UnityEngine.Random.Range(2, 10);
        int b = UnityEngine.Random.Range(1, Mathf.Min(cloudNum + 2, 10));

        trueAnswer = a * b;

        // The question's value depends on the product: below 10 earns 4, 10..19 earns 8, and 20 or
        // more earns 10.
        if (trueAnswer < 10) {
            nextScore = 4;
        } else if (trueAnswer < 20) {
            nextScore = 8;
        } else {
            nextScore = 10;
        }

        Debug.Log("true answer: " + trueAnswer);

        nextCloud.transform.Find("text").GetComponent<TextMesh>().text = string.Format("{0}x{1}=?", a, b);

        // Drops the buttons out of view so Update slides them up again for the new question.
        buttons.transform.localPosition = new Vector3(0f, -5f, 0f);
        UpdateButtonsText();

        cloudNum++;
	}

    /// <summary>
    /// Picks five consecutive entries of allAnswers around trueAnswer and shuffles them onto the
    /// buttons. Every a*b with a and b in 1..9 is in allAnswers, so the search always finds it.
    /// </summary>
    void UpdateButtonsText() {
        int pos = 0;

        for (int i = 0; i < allAnswers.Length; i++) {
            if (allAnswers[i] == trueAnswer) {
                pos = i;
                break;
            }
        }

        // now [pos-2..pos+2]
        int start = pos - 2;
        // Keeps the five-wide window inside the array: start is clamped to 0 at the front and
        // moved to Length - 5 at the end. For trueAnswer 2 at index 1, start is -1 and becomes 0,
        // giving 1, 2, 3, 4, 5.
        if (start < 0) start = 0;
        if (start + 5 >= allAnswers.Length) {
            start -= start + 5 - allAnswers.Length;
        }

        currentAnswers = new int[5];

        for (int i = 0; i < 5; i++) {
            currentAnswers[i] = allAnswers[start + i];
        }

        // Without the shuffle, the right answer would sit in the middle slot except near the ends.
        Shuffle(currentAnswers);

        // Every TextMesh under a button gets the same number, and ObjectTouched reads the first
        // one back with int.Parse.
        for (int i = 0; i < 5; i++) {
            foreach (var t in buttons.transform.FindChild("ButtonPrefab" + (i + 1)).GetComponentsInChildren<TextMesh>()) {
                t.text = currentAnswers[i].ToString();
            }
        }

        foreach (Transform item in buttons.transform) {
            item.renderer.sharedMaterial = buttonGood;
        }

        // Re-enables answering after a wrong pick had locked it.
        lockButtons = false;
    }

	/// <summary>
	/// Escape quits from the menu, is ignored while a purchase is pending, and otherwise returns to
	/// the menu.
	/// </summary>
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (phase == PhaseEnum.Menu) {
                Application.Quit();
            } else if (phase != PhaseEnum.Wait) {
                GoMainMenu();
            }
        }

	    // Each phase eases the world position toward its own target every frame, with the factor
	    // times deltaTime giving a smooth approach.
	    if (phase == PhaseEnum.Menu) {
            transform.position = Vector3.Lerp(transform.position, Vector3.zero, Time.deltaTime * 5);
	    } else if (phase == PhaseEnum.Wait) {
            transform.position = Vector3.Lerp(transform.position, new Vector3(0, 40, 0), Time.deltaTime * 5);
            // Leaves the wait screen once IAPManager reports the purchase done, failed or timed
            // out.
            if (!IAPManager.Instance.IsBusy) {
                GoMainMenu();
            }
	    } else if (phase == PhaseEnum.EndGame) {
            transform.position = Vector3.Lerp(transform.position, new Vector3(0, 10, 0), Time.deltaTime * 3);

            // Counts the displayed score up over 2 seconds, so a score of 50 shows 25 one second
            // after EndGame.
            float t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / 2f);

            foreach (var txt in GameObject.Find("ScoreNum").GetComponentsInChildren<TextMesh>()) {
                txt.text = ((int)(score * t)).ToString();
            }
	    } else if (phase == PhaseEnum.Game) {
            // Checks the timer first, and the return skips the rest so the nextCloud that EndGame
            // destroyed is not used.
            if (GetLevelTimeLeft() == 0) {
                EndGame();
                return;
            }

            // Glides toward nextPoint with a slow, small wobble and turns to look at a point 0.3
            // below the current cloud.
            transform.position = Vector3.Lerp(transform.position, nextPoint +
                new Vector3(
                Mathf.Cos(Time.timeSinceLevelLoad * 0.3f) * 0.04f,
                Mathf.Sin(Time.timeSinceLevelLoad * 0.25f) * 0.05f, 0), Time.deltaTime * 3);
            var nextPos = nextCloud.transform.position + Vector3.down * 0.3f;
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation((nextPos - transform.position).normalized), Time.deltaTime * 2);

            buttons.transform.localPosition = Vector3.Lerp(buttons.transform.localPosition, Vector3.zero, Time.deltaTime * 5);
        }
	}

    /// <summary>
    /// Makes 2n - 1 swaps of two random indices, which is 9 swaps for five answers. j and k may be
    /// equal, which leaves that pass unchanged.
    /// </summary>
    void Shuffle<T>(T[] array) {
        for (int i = array.Length * 2; i > 1; i--) {
            int j = UnityEngine.Random.Range(0, array.Length);
            int k = UnityEngine.Random.Range(0, array.Length);
            T tmp = array[j];
            array[j] = array[k];
            array[k] = tmp;
        }
    }

    /// <summary>
    /// Draws only during a game. Each text is drawn four times in black, offset by a tenth of the
    /// margin, and then once on top to form an outline. Font size scales with screen height: 64 at
    /// 1080 pixels and 42 at 720.
    /// </summary>
    void OnGUI() {
        if (phase != PhaseEnum.Game) {
            return;
        }

        float marginx = Screen.height * 0.02f;
        float marginy = Screen.height;
        float delta;

        float newHeightPercent = 1;

        int size = (int)(Screen.height / 1080f * 64);

        // When ads shrink the camera to 0.9 height, delta is 10% of the screen height, pushing the
        // labels below the banner strip. With ads off it is 0.
        delta = marginy * (newHeightPercent - camera.rect.height);
        


        string scoreText = Strings.Translate("score") + ": " + score;
        GUI.Label(new Rect(marginx + marginx * 0.1f, marginx + delta, 
            Screen.width, Screen.height),
            scoreText, new GUIStyle("label") { fontSize = size, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(marginx - marginx * 0.1f, marginx + delta,
            Screen.width, Screen.height),
            scoreText, new GUIStyle("label") { fontSize = size, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(marginx, marginx - marginx * 0.1f + delta,
            Screen.width, Screen.height),
            scoreText, new GUIStyle("label") { fontSize = size, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(marginx, marginx + marginx * 0.1f + delta,
            Screen.width, Screen.height),
            scoreText, new GUIStyle("label") { fontSize = size, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(marginx, marginx + delta, 
            Screen.width, Screen.height), 
            scoreText, new GUIStyle("label") { fontSize = size });

        Color timeColor = Color.white;
        // Only the top timer label changes colour, turning red once fewer than 10 seconds remain.
        if (GetLevelTimeLeft() < 10) {
            timeColor = Color.red;
        }

        GUI.Label(new Rect(0 + marginx * 0.1f, marginx + delta,
            Screen.width - marginx, Screen.height),
            GetLevelTimeLeft().ToString(), new GUIStyle("label") { fontSize = size, alignment = TextAnchor.UpperRight, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(0 - marginx * 0.1f, marginx + delta,
            Screen.width - marginx, Screen.height),
            GetLevelTimeLeft().ToString(), new GUIStyle("label") { fontSize = size, alignment = TextAnchor.UpperRight, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(0, marginx + marginx * 0.1f + delta,
            Screen.width - marginx, Screen.height),
            GetLevelTimeLeft().ToString(), new GUIStyle("label") { fontSize = size, alignment = TextAnchor.UpperRight, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(0, marginx - marginx * 0.1f + delta,
            Screen.width - marginx, Screen.height),
            GetLevelTimeLeft().ToString(), new GUIStyle("label") { fontSize = size, alignment = TextAnchor.UpperRight, normal = new GUIStyleState() { textColor = Color.black } });
        GUI.Label(new Rect(0, marginx + delta,
            Screen.width - marginx, Screen.height),
            GetLevelTimeLeft().ToString(), new GUIStyle("label") { fontSize = size, alignment = TextAnchor.UpperRight, normal = new GUIStyleState() { textColor = timeColor } });
    }
}
