/*
 * Reads and writes a cam switch configuration as XML. Parse builds a DigitalCamSwitch from a
 * file's root element, its compensation values and one switch per child of Switches. Serialize
 * writes a configuration using the same element and attribute names. Both report failure as a bool
 * instead of throwing, and Parse hands back null on every failure path, never a partly filled
 * object.
 */
#region Using directives
using System;
using System.Xml;
using System.Globalization;
using System.IO;
#endregion

namespace Dorrevia.Toolbox.DigitalCamSwitch
{
	internal static class DcsIO
	{
		/// <summary>
		/// Returns true with dcs filled only when the whole file parses; a missing file, an unknown
		/// enum text or any exception (missing element, unparsable number) gives false and a null
		/// dcs.
		/// </summary>
		public static bool Parse(string filepath, out DigitalCamSwitch dcs)
		{
			dcs = null;

			if (!File.Exists(filepath))
				return false;

			XmlDocument doc = new XmlDocument();

			try
			{
				doc.Load(filepath);
				dcs = new DigitalCamSwitch();

				// If the root or a compensation element is absent, the indexer yields null and the
				// next dereference throws, which the catch turns into false.
				XmlElement dcsNode = doc["DigitalCamSwitch"];

				// Converted with the current culture, e.g. "250" gives 250; an empty or fractional
				// text throws and ends in false.
				dcs.OnCompensation = Convert.ToInt32(dcsNode["OnCompensation"].InnerText);
				dcs.OffCompensation = Convert.ToInt32(dcsNode["OffCompensation"].InnerText);

				XmlElement switchNode = dcsNode["Switches"];

				string unit = switchNode.GetAttribute("Unit");

				// Matching is exact and case-sensitive, so "user" or a missing attribute
				// (GetAttribute returns an empty string) is rejected.
				if (unit.Equals("User"))
				{
					dcs.PositionUnit = eDcsPositionUnit.eDcsPositionUnit_user;
				}
				else if (unit.Equals("Revolutions"))
				{
					dcs.PositionUnit = eDcsPositionUnit.eDcsPositionUnit_revolutions;
				}
				else
				{
					dcs = null;

					return false;
				}

				// Parsed with the invariant culture so "0.5" reads the same on any machine,
				// matching how Serialize writes it; an empty attribute throws and ends in false.
				dcs.Hysteresis = Convert.ToSingle(switchNode.GetAttribute("Hysteresis"), CultureInfo.InvariantCulture);

				// Each child of Switches becomes one switch, in document order; element names are
				// not checked, and a child that is not an element, such as an XML comment, fails
				// the cast and ends in false.
				foreach (XmlElement element in switchNode.ChildNodes)
				{
					SwitchInstance instance = new SwitchInstance();

					string axisDirection = element.GetAttribute("AxisDirection");

					// Only three directions are accepted, so eDcsAxisDirection_none can never come
					// out of a file.
					if (axisDirection.Equals("Positive"))
					{
						instance.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_positive;
					}
					else if (axisDirection.Equals("Negative"))
					{
						instance.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_negative;
					}
					else if (axisDirection.Equals("Both"))
					{
						instance.AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both;
					}
					else
					{
						dcs = null;

						return false;
					}

					string switchType = element.GetAttribute("CamSwitchMode");

					// The mode picks the second attribute: LastOnPosition fills OffPosition for
					// Position, Duration fills OffTime for Time; the unused one stays at 0.
					if (switchType.Equals("Position"))
					{
						instance.SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_position;

						// Parsed as whole numbers; a fraction such as "12.5" throws and the parse
						// returns false.
						instance.OnPosition = Convert.ToInt32(element.GetAttribute("FirstOnPosition"));
						instance.OffPosition = Convert.ToInt32(element.GetAttribute("LastOnPosition"));
					}
					else if (switchType.Equals("Time"))
					{
						instance.SwitchType = eDcsCamSwitchMode.eDcsCamSwitchMode_time;

						instance.OnPosition = Convert.ToInt32(element.GetAttribute("FirstOnPosition"));
						instance.OffTime = Convert.ToInt32(element.GetAttribute("Duration"));
					}
					else
					{
						dcs = null;

						return false;
					}

					dcs.Switches.Add(instance);
				}

				return true;
			}
			catch
			{
				// Any exception from loading or conversion lands here; dcs is reset so the caller
				// never sees a partly built object.
				dcs = null;

				return false;
			}
		}

		/// <summary>
		/// Builds the whole document in memory and saves only at the end, so any rejection before
		/// Save leaves the target file untouched.
		/// </summary>
		public static bool Serialize(DigitalCamSwitch dcs, string filepath)
		{
			XmlDocument doc = new XmlDocument();

			if (dcs == null)
				return false;

			// Null or an empty switch list returns false and writes nothing.
			if (dcs.Switches.Count == 0)
				return false;

			doc.AppendChild(doc.CreateXmlDeclaration("1.0", null, null));

			XmlElement dcsNode = doc.CreateElement("DigitalCamSwitch");

			// This version attribute is written but Parse never reads it.
			dcsNode.SetAttribute("version", "0.0.0.1");

			XmlElement onCompensation = doc.CreateElement("OnCompensation");
			XmlElement offCompensation = doc.CreateElement("OffCompensation");

			onCompensation.AppendChild(doc.CreateTextNode(dcs.OnCompensation.ToString()));
			offCompensation.AppendChild(doc.CreateTextNode(dcs.OffCompensation.ToString()));

			dcsNode.AppendChild(onCompensation);
			dcsNode.AppendChild(offCompensation);

			XmlElement switchRootNode = doc.CreateElement("Switches");

			// Any unit other than user is written as Revolutions.
			switchRootNode.SetAttribute("Unit", (dcs.PositionUnit == eDcsPositionUnit.eDcsPositionUnit_user) ? "User" : "Revolutions");
			switchRootNode.SetAttribute("Hysteresis", dcs.Hysteresis.ToString(CultureInfo.InvariantCulture));

			foreach (var item in dcs.Switches)
			{
				XmlElement switchNode = doc.CreateElement("Switch");		

				string axisDirection;

				// eDcsAxisDirection_none or any other unlisted value aborts the whole save with
				// false, even after earlier switches were built.
				switch (item.AxisDirection)
				{
					case eDcsAxisDirection.eDcsAxisDirection_positive:
						axisDirection = "Positive";
						break;
					case eDcsAxisDirection.eDcsAxisDirection_negative:
						axisDirection = "Negative";
						break;
					case eDcsAxisDirection.eDcsAxisDirection_both:
						axisDirection = "Both";
						break;
					default:
						return false;
				}

				if (item.SwitchType == eDcsCamSwitchMode.eDcsCamSwitchMode_position)
				{
					switchNode.SetAttribute("CamSwitchMode", "Position");

					switchNode.SetAttribute("FirstOnPosition", item.OnPosition.ToString());
					switchNode.SetAttribute("LastOnPosition", item.OffPosition.ToString());
					switchNode.SetAttribute("AxisDirection", axisDirection);
				}
				else
				{
					// Any mode other than position is written as Time, with Duration taken from
					// OffTime instead of LastOnPosition.
					switchNode.SetAttribute("CamSwitchMode", "Time");

					switchNode.SetAttribute("FirstOnPosition", item.OnPosition.ToString());
					switchNode.SetAttribute("Duration", item.OffTime.ToString());
					switchNode.SetAttribute("AxisDirection", axisDirection);
				}

				switchRootNode.AppendChild(switchNode);
			}

			dcsNode.AppendChild(switchRootNode);

			doc.AppendChild(dcsNode);

			try
			{
				// Save errors, such as a missing directory or denied access, are caught and
				// reported as false.
				doc.Save(filepath);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
