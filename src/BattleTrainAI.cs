/*
 * Runs the train's behaviour through a small state machine and registers the train with the shared
 * alien AI controller. BattleTrain.Start calls Init, which enables the trigger collider and stores
 * the controller, then asks for a task after a delay. The controller answers through SetTask,
 * which picks a state. Until that happens activeState is null, so every forwarded Unity callback
 * uses a null check.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;
using GeneralNameSpace;

public class BattleTrainAI : AgentAI {
    private Collider2D coll;

    public BattleTrain battleTrain { get; private set; }
    public BattleTrainState activeState { get; private set; }

    public void Init(BattleTrain battleTrain) {
        this.battleTrain = battleTrain;
        this.coll = GetComponent<Collider2D>();
        coll.enabled = true;
        aiController = SC.System.aliensAI;
        // The request for a task is deferred through CustomInvoke with a delay of 1.
        this.CustomInvoke(() => {
            aiController.AssignTask(this);
        }, 1);
    }

    private void Update() {
        activeState?.NormalBehaviour();
    }

    private void FixedUpdate() {
        activeState?.FixedBehaviour();
    }

    /*Events FSM*/
    public void OnTriggerEnter2D(Collider2D collision) {
        activeState?.OnTriggerEnter(collision);
    }

    public void OnTriggerExit2D(Collider2D collision) {
        activeState?.OnTriggerExit(collision);
    }

    public void OnTriggerStay2D(Collider2D collision) {
        activeState?.OnTriggerStay(collision);
    }

    public void RemoveAI() {
        // Passes false for newTask when breaking the task. Destroy(this) removes only this
        // component, not the train.
        aiController.BreakTask(this, task, false);
        Destroy(this);
    }

    /*FINITE STATE MAHINE*/
    public void SetState<T>() where T : BattleTrainState, new() {
        // The old state gets OnStateExit before it is replaced. The new one is built with its
        // parameterless constructor and then handed this AI.
        activeState?.OnStateExit();
        activeState = new T();
        activeState.InitBattleTrainAI(this);
    }

    /*TASK*/
    public override void SetTask(TaskAI task) {
        this.task = task;
        // Both branches choose BattleTrainNormalState, so every task type leads to the same state.
        switch (task.type) {
            case AITaskType.Destroy:
                this.SetState<BattleTrainNormalState>();
                break;
            default:
                this.SetState<BattleTrainNormalState>();
                break;
        }
    }

    public void AssignTask(AgentAI agent) {
        aiController.AssignTask(agent);
    }

    public void AssignTask(AgentAI agent, TaskAI task) {
        aiController.AssignTask(agent, task);
    }

    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true) {
        aiController.BreakTask(agent, task, newTask);
    }

    public TaskAI GetTask(SpaceObject obj, AITaskType type) {
        return aiController.GetTask(obj, type);
    }
}
