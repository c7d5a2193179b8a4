/*
 * Drives the main menu screen: it mirrors the persistent PlayerData values into text fields,
 * upgrade bars and track buttons, and writes player choices (sound toggle, selected track,
 * rewarded-video timestamp) back into that same PlayerData object. Start parses the saved video
 * timestamp and sets the first-frame state, and from then on Update redraws every counter, upgrade
 * bar and track button each frame through the four refresh methods. Update also counts down the
 * rewarded-video cooldown while the reward tab is open. Two AudioSources on this GameObject are
 * used: index 0 follows the sound toggle and index 1 plays track previews. A single stored
 * coroutine handle times out whichever preview is playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

using Facebook.Unity;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Global handle set in Awake; if several instances wake, the last one to run Awake is the one
    /// stored.
    /// </summary>
    public static MenuManager Instance;

    [Header("Main Menu")]
    public Button soundOn;
    public Button soundOff;
    public Text highScore;
    public Text coinsCount;
    public Text keyCount;
    public Text shieldCount;
    public Text headStarterCount;
    public GameObject LoadingScreen;
    /// <summary>
    /// Taken from the loading screen's third child in Awake, so LoadingScreen must have at least
    /// three children when the scene starts.
    /// </summary>
    private Image slider;
    private Text progressText;
    //Shop
    [Header("Shop")]
    public GameObject musicList;
    [Header("Shop")]
    public GameObject itemList;
    [Header("Shop")]
    public GameObject rewardList;
    [Header("Shop")]
    public GameObject storeList;
    [Header("Shop")]
    public GameObject lists;
    public Button storeButton;
    public Button itemButton;
    public Button rewardButton;
    public Button musicButton;

    public GameObject Lines;

    [Header("Data")]
    public PlayerData playerData;



    //Items
    [Header("Items")]
    public GameObject magnetSlider;
    [Header("Items")]
    public GameObject capSlider;
    [Header("Items")]
    public GameObject doubleJumpSlider;
    [Header("Items")]
    public GameObject doubleCoinSlider;
    [Header("Items")]
    public GameObject boostSlider;
    public Button magnetButton;
    public Button capButton;
    public Button boostButton;
    public Button doubleJumpButton;
    public Button doubleCoinButton;

    /// <summary>
    /// Price label per upgrade level, filled in Start: index 0 to 3 hold prices and index 4 holds
    /// "Locked". Any level stored in PlayerData must stay within 0 to 4 to index this array.
    /// </summary>
    public string[] upgradePrice = new string[5];

    //Musica
    [Header("Music")]
    public Button music0Button;
    [Header("Music")]
    public Button music1Button;
    [Header("Music")]
    public Button music2Button;
    [Header("Music")]
    public Button music3Button;
    public AudioClip ost0;
    public AudioClip ost1;
    public AudioClip ost2;
    public AudioClip ost3;
    public GameObject playMusic0;
    public GameObject playMusic1;
    public GameObject playMusic2;
    public GameObject playMusic3;
    public GameObject stopMusic0;
    public GameObject stopMusic1;
    public GameObject stopMusic2;
    public GameObject stopMusic3;
    public Sprite orange;
    public Sprite green;

    //Reward
    [Header("Reward")]
    public Button rewardedVideoButton;
    public GameObject facebookReward;
    public Text timerRewardText;

    //Pop ups
    [Header("PopUps")]
    public GameObject rewardPopUp;

    /// <summary>
    /// Moment of the last rewarded video, in DateTime ticks (100 ns units), mirrored as a decimal
    /// string in PlayerData.
    /// </summary>
    private ulong LastRewardedVideoPlayed;
    /// <summary>
    /// Cooldown in milliseconds, because IsRewardedVideoReady subtracts elapsed milliseconds from
    /// it; 18,000,000 ms is 18,000 s, which is 5 hours.
    /// </summary>
    public float waitTimeRewardVideo = 18000000f;
    /// <summary>
    /// Filled from this GameObject's own AudioSource components in Awake, so any Inspector value is
    /// replaced; at least two sources are required, since both index 0 and index 1 are used.
    /// </summary>
    public AudioSource[] audioSource;
    private bool musicCoroutineIsRunning;
    /// <summary>
    /// Handle of the most recent preview timer, kept so the StopMusic methods can cancel it with
    /// StopCoroutine.
    /// </summary>
    private IEnumerator musicTimer;
    public GameObject rewardVideoRewardedPopUp;

    void Awake()
    {
        // Assigned in Awake so other scripts can reach this menu from their own Start.
        Instance = this;
        audioSource = GetComponents<AudioSource>();
        slider = LoadingScreen.transform.GetChild(2).GetComponent<Image>();
        progressText = LoadingScreen.transform.GetChild(2).GetChild(0).GetComponent<Text>();
    }


    void Start() {
        // PlayerData must hold a decimal unsigned number here, because UInt64.Parse throws on
        // anything else, and it must be parsed before IsRewardedVideoReady runs just below.
        LastRewardedVideoPlayed = UInt64.Parse(playerData.LastRewardedVideoPlayed);
        if (!IsRewardedVideoReady())
        {
            // The button starts disabled during the cooldown; Update enables it again once the
            // wait has passed.
            rewardedVideoButton.interactable = false;
        }
        upgradePrice[0] = "1000";
        upgradePrice[1] = "5000";
        upgradePrice[2] = "10000";
        upgradePrice[3] = "15000";
        upgradePrice[4] = "Locked";


        // Only the exact string "OFF" mutes; any other value leaves the default sound-on buttons
        // and an unmuted source 0.
        if (playerData.SoundOn == "OFF")
        {
            soundOff.gameObject.SetActive(true);
            soundOn.gameObject.SetActive(false);
            audioSource[0].mute = true;

        }


        // Left-pads the score with zeros to nine characters, e.g. 1234 becomes "000001234"; scores
        // longer than nine digits are shown in full because the pad length is clamped at zero.
        int length = 9 - playerData.HighScore.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        highScore.text = new string('0', length) + playerData.HighScore.ToString();

        // The reward panel's children 4 to 6 are hidden whenever FirstTimeLoginFacebook is 0, and
        // child 0 is swapped for child 1 only when the player is also logged in.
        if (playerData.FirstTimeLoginFacebook == 0)
        {
            facebookReward.transform.GetChild(4).gameObject.SetActive(false);
            facebookReward.transform.GetChild(5).gameObject.SetActive(false);
            facebookReward.transform.GetChild(6).gameObject.SetActive(false);

            if (playerData.FacebookLoggedIn == 1)
            {
                facebookReward.transform.GetChild(0).gameObject.SetActive(false);
                facebookReward.transform.GetChild(1).gameObject.SetActive(true);


            }


        }


    }

        /// <summary>
        /// Same high-score padding as in Start, followed by every other refresh, so callers can
        /// redraw the whole menu at once.
        /// </summary>
        public void RefreshUI()
    {
        int length = 9 - playerData.HighScore.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        highScore.text = new string('0', length) + playerData.HighScore.ToString();
        

        CurrencyRefresh();
        SingleUseRefresh();
        UpgradeRefresh();
        MusicRefresh();

    }

    public void CurrencyRefresh()
    {
        // Coins are padded to eight digits (e.g. 50 becomes "00000050") and keys to four (7
        // becomes "0007"), with the same clamp at zero for longer numbers.
        int length = 8 - playerData.CoinsCount.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        coinsCount.text = new string('0', length) + playerData.CoinsCount.ToString();

         length = 4 - playerData.KeyCount.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        keyCount.text = new string('0', length) + playerData.KeyCount.ToString();
    }
    public void SingleUseRefresh()
    {
        // Both single-use counts are padded to four digits, so 12 shows as "0012".
        int length = 4 - playerData.ShielCount.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        shieldCount.text = new string('0', length) + playerData.ShielCount.ToString();

        length = 4 - playerData.HeadStarterCoint.ToString().Length;
        if (length < 0)
        {
            length = 0;
        }
        headStarterCount.text = new string('0', length) + playerData.HeadStarterCoint.ToString();
    }
    public void UpgradeRefresh()
    {
        // Each level picks its price label directly; for example, level 2 shows "10000" and level
        // 4 shows "Locked".
        magnetButton.GetComponentInChildren<Text>().text = upgradePrice[playerData.MagnetLevel];
        doubleCoinButton.GetComponentInChildren<Text>().text = upgradePrice[playerData.DoubleCoinLevel];
        doubleJumpButton.GetComponentInChildren<Text>().text = upgradePrice[playerData.DoubleJumpLevel];
        capButton.GetComponentInChildren<Text>().text = upgradePrice[playerData.CapLevel];
        boostButton.GetComponentInChildren<Text>().text = upgradePrice[playerData.BoostLevel];

        // Turns on child 1 of the first N segments for level N; earlier segments are never turned
        // off here, so a bar only grows, and each slider needs at least as many children as the
        // highest level.
        for (int i = 0; i < playerData.MagnetLevel; i++)
        {
            magnetSlider.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
        }
        for (int i = 0; i < playerData.CapLevel; i++)
        {
            capSlider.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
        }
        for (int i = 0; i < playerData.DoubleJumpLevel; i++)
        {
            doubleJumpSlider.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
        }
        for (int i = 0; i < playerData.DoubleCoinLevel; i++)
        {
            doubleCoinSlider.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
        }
        for (int i = 0; i < playerData.BoostLevel; i++)
        {
            boostSlider.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
        }

        // Level 4 or above replaces the label with "Locked" and disables the button, whatever
        // price the array lookup wrote above.
        if (playerData.MagnetLevel > 3)
        {
            magnetButton.GetComponentInChildren<Text>().text = "Locked";
            magnetButton.interactable = false;
        }
        if (playerData.DoubleCoinLevel > 3)
        {
            doubleCoinButton.GetComponentInChildren<Text>().text = "Locked";
            doubleCoinButton.interactable = false;
        }
        if (playerData.DoubleJumpLevel > 3)
        {
            doubleJumpButton.GetComponentInChildren<Text>().text = "Locked";
            doubleJumpButton.interactable = false;
        }
        if (playerData.CapLevel > 3)
        {
            capButton.GetComponentInChildren<Text>().text = "Locked";
            capButton.interactable = false;
        }
        if (playerData.BoostLevel > 3)
        {
            boostButton.GetComponentInChildren<Text>().text = "Locked";
            boostButton.interactable = false;
        }


    }

    public void MusicRefresh()
    {
        // Track 0 needs no ownership check; it is green with "ON" when selected and orange with
        // "OFF" otherwise.
        if (playerData.MusicPlayed != 0)
        {
            music0Button.transform.GetChild(0).GetComponent<Text>().text = "OFF";
            music0Button.GetComponent<Image>().sprite = orange;
        }
        else
        {
            music0Button.transform.GetChild(0).GetComponent<Text>().text = "ON";
            music0Button.GetComponent<Image>().sprite = green;
        }

        // Tracks 1 to 3 change only once owned: their child 1 is hidden and they get the same
        // ON/OFF styling, while unowned buttons are left exactly as they are.
        if (playerData.Music1Owned == 1)
        {
            if (playerData.MusicPlayed != 1)
            {
                music1Button.transform.GetChild(0).GetComponent<Text>().text = "OFF";
                music1Button.transform.GetChild(1).gameObject.SetActive(false);
                music1Button.GetComponent<Image>().sprite = orange;
            }
            else
            {
                music1Button.transform.GetChild(0).GetComponent<Text>().text = "ON";
                music1Button.transform.GetChild(1).gameObject.SetActive(false);
                music1Button.GetComponent<Image>().sprite = green;
            }
        }
        if (playerData.Music2Owned == 1)
        {
            if (playerData.MusicPlayed != 2)
            {
                music2Button.transform.GetChild(0).GetComponent<Text>().text = "OFF";
                music2Button.transform.GetChild(1).gameObject.SetActive(false);
                music2Button.GetComponent<Image>().sprite = orange;
            }
            else
            {
                music2Button.transform.GetChild(0).GetComponent<Text>().text = "ON";
                music2Button.transform.GetChild(1).gameObject.SetActive(false);
                music2Button.GetComponent<Image>().sprite = green;
            }
        }
        if (playerData.Music3Owned == 1)
        {
            if (playerData.MusicPlayed != 3)
            {
                music3Button.transform.GetChild(0).GetComponent<Text>().text = "OFF";
                music3Button.transform.GetChild(1).gameObject.SetActive(false);
                music3Button.GetComponent<Image>().sprite = orange;
            }
            else
            {
                music3Button.transform.GetChild(0).GetComponent<Text>().text = "ON";
                music3Button.transform.GetChild(1).gameObject.SetActive(false);
                music3Button.GetComponent<Image>().sprite = green;
            }
        }
    }


    /// <summary>
    /// Updates the buttons, the saved setting and source 0 together, so the UI and the audio stay
    /// in step; DisableSound below is its exact mirror.
    /// </summary>
    public void ActiveSound()
    {
        soundOff.gameObject.SetActive(false);
        soundOn.gameObject.SetActive(true);
        playerData.SoundOn = "ON";
        audioSource[0].mute = false;


    }
    public void DisableSound()
    {
        soundOn.gameObject.SetActive(false);
        soundOff.gameObject.SetActive(true);
        playerData.SoundOn = "OFF";
        audioSource[0].mute = true;

    }



    /// <summary>
    /// Only the stored selection changes here; the button colours follow on the next MusicRefresh,
    /// which Update calls every frame.
    /// </summary>
    public void ChooseMusic0()
    {
        if(playerData.MusicPlayed != 0)
        {
            playerData.MusicPlayed = 0;
        }
    }
    public void ChooseMusic1()
    {
        // Selecting an unowned track does nothing, so MusicPlayed only ever points at track 0 or
        // at an owned track.
        if (playerData.Music1Owned == 1)
        {
            if (playerData.MusicPlayed != 1)
            {
                playerData.MusicPlayed = 1;

            }
        }
    }
    public void ChooseMusic2()
    {
        if (playerData.Music2Owned == 1)
        {
            if (playerData.MusicPlayed != 2)
            {
                playerData.MusicPlayed = 2;

            }
        }
    }
    public void ChooseMusic3()
    {
        if (playerData.Music3Owned == 1)
        {
            if (playerData.MusicPlayed != 3)
            {
                playerData.MusicPlayed = 3;

            }
        }
    }


    public void ExitGame()
    {
        // Application.Quit has no effect while running inside the Unity editor.
        Application.Quit();

    }

    public void PlayGame()
    {
        // Loads by build index, so the game scene must stay at position 2 in the build settings.
        SceneManager.LoadScene(2);


    }

    public void OpenMusicList()
    {
        // Every open list under the lists parent is closed first, so only the list activated next
        // is visible.
        for (int i = 0; i < lists.transform.childCount; i++)
        {
            if (lists.transform.GetChild(i).gameObject.activeSelf)
            {
                lists.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Each tab shows its own fixed on/off pattern of the seven Lines children, then marks its
        // own tab button as selected (child 1 on, child 0 off) and resets the other three.
        musicList.gameObject.SetActive(true);
        Lines.transform.GetChild(0).gameObject.SetActive(true);
        Lines.transform.GetChild(5).gameObject.SetActive(false);
        Lines.transform.GetChild(6).gameObject.SetActive(true);
        Lines.transform.GetChild(1).gameObject.SetActive(true);
        Lines.transform.GetChild(2).gameObject.SetActive(true);
        Lines.transform.GetChild(3).gameObject.SetActive(false);
        Lines.transform.GetChild(4).gameObject.SetActive(false);
        musicButton.transform.GetChild(0).gameObject.SetActive(false);
        musicButton.transform.GetChild(1).gameObject.SetActive(true);

        rewardButton.transform.GetChild(0).gameObject.SetActive(true);
        rewardButton.transform.GetChild(1).gameObject.SetActive(false);

        itemButton.transform.GetChild(0).gameObject.SetActive(true);
        itemButton.transform.GetChild(1).gameObject.SetActive(false);

        storeButton.transform.GetChild(0).gameObject.SetActive(true);
        storeButton.transform.GetChild(1).gameObject.SetActive(false);
    }
    public void OpenRewardList()
    {
        for (int i = 0; i < lists.transform.childCount; i++)
        {
            if (lists.transform.GetChild(i).gameObject.activeSelf)
            {
                lists.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        // Opening this tab makes Update start checking the cooldown, since that check only runs
        // while rewardList is active.
        rewardList.gameObject.SetActive(true);
        Lines.transform.GetChild(0).gameObject.SetActive(true);
        Lines.transform.GetChild(5).gameObject.SetActive(true);
        Lines.transform.GetChild(6).gameObject.SetActive(false);
        Lines.transform.GetChild(1).gameObject.SetActive(false);
        Lines.transform.GetChild(2).gameObject.SetActive(true);
        Lines.transform.GetChild(3).gameObject.SetActive(true);
        Lines.transform.GetChild(4).gameObject.SetActive(true);
        rewardButton.transform.GetChild(0).gameObject.SetActive(false);
        rewardButton.transform.GetChild(1).gameObject.SetActive(true);

        musicButton.transform.GetChild(0).gameObject.SetActive(true);
        musicButton.transform.GetChild(1).gameObject.SetActive(false);

        itemButton.transform.GetChild(0).gameObject.SetActive(true);
        itemButton.transform.GetChild(1).gameObject.SetActive(false);

        storeButton.transform.GetChild(0).gameObject.SetActive(true);
        storeButton.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void OpenStoreList()
    {
        for (int i = 0; i < lists.transform.childCount; i++)
        {
            if (lists.transform.GetChild(i).gameObject.activeSelf)
            {
                lists.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        storeList.gameObject.SetActive(true);
        Lines.transform.GetChild(0).gameObject.SetActive(false);
        Lines.transform.GetChild(5).gameObject.SetActive(false);
        Lines.transform.GetChild(6).gameObject.SetActive(false);
        Lines.transform.GetChild(1).gameObject.SetActive(true);
        Lines.transform.GetChild(2).gameObject.SetActive(true);
        Lines.transform.GetChild(3).gameObject.SetActive(true);
        Lines.transform.GetChild(4).gameObject.SetActive(true);
        storeButton.transform.GetChild(0).gameObject.SetActive(false);
        storeButton.transform.GetChild(1).gameObject.SetActive(true);

        rewardButton.transform.GetChild(0).gameObject.SetActive(true);
        rewardButton.transform.GetChild(1).gameObject.SetActive(false);

        musicButton.transform.GetChild(0).gameObject.SetActive(true);
        musicButton.transform.GetChild(1).gameObject.SetActive(false);

        itemButton.transform.GetChild(0).gameObject.SetActive(true);
        itemButton.transform.GetChild(1).gameObject.SetActive(false);
    }

    public void OpenItemList()
    {
        for (int i = 0; i < lists.transform.childCount; i++)
        {
            if (lists.transform.GetChild(i).gameObject.activeSelf)
            {
                lists.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        itemList.gameObject.SetActive(true);
        Lines.transform.GetChild(0).gameObject.SetActive(true);
        Lines.transform.GetChild(5).gameObject.SetActive(true);
        Lines.transform.GetChild(6).gameObject.SetActive(true);
        Lines.transform.GetChild(1).gameObject.SetActive(true);
        Lines.transform.GetChild(2).gameObject.SetActive(false);
        Lines.transform.GetChild(3).gameObject.SetActive(true);
        Lines.transform.GetChild(4).gameObject.SetActive(false);
        itemButton.transform.GetChild(0).gameObject.SetActive(false);
        itemButton.transform.GetChild(1).gameObject.SetActive(true);
        storeButton.transform.GetChild(0).gameObject.SetActive(true);
        storeButton.transform.GetChild(1).gameObject.SetActive(false);
        rewardButton.transform.GetChild(0).gameObject.SetActive(true);
        rewardButton.transform.GetChild(1).gameObject.SetActive(false);
        musicButton.transform.GetChild(0).gameObject.SetActive(true);
        musicButton.transform.GetChild(1).gameObject.SetActive(false);


    }

    public void ShowPopUpReward()
    {
        // The popup is shown only when FirstTimePlaying is 1, and it appears after a one-second
        // delay.
        if (playerData.FirstTimePlaying == 1)
        {
            StartCoroutine(ShowPopUpReward1());

        }
    }

    /// <summary>
    /// Any later StopAllCoroutines call, such as one from a PlayMusic method, cancels this before
    /// the popup appears.
    /// </summary>
    public IEnumerator ShowPopUpReward1() { 

        yield return new WaitForSeconds(1);
        rewardPopUp.SetActive(true);
    }

    public void PlayMusic1()
    {
        // StopAllCoroutines cancels the previous preview timer, but it also cancels every other
        // coroutine on this component, including pending popups.
        StopAllCoroutines();
        audioSource[1].Stop();
        // The clip is swapped while the source is stopped, and source 1 restarts with the new
        // track.
        audioSource[1].clip = ost1;
        playMusic1.SetActive(false);
        stopMusic1.SetActive(true);
        // Every other track is shown with its play icon so that only one stop icon is visible at a
        // time.
        playMusic0.SetActive(true);
        playMusic2.SetActive(true);
        playMusic3.SetActive(true);
        stopMusic0.SetActive(false);
        stopMusic2.SetActive(false);
        stopMusic3.SetActive(false);
        audioSource[1].Play();
        // The handle is stored before the coroutine starts so the StopMusic methods can cancel
        // this particular timer.
        StartCoroutine(musicTimer = TimerMusic(stopMusic1, playMusic1));
    }
    public void PlayMusic2()
    {
        StopAllCoroutines();

        audioSource[1].Stop();
        audioSource[1].clip = ost2;
        playMusic2.SetActive(false);
        stopMusic2.SetActive(true);
        playMusic0.SetActive(true);
        playMusic1.SetActive(true);
        playMusic3.SetActive(true);
        stopMusic0.SetActive(false);
        stopMusic1.SetActive(false);
        stopMusic3.SetActive(false);
        audioSource[1].Play();
        StartCoroutine(musicTimer = TimerMusic(stopMusic2, playMusic2));
    }
    public void PlayMusic3()
    {
        StopAllCoroutines();

        audioSource[1].Stop();
        audioSource[1].clip = ost3;
        playMusic3.SetActive(false);
        stopMusic3.SetActive(true);
        playMusic0.SetActive(true);
        playMusic2.SetActive(true);
        playMusic1.SetActive(true);
        stopMusic0.SetActive(false);
        stopMusic2.SetActive(false);
        stopMusic1.SetActive(false);
        audioSource[1].Play();
        StartCoroutine(musicTimer = TimerMusic(stopMusic3, playMusic3));


    }
    public void PlayMusic0()
    {
        StopAllCoroutines();

        audioSource[1].Stop();
        audioSource[1].clip = ost0;
        playMusic0.SetActive(false);
        stopMusic0.SetActive(true);
        playMusic1.SetActive(true);
        playMusic2.SetActive(true);
        playMusic3.SetActive(true);
        stopMusic1.SetActive(false);
        stopMusic2.SetActive(false);
        stopMusic3.SetActive(false);
        audioSource[1].Play();
        StartCoroutine(musicTimer = TimerMusic(stopMusic0, playMusic0));
    }

    public void StopMusic0()
    {
        audioSource[1].Stop();
        stopMusic0.SetActive(false);
        playMusic0.SetActive(true);
        // Cancels the latest preview timer, whichever track started it; the null check covers a
        // stop made before any preview has played.
        if (musicTimer != null) StopCoroutine(musicTimer);
    }

    public void StopMusic1()
    {
        audioSource[1].Stop();
        stopMusic1.SetActive(false);
        playMusic1.SetActive(true);
        if (musicTimer != null) StopCoroutine(musicTimer);

    }

    public void StopMusic2()
    {
        audioSource[1].Stop();
        stopMusic2.SetActive(false);
        playMusic2.SetActive(true);
        if (musicTimer != null) StopCoroutine(musicTimer);

    }

    public void StopMusic3()
    {
        audioSource[1].Stop();
        stopMusic3.SetActive(false);
        playMusic3.SetActive(true);
        if (musicTimer != null) StopCoroutine(musicTimer);
    }

    IEnumerator TimerMusic(GameObject stopMusic, GameObject playMusic)
    {
        // Child 0 of the stop icon works as a countdown ring: its fill drops by 0.1 per second of
        // frame time, so a preview lasts about 10 seconds from full.
        stopMusic.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        while (stopMusic.transform.GetChild(0).GetComponent<Image>().fillAmount > 0)
        {
            // Waits one frame before each decrement, so the loop advances once per rendered frame
            // and ends when the fill reaches zero or below.
            yield return null;
            
            stopMusic.transform.GetChild(0).GetComponent<Image>().fillAmount -= Time.deltaTime * 0.1f;
        }
        // When the time runs out, the preview stops, the icons swap back, and the ring is refilled
        // for the next play.
        audioSource[1].Stop();
        stopMusic.SetActive(false);
        playMusic.SetActive(true);
        stopMusic.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;


    }

    public void WatchRewardedVideo() {
            
        // If no ad is loaded, nothing happens, so the button stays enabled and no timestamp is
        // saved.
        if (GoogleMobileAdScript.Instance.rewardBasedVideoAd.IsLoaded())
        {
            GoogleMobileAdScript.Instance.ShowRewardedVideo();
            // The time is recorded when the ad is shown, not when it finishes, and it is saved to
            // PlayerData so the cooldown carries over between sessions.
            LastRewardedVideoPlayed = (ulong)System.DateTime.Now.Ticks;
            playerData.LastRewardedVideoPlayed = LastRewardedVideoPlayed.ToString();

            // Disabling the button hands control to Update, which shows the countdown until the
            // cooldown ends.
            rewardedVideoButton.interactable = false;
        }
        else
        {
            return;
        }
    }
        private bool IsRewardedVideoReady()
        {
            // Elapsed ticks are divided by 10,000 ticks per millisecond, and the difference from
            // the cooldown is converted to seconds; for example, 4 hours after a video,
            // (18,000,000 - 14,400,000) / 1000 leaves 3600 s still to wait.
            ulong diff = ((ulong)DateTime.Now.Ticks - LastRewardedVideoPlayed);
            ulong m = diff / TimeSpan.TicksPerMillisecond;
            float waitTime = (waitTimeRewardVideo - m) / 1000f;
            // Ready only once the remaining time is negative; the countdown text is cleared at the
            // same moment.
            if (waitTime < 0)
            {
            timerRewardText.GetComponent<Text>().text = string.Empty;
            return true;
            }
            return false;
        }

        void Update()
        {



        // The countdown is worked out only while the reward tab is open and the button is
        // disabled, so an enabled button costs nothing here.
        if (rewardList.activeSelf)
        {
            if (!rewardedVideoButton.IsInteractable())
            {
                if (IsRewardedVideoReady())
                {
                    rewardedVideoButton.interactable = true;
                    // Returning here skips the four refresh calls below for this one frame only.
                    return;
                }
                else
                {
                    ulong diff = ((ulong)DateTime.Now.Ticks - LastRewardedVideoPlayed);
                    ulong m = diff / TimeSpan.TicksPerMillisecond;
                    // The same remaining-seconds sum as in IsRewardedVideoReady, done again here
                    // because that method returns only a bool.
                    float waitTime = (waitTimeRewardVideo - m) / 1000f;
                    // 1 hour = 3600

                    string text = string.Empty;
                        // Splits the seconds into hours, minutes and seconds with integer maths;
                        // for example, 3725.4 s gives 1 hour, then 125.4 s remains, giving
                        // "1h:02m:05s".
                        text += ((int)waitTime / 3600).ToString() + "h:";
                        waitTime -= (int)waitTime / 3600 * 3600;
                        text += ((int)waitTime / 60).ToString("00") + "m:";
                        text += ((int)waitTime % 60).ToString("00") + "s";
                    
                    timerRewardText.GetComponent<Text>().text = text;

                }

            }
        }


        // Runs every frame, so any change in PlayerData shows on the next frame without the caller
        // refreshing anything.
        CurrencyRefresh();
        SingleUseRefresh();
        UpgradeRefresh();
        MusicRefresh();
        }

    public IEnumerator TimedRewardVideoRewardedPopUp()
    {
        yield return new WaitForSeconds(1);

        // Child 3 receives the literal text "2" and child 1 receives the label; the popup stays up
        // for two seconds after a one-second delay.
        rewardVideoRewardedPopUp.transform.GetChild(3).GetComponent<Text>().text = "2";
        rewardVideoRewardedPopUp.transform.GetChild(1).GetComponent<Text>().text = "Video Reward  ";
        rewardVideoRewardedPopUp.SetActive(true);
        yield return new WaitForSeconds(2);
        rewardVideoRewardedPopUp.SetActive(false);

    }

    public void ResumeAudioMusic()
    {
        // Stopping all four previews resets every track icon, and each call cancels the stored
        // timer.
        StopMusic0();
        StopMusic1();
        StopMusic2();
        StopMusic3();
        // Source 0 is unmuted only when the saved setting is "ON"; otherwise its current mute
        // state is left unchanged.
        if (playerData.SoundOn == "ON")
        {
            audioSource[0].mute = false;
        }
        
    }

}
