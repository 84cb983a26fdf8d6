/*
 * Turns UI buttons, a steering wheel and the W/S keys into CarControl inputs. Button handlers only
 * set pressed flags. Each frame, Update copies steering from the active wheel and sets motor and
 * brake input to 1 or 0 from those flags. car_control must be assigned before Start runs, which
 * GameSelectScene does in its Awake.
 */
using UnityEngine;

public class EdyMobileController : MonoBehaviour {

    public SteeringWheel steering_wheel;
    public SteeringWheel steering_wheel_inside;

    public CarControl car_control;

    public GameObject gearD, gearR;
    bool gas_pressed, brake_pressed;

    public bool outsideSteer = true;
	// Use this for initialization
	void Start () {

        car_control.motorInput = 0;
        car_control.brakeInput= 0;
	
	}
	
	// Update is called once per frame
	void Update () {

        // outsideSteer picks which wheel drives steering, and the other wheel is ignored.
        if (outsideSteer)
        {
            car_control.steerInput = steering_wheel.GetClampedValue();
        }
        else
        {
            car_control.steerInput = steering_wheel_inside.GetClampedValue();
        }

        // Inputs snap to full 1 or 0 with no ramp. The range checks only avoid rewriting a value
        // that is already set.
        if (gas_pressed && car_control.motorInput < 1)
        {
            car_control.motorInput = 1;
        }
        else if (!gas_pressed && car_control.motorInput > 0)
        {
            car_control.motorInput = 0;
        }

        if (brake_pressed && car_control.brakeInput <1)
        {
            car_control.brakeInput = 1;
        }
        else if (!brake_pressed && car_control.brakeInput > 0)
        {
            car_control.brakeInput = 0;
        }


		// Keys set the same flags as the UI buttons but are read after the flags are applied, so a
		// key press takes effect on the next frame.
		if(Input.GetKeyDown(KeyCode.W))
		{
			GasPressed();
		}
		else if(Input.GetKeyUp(KeyCode.W))
		{
			GasReleased();
		}

		if(Input.GetKeyDown(KeyCode.S))
		{
			BrakePressed();
		}else if(Input.GetKeyUp(KeyCode.S))
		{
			BrakeReleased();
		}

    }



    public void GasPressed()
    {
        gas_pressed = true;
    }
    public void GasReleased()
    {
        gas_pressed = false;
    }
    
    public void BrakePressed()
    {
        brake_pressed = true;
		// Brake lights switch only on cars that have LightBL assigned, and both lights toggle
		// together.
		if(car_control.LightBL != null ) 
		{
		  car_control.LightBL.enabled = true;
		  car_control.LightBR.enabled = true;
		}
		
    }
    public void BrakeReleased()
    {
        brake_pressed = false;
		if(car_control.LightBL != null ) 
		{
          car_control.LightBL.enabled = false;
		  car_control.LightBR.enabled = false;
		}
    }

    /// <summary>
    /// Sets gearInput to -1 and shows the R button in place of D, so the visible button always
    /// switches to the other gear.
    /// </summary>
    public void GearDClick()
    {
        gearD.SetActive(false);
        gearR.SetActive(true);
        car_control.gearInput = -1;
    }

    public void GearRClick()
    {
        gearD.SetActive(true);
        gearR.SetActive(false);
        car_control.gearInput = 1;
    }



}
