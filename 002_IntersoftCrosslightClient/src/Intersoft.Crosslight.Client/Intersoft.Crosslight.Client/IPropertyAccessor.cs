/*
 * Gets and sets properties by name, checks for an accessor, and reports a property's Type.
 * GetType(string) overloads object.GetType() rather than replacing it.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IPropertyAccessor
    {
        object GetValue(string propertyName);

        void SetValue(string propertyName, object value);

        bool HasPropertyAccessor(string propertyName);

        Type GetType(string propertyName);
    }
}
