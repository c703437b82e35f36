/*
 * Component that publishes the Camera on its own GameObject into the assigned data holder on
 * Awake.
 */
using UnityEngine;

namespace Services.Register
{
    public class CameraRegister : RegisterBase<Camera>
    {
    }
}
