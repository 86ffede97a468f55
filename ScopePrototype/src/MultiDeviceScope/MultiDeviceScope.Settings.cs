/*
 * Saves and restores the Multi-Device Scope's sampling, trigger, signal and display settings as
 * XML. ExtractTraceUiSettings packs the eight signal choosers' colors, scales and offsets, plus
 * cursor and zoom positions, into a TraceUiSettings, and ApplyTraceUiSettings maps them back onto
 * the shown choosers. The form-level SaveSettings, LoadSettings and LoadSettingsForTrace wrap the
 * nested static MultiDeviceScopeSettings with a file dialog and error boxes. WriteXml builds one
 * MultiScopeSettings element with Sampling, Triggering and SignalN children followed by the
 * serialized UI settings. LoadSettings(XmlNode) reads them back in that order and applies the
 * packed UI settings last, so both sides must agree on element names, attribute names and numeric
 * codes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ScopePrototype;

namespace Dorrevia.Toolbox.MultiDeviceScope
{
    /// <summary>
    /// Implementation of the Multi-Device Scope subtool.
    /// </summary>
    public partial class MultiDeviceScope : ScopeSubtoolBase, IOdeValueChangedEventListener
    {
        #region Settings
        /// <summary>
        /// Packs the eight signal choosers into the eight TraceUiSettings channel slots, keeping
        /// only channels whose display type is not 0 and moving them to the front in chooser order.
        /// For example, if only choosers 2 and 5 are shown, they become Channel1 and Channel2, and
        /// slots 3 to 8 are neutralized.
        /// </summary>
        private TraceUiSettings ExtractTraceUiSettings()
        {
            // These arrays are indexed by chooser position, so index 0 holds signalChooser1 and
            // index 7 holds signalChooser8, whether or not the chooser is shown.
            double[] offsets = new double[8];
            double[] scales = new double[8];
            Color[] colors = new Color[8];
            int[] displayTypes = new int[8];

            // The Tmp arrays hold the packed output. New arrays start as zeros, so offsets, scales
            // and display types of unfilled slots are already 0 before the neutralizing loop runs.
            double[] offsetsTmp = new double[8];
            double[] scalesTmp = new double[8];
            Color[] colorsTmp = new Color[8];
            int[] displayTypesTmp = new int[8];

            // The same four values are read from every chooser in turn. The display type is what
            // decides whether a chooser takes part in packing.
            colors[0] = signalChooser1.SignalColor;
            offsets[0] = signalChooser1.YAxisOffset;
            scales[0] = signalChooser1.YAxisFactor;
            // Display type encoding: 0 means hidden, 1 means FastLine, and 2 means any other curve
            // type. A zero here drops the chooser from the packed output.
            displayTypes[0] = !signalChooser1.ShowSeries ? 0 : signalChooser1.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[1] = signalChooser2.SignalColor;
            offsets[1] = signalChooser2.YAxisOffset;
            scales[1] = signalChooser2.YAxisFactor;
            displayTypes[1] = !signalChooser2.ShowSeries ? 0 : signalChooser2.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[2] = signalChooser3.SignalColor;
            offsets[2] = signalChooser3.YAxisOffset;
            scales[2] = signalChooser3.YAxisFactor;
            displayTypes[2] = !signalChooser3.ShowSeries ? 0 : signalChooser3.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[3] = signalChooser4.SignalColor;
            offsets[3] = signalChooser4.YAxisOffset;
            scales[3] = signalChooser4.YAxisFactor;
            displayTypes[3] = !signalChooser4.ShowSeries ? 0 : signalChooser4.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[4] = signalChooser5.SignalColor;
            offsets[4] = signalChooser5.YAxisOffset;
            scales[4] = signalChooser5.YAxisFactor;
            displayTypes[4] = !signalChooser5.ShowSeries ? 0 : signalChooser5.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[5] = signalChooser6.SignalColor;
            offsets[5] = signalChooser6.YAxisOffset;
            scales[5] = signalChooser6.YAxisFactor;
            displayTypes[5] = !signalChooser6.ShowSeries ? 0 : signalChooser6.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[6] = signalChooser7.SignalColor;
            offsets[6] = signalChooser7.YAxisOffset;
            scales[6] = signalChooser7.YAxisFactor;
            displayTypes[6] = !signalChooser7.ShowSeries ? 0 : signalChooser7.CurveType == SeriesChartType.FastLine ? 1 : 2;
            colors[7] = signalChooser8.SignalColor;
            offsets[7] = signalChooser8.YAxisOffset;
            scales[7] = signalChooser8.YAxisFactor;
            displayTypes[7] = !signalChooser8.ShowSeries ? 0 : signalChooser8.CurveType == SeriesChartType.FastLine ? 1 : 2;

            // These default colors are kept for trailing slots that receive no shown chooser. The
            // neutralizing loop below clears offset, scale and display type, but never the color.
            colorsTmp[0] = Color.Maroon;
            // The defaults follow slot order: slot 2 starts Red, slot 5 Navy and so on. A packed
            // chooser overwrites the default of the slot it lands in.
            colorsTmp[1] = Color.Red;
            colorsTmp[2] = Color.Green;
            colorsTmp[3] = Color.Lime;
            colorsTmp[4] = Color.Navy;
            colorsTmp[5] = Color.Blue;
            colorsTmp[6] = Color.Purple;
            colorsTmp[7] = Color.Fuchsia;

            // displaycounter is both the number of shown choosers found so far and the next free
            // packed slot.
            int displaycounter = 0;
            int i;
            for (i = 0; i < 8; i++)
            {
                // Example: display types {0,2,0,0,1,0,0,0} copy chooser 2 to slot 0 and chooser 5
                // to slot 1, leaving displaycounter at 2.
                if (displayTypes[i] != 0)
                {
                    // displaycounter never exceeds i, so writing at index displaycounter never
                    // overwrites an entry that has not been copied yet.
                    colorsTmp[displaycounter] = colors[i];
                    offsetsTmp[displaycounter] = offsets[i];
                    scalesTmp[displaycounter] = scales[i];
                    displayTypesTmp[displaycounter] = displayTypes[i];
                    // Incremented only after the copy, so the slot written is the one counted
                    // before this chooser.
                    displaycounter++;
                }
            }
            // After the loop i is always 8, so this holds whenever fewer than eight channels are
            // shown. With zero shown channels, every slot is neutralized.
            if (i > displaycounter)
            {
                // The loop covers slots displaycounter to 7. With displaycounter 2 it runs six
                // times and clears slots 2 to 7. With 8 shown choosers this block is skipped.
                for (i = 0; i < 8 - displaycounter; i++)
                {
                    // neutralize
                    offsetsTmp[displaycounter + i] = 0.0;
                    // A scale of 0 is written here, so an unused slot carries no usable
                    // units-per-division value.
                    scalesTmp[displaycounter + i] = 0.0;
                    displayTypesTmp[displaycounter + i] = 0;
                }
            }

            // Horizontal cursors are read from Annotations[3] and [4], and ApplyTraceUiSettings
            // writes them back to the same indexes. The chart must keep those annotation positions
            // for saved files to load correctly.
            return new TraceUiSettings
            {
                Channel1_Color = colorsTmp[0],
                Channel1_yOffset = offsetsTmp[0],
                Channel1_yPerDiv = scalesTmp[0],
                Channel1_displayType = displayTypesTmp[0],
                                
                Channel2_Color = colorsTmp[1],
                Channel2_yOffset = offsetsTmp[1],
                Channel2_yPerDiv = scalesTmp[1],
                Channel2_displayType = displayTypesTmp[1],
                
                Channel3_Color = colorsTmp[2],
                Channel3_yOffset = offsetsTmp[2],
                Channel3_yPerDiv = scalesTmp[2],
                Channel3_displayType = displayTypesTmp[2],
                
                Channel4_Color = colorsTmp[3],
                Channel4_yOffset = offsetsTmp[3],
                Channel4_yPerDiv = scalesTmp[3],
                Channel4_displayType = displayTypesTmp[3],
                
                Channel5_Color = colorsTmp[4],
                Channel5_yOffset = offsetsTmp[4],
                Channel5_yPerDiv = scalesTmp[4],
                Channel5_displayType = displayTypesTmp[4],
                
                Channel6_Color = colorsTmp[5],
                Channel6_yOffset = offsetsTmp[5],
                Channel6_yPerDiv = scalesTmp[5],
                Channel6_displayType = displayTypesTmp[5],
                
                Channel7_Color = colorsTmp[6],
                Channel7_yOffset = offsetsTmp[6],
                Channel7_yPerDiv = scalesTmp[6],
                Channel7_displayType = displayTypesTmp[6],
                
                Channel8_Color = colorsTmp[7],
                Channel8_yOffset = offsetsTmp[7],
                Channel8_yPerDiv = scalesTmp[7],
                Channel8_displayType = displayTypesTmp[7],

                HorizontalCursor1 = chart1.Annotations[3].Y,
                HorizontalCursor2 = chart1.Annotations[4].Y,
                VerticalCursor1 = (int)nu_firstMarker.Value,
                VerticalCursor2 = (int)nu_secondMarker.Value,
                ViewSizeX = ViewSize,
                ViewPosX = ViewPos
            };
        }

        /// <summary>
        /// The packed channel order from ExtractTraceUiSettings is mapped back onto the shown
        /// choosers in chooser order, and hidden choosers keep their current color, scale and
        /// offset. Returns false if any assignment throws, and settings assigned before the
        /// failure stay applied.
        /// </summary>
        private bool ApplyTraceUiSettings(TraceUiSettings settings)
        {
            // success starts false, so an exception anywhere in the try makes the method return
            // false.
            bool success = false;
            try
            {
                // These arrays are indexed by packed slot, Channel1 at index 0, not by chooser
                // position.
                Color[] colors = { settings.Channel1_Color, settings.Channel2_Color, settings.Channel3_Color,
                    settings.Channel4_Color, settings.Channel5_Color, settings.Channel6_Color,
                    settings.Channel7_Color, settings.Channel8_Color };
                double[] factors = { settings.Channel1_yPerDiv, settings.Channel2_yPerDiv, settings.Channel3_yPerDiv,
                    settings.Channel4_yPerDiv, settings.Channel5_yPerDiv, settings.Channel6_yPerDiv,
                    settings.Channel7_yPerDiv, settings.Channel8_yPerDiv };
                double[] offsets = { settings.Channel1_yOffset, settings.Channel2_yOffset, settings.Channel3_yOffset,
                    settings.Channel4_yOffset, settings.Channel5_yOffset, settings.Channel6_yOffset,
                    settings.Channel7_yOffset, settings.Channel8_yOffset };
                // slot advances only for shown choosers, so the k-th shown chooser gets packed
                // slot k. With at most eight choosers it never passes 7. If more choosers are
                // shown now than when the settings were packed, the extra ones pick up neutralized
                // slots with scale 0 and the default colors.
                int slot = 0;
                for (int i = 0; i < 8; i++)
                {
                    // Choosers are visited in index order, the same order ExtractTraceUiSettings
                    // packs them in.
                    SignalChooser signalChooser = m_signalChoosers[i];
                    if (!signalChooser.ShowSeries)
                    {
                        // A hidden chooser consumes no slot, so the next shown chooser still gets
                        // the current slot.
                        continue;
                    }
                    // change line color, resize units/div and offset
                    signalChooser.SignalColor = colors[slot];
                    signalChooser.YAxisFactor = factors[slot];
                    signalChooser.YAxisOffset = offsets[slot];
                    slot++;
                }

                // HorizCursor positions
                chart1.Annotations[3].Y = settings.HorizontalCursor1;
                chart1.Annotations[4].Y = settings.HorizontalCursor2;

                // VertCursor positions
                nu_secondMarker.Value = (decimal)settings.VerticalCursor2;
                // A NumericUpDown throws if the value lies outside its Minimum and Maximum. The
                // exception is caught below, and the choosers and cursors already set stay
                // applied.
                nu_firstMarker.Value = (decimal)settings.VerticalCursor1;

                // zoom
                if (settings.ViewSizeX > 0.0)
                {
                    // A saved view size of 0 or less means no zoom was stored, and the current
                    // zoom is left as it is. UpdateZoomFields below runs in both cases.
                    SetZoom(settings.ViewPosX, settings.ViewSizeX);
                }
                // Refreshes the resolution text and frequency tooltip from the zoom now in effect.
                UpdateZoomFields();
                success = true;
            }
			catch (Exception)
			{
			    // Any exception from the assignments above ends here. The caller receives false.
			    success = false;
			}

			return success;
        }

        /// <summary>
        /// Asks for a target file, packs the current UI state and writes it through
        /// MultiDeviceScopeSettings.SaveSettings. Cancelling the dialog writes nothing.
        /// </summary>
        private void SaveSettings()
        {

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // Standalone settings files use the .isdtrs extension. LoadSettings(string)
                // expects MultiScopeSettings as the document root of such a file.
                dlg.Filter = "*.isdtrs|*.isdtrs";
                // Only an OK result writes a file. The using block disposes the dialog on both
                // paths.
                if(dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The UI settings are packed before the file is touched, so an exception
                        // here leaves any existing file in place.
                        TraceUiSettings uiSettings = ExtractTraceUiSettings();
                        // This call shows its own success or error box and reports write failures
                        // as false. The catch below gets exceptions it lets through, such as one
                        // from File.Delete.
                        MultiDeviceScopeSettings.SaveSettings(this, uiSettings, dlg.FileName);
                    }
                    catch (Exception exception)
                    {
                        string caption = "Save Scope Settings";
                        string message = "Error saving the scope settings:\n" + exception.Message;
                        // The form is the owner, so the box stays on top of this tool.
                        MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads a standalone settings file. A missing file, malformed XML or a missing
        /// MultiScopeSettings root surfaces as an exception and is shown here as an error box.
        /// </summary>
        private void LoadSettings(string filename)
        {
            try
            {
                // A null root node from the overload makes LoadSettings(XmlNode) throw when it
                // reads Sampling, which lands in this catch.
                MultiDeviceScopeSettings.LoadSettings(this, filename);
            }
            catch (Exception exception)
            {
                string caption = "Load Scope Settings";
                string message = "Error loading the scope settings:\n" + exception.Message;
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Loads the settings embedded in a trace file and shows no error box on failure.
        /// </summary>
        private void LoadSettingsForTrace(string filename)
        {
            try
            {
                XmlDocument traceFile = new XmlDocument();
                // XmlDocument.Load throws for a missing or malformed file, and that is swallowed
                // by the empty catch below as well.
                traceFile.Load(filename);
                // Trace files embed the settings under ISD_Toolbox_Trace/MultiScopeSettings. Any
                // failure, including a missing element, is silently ignored, so a trace without
                // settings still opens.
                MultiDeviceScopeSettings.LoadSettings(this, traceFile["ISD_Toolbox_Trace"]["MultiScopeSettings"]);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Nested in the form class, so its static methods can read and set the form's private
        /// controls and m_signalChoosers directly.
        /// </summary>
        public static class MultiDeviceScopeSettings
        {
            /// <summary>
            /// Adds a MultiScopeSettings element under ISD_Toolbox_Trace in an existing trace file
            /// and saves it in place. Returns false on any error, including a file without that
            /// root.
            /// </summary>
            public static bool AppendSettings(MultiDeviceScope multiDeviceScope, TraceUiSettings uiSettings,
                string filename)
            {

                // The whole existing trace file is loaded and later written back to the same path.
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(filename);
                    // If the file has no ISD_Toolbox_Trace root, parentNode is null, WriteXml
                    // fails on it and returns false, and the file is not saved.
                    XmlElement parentNode = document["ISD_Toolbox_Trace"];

                    // Each call appends a new MultiScopeSettings element and leaves any earlier
                    // one in place. The XmlNode indexer used when loading returns the first child
                    // with that name.
                    if (WriteXml(multiDeviceScope, uiSettings, parentNode))
                    {
                        // Saving happens only after WriteXml succeeded, so a failed write leaves
                        // the file on disk unchanged.
                        document.Save(filename);
                        return true;
                    }
                }
                catch
                {
                }

                return false;
            }

            /// <summary>
            /// Writes a standalone settings file with MultiScopeSettings as its root and shows a
            /// success or error box. Returns true only after the document was saved.
            /// </summary>
            public static bool SaveSettings(MultiDeviceScope multiDeviceScope, TraceUiSettings uiSettings,
                string filename)
            {

                // The existing file is deleted before the new document is written. If the save
                // then fails, the old file is already gone.
                if (File.Exists(filename))
                {
                    // File.Delete throws on an access error, and that exception is not caught
                    // here; it reaches the caller.
                    File.Delete(filename);
                }

                // No XML declaration is added; the saved document holds only the settings element
                // tree.
                XmlDocument document = new XmlDocument();

                // An empty XmlDocument is passed, so MultiScopeSettings becomes the document root
                // element.
                if (WriteXml(multiDeviceScope, uiSettings, document))
                {
                    try
                    {
                        // Save throws for a bad path or missing permission. That is caught below
                        // and reported with the error box.
                        document.Save(filename);
                        MessageBox.Show(@"The trace settings were written successfully.", @"Trace Settings",
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // The success box has already been shown before returning, so callers need
                        // not report success.
                        return true;
                    }
                    catch
                    {
                    }
                }
                // Reached when WriteXml returned false or the save threw.
                MessageBox.Show(@"Error writing the trace settings to a file.", @"Trace Settings",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            /// <summary>
            /// Builds the MultiScopeSettings element under parentElement. Returns false on any
            /// exception. The element is attached only at the end, so a failure leaves
            /// parentElement unchanged.
            /// </summary>
            private static bool WriteXml(MultiDeviceScope multiDeviceScope, TraceUiSettings uiSettings, XmlNode parentElement)
            {
                try
                {
                    // set up nodes (subnodes will be added at the end)
                    XmlDocument ownerDocument = parentElement.OwnerDocument ?? parentElement as XmlDocument;
                    // The ownerDocument expression above falls back to parentElement itself
                    // because an XmlDocument's own OwnerDocument is null. New elements must be
                    // created by that document before they can be appended to it.
                    XmlElement msScopeSettings = ownerDocument.CreateElement("MultiScopeSettings");

                    // Sampling
                    XmlElement samplingNode = ownerDocument.CreateElement("Sampling");

                    // Rate codes: 1 is the 125 µs option, 2 is 1 ms, and 3 is used for any other
                    // selection. LoadSettings maps them back with the same numbers.
                    if (multiDeviceScope.rb_125us.Checked)
                    {
                        // rb_125us wins if more than one button reads as checked, since it is
                        // tested first.
                        samplingNode.SetAttribute("rate", "1");
                    }
                    else if (multiDeviceScope.rb_1ms.Checked)
                    {
                        samplingNode.SetAttribute("rate", "2");
                    }
                    else
                    {
                        samplingNode.SetAttribute("rate", "3");
                    }

                    // The int cast drops any fractional part of the control's value, so 2.7 is
                    // stored as 2.
                    samplingNode.SetAttribute("subsampling", ((int)multiDeviceScope.nu_subSampling.Value).ToString());
                    samplingNode.SetAttribute("samples", ((int)multiDeviceScope.nu_sampleCount.Value).ToString());
                    msScopeSettings.AppendChild(samplingNode);

                    // triggering
                    XmlElement triggerNode = ownerDocument.CreateElement("Triggering");
                    // The selected tab index is stored as text and read back with Convert.ToInt32
                    // when loading.
                    triggerNode.SetAttribute("selected", multiDeviceScope.tabCtrlTriggering.SelectedIndex.ToString());

                    // The tab index selects the trigger mode. Tab 0 stores no attributes; only tab
                    // 2 stores a device.
                    switch (multiDeviceScope.tabCtrlTriggering.SelectedIndex)
                    {
                        case 0:
                            break;
                        // Tab 1 is the separate trigger: signal, slope, level and pretrigger are
                        // stored.
                        case 1:
                            // The signal is stored by SignalId. With no selection it stores 0,
                            // which on load is looked up as descriptor 0.
                            triggerNode.SetAttribute("signal",
                                multiDeviceScope.cb_triggerSignalSeparate.SelectedValue != null
                                    ? ((SignalDescriptor) multiDeviceScope.cb_triggerSignalSeparate.SelectedValue)
                                    .SignalId.ToString()
                                    : "0");
                            // A null Tag counts as rising, which matches the null checks used when
                            // loading.
                            triggerNode.SetAttribute("slope",
                                multiDeviceScope.btn_slopeSeparate.Tag == null ||
                                (bool) multiDeviceScope.btn_slopeSeparate.Tag
                                    ? "rising"
                                    : "falling");
                            // Level uses the current culture for both writing and reading, unlike
                            // yScale and yOffset below, which use the invariant culture.
                            triggerNode.SetAttribute("level",
                                multiDeviceScope.nu_triggerLevelSeparate.Value.ToString());
                            triggerNode.SetAttribute("pretrigger",
                                ((int) multiDeviceScope.cmb_pretriggerSeparate.Value).ToString());
                            break;
                        // Tab 2 is the single-event trigger. It stores the same four attributes
                        // plus the trigger device.
                        case 2:
                            triggerNode.SetAttribute("signal",
                                multiDeviceScope.cb_triggerSignalSingle.SelectedValue != null
                                    ? ((SignalDescriptor) multiDeviceScope.cb_triggerSignalSingle.SelectedValue)
                                    .SignalId.ToString()
                                    : "0");
                            triggerNode.SetAttribute("slope",
                                multiDeviceScope.btn_slopeSingleEvent.Tag == null ||
                                (bool) multiDeviceScope.btn_slopeSingleEvent.Tag
                                    ? "rising"
                                    : "falling");
                            triggerNode.SetAttribute("level",
                                multiDeviceScope.nu_triggerLevelSingle.Value.ToString());
                            triggerNode.SetAttribute("pretrigger",
                                ((int) multiDeviceScope.cmb_pretriggerSingle.Value).ToString());
                            // The device is stored by its ID, and 0 is written when nothing is
                            // selected.
                            triggerNode.SetAttribute("device",
                                multiDeviceScope.ddTrigDevice.SelectedValue != null
                                    ? ((Device) multiDeviceScope.ddTrigDevice.SelectedDevice).ID.ToString()
                                    : "0");
                            break;
                    }
                    // The Triggering element is appended even for tab 0, so loading always finds
                    // it.
                    msScopeSettings.AppendChild(triggerNode);

                    // Only enabled choosers are written, chooser N as SignalN. On load, SignalN
                    // goes to chooser N, and a chooser without an element is disabled.
                    int activeSignals = 1;
                    for (int i = 0; i < 8; i++)
                    {
                        SignalChooser signalChooser = multiDeviceScope.m_signalChoosers[i];
                        if (signalChooser.SignalEnabled)
                        {
                            // Element names follow chooser position, not a packed count, so
                            // chooser 3 is always Signal3 even when choosers 1 and 2 are disabled.
                            XmlElement signalElement = ownerDocument.CreateElement("Signal" + (i + 1));

                            // Always "True" here, since only enabled choosers reach this point.
                            // bool.ToString gives "True" or "False", which Convert.ToBoolean reads
                            // back.
                            signalElement.SetAttribute("enabled", signalChooser.SignalEnabled.ToString());
                            signalElement.SetAttribute("show", signalChooser.ShowSeries.ToString());
                            // A null SelectedSignal throws here, and the whole write then returns
                            // false.
                            signalElement.SetAttribute("signalId", signalChooser.SelectedSignal.SignalId.ToString());
                            // The display factor, not YAxisFactor, is stored, and it is written
                            // back to YAxisFactorDisplay when loading.
                            signalElement.SetAttribute("yScale",
                                signalChooser.YAxisFactorDisplay.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            signalElement.SetAttribute("yOffset",
                                signalChooser.YAxisOffset.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            msScopeSettings.AppendChild(signalElement);

                            ++activeSignals;
                        }
                    }

                    // TraceUiSettings adds its own children to the same element. ParseUiSettings
                    // reads them from the same root when loading.
                    uiSettings.SerializeSettings(msScopeSettings);

                    // Attaching last keeps the parent free of half-built settings when an earlier
                    // step throws.
                    parentElement.AppendChild(msScopeSettings);
                    // true only means the element tree was built and attached. Saving the document
                    // is the caller's job.
                    return true;
                }
                catch
                {
                }

                return false;
            }

            /// <summary>
            /// Applies sampling, triggering, signal choosers and then the packed UI settings, in
            /// that order. Exceptions in the sampling and trigger parts are not caught here and end
            /// the load, leaving the steps already done applied. Each signal chooser has its own
            /// try.
            /// </summary>
            public static void LoadSettings(MultiDeviceScope multiDeviceScope, XmlNode rootNode)
            {
                // The indexer returns null when Sampling is missing, and the GetAttribute call
                // below then throws.
                XmlElement samplingNode = rootNode["Sampling"];
                // Convert.ToInt32 throws on a missing or non-numeric rate. Rates outside 1 to 3
                // leave the radio buttons unchanged.
                int sampleRate = Convert.ToInt32(samplingNode.GetAttribute("rate"));
                switch (sampleRate)
                {
                    case 1:
                        multiDeviceScope.rb_125us.Checked = true;
                        break;
                    case 2:
                        multiDeviceScope.rb_1ms.Checked = true;
                        break;
                    case 3:
                        multiDeviceScope.rb_10ms.Checked = true;
                        break;
                }

                // NumericUpDown throws for a value outside its range, which stops the load here.
                // Its range is not widened first.
                multiDeviceScope.nu_subSampling.Value = Convert.ToDecimal(samplingNode.GetAttribute("subsampling"));
                multiDeviceScope.nu_sampleCount.Value = Convert.ToDecimal(samplingNode.GetAttribute("samples"));

                XmlElement triggerNode = rootNode["Triggering"];
                // The tab change happens before the trigger fields are filled, so those fields are
                // set on the now selected tab.
                multiDeviceScope.tabCtrlTriggering.SelectedIndex =
                    Convert.ToInt32(triggerNode.GetAttribute("selected"));
                SignalDescriptor selectedSignal;
                // The switch reads the index actually set on the control, not the raw attribute.
                switch (multiDeviceScope.tabCtrlTriggering.SelectedIndex)
                {
                    case 0:
                        break;
                    // Tab 1 restores the separate trigger fields.
                    case 1:
                        // signal
                        selectedSignal =
                            TraceControl.GetTraceControl(multiDeviceScope.Device)
                                .GetDescriptor(Convert.ToUInt32(triggerNode.GetAttribute("signal")));
                        // The trigger signal is matched by SignalId. If no item matches, the
                        // previous selection is kept. A null descriptor would throw and abort the
                        // rest of the load.
                        for (int i = 0; i < multiDeviceScope.cb_triggerSignalSeparate.Items.Count; ++i)
                        {
                            // The loop does not stop at the first match, so if several items share
                            // the SignalId the last one stays selected.
                            if (((SignalDescriptor) multiDeviceScope.cb_triggerSignalSeparate.Items[i]).SignalId ==
                                selectedSignal.SignalId)
                            {
                                multiDeviceScope.cb_triggerSignalSeparate.SelectedIndex = i;
                            }
                        }

                        // slope
                        if (triggerNode.GetAttribute("slope").Equals("rising"))
                        {
                            // Each click is assumed to change the Tag state. The loop stops once
                            // the wanted slope is reached, and at most three clicks are tried.
                            for (int i = 0; i < 3; i++)
                            {
                                // Example: Tag is false and the wanted slope is rising. The first
                                // pass clicks, the handler sets Rising and Tag true, and the
                                // second pass breaks. A null Tag counts as already rising, as when
                                // saving.
                                if (multiDeviceScope.btn_slopeSeparate.Tag == null ||
                                    (bool) multiDeviceScope.btn_slopeSeparate.Tag)
                                {
                                    break;
                                }
                                multiDeviceScope.btn_slopeSeparate.PerformClick();
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                // Here a null Tag counts as rising and so needs a click. From null
                                // and Rising state one click gives falling with Tag false.
                                if (multiDeviceScope.btn_slopeSeparate.Tag != null &&
                                    !(bool) multiDeviceScope.btn_slopeSeparate.Tag)
                                {
                                    break;
                                }
                                multiDeviceScope.btn_slopeSeparate.PerformClick();
                            }
                        }

                        // level
                        multiDeviceScope.nu_triggerLevelSeparate.Value =
                            Convert.ToDecimal(triggerNode.GetAttribute("level"));

                        // pretrigger
                        multiDeviceScope.cmb_pretriggerSeparate.Value =
                            Convert.ToDecimal(triggerNode.GetAttribute("pretrigger"));

                        break;
                    // Tab 2 restores the single-event trigger, including the device dropdown.
                    case 2:
                        // signal
                        selectedSignal =
                            TraceControl.GetTraceControl(multiDeviceScope.Device)
                                .GetDescriptor(Convert.ToUInt32(triggerNode.GetAttribute("signal")));
                        // Same SignalId matching as for the separate trigger, against the
                        // single-event list.
                        for (int i = 0; i < multiDeviceScope.cb_triggerSignalSingle.Items.Count; ++i)
                        {
                            if (((SignalDescriptor) multiDeviceScope.cb_triggerSignalSingle.Items[i]).SignalId ==
                                selectedSignal.SignalId)
                            {
                                multiDeviceScope.cb_triggerSignalSingle.SelectedIndex = i;
                            }
                        }

                        // slope
                        if (triggerNode.GetAttribute("slope").Equals("rising"))
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                // Same slope stepping as above, using the single-event button and
                                // its Tag.
                                if (multiDeviceScope.btn_slopeSingleEvent.Tag == null ||
                                    (bool) multiDeviceScope.btn_slopeSingleEvent.Tag)
                                {
                                    break;
                                }
                                multiDeviceScope.btn_slopeSingleEvent.PerformClick();
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                if (multiDeviceScope.btn_slopeSingleEvent.Tag != null &&
                                    !(bool) multiDeviceScope.btn_slopeSingleEvent.Tag)
                                {
                                    break;
                                }
                                multiDeviceScope.btn_slopeSingleEvent.PerformClick();
                            }
                        }

                        // level
                        multiDeviceScope.nu_triggerLevelSingle.Value =
                            Convert.ToDecimal(triggerNode.GetAttribute("level"));

                        // pretrigger
                        multiDeviceScope.cmb_pretriggerSingle.Value =
                            Convert.ToDecimal(triggerNode.GetAttribute("pretrigger"));

                        // device
                        for (int i = 0; i < multiDeviceScope.ddTrigDevice.Items.Count; ++i)
                        {
                            // The stored ID is parsed again on each pass. As with the signal, the
                            // last matching item stays selected.
                            if (((Device) multiDeviceScope.ddTrigDevice.Items[i]).ID ==
                                Convert.ToInt32(triggerNode.GetAttribute("device")))
                            {
                                multiDeviceScope.ddTrigDevice.SelectedIndex = i;
                            }
                        }

                        break;
                }


                // A missing SignalN element disables that chooser. A malformed one throws inside
                // this try, and earlier assignments to the same chooser remain applied.
                for (int i = 0; i < 8; i++)
                {
                    try
                    {
                        // Signal elements are looked up by chooser position, matching the names
                        // WriteXml used.
                        XmlElement signalElement = rootNode["Signal" + (i + 1)];

                        SignalChooser signalChooser = multiDeviceScope.m_signalChoosers[i];
                        if (signalElement == null)
                        {
                            // A chooser with no stored element is disabled, so choosers enabled
                            // before loading do not stay active.
                            signalChooser.SignalEnabled = false;
                            continue;
                        }
                        signalChooser.SignalEnabled = Convert.ToBoolean(signalElement.GetAttribute("enabled"));
                        signalChooser.ShowSeries = Convert.ToBoolean(signalElement.GetAttribute("show"));
                        // Descriptors are resolved on the tool's own Device by the saved SignalId.
                        signalChooser.SelectedSignal =
                            TraceControl.GetTraceControl(multiDeviceScope.Device)
                                .GetDescriptor(Convert.ToUInt32(signalElement.GetAttribute("signalId")));
                        // Invariant culture matches the writer, so a value such as 0.5 reads the
                        // same under any locale.
                        signalChooser.YAxisFactorDisplay =
                            Convert.ToDouble(signalElement.GetAttribute("yScale"), System.Globalization.CultureInfo.InvariantCulture);
                        signalChooser.YAxisOffset =
                            Convert.ToDouble(signalElement.GetAttribute("yOffset"), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }

                // A fresh TraceUiSettings is filled only from this root node.
                TraceUiSettings uiSettings = new TraceUiSettings();
                // The packed UI settings are applied last, so their colors, scales and offsets
                // override the values set from the Signal elements.
                if (uiSettings.ParseUiSettings(rootNode))
                {
                    // The result of ApplyTraceUiSettings is ignored, so a partial apply is not
                    // reported.
                    multiDeviceScope.ApplyTraceUiSettings(uiSettings);
                }
            }

            /// <summary>
            /// Loads a file whose root element is MultiScopeSettings and passes that element on.
            /// </summary>
            public static void LoadSettings(MultiDeviceScope multiDeviceScope, string filename)
            {
                XmlDocument document = new XmlDocument();
                // Load throws for a missing or malformed file. The exception reaches the
                // form-level LoadSettings, which shows it.
                document.Load(filename);
                // Expects MultiScopeSettings as the document root. Trace files keep it nested and
                // are loaded through LoadSettingsForTrace instead.
                var node = document["MultiScopeSettings"];

                // A file with another root gives a null node here, and the overload then throws
                // when it reads Sampling.
                LoadSettings(multiDeviceScope, node);
            }
        }
    }
}
