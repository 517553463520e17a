/*
 * Eases the depth-of-field focus distance on the sibling PostProcessingController toward a
 * target's depth along this object's forward axis. A damped spring makes the focus glide and
 * settle instead of jumping. Speed sets the stiffness and is kept at 0.01 or more.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing.Utilities
{
    [RequireComponent(typeof(PostProcessingController))]
    public class FocusPuller : MonoBehaviour
    {
        [SerializeField]
        Transform _target;
        public Transform target
        {
            get { return _target; }
            set { _target = value; }
        }


        [SerializeField]
        float _offset;
        public float offset
        {
            get { return _offset; }
            set { _offset = value; }
        }


        [SerializeField]
        float _speed = 10f;
        public float speed
        {
            get { return _speed; }
            set { _speed = Mathf.Max(0.01f, value); }
        }

        PostProcessingController _controller;
        float _velocity;

        void Start()
        {
            _controller = GetComponent<PostProcessingController>();
        }

        void OnValidate()
        {
            // Make sure speed always has a valid value.
            speed = _speed;
        }

        void Update()
        {
            if (_target == null)
                return;

            var currentDist = _controller.depthOfField.focusDistance;
            var targetDist = Vector3.Dot(_target.position - transform.position, transform.forward);

            var dt = Time.deltaTime;
            // Spring step: with speed 10, dt 0.1, velocity 0, current 5 and target 3, c1 = -20 and
            // c2 = 2. That gives a velocity of -5 and a new distance of 4.5.
            var c1 = _velocity - ((currentDist - targetDist) * speed * speed * dt);
            var c2 = 1f + speed * dt;

            _velocity = c1 / (c2 * c2);
            var newDist = currentDist + _velocity * dt;

            _controller.depthOfField.focusDistance = newDist;
        }
    }
}
