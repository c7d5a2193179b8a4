/*
 * Keeps the camera at an offset from the object tagged Player, follows its rotation, and sets
 * transition flags on the child Animator. Start caches the player and its PlayerController, Update
 * changes the offset's z from respawn and hit flags, and LateUpdate applies the offset once the
 * player has moved that frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    Animator anim;
    Transform lookAt;

    [SerializeField]
    Vector3 offSet = new Vector3(0, 0, 0);
    PlayerController playerController;

    // Start is called before the first frame update
    void Start()
    {
        playerController = GameObject.FindGameObjectWithTag("Player").gameObject.GetComponent<PlayerController>();
        lookAt = GameObject.FindGameObjectWithTag("Player").transform;
        anim = GetComponentInChildren<Animator>();
        transform.position = lookAt.transform.position + offSet;
    }

    private void LateUpdate()
    {
        if(lookAt == null)
            return;

        Vector3 newPosition = lookAt.position + offSet;

        // While this flag is set, the camera height is pinned to world y 0 whatever the player's
        // height.
        if(playerController.hiddenWay2Entered)
        {
            newPosition.y = 0;
        }

        // A blend factor of 1 puts the camera exactly at newPosition; rotation eases instead,
        // about 0.17 of the remaining angle per frame at 60 fps.
        transform.position = Vector3.Lerp(transform.position, newPosition, 1);
        transform.rotation = Quaternion.Lerp(transform.rotation, lookAt.rotation, 10 * Time.deltaTime);
    }

    public void Update()
    {
        if(FindObjectOfType<ItemsManager>().respawned)
        {
            offSet.z = Mathf.Lerp(offSet.z, 0, Time.deltaTime);
            offSet.z = 0;
            // Clearing the flag makes this reset run once per respawn.
            FindObjectOfType<ItemsManager>().respawned = false;
        }

        if(playerController.isHit)
        {
            // While hit, z moves a deltaTime share toward -3 each frame, pulling the camera back
            // gradually.
            offSet.z = Mathf.Lerp(offSet.z, -3, Time.deltaTime);
        }
    }



    public void ActivateAnimationMod1()
    {
        // Each setter pair raises one flag and lowers its opposite, so both directions are not
        // requested at once.
        anim.SetBool("0to1", true);
        anim.SetBool("1to0", false);
    }

    public void ActivateAnimationMod2()
    {
        anim.SetBool("0to2", true);
        anim.SetBool("2to0", false);
    }

    public void DeactivateAnimationMod1()
    {
        anim.SetBool("1to0", true);
        anim.SetBool("0to1", false);
    }

    public void DeactivateAnimationMod2()
    {
        anim.SetBool("2to0", true);
        anim.SetBool("0to2", false);
    }

    public void EnterDoorAnimation()
    {
        anim.SetBool("enterDoor", true);
        anim.SetBool("exitDoor", false);

    }

    public void ExitDoorAnimation()
    {
        anim.SetBool("exitDoor", true);
        anim.SetBool("enterDoor", false);
    }
}
