/*
 * Holds a robot's current RobotState and hands it Update, FixedUpdate and trigger calls while the
 * robot is alive. Init, called from Robot.Start, turns on a circle trigger sized to VISION, so
 * trigger calls act as the robot's sight, and asks the shared controller SC.System.robotsAI for a
 * task after 3 seconds. SetTask maps each task type to a state and substate pair. The interface
 * region passes calls straight to the controller.
 */
using UnityEngine;
using GeneralNameSpace;

public class RobotAI : AgentAI
{
    public Robot robot { get; private set; }
    private CircleCollider2D coll;

    public RobotState activeState; //Указатель на состояние AI робота
    public string testActivity;


    public void Init(Robot robot)
    {
        this.robot = robot;

        coll = GetComponent<CircleCollider2D>();
        coll.enabled = true;
        coll.radius = robot.settings.VISION;

        this.robot.TurnLight(false);

        aiController = SC.System.robotsAI;
        this.CustomInvoke(() => aiController.AssignTask(this), 3f);
    }

    private void Update()
    {
        if (robot != null && !robot.isDead)
            activeState?.NormalBehaviour();
    }

    private void FixedUpdate()
    {
        if (robot != null && !robot.isDead)
            activeState?.FixedBehaviour();
    }

    /// <summary>
    /// The old state exits before the new one is built, and InitRobotAI runs before SetSubState so
    /// the substate can reach robotAI.
    /// </summary>
    public virtual void SetState<A, B>() where A : RobotState, new() where B : RobotSubState, new()
    {
        activeState?.OnStateExit();
        testActivity = $"{typeof(A)} {typeof(B)}";
        activeState = new A();
        activeState.InitRobotAI(this);
        activeState.SetSubState<B>();
    }

    public void OnTriggerEnter2D(Collider2D collision) => activeState?.OnTriggerEnter(collision);
    public void OnTriggerExit2D(Collider2D collision) => activeState?.OnTriggerExit(collision);
    public void OnTriggerStay2D(Collider2D collision) => activeState?.OnTriggerStay(collision);

    /// <summary>
    /// Releases the task with newTask false so no new task is assigned, then destroys only this
    /// component.
    /// </summary>
    public void RemoveAI()
    {
        task.RemoveIntrested(this);
        aiController.BreakTask(this, task, newTask: false);

        Destroy(this);
    }

    public override void SetTask(TaskAI task)
    {
        this.task = task;

        // Any other task type is stored but leaves the current state unchanged.
        switch (task.type)
        {
            case AITaskType.Default:
                SetState<RobotNormal, RobotPatrolState>();
                break;
            case AITaskType.Load:
                SetState<RobotBox, RobotLoadState>();
                break;
            case AITaskType.Collect:
                SetState<RobotBox, RobotCollectState>();
                break;
            case AITaskType.Tank:
                SetState<RobotTank, RobotTankState>();
                break;
            case AITaskType.Destroy:
                SetState<RobotAttack, RobotAttackState>();
                break;
            case AITaskType.Repair:
                SetState<RobotRepair, RobotRepairState>();
                break;
        }
    }

    #region МЕТОДЫ ИНТЕРФЕЙСА
    /// <summary>
    /// Returns the controller's answer unchanged.
    /// </summary>
    public bool RegisterNewTask(SpaceObject spaceObject, AITaskType type)
    {
        if (aiController.RegisterNewTask(spaceObject, type))
        {
            return true;
        }
        else
            return false;
    }

    public void AssignTask(AgentAI agent) => aiController.AssignTask(agent);

    public void AssignTask(AgentAI agent, TaskAI task) => aiController.AssignTask(agent, task);

    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true) => aiController.BreakTask(agent, task, newTask);

    public TaskAI GetTask(SpaceObject obj, AITaskType type) => aiController.GetTask(obj, type);
    #endregion
}
