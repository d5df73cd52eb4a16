/*
 * Keeps a shared list of AI tasks and hands them out to agents. Tasks are registered per target
 * object and type, with no duplicates. Finished tasks are purged before lookups and assignment.
 * Each task records which agents work on it (intrested) and which have dropped it (nonIntrested).
 * The robot and alien subclasses pick a task by sorting the list by per-agent priority and
 * applying headcount limits. Breaking a task marks the agent so it is not given that task again,
 * and it then gets a fresh assignment.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AIController {
    // tasks
    public List<TaskAI> tasks;

    /// <summary>
    /// Static fields feed the FindLast predicate in GetTask, so they are shared by every controller
    /// instance.
    /// </summary>
    protected static int IDToFind;
    protected static GeneralNameSpace.AITaskType typeToFind;

    public AIController() {
        tasks = new List<TaskAI>();
    }

    /// <summary>
    /// The base version gives every agent a DefaultTask, replacing any task that is not already a
    /// DefaultTask.
    /// </summary>
    public virtual void AssignTask(AgentAI agent) {
        if(agent.task == null || !(agent.task is DefaultTask)) {
            agent.SetTask(new DefaultTask());
        }
    }

    public virtual void AssignTask(AgentAI agent, TaskAI task) {
        if(agent != null) {
            if(task != null) {
                if(agent.task != null) {
                    // The old task is broken with newTask false, so the agent is not reassigned in
                    // the middle of taking the new task.
                    BreakTask(agent, agent.task, false);
                }
                task.AddIntrested(agent);
                // Clears any earlier break mark, so an explicit assignment overrides the agent's
                // refusal of this task.
                task.RemoveNonIntrested(agent);
                agent.SetTask(task);
            }
            else {
                // A null task falls back to the controller's normal automatic choice.
                AssignTask(agent);
            }
        }
    }

    /// <summary>
    /// Purges finished tasks first, then returns the most recently added task whose target instance
    /// ID and type both match, or null.
    /// </summary>
    public TaskAI GetTask(SpaceObject obj, GeneralNameSpace.AITaskType type) {
        for(int i = tasks.Count - 1; i >= 0; i--) { if(tasks[i].CheckStatus()) { tasks.RemoveAt(i); } }
        IDToFind = obj.gameObject.GetInstanceID();
        typeToFind = type;
        return tasks.FindLast(delegate (TaskAI task) {
            return (task.GetObjectID() == IDToFind && task.type == typeToFind);
        });
    }

    /// <summary>
    /// Every agent still on the task is broken off and reassigned, iterating backwards because
    /// BreakTask removes entries from intrested.
    /// </summary>
    public void RemoveTask(TaskAI task) {
        tasks.Remove(task);
        // break task
        for(int i = task.intrested.Count - 1; i >= 0; i--) {
            BreakTask(task.intrested[i], task);
        }
        task.intrested.Clear();
        task.nonIntrested.Clear();
    }

    /// <summary>
    /// Marks the agent as not interested, so the controllers' AssignTask skips this task for it,
    /// and by default finds it another task.
    /// </summary>
    public void BreakTask(AgentAI agent, TaskAI task, bool newTask = true) {
        if(agent != null && task != null) {
            task.RemoveIntrested(agent);
            task.AddNonIntrested(agent);
            if(newTask) {
                AssignTask(agent);
            }
        }
    }

    /// <summary>
    /// Unlike BreakTask, the agent is neither marked non-interested nor reassigned, so it can be
    /// given this task again later.
    /// </summary>
    public void PauseTask(AgentAI agent, TaskAI task) {
        if(agent != null && task != null) {
            task.RemoveIntrested(agent);
        }
    }

    /// <summary>
    /// Returns true when a new task was created. The object is cast to the class the task type
    /// needs, such as Trolley for Collect, so a mismatched object throws InvalidCastException.
    /// </summary>
    public bool RegisterNewTask(SpaceObject obj, GeneralNameSpace.AITaskType taskType) {
        // remove finished tasks
        for(int i = tasks.Count - 1; i >= 0; i--) { if(tasks[i].CheckStatus()) { tasks.RemoveAt(i); } }
        if (GetTask(obj, taskType) == null) {
            switch (taskType) {
                case GeneralNameSpace.AITaskType.Destroy:
                    tasks.Add(new DestroyTask(obj));
                    break;
                case GeneralNameSpace.AITaskType.Collect:
                    tasks.Add(new CollectTask((Trolley)obj));
                    break;
                case GeneralNameSpace.AITaskType.Load:
                    tasks.Add(new LoadTask((Box)obj));
                    break;
                case GeneralNameSpace.AITaskType.Tank:
                    tasks.Add(new TankTask((Machine)obj));
                    break;
                case GeneralNameSpace.AITaskType.Repair:
                    tasks.Add(new RepairTask((ControlableMachine)obj));
                    break;
                case GeneralNameSpace.AITaskType.Protect:
                    tasks.Add(new ProtectTask(obj));
                    break;
            }
            // A type without a case adds nothing but still returns true.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as the other overload, but if the task already exists and this agent had broken it, the
    /// mark is cleared so the agent can be given it again, and true is returned.
    /// </summary>
    public bool RegisterNewTask(AgentAI agent, SpaceObject obj, GeneralNameSpace.AITaskType taskType) {
        for(int i = tasks.Count - 1; i >= 0; i--) { if(tasks[i].CheckStatus()) { tasks.RemoveAt(i); } }
        TaskAI task = GetTask(obj, taskType);
        if (task == null) {
            switch (taskType) {
                case GeneralNameSpace.AITaskType.Destroy:
                    tasks.Add(new DestroyTask(obj));
                    break;
                case GeneralNameSpace.AITaskType.Collect:
                    tasks.Add(new CollectTask((Trolley)obj));
                    break;
                case GeneralNameSpace.AITaskType.Load:
                    tasks.Add(new LoadTask((Box)obj));
                    break;
                case GeneralNameSpace.AITaskType.Tank:
                    tasks.Add(new TankTask((Machine)obj));
                    break;
                case GeneralNameSpace.AITaskType.Repair:
                    tasks.Add(new RepairTask((ControlableMachine)obj));
                    break;
                case GeneralNameSpace.AITaskType.Protect:
                    tasks.Add(new ProtectTask(obj));
                    break;
            }
            return true;
        }
        else {
            if (agent != null && task.nonIntrested.Contains(agent)) {
                task.RemoveNonIntrested(agent);
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class RobotAIController : AIController {
    public RobotAIController() { }

    /// <summary>
    /// Priorities depend on the agent's distance, so they are recomputed for this agent before the
    /// list is sorted highest first.
    /// </summary>
    public override void AssignTask(AgentAI agent) {
        // remove finished tasks
        for(int i = tasks.Count - 1; i >= 0; i--) { if (tasks[i].CheckStatus()) { tasks.RemoveAt(i); } }
        // calculate priorities
        for (int i = 0; i < tasks.Count; i++) {
            tasks[i].CalculatePriority(agent);
        }
        // sort them by priority
        tasks.Sort(new PriorityComparer());
        for (int i = 0; i < tasks.Count; i++) {
            // Destroy tasks take up to 5 robots; every other task is taken only when it has no
            // agents. A task the robot broke off is not given back to it.
            if(tasks[i] is DestroyTask && tasks[i].intrested.Count < 5 && !tasks[i].nonIntrested.Contains(agent)) {
                tasks[i].AddIntrested(agent);
                agent.SetTask(tasks[i]);
                return;
            }
            if (tasks[i].intrested.Count == 0 && !tasks[i].nonIntrested.Contains(agent)) {
                tasks[i].AddIntrested(agent);
                agent.SetTask(tasks[i]);
                return;
            }
        }
        // if nothing, then do nothing
        if (agent.task == null || !(agent.task is DefaultTask)) {
            agent.SetTask(new DefaultTask());
        }
    }
}

[System.Serializable]
public class AlienAIController : AIController {
    public AlienAIController() { }

    /// <summary>
    /// Same scheme as the robots, but aliens only take protect and destroy tasks.
    /// </summary>
    public override void AssignTask(AgentAI agent) {
        // remove finished tasks
        for(int i = tasks.Count - 1; i >= 0; i--) { if(tasks[i].CheckStatus()) { tasks.RemoveAt(i); } }
        // calculate priorities
        for(int i = 0; i < tasks.Count; i++) {
            tasks[i].CalculatePriority(agent);
        }
        // sort them by priority
        tasks.Sort(new PriorityComparer());
        for(int i = 0; i < tasks.Count; i++) {
            if(!tasks[i].nonIntrested.Contains(agent)) {
                // Only AlienAI agents take ProtectTasks, and at most two per task. Any agent can
                // join a DestroyTask with fewer than ten members.
                if(agent is AlienAI && tasks[i] is ProtectTask && tasks[i].intrested.Count < 2) {
                    tasks[i].AddIntrested(agent);
                    agent.SetTask(tasks[i]);
                    return;
                }
                if(tasks[i] is DestroyTask && tasks[i].intrested.Count < 10) {
                    tasks[i].AddIntrested(agent);
                    agent.SetTask(tasks[i]);
                    return;
                }
            }
        }
        // if nothing, then do nothing
        if(agent.task == null || !(agent.task is DefaultTask)) {
            agent.SetTask(new DefaultTask());
        }
    }
}
