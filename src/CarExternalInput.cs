/*
 * Turns held on-screen buttons or W/A/S/D keys into steering, throttle, brake and gear values on a
 * CarControl on the same object, every frame. The press and release methods only set flags and
 * switch the light objects. Update feeds the keys through those same methods, eases a steering
 * value toward the held side, then picks gear and pedal outputs from the car's signed forward
 * speed. Awake and Start must both run before Update, since each fetches a CarControl reference
 * that Update uses.
 */
using UnityEngine;

[System.Serializable]
public class CarExternalInput : MonoBehaviour
{
    protected CarControl m_CarControl;

    GameObject right_far;
    GameObject left_far;

    public void Awake()
    {
        m_CarControl = GetComponent(typeof(CarControl)) as CarControl;
    }

    CarControl Car;
    float horizontal;
    bool leftPressed;
    bool rightPressed;
    bool gasPressed;
    bool brakePressed;
    /// <summary>
    /// Forward speed at or below which the brake pedal becomes reverse throttle; the 0-or-1 pedal
    /// values are also compared against it.
    /// </summary>
    float GEARSPEEDMIN = 0.2f;

    public void Start()
    {
        Car = GetComponent(typeof(CarControl)) as CarControl;
    }

    public void gasOnPress()
    {
        gasPressed = true;
    }

    public void gasOnRelease()
    {
        gasPressed = false;
    }

    public void brakeOnPress()
    {
        brakePressed = true;

        // Each light object is switched only if it exists; the brake flag is set either way.
        if (right_far != null)
            right_far.SetActive(true);
        if (left_far != null)
            left_far.SetActive(true);
    }

    public void brakeOnRelease()
    {
        brakePressed = false;

        if (right_far != null)
            right_far.SetActive(false);
        if (left_far != null)
            left_far.SetActive(false);
    }

    public void rightOnPress()
    {
        rightPressed = true;
    }

    public void rightOnRelease()
    {
        rightPressed = false;
    }

    public void leftOnPress()
    {
        leftPressed = true;
    }

    public void leftOnRelease()
    {
        leftPressed = false;
    }

    //버튼 대신 키보드로 조작
    void ProcessKey()
    {
        // GetKeyDown and GetKeyUp each fire on a single frame, so a flag stays set between them,
        // just as with button press and release events.
        if (Input.GetKeyDown(KeyCode.W))
        {
            gasOnPress();
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            gasOnRelease();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            brakeOnPress();
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            brakeOnRelease();
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            leftOnPress();
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            leftOnRelease();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            rightOnPress();
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            rightOnRelease();
        }
    }

    public void Update()
    {
        ProcessKey();

        float m_LocalMotorInput = 0;
        float m_LocalBrakeInput = 0;
        // Signed speed along the car's nose: negative when rolling backward, so reversing never
        // counts as above the gear threshold.
        float forwardSpeed = Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);

        float gasPedal = gasPressed ? 1 : 0;
        float brakePedal = brakePressed ? 1 : 0;

        //좌우를 모두 누르고 있거나 좌우 모두 안 누르고 있을 때 핸들이 원점으로 돌아옴.//
        if ((leftPressed && rightPressed) || (!leftPressed && !rightPressed))
        {
            if (horizontal > 0)
            {
                // Recentres at 6 units per second and is clamped at zero so a long frame cannot
                // swing past centre; from full lock 1 it takes about 1/6 s.
                horizontal = Mathf.Max(0f, horizontal - Time.deltaTime * 6);
            }
            else if (horizontal < 0)
            {
                horizontal = Mathf.Min(0f, horizontal + Time.deltaTime * 6);
            }
        }
        else
        {
            //왼쪽 각도 제한
            //왼쪽 핸들 다 누르면, 왼쪽을 계속 누르고 있어도 핸들은 더 이상 왼쪽으로 휘지 않음.//
            if (leftPressed && horizontal > -1)
            {
                horizontal -= Time.deltaTime * 6;
            }

            //오른쪽 각도 제한 //
            //오른쪽 핸들 다 누르면, 오른쪽을 계속 누르고 있어도 핸들은 더 이상 오른쪽으로 휘지 않음.//
            if (rightPressed && horizontal < 1)
            {
                horizontal += Time.deltaTime * 6;
            }
        }

        // Moving forward, both pedals pass straight through in forward gear; at speed 5 with S
        // held this gives motor 0, brake 1, slowing the car.
        if (forwardSpeed > GEARSPEEDMIN)
        {
            Car.gearInput = 1;
            m_LocalMotorInput = gasPedal;
            m_LocalBrakeInput = brakePedal;
        }
        else if (forwardSpeed <= GEARSPEEDMIN && brakePedal > GEARSPEEDMIN)
        {
            // When stopped or rolling back with S held, the brake value drives the motor in
            // reverse, and brake output is zeroed so it does not fight the motor.
            Car.gearInput = -1;
            m_LocalMotorInput = brakePedal;
            m_LocalBrakeInput = 0;
        }
        else if (gasPedal > GEARSPEEDMIN && brakePedal <= 0) //후진 중지 후 바로 전진 할 때 기어 바꾸도록.
        {
            // Reached only when S is not held, so W moves off forward at once after reversing.
            Car.gearInput = 1;
            m_LocalMotorInput = gasPedal;
            m_LocalBrakeInput = 0;
        }
        else if (gasPedal > GEARSPEEDMIN) //후진 시 엑셀을 밟아버렸을 때.
        {
            Car.gearInput = 1;
        }
        else if (brakePedal > GEARSPEEDMIN) //전진 시 브레이크를 밟아버렸을 때.
        {
            Car.gearInput = -1;
        }
        else //아무런 조작도 안 하는 상태에서는 항상 전진기어.
        {
            Car.gearInput = 1;
        }

        m_CarControl.steerInput = horizontal;

        m_CarControl.motorInput = m_LocalMotorInput;
        m_CarControl.brakeInput = m_LocalBrakeInput;

        // The handbrake is never used by this input and is forced to 0 every frame.
        m_CarControl.handbrakeInput = 0;
    }

    public void Main()
    {
    }
}
