/*
 * Plain data holders for statistics. A named snapshot owns a list of key and value entries, and an
 * extended entry pairs one entry with the snapshot it came from.
 */
using System.Collections.Generic;

namespace Velrato.Diagnostics.Interfaces
{
    public class ServiceStatistics
    {
        private string m_serviceName;
        public string ServiceName
        {
            get { return m_serviceName; }
            set { m_serviceName = value; }
        }

        /// <summary>
        /// Created with the object and readonly, so the list is never null. Callers add entries to
        /// it directly instead of replacing it.
        /// </summary>
        private readonly List<ServiceStatisticEntry> m_serviceStatisticEntries = new List<ServiceStatisticEntry>();
        public List<ServiceStatisticEntry> ServiceStatisticEntries
        {
            get { return m_serviceStatisticEntries; }
        }
    }

    public class ServiceStatisticEntry
    {
        private string m_key;
        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// Typed as object, so numbers such as counts are boxed. The tests compare them against
        /// object arrays, which works through Equals on the boxed values.
        /// </summary>
        private object m_value;
        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }

    public class ExtendedServiceStatisticEntry
    {
        private ServiceStatisticEntry m_serviceStatisticEntry;
        public ServiceStatisticEntry ServiceStatisticEntry
        {
            get { return m_serviceStatisticEntry; }
            set { m_serviceStatisticEntry = value; }
        }

        /// <summary>
        /// Link back to the owning snapshot, so a consumer holding only the entry can still reach
        /// its service name.
        /// </summary>
        private ServiceStatistics m_serviceStatistics;
        public ServiceStatistics ServiceStatistics
        {
            get { return m_serviceStatistics; }
            set { m_serviceStatistics = value; }
        }
    }
}
