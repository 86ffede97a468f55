/*
 * Supplies one run-class form extension for curve download broadcast and hands out a single cached
 * ISDCurveDownloadBroadcast form per factory. CreateInstance checks the requested descriptor's
 * runtime type before it reuses or rebuilds that form.
 */
using System.Collections.Generic;
using System;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    [System.Runtime.Remoting.Contexts.Synchronization]
    class CurveDownloadBroadcastFactory:IExtensionFactory
    {
       
        /// <summary>
        /// Holds exactly one descriptor, so index 0, which ISDCurveDownloadBroadcastExtensionType
        /// reads, always exists.
        /// </summary>
        private FormExtensionType[] m_extensions = new FormExtensionType[] {
			new FormExtensionType(typeof(ISDCurveDownloadBroadcast), enumExtensionClass.run,"Curve Download Broadcast","Curve Download Broadcast",1,false,false,new enumDeviceType[0],new ushort[0]){}
		};
        public CurveDownloadBroadcastFactory(){}
        private static readonly CurveDownloadBroadcastFactory m_instance = new CurveDownloadBroadcastFactory();
        public static CurveDownloadBroadcastFactory Instance
        {
            get { return m_instance; }
        }
 
       
        
        public MainForm ParentForm
        {
            private get;
            set;
        }
        

        public IEnumerable<FormExtensionType> ExtensionTypes
        {
            get { return m_extensions; }
        }

        public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
        {
            // Returns a new empty array on each read, so callers never get any loaders.
            get { return new ICustomArgsLoader[0]; }
        }


        
        
        public FormExtensionType ISDCurveDownloadBroadcastExtensionType
        {
            get { return m_extensions[0]; }
        }
        private ISDCurveDownloadBroadcast m_curveDownloadBroadcast;
        public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
        {
            // A null descriptor clears the cached form reference and returns null; it does not
            // dispose the form.
            if (extensionType == null)
            {
                m_curveDownloadBroadcast = null;
                return m_curveDownloadBroadcast;
            }
            if (extensionType.RuntimeType != typeof(ISDCurveDownloadBroadcast))
                throw new ArgumentException("wrong type");
            // A disposed form is replaced, and InitializeHelp runs only when a form is created,
            // not when one is reused.
            if (m_curveDownloadBroadcast == null || m_curveDownloadBroadcast.IsDisposed)
            {
                m_curveDownloadBroadcast = new ISDCurveDownloadBroadcast();
                m_curveDownloadBroadcast.InitializeHelp();
            }
            return m_curveDownloadBroadcast;
        }
    
    }
}
