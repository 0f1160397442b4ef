// Stand-in for Cinemachine (2.x): the camera rig, plain — it holds the damping and
// the noise values set on it and moves no camera. A target group keeps its members for real.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        /// <summary>The pipeline stage of type T. The editor's set-up of the pipeline is not held here, so a stage
        /// asked for that the camera's object does not have yet is added to it.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase =>
            GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_XDamping = 1f, m_YDamping = 1f;
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f, m_FrequencyGain = 1f;
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight, radius;
        }

        public Target[] m_Targets = new Target[0];

        public int FindMember(Transform t) => Array.FindIndex(m_Targets, x => x.target == t);

        public void AddMember(Transform t, float weight, float radius)
        {
            if (FindMember(t) >= 0) return;
            m_Targets = m_Targets.Append(new Target { target = t, weight = weight, radius = radius }).ToArray();
        }

        public void RemoveMember(Transform t)
        {
            int index = FindMember(t);
            if (index >= 0) m_Targets = m_Targets.Where((_, i) => i != index).ToArray();
        }
    }
}
