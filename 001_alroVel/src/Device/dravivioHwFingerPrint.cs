using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using alroVel.ComponentModel;

namespace alroVel.Device
{
    /// <summary>
    /// The machine's fingerprint (the trial is tied to it): a hash of the processor id and the
    /// board and BIOS serial numbers (WMI) on Windows, of the machine id elsewhere.
    /// </summary>
    public static class dravivioHwFingerPrint
    {
        private static readonly Lazy<string> fingerPrint = new Lazy<string>(Compute);

        public static string FingerPrint()
        {
            return fingerPrint.Value;
        }

        private static string Compute()
        {
            string machine = OperatingSystem.IsWindows() ? ReadWmi() : ReadMachineId();
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machine)));
        }

        private static string ReadWmi()
        {
            using (ManagementObjectDisposer wmi = new ManagementObjectDisposer())
                return string.Join("|", Read(wmi, "Win32_Processor", "ProcessorId"), Read(wmi, "Win32_BaseBoard", "SerialNumber"), Read(wmi, "Win32_BIOS", "SerialNumber"));
        }

        private static string Read(ManagementObjectDisposer wmi, string wmiClass, string property)
        {
            return string.Join(",", wmi.Search($"SELECT {property} FROM {wmiClass}").Select(o => o[property]?.ToString()));
        }

        private static string ReadMachineId()
        {
            const string machineIdFile = "/etc/machine-id";
            return File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : Environment.MachineName;
        }
    }
}
