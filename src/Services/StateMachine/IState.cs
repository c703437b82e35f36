namespace Services.StateMachine
{
    /// <summary>
    /// Covariant, so StateMachineBase can hold a state of any machine type.
    /// </summary>
    public interface IState<out T>
    {
        void OnEnter();
        void Update();
        void FixedUpdate();
        void LateUpdate();
        void OnExit();
    }
}
