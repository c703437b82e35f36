 /*
  * Asset that shows at most one spinner popup at a time, placed under a Canvas found in the loaded
  * scenes.
  */
 using Core;
 using Ricimi;
 using UnityEngine;

 namespace Main
{
    [CreateAssetMenu(fileName = "SpinnerManager", menuName = "Ultraverse/Ui/SpinnerManager")]
    public class SpinnerManager : BaseScriptableObject
    {
        [SerializeField] private Popup spinner;
        private Popup currentSpinner;

        public void Open()
        {
            // Unity's null check treats a destroyed popup as null, so if the spinner was removed
            // elsewhere, Open creates a new one.
            if (this.currentSpinner != null) return;

            // FindAnyObjectByType returns any Canvas with no guaranteed order, so with several
            // canvases the parent is not fixed.
            this.currentSpinner = Instantiate(this.spinner, FindAnyObjectByType<Canvas>().transform);
            this.currentSpinner.Open();
        }

        public void Close()
        {
            if (this.currentSpinner != null)
            {
                this.currentSpinner.Close();
            }

            // Cleared even when no popup existed, so the next Open always creates a new instance.
            this.currentSpinner = null;
        }
    }
}
