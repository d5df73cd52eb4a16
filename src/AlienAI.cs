/*
 * Drives one alien through a swappable AlienState: Unity's per-frame, physics and trigger
 * callbacks are passed to the active state, which passes them on to its sub-state. Tasks come from
 * the shared aliens AI controller. SetTask maps a task type to a state and sub-state pair, and for
 * Destroy tasks it also uses the alien's weapon type. Init must run first, because it stores the
 * alien, enables the collider and fetches the controller that every task method below uses.
 */
using GeneralNameSpace;
using System.Collections;
using UnityEngine;

public class AlienAI : AgentAI
{
    public Alien alien { get; private set; }
    public AlienState activeState { get; private set; }

    CapsuleCollider2D coll;

    public void Init(Alien alien)
    {
        this.alien = alien;
        coll = GetComponent<CapsuleCollider2D>();
        coll.enabled = true;
        aiController = SC.System.aliensAI;
        // The first task request is handed to CustomInvoke with 3f rather than made here directly.
        this.CustomInvoke(() => aiController.AssignTask(this), 3f);
    }

    /// <summary>
    /// yield return null resumes on the next frame, so the collider stays off for exactly one
    /// frame.
    /// </summary>
    IEnumerator ResetColliderRoutine()
    {
        coll.enabled = false;
        yield return null;
        coll.enabled = true;
    }
    // Update is called once per frame
    void Update()
    {
        activeState?.NormalBehaviour();
    }
    void FixedUpdate()
    {
        activeState?.FixedBehaviour();
    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        activeState?.OnTriggerEnter(collision);
    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        activeState?.OnTriggerExit(collision);
    }
    public void OnTriggerStay2D(Collider2D collision)
    {
        activeState?.OnTriggerStay(collision);
    }
    /// <summary>
    /// Order matters here. The old state exits first, and InitAlienAI must run before SetSubState,
    /// because each sub-state reads the alien through its parent's alienAI during its own init.
    /// </summary>
    public virtual void SetState<A, B>() where A : AlienState, new() where B : AlienSubState, new()
    {
        activeState?.OnStateExit();
        activeState = new A();
        activeState.InitAlienAI(this);
        activeState.SetSubState<B>();
    }
    public void ResetCollider()
    {
        StartCoroutine(ResetColliderRoutine());
    }
    public void RemoveAI()
    {
        // Nulling activeState makes any callback still delivered do nothing, and Destroy(this)
        // removes only this component, not the alien's GameObject.
        aiController.BreakTask(this, task, false);
        activeState = null;
        Destroy(this);
    }
    public override void SetTask(TaskAI task)
    {
        // A dead alien gives back its current task and loses its AI instead of taking the new one.
        if (alien.isDead)
        {
            RemoveAI();
            return;
        }
        // The task is stored before SetState because AlienAttack and AlienProtect cast
        // alienAI.task inside their InitAlienAI.
        this.task = task;
        switch (task.type)
        {
            case AITaskType.Default:
                SetState<AlienNormal, AlienPatrolState>();
                break;
            case AITaskType.Protect:
                SetState<AlienProtect, AlienProtectPatrolState>();
                break;
            case AITaskType.Destroy:
                // Alien types other than these three leave the current state as it is.
                switch (alien.alienType)
                {
                    case AlienType.Pistol:
                        SetState<AlienAttack, AlienPistolCombat>();
                        break;
                    case AlienType.Carabine:
                        SetState<AlienAttack, AlienCarabineCombat>();
                        break;
                    case AlienType.Shotgun:
                        SetState<AlienAttack, AlienShotgunCombat>();
                        break;
                }
                break;
        }

    }
    /// <summary>
    /// Returns true only when the object's type was registered with the controller as a Destroy or
    /// Protect target. Any other type registers nothing and returns false.
    /// </summary>
    public bool RegisterNewTask(SpaceObject spaceObject)
    {
        switch (spaceObject.type)
        {
            case SpaceType.Astronaut:
            case SpaceType.Alien:
            case SpaceType.Trolley:
            case SpaceType.Mech:
            case SpaceType.Transporter:
            case SpaceType.Arachnid:
            case SpaceType.Guard:
            case SpaceType.Lounger:
            case SpaceType.ElectroTank:
            case SpaceType.Minelayer:
            case SpaceType.Monolith:
            case SpaceType.Racer:
            case SpaceType.Dragonfly:
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Destroy);
                return true;
            case SpaceType.EnergyBox:
            case SpaceType.Capsule:
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Protect);
                return true;
        }
        return false;
    }
    /// <summary>
    /// These wrappers let states reach the controller through the AlienAI they hold.
    /// </summary>
    public void AssignTask(AgentAI agent)
    {
        aiController.AssignTask(agent);
    }

    public void AssignTask(AgentAI agent, TaskAI task)
    {
        aiController.AssignTask(agent, task);
    }

    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true)
    {
        aiController.BreakTask(agent, task, newTask);
    }

    public void PauseTask(AgentAI agent, TaskAI task)
    {
        aiController.PauseTask(agent, task);
    }
    public TaskAI GetTask(SpaceObject obj, AITaskType type)
    {
        return aiController.GetTask(obj, type);
    }
}
