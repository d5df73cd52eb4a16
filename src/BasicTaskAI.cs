/*
 * Defines the task types the AI controllers hand out. Each task tracks its agents, can report when
 * it is finished, and computes a priority relative to a given agent. Each subclass wraps one
 * target object and exposes its instance ID, which the controller uses to detect duplicates.
 * Priority is a fixed base score, or one derived from target health, minus the distance to the
 * agent, truncated to an int.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TaskAI {
    /// <summary>
    /// Agents currently assigned to this task. The controllers cap assignment based on this count.
    /// </summary>
    public List<AgentAI> intrested;
    /// <summary>
    /// Agents that broke off this task. The controllers will not give it to them again unless the
    /// mark is cleared.
    /// </summary>
    public List<AgentAI> nonIntrested;
    /// <summary>
    /// Only meaningful right after CalculatePriority has run for the agent being assigned.
    /// </summary>
    public int priority;

    /// <summary>
    /// In the shown subclasses this only ever changes from false to true, so a finished task stays
    /// finished.
    /// </summary>
    public bool isFinished { get; protected set; }
    public GeneralNameSpace.AITaskType type;

    public TaskAI() {
        intrested = new List<AgentAI>();
        nonIntrested = new List<AgentAI>();
    }

    public void AddIntrested(AgentAI agent) {
        if(!intrested.Contains(agent)) { intrested.Add(agent); }
    }

    public void RemoveIntrested(AgentAI agent) {
        if(intrested.Contains(agent)) {
            intrested.Remove(agent);
            // The agent's task is cleared only if the agent was actually listed, so calling this
            // for an agent that is not listed leaves its task untouched.
            agent.task = null;
        }
    }

    public void AddNonIntrested(AgentAI agent) {
        if(!nonIntrested.Contains(agent)) {
            nonIntrested.Add(agent);
        }
    }

    public void RemoveNonIntrested(AgentAI agent) {
        if(nonIntrested.Contains(agent)) {
            nonIntrested.Remove(agent);
        }
    }

    /// <summary>
    /// The base task never finishes on its own.
    /// </summary>
    public virtual bool CheckStatus() {
        return false;
    }

    public virtual void CalculatePriority(AgentAI agent) {
        priority = 0;
    }

    public int GetAgentNumber(AgentAI agent) {
        // Returns the agent's position in the interested list, or -1 if it is not listed.
        return intrested.IndexOf(agent);
    }

    /// <summary>
    /// The base returns 0 for every task, so base tasks all share one lookup ID.
    /// </summary>
    public virtual int GetObjectID() { return 0; }
}

[System.Serializable]
public class DestroyTask : TaskAI {
    public SpaceObject target;
    int targetPriority;

    public DestroyTask(SpaceObject target) {
        type = GeneralNameSpace.AITaskType.Destroy;
        this.target = target;
    }

    public override bool CheckStatus() {
        // A target at zero health counts as finished even before it is flagged dead.
        if (target == null || target.GetPercentHealth() <= 0f || target.isDead) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        priority = 0;
        // Example: fullHealth 100 and a distance of 12.7 give 0 - 12 + 100 = 88, so tougher
        // targets rank higher.
        priority -= (int)Vector2.Distance(target.transform.position, agent.transform.position);
        priority += (int)target.fullHealth;
    }

    public override int GetObjectID() {
        try {
            return target.gameObject.GetInstanceID();
        }
        catch (System.SystemException) {
            // A null target throws NullReferenceException, a destroyed one the engine's
            // MissingReferenceException; both derive from SystemException.
            Debug.Log("Get ID of null");
            return -1;
        }
    }
}

[System.Serializable]
public class CollectTask : TaskAI {
    public Trolley trolley;

    /// <summary>
    /// The task is finished if the trolley is gone or empty, or if its box is no longer useful:
    /// energy or parts are at maximum, the scrapheap is not built, or a health box while the
    /// controlled object is not an Astronaut or is at full health.
    /// </summary>
    public CollectTask(Trolley trolley) {
        this.trolley = trolley;
        type = GeneralNameSpace.AITaskType.Collect;
    }

    public override bool CheckStatus() {
        if (trolley == null || !trolley.hasBox) { isFinished = true; }
        else if (trolley.box is EnergyBox && SystemStatus.CheckEnergyMax()) { isFinished = true; }
        else if (trolley.box is JunkBox && !SystemStatus.status.isScrapheapBuilded) { isFinished = true; }
        else if (trolley.box is HealthBox && (!(SC.System.controledObject is Astronaut) || SC.System.controledObject.GetPercentHealth() == 1f)) { isFinished = true; }
        else if (trolley.box is PartsBox && SystemStatus.CheckPartsMax()) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        // A base of 7000 ranks collecting above loading (3500) and below tanking and repair
        // (10000), unless distance differences exceed the gap.
        priority = 7000;
        priority -= (int)Vector2.Distance(trolley.transform.position, agent.transform.position);
    }

    public override int GetObjectID() {
        return trolley.gameObject.GetInstanceID();
    }
}

[System.Serializable]
public class LoadTask : TaskAI {
    public Box box;

    public LoadTask(Box box) {
        this.box = box;
        type = GeneralNameSpace.AITaskType.Load;
    }

    /// <summary>
    /// Uses the same box-usefulness rules as CollectTask, applied to a box that is not on a
    /// trolley.
    /// </summary>
    public override bool CheckStatus() {
        if (box == null || box.isDead) { isFinished = true; }
        else if (box is EnergyBox && SystemStatus.CheckEnergyMax()) { isFinished = true; }
        else if (box is JunkBox && !SystemStatus.status.isScrapheapBuilded) { isFinished = true; }
        else if (box is HealthBox && (!(SC.System.controledObject is Astronaut) || SC.System.controledObject.GetPercentHealth() == 1f)) { isFinished = true; }
        else if (box is PartsBox && SystemStatus.CheckPartsMax()) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        priority = 3500;
        priority -= (int)Vector2.Distance(box.transform.position, agent.transform.position);
    }

    public override int GetObjectID() {
        return box.gameObject.GetInstanceID();
    }
}

[System.Serializable]
public class TankTask : TaskAI {
    public Machine machine;

    public TankTask(Machine machine) {
        this.machine = machine;
        type = GeneralNameSpace.AITaskType.Tank;
    }

    public override bool CheckStatus() {
        // Also finishes when stored system energy drops below 10, so robots stop refuelling a
        // machine the system can no longer supply.
        if (machine.isDead || machine.GetPercentEnergy() >= 1f || SystemStatus.status.energy < 10f) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        priority = 10000;
        priority -= (int)Vector2.Distance(machine.transform.position, agent.transform.position);
    }

    public override int GetObjectID() {
        return machine.gameObject.GetInstanceID();
    }
}

[System.Serializable]
public class RepairTask : TaskAI {
    public ControlableMachine machine;

    public RepairTask(ControlableMachine machine) {
        this.machine = machine;
        type = GeneralNameSpace.AITaskType.Repair;
    }

    public override bool CheckStatus() {
        // Finished once the machine is dead or back at full health.
        if (machine.isDead || machine.GetPercentHealth() >= 1f) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        priority = 10000;
        priority -= (int)Vector2.Distance(machine.transform.position, agent.transform.position);
    }

    public override int GetObjectID() {
        return machine.gameObject.GetInstanceID();
    }
}

[System.Serializable]
public class ProtectTask : TaskAI {
    public SpaceObject target;
    int targetPriority;

    public ProtectTask(SpaceObject target) {
        type = GeneralNameSpace.AITaskType.Protect;
        this.target = target;
    }

    public override bool CheckStatus() {
        // Health must fall below zero, or the target must be dead, for this task to finish.
        if (target == null || target.GetPercentHealth() < 0f || target.isDead) { isFinished = true; }
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent) {
        priority = 0;
        priority -= (int)Vector2.Distance(target.transform.position, agent.transform.position);
        // The health is truncated before the multiply: fullHealth 50 at a distance of 30 gives
        // 5000 - 30 = 4970.
        priority += 100*(int)target.fullHealth;
    }

    public override int GetObjectID() {
        return target.gameObject.GetInstanceID();
    }
}

public class PriorityComparer : IComparer<TaskAI> {

    public int Compare(TaskAI x, TaskAI y) {
        // Subtracting x from y sorts the list highest priority first.
        return y.priority - x.priority;
    }
}
