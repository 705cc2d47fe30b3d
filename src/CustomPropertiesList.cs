/*
 * Stores named string values set in the Inspector on a GameObject. Properties returns the stored
 * list itself, so changes made through it change the component's data.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class Property
{
    [SerializeField]
    private string propertyName;

    [SerializeField]
    private string value;

    public string PropertyName
    {
        get
        {
            return propertyName;
        }
    }

    public string Value
    {
        get
        {
            return value;
        }
    }


}
public class CustomPropertiesList : MonoBehaviour
{
    [SerializeField]
    private List<Property> properties = new List<Property>();

    public List<Property> Properties
    {
        get
        {
            return properties;
        }
    }
}
