/*
 * Spins the garage's current vehicle about the vertical axis whenever Rotate is called. While the
 * mouse is dragged, it turns by the mouse movement. After release, it keeps turning in the last
 * drag direction while the speed steps toward 0.5.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
	float f_lastX = 0f;
	float f_difX = 0.5f;
	int i_direction = 1;
	float f_steps = 0f;
	public GarageController GarageController;

	void Update()
	{
		Rotate();
	}
	public void Rotate()
	{
		if(Input.GetMouseButtonDown(0))
		{
			f_difX = 0f;
		}
		else if(Input.GetMouseButton(0))
		{
			f_difX = Mathf.Abs(f_lastX - Input.GetAxis ("Mouse X"));
			if( f_lastX < Input.GetAxis ("Mouse X"))
			{
				i_direction = -1;
				GarageController.CurrentVehicle ().Rotate(Vector3.up, -f_difX);
			}
			if(f_lastX > Input.GetAxis ("Mouse X"))
			{
				i_direction = 1;
				GarageController.CurrentVehicle ().Rotate(Vector3.up, f_difX);
			}
			// Stored negated, so the next frame compares the current axis against minus this
			// frame's value.
			f_lastX = -Input.GetAxis ("Mouse X");
		}
		else
		{
			// With no drag, the speed moves by 0.05 per call toward 0.5, and i_direction keeps the
			// last drag's sign.
			if(f_difX > 0.5f)
			{
				f_difX -= 0.05f;
			}
			if(f_difX < 0.5f)
			{
				f_difX += 0.05f;
			}
			GarageController.CurrentVehicle ().Rotate(Vector3.up, f_difX* i_direction);
		}
	}
}
