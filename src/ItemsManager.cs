/*
 * A single scene-wide instance drives the player's item, power-up and revive interface every
 * frame. Update mirrors the shield state and shows a timer bar for each active PlayerController
 * power-up. When the player is hit, it clears all power-ups and opens a key-revive panel whose
 * fill drains toward game over. UseKey spends keys and sets respawnPlayer, which the next Update
 * consumes to move and restart the player. Start finds the player by tag; if none is found, Update
 * does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class ItemsManager : MonoBehaviour
{
    public PlayerData playerData;
    [Header("Shield Activator")]
    private GameObject player;
    public LayerMask Default;
    public LayerMask trigger;
    public Button invisibilityImage;
    public GameObject shield;
    public bool invisibleOn;
    public GameObject shieldUI;
    [Header("Player Flash")]
    public bool canFlash;
    public float flashLength = 0.1f;
    public float flashCount = 0.3f;
    public Renderer playerRender;
    public float timeFlash;
    public Text keysNeededCountText;
    /// <summary>
    /// Keys required for the next revive; UseKey doubles it after each use, giving 1, 2, 4, 8 and
    /// so on.
    /// </summary>
    public int keysNeeded = 1;
    private float keyPrice = 10;
    [Header("Key Activator")]
    public bool respawnPlayer;
    public GameObject panel;
    public Image fillImage;
    PlayerController playerController;
    private Transform myPos;
    private Vector3 newPos;
    /// <summary>
    /// Forward z offset applied to the player's position when it respawns.
    /// </summary>
    private float depth = 2;
    public bool respawned;
    /// <summary>
    /// Assigned in Awake, so another script can use it from Start onward; if several instances
    /// exist, the last one to run Awake wins.
    /// </summary>
    public static ItemsManager instance;
    [SerializeField]
    private int shieldTime=10;
    [SerializeField]
    private int headStarterTime=5;
    public GameObject HeadStarterPanel;
    public GameObject airCoin;

    public GameObject doubleJumpUI, doubleCoinUI, boostUI, magnetUI, poisonUI,capeUI;
    public void Awake()
    {
        instance = this;
    }
    void Start()
    {

        player = GameObject.FindGameObjectWithTag("Player");
        playerController = player.GetComponent<PlayerController>();
        keysNeededCountText.text = keysNeeded.ToString();
        if (playerData.HeadStarterCoint > 0)
            StartCoroutine(ActiveHeadStarters());
        
    }

    /// <summary>
    /// Waits until the run has started, then drains the panel's fill bar by 0.1 per second, so a
    /// full bar empties in about 10 s. Image clamps fillAmount at 0, so the loop ends and Update's
    /// exact-zero check then hides the panel and refills the bar.
    /// </summary>
    public IEnumerator ActiveHeadStarters()
    {
        yield return new WaitUntil(()=>playerController.isStart);
        HeadStarterPanel.SetActive(true);
        while(HeadStarterPanel.transform.GetChild(0).GetComponent<Image>().fillAmount>0)
        {
            yield return null;
            HeadStarterPanel.transform.GetChild(0).GetComponent<Image>().fillAmount -= Time.deltaTime * 0.1f;
        }
    }

    void Update()
    {
        if (player == null)
            return;

        if (invisibleOn)
            shield.SetActive(true);
        else if (!invisibleOn)
            shield.SetActive(false);

        if (playerData.ShielCount > 0)
            invisibilityImage.gameObject.SetActive(true);
        else
            invisibilityImage.gameObject.SetActive(false);

        // timeFlash counts down from flashLength. Only when it expires does flashCount lose one
        // frame's deltaTime. At 60 fps, 0.3 therefore lasts about 18 intervals of 0.1 s, roughly
        // 1.8 s. After that, the reset value of 0.45 lasts about 2.7 s before the player returns
        // to the Default layer.
        if (canFlash)
        {
            timeFlash -= Time.deltaTime;
            if (timeFlash <= 0)
            {
                timeFlash = flashLength;
                flashCount -= Time.deltaTime;
            }

            if (flashCount <= 0)
            {
                canFlash = false;
                flashCount = 0.45f;
                moveToLayer(player.transform, LayerMask.NameToLayer("Default"));
            }
        }
        // The revive bar, drained by ActiveKeys, has run out without a key being used, so the hit
        // is cleared and the run ends.
        if (panel.activeInHierarchy && fillImage.GetComponent<Image>().fillAmount == 0)
        {
            playerController.isHit = false;
            panel.gameObject.SetActive(false);
            Death();
        }

        // Each bar shows remaining time over total time. Values at or below 0.03 snap to 0 so the
        // hide checks further down close the bar this frame. For example, 0.25 s left of 10 s
        // gives 0.025, which becomes 0.
        if (playerController.isDoubleCoin)
        {
            doubleCoinUI.SetActive(true);
            doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount = playerController.timerForDoubleCoin / playerController.doubleCoinTime;
            if (doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount<=0.03)
            {
                doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }
        if (playerController.isDoubleJump )
        {
            doubleJumpUI.SetActive(true);
                doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount = playerController.timerForDoubleJump / playerController.doubleJumpTime;
            if (doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount <= 0.03)
            {
                doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }
        if (playerController.isBoost)
        {
            boostUI.SetActive(true);
                boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount =playerController.timerForBoost / playerController.boostTime;
            if (boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount <= 0.03)
            {
                boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }
        if (playerController.capIsActivated )
        {
            capeUI.SetActive(true);
            capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount = playerController.timerForCape / playerController.capTime;
            if (capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount <= 0.03)
            {
                capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }
        if (playerController.getMagnet)
        {
            magnetUI.SetActive(true);
            magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount = playerController.timerForMagnet/playerController.magnetTime;
            if (magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount <= 0.03)
            {
                magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }
        if (playerController.isPoison)
        {
            poisonUI.SetActive(true);
            poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount = playerController.timerForPoison / playerController.poisonTime;
            if (poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount <= 0.03)
            {
                poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            }
        }


        // Hides each finished bar and refills it to 1 so it starts full the next time that
        // power-up activates.
        if (magnetUI.activeSelf && magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount==0)
        {
            magnetUI.SetActive(false);
            magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        if (doubleCoinUI.activeSelf && doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            doubleCoinUI.SetActive(false);
            doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        if (boostUI.activeSelf && boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            boostUI.SetActive(false);
            boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        if (doubleJumpUI.activeSelf && doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            doubleJumpUI.SetActive(false);
            doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        if (capeUI.activeSelf && capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            capeUI.SetActive(false);
            capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        if (poisonUI.activeSelf && poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            poisonUI.SetActive(false);
            poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
        // isHit stays set until a key is used or the bar runs out, so these calls repeat every
        // frame, draining the revive bar a frame's worth each time.
        if (playerController.isHit)
        {
            NoPowerUps();
            ActiveKeys();
        }
        // Set by UseKey and handled once here. The player goes on the Trigger layer for the flash
        // period, returns to the centre lane 2 units ahead, and restarts the run animation without
        // gravity.
        if (respawnPlayer)
        {
            canFlash = true;
            timeFlash = flashLength;
            moveToLayer(player.transform, LayerMask.NameToLayer("Trigger"));
            player.GetComponent<PlayerController>().isHit = false;
            playerController.horizontalTargetPosition.x = 0;
            myPos = playerController.transform;
            newPos = new Vector3(0, myPos.position.y, myPos.position.z + depth);
            player.transform.position = newPos;
            player.transform.GetChild(1).gameObject.SetActive(true);
            // DescResp is called by name, so renaming that method breaks this delay; child 1 stays
            // visible for 1 s.
            Invoke("DescResp", 1f);
            player.GetComponent<PlayerController>().desiredLane = 0;
            player.GetComponent<Rigidbody>().useGravity = false;
            player.GetComponent<PlayerController>().isStart = true;
            player.GetComponent<Animator>().Play("runStart");
            player.GetComponent<Animator>().SetBool("Dead", false);
            panel.SetActive(false);
            respawnPlayer = false;
            respawned = true;
            // The revive bar is refilled so the next hit starts a full countdown.
            fillImage.GetComponent<Image>().fillAmount = 1;
        }
        if (HeadStarterPanel.activeInHierarchy && HeadStarterPanel.transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            HeadStarterPanel.SetActive(false);
            HeadStarterPanel.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        }
    }

    /// <summary>
    /// Sets the layer on the root and, recursively, on every descendant, so all of the player's
    /// child colliders change layer together.
    /// </summary>
    public void moveToLayer(Transform root, int Layer)
    {
        root.gameObject.layer = Layer;
        foreach (Transform child in root)
            moveToLayer(child, Layer);
    }

    /// <summary>
    /// Spends one shield. Update shows the shield object every frame while invisibleOn is true, and
    /// nothing in this class sets it back to false.
    /// </summary>
    public void IncreaseInvisibility()
    {
        playerData.ShielCount--;
        invisibleOn = true;
        shieldUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// With enough keys, it opens the revive panel and drains its bar by 0.2 per second, so a full
    /// bar takes about 5 s. Without enough keys, the run ends at once.
    /// </summary>
    public void ActiveKeys()
    {
        if (playerData.KeyCount >= keysNeeded)
        {
            panel.SetActive(true);
            fillImage.GetComponent<Image>().fillAmount -= Time.deltaTime * 0.2f;
        }
        else
        {
            // isHit is cleared so the run ends once, as when the revive bar runs out.
            playerController.isHit = false;
            Death();
        }
    }

    /// <summary>
    /// Reads the Image on this manager's own object, not on fillImage.
    /// </summary>
    public void DisableKeys()
    {
        if (GetComponent<Image>().fillAmount <= 0)
        {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Zeroing the PlayerController timers and hiding the bars at fill 1 ensures that no power-up
    /// or bar carries over after a hit.
    /// </summary>
    private void NoPowerUps()
    {
        playerController.timerForBoost = 0;
        playerController.timerForCape = 0;
        playerController.timerForMagnet = 0;
        playerController.timerForDoubleJump = 0;
        playerController.timerForDoubleCoin = 0;
        playerController.timerForPoison = 0;

        magnetUI.SetActive(false);
        magnetUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        doubleCoinUI.SetActive(false);
        doubleCoinUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        doubleJumpUI.SetActive(false);
        doubleJumpUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        capeUI.SetActive(false);
        capeUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        boostUI.SetActive(false);
        boostUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        poisonUI.SetActive(false);
        poisonUI.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
    }

    /// <summary>
    /// Example: with 3 keys and keysNeeded 1, the player keeps 2 keys, and the next revive costs 2.
    /// If too few keys are held, the call does nothing and the bar keeps draining.
    /// </summary>
    public void UseKey()
    {
        if (playerData.KeyCount >= keysNeeded)
        {
            playerController.isHit = false;
            playerData.KeyCount -= keysNeeded;
            keysNeeded *= 2;
            respawnPlayer = true;
            panel.SetActive(false);
            keysNeededCountText.text = keysNeeded.ToString();
        }
    }

    public void UseHeadStarterPower()
    {
        playerController.capIsActivated = true;
        StartCoroutine(HeadStarterPowerUp());
    }

    /// <summary>
    /// Spends one head-starter coin and flies the player with the cape for headStarterTime seconds
    /// at 26 above its current speed. It then undoes the speed, sets a downward velocity of 26 and
    /// destroys every object tagged AirCoin.
    /// </summary>
    IEnumerator HeadStarterPowerUp()
    {
        playerData.HeadStarterCoint--;
        playerController.capIsActivated = true;
        // The x and y are fixed, while z is 100 ahead of this manager's position, not the
        // player's.
        Vector3 airCoinClonePosition = new Vector3(0, 27.5f, transform.position.z + 100f);
        // Each pass advances 5, 15 and 15, or 35 in total. From a base of 100, the four passes
        // give 12 coins at offsets 105, 120, 135, 140, 155, 170, 175, 190, 205, 210, 225 and 240.
        for (int i = 0; i < 4; i++)
        {
            //================FIRST================
            airCoinClonePosition += new Vector3(0, 0, 5f);
            Instantiate(airCoin, airCoinClonePosition, Quaternion.Euler(-90, 0, -180));
            //================SECOND================
            airCoinClonePosition += new Vector3(0, 0, 15f);
            Instantiate(airCoin, airCoinClonePosition, Quaternion.Euler(-90, 0, -180));
            airCoinClonePosition += new Vector3(0, 0, 15f);
            Instantiate(airCoin, airCoinClonePosition, Quaternion.Euler(-90, 0, -180));
        }
        airCoin.SetActive(true);
        playerController.GetComponent<Animator>().SetBool("Jumping", false);
        playerController.GetComponent<Animator>().SetBool("Sliding", false);
        playerController.GetComponent<Animator>().SetBool("Fly", true);
        playerController.cape.SetActive(true);
        playerController.speed += 26;
        HeadStarterPanel.SetActive(false);
        // Speed is restored by subtracting the same 26, so any other change made to speed during
        // the wait is kept.
        yield return new WaitForSeconds(headStarterTime);
        playerController.capIsActivated = false;
        playerController.speed -= 26;
        playerController.verticalVelocity = -26;
        playerController.GetComponent<Animator>().SetBool("Fly", false);
        playerController.cape.SetActive(false);
        // This relies on the spawned coins carrying the AirCoin tag; untagged copies would remain
        // in the scene.
        var airCoins = GameObject.FindGameObjectsWithTag("AirCoin");
        for(int i=0;i< airCoins.Length; i++)
        {
            Destroy(airCoins[i]);
        }
    }
    /// <summary>
    /// Game over is delegated to GameManager's own singleton, which must exist when this is called.
    /// </summary>
    public void Death()
    {
        GameManager.instance.GameOver();
    }
    /// <summary>
    /// This is the target of the delayed Invoke in the respawn block; it hides the player's child 1
    /// again.
    /// </summary>
    private void DescResp()
    {
        player.transform.GetChild(1).gameObject.SetActive(false);
    }
}
