/*
 * On Awake, takes the component of type T from this GameObject and passes it to the assigned
 * holder's Change, which fires that holder's events.
 */
using Services.Data;
using UnityEngine;

namespace Services.Register
{
    public class RegisterBase<T> : MonoBehaviour where T : Component
    {
        [SerializeField] 
        private DataHolderBase<T> cameraUpdate;
        

        protected virtual void Awake()
        {
            cameraUpdate?.Change(GetComponent<T>());
        }
    }
}
