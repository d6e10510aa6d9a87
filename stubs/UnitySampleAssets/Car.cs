// Stand-in for Unity's sample assets: the car controller (UnitySampleAssets.Vehicles.Car.CarController
// and CarAudio) and the namespace UnitySampleAssets.CrossPlatformInput. CarController.Move drives the
// car's Rigidbody directly: it speeds up, brakes, reverses and turns; the handbrake stops it. The speed
// is read from the Rigidbody, so whatever sets its velocity (reset, respawn, pause) sets the car's speed.
using UnityEngine;

namespace UnitySampleAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public float maxSpeed = 30f;
        public float maxReverseSpeed = 10f;
        public float acceleration = 15f;
        public float brake = 30f;
        public float turnSpeed = 120f;
        public bool handbreak;

        /// <summary>Signed speed along the car's forward axis.</summary>
        public float CurrentSpeed
        {
            get { Rigidbody body = GetComponent<Rigidbody>(); return body == null ? 0f : Vector3.Dot(body.velocity, transform.forward); }
        }

        public void Move(float steer, float accel)
        {
            float dt = Time.fixedDeltaTime;
            steer = Mathf.Clamp(steer, -1f, 1f);
            accel = Mathf.Clamp(accel, -1f, 1f);
            float speed = CurrentSpeed;
            if (handbreak && accel == 0f)
                speed = 0f;
            else if (accel != 0f && (speed == 0f || Mathf.Sign(accel) == Mathf.Sign(speed)))
                speed = Mathf.Clamp(speed + accel * acceleration * dt, -maxReverseSpeed, maxSpeed);
            else if (accel != 0f)
                speed = Mathf.MoveTowards(speed, 0f, brake * dt);
            else
                speed = Mathf.MoveTowards(speed, 0f, acceleration * 0.5f * dt);
            float grip = Mathf.Clamp01(Mathf.Abs(speed) / 5f) * Mathf.Sign(speed);
            transform.rotation = Quaternion.Euler(0, steer * turnSpeed * grip * dt, 0) * transform.rotation;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null && !body.isKinematic) body.velocity = transform.forward * speed;
        }
    }

    public class CarAudio : MonoBehaviour
    {
        public bool force_mute;
    }
}

namespace UnitySampleAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager { }
}
