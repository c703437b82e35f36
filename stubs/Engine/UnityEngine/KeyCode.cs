// Stand-in for UnityEngine.KeyCode: the key codes a special place can be bound to.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57
    }
}
