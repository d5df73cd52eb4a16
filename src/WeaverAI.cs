/*
 * Runs a Weaver as one active WeaverState and links it to the shared aliensAI controller. Init
 * enables the capsule trigger and schedules a request to the controller for a task. SetTask maps
 * the task type to a state: patrol for Default and attack for Destroy. activeState stays null
 * until the first SetTask, so every forwarded Unity callback checks it first. The states call the
 * task helpers here, and those helpers pass through to the controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GeneralNameSpace;

public class WeaverAI : AgentAI 
{
    CapsuleCollider2D coll;
    public Weaver weaver {get; private set;}
    public WeaverState activeState {get; private set;}


    public void Init(Weaver weaver)
    {
        this.weaver = weaver;
        coll = GetComponent<CapsuleCollider2D>();
        coll.enabled = true;
        aiController = SC.System.aliensAI;
        
        this.CustomInvoke(() => {
            aiController.AssignTask(this);
        }, 5f);
    }
    
    private void Update() 
    {
        if (activeState != null)
            activeState.NormalBehaviour();
    }
    private void FixedUpdate()
    {
        if (activeState != null)
            activeState.FixedBehaviour();
    }
    
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (activeState != null)
            activeState.OnTriggerEnter(collision);
    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        if (activeState != null)
            activeState.OnTriggerExit(collision);
    }
    public void OnTriggerStay2D(Collider2D collision)
    {
        if (activeState != null)
            activeState.OnTriggerStay(collision);
    }

    public void RemoveAI()
    {
        // newTask is false, so no replacement task is requested. Destroy(this) then removes only
        // this component, not the weaver object.
        aiController.BreakTask(this, task, false);
        GameObject.Destroy(this);
    }
    public void SetState<T>() where T : WeaverState, new()
    {
        if (activeState != null)
            activeState.OnStateExit();
        activeState = new T();
        activeState.InitWeaverAI(this);
    }

    public override void SetTask(TaskAI task)
    {
        // The task must be stored before SetState, because WeaverAttackState.InitWeaverAI casts
        // this task to DestroyTask.
        this.task = task;

        // Any other task type leaves the current state as it is.
        switch(task.type)
        {
            case AITaskType.Default: 
                SetState<WeaverPatrolState>();
                break;
            case AITaskType.Destroy: 
                SetState<WeaverAttackState>();
                break;
        }
    }
    
/*_______________________Control_Task______________________*/ 
    public bool RegisterNewTask(SpaceObject spaceObject, AITaskType type = AITaskType.Default)
    {
        // Only the listed robot types are accepted. A match registers a Destroy task for the
        // object with the controller and returns true, so the caller knows a target was found.
        // Every other type returns false and registers nothing.
        switch(spaceObject.type)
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
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Destroy);
                return true;
            default:
                return false;
        }
    }

/*_______________________Control_System______________________*/ 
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
