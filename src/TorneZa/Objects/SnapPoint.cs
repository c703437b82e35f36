/*
 * Uses its own trigger callbacks to detect other snap points of the same type, raising enter and
 * exit events with itself and the other point, which BuildableObject turns into snapping pairs.
 * Any collider without a SnapPoint is kept in a list that feeds
 * IsCollidingWithSomethingOtherThanSnapPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorneZa.Objects
{
    public class SnapPoint : MonoBehaviour
    {
        [SerializeField] private SnapPointType snapPointType;

        private readonly List<Collider> collidersOtherThanSnapPoints = new();

        /// <summary>
        /// Although private, this can be read on the other snap point because C# access is checked
        /// per class.
        /// </summary>
        private SnapPointType SnapPointType => snapPointType;

        /// <summary>
        /// A collider that is destroyed or turned off sends no exit, so only live, enabled ones count.
        /// </summary>
        public bool IsCollidingWithSomethingOtherThanSnapPoint => collidersOtherThanSnapPoints.Exists(c => c && c.enabled && c.gameObject.activeInHierarchy);

        public event Action<SnapPoint, SnapPoint> OnSnapPointEnter;

        public event Action<SnapPoint, SnapPoint> OnSnapPointExit;

        private void OnTriggerEnter(Collider other)
        {

            // A snap point of a different type is ignored entirely and is not counted as an
            // obstruction either.
            if (other.TryGetComponent(out SnapPoint snapPoint))
            {
                if (snapPoint.SnapPointType != snapPointType)
                {
                    return;
                }
                
                OnSnapPointEnter?.Invoke(this, snapPoint);
                return;
            }

            // The list allows duplicates, and each exit removes one entry.
            collidersOtherThanSnapPoints.Add(other);
        }

        private void OnTriggerExit(Collider other)
        {

            if (other.TryGetComponent(out SnapPoint snapPoint))
            {
                if (snapPoint.SnapPointType != snapPointType)
                {
                    return;
                }
                
                OnSnapPointExit?.Invoke(this, snapPoint);
                return;
            }
            
            collidersOtherThanSnapPoints.Remove(other);
        }
    }
}
