// Stand-in for Cinemachine, not the package: only what the scripts call. The live camera is the one with the highest Priority.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public Transform Follow;
    }
}
