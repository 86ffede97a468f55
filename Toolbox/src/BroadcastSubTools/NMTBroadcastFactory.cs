/*
 * Supplies the NMT broadcast tool window to the host through a shared factory instance. The
 * factory advertises one extension type with no custom argument loaders. CreateInstance keeps one
 * cached form and builds a new one only when none exists or the previous one was disposed. A null
 * extension type clears that cache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	internal class NMTBroadcastFactory : IExtensionFactory
	{
		private static readonly NMTBroadcastFactory m_instance = new NMTBroadcastFactory();

		public static NMTBroadcastFactory Instance
		{
			get { return m_instance; }
		}

		/// <summary>
		/// Must be assigned before the first CreateInstance call, because its value is passed to
		/// each new NMTBroadcast.
		/// </summary>
		public MainForm ParentForm { private get; set; }

		public IEnumerable<FormExtensionType> ExtensionTypes
		{
			get { return m_extensions; }

		}

		public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
		{
			get
			{
				return new ICustomArgsLoader[0] { };
			}
		}
		
		public FormExtensionType NMTBroadcastExtensionType
		{

			get
			{
				// The array holds exactly one entry, so index 0 is the NMT broadcast type.
				return m_extensions[0];
			}

		}

		private NMTBroadcast m_nmtBroadcast = null;
		private FormExtensionType[] m_extensions = new FormExtensionType[] {
			new FormExtensionType(typeof(NMTBroadcast), enumExtensionClass.parametersConfig, 
				"NMT Broadcast", "The NMT broadcast tool. It affects all CAN devices on the bus", 
				(int)enumFormWindowState.Normal, false, 
				false, new enumDeviceType[0] { }, new ushort[0] { })  
        };
		
		public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
		{
			if (extensionType == null)
			{
				// Only drops the reference without disposing the form, so the next valid call
				// builds a fresh one.
				m_nmtBroadcast = null;
				return m_nmtBroadcast;
			}

			// Any other runtime type is rejected, since this factory can only build NMTBroadcast
			// forms.
			if (extensionType.RuntimeType != typeof (NMTBroadcast))
				throw new ArgumentException("wrong type");

            if (m_nmtBroadcast == null || m_nmtBroadcast.IsDisposed) //create a new instance only if needed
            {
				m_nmtBroadcast = new NMTBroadcast(ParentForm);
				// Help setup runs once per new form. A reused cached form is returned as it is.
				m_nmtBroadcast.InitializeHelp();
            }
			return m_nmtBroadcast;
		}
	}
}
