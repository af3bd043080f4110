/*
 * Contract for listing all properties of a type, including those declared on its base classes.
 */
using System;
using System.Reflection;

namespace Velrato.Utils.Interfaces
{
    public interface IObjectHierarchyFlattenerService
    {
        PropertyInfo[] GetAllProperties(Type type);
    }
}
