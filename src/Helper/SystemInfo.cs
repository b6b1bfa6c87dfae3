/*
 * Describes the local machine for the login request: host name, the OS product name and build read
 * from the registry, and the .NET runtime version, combined into a JSON fragment without braces.
 */
using System;
using System.Text;
using System.Net;
using Microsoft.Win32;

namespace Sellaro.WebAPI.Helper
{
    class SystemInfo
    {
        public static string ClientInfo()
        {
            // The OS and runtime strings are joined with no separator. For example, "OS 123" and
            // "4.0.30319.42000" give "OS 1234.0.30319.42000". Values are not JSON-escaped.
            return string.Format("\"client\":\"windows\",\"hostname\":\"{0}\",\"appVersion\":\"{1}\"", HostName(), SysVersion() + NetVersion());
        }

        public static string HostName()
        {
            return Dns.GetHostName();
        }

        public static string SysVersion()
        {
            StringBuilder sbSysVersion = new StringBuilder();
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
                // A missing key or value causes a NullReferenceException, which is caught and
                // turns into an empty string.
                sbSysVersion.AppendFormat("{0} {1}", registryKey.GetValue("ProductName").ToString(), registryKey.GetValue("CurrentBuildNumber").ToString());
                registryKey.Close();
            }
            catch
            {
                return "";
            }
            return sbSysVersion.ToString();
        }

        public static string NetVersion()
        {
            return Environment.Version.ToString();
        }

    }
}
