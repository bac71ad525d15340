using UnityEngine;

namespace Assets.Events
{
    /// <summary>
    /// Turns its object about the view axis at a steady rate while rotation is active.
    /// </summary>
    public class Rotator : MonoBehaviour
    {
        public float DegreesPerSecond = 90f;

        private bool m_rotationActive = true;

        public void SetRotationActive(bool active)
        {
            m_rotationActive = active;
        }

        void Update()
        {
            if (m_rotationActive)
            {
                transform.localRotation = transform.localRotation * Quaternion.Euler(0f, 0f, DegreesPerSecond * Time.deltaTime);
            }
        }
    }
}
