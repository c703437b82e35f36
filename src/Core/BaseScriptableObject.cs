/*
 * Gives ScriptableObject assets three logging helpers that prefix each message with its level and
 * write to the Unity console only in the editor or a development build. Two inspector flags mute
 * output: one silences every level, the other only information messages.
 */
using UnityEngine;

namespace Core
{
    public abstract class BaseScriptableObject : ScriptableObject
    {
        [SerializeField] private bool ignoreLogs;
        [SerializeField] private bool ignoreInformationLog;
        [SerializeField, TextArea(4, 10)] protected string Usage;
        
        protected void LogError(string message)
        {
            if (ignoreLogs) return;
            
            if (Application.isEditor || Debug.isDebugBuild)
            {
                Debug.LogError($"error => {message}");
            }
        }
        
        protected void LogWarning(string message)
        {
            if (ignoreLogs) return;
            
            if (Application.isEditor || Debug.isDebugBuild)
            {
                Debug.LogWarning($"warning => {message}");
            }
        }
        
        protected void LogInformation(string message)
        {
            // Information is the only level that also checks ignoreInformationLog.
            if (ignoreLogs || ignoreInformationLog) return;
            
            if (Application.isEditor || Debug.isDebugBuild)
            {
                Debug.Log($"information => {message}");
            }
        }
    }
}
