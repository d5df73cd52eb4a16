/*
 * Samples keyboard and mouse every frame into flags, and on each physics step drives the MineLayer
 * according to its activeAnim state. Update only ever sets activated, getout and mina to true, and
 * FixedUpdate consumes and clears them, so a press between physics steps is not lost.
 */
using UnityEngine; 
using GeneralNameSpace; 

public class MineLayerInput : InputPC
{
	#region Variables
	private MineLayer mineLayer;  
	private bool activated, getout, brake, ambientLight, mina;
	private Vector2 move, mousePos; 
	#endregion

	#region Functions
	public void EnableInput(MineLayer mineLayer)
	{ 
		this.mineLayer = mineLayer; 
	} 
	/// <summary>
	/// EnableInput has to be called before the first FixedUpdate, because FixedUpdate reads mineLayer
	/// without a check.
	/// </summary>
	private void Update() 
	{
		// Any key press is what wakes a waiting machine.
		if (Input.anyKeyDown) { activated = true; }
		SC.System.uiController.TurnQuickInfo(Input.GetKey(KeyCode.Tab));

		if (Input.GetKeyDown(KeyCode.E)) { getout = true; }
		if (Input.GetMouseButton(0)) { mina = true; }
		ambientLight = Input.GetMouseButton(1);
		brake = Input.GetKey(KeyCode.LeftAlt);
		move.x = Input.GetAxis("Horizontal");
		mousePos = SC.System.MousePos();
	}
	private void FixedUpdate()
	{
		switch (mineLayer.activeAnim)
		{
			// Waiting and Activating discard queued exit and mine presses, so presses made during
			// start-up do not carry over.
			case AnimState.Waiting:  
				getout = false;  
				mina = false;

				if (activated)
				{
					mineLayer.Activate();
					activated = false;
				}
				break;
			case AnimState.Activating:
				getout = false;
				mina = false;
				activated = false;
				mineLayer.Activating();
				break;
			case AnimState.Idle:
			case AnimState.Moving: 
				activated = false;
				// Exiting works only when Idle, not while Moving, and the request is dropped
				// either way.
				if (getout && mineLayer.activeAnim == AnimState.Idle) { mineLayer.Disable(); mina = false; }
				getout = false;

				if (ambientLight) { mineLayer.Light(mousePos); }
				if (mina) { mineLayer.Mina(); mina = false; }
				mineLayer.Accelerate(move);
				break;
			default: break;
		}
	}
	#endregion
}
