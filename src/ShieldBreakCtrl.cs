using UnityEngine;

// A broken shield: leaves its holder, flies off sideways and up, spins, falls under gravity and is removed.
public class ShieldBreakCtrl : MonoBehaviour
{
	const float GRAVITY = 20f;
	const float LIFE = 1.5f;

	Vector3 _velocity;
	float _timer;

	public void InitializeBreak(float speedX, float speedZ) {
		transform.parent = null;
		_velocity = new Vector3(speedX, 6f, speedZ);
		_timer = 0f;
	}

	void Update() {
		float dt = Time.deltaTime;
		_velocity.y -= GRAVITY * dt;
		transform.position += _velocity * dt;
		transform.Rotate(new Vector3(0f, 0f, 720f * dt));
		_timer += dt;
		if (_timer >= LIFE) {
			Destroy(gameObject);
		}
	}
}
