/*
 * Runs a UFO as a state machine: Init stores the Ufo, enables the collider on this object and
 * enters the search state. After that, Unity's update and trigger callbacks are passed on to
 * whichever UfoState is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UfoAI : MonoBehaviour 
{
    public Ufo ufo {get; private set;}
    public UfoState activeState {get; private set;}

    public void Init(Ufo ufo)
    {
        this.ufo = ufo;
        GetComponent<Collider2D>().enabled = true;
        SetState<UfoSearchState>();
    }
    
    private void Update() 
    {
        if (activeState != null)
            activeState.NormalBehaviour();
    }
    private void FixedUpdate()
    {
        if (activeState != null)
            activeState.FixedBehaviour();
    }
    
    public void OnTriggerEnter2D(Collider2D collision)
    {
        activeState.OnTriggerEnter(collision);
    }
    public void OnTriggerExit2D(Collider2D collision)
    {
        activeState.OnTriggerExit(collision);
    }
    public void OnTriggerStay2D(Collider2D collision)
    {
        activeState.OnTriggerStay(collision);
    }
    
    public void SetState<T>() where T : UfoState, new()
    {
        if (activeState != null)
            activeState.OnStateExit();
        // Every switch builds a new instance, so a state's timers and targets start again from
        // their initial values.
        activeState = new T();
        activeState.InitUfoAI(this);
    }

    
}
