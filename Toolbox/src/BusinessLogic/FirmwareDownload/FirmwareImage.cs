/*
 * Abstract base that describes a loaded firmware image: its version numbers, state, size,
 * application and software type, and a lookup of version entries by object index that each format
 * supplies. The public constructor fills the common fields and marks the image valid. The
 * protected constructor chains to it and also sets a SoftwareType.
 */
using System;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    public abstract class FirmwareImage
    {
        public abstract string GetVersionEntryAtIndex(ushort index, ushort subindex);

        public bool IsValid { get; protected set; }

        public string Filename { get; protected set; }

        public FirmwareVersion FirmwareVersion { get; protected set; }

        public DateTime Date { get; protected set; }

        public string Version
        {
            get
            {
                // This relies on FirmwareVersion being set, which both constructors do.
                return FirmwareVersion.ToString();
            }
        }

        public FirmwareState State { get; protected set; }

        public string FirmwareStateString
        {
            get
            {
                return EnumHelper.GetDescription(State);
            }
        }

        public uint LengthInBytes { get; protected set; }

        public ushort ApplicationType { get; protected set; }

        public SoftwareType SoftwareType { get; protected set; }

        public ushort VersionLow { get; protected set; }

        public ushort VersionHigh { get; protected set; }

        public ushort VersionBeta { get; protected set; }

        public FirmwareImage(string filename, ushort applicationType, FirmwareState state, ushort versionLow, ushort versionHigh, ushort patch, string identifier, uint lengthInBytes)
        {
            Filename = filename;
            // Note the argument order: versionHigh comes first here, then versionLow, then patch;
            // the same patch value is also kept as VersionBeta below.
            FirmwareVersion = new FirmwareVersion(versionHigh, versionLow, patch, identifier);
            FirmwareVersion.ApplicationTypeCode = applicationType;
            // Date stays at MinValue unless a subclass later reads a date from the package.
            Date = DateTime.MinValue;
            State = state;
            IsValid = true;
            LengthInBytes = lengthInBytes;
            ApplicationType = applicationType;
            VersionLow = versionLow;
            VersionHigh = versionHigh;
            VersionBeta = patch;
        }

        /// <summary>
        /// For images that carry a software type (COFF): the type code and whether it is a basic image.
        /// </summary>
        protected FirmwareImage(string filename, ushort applicationType, ushort softwareType, bool basic, FirmwareState state, ushort versionLow, ushort versionHigh, ushort beta, uint lengthInBytes)
            : this(filename, applicationType, state, versionLow, versionHigh, beta, string.Empty, lengthInBytes)
        {
            // The first flag is true only for internal or external RAM applications, so a
            // ciIsFlashApp image gets false; the identifier is always empty on this path.
            SoftwareType = new SoftwareType(state == FirmwareState.ciIsIntRamApp || state == FirmwareState.ciIsExtRamApp, basic, softwareType);
        }
    }
}
