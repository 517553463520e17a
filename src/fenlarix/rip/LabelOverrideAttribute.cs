/*
 * An inspector attribute that carries a replacement label string for the field it marks.
 */
using UnityEngine;

namespace fenlarix.rip {
    public sealed class LabelOverrideAttribute : PropertyAttribute {
        public string label;

        public LabelOverrideAttribute(string label) {
            this.label = label;
        }
    }
}
