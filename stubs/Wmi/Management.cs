// Stand-in for WMI (System.Management), which Mono does not implement: the query and the method that the service
// calls. Its assembly takes another name, as Mono maps one named System.Management to its own.
using System.Collections.Generic;

namespace System.Management
{
    public enum ImpersonationLevel
    {
        Impersonate = 3
    }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        public void Connect()
        {
        }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementBaseObject
    {
        internal Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return m_properties[propertyName]; }
        }
    }

    /// <summary>
    /// Only Win32_Service's Change is answered.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        private string m_className;

        public ManagementObject(string path)
        {
            m_className = path.Substring(0, path.IndexOf('.'));
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            CheckMethod(methodName);
            return new ManagementBaseObject();
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            CheckMethod(methodName);
            ManagementBaseObject outParameters = new ManagementBaseObject();
            outParameters.m_properties["ReturnValue"] = 0u;
            return outParameters;
        }

        private void CheckMethod(string methodName)
        {
            if (m_className != "Win32_Service" || methodName != "Change")
                throw new NotSupportedException(m_className + "." + methodName);
        }
    }

    /// <summary>
    /// Answers SELECT ... FROM Win32_ComputerSystem, whose UserName is the user that this process runs as.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private string m_className;

        public ManagementObjectSearcher(string queryString)
        {
            m_className = queryString.Substring(queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) + 6).Trim();
        }

        public ManagementObjectCollection Get()
        {
            if (m_className != "Win32_ComputerSystem")
                throw new NotSupportedException(m_className);
            ManagementBaseObject computer = new ManagementBaseObject();
            computer.m_properties["UserName"] = Environment.UserDomainName + "\\" + Environment.UserName;
            return new ManagementObjectCollection { computer };
        }
    }

    public class ManagementObjectCollection : List<ManagementBaseObject>
    {
    }
}
