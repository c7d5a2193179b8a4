// The start: does Unity's part for the scripts. It builds their scenes as objects, runs frames of
// 1/60 s and follows typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main reads one command a line until input ends or a script calls Application.Quit; a command is
/// a frame count, "show", or a public member of a component in the open scene, reached by
/// reflection.
/// </summary>
public static class Program
{
    /// <summary>
    /// Scenes.Register must run before Host.Open(0), because Open calls the builder stored in
    /// Host.scenes for that index and throws KeyNotFoundException for an index with none.
    /// </summary>
    public static void Main()
    {
        Scenes.Register();
        Host.Open(0);
        // Holds the last scene index printed, so a load that happens during frames is reported
        // once, when the index changes.
        int announced = Host.scene;
        Console.WriteLine("scene 0 loaded");
        string line;
        // A failing command is reported and the loop goes on; only quit or the end of input stops
        // it.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Follow(line.Trim(), ref announced);
            }
            catch (Exception e)
            {
                // A method run through MethodInfo.Invoke in Follow throws its exception wrapped in
                // TargetInvocationException, so this unwraps it to print the script's own type and
                // message, such as NullReferenceException.
                while (e is TargetInvocationException)
                    e = e.InnerException;
                Console.WriteLine("'" + line + "' failed: " + e.GetType().Name + ": " + e.Message);
            }
        }
        Console.WriteLine("quit");
    }

    /// <summary>
    /// Tests run in a set order: a number first, then "show", then Type.member. Any other line,
    /// such as "help", has no dot and throws ArgumentException, which Main reports.
    /// </summary>
    static void Follow(string line, ref int announced)
    {
        int frames;
        // Zero or a negative number parses but runs no frame.
        if (int.TryParse(line, out frames))
        {
            // The loop checks quitRequested before each frame, so a frame that calls
            // Application.Quit ends the batch at once.
            for (int i = 0; i < frames && !Host.quitRequested; i++)
            {
                Host.RunFrame(1 / 60f);
                // Host.RunFrame opens a requested scene at the end of that frame. For "10" with a
                // LoadScene(2) in frame 5, "scene 2 loaded" prints after frame 5, and frames 6 to
                // 10 run in scene 2.
                if (Host.scene != announced)
                    Console.WriteLine("scene " + (announced = Host.scene) + " loaded");
            }
            return;
        }
        if (line == "show")
        {
            foreach (GameObject root in Host.roots)
                Show(root.transform, "");
            return;
        }
        // The split is at the first dot only, so in "PlayerController.speed=1.5" the dot of the
        // value stays in the member part.
        int dot = line.IndexOf('.');
        if (dot < 0)
            throw new ArgumentException("not a number, show, Type.Method, Type.member or Type.member=value");
        object target = Find(line.Substring(0, dot));
        string member = line.Substring(dot + 1);
        int equals = member.IndexOf('=');
        // Only public methods with no parameters match. A member with "=value" matches no method,
        // so it falls through to the field and property lookup.
        MethodInfo method = target.GetType().GetMethod(member, Type.EmptyTypes);
        if (method != null)
        {
            // Any return value is dropped; a query prints only fields and properties.
            method.Invoke(target, null);
            return;
        }
        string name = equals < 0 ? member : member.Substring(0, equals);
        // Only public members are found; when a field and a property both match, the field wins
        // below.
        FieldInfo field = target.GetType().GetField(name);
        PropertyInfo property = target.GetType().GetProperty(name);
        if (field == null && property == null)
            throw new MissingMemberException("no public " + name + " on " + target.GetType().Name);
        if (equals < 0)
        {
            // Prints the command itself, followed by the current value, such as
            // "PlayerController.speed = 20".
            Console.WriteLine(line + " = " + (field != null ? field.GetValue(target) : property.GetValue(target)));
            return;
        }
        // The invariant culture reads "1.5" as a float in any locale. A target type that the
        // string can't convert to, such as Vector3 or GameObject, throws InvalidCastException.
        object value = Convert.ChangeType(member.Substring(equals + 1), field != null ? field.FieldType : property.PropertyType, CultureInfo.InvariantCulture);
        if (field != null)
            field.SetValue(target, value);
        else
            property.SetValue(target, value);
    }

    // PlayerData keeps nothing of its own, so any instance reaches the saved values.
    static object Find(string typeName)
    {
        // A PlayerData is not a component of any object, so the search below could never find one.
        if (typeName == "PlayerData")
            return ScriptableObject.CreateInstance<PlayerData>();
        // Host.All lists inactive objects too, parents before children, so a script on a hidden
        // object is still found. Names match on the short class name, and the first match in that
        // order wins.
        foreach (GameObject go in Host.All())
        {
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component.GetType().Name == typeName)
                    return component;
            }
        }
        throw new ArgumentException("no " + typeName + " in this scene");
    }

    /// <summary>
    /// Prints one line per active object, indented two spaces per level. An inactive object returns
    /// before the recursion, so its whole subtree is left out even where children are active
    /// themselves.
    /// </summary>
    static void Show(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf)
            return;
        string line = indent + t.gameObject.name;
        // The position is printed only when it is non-zero, as Vector3.ToString formats it, such
        // as "(0, 3, 0)".
        if (t.position.x != 0 || t.position.y != 0 || t.position.z != 0)
            line += " at " + t.position;
        if (t.gameObject.layer != 0)
            line += " layer " + t.gameObject.layer;
        foreach (Component c in t.GetComponents<Component>())
        {
            if (c is Text)
                line += " text \"" + ((Text)c).text + "\"";
            if (c is Image)
                line += " fill " + ((Image)c).fillAmount.ToString("0.###", CultureInfo.InvariantCulture) + (((Image)c).sprite != null ? " sprite " + ((Image)c).sprite.name : "");
            if (c is Button)
                line += ((Button)c).interactable ? " interactable" : " not interactable";
            if (c is AudioSource)
                line += " audio " + (((AudioSource)c).clip != null ? ((AudioSource)c).clip.name : "none") + (((AudioSource)c).isPlaying ? " playing" : "") + (((AudioSource)c).mute ? " muted" : "");
            if (c is Rigidbody && !((Rigidbody)c).useGravity)
                line += " gravity off";
            if (c is PlayerController)
                line += " speed " + ((PlayerController)c).speed + " verticalVelocity " + ((PlayerController)c).verticalVelocity + " lane " + ((PlayerController)c).desiredLane + (((PlayerController)c).isStart ? " isStart" : "") + (((PlayerController)c).isHit ? " isHit" : "");
            if (c is Animator)
            {
                // Only Animator bools that are true are listed, by name; "played" shows the last
                // state passed to Play.
                foreach (var pair in ((Animator)c).bools)
                    line += pair.Value ? " " + pair.Key : "";
                line += ((Animator)c).played != null ? " played " + ((Animator)c).played : "";
            }
        }
        Console.WriteLine(line);
        // Children print after their parent, in the order they were parented.
        foreach (Transform child in t)
            Show(child, indent + "  ");
    }
}

/// <summary>
/// The scenes, built as code the way the editor's scene files would hold them; art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Only build indices 0, 2 and 3 have builders, so a LoadScene of any other index throws when
    /// Host opens it.
    /// </summary>
    public static void Register()
    {
        Host.scenes[0] = Loading;
        Host.scenes[2] = Game;
        Host.scenes[3] = Menu;
    }

    static void Loading()
    {
        // The Loading scene has one root. The Fill image is set to 0 here because an Image starts
        // at 1.
        LoadingBar bar = Make<LoadingBar>("LoadingBar", null);
        bar.filledImage = Make<Image>("Fill", bar.gameObject);
        bar.filledImage.fillAmount = 0;
        bar.loadingNumber = Make<Text>("Percent", bar.gameObject);
    }

    /// <summary>
    /// The tab loop must run before the item, music and reward sections, because it sets
    /// menu.itemList, musicList and rewardList, which those sections use as parents.
    /// </summary>
    static void Menu()
    {
        MenuManager menu = Make<MenuManager>("Menu", null);
        GameObject canvas = menu.gameObject;
        // The canvas holds two AudioSources: the first has the menuTheme clip and the second has
        // none.
        canvas.AddComponent<AudioSource>().clip = new AudioClip { name = "menuTheme" };
        canvas.AddComponent<AudioSource>();
        menu.playerData = ScriptableObject.CreateInstance<PlayerData>();
        Make<GoogleMobileAdScript>("Ads", null).rewardedVideoAdUnitId = "rewarded-video";
        menu.soundOn = Make<Button>("SoundOn", canvas);
        // SoundOn starts active and SoundOff starts hidden.
        menu.soundOff = Make<Button>("SoundOff", canvas, false);
        menu.highScore = Make<Text>("HighScore", canvas);
        menu.coinsCount = Make<Text>("Coins", canvas);
        menu.keyCount = Make<Text>("Keys", canvas);
        menu.shieldCount = Make<Text>("Shields", canvas);
        menu.headStarterCount = Make<Text>("HeadStarters", canvas);
        // LoadingScreen starts inactive, so its children, though active themselves, are not
        // activeInHierarchy and their scripts don't run.
        menu.LoadingScreen = Make("LoadingScreen", canvas, false);
        Make("Background", menu.LoadingScreen);
        Make("Title", menu.LoadingScreen);
        Make<Text>("Progress", Make<Image>("Slider", menu.LoadingScreen).gameObject);

        menu.lists = Make("Lists", canvas);
        // Each tab gets a list under Lists and a button holding Idle and Selected children; only
        // store starts with its list shown and its Selected state on. The fields are named from
        // the tab, such as storeList and storeButton.
        foreach (string tab in new[] { "store", "item", "reward", "music" })
        {
            Set(menu, tab + "List", Make(tab + "List", menu.lists, tab == "store"));
            Button button = Make<Button>(tab + "Tab", canvas);
            Make("Idle", button.gameObject, tab != "store");
            Make("Selected", button.gameObject, tab == "store");
            Set(menu, tab + "Button", button);
        }
        menu.Lines = Make("Lines", canvas);
        // Line1 to Line4 start active; Line0, Line5 and Line6 start hidden.
        for (int i = 0; i < 7; i++)
            Make("Line" + i, menu.Lines, i >= 1 && i <= 4);

        // Each of the five items gets a slider of four segments, each with a hidden Marker, and a
        // button holding a Price text.
        foreach (string item in new[] { "magnet", "cap", "doubleJump", "doubleCoin", "boost" })
        {
            GameObject slider = Make(item + "Slider", menu.itemList);
            for (int i = 0; i < 4; i++)
            {
                GameObject segment = Make("Segment" + i, slider);
                Make("Back", segment);
                Make("Marker", segment, false);
            }
            Button button = Make<Button>(item + "Button", menu.itemList);
            Make<Text>("Price", button.gameObject);
            Set(menu, item + "Slider", slider);
            Set(menu, item + "Button", button);
        }

        menu.orange = new Sprite { name = "orange" };
        menu.green = new Sprite { name = "green" };
        // There are four music buttons. Only Music0 starts without its Lock shown, and each Stop
        // starts hidden. The wired fields are music0Button, playMusic0, stopMusic0 and ost0, up to
        // 3.
        for (int i = 0; i < 4; i++)
        {
            Button button = Make<Button>("Music" + i, menu.musicList);
            button.gameObject.AddComponent<Image>();
            Make<Text>("Label", button.gameObject);
            Make("Lock", button.gameObject, i > 0);
            Set(menu, "music" + i + "Button", button);
            Set(menu, "playMusic" + i, Make("Play", button.gameObject));
            GameObject stop = Make("Stop", button.gameObject, false);
            Make<Image>("Fill", stop);
            Set(menu, "stopMusic" + i, stop);
            Set(menu, "ost" + i, new AudioClip { name = "ost" + i });
        }

        menu.rewardedVideoButton = Make<Button>("RewardedVideo", menu.rewardList);
        menu.timerRewardText = Make<Text>("Timer", menu.rewardList);
        menu.facebookReward = Make("FacebookReward", menu.rewardList);
        foreach (string part in new[] { "Login", "LoggedIn", "Title", "Icon", "Reward", "Amount", "Claim" })
            Make(part, menu.facebookReward, part != "LoggedIn");

        menu.rewardPopUp = Make("RewardPopUp", canvas, false);
        menu.rewardVideoRewardedPopUp = Make("VideoRewardPopUp", canvas, false);
        Make("Background", menu.rewardVideoRewardedPopUp);
        Make<Text>("Title", menu.rewardVideoRewardedPopUp);
        Make("Icon", menu.rewardVideoRewardedPopUp);
        Make<Text>("Amount", menu.rewardVideoRewardedPopUp);
    }

    /// <summary>
    /// Builds four scripted roots: HUD with ItemsManager, then Player, Camera and GameManager, plus
    /// the inactive Prefabs holder. Host wakes scripts in that root order.
    /// </summary>
    static void Game()
    {
        ItemsManager items = Make<ItemsManager>("HUD", null);
        GameObject hud = items.gameObject;
        hud.AddComponent<Image>();
        items.playerData = ScriptableObject.CreateInstance<PlayerData>();
        items.shield = Make("Shield", hud, false);
        items.shieldUI = Make("ShieldUI", hud);
        items.invisibilityImage = Make<Button>("ShieldButton", items.shieldUI, false);
        items.panel = Make("RevivePanel", hud, false);
        items.fillImage = Make<Image>("ReviveFill", items.panel);
        items.keysNeededCountText = Make<Text>("KeysNeeded", items.panel);
        items.HeadStarterPanel = Make("HeadStartPanel", hud, false);
        Make<Image>("HeadStartFill", items.HeadStarterPanel);
        foreach (string icon in new[] { "doubleJump", "doubleCoin", "boost", "magnet", "poison", "cape" })
        {
            GameObject ui = Make(icon + "UI", hud, false);
            Make<Image>("Fill", ui);
            Set(items, icon + "UI", ui);
        }
        // AirCoin sits under the inactive Prefabs, so tag searches, which skip inactive objects,
        // don't return it. Its scripts don't run either, yet items.airCoin still reaches it.
        items.airCoin = Make("AirCoin", Make("Prefabs", null, false));
        items.airCoin.tag = "AirCoin";

        PlayerController player = Make<PlayerController>("Player", null);
        // The tag lets FindGameObjectWithTag("Player") return this object.
        player.gameObject.tag = "Player";
        player.gameObject.AddComponent<Animator>();
        player.gameObject.AddComponent<Rigidbody>();
        items.playerRender = Make<Renderer>("Body", player.gameObject);
        Make("ReviveEffect", player.gameObject, false);
        player.cape = Make("Cape", player.gameObject, false);
        player.speed = 20;
        foreach (string power in new[] { "doubleCoin", "doubleJump", "boost", "cap", "magnet", "poison" })
            Set(player, power + "Time", 10f);

        CameraController camera = Make<CameraController>("Camera", null);
        Make<Animator>("CameraRig", camera.gameObject);
        // offSet is found even if it is non-public, through the flags in Set.
        Set(camera, "offSet", new Vector3(0, 3, 0));

        GameManager manager = Make<GameManager>("GameManager", null);
        manager.gameOverPanel = Make("GameOverPanel", manager.gameObject, false);
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        // The GameObject constructor puts the object among the roots; setting a parent moves it
        // out of them.
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        // The active flag is set last; an inactive object is still built completely.
        go.SetActive(active);
        return go;
    }

    static T Make<T>(string name, GameObject parent, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    // Wires a field by its name, as the inspector does, serialized private ones too.
    static void Set(object target, string field, object value)
    {
        // A misspelt field name makes GetField return null, so SetValue throws
        // NullReferenceException and the scene fails to build. A value of the wrong type throws
        // ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
