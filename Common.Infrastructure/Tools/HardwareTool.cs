using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Tools
{
    public static class HardwareTool
    {
        /// <summary>
        /// This machine's id: its name, and with the Hardware method its processor and board ids.
        /// </summary>
        public static string GetUserHID(HwIdGenerationMethodEnum method = HwIdGenerationMethodEnum.Hardware)
        {
            var parts = new List<string> { Environment.MachineName };
            if (method == HwIdGenerationMethodEnum.Hardware)
            {
                parts.AddRange(GetDevicePropertyList("Win32_Processor", "ProcessorId"));
                parts.AddRange(GetDevicePropertyList("Win32_BaseBoard", "SerialNumber"));
            }
            return Sha256(string.Join("|", parts));
        }

        /// <summary>
        /// The licence's hash: its code and e-mail bound to this machine.
        /// </summary>
        public static string GetHash(string code, string email, HwIdGenerationMethodEnum method)
        {
            return Sha256($"{code}|{email?.ToLowerInvariant()}|{GetUserHID(method)}");
        }

        /// <summary>
        /// The values of one property of a WMI class; an empty list where WMI is not there.
        /// </summary>
        public static List<string> GetDevicePropertyList(string wmiClass, string property)
        {
            try
            {
                return QueryWmi(wmiClass, property);
            }
            catch
            {
                return new List<string>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<string> QueryWmi(string wmiClass, string property)
        {
            var values = new List<string>();
            using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}"))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    values.Add(item[property]?.ToString() ?? string.Empty);
                }
            }
            return values;
        }

        private static string Sha256(string text)
        {
            using (var sha = SHA256.Create())
            {
                return EncodingTool.ByteArrayToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
