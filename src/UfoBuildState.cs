/*
 * Moves a UFO to a point 3 units above a randomly picked field of the elysium, starts one build
 * there, and goes back to searching once the build animation has finished.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UfoBuildState : UfoState
{
    float targetAngle, deltaTargetAngle;
    bool build;
    bool isBuilded;
    Vector3 slotPosition;
    
    public override void InitUfoAI(UfoAI ufoAI) 
    {
        this.ufoAI = ufoAI;
        timeCounter = 0;
        
        Field field = SC.System.elysium.fields.GetRandomField();
        slotPosition = field.transform.position + field.transform.up * 3f;

        // The target is a bearing around the elysium centre. For example, a slot straight above
        // the centre, with direction (0, 3), gives Atan2(3, 0) = 90 degrees.
        Vector2 direction = slotPosition - SC.System.elysiumT.position;
        targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }
    
    public override void FixedBehaviour()
    {
        deltaTargetAngle = ufoAI.ufo.DeltaAngle(targetAngle, true);
        if (deltaTargetAngle > 2f)
        {
            ufoAI.ufo.MoveToAngle(targetAngle);
        }
        else
        {
            ufoAI.ufo.MoveLevel(10f);
            timeCounter += Time.fixedDeltaTime;

            // isBuilded lets this branch run only once. It raises build so that the next Update
            // issues the single Build call, and every later step in range only waits.
            if (!isBuilded)
            {
                ufoAI.ufo.Idle();
                isBuilded = true;
                build = true;
            }
            else if (ufoAI.ufo.ActiveAnimState(1) != "Build" && timeCounter > 5f)
            {
                ufoAI.SetState<UfoSearchState>();
            }
        }
    }

    public override void NormalBehaviour()
    {
        if (build)
        {
            ufoAI.ufo.Build(slotPosition);
            build = false;
        }
    }
}
