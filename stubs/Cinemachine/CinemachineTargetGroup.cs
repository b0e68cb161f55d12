// Stand-in for Cinemachine's CinemachineTargetGroup (not the package's code): a component that
// holds the weighted, sized transforms a camera frames.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        public void AddMember(Transform t, float weight, float radius)
        {
            Target[] targets = new Target[m_Targets.Length + 1];
            Array.Copy(m_Targets, targets, m_Targets.Length);
            targets[m_Targets.Length] = new Target { target = t, weight = weight, radius = radius };
            m_Targets = targets;
        }

        // Removes the first member that holds this transform, if any.
        public void RemoveMember(Transform t)
        {
            int index = Array.FindIndex(m_Targets, m => m.target == t);
            if (index < 0)
            {
                return;
            }
            Target[] targets = new Target[m_Targets.Length - 1];
            Array.Copy(m_Targets, 0, targets, 0, index);
            Array.Copy(m_Targets, index + 1, targets, index, m_Targets.Length - index - 1);
            m_Targets = targets;
        }
    }
}
