/*
 * Serializable entry describing one catalog model, stored in TorneZaModelPack arrays and edited in
 * the Inspector: its id, display name, prefab, BuildableObject and lock flag.
 */
using System;
using TorneZa.Objects;
using UnityEngine;

namespace TorneZa.Data
{
    [Serializable]
    public class TorneZaModel
    {
        // We need all these data except for the model (prefab), and the model package id.
        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private GameObject model;
        [SerializeField] private BuildableObject buildableModel;
        [SerializeField] private bool isLocked = false;

        public string Id => id;
        
        public string Name => name;
        
        public GameObject Model => model;
        
        public BuildableObject BuildableModel => buildableModel;
        
        public bool IsLocked => isLocked;

        public TorneZaModel(string id, string name, GameObject model, BuildableObject buildableModel, bool isLocked)
        {
            this.id = id;
            this.name = name;
            this.model = model;
            this.buildableModel = buildableModel;
            this.isLocked = isLocked;
        }

        #region Private Methods
        
        /// <summary>
        /// Derives the entry from buildableModel: id and name both become its object name, and
        /// model becomes its GameObject. Example: a BuildableObject named Chair gives id Chair and
        /// name Chair. buildableModel must be set first.
        /// </summary>
        private void FillData()
        {
            id = name = buildableModel.name;
            model = buildableModel.gameObject;
        }
        #endregion
    }
}
