/*
 * A property attribute that only stores the field name given to its constructor.
 */
using UnityEngine;

public class FormerlyDirectReferenceAttribute : PropertyAttribute
{
    public string fieldName;

    public FormerlyDirectReferenceAttribute(string fieldName)
    {
        this.fieldName = fieldName;
    }
}
