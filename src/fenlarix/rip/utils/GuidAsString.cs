/*
 * A serializable Guid holder that keeps both the value and its string form, and generates a new
 * Guid on construction.
 */
using System;
using UnityEngine;

namespace fenlarix.rip.utils {
    [Serializable]
    public sealed class GuidAsString {
        [SerializeField]
        private string _guidAsString;

        [SerializeField]
        private Guid _guid;

        public GuidAsString() {
            Generate();
        }

        public Guid GetGuid() {
            Guid parsed;
            // The string wins when it parses. Otherwise the stored Guid value is returned.
            return Guid.TryParse(_guidAsString, out parsed) ? parsed : _guid;
        }

        public string GetString() {
            return _guidAsString;
        }

        public void Generate() {
            _guid = Guid.NewGuid();
            // Default "D" format: 36 characters with hyphens.
            _guidAsString = _guid.ToString();
        }
    }
}
