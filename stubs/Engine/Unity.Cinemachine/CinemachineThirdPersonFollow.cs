// Stand-in for Unity.Cinemachine.CinemachineThirdPersonFollow: moves no camera; keeps its camera distance and vertical arm length.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineThirdPersonFollow : MonoBehaviour
    {
        public float CameraDistance;
        public float VerticalArmLength;
    }
}
