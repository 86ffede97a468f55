/*
 * Wraps a DeviceInfo with two indexes and an optional parent link, and derives firmware numbers
 * and a validity flag from the device's manufacturer software version string. Nodes form a tree
 * through parent. Each node builds fullPath once, in its constructor, by walking up that chain.
 * The version getters re-split and re-parse the string on every read, so they follow any change to
 * that string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    public class EplNode
    {
        public ushort absoluteIndex { get; private set; }
        public ushort relativeIndex { get; private set; }
        public List<EplNode> fullPath { get; private set; }
        public DeviceInfo devInfo { get; private set; }
        public EplNode parent { get; private set; }

        /// <summary>
        /// Parses the hex digits after the first "0x" in the version string, e.g. "V2.1 0x1A" gives
        /// 0x1A (26). A null string, no "0x", any trailing non-hex text or more than four hex
        /// digits all give 0, because TryParse leaves retVal at 0 on failure.
        /// </summary>
        public ushort applicationType
        {
            get
            {
                ushort retVal = 0;
                if (devInfo.manufactSwVersString != null)
                {
                    if (devInfo.manufactSwVersString.Contains("0x"))
                    {
                        ushort.TryParse(devInfo.manufactSwVersString.Substring(devInfo.manufactSwVersString.IndexOf("0x") + 2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out retVal);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Takes the text before the first dot as a decimal number, e.g. "2.4.1" gives 2. Unlike
        /// applicationType, this getter reads manufactSwVersString without a null check.
        /// </summary>
        public ushort majorFwVer
        {
            get
            {
                ushort retVal = 0;
                if (devInfo.manufactSwVersString.Split('.').Length > 0)
                {
                    if (ushort.TryParse(devInfo.manufactSwVersString.Split('.')[0], out retVal))
                    {
                        return retVal;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Second dot-separated field, e.g. "2.4.1" gives 4, "2" gives 0 because there is no second
        /// field, and "2.x" gives 0 because the parse fails.
        /// </summary>
        public ushort minorFwVer
        {
            get
            {
                ushort retVal = 0;
                if (devInfo.manufactSwVersString.Split('.').Length > 1)
                {
                    if (ushort.TryParse(devInfo.manufactSwVersString.Split('.')[1], out retVal))
                    {
                        return retVal;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Third dot-separated field, e.g. "2.4.1" gives 1, and "2.4" gives 0.
        /// </summary>
        public ushort betaFwVer
        {
            get
            {
                ushort retVal = 0;
                if (devInfo.manufactSwVersString.Split('.').Length > 2)
                {
                    if (ushort.TryParse(devInfo.manufactSwVersString.Split('.')[2], out retVal))
                    {
                        return retVal;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool isDam
        {
            get
            {
                if (devInfo.productCode != 0x05) return false;
                else return true;
            }
        }

        /// <summary>
        /// False only for a product code 0x05 device whose major and minor numbers are both low,
        /// e.g. "1.4" gives false and "1.6" gives true. Devices with any other product code always
        /// count as valid.
        /// </summary>
        public bool hasValidSwVr
        {
            get
            {
                bool retVal = true;
                if (isDam && (majorFwVer < 2 && minorFwVer < 5)) return false;
                return retVal;
            }
        }
        /// <summary>
        /// Root node whose relative index equals its absolute index; fullPath stays empty.
        /// </summary>
        public EplNode(DeviceInfo devInfo, ushort absoluteIndex)
        {
            parent = null;
            this.devInfo = devInfo;
            fullPath = new List<EplNode>();
            this.absoluteIndex = absoluteIndex;
            this.relativeIndex = absoluteIndex;
        }

        public EplNode(DeviceInfo devInfo, ushort absoluteIndex, ushort relativeIndex)
        {
            parent = null;
            this.devInfo = devInfo;
            fullPath = new List<EplNode>();
            this.absoluteIndex = absoluteIndex;
            this.relativeIndex = relativeIndex;
        }

        /// <summary>
        /// fullPath lists the ancestors from the root down to the direct parent, without this node.
        /// For root R, child C and grandchild G, G.fullPath is [R, C]. The parent argument must not
        /// be null, because the loop reads fullPath[0].parent straight away.
        /// </summary>
        public EplNode(EplNode parent, DeviceInfo devInfo, ushort absoluteIndex, ushort lineRelativeIndex)
        {
            this.parent = parent;
            this.devInfo = devInfo;
            fullPath = new List<EplNode>();
            fullPath.Add(parent);
            // Each pass inserts the current first entry's parent at the front, so the loop stops
            // once the root is at index 0.
            while (fullPath.ElementAt(0).parent != null)
            {
                fullPath.Insert(0, fullPath.ElementAt(0).parent);
            }

            this.absoluteIndex = absoluteIndex;
            this.relativeIndex = lineRelativeIndex;
        }
    }
}
