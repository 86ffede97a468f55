/*
 * Keeps one manager per CurveEditor2 window, created on first request under a static lock, holding
 * that editor's project and its undo/redo history. The project type is chosen from the device's
 * curve type, and only the two Isd510 cam profile types are accepted. Static helpers pick display
 * labels from the device's product family, and instance properties apply them to the editor's
 * current device. The manager also carries tree-view state, raises an event when an element is
 * marked for selection, and finds the curve shown by the active curve window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Dorrevia.Toolbox.CurveEditor2.Elements;

using GenericUndoRedo;
using WeifenLuo.WinFormsUI.Docking;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic;


namespace Dorrevia.Toolbox.CurveEditor2
{
    class StaticManagement
    {
       
        public bool IsLinked = true;

        #region Static Section

        // Create a static sync lock object
        private static Object staticSyncLock = new Object();

        // Static Dictionary of managers
        static private Dictionary < CurveEditor2, StaticManagement > currentManagers = new Dictionary < CurveEditor2, StaticManagement >();

        #endregion Static Section


        /// <summary>
        /// Private constructor to prevent anybody, e.g. derivatives, to instantiate another instance
        /// </summary>
        private StaticManagement(CurveEditor2 editor)
        {
            m_editor = editor;
            // Isd410Curve, Unknown and any unlisted value throw NotSupportedException, so
            // GetManager stores no manager for such devices; only the two Isd510 profile types
            // build an Isd510CamProject.
            switch (m_editor.Device.GetCurveType())
            {
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd410Curve:
                default:
                    throw new NotSupportedException();
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510AdvancedCamProfile:
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510BasicCamProfile:
                    project = new Isd510CamProject(m_editor);
                    break;
                case Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Unknown:
                    throw new NotSupportedException();
            }
            // The history is built around the project just created, so project must be assigned
            // before this line.
            history = new UndoRedoHistory<CurveEditorProject>(project);
        }

        public static StaticManagement GetManager(CurveEditor2 curveEditor)
        {
            // The lock makes the lookup and insert one step, so two threads asking for the same
            // editor get the same manager; a constructor exception leaves the dictionary
            // unchanged.
            lock (staticSyncLock)
            {
                if(!currentManagers.ContainsKey(curveEditor))
                {
                    currentManagers.Add(curveEditor, new StaticManagement(curveEditor));
                }
                return currentManagers[curveEditor];
            }
        }


        CurveEditor2 m_editor;
        public DriveDevice CurrentDevice
        {
            // Yields null when the editor's device is not a DriveDevice, and the label properties
            // below pass that value straight on.
            get { return m_editor.Device as DriveDevice; }
        }
        public static string GetCurveString(Device device)
        {
            // The product family of the firmware's application type code is compared with this
            // constant; a match gives the Curve wording, and any other family gives the CAM
            // wording.
            const byte ISD_410_410C = 0b00000000;

            if (BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) == ISD_410_410C)
            {
                return "Curve";
            }
            else
            {
                return "CAM";
            }
        }
        public string CurveString { get { return GetCurveString(CurrentDevice); } }
        public static string GetCurveDataString(Device device)
        {
            const byte ISD_410_410C = 0b00000000;

            if (BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) == ISD_410_410C)
            {
                return "Curve";
            }
            else
            {
                return "CAM profile";
            }
        }
        public string CurveDataString { get { return GetCurveDataString(CurrentDevice); } }
        public static string GetGuideNodeString(Device device)
        {
            BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode);
            // Returns the same label for every device.
            return "Guide node";
        }
        public string GuideNodeString { get { return GetGuideNodeString(CurrentDevice); } }
        public static string GetGuideSegmentString(Device device)
        {
            BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode);
            return "Guide segment";
        }
        public string GuideSegmentString { get { return GetGuideSegmentString(CurrentDevice); } }
        public static string GetTimeNodeString(Device device)
        {
            // Same family test as GetCurveString: a match with ISD_410_410C gives Time node, and
            // every other family gives Event node.
            const byte ISD_410_410C = 0b00000000;

            if (BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) == ISD_410_410C)
            {
                return "Time node";
            }
            else
            {
                return "Event node";
            }

        }
        public string TimeNodeString { get { return GetTimeNodeString(CurrentDevice); } }
        public static string GetTimeSegmentString(Device device)
        {
            const byte ISD_410_410C = 0b00000000;

            if (BusinessLogic.ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) == ISD_410_410C)
            {
                return "Time segment";
            }
            else
            {
                return "Event segment";
            }

        }
        public string TimeSegmentString { get { return GetTimeSegmentString(CurrentDevice); } }

        /// <summary>
        /// Both fields are set in the constructor and reached by every caller that gets this
        /// manager from GetManager.
        /// </summary>
        public UndoRedoHistory<CurveEditorProject> history;
        public CurveEditorProject project;

        #region TreeView

        /// <summary>
        /// Starts true so the first check rebuilds the tree; this class only stores the flag, and
        /// callers set and clear it.
        /// </summary>
        bool m_treeViewNeedsUpdate = true;

        public bool TreeViewNeedsUpdate
        {
            get { return m_treeViewNeedsUpdate; }
            set { m_treeViewNeedsUpdate = value; }
        }

        public event NeedsTreeViewSelectionEvent mySelectTreeViewNode;

        Element toBeSelected = null;
        public Element ToBeSelected
        {
            get { return toBeSelected; }
            // Every assignment raises mySelectTreeViewNode with the element and a null second
            // argument, even when the value is unchanged or null, provided a handler is attached.
            set {                
                toBeSelected = value;
                if (mySelectTreeViewNode != null)
                {
                    mySelectTreeViewNode(toBeSelected, null);
                }
            }
        }

        #endregion TreeView

        #region Curve Management

        public Curve SelectedCurve
        {
            get
            {
                // Any exception while reading the active child or the container is swallowed and
                // the getter falls through to null, as it does when no CurveWindow is active or
                // its CurveName is not a key in CurveContainer.
                try
                {
                    // To select a curve, 
                    // there has to be an active CurveWindow as the active MDI child of this manager's editor.
                    // The selected curve is the one in the project's CurveContainer named by that window.
                    if (m_editor.ActiveMdiChild is CurveWindow)
                    {
                        string cWname = (m_editor.ActiveMdiChild as CurveWindow).CurveName;

                        if (project.CurveContainer.ContainsKey(cWname))
                        {
                            return project.CurveContainer[cWname];
                        }
                    }
                }
                catch { }
                return null;
            }
        }
        #endregion Curve Management

    }
}
