/*
 * Bit flags marking a parameter concealed and assigning it to groups; FirstGroup | ThirdGroup is
 * 10, and Encoder11VGroup sits apart at bit 30 (1073741824).
 */
using System;

namespace Dorrevia.Common.ConfigurationParameter.ConfigParam
{
    [Flags]
    public enum enumConfigOptionsAttributesParam
    {
        NoGroups = 0,
        Concealed = 1,
        FirstGroup = 2,
        SecondGroup = 4,
        ThirdGroup = 8,
        FourthGroup = 16,
        FifthGroup = 32,
        SixthGroup = 64,
        SeventhGroup = 128,
        EighthGroup = 256,
        NinthGroup = 512,
        Encoder11VGroup = 1073741824
    }
}
