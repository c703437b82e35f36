/*
 * Shows a frame-rate reading in the attached TextMeshPro text, refreshed every updateInterval
 * seconds by a coroutine started in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Services.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class FpsCounter : MonoBehaviour
    {
        [SerializeField]private float updateInterval = .5f;
        private float accumulated = 0;
        private int frames = 0;
        private TextMeshProUGUI textFpsCounter;
        private void Start()
        {
            textFpsCounter = GetComponent<TextMeshProUGUI>();
            StartCoroutine(FPSMeter());
        }

        IEnumerator FPSMeter()
        {
            while (true)
            {
                yield return new WaitForSeconds(updateInterval);
                // Only one frame is sampled per interval, because the counters reset below. At
                // timeScale 1, a deltaTime of 0.02 s shows "50.00 FPS". Multiplying by timeScale
                // undoes the scaling in deltaTime.
                accumulated += Time.timeScale / Time.deltaTime;
                ++frames;

                float fps = accumulated / frames;
                textFpsCounter.text = string.Format("{0:F2} FPS", fps);
                accumulated = 0f;
                frames = 0;
            }
        }
    }
}
