/*
 * Holds the server type, API version and endpoint URLs used to reach a server, along with a
 * separate class of session fields, and stores the settings as an XML file. Write serializes a
 * whole configuration to a path. Read parses one back, returning false with conf left null when
 * the root element does not match.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;
namespace Castle {
	public class cmSessionInfo
	{
		public cmSessionInfo()
		{ }

		public string token               = string.Empty;
	    public string assignment_attempt  = string.Empty;
	    public string course_section_id   = string.Empty;
	    public string rubric_version_id   = string.Empty;
	}

	public class cmConfiguration
	{
		public const string CONF_NAME = "server.conf";
		
		public enum ServerType { SABLEv2, SABLEv1, SABLE, RESEARCH }
		public ServerType Server;
		
		public string     ApiVersion;
		public string ServerURL;
		public string AuthenticationURL;
		public string AssignmentURL;
		public string MetricURL;
		public string ForgotPasswordURL;
		public string ProxyURL;
		public string DataSaveURL;
		
		public cmConfiguration() { }
		
		static public bool Write(string path, cmConfiguration conf)
		{
			XmlSerializer ser = new XmlSerializer(typeof(cmConfiguration));
			System.IO.TextWriter writer = new System.IO.StreamWriter(path);
			ser.Serialize(writer, conf);
			writer.Close();
			return true;
		}

		static public bool Read(string path, out cmConfiguration conf)
		{
			conf = null;
			bool ret = false;
			XmlSerializer deserializer = new XmlSerializer(typeof(cmConfiguration));
			TextReader reader = new StreamReader(path);
			XmlTextReader tx = new XmlTextReader(reader);
			// With no resolver, external DTDs or entities named in the file are never fetched.
			tx.XmlResolver = null;
			
			if (deserializer.CanDeserialize(tx))
			{
				conf = (cmConfiguration)deserializer.Deserialize(tx);
				ret = true;
			}
			reader.Close();
			return ret;
		}
	}
}
