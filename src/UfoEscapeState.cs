/*
 * Pushes the UFO with MoveLevel(1000) while isUfoVisible is true, and calls Remove on it as soon
 * as the UFO is no longer visible.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UfoEscapeState : UfoState
{
    public override void InitUfoAI(UfoAI ufoAI) 
    {
        this.ufoAI = ufoAI;
        timeCounter = 0;
    }
    
    public override void FixedBehaviour()
    {
        if (ufoAI.ufo.isUfoVisible)
        {
            ufoAI.ufo.MoveLevel(1000f);
        }
        else
        {
            ufoAI.ufo.Remove();
        }
    }

    public override void NormalBehaviour()
    {
        
    }
}
