// Stand-in for Cinemachine (Cinemachine): CinemachineVirtualCamera with its Priority (the live camera is the one with the highest). Plain, nothing is filmed.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
    }
}
