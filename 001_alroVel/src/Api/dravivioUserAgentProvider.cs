/*
 * Builds a User-Agent string once per process from a fixed app tag, the Windows version read from
 * the HKLM registry, and the configured app version.
 */
using alroVel.IO;
using Microsoft.Win32;
using System;
using System.Linq;

namespace alroVel.Api
{
	internal class dravivioUserAgentProvider
	{
		private const string APP = "VT/1.0";

		/// <summary>
		/// Lazy defers the registry reads until first use and then keeps the result.
		/// </summary>
		static private Lazy<string> _userAgent = new Lazy<string>( GetUserAgent );
		static private Lazy<string> _osVersion = new Lazy<string>( GetOsVersion );

		static public string UserAgent { get => _userAgent.Value; }
		static public string OsVersion { get => _osVersion.Value; }

		static private string GetUserAgent()
		{
			// For example, major 10, minor 0, build 19045 and no CSDVersion give "VT/1.0 (Windows
			// NT 10.0.19045) WINDOWS/" followed by AppVersion.
			return $"{APP} ({OsVersion}) WINDOWS/{dravivioApplicationBackendConfig.AppVersion}";
		}

		static private string GetOsVersion()
		{
			var major = HKLM_GetString( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber" );
			var minor = HKLM_GetString( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMinorVersionNumber" );
			var build = HKLM_GetString( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild" );
			var pack = HKLM_GetString( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion" );

			// Empty parts are filtered out, so a missing minor number leaves no doubled dot.
			var version = string.Join( ".", new string[] { major, minor, build }.Where( s => !string.IsNullOrEmpty( s ) ) );

			return string.Join( " ", new string[] { "Windows NT", version, pack }.Where( s => !string.IsNullOrEmpty( s ) ) );
		}

		public static object HKLM_Get( string path, string key )
		{
			try
			{
				using ( Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( path ) )
					return subKey?.GetValue( key )?.ToString();
			}
			catch
			{
				// Any exception during the read gives null, as a missing subkey or value already
				// does through ?.
				return null; // illigal path or missing key
			}
		}

		public static string HKLM_GetString( string path, string key, string def = "" )
		{
			var rv = HKLM_Get( path, key )?.ToString();

			if ( string.IsNullOrEmpty( rv ) )
				return def;

			return rv;

		}
	}
}
