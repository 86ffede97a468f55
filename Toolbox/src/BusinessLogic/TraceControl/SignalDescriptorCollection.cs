/*
 * Builds a collection of signal descriptors, keyed by signal id, from an XML trace-signal
 * description. ParseFrom loads the file and Parse reads the root TraceSignals element, its
 * optional ScalingOnDeviceOnly flag and each Signal or TraceSignal child. The internal Add method
 * turns those fields into a SignalDescriptor with a scaling expression. Advanced signals and ids
 * outside the requested set are skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.TraceControl
{
    public class SignalDescriptorCollection : KeyedCollection<uint, SignalDescriptor>
    {
        /// <summary>
        /// ScalingInfo is set with default values in DDEI and was supposed to be updated with the actual values or the drive. But the DDEI notifier method for device-only variables data retrieval is broken, so the scaling infos are not updated. Because of that, the displayed signal values don't match the values in the drive.
        /// </summary>
        public bool ScalingOnDeviceOnly { get; set; }

        /// <summary>
        /// Because the key is SignalId, KeyedCollection throws when a second descriptor with the
        /// same id is added, so duplicate ids in the XML make Parse fail.
        /// </summary>
        protected override uint GetKeyForItem(SignalDescriptor item)
        {
            return item.SignalId;
        }

        internal void Add(string name, string shortName, string longName, string unit, uint signalId, TaskLevel taskLevel, bool isSigned, bool advanced, bool unitNoPrefix, string scalingExpression, double minValue, double maxValue)
        {
            // Setting ScalingExpressionString builds the NCalc expression and records every
            // scalingInfo_NN name in it for later GetMultiplier calls.
            this.Add(new SignalDescriptor(name, unit, signalId) { TaskLevel = taskLevel, IsSigned = isSigned, Advanced = advanced, UnitNoPrefix = unitNoPrefix, ScalingExpressionString = scalingExpression, DefaultMultiplier = 1, MinValue = minValue, MaxValue = maxValue, VisibleShortName = shortName, VisibleLongName = longName });
        }

        internal static SignalDescriptorCollection Parse(XDocument xmlDescription, params uint[] signalIdsToUse)
        {
            SignalDescriptorCollection descriptors = new SignalDescriptorCollection();
            // The flag is read only when exactly one ScalingOnDeviceOnly element exists. With zero
            // or several, the property keeps its default of false.
            bool hasScalingOnDeviceOnly = xmlDescription.Element("TraceSignals").Elements("ScalingOnDeviceOnly").Count() == 1;
            bool scalingOnDeviceOnly = false;
            if (hasScalingOnDeviceOnly)
            {
                try
                {
                    // A value that bool.Parse rejects is caught here, so the flag stays false.
                    scalingOnDeviceOnly = bool.Parse(xmlDescription.Element("TraceSignals").Element("ScalingOnDeviceOnly").Value);
                }
                catch { }

                descriptors.ScalingOnDeviceOnly = scalingOnDeviceOnly;
            }
            else
                scalingOnDeviceOnly = false;

            foreach (var item in xmlDescription.Element("TraceSignals").Elements().Where(item => item.Name == "Signal" || item.Name == "TraceSignal"))
            {
                var id = uint.Parse(item.Attribute("id").Value);

                // Passing no ids gives an empty params array, which selects no signals. Only an
                // explicit null selects all of them.
                if (signalIdsToUse == null || signalIdsToUse.Contains(id))
                {
                    var name = item.Element("Name").Value;
                    var shortName = item.Element("ShortName").Value;
                    var longName = item.Element("LongName").Value;
                    var unit = item.Element("Unit").Value;
                    TaskLevel taskLevel = (TaskLevel)ushort.Parse(item.Element("TaskLevel").Value);

                    bool isSigned;

                    //Temporary fix for those wrong DCDs with wrong elements.
                    if (item.Element("IsSigned") != null)
                        isSigned = bool.Parse(item.Element("IsSigned").Value);
                    else
                        isSigned = true;

                    bool isAdvanced = bool.Parse(item.Element("IsAdvanced").Value);
                    double minValue = double.Parse(item.Element("MinValue").Value);
                    double maxValue = double.Parse(item.Element("MaxValue").Value);
                    // With device-only scaling every expression becomes the constant "1.0", so
                    // GetMultiplier returns 1. Otherwise the Multiplier text, for example
                    // "scalingInfo_02/32768", is evaluated with values from ScalingInfo.
                    var multiplier = scalingOnDeviceOnly ? "1.0" : item.Element("Multiplier").Value;

                    // Advanced signals are never added, so every descriptor in the result has
                    // Advanced false.
                    if (!isAdvanced)
                        descriptors.Add(name, shortName, longName, unit, id, taskLevel, isSigned, isAdvanced, false, multiplier, minValue, maxValue);
                }
            }

            return descriptors;
        }

        public static SignalDescriptorCollection ParseFrom(string filename, params uint[] signalIdsToUse)
        {
            // A missing file yields null rather than an exception.
            if (!File.Exists(filename))
                return null;

            try
            {
                return SignalDescriptorCollection.Parse(XDocument.Load(filename), signalIdsToUse);
            }
            catch
            {
                try
                {
                    // If direct XML loading or parsing throws, the text returned by Device.DcdTbc
                    // for the file is parsed instead. A second failure returns null, so callers
                    // must check for null.
                    return SignalDescriptorCollection.Parse(XDocument.Parse(Device.DcdTbc(filename)), signalIdsToUse);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
