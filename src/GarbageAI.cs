/*
 * Keeps the Garbage's behaviour as one swappable GarbageState and forwards Unity update and
 * trigger callbacks to it. Init links the Garbage, enables the trigger collider and asks the
 * aliens AI controller for a task three seconds later. Until SetTask installs a state, the null
 * checks skip every callback. States reach the Garbage through garbageAI and call its Move and
 * Production.
 */
using UnityEngine;
using GeneralNameSpace;
public class GarbageAI : AgentAI
{
    public Garbage garbage { get; private set; }
    public GarbageState activeState { get; private set; }
    private CircleCollider2D coll;
    public void Init(Garbage garbage)
    {
        this.garbage = garbage;
        coll = GetComponent<CircleCollider2D>();
        coll.enabled = true;
        aiController = SC.System.aliensAI;
        this.CustomInvoke(() => { aiController.AssignTask(this); }, 3f);
    }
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
    public void RemoveAI()
    {
        // Releases the task without asking for a replacement, then removes only this component;
        // Garbage destroys the object afterwards.
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }
    public void SetState<T>() where T : GarbageState, new()
    {
        // The old state gets OnStateExit before the new one is created and given this AI.
        activeState?.OnStateExit();
        activeState = new T();
        activeState.InitGarbageAI(this);
    }
    public override void SetTask(TaskAI task)
    {
        this.task = task;
        // Every task type, Produce included, installs the patrol state.
        switch (task.type)
        {
            default:
                {
                    SetState<GarbagePatrolState>();
                    break;
                }
            case GeneralNameSpace.AITaskType.Produce:
                {
                    SetState<GarbagePatrolState>();
                    break;
                }
        }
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
public abstract class GarbageState
{
    public GarbageAI garbageAI { get; protected set; }
    public float timeCounter { get; protected set; }
    public abstract void InitGarbageAI(GarbageAI garbageAI);
    public virtual void GetDamage(SpaceDamage dmg) { }
    public abstract void FixedBehaviour();
    public abstract void NormalBehaviour();
    public virtual void OnTriggerEnter(Collider2D collision) { }
    public virtual void OnTriggerExit(Collider2D collision) { }
    public virtual void OnTriggerStay(Collider2D collision) { }
    public virtual void OnStateExit() { }
}
public class GarbagePatrolState : GarbageState
{
    private bool right;
    public override void InitGarbageAI(GarbageAI garbageAI)
    {
        this.garbageAI = garbageAI;
        timeCounter = 0f;
        // The direction is chosen once at random and kept for this state's life.
        right = Random.value > 0.5f ? true : false;
    }
    public override void FixedBehaviour()
    {
        // Drives every physics step with no stopping condition.
        garbageAI.garbage.Move((right ? 1 : -1) * Vector2.right);
    }
    public override void NormalBehaviour()
    {

    }
    public override void OnTriggerEnter(Collider2D collision)
    {
        SpaceObject item = collision.GetComponent<SpaceObject>();
        if(item != null)
        {
            // Only energy, parts and health boxes go to Production, which ignores them while busy.
            if(item is EnergyBox || item is PartsBox || item is HealthBox)
            {
                garbageAI.garbage.Production(item as Box);
            }
        }
    }
}
