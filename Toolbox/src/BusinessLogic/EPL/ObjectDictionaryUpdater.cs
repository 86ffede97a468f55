using System;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// Provides procedures to download, update and persist objects (subindexes) in the object
    /// dictionary of a openPOWERLINK based product in the Toolbox.
    /// </summary>
    internal static class ObjectDictionaryUpdater
    {
        /// <summary>
        /// Download the object dictionary from the provided device. This function will
        /// make the preparations necessary to perform the download using the appropriate method
        /// for the prioduct family, create and populate an appropriate object dictionary object. If
        /// the objDictXml parameter is specified the raw bytes from the device will be returned in
        /// this parameter.
        /// </summary>
        /// <param name="device">
        /// The device to download from.
        /// </param>
        /// <param name="objDictXml">
        /// The object dictionary file downloaded fromt the device as an xml element. If not
        /// used then this parameter can be specified as null.
        /// </param>
        /// <returns>
        /// A Device.ObjectDictionary object containing the meta data and data generated from the
        /// downloaded object dictionary.
        /// </returns>
        internal static Device.ObjectDictionary DownloadObjectDictionary(Device device, out XElement objDictXml)
        {
            TftpHelper.GetTftpHelper(device);

            // On false this returns null, and objDictXml is whatever FileService left in it.
            if (FileService.Instance.DownloadObjectDictionary(device, out objDictXml))
            {
                // XElement.ToString writes no XML declaration, so ChildNodes[0] is the root
                // element. The root's first child must be an element, or the cast yields null.
                string strObjDictXml = objDictXml.ToString();

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strObjDictXml);

                Dictionary<ODEBasic, string> items;
                Device.ObjectDictionary objDict = Device.ObjectDictionary.CreateFromXmlConfiguration((xmlDoc.ChildNodes[0] as XmlElement).FirstChild as XmlElement,
                    new List<ODMultiplexer>(),
                    new Dictionary<ODMultiplexer, string>(),
                    device,
                    out items);

                // Evaluate all scaled objects.
                foreach (var item in items)
                {
                    // items pairs each scaled object with its scaling text. The scaler is attached
                    // before EvaluateEntry so the evaluation runs on an object that already
                    // carries it.
                    IOdeScaler scaler = ScalingManager.GetScaler(item.Value);
                    item.Key.Scaler = scaler;
                    scaler.EvaluateEntry(item.Key, device, item.Value);
                }
                    return objDict;
            }
            return null;
        }

        /// <summary>
        /// Perform a complete update of the object dictionary of the provided device.
        /// </summary>
        /// <remarks>
        /// An update of an object dictionary is a multi step process. It involves locking the hardware
        /// memory of the product an overwrite it with the object dictionary from the provided <paramref name="objDict"/>
        /// object. There will be a subsequent call to notify the device that the write has been completed and a call
        /// to complete the update and unlock the memory in the device.
        /// </remarks>
        /// <param name="device">
        /// The device which object dictionary needs updating.
        /// </param>
        /// <param name="objDict">
        /// The new object dictionary to write to the device.
        /// </param>
        /// <returns>
        /// True if the update was successful.
        /// </returns>
        internal static bool UpdateObjectDictionary(Device device, Device.ObjectDictionary objDict)
        {
            // Every exception is turned into false and logged only at Verbose level, so callers
            // cannot tell why an update failed.
            try
            {
                return device.UpdateObjectDictionary(objDict);
            }
            catch (Exception ex)
            {
                StandardOutput.WriteLine(OutputType.Error, LoggingLevel.Verbose, "Exception in UpdateObjectDictionary: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Persist the new object dictionary to the Config folder of the application.
        /// </summary>
        /// <param name="xmlData">
        /// An XMLElement containing the data from the fieldbus network.
        /// </param>
        /// <param name="targetFilename">
        /// The file name to write.
        /// </param>
        /// <returns>
        /// True if the operation was a success.
        /// </returns>
        internal static bool PersistObjectDictionary(XElement xmlData, string targetFilename)
        {
            // Nothing is written for null data or an empty name.
            if (xmlData == null) return false;
            if (string.IsNullOrEmpty(targetFilename)) return false;

            try
            {
                // The file is overwritten, not appended. The Config folder must already exist, or
                // the write fails and false is returned. A rooted targetFilename replaces the
                // folder part in Path.Combine.
                using (StreamWriter w = new StreamWriter(Path.Combine(Path.Combine(MainForm.ApplicationFolder, "Config"), targetFilename), false))
                {
                    w.Write(xmlData.ToString());
                }
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
