using UnityEngine;

/// <summary>
/// The run state of the player, on the object tagged Player. The runner's movement and collisions
/// set these values; CameraController and ItemsManager read and write them.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public bool isHit;
    public bool isStart;
    public bool hiddenWay2Entered;

    [Header("Power-ups")]
    public bool isDoubleCoin;
    public float timerForDoubleCoin;
    public float doubleCoinTime;
    public bool isDoubleJump;
    public float timerForDoubleJump;
    public float doubleJumpTime;
    public bool isBoost;
    public float timerForBoost;
    public float boostTime;
    public bool capIsActivated;
    public float timerForCape;
    public float capTime;
    public bool getMagnet;
    public float timerForMagnet;
    public float magnetTime;
    public bool isPoison;
    public float timerForPoison;
    public float poisonTime;

    [Header("Movement")]
    public Vector3 horizontalTargetPosition;
    public int desiredLane;
    public GameObject cape;
    public float speed;
    public float verticalVelocity;
}
