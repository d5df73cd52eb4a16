/*
 * Agent brain for a Well, run by the alien AI controller. Init enables the collider and, after 5
 * seconds, asks the controller for a task, and SetTask then installs a fresh WellPatrolState.
 * Update, FixedUpdate and the trigger callbacks forward to the active state and do nothing until
 * one exists. The task methods pass through to the controller, and RegisterNewTask queues a
 * Destroy task only for the listed space types.
 */
using UnityEngine;

public class WellAI : AgentAI
{
    public Well well
    {
        get;
        private set;
    }

    public WellState activeState
    {
        get;
        private set;
    }

    private Collider2D coll;

    public void Init(Well well)
    {
        this.well = well;

        coll = GetComponent<Collider2D>();
        coll.enabled = true;

        this.aiController = SC.System.aliensAI;

        GeneralNameSpace.MonoBehaviourExtensions.CustomInvoke(this, () =>
        {
            aiController.AssignTask(this);
        }
        , 5f);
    }

    private void Update()
    {
        this.activeState?.NormalBehaviour();
    }

    private void FixedUpdate()
    {
        this.activeState?.FixedBehaviour();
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
    /// Breaks the current task without asking for a new one, then removes only this component,
    /// leaving the Well object.
    /// </summary>
    public void RemoveAI()
    {
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }

    /// <summary>
    /// The old state gets OnStateExit before the new one is built and handed this agent. Each call
    /// makes a new instance, so state fields start over.
    /// </summary>
    public void SetState<T>() where T : WellState, new()
    {
        activeState?.OnStateExit();

        activeState = new T();
        activeState.InitWellAI(this);
    }

    public override void SetTask(TaskAI task)
    {
        this.task = task;

        // Both branches choose patrol, so every task type gives the same state.
        switch (task.type)
        {
            case GeneralNameSpace.AITaskType.Default:
                SetState<WellPatrolState>();
                break;
            
            default:
                SetState<WellPatrolState>();
                break;
        }
    }

    /// <summary>
    /// The type argument is not used: matching objects always get a Destroy task and true, and
    /// others get false.
    /// </summary>
    public bool RegisterNewTask(SpaceObject spaceObject, GeneralNameSpace.AITaskType type = GeneralNameSpace.AITaskType.Default)
    {
        switch (spaceObject.type)
        {
            case GeneralNameSpace.SpaceType.Trolley:
            case GeneralNameSpace.SpaceType.Mech:
            case GeneralNameSpace.SpaceType.Transporter:
            case GeneralNameSpace.SpaceType.Arachnid:
            case GeneralNameSpace.SpaceType.Guard:
            case GeneralNameSpace.SpaceType.Lounger:
            case GeneralNameSpace.SpaceType.ElectroTank:
            case GeneralNameSpace.SpaceType.Minelayer:
            case GeneralNameSpace.SpaceType.Monolith:
            case GeneralNameSpace.SpaceType.Racer:
            case GeneralNameSpace.SpaceType.Dragonfly:
                aiController.RegisterNewTask(this, spaceObject, GeneralNameSpace.AITaskType.Destroy);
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

    public TaskAI GetTask(SpaceObject obj, GeneralNameSpace.AITaskType type)
    {
        return aiController.GetTask(obj, type);
    }
}
