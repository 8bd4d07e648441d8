/*
 * Wraps a single COM event-area browser object and forwards each navigation call to it as
 * IOPCEventAreaBrowser. Every call locks the instance and first checks that the object is still
 * held, so any call after Dispose throws instead of reaching a released object. Server failures
 * are rethrown as a plain Exception whose message carries the interface method name and the
 * original error text. Only code in the same assembly can create an instance, and it passes in a
 * browser object that was already obtained.
 */
using System;
using System.Collections;

using SCADA.Drive.Siemens.CNC840DA.OpcRcw;
using OPC.Data.Interface;
using SCADA.Drive.Siemens.CNC840DA.OpcRcw.Ae;

namespace SCADA.Drive.Siemens.CNC840DA.Ae
{
	/// <summary>
	/// An object that is used navigate the Event Areas exposed by an OPC Event Server.
	/// </summary>
	public class AreaBrowser: IDisposable
    {
		/// <summary>
		/// Disconnects from the server and releases all unmanaged resources.
		/// </summary>
		public virtual void Dispose()
		{
			// Locking on the instance serializes Dispose with the browse calls, so the object
			// cannot be released while a call is using it.
			lock (this)
			{
				if (m_browser != null)
				{
					Helper.ReleaseObject(m_browser);
					// Clearing the field makes a second Dispose do nothing and makes every later
					// call throw its not-connected exception.
					m_browser = null;
				}
			}
		}

		/// <summary>
		/// Changes the browse position.
		/// </summary>
		public void ChangeBrowsePosition(BrowseDirection browseDirection, string target)
		{
			lock (this)
			{
				if (m_browser == null)
				{
					throw new Exception("AreaBrowser not connected");
				}

				// The cast passes the numeric value unchanged, so BrowseDirection members must
				// line up with OPCAEBROWSEDIRECTION.
				try
				{
					((IOPCEventAreaBrowser)m_browser).ChangeBrowsePosition((OPCAEBROWSEDIRECTION)browseDirection, target);
				}
				catch (Exception e)
				{
					throw new Exception("IOPCEventAreaBrowser.ChangeBrowsePosition FAILED " + e.ToString());
				}
			}
		}

		/// <summary>
		/// Browses the downstream nodes.
		/// </summary>
		public BrowseElement[] BrowseOPCAreas(BrowseFilterType browseFilterType, string filterCriteria)
		{
			BrowseElement[] browseElements = null;

			lock (this)
			{
				if (m_browser == null)
				{
					throw new Exception("Browser not connected");
				}

				IEnumString enumerator = null;

				try
				{
					((IOPCEventAreaBrowser)m_browser).BrowseOPCAreas((OPCAEBROWSETYPE)browseFilterType, filterCriteria, out enumerator);
				}
				catch (Exception e)
				{
					throw new Exception("IOPCEventAreaBrowser.BrowseOPCAreas FAILED " + e.ToString());
				}

				string[] strings = Helper.GetStringsFromEnum(enumerator);
				
				ArrayList elements = new ArrayList();

				foreach (string name in strings)
				{
					// Each name is tagged with the filter type that was requested, because the
					// returned strings do not say whether they are areas or sources.
					elements.Add(new BrowseElement(){Name=name, NodeType=browseFilterType});
				}

				browseElements = (BrowseElement[])elements.ToArray(typeof(BrowseElement));
			}

			return browseElements;
		}

		/// <summary>
		/// Returns the fully qualified area name.
		/// </summary>
		public string GetQualifiedAreaName(string areaName)
		{
			string fullName = "";
						
			lock (this)
			{
				if (m_browser == null)
				{
					throw new Exception("Browser not connected");
				}

				try
				{
					((IOPCEventAreaBrowser)m_browser).GetQualifiedAreaName(areaName, out fullName);
					// The return sits inside the try, so only a failure of the server call reaches
					// the wrapping catch.
					return fullName;
				}
				catch (Exception e)
				{
					throw new Exception("IOPCEventAreaBrowser.GetQualifiedAreaName FAILED " + e.ToString());
				}
			}
		}

		/// <summary>
		/// Returns the fully qualified source name.
		/// </summary>
		public string GetQualifiedSourceName(string sourceName)
		{
			string fullName = "";
						
			lock (this)
			{
				if (m_browser == null)
				{
					throw new Exception("Browser not connected");
				}

				try
				{
					((IOPCEventAreaBrowser)m_browser).GetQualifiedSourceName(sourceName, out fullName);
					return fullName;
				}
				catch (Exception e)
				{
					throw new Exception("IOPCEventAreaBrowser.GetQualifiedSourceName FAILED " + e.ToString());
				}
			}
		}

		#region Private Methods
		/// <summary>
		/// Initializes the browser.
		/// </summary>
		internal AreaBrowser(object browser)
		{
			// From here on this instance owns the browser object, and Dispose releases it.
			m_browser = browser;
		}
		#endregion

		#region Private Fields
		private object m_browser = null;
		#endregion
	}
}
