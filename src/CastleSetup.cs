/*
 * A Unity component that holds the application's server and logging settings. In Start it
 * registers itself as the static instance, sets the event priority threshold, starts
 * SessionLogManager and builds the connection. ResetConnection uses a stored configuration for
 * applicationName if one exists. Otherwise it builds the URLs from the chosen site's base URL,
 * writes a backup, and passes the result to cmFactory.make. startLocalWriter attaches file writers
 * to eventManager, and OnApplicationQuit closes the connection.
 */
using UnityEngine;
using System;
using System.IO;
using System.Reflection;
using Castle;

public class CastleSetup : MonoBehaviour
{
	public static CastleSetup inst;
	
	public string applicationName = "stub";
	public string applicationKey = "stub";
	public string appVersion = "1.0";
	
	public bool CastleUserAuthentication = true;
	/// <summary>
	/// This is a field initializer, so it runs when the component is constructed, before Start.
	/// </summary>
	public cmManager eventManager = cmManager.get();
	
	public enum cogentSite
	{
		STAGING,
		PRODUCTION
	}
	public cogentSite site = cogentSite.PRODUCTION;

	public string stagingBaseURL = "https://staging.learnportal.example/";
	public string productionBaseURL = "https://learnportal.example/";
	
	public string research_url = "https://dev.researchhost.example/castle";
	public string sable_authURL = "api/v2/users/authenticate";
	public string sable_assignmentURL = "api/v2/assignment_attempts";
	public string sable_forgotPasswordURL = "/users/password/new";
	public string sable_metricURL = "api/v2/metrics";
	public string sable_DataSaveURL = "api/v2/assignment_attempts";
	public cmConfiguration.ServerType connectAPI;
	
	public bool LocalWriter_PackageDirectory = true;
	public bool DelayLocalWriter = false;
	public bool LocalWriter_UserDirectory = false;
	
	public int MinimumHorizontalResolution = 1024;

	public cmEvent.EventPriority EventPriorityThreshold;
	
	public cmWebConnectionInterface castleConnection;

	public string[] inAppPurchaseIDs;

	/// <summary>
	/// This returns null until some instance's Start has run. If several instances start, the last
	/// one wins.
	/// </summary>
	public static CastleSetup get()
	{
		return inst;
	}

	void Start()
	{
		CastleSetup.inst = this;
		cmManager.SetPriorityThreshold(EventPriorityThreshold);
		SessionLogManager.get(); // Triggers SessionLogManager Startup
		ResetConnection();
	}
	
	public void ResetConnection()
	{
		if (CastleUserAuthentication)
		{
			cmConfiguration config = null;
			
			if (!cmFactory.tryFindConfiguration(applicationName, out config))
			{
				string currentBase = string.Empty;
				if (site == cogentSite.PRODUCTION){
					currentBase = productionBaseURL;
				}
				else {
					currentBase = stagingBaseURL;
				}
			
				config = new cmConfiguration();
				config.Server          = this.connectAPI;
				config.AuthenticationURL = currentBase + sable_authURL;
				config.AssignmentURL   = currentBase + sable_assignmentURL;
				config.MetricURL       = currentBase + sable_metricURL;
				config.ForgotPasswordURL = currentBase + sable_forgotPasswordURL;
				config.AuthenticationURL = currentBase + sable_authURL;
				config.DataSaveURL     = currentBase + sable_DataSaveURL;
				try
				{
					// The backup goes to the local app data location with ".bck" appended. A write
					// failure is only logged, and the configuration built above is still used.
					cmConfiguration.Write(cmFactory.getLocalAppDataLocation() + ".bck", config);
				}
				catch (System.Exception ex)
				{
					Debug.LogException(ex);
				}
			}
			
			// When CastleUserAuthentication is false, castleConnection keeps whatever value it
			// already had.
			castleConnection = cmFactory.make(applicationName, applicationKey, config, appVersion);
		}
	}
	
	public void startLocalWriter(string filePrefix)
	{
		Debug.Log("startLocalWriter: " + filePrefix);
		// Both flags can be set, which adds two writers. Each file name is the prefix plus "_"
		// plus applicationName, so "run" gives "run_stub".
		if (LocalWriter_PackageDirectory)
		{
			cmWriter_Local writer = new cmWriter_Local(filePrefix + "_" + applicationName);
			eventManager.addWriter(writer);
		}
		if (LocalWriter_UserDirectory)
		{
			cmWriter_Local writer2 = new cmWriter_Local(Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), applicationName+"Reports" ), filePrefix + "_" + applicationName);
			eventManager.addWriter(writer2);
		}
	}
	
	public void detectCustomUIClasses()
	{
		Assembly assembly = Assembly.GetExecutingAssembly();
		if (assembly != null)
		{
			foreach(Module module in assembly.GetModules())
			{
				foreach(Type type in module.GetTypes())
				{
					// GetMethod with only a name matches public methods. InvokeMember with a null
					// target then calls it as a static method with no arguments.
					if (type.GetMethod("registerFactoryMethod") != null)
					{
						// This must be a castle UI Plugin
						type.InvokeMember("registerFactoryMethod", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod, null, null, null);
					}
				}
			}
		}
	}

	void OnApplicationQuit()
	{
		UnityEngine.Debug.Log("closing threads");
		if (castleConnection != null)
		{
			castleConnection.close();
		}
	}
}
