/*
 * Gives a Destroyer its behaviour through one swappable DestroyerState at a time. Destroyer.Start
 * calls Init, which takes the alien AI controller and asks it for a task three seconds later. The
 * controller answers through SetTask, which chooses the patrol or attack state. Unity's update and
 * trigger callbacks are forwarded to the active state. Until the first task arrives there is no
 * state and nothing runs. The states use the wrapper methods to register, assign, break and look
 * up tasks on the controller.
 */
using UnityEngine;
using GeneralNameSpace;

public class DestroyerAI : AgentAI
{
    private CapsuleCollider2D coll;

    public Destroyer destroyer { get; private set; }
    public DestroyerState activeState { get; private set; }

    public void Init(Destroyer destroyer)
    {
        this.destroyer = destroyer;

        coll = GetComponent<CapsuleCollider2D>();
        // The capsule is enabled here, so trigger callbacks reach the states only after Init.
        coll.enabled = true;

        aiController = SC.System.aliensAI;

        // For these 3 seconds activeState stays null, and the null-conditional calls below do
        // nothing.
        this.CustomInvoke(() =>
        {
            aiController.AssignTask(this);
        }, 3f);
    }

    private void Update()
    {
        activeState?.NormalBehaviour();
    }

    private void FixedUpdate()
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

    public void RemoveAI()
    {
        // Called from Destroyer.GetDamage on death, just before the GameObject is destroyed.
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }

    public void SetState<T> () where T : DestroyerState, new()
    {
        // The old state gets OnStateExit before it is replaced. The new state is initialised at
        // once, because its behaviour methods dereference destroyerAI.
        activeState?.OnStateExit();
        this.activeState = new T();
        this.activeState.InitDestroyerAI(this);
    }

    public override void SetTask(TaskAI task)
    {
        // The task must be stored before SetState, because DestroyerAttackState reads it during
        // InitDestroyerAI.
        this.task = task;

        // Other task types store the task but keep the current state.
        switch (task.type)
        {
            case AITaskType.Default:
                SetState<DestroyerPatrolState>();
                break;
            case AITaskType.Destroy:
                SetState<DestroyerAttackState>();
                break;
        }
    }

    public bool RegisterNewTask(SpaceObject spaceObject, AITaskType type = AITaskType.Default)
    {
        // Only these listed types become Destroy tasks on the controller and return true. Anything
        // else is ignored and returns false.
        switch (spaceObject.type)
        {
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
            case SpaceType.Barrel:
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Destroy);
                return true;
        }

        return false;
    }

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

    public TaskAI GetTask(SpaceObject obj, AITaskType type)
    {
        return aiController.GetTask(obj, type);
    }


}
