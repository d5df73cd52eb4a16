/*
 * Energy station that pays its build cost from the global pool, keeps facing Elysium and feeds
 * energy to one Machine in its trigger. After 30 seconds it plays its destroy animation and
 * removes itself 3 seconds later. If the build cost can't be paid, it starts destroying at once.
 */
using UnityEngine;

public class Distributor : MonoBehaviour
{
    private Animator animator;
    private Diods diods;

    private Machine machine;

    public const float TANKING_SPEED = 100f;
    public const float BUILD_COST = 50f;

    private float counter;
    private bool isDead;

    private void Awake()
    {
        diods = GetComponent<Diods>();

        animator = GetComponent<Animator>();
    }

    void Start()
    {
        if (!SystemStatus.RemoveEnergy(BUILD_COST))
        {
            Destroy();
        }

        SC.System.layerController.QuickOnTop(transform);
    }

    void Update()
    {
        RotateToElysium();
        counter += Time.deltaTime;
        if (!isDead && counter > 30f)
        {
            isDead = true;
            Destroy();
        }
    }

    private void RotateToElysium()
    {
        var dir = (Vector2)(SC.System.elysiumT.transform.position - transform.position);

        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Adding 90 turns the local down (−Y) axis toward Elysium: with Elysium along +X, angle is
        // 0, Z becomes 90 and local up points to −X.
        transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, angle + 90f);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        var check = collision.GetComponent<Machine>();

        // The first Machine seen is only latched. Later stays feed it while it is below full, more
        // than a second has passed and the pool covers this frame's 100-per-second share. Any
        // failed condition releases it, so the next stay latches again.
        if(machine == null)
        {
            machine = check;
        }
        else if (machine == check)
        {
            if (machine.GetPercentEnergy() < 1f && counter > 1f && SystemStatus.RemoveEnergy(Distributor.TANKING_SPEED * Time.deltaTime))
            {
                machine.AddEnergy(Distributor.TANKING_SPEED * Time.deltaTime);
                animator.SetBool("Active", true);
                diods.GreenLightSolid();
            }
            else
            {
                animator.SetBool("Active", false);
                diods.RedLightSolid();
                machine = null;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var check = collision.GetComponent<Machine>();

        if (machine == check)
        {
            animator.SetBool("Active", false);
            diods.RedLightSolid();
            machine = null;
        }
    }

    void Destroy()
    {
        animator.SetTrigger("Destroy");
        Destroy(gameObject, 3f);
    }
}
