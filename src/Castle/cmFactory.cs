using System;
using System.Collections.Generic;
using System.IO;

using System.Security.Cryptography.X509Certificates;

using System.Xml.Serialization;

using UnityEngine;

using Castle.Utilities;
namespace Castle {
	public class cmFactory {
		public cmFactory() {}

		/// <summary>
		/// Try to find server.conf in local_data, app_data, system_data, system_app_data, or system_app_guid_data
		/// -- we currently don't use system_app_guid_data, as we assume it's an EDITOR app -- 
		/// see cmConfiguration.conf for folder layouts.
		/// </summary>
		/// <param name="applicationName">application name, used for the app and system app data </param>
		/// <param name="config">Output configuration</param>
		/// <returns>false if a server.conf isn't found true otherwise</returns>
		static public bool tryFindConfiguration(string applicationName, out cmConfiguration config)
		{
			config = null;

			// Order sets priority: the bundled data folder wins over the persistent one, then
			// machine-wide locations.
			string path = searchPaths(new string[] {
				getAppDataLocation(),
				getLocalAppDataLocation(),
				getSystemDataLocation(),
				getSystemAppDataLocation(applicationName)
			});

			if (path != string.Empty)
			{
				UnityEngine.Debug.Log("cmFactory.tryFindConfiguration - found at " + path);

				// searchPaths already checked existence; this repeats the check before reading.
				if (File.Exists(path))
					cmConfiguration.Read(path, out config);
			} else {
				UnityEngine.Debug.Log("cmFactory.tryFindConfiguration - no server.conf found in: \n"
					+ getAppDataLocation() + "\n"
					+ getLocalAppDataLocation() + "\n"
					+ getSystemDataLocation() + "\n"
					+ getSystemAppDataLocation(applicationName));
			}
			
			// Also false when a file was found but could not be deserialized.
			return null != config;
		}
		
		/// <summary>
		/// Create a web connection from a config. Check to see if anything else can be assigned 
		/// </summary>
		/// <param name="applicationName">Application name, used in SABLE WebConnections only.</param>
		/// <param name="config">Config.</param>
		static public cmWebConnectionInterface make(string applicationName, string applicationKey, cmConfiguration config, string appVersion = null)
		{
			cmWebConnectionInterface web = null;
			// An unknown server type returns null, so callers must check the result.
			switch (config.Server) {
			case cmConfiguration.ServerType.RESEARCH:
				// Only the research and older SABLE connections take the proxy from the
				// configuration here.
				web = cmWebConnection_ResearchAPI.makeWebConnection(config.ServerURL, applicationName, "castle");
				web.ProxyServer = config.ProxyURL;
				break;
				
			case cmConfiguration.ServerType.SABLE:
				web = cmWebConnection_SableAPI.makeWebConnection(config.AuthenticationURL,
				                                        config.AssignmentURL,
				                                        config.MetricURL,
				                                        config.ForgotPasswordURL,
				                                        applicationName);
				web.ProxyServer = config.ProxyURL;
				break;
			case cmConfiguration.ServerType.SABLEv1:
				web = new cmWebConnection_SableAPI_v1(config, applicationName);
				break;
			case cmConfiguration.ServerType.SABLEv2:
				web = new cmWebConnection_SableAPI_v2(config, applicationName, applicationKey, appVersion);
				break;
				
			default:
				web = null;
				break;
			}
			
			return web;
		}
		
		/// <summary>
		/// Unmake the specified http connection into a configuration.
		/// </summary>
		/// <param name="http">Http.</param>
		static public cmConfiguration unmake(cmWebConnectionInterface web)
		{
			cmConfiguration config = new cmConfiguration();
			
			// Only the older SABLE connection is turned back into settings; other types return a
			// default configuration.
			if (web is cmWebConnection_SableAPI)
			{
				cmWebConnection_SableAPI conn = (cmWebConnection_SableAPI)web;
				config.Server = cmConfiguration.ServerType.SABLE;
				config.AuthenticationURL = conn.AuthURL;
				config.AssignmentURL = conn.AssignmentURL;
				config.MetricURL = conn.MetricURL;
				config.ProxyURL = conn.ProxyServer;
			}
			
			return config;
		}
		
		/// <summary>
		/// Returns the first string that exists (File.Exists), looping through the list, or string.Empty
		/// </summary>
		/// <returns>The paths.</returns>
		/// <param name="list">List.</param>
		static private string searchPaths(string[] list)
		{
			foreach (string s in list)
			{
				// Expands variables like %SystemDrive% in the Windows paths; empty paths never
				// exist, so they are skipped.
				string expanded = s == null ? s : Environment.ExpandEnvironmentVariables(s);
				if(File.Exists(expanded)) return expanded;
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Gets the system app data location.
		/// </summary>
		/// <returns>The system app data location.</returns>
		/// <param name="applicationName">Application name.</param>
		static public string getSystemAppDataLocation(string applicationName)
		{
			string retPath = string.Empty;
			if (SystemInfo.operatingSystem.Contains("Mac"))
			{
				retPath = Path.Combine(Path.Combine(("/Library/Application Support/LORRETOR"), applicationName), cmConfiguration.CONF_NAME);
			}
			else if (SystemInfo.operatingSystem.Contains("Windows"))
			{
				// Major version 5 takes the "Documents and Settings" layout, later versions
				// "Program Data".
				if (Environment.OSVersion.Version.Major == 5)
				{
					retPath = "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + applicationName + "\\" + cmConfiguration.CONF_NAME;
				}
				else if (Environment.OSVersion.Version.Major > 5)
				{
					retPath =  "%SystemDrive%\\Program Data\\LORRETOR\\" + applicationName + "\\" + cmConfiguration.CONF_NAME;
				}
			}
			else if (SystemInfo.operatingSystem.Contains("Linux"))
			{
			}
			return retPath;
		}
		
		//gets the system data (/Library, /Documents and Settings) location of cmConfiguration
		//this is used across apps
		static public string getSystemDataLocation()
		{
			string retPath = string.Empty;
			if (SystemInfo.operatingSystem.Contains("Mac"))
			{
				retPath = Path.Combine("/Library/Application Support/LORRETOR", cmConfiguration.CONF_NAME);
			}
			else if (SystemInfo.operatingSystem.Contains("Windows"))
			{
				if (Environment.OSVersion.Version.Major == 5)
				{
					retPath = "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + cmConfiguration.CONF_NAME;
				}
				else if (Environment.OSVersion.Version.Major > 5)
				{
					retPath =  "%SystemDrive%\\Documents and Settings\\LORRETOR\\" + cmConfiguration.CONF_NAME;
				}
			}
			else if (SystemInfo.operatingSystem.Contains("Linux"))
			{
			}
			return retPath;
		}
		
		//gets the bundled app data of cmConfiguration
		static public string getAppDataLocation()
		{
			return System.IO.Path.Combine(Application.dataPath, cmConfiguration.CONF_NAME);
			
		}
		
		//gets the local app data of cmConfiguration
		static public string getLocalAppDataLocation()
		{
			return System.IO.Path.Combine(Application.persistentDataPath, cmConfiguration.CONF_NAME);
			
			
		}
	}
}
