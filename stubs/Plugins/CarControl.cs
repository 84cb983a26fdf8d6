/*
 * Stand-in for the vehicle asset's car controller: holds the driving inputs that scripts set and
 * the brake lights. There is no physics simulation, so the inputs move nothing.
 */
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public float steerInput, motorInput, brakeInput, handbrakeInput;
	public int gearInput = 1;
	public Light LightBL, LightBR;
}
