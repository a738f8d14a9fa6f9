/*
 * Each frame, eases the depth-of-field focus distance on the attached PostProcessingController
 * toward the target's depth along this transform's forward axis plus an offset. It uses a velocity
 * field and a damped spring step. Start caches the controller. Update does nothing while there is
 * no target.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing.Utilities
{
    [RequireComponent(typeof(PostProcessingController))]
    public class FocusPuller : MonoBehaviour
    {
        [SerializeField]
        private Transform _target;

        [SerializeField]
        private float _speed = 10.0f;

        [SerializeField]
        private float _offset;

        private PostProcessingController _controller;

        /// <summary>
        /// Carries the spring's velocity from one frame to the next.
        /// </summary>
        private float _velocity;


        public Transform target
        {
            get
            {
                return this._target;
            }
            set
            {
                this._target = value;
            }
        }

        public float offset
        {
            get
            {
                return this._offset;
            }
            set
            {
                this._offset = value;
            }
        }

        public float speed
        {
            get
            {
                return this._speed;
            }
            set
            {
                // The speed is floored at 0.01. OnValidate passes inspector edits through this
                // setter so they respect the floor.
                this._speed = Mathf.Max(0.01f, value);
            }
        }


        void Start()
        {
            this._controller = GetComponent<PostProcessingController>();
        }

        void OnValidate()
        {
            this.speed = _speed;
        }

        void Update()
        {
            if (this._target == null)
            {
                return;
            }

            float focusDistance = this._controller.depthOfField.focusDistance; // Our stable, current depth

            // Calculate the distance from A to B along its forward direction, plus the offset
            float depthDifference = Vector3.Dot(this._target.position - transform.position, transform.forward) + this._offset;

            float dt = Time.deltaTime;
            // A spring step with stiffness speed², divided by (1+speed·dt)², which damps it.
            // Example: speed 10, dt 0.02, focus 5, target depth 3, velocity 0. Then vt = -4, t² =
            // 1.44 and the velocity becomes -2.78.
            float vt = this._velocity - (focusDistance - depthDifference) * this.speed * this.speed * dt;
            float t = 1.0f + this.speed * dt;
            this._velocity = vt / (t * t);

            // Continuing the example, the focus moves to 5 − 0.056 ≈ 4.944.
            float calculatedFocusDistance = focusDistance + (this._velocity * dt);

            this._controller.depthOfField.focusDistance = calculatedFocusDistance;
        }
    }
}
