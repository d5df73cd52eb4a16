/*
 * Base for agents holding one task; an agent counts as hired whenever that task is set and is not
 * a DefaultTask.
 */
using UnityEngine;

public abstract class AgentAI : MonoBehaviour {
    public TaskAI task;
    protected AIController aiController;

    public bool isHired {
        get { if(task != null && !(task is DefaultTask)) { return true; } return false; } }
    public abstract void SetTask(TaskAI task);
}
