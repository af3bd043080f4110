/*
 * Gathers the instance properties of a type and all its base classes, public and non-public alike.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Velrato.Utils.Interfaces;

namespace Velrato.Services.Impl
{
    public class ObjectHierarchyFlattenerService : Service, IObjectHierarchyFlattenerService
    {
        public PropertyInfo[] GetAllProperties(Type type)
        {
            List<PropertyInfo> properties = new List<PropertyInfo>();
            // Type.GetProperties does not return private properties declared on base classes, so
            // each level is queried with DeclaredOnly. Properties come out derived type first. The
            // walk ends after object, whose BaseType is null. For Requesting it yields
            // Monitorable, then the private Flattener and ResolvedFlattener from RequestingBase.
            for (Type declaringType = type; declaringType != null; declaringType = declaringType.BaseType)
            {
                properties.AddRange(declaringType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }

            return properties.ToArray();
        }
    }
}
