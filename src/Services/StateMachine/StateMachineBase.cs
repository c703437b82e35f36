/*
 * Base for components that forward Unity's Update, FixedUpdate and LateUpdate to the current
 * state. ChangeState exits the old state, stores the new one and enters it.
 */
using UnityEngine;

namespace Services.StateMachine
{
    public abstract class StateMachineBase : MonoBehaviour
    {
        [field: SerializeField] 
        public bool Debug { get; private set; }
        
        public IState<StateMachineBase> CurrentState { get; private set; }
        
        protected virtual void Update()
        {
            // CurrentState starts null, so ChangeState must run before the first Update.
            CurrentState.Update();
        }

        protected virtual void FixedUpdate()
        {
            CurrentState.FixedUpdate();
        }

        protected virtual void LateUpdate()
        {
            CurrentState.LateUpdate();
        }

        public void ChangeState<T>(StateBase<T> newState) where T : StateMachineBase
        {
            CurrentState?.OnExit();

            CurrentState = newState;

            CurrentState.OnEnter();
        }
    }
}
