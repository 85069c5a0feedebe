/*
 * Pans, turns and zooms Camera.main in answer to messenger events, listening only while enabled.
 * The zoom level is static and shared by all instances.
 */
using UnityEngine;

/// Moves, turns and zooms the main camera on "camera_drag", "camera_rotate" and "camera_zoom".
public class CameraControlManager : MonoBehaviour
{
	public static bool cameraAnimationActive;
	public static float zoomLevel;
	public float startZoom = 20f;
	public float minZoom = 5f;
	public float maxZoom = 40f;
	public float zoomSpeed = 5f;

	void Awake()
	{
		cameraAnimationActive = false;
		// Start copies this level onto the camera.
		zoomLevel = startZoom;
	}

	void Start() { Camera.main.orthographicSize = zoomLevel; }

	void OnEnable()
	{
		Messenger<Vector2>.AddListener("camera_drag", Drag);
		Messenger<float>.AddListener("camera_rotate", Rotate);
		Messenger<float>.AddListener("camera_zoom", Zoom);
	}

	void OnDisable()
	{
		Messenger<Vector2>.RemoveListener("camera_drag", Drag);
		Messenger<float>.RemoveListener("camera_rotate", Rotate);
		Messenger<float>.RemoveListener("camera_zoom", Zoom);
	}

	/// The ground follows the finger: a screen drag moves the camera the other way.
	void Drag(Vector2 delta)
	{
		Camera cam = Camera.main;
		// World units per screen pixel: orthographic half-height over half the screen height, e.g.
		// size 20 on a 1000-pixel screen gives 0.04.
		float perPixel = cam.orthographicSize / (Screen.height / 2f);
		float yaw = cam.transform.eulerAngles.y * Mathf.Deg2Rad;
		// Ground-plane axes from the yaw alone, so the camera's tilt doesn't change pan direction.
		Vector3 right = new Vector3(Mathf.Cos(yaw), 0, -Mathf.Sin(yaw));
		Vector3 forward = new Vector3(Mathf.Sin(yaw), 0, Mathf.Cos(yaw));
		cam.transform.position = cam.transform.position - (right * delta.x + forward * delta.y) * perPixel;
	}

	void Rotate(float degrees)
	{
		Transform cam = Camera.main.transform;
		// The modulo wraps the sum, e.g. 350 + 20 gives 10.
		cam.eulerAngles = new Vector3(cam.eulerAngles.x, (cam.eulerAngles.y + degrees) % 360f, cam.eulerAngles.z);
	}

	/// A positive amount zooms in.
	void Zoom(float amount)
	{
		// Example: level 20, amount 1, speed 5 gives 15, kept within minZoom to maxZoom.
		zoomLevel = Mathf.Clamp(zoomLevel - amount * zoomSpeed, minZoom, maxZoom);
		Camera.main.orthographicSize = zoomLevel;
	}
}
