/*
 * Supplies the operating hours broadcast tool window through a shared factory instance. The
 * factory advertises a single extension type whose name and description are the same text, and it
 * offers no custom argument loaders. CreateInstance caches one form and rebuilds it only after it
 * has been disposed or cleared. Passing a null extension type resets that cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	internal class OperatingHoursBroadcastFactory : IExtensionFactory
	{
		private static readonly OperatingHoursBroadcastFactory m_instance = new OperatingHoursBroadcastFactory();

		public static OperatingHoursBroadcastFactory Instance
		{
			get { return m_instance; }
		}

		public IEnumerable<FormExtensionType> ExtensionTypes
		{
			get { return m_extensions; }

		}
		
		public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
		{
			get
			{
				// A new empty array is returned on each read.
				return new ICustomArgsLoader[0] { };
			}
		}
		
		public FormExtensionType OperatingHoursBroadcastExtensionType
		{

			get
			{
				// The only entry in m_extensions.
				return m_extensions[0];
			}

		}

		private OperatingHoursBroadcast m_operatingHoursBroadcast = null;
		
		private FormExtensionType[] m_extensions = new FormExtensionType[] {
			new FormExtensionType(typeof(OperatingHoursBroadcast), enumExtensionClass.parametersConfig, 
				"Operating Hours Broadcast", "Operating Hours Broadcast", 
				(int)enumFormWindowState.Normal, false, 
				false, new enumDeviceType[0] { }, new ushort[0] { })  
        };
				
		public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
		{
			if (extensionType == null)
			{
				// Clearing the field does not dispose the existing form. A later call with the
				// matching type then creates a new one.
				m_operatingHoursBroadcast = null;
				return m_operatingHoursBroadcast;
			}

			if (extensionType.RuntimeType != typeof (OperatingHoursBroadcast))
				throw new ArgumentException("wrong type");

            // A closed form reports IsDisposed, so reopening the tool yields a fresh form instead
            // of a dead one.
            if (m_operatingHoursBroadcast == null || m_operatingHoursBroadcast.IsDisposed) //create a new instance only if needed
            {
				// Unlike the NMT factory, this form takes no parent form argument.
				m_operatingHoursBroadcast = new OperatingHoursBroadcast();
				m_operatingHoursBroadcast.InitializeHelp();
            }
			return m_operatingHoursBroadcast;
		}
	}
}
