/*
 * Quits the running application when its Exit method is invoked.
 */
using UnityEngine;

namespace Main
{
    public class CloseApp : MonoBehaviour
    {
        public void Exit()
        {
            Application.Quit();
        }
    }
}
