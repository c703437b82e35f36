/*
 * Base for the states of a machine derived from StateMachineBase. It keeps the owning machine and,
 * in each lifecycle hook, logs the concrete state's type name and the hook name when the machine's
 * Debug flag is set. Subclasses override the hooks they need and can call the base to keep the
 * logging.
 */
using UnityEngine;

namespace Services.StateMachine
{
    public abstract class StateBase<T> : IState<T> where T : StateMachineBase
    {
        protected T stateMachine;
        public StateBase(T stateMachine)
        {
            this.stateMachine = stateMachine;
        }
        protected void Print(object message)
        {
            // The flag is read on every call, so switching Debug on or off takes effect on the
            // next hook call.
            if (stateMachine.Debug)
            {
                Debug.Log(message);
            }
        }
        public virtual void OnEnter()
        {
            Print(GetType().Name + " Enter");
        }
        public virtual void Update()
        {
            Print(GetType().Name + " Update");
        }
        public virtual void FixedUpdate()
        {
            Print(GetType().Name + " FixedUpdate");
        }
        public virtual void LateUpdate()
        {
            Print(GetType().Name + " LateUpdate");
        }
        public virtual void OnExit()
        {
            Print(GetType().Name + " Exit");
        }
    }
}
