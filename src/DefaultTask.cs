/*
 * An agent task that never reports itself finished and always gets the same low priority.
 */
using GeneralNameSpace;
using UnityEngine;

[System.Serializable]
public class DefaultTask : TaskAI
{
    public DefaultTask()
    {
        type = AITaskType.Default;
    }

    public override bool CheckStatus()
    {
        isFinished = false;
        return isFinished;
    }

    public override void CalculatePriority(AgentAI agent)
    {
        // The agent is ignored, so this value never changes.
        priority = -100000;
    }
}
