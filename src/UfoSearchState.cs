/*
 * Turns the UFO to a random bearing around the elysium and holds it there for 1.5 seconds. It then
 * switches to building while GetBuildCount is above zero, and to escaping otherwise. Damage is
 * ignored while searching.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UfoSearchState : UfoState 
{
    float randomAngle, deltaTargetAngle;

    public override void InitUfoAI(UfoAI ufoAI) 
    {
        this.ufoAI = ufoAI;
        randomAngle = GetRandomAngle();
        timeCounter = 0;
    }
    
    public override void FixedBehaviour()
    {
        deltaTargetAngle = ufoAI.ufo.DeltaAngle(randomAngle, true);
        if (deltaTargetAngle > 2f)
        {
            ufoAI.ufo.MoveToAngle(randomAngle);
        }
        else
        {
            // Within 2 degrees the UFO holds still and counts fixed time, so the decision comes
            // 1.5 seconds after it arrives.
            ufoAI.ufo.MoveLevel(10f);
            ufoAI.ufo.Idle();
            timeCounter += Time.fixedDeltaTime;
            if (timeCounter > 1.5f)
            {
                randomAngle = GetRandomAngle();
                timeCounter = 0;
                if (ufoAI.ufo.GetBuildCount() > 0)
                {
                    ufoAI.SetState<UfoBuildState>();
                }
                else
                {
                    ufoAI.SetState<UfoEscapeState>();
                }

            }
        }
    }

    public override void NormalBehaviour()
    {
        
    }

    public override void GetDamage(SpaceDamage dmg) { }

    float GetRandomAngle()
    {
        // The float overload of Random.Range returns a bearing anywhere from 0 to 360 degrees.
        return UnityEngine.Random.Range(0, 360f); 
    }
}
