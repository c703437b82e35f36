/*
 * Shows a progress label, hidden until the first value arrives.
 */
using TMPro;
using UnityEngine;

public class SpinnerProgress : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI percentText;

    private void Start()
    {
        percentText.gameObject.SetActive(false);
    }

    public void UpdatePercent(float percent)
    {
        this.percentText.gameObject.SetActive(true);
        // Takes an already-scaled value and prints it unrounded, so 42.5 shows as "42.5 %".
        this.percentText.text = $"{percent} %";
    }
    
    public void UpdateProgress(float progress)
    {
        this.percentText.gameObject.SetActive(true);
        // Takes a 0–1 fraction, so 0.37 shows as "37%".
        this.percentText.text = $"{Mathf.Round(progress * 100)}%";
    }
}
