/*
 * Orbits the camera around target: a mouse drag or a one-finger drag adds to cursorVelocity, and a
 * two-finger pinch changes targetDistance. Each frame the velocity turns the transform about world
 * Y and local X. The camera is then placed at distance behind its own rotation from
 * target.position, so it always faces the target. Velocity decays through dampening even while
 * canMove is false, so a spin coasts to rest.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    public Transform target;
    public Vector3[] cameraOrbitPositions;

    public Vector3 cursorVelocity;
    public Vector3 cursorSpeed;

    public float targetDistance;
    public float distance;
    public float minDistance;
    public float maxDistance;
    public float zoomSpeed = 10;

    public float _pinchDist = 0;
    public Vector2 dampening;
    private Vector3 lastMousePos = Vector3.zero;

    public bool canMove;

    public bool displayPlate, displayTire;
    private Quaternion tireRotation, initialRotation;

    private Transform _transform;

    private Quaternion plateRotation;

    // Use this for initialization
    void Start () {		
		// Update reads _transform, so this cached reference must be set first.
		_transform = transform;		
		initialRotation = _transform.rotation;
    }

    // Update is called once per frame
    void Update () {
        if (canMove) {
            if (Input.touchCount == 0) {
                if (Input.GetMouseButton(0)) {
                    Vector3 delta = Input.mousePosition - lastMousePos;
                    // Horizontal drag adds yaw; vertical drag is inverted into pitch. For example,
                    // 10 px right with cursorSpeed.x of 5 adds 10*5*0.2 = 10 to cursorVelocity.x.
                    cursorVelocity.x += ((delta).x * cursorSpeed.x) * 0.2f;
                    cursorVelocity.y -= ((delta).y * cursorSpeed.y) * 0.2f;
                }
            }

            if (Input.touchCount == 1) {
                cursorVelocity.x += (Input.GetTouch(0).deltaPosition.x * cursorSpeed.x) * 0.2f;
                cursorVelocity.y -= (Input.GetTouch(0).deltaPosition.y * cursorSpeed.y) * 0.2f;
            }
            if (Input.touchCount == 2) {
                // A zero marks the first frame of a pinch, so only a baseline is stored and the
                // zoom does not jump.
                if (_pinchDist == 0) {
                    _pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                } else {
                    // Spreading the fingers shrinks targetDistance and zooms in. For example,
                    // going from 200 to 250 px adds (200-250)*0.01*cursorSpeed.z =
                    // -0.5*cursorSpeed.z.
                    targetDistance += ((_pinchDist - Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position))
                        * 0.01f) * cursorSpeed.z;
                    _pinchDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                }
                if (targetDistance < minDistance)
                    targetDistance = minDistance;
                else if (targetDistance > maxDistance)
                    targetDistance = maxDistance;
            } else {
                // Reset whenever there are not exactly two touches, so the next pinch starts with
                // a fresh baseline.
                _pinchDist = 0;
            }
            // 限制轨道视角
            _transform.Rotate(new Vector3(0, cursorVelocity.x * Time.deltaTime, 0), Space.World);
            // Pitch is applied only if the result stays strictly between 0 and 60 degrees.
            // eulerAngles.x is reported in 0 to 360, so tilting below horizontal reads near 360
            // and is refused.
            if (_transform.eulerAngles.x + cursorVelocity.y * Time.deltaTime < 60)      //  视角向上最高点
                if (_transform.eulerAngles.x + cursorVelocity.y * Time.deltaTime > 0)   // 视角向下最低点
                    _transform.Rotate(new Vector3(cursorVelocity.y * Time.deltaTime, 0, 0), Space.Self);


            targetDistance = Mathf.Clamp(targetDistance + cursorVelocity.z, minDistance, maxDistance);
            // Eases toward targetDistance. With zoomSpeed 10 at 60 fps, it covers about a sixth of
            // the gap each frame.
            distance = Mathf.Lerp(distance, targetDistance, Time.deltaTime * zoomSpeed);
        }
        // This runs outside canMove, so a spin still slows to zero once movement is locked.
        cursorVelocity.x = Mathf.Lerp(cursorVelocity.x, 0, Time.deltaTime * dampening.x);
        cursorVelocity.y = Mathf.Lerp(cursorVelocity.y, 0, Time.deltaTime * dampening.y);

        // The absolute dot product of the camera's forward with world right runs from 0 to 1. The
        // cosine curve maps it to an extra offset of 0 when looking along Z and 1 when looking
        // along X.
        float angleValue = -0.5f * (Mathf.Cos(Mathf.PI * Mathf.Abs(Vector3.Dot(camera.transform.forward, Vector3.right))) - 1);
        // The offset points backwards along the camera's own rotation, so the target stays centred
        // in view.
        _transform.position = _transform.rotation * new Vector3(0, 0, -distance - angleValue) + target.position;
        cursorVelocity.z = 0;
        // Stored every frame so that the next frame's mouse delta measures movement since this
        // frame.
        lastMousePos = Input.mousePosition;
    }
    
}
