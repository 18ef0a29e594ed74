/*
 * Moves the main camera and converts positions between it and the GUI camera. Each frame, Update
 * adds a decaying vertical shake and an eased zoom offset to the position saved in Awake. SetShake
 * and SetZoom only set the state that Update reads. The first instance to wake becomes the
 * instance that Get returns.
 */
using UnityEngine;


public class CameraManager : MonoBehaviour
{
	private static CameraManager _mgr = null;

	private Camera m_Camera;
	private Transform m_Transform;
	private Vector3 m_DefaultPosition;
	private Vector3 m_DefaultForward;
	private NGUIRootCustom m_RootCustom;

	public Camera m_GuiCamera;

	public bool m_ShakeFlag;
	public float m_ShakeCount;
	public float m_ShakeCountMax = 1.0f;
	public float m_ShakeScale = 1.0f;
	public float m_ShakePower = 0.2f;
	public float m_ShakeCycle1 = 5000.0f;
	public float m_ShakeCycle2 = 13000.0f;
	public float m_ShakeCycle2Scale = 0.1f;

	public float m_ZoomTime;
	public float m_ZoomRate = 1.0f;
	public Vector3 m_ZoomVector;

	void Awake()
	{
		if(_mgr == null)
		{
			_mgr = this;
		}

		this.m_Camera = GetComponent<Camera>() as Camera;
		//16:9以下になったら激しく引く
		float expand = 1.5f / ((float)Screen.width / (float)Screen.height);
		// Widens the view as the aspect narrows: 16:9 gives about 0.84 times the field of view,
		// 3:2 gives 1.0 and 4:3 gives 1.125.
		this.m_Camera.fieldOfView = expand * m_Camera.fieldOfView;

		this.m_Transform = this.transform;
		this.m_DefaultPosition = this.m_Transform.position;
		this.m_DefaultForward = this.m_Transform.forward;

		this.m_RootCustom = m_GuiCamera.transform.parent.GetComponent<NGUIRootCustom>() as NGUIRootCustom;
	}

	public static CameraManager Get()
	{
		return _mgr;
	}

	void Update()
	{
		Vector3 offset = new Vector3();

		if (m_ShakeFlag)
		{
			this.m_ShakeCount -= Time.deltaTime;

			if (m_ShakeCount > 0)
			{
				// The shake fades in step with the share of its time left; its two sine waves use
				// the remaining time as the phase.
				float p = this.m_ShakeCount / this.m_ShakeCountMax;

				offset.y += m_ShakePower * p * Mathf.Sin(this.m_ShakeCycle1 * Mathf.Deg2Rad * this.m_ShakeCount) * this.m_ShakeScale; 
				offset.y += m_ShakePower * p * this.m_ShakeCycle2Scale * Mathf.Sin(this.m_ShakeCycle2 * Mathf.Deg2Rad * this.m_ShakeCount) * this.m_ShakeScale;
			}
			else
			{
				this.m_ShakeFlag = false;
			}
		}

		if (m_ZoomTime > 0)
		{
			m_ZoomTime -= Time.deltaTime;

			// Eases 10% of the gap per frame toward full zoom, then back toward zero once the time
			// runs out, so the speed depends on frame rate.
			this.m_ZoomRate += (1 - this.m_ZoomRate) * 0.1f;
			offset += this.m_ZoomVector * this.m_ZoomRate;
		}
		else
		{
			this.m_ZoomRate += (0 - this.m_ZoomRate) * 0.1f;
			offset += this.m_ZoomVector * this.m_ZoomRate;
		}

		this.m_Transform.position = this.m_DefaultPosition + offset;
	}

	void OnDestroy()
	{
		_mgr = null;
	}

	public void SetShake(float time, float scale)
	{
		this.m_ShakeFlag = true;
		this.m_ShakeCountMax = this.m_ShakeCount = time;
		this.m_ShakeScale = scale;
	}

	public void SetZoom(Vector3 pos, float time)
	{
		this.m_ZoomTime = time;
		this.m_ZoomRate = 0;
		// Offset that puts the camera 30 units back from pos along its starting forward direction.
		this.m_ZoomVector = pos - this.m_DefaultForward * 30 - this.m_DefaultPosition;
	}

	public void ResetZoom()
	{
		this.m_ZoomTime = 0;
	}

	public Camera GetCamera()
	{
		return this.m_Camera;
	}

	public Camera GetGuiCamera()
	{
		return this.m_GuiCamera;
	}

	/*　GUI座標をワールド座標に変換　*/
	public Vector3 GetPositionGuiToWorld(Vector3 pos)
	{
		// Converts through screen space, because the GUI camera and the main camera project
		// differently.
		Vector3 ScreenPos = this.m_GuiCamera.WorldToScreenPoint(pos);
		Vector3 WorldPos = this.m_Camera.ScreenToWorldPoint(ScreenPos);

		return WorldPos;
	}

	/*　スクリーン座標をワールド座標に変換　*/
	public Vector3 GetPositionScreenToWorld(Vector3 pos)
	{
		Vector3 WorldPos = this.m_Camera.ScreenToWorldPoint(pos);

		return WorldPos;
	}

	/*　ワールド座標をGUI座標に変換　*/
	public Vector3 GetPositionWorldToGui(Vector3 pos)
	{
		Vector3 ScreenPos = this.m_Camera.WorldToScreenPoint(pos);
		Vector3 GuiPos = this.m_GuiCamera.ScreenToWorldPoint(ScreenPos);

		return GuiPos;
	}

	/*　GUIの大きさ取得　*/
	public float GetGUIWidth()
	{
		float width = 0;
		// Returns 0 when the GUI root has no NGUIRootCustom.
		if (this.m_RootCustom)
		{
			width = this.m_RootCustom.manualWidth;
		}

		return width;
	}
}
