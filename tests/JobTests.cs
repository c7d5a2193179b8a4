/*
 * Drives the game's scenes by index through Host, advancing time in fixed 1/60 s frames, then
 * checks UI objects, saved PlayerData fields and player or camera state. Each test sets PlayerData
 * before opening a scene, because start-up code reads those values on the first frame that
 * OpenMenu and OpenGame run. Two tests instead launch Example.dll as a separate process and read
 * its printed lines. Frame counts are chosen on either side of a timer's end, for example 59 then
 * 1 more frame to pin a one-second delay.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/JOBS.md, through the example's scenes and the stand-in's player loop,
// then the rules those jobs rest on. Every test starts from empty PlayerPrefs.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new JobTests for every test, so each test gets its own instance. Writes to it
    /// before a scene opens are what that scene's start-up reads.
    /// </summary>
    readonly PlayerData data = ScriptableObject.CreateInstance<PlayerData>();

    /// <summary>
    /// Runs before every test. PlayerPrefs are cleared first so values from an earlier test cannot
    /// reach the next scene. noFill is reset so ads load unless a test sets it, and scenes are
    /// registered before any Host.Open call.
    /// </summary>
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        RewardBasedVideoAd.Instance.noFill = false;
        Scenes.Register();
    }

    /// <summary>
    /// At 1/60 s per frame, 60 frames make one second. Floating-point sums may land a hair short of
    /// or past a timer's limit, which is why tests bracket limits with a margin of a frame or more.
    /// </summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.RunFrame(1 / 60f);
    }

    /// <summary>
    /// Scene 3 is the menu. The single frame lets the scene's start-up code run before the
    /// singleton is read.
    /// </summary>
    static MenuManager OpenMenu()
    {
        Host.Open(3);
        Frames(1);
        return MenuManager.Instance;
    }

    /// <summary>
    /// Scene 2 is the game scene. One frame is run so the items manager has initialised from
    /// PlayerData.
    /// </summary>
    static ItemsManager OpenGame()
    {
        Host.Open(2);
        Frames(1);
        return ItemsManager.instance;
    }

    static PlayerController Player()
    {
        return GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    /// <summary>
    /// Uses activeSelf, so it reports the child's own flag even if a parent is inactive.
    /// </summary>
    static bool Shown(Component parent, int child)
    {
        return parent.transform.GetChild(child).gameObject.activeSelf;
    }

    /// <summary>
    /// The first child's Image fill is the radial timer that several tests read, with 1 meaning
    /// full.
    /// </summary>
    static float Fill(GameObject parent)
    {
        return parent.transform.GetChild(0).GetComponent<Image>().fillAmount;
    }

    // Runs the example program as its users do, with these typed lines on standard input.
    static string[] Start(string input)
    {
        // Data path: the typed lines go in whole, and standard input is closed so the program
        // reads end of input. All output is then read before WaitForExit, which avoids blocking on
        // a full output pipe. Empty entries are dropped so the trailing newline adds no blank
        // line.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        using (Process program = Process.Start(info))
        {
            program.StandardInput.Write(input);
            program.StandardInput.Close();
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }
    }

    [Fact]
    public void LoadingBarFillsShowsTheWholePercentAndOpensTheMenu()
    {
        // 142 frames is about 2.37 s, at which point the label shows a whole percent, 94, with no
        // decimals. The scene is still 0 after 149 frames and 3 after 151, so the switch to the
        // menu falls in those last two frames.
        Host.Open(0);
        LoadingBar bar = UnityEngine.Object.FindObjectOfType<LoadingBar>();
        Frames(142);
        Assert.Equal("94%", bar.loadingNumber.text);
        Frames(7);
        Assert.Equal(0, Host.scene);
        Frames(2);
        Assert.Equal(3, Host.scene);
    }

    [Fact]
    public void MenuStartUpReadsTheSavedData()
    {
        // A cooldown stamp of now keeps the video button disabled. With FirstTimeLoginFacebook
        // left at 0, only children 1 to 3 of the Facebook reward are shown. The high score 1234 is
        // padded to nine digits.
        data.LastRewardedVideoPlayed = DateTime.Now.Ticks.ToString();
        data.SoundOn = "OFF";
        data.HighScore = 1234;
        data.FacebookLoggedIn = 1;
        MenuManager menu = OpenMenu();
        Assert.False(menu.rewardedVideoButton.interactable);
        Assert.Equal(new[] { "1000", "5000", "10000", "15000", "Locked" }, menu.upgradePrice);
        Assert.True(menu.audioSource[0].mute);
        Assert.True(menu.soundOff.gameObject.activeSelf);
        Assert.False(menu.soundOn.gameObject.activeSelf);
        Assert.Equal("000001234", menu.highScore.text);
        Assert.Equal(new[] { false, true, true, true, false, false, false }, Enumerable.Range(0, 7).Select(i => Shown(menu.facebookReward.transform, i)));
    }

    [Fact]
    public void MenuStartUpWithDefaultsAndLongScoreLeavesTheSceneAsBuilt()
    {
        // A ten-digit score is wider than the nine-digit padding and is shown whole, not cut.
        // Unset SoundOn leaves the music unmuted. With FirstTimeLoginFacebook set, children 0 and
        // 2 to 6 show instead.
        data.HighScore = 1234567890;
        data.FirstTimeLoginFacebook = 1;
        data.FacebookLoggedIn = 1;
        MenuManager menu = OpenMenu();
        Assert.True(menu.rewardedVideoButton.interactable);
        Assert.False(menu.audioSource[0].mute);
        Assert.True(menu.soundOn.gameObject.activeSelf);
        Assert.Equal("1234567890", menu.highScore.text);
        Assert.Equal(new[] { true, false, true, true, true, true, true }, Enumerable.Range(0, 7).Select(i => Shown(menu.facebookReward.transform, i)));
    }

    [Fact]
    public void CountersFollowPlayerDataOnTheNextFrame()
    {
        // Widths differ per counter: coins pad to eight digits, keys, shields and head starts to
        // four.
        data.CoinsCount = 57;
        data.KeyCount = 3;
        data.ShielCount = 12;
        data.HeadStarterCoint = 1;
        MenuManager menu = OpenMenu();
        Assert.Equal(new[] { "00000057", "0003", "0012", "0001" }, new[] { menu.coinsCount.text, menu.keyCount.text, menu.shieldCount.text, menu.headStarterCount.text });
        // A changed key count reaches its label after one frame with no explicit refresh call.
        data.KeyCount = 10;
        Frames(1);
        Assert.Equal("0010", menu.keyCount.text);
        data.HighScore = 99;
        menu.RefreshUI();
        Assert.Equal("000000099", menu.highScore.text);
    }

    [Fact]
    public void UpgradeShopShowsPricesMarkersAndLocksAboveLevelThree()
    {
        // Level selects the price: MagnetLevel 2 shows upgradePrice[2], "10000", and marks the
        // first two slider steps. CapLevel 4 reaches the "Locked" entry and disables the button
        // while all four steps are marked. Boost is still at level 0, so it shows "1000".
        data.MagnetLevel = 2;
        data.CapLevel = 4;
        MenuManager menu = OpenMenu();
        Assert.Equal("10000", menu.magnetButton.GetComponentInChildren<Text>().text);
        Assert.True(menu.magnetButton.interactable);
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => Shown(menu.magnetSlider.transform.GetChild(i), 1)));
        Assert.Equal("Locked", menu.capButton.GetComponentInChildren<Text>().text);
        Assert.False(menu.capButton.interactable);
        Assert.True(Shown(menu.capSlider.transform.GetChild(3), 1));
        Assert.Equal("1000", menu.boostButton.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void SoundToggleSwapsButtonsSavesAndMutes()
    {
        MenuManager menu = OpenMenu();
        // The two calls are inverses. Each one saves the setting, sets the mute on audio source 0,
        // and shows the button for the opposite action.
        menu.DisableSound();
        Assert.Equal("OFF", data.SoundOn);
        Assert.True(menu.audioSource[0].mute);
        Assert.True(menu.soundOff.gameObject.activeSelf);
        Assert.False(menu.soundOn.gameObject.activeSelf);
        menu.ActiveSound();
        Assert.Equal("ON", data.SoundOn);
        Assert.False(menu.audioSource[0].mute);
        Assert.True(menu.soundOn.gameObject.activeSelf);
        Assert.False(menu.soundOff.gameObject.activeSelf);
    }

    [Fact]
    public void AnOwnedSoundtrackIsChosenAndItsLabelFollows()
    {
        // Ownership is required; compare MenuMistakesChangeNothing, where choosing an unowned
        // track is ignored. After one frame the chosen button reads "ON" on green with its child 1
        // hidden, and the default track's button reads "OFF" on orange.
        data.Music2Owned = 1;
        MenuManager menu = OpenMenu();
        menu.ChooseMusic2();
        Frames(1);
        Assert.Equal(2, data.MusicPlayed);
        Assert.Equal("ON", menu.music2Button.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(menu.green, menu.music2Button.GetComponent<Image>().sprite);
        Assert.False(Shown(menu.music2Button, 1));
        Assert.Equal("OFF", menu.music0Button.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(menu.orange, menu.music0Button.GetComponent<Image>().sprite);
    }

    [Fact]
    public void SoundtrackPreviewPlaysForTenSecondsAndStops()
    {
        MenuManager menu = OpenMenu();
        // Previews play on audio source 1, separate from source 0's menu music. Only the previewed
        // track's stop button is shown.
        menu.PlayMusic1();
        Assert.Equal(menu.ost1, menu.audioSource[1].clip);
        Assert.True(menu.audioSource[1].isPlaying);
        Assert.Equal(new[] { false, true, false, false }, new[] { menu.stopMusic0, menu.stopMusic1, menu.stopMusic2, menu.stopMusic3 }.Select(stop => stop.activeSelf));
        Assert.False(menu.playMusic1.activeSelf);
        // After one second the fill is near 0.9, that is 1 − 1/10, so the stop button drains over
        // ten seconds. At 610 frames, about 10.2 s, playback has ended, the buttons are swapped
        // back and the fill is reset to 1 for the next preview.
        Frames(60);
        Assert.InRange(Fill(menu.stopMusic1), 0.89f, 0.91f);
        Frames(550);
        Assert.False(menu.audioSource[1].isPlaying);
        Assert.False(menu.stopMusic1.activeSelf);
        Assert.True(menu.playMusic1.activeSelf);
        Assert.Equal(1, Fill(menu.stopMusic1));

        // Stopping a preview at once must also restore its buttons, not only silence the source.
        menu.PlayMusic0();
        menu.StopMusic0();
        Assert.False(menu.audioSource[1].isPlaying);
        Assert.True(menu.playMusic0.activeSelf);
        Assert.False(menu.stopMusic0.activeSelf);
    }

    [Fact]
    public void ResumeAudioMusicStopsPreviewsAndUnmutesOnlyWhenSoundIsOn()
    {
        MenuManager menu = OpenMenu();
        // With sound OFF, resuming stops the preview but leaves source 0 muted. The second call
        // shows the unmute depends on the saved setting at call time.
        menu.DisableSound();
        menu.PlayMusic3();
        menu.ResumeAudioMusic();
        Assert.False(menu.audioSource[1].isPlaying);
        Assert.True(menu.playMusic3.activeSelf);
        Assert.True(menu.audioSource[0].mute);
        data.SoundOn = "ON";
        menu.ResumeAudioMusic();
        Assert.False(menu.audioSource[0].mute);
    }

    [Theory]
    [InlineData("OpenMusicList", "music", "1110001")]
    [InlineData("OpenRewardList", "reward", "1011110")]
    [InlineData("OpenStoreList", "store", "0111100")]
    [InlineData("OpenItemList", "item", "1101011")]
    public void ShopTabShowsOnlyItsListLinesAndSelectedLook(string open, string tab, string lines)
    {
        MenuManager menu = OpenMenu();
        string[] opens = { "OpenMusicList", "OpenRewardList", "OpenStoreList", "OpenItemList" };
        // The other three tabs are opened first and the tested one last. This shows the last call
        // hides everything earlier calls showed, not just the scene's defaults. GetMethod and
        // GetField find only public members, so these names must stay public.
        foreach (string other in opens.Where(o => o != open).Append(open))
            typeof(MenuManager).GetMethod(other).Invoke(menu, null);
        Assert.Equal(new[] { tab + "List" }, Enumerable.Range(0, 4).Where(i => Shown(menu.lists.transform, i)).Select(i => menu.lists.transform.GetChild(i).gameObject.name));
        // Each character stands for one child of Lines, '1' when shown.
        Assert.Equal(lines, string.Concat(Enumerable.Range(0, 7).Select(i => Shown(menu.Lines.transform, i) ? '1' : '0')));
        foreach (string name in new[] { "music", "reward", "store", "item" })
        {
            // On each tab button, child 1 is the selected look and child 0 the unselected one, and
            // exactly one of them is shown.
            Button button = (Button)typeof(MenuManager).GetField(name + "Button").GetValue(menu);
            Assert.Equal(name == tab, Shown(button, 1));
            Assert.Equal(name != tab, Shown(button, 0));
        }
    }

    [Fact]
    public void RewardedVideoGivesTwoKeysShowsThePopUpAndStartsTheCooldown()
    {
        MenuManager menu = OpenMenu();
        menu.OpenRewardList();
        // From empty prefs the reward takes keys from 0 to 2. The button is disabled and the
        // cooldown stamp is saved as DateTime ticks within a second of now. A new ad is loaded
        // straight away.
        menu.WatchRewardedVideo();
        Assert.Equal(2, data.KeyCount);
        Assert.False(menu.rewardedVideoButton.interactable);
        Assert.InRange(DateTime.Now.Ticks - long.Parse(data.LastRewardedVideoPlayed), 0, TimeSpan.TicksPerSecond);
        Assert.True(GoogleMobileAdScript.Instance.rewardBasedVideoAd.IsLoaded());
        // The popup waits one second: hidden at frame 59, shown at frame 60. It then closes within
        // the next 120 frames.
        Frames(59);
        Assert.False(menu.rewardVideoRewardedPopUp.activeSelf);
        Frames(1);
        Assert.True(menu.rewardVideoRewardedPopUp.activeSelf);
        Assert.Equal("2", menu.rewardVideoRewardedPopUp.transform.GetChild(3).GetComponent<Text>().text);
        Assert.StartsWith("Video Reward", menu.rewardVideoRewardedPopUp.transform.GetChild(1).GetComponent<Text>().text);
        Assert.Matches(@"^\d+h:\d\dm:\d\ds$", menu.timerRewardText.text);
        Frames(120);
        Assert.False(menu.rewardVideoRewardedPopUp.activeSelf);
        // Zeroing the wait ends the cooldown on the next frame: the button is re-enabled and the
        // timer label is cleared to empty.
        menu.waitTimeRewardVideo = 0;
        Frames(1);
        Assert.True(menu.rewardedVideoButton.interactable);
        Assert.Equal("", menu.timerRewardText.text);
    }

    [Fact]
    public void CooldownLabelSplitsHoursMinutesAndSeconds()
    {
        // A fresh stamp means almost none of the wait has elapsed. The label shows hours unpadded
        // and minutes and seconds padded to two digits.
        data.LastRewardedVideoPlayed = DateTime.Now.Ticks.ToString();
        MenuManager menu = OpenMenu();
        menu.waitTimeRewardVideo = 3725900;
        menu.OpenRewardList();
        Frames(1);
        Assert.Equal("1h:02m:05s", menu.timerRewardText.text);
    }

    [Fact]
    public void FirstTimePopUpShowsOneSecondLater()
    {
        // FirstTimePlaying must be 1 for the popup; the delay is one second, as for the video
        // reward popup.
        data.FirstTimePlaying = 1;
        MenuManager menu = OpenMenu();
        menu.ShowPopUpReward();
        Frames(59);
        Assert.False(menu.rewardPopUp.activeSelf);
        Frames(1);
        Assert.True(menu.rewardPopUp.activeSelf);
    }

    [Fact]
    public void MenuMistakesChangeNothing()
    {
        // Three requests that must be refused. FirstTimePlaying 0 blocks the popup, Music1 is not
        // owned, and noFill means no ad is ready. 61 frames passes every one-second delay, so
        // nothing is merely still pending. The saved stamp stays at its "0" default.
        data.FirstTimePlaying = 0;
        RewardBasedVideoAd.Instance.noFill = true;
        MenuManager menu = OpenMenu();
        menu.OpenRewardList();
        menu.ChooseMusic1();
        menu.ShowPopUpReward();
        menu.WatchRewardedVideo();
        Frames(61);
        Assert.Equal(0, data.MusicPlayed);
        Assert.True(Shown(menu.music1Button, 1));
        Assert.False(menu.rewardPopUp.activeSelf);
        Assert.Equal(0, data.KeyCount);
        Assert.Equal("0", data.LastRewardedVideoPlayed);
        Assert.True(menu.rewardedVideoButton.interactable);
    }

    [Fact]
    public void PlayOpensTheGameScene()
    {
        // The game scene appears after one frame, and its Player-tagged object is found there.
        OpenMenu().PlayGame();
        Frames(1);
        Assert.Equal(2, Host.scene);
        Assert.NotNull(Player());
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // Each input line is read in turn. After ExitGame prints "quit", the following "show"
        // prints nothing, so the program has ended.
        Assert.Equal(new[] { "scene 0 loaded", "scene 3 loaded", "quit" }, Start("160\nMenuManager.ExitGame\nshow\n"));
    }

    [Fact]
    public void SavedDataSurvivesARestart()
    {
        // The first process only changes and saves settings. The second is a new process, so
        // everything it shows came from what the first one saved.
        Start("160\nMenuManager.DisableSound\nPlayerData.KeyCount=7\nPlayerData.Music1Owned=1\nMenuManager.ChooseMusic1\n");
        string[] shown = Start("160\nMenuManager.OpenMusicList\n1\nshow\n");
        Assert.Contains("Menu audio menuTheme muted audio none", shown);
        Assert.Contains("  SoundOff interactable", shown);
        Assert.Contains("  Keys text \"0007\"", shown);
        // Saved OFF state: the menu music is muted, and only the SoundOff button remains in the
        // dump.
        Assert.DoesNotContain(shown, line => line.Contains("SoundOn"));
        Assert.Contains("      Music1 interactable fill 1 sprite green", shown);
    }

    [Fact]
    public void CameraFollowsThePlayer()
    {
        OpenGame();
        Transform camera = UnityEngine.Object.FindObjectOfType<CameraController>().transform;
        PlayerController player = Player();
        // With the player at the origin the camera sits 3 above it. Moving the player to (1, 2,
        // 50) puts the camera at the player plus (0, 3, 0).
        Assert.Equal("(0, 3, 0)", camera.position.ToString());
        player.transform.position = new Vector3(1, 2, 50);
        Frames(1);
        Assert.Equal("(1, 5, 50)", camera.position.ToString());
        // On this path the offset changes: the camera drops to height 0 while the player is at 2.
        // In one frame it turns only part way toward the player's 90° yaw; the quaternion y is
        // between 0.1 and 0.2, where a full turn would be about 0.707.
        player.hiddenWay2Entered = true;
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frames(1);
        Assert.Equal("(1, 0, 50)", camera.position.ToString());
        Assert.InRange(camera.rotation.y, 0.1f, 0.2f);
    }

    [Fact]
    public void CameraBacksOffOnHitAndResetsOnRespawn()
    {
        // One key is enough to revive, so the hit leads to the revive panel rather than game over.
        data.KeyCount = 1;
        ItemsManager items = OpenGame();
        Transform camera = UnityEngine.Object.FindObjectOfType<CameraController>().transform;
        Player().isHit = true;
        // During a second of being hit the camera eases back from z 0 to between −2 and −1.8.
        Frames(60);
        Assert.InRange(camera.position.z, -2f, -1.8f);
        Player().isHit = false;
        // The respawn flag snaps the camera z back within a frame, and the camera clears the flag,
        // so it acts only once.
        items.respawned = true;
        Frames(1);
        Assert.Equal(0, camera.position.z);
        Assert.False(items.respawned);
    }

    [Fact]
    public void CameraAnimationsSetTheirPairOfBools()
    {
        OpenGame();
        CameraController camera = UnityEngine.Object.FindObjectOfType<CameraController>();
        Animator anim = camera.GetComponentInChildren<Animator>();
        Action<Action, string, string> check = (animation, on, off) =>
        {
            // The opposite bool is set first, so each check proves the method clears it and does
            // not merely find it already false.
            anim.SetBool(off, true);
            animation();
            Assert.True(anim.GetBool(on));
            Assert.False(anim.GetBool(off));
        };
        check(camera.ActivateAnimationMod1, "0to1", "1to0");
        check(camera.DeactivateAnimationMod1, "1to0", "0to1");
        check(camera.ActivateAnimationMod2, "0to2", "2to0");
        check(camera.DeactivateAnimationMod2, "2to0", "0to2");
        check(camera.EnterDoorAnimation, "enterDoor", "exitDoor");
        check(camera.ExitDoorAnimation, "exitDoor", "enterDoor");
    }

    [Fact]
    public void HeadStartOfferShowsOnceTheRunStartsAndDrains()
    {
        data.HeadStarterCoint = 1;
        ItemsManager items = OpenGame();
        // The revive cost label starts at 1.
        Assert.Equal("1", items.keysNeededCountText.text);
        // The offer waits for the run to start, however many frames pass before that.
        Frames(10);
        Assert.False(items.HeadStarterPanel.activeSelf);
        Player().isStart = true;
        Frames(1);
        Assert.True(items.HeadStarterPanel.activeSelf);
        // After one second the fill is near 0.9, a ten-second window. By 621 frames the panel is
        // gone and its fill is reset to 1.
        Frames(60);
        Assert.InRange(Fill(items.HeadStarterPanel), 0.89f, 0.91f);
        Frames(560);
        Assert.False(items.HeadStarterPanel.activeSelf);
        Assert.Equal(1, Fill(items.HeadStarterPanel));
    }

    [Fact]
    public void HeadStartFliesOverAirCoinsAndLandsAfterItsTime()
    {
        data.HeadStarterCoint = 1;
        ItemsManager items = OpenGame();
        PlayerController player = Player();
        Animator anim = player.GetComponent<Animator>();
        // Air coins are placed relative to the items manager. At z 10 the twelve coins run from z
        // 115 to z 250 at height 27.5, and one head start is spent.
        items.transform.position = new Vector3(0, 0, 10);
        items.UseHeadStarterPower();
        Assert.Equal(0, data.HeadStarterCoint);
        GameObject[] coins = GameObject.FindGameObjectsWithTag("AirCoin");
        Assert.Equal(12, coins.Length);
        Assert.Equal("(0, 27.5, 115)", coins[0].transform.position.ToString());
        Assert.Equal("(0, 27.5, 250)", coins[11].transform.position.ToString());
        Assert.True(anim.GetBool("Fly"));
        Assert.True(player.cape.activeSelf);
        Assert.Equal(46, player.speed);
        // After just over five seconds the flight ends: speed returns from 46 to 20, the player
        // falls at −26, the cape and Fly state are cleared, and the coins are removed.
        Frames(301);
        Assert.Equal(20, player.speed);
        Assert.Equal(-26, player.verticalVelocity);
        Assert.False(anim.GetBool("Fly"));
        Assert.False(player.cape.activeSelf);
        Assert.False(player.capIsActivated);
        Assert.Empty(GameObject.FindGameObjectsWithTag("AirCoin"));
    }

    [Fact]
    public void ShieldButtonShowsWhileOwnedAndUsingOneTurnsTheShieldOn()
    {
        data.ShielCount = 1;
        ItemsManager items = OpenGame();
        Assert.True(items.invisibilityImage.gameObject.activeSelf);
        // Using the last shield spends it, and after a frame hides both the button and its counter
        // while the shield itself appears.
        items.IncreaseInvisibility();
        Frames(1);
        Assert.Equal(0, data.ShielCount);
        Assert.True(items.shield.activeSelf);
        Assert.False(items.shieldUI.activeSelf);
        Assert.False(items.invisibilityImage.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("isDoubleCoin", "timerForDoubleCoin", "doubleCoinUI")]
    [InlineData("isDoubleJump", "timerForDoubleJump", "doubleJumpUI")]
    [InlineData("isBoost", "timerForBoost", "boostUI")]
    [InlineData("capIsActivated", "timerForCape", "capeUI")]
    [InlineData("getMagnet", "timerForMagnet", "magnetUI")]
    [InlineData("isPoison", "timerForPoison", "poisonUI")]
    public void PowerUpIconShowsItsTimeAndHidesNearTheEnd(string flag, string timer, string icon)
    {
        ItemsManager items = OpenGame();
        PlayerController player = Player();
        GameObject ui = (GameObject)typeof(ItemsManager).GetField(icon).GetValue(items);
        typeof(PlayerController).GetField(flag).SetValue(player, true);
        // The icon fill is timer over ten: 5 gives 0.5. At 0.2 the icon hides and its fill resets
        // to 1, so the icon is gone before the timer reaches zero.
        typeof(PlayerController).GetField(timer).SetValue(player, 5f);
        Frames(1);
        Assert.True(ui.activeSelf);
        Assert.Equal(0.5f, Fill(ui));
        typeof(PlayerController).GetField(timer).SetValue(player, 0.2f);
        Frames(1);
        Assert.False(ui.activeSelf);
        Assert.Equal(1, Fill(ui));
    }

    [Fact]
    public void CrashWithKeysDrainsTheReviveBarThenEndsTheRun()
    {
        data.KeyCount = 1;
        ItemsManager items = OpenGame();
        PlayerController player = Player();
        player.getMagnet = true;
        player.timerForMagnet = 5;
        Frames(1);
        // A hit cancels active power-ups: the magnet timer goes to 0 and its icon is hidden. After
        // one frame the revive bar reads just under 1, as 1 − (1/60)/5 ≈ 0.9967 predicts for a
        // five-second drain.
        player.isHit = true;
        Frames(1);
        Assert.Equal(0, player.timerForMagnet);
        Assert.False(items.magnetUI.activeSelf);
        Assert.True(items.panel.activeSelf);
        Assert.InRange(items.fillImage.fillAmount, 0.99f, 0.999f);
        // 291 frames, about 4.85 s, is before game over. By 306 frames, about 5.1 s, the panel is
        // closed, the hit is cleared and the game-over panel shows.
        Frames(290);
        Assert.False(GameManager.instance.gameOverPanel.activeSelf);
        Frames(15);
        Assert.False(items.panel.activeSelf);
        Assert.False(player.isHit);
        Assert.True(GameManager.instance.gameOverPanel.activeSelf);
    }

    [Fact]
    public void WithTooFewKeysTheRunEndsAtOnceAndUseKeyDoesNothing()
    {
        data.KeyCount = 1;
        ItemsManager items = OpenGame();
        // Requiring more keys than are owned skips the revive panel and ends the run on the next
        // frame. UseKey afterwards spends nothing and schedules no respawn.
        items.keysNeeded = 2;
        Player().isHit = true;
        Frames(1);
        Assert.False(items.panel.activeSelf);
        Assert.False(Player().isHit);
        Assert.True(GameManager.instance.gameOverPanel.activeSelf);
        items.UseKey();
        Frames(1);
        Assert.Equal(1, data.KeyCount);
        Assert.Equal(2, items.keysNeeded);
        Assert.False(items.respawned);
        Assert.True(GameManager.instance.gameOverPanel.activeSelf);
    }

    [Fact]
    public void ReviveWithKeysBringsThePlayerBack()
    {
        data.KeyCount = 3;
        ItemsManager items = OpenGame();
        PlayerController player = Player();
        Animator anim = player.GetComponent<Animator>();
        Transform camera = UnityEngine.Object.FindObjectOfType<CameraController>().transform;
        // The player is placed off-centre, in lane 1 and already dead, so the revive has something
        // to undo.
        player.transform.position = new Vector3(2, 1, 40);
        player.horizontalTargetPosition = new Vector3(2, 0, 0);
        player.desiredLane = 1;
        anim.SetBool("Dead", true);
        player.isHit = true;
        Frames(1);
        // One key is spent, 3 to 2, and the next revive's label reads 2. The panel closes at once.
        items.UseKey();
        Assert.Equal(2, data.KeyCount);
        Assert.Equal("2", items.keysNeededCountText.text);
        Assert.False(items.panel.activeSelf);
        Frames(1);
        // After one frame the player is centred at x 0 and moved 2 forward, from z 40 to 42. Lane,
        // animation, gravity and flags are reset, and the camera follows to z 42.
        Assert.Equal("(0, 1, 42)", player.transform.position.ToString());
        Assert.Equal(0, player.horizontalTargetPosition.x);
        Assert.Equal(0, player.desiredLane);
        Assert.True(Shown(player, 1));
        Assert.Equal(8, player.transform.GetChild(0).gameObject.layer);
        Assert.Equal("runStart", anim.played);
        Assert.False(anim.GetBool("Dead"));
        Assert.False(player.GetComponent<Rigidbody>().useGravity);
        Assert.True(player.isStart);
        Assert.False(player.isHit);
        Assert.Equal(42, camera.position.z);
        // Child 1 shows for one second. The player's and child 0's layers return to 0 by 200
        // frames, about 3.3 s.
        Frames(60);
        Assert.False(Shown(player, 1));
        Frames(140);
        Assert.Equal(0, player.gameObject.layer);
        Assert.Equal(0, player.transform.GetChild(0).gameObject.layer);
    }

    [Fact]
    public void DisableKeysHidesThePanelOnlyWhenItsOwnImageIsEmpty()
    {
        data.KeyCount = 1;
        ItemsManager items = OpenGame();
        Player().isHit = true;
        Frames(1);
        // The panel stays open while the items manager's own Image is not empty, even though the
        // hit started the revive. Only a fill of 0 on that Image lets the call hide the panel.
        items.DisableKeys();
        Assert.True(items.panel.activeSelf);
        items.GetComponent<Image>().fillAmount = 0;
        items.DisableKeys();
        Assert.False(items.panel.activeSelf);
    }
}
