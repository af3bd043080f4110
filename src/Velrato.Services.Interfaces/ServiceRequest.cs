/*
 * An attribute that marks a property as a service dependency to fill, with an optional flag. Also
 * defines the request that triggers setup of the services.
 */
using System;
using Velrato.Core.Interfaces;

namespace Velrato.Services.Interfaces
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ServiceRequest : Attribute
    {
        /// <summary>
        /// Defaults to false, so a marked property is required; the tests expect
        /// ArgumentNullException when a required service is missing.
        /// </summary>
        private bool m_isOptional;
        public bool IsOptional
        {
            get { return m_isOptional; }
            set { m_isOptional = value; }
        }
    }

    public class SetupServicesRequest : IRequest
    {
    }
}
