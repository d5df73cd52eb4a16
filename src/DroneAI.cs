/*
 * Connects a Drone to the aliensAI task controller and to a swappable DroneState. Init enables the
 * trigger collider and passes an AssignTask request to CustomInvoke with a 3f delay. The
 * controller answers through SetTask, which picks the state. Until then activeState is null and
 * every callback below does nothing; after that, Update, FixedUpdate and trigger events are
 * forwarded to the current state.
 */
using GeneralNameSpace;
using UnityEngine;

public class DroneAI : AgentAI
{
    public Drone drone { get; private set; }
    public DroneState activeState { get; private set; }
    private CapsuleCollider2D coll;

    public void Init(Drone drone)
    {
        this.drone = drone;
        coll = GetComponent<CapsuleCollider2D>();
        coll.enabled = true;
        aiController = SC.System.aliensAI;
        
        this.CustomInvoke(() => { aiController.AssignTask(this); }, 3f);
    }

    void Update()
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
        // Only this component is destroyed, after its task is released without requesting a
        // replacement.
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }

    public void SetState<T>() where T : DroneState, new()
    {
        // The old state exits before its replacement is built. States take no constructor
        // arguments, so InitDroneAI supplies the back-reference. DroneAttackState reads task
        // inside InitDroneAI, so task must already be set.
        activeState?.OnStateExit();
        activeState = new T();
        activeState.InitDroneAI(this);
    }

    public override void SetTask(TaskAI task)
    {
        this.task = task;

        switch (task.type)
        {
            // Other task types store the new task but leave the current state running.
            case AITaskType.Default: SetState<DronePatrolState>(); return;
            case AITaskType.Destroy: SetState<DroneAttackState>(); return;
        }
    }

    public bool RegisterNewTask(SpaceObject spaceObject, AITaskType type = AITaskType.Default)
    {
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
                // Matching types are registered as Destroy tasks and return true. Anything else
                // registers nothing and returns false, and callers use that to decide whether to
                // reassign.
                aiController.RegisterNewTask(this, spaceObject, AITaskType.Destroy);
                return true;
        }
        return false;
    }


    public void AssignTask(AgentAI agent) => aiController.AssignTask(agent);
    public void AssignTask(AgentAI agent, TaskAI task) => aiController.AssignTask(agent, task);
    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true) => aiController.BreakTask(agent, task, newTask);
    public TaskAI GetTask(SpaceObject obj, AITaskType type) => aiController.GetTask(obj, type);
}
