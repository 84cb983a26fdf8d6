/*
 * Each frame, eases the camera toward a stored goal position m_Pos while turning it toward the
 * target's center of mass, or toward its position if it has no rigidbody. m_Pos is reset to the
 * current position in Start and OnEnable. Only the movement axes shift it, and only when
 * enableMovement is set. The scroll wheel moves a clamped field-of-view goal that the camera eases
 * into. OnDisable restores the view angle read in Start.
 */
using UnityEngine;

public class CamSmoothLookAt : MonoBehaviour 
{

	public Transform target;
	public float damping = 6.0f;

	private Vector3 m_Pos;
	public float minFov = 10.0f;
	public float maxFov = 60.0f;
	public float fovSensitivity = 20.0f;
	public float fovDamping = 4.0f;
	private float m_fov;
	private float m_savedFov;

	public bool enableMovement = false;
	public float moveSpeed = 2.0f;
	public float moveDamping = 5.0f;

	private Camera m_Camera;

	void  Start ()
 	{
		m_Pos = transform.position;
		m_Camera = GetComponent<Camera>();

 		if(m_Camera)
		{
			m_fov = m_Camera.fieldOfView;
			m_savedFov = m_Camera.fieldOfView;
		}
		
		if(rigidbody)
		{
 			rigidbody.freezeRotation = true;
		}
 	}
	
	void OnEnable()
	{
		m_Pos = transform.position;
		if(m_Camera)
		{
			m_fov = m_Camera.fieldOfView;
		}
	}
 
	void OnDisable()
	{
		if(m_Camera)
		{
			m_Camera.fieldOfView = m_savedFov;
		}
	}
 
	void LateUpdate() 
	{
  		if (target)
		{
			Vector3 worldPos = new Vector3();
   			if (target.rigidbody)
			{ 
    			worldPos = target.rigidbody.worldCenterOfMass;
			}
			else
			{
    			worldPos = target.position;
			}
   
			float moveStep = moveSpeed * Time.deltaTime;

			if(enableMovement)
			{
				m_Pos += Input.GetAxis("Sideways")	* transform.right*(moveStep);
				m_Pos += Input.GetAxis("Upwards")	* transform.up*(moveStep);
				// Forward is flattened onto the ground plane, so this axis never changes height.
				m_Pos += Input.GetAxis("Forwards")	* new Vector3(transform.forward.x, 0.0f, transform.forward.z).normalized*(moveStep);
			}


			// Each frame, this covers about moveDamping times deltaTime of the remaining gap, so
			// the camera trails its goal and settles instead of snapping.
			transform.position = Vector3.Lerp( transform.position, m_Pos, moveDamping * Time.deltaTime);
			Quaternion lookRotation = Quaternion.LookRotation(worldPos - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * damping);
		
			
			if(m_Camera)
			{
				// A positive scroll value lowers the goal, which zooms in.
				m_fov -= Input.GetAxis("Mouse ScrollWheel") * fovSensitivity; 
				m_fov = Mathf.Clamp(m_fov, minFov, maxFov);
				m_Camera.fieldOfView = Mathf.Lerp( m_Camera.fieldOfView, m_fov, fovDamping * Time.deltaTime);
			} 
  		}
 	}
}
