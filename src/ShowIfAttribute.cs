/*
 * An inspector attribute that stores the name of another property and a value to compare it with.
 * Several can be placed on one field or property.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class ShowIfAttribute : PropertyAttribute {
    public string comparisonPropertyName { get; private set; }
    public object comparisonVal { get; private set; }

    public ShowIfAttribute(string comparedPropertyName, object comparisonVal) {
        this.comparisonPropertyName = comparedPropertyName;
        this.comparisonVal = comparisonVal;
    }
}
