/*
 * Holds a firmware version (major, minor, patch, an identifier and a unique id) together with the
 * application type code it belongs to. Values come from the constructors, from UpdateFromDevice
 * reading subindices of object 0x4000 on an online device, or from UpdateFromVersionXml reading a
 * Package element. Setting ApplicationTypeCode also refreshes the type names through DeviceManager
 * and ApplicationTypes. Both updates, VersionString, Equals, GetHashCode and CompareTo take
 * m_atomicityLock. The orderings rank major, then minor, then patch, and only Equals also compares
 * the identifier.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Dorrevia.Toolbox.BusinessLogic.EPL;


namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Instances are compared by application type and version numbers. CompareTo and the comparison
    /// operators both compare Patch.
    /// </summary>
    public class FirmwareVersion : MarshalByRefObject, IComparable
    {
        #region Private memebers

        /// <summary>
        /// Held while the update methods write the fields together, and while VersionString,
        /// Equals, GetHashCode and CompareTo read them, so these readers see this instance's fields
        /// from a single update.
        /// </summary>
        private object m_atomicityLock = new object();

        #region PDM Objects

        /// <summary>
        /// Object dictionary index and subindices where a device reports its version; subindex 1
        /// (application type) has no multiplexer in this class.
        /// </summary>
        public const UInt16 VERSION_INDEX = 0x4000;
        public const byte APP_TYPE_SUBINDEX = 1;
        public const byte MAJOR_SUBINDEX = 2;
        public const byte MINOR_SUBINDEX = 3;
        public const byte PATCH_SUBINDEX = 4;
        public const byte IDENT_SUBINDEX = 5;

        /// <summary>
        /// Shared read addresses for the usual layout; UpdateFromDevice builds its own addresses
        /// for the alternate layout.
        /// </summary>
        private static readonly ODMultiplexer majorMux = new ODMultiplexer(VERSION_INDEX, MAJOR_SUBINDEX);
        private static readonly ODMultiplexer minorMux = new ODMultiplexer(VERSION_INDEX, MINOR_SUBINDEX);
        private static readonly ODMultiplexer patchMux = new ODMultiplexer(VERSION_INDEX, PATCH_SUBINDEX);
        private static readonly ODMultiplexer identMux = new ODMultiplexer(VERSION_INDEX, IDENT_SUBINDEX);

        #endregion

        private ushort m_applicationTypeCode;
        private bool m_isFullValid;

        #endregion

        #region Public properties

        public ushort Major { get; private set; }

        public ushort Minor { get; private set; }

        public ushort Patch { get; private set; }

        public string VersionIdentifier { get; private set; }

        public string UniqueId { get; private set; }

        /// <summary>
        /// The setter first asks DeviceManager to read the application and software type tables,
        /// then looks up both names for the code. The lookup's result flag and device type are
        /// discarded; DeviceType recomputes the device type from the code on each read.
        /// </summary>
        public ushort ApplicationTypeCode
        {
            get { return m_applicationTypeCode; }
            set 
            {
                DeviceManager.Instance.ReadApplicationAndSoftwareTypes();
                m_applicationTypeCode = value;
                string appTypeName;
                string appTypeShortName;
                enumDeviceType deviceType;
                ApplicationTypes.TryGetApplicationType(value, out appTypeName, out appTypeShortName, out deviceType);
                this.ApplicationTypeName = appTypeName;
                this.ApplicationTypeShortName = appTypeShortName;
            }
        }

        public enumDeviceType DeviceType
        {
            get { return ApplicationTypes.GetDeviceType(m_applicationTypeCode); }
        }

        public string ApplicationTypeName { get; private set; }

        public string ApplicationTypeShortName { get; private set; }

        /// <summary>
        /// The software type of the firmware, or null while the device has reported none.
        /// </summary>
        public SoftwareType SoftwareType { get; internal set; }

        public bool IsMajorValid { get; set; }

        /// <summary>
        /// Setting this to true also sets IsMajorValid; setting it to false leaves IsMajorValid
        /// unchanged.
        /// </summary>
        internal bool IsFullValid
        {
            get { return m_isFullValid; }
            set 
            {
                this.m_isFullValid = value;
                if (value)
                    this.IsMajorValid = true;
            }
        }

        /// <summary>
        /// Formats Major.Minor.Patch and appends a dash plus the identifier when it holds anything
        /// besides NUL characters. For example, 2.1.3 with identifier rc gives 2.1.3-rc, while an
        /// all-NUL identifier gives 2.1.3. The identifier is appended unmodified.
        /// </summary>
        public string VersionString
        {
            get
            {
                lock (m_atomicityLock)
                {
                    return string.Format("{0}.{1}.{2}{3}", Major, Minor, Patch, (string.IsNullOrEmpty(VersionIdentifier.Replace("\0", string.Empty))) ? string.Empty : "-" + VersionIdentifier);
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gives version 1.0.0 with an empty identifier and unique id. The application type code
        /// stays 0 and its names stay unset, because the setter never runs.
        /// </summary>
        public FirmwareVersion()
            : this(1)
        {
        }

        public FirmwareVersion(ushort major)
            : this(major, 0, 0)
        {
        }

        public FirmwareVersion(ushort major, ushort minor, ushort patch)
            : this(major, minor, patch, string.Empty)
        {
        }

        public FirmwareVersion(ushort major, ushort minor, ushort patch, string ident)
        {
            this.Major = major;
            this.Minor = minor;
            this.Patch = patch;
            this.VersionIdentifier = ident;
            this.UniqueId = string.Empty;
        }

        /// <summary>
        /// Refreshes the version from an online device and leaves the application type alone.
        /// Nothing changes when the device is null or not online, when any read fails, or, with
        /// checkMajorConsistency, when the read major differs from the stored one.
        /// </summary>
        internal bool UpdateFromDevice(Device device, bool checkMajorConsistency)
        {
            if (device == null)
            {
                return false;
            }

            if (DeviceManager.Instance.DeviceOnlineState(device) != OnlineState.online)
                return false;

            ushort major, minor = 0, patch = 0;
            string ident = string.Empty;
            // ReadSync returning 0 counts as a successful read.
            bool success = (device.ReadSync(majorMux, out major) == 0);

            // When the major reads as 31, or the application type code is 1040 or 1056, the
            // alternate layout is used: major is forced to 2, minor comes from subindex 4 and
            // patch from subindex 5, and the identifier stays empty.
            if (success && (major == 31 || this.ApplicationTypeCode == 1040 || this.ApplicationTypeCode == 1056))
            {
                major = 2;
                success &= (device.ReadSync(new ODMultiplexer(VERSION_INDEX, 4), out minor) == 0)
                        && (device.ReadSync(new ODMultiplexer(VERSION_INDEX, 5), out patch) == 0);
            }
            else
            {
                // After a failed major read, &= still performs these reads but success stays
                // false; among them, && stops at the first failure.
                success &= (device.ReadSync(minorMux, out minor) == 0)
                        && (device.ReadSync(patchMux, out patch) == 0)
                        && (device.ReadSync(identMux, out ident) == 0);
            }

            if (!success)
                return false;

            // The comparison uses the major after it has been forced to 2, so a stored Major of 2
            // matches a device that reports 31.
            if (checkMajorConsistency && (major != this.Major))
            {
                return false;
            }

            // All four fields change together with the validity flag, so a locked reader never
            // sees a mix of old and new values.
            lock (m_atomicityLock)
            {
                this.Major = major;
                this.Minor = minor;
                this.Patch = patch;
                this.VersionIdentifier = ident;
                this.IsFullValid = true;
            }
            return true;
        }

        /// <summary>
        /// Reads version data from the Package child of xml. Each field is parsed on its own; a
        /// missing or malformed one gets 0 or an empty string and clears success, which ends up in
        /// IsFullValid. Only a failure to read xml itself returns false; otherwise the result is
        /// true, even when Package is absent.
        /// </summary>
        internal bool UpdateFromVersionXml(XElement xml)
        {
            bool success = true;
            ushort appType;
            ushort major, minor, patch;
            string ident;
            string commitHash;

            XElement package;
            try
            {
                package = xml.Element("Package");
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                string appTypeString = package.Element("AppType").Value;
                // AppType may be decimal or hexadecimal: 0x0410 loses its prefix and is parsed in
                // base 16 to 1040, while 1040 is parsed as decimal.
                if (appTypeString.Contains("0x"))
                    appType = Convert.ToUInt16(appTypeString.Replace("0x",""), 16);     // hexadecimal format
                else
                    appType = Convert.ToUInt16(appTypeString);
            }
            catch (Exception)
            {
                appType = 0;
                success = false;
            }

            try
            {
                major = Convert.ToUInt16(package.Element("Major").Value);
            }
            catch
            {
                major = 0;
                success = false;
            }

            try
            {
                minor = Convert.ToUInt16(package.Element("Minor").Value);
            }
            catch
            {
                minor = 0;
                success = false;
            }

            // With major 2 the patch comes from the Beta element, and the identifier and commit
            // hash are left empty. A major that failed to parse is 0 and takes the other branch.
            if (major == 0x2)
            {   //Magic to retrieve the patch level from old firmware files!
                try
                {
                    patch = Convert.ToUInt16(package.Element("Beta").Value);
                }
                catch
                {
                    patch = 0;
                    success = false;
                }
                ident = string.Empty;
                commitHash = string.Empty;
            }
            else
            {
                try
                {
                    patch = Convert.ToUInt16(package.Element("Patch").Value);
                }
                catch
                {
                    patch = 0;
                    success = false;
                }

                try
                {
                    ident = package.Element("IdentSeq").Value;
                }
                catch
                {
                    ident = string.Empty;
                    success = false;
                }

                try
                {
                    commitHash = package.Element("CommitHash").Value;
                }
                catch
                {
                    commitHash = string.Empty;
                    success = false;
                }
            }

            // Assigning ApplicationTypeCode runs its setter, so the type-name lookup happens while
            // the lock is held. When success is false, IsMajorValid keeps its previous value.
            lock (m_atomicityLock)
            {
                this.ApplicationTypeCode = appType;
                this.Major = major;
                this.Minor = minor;
                this.Patch = patch;
                this.VersionIdentifier = ident;
                this.UniqueId = commitHash;
                this.IsFullValid = success;
            }

            return true;
        }

        /// <summary>
        /// Splits off the identifier at the first dash, then splits the rest on dots and spaces,
        /// dropping empty pieces. For example, 2.5.7-rc1 gives 2, 5, 7 and rc1, and 2.5 gives 2, 5,
        /// 0. Any non-empty string returns true; null or empty returns false with zeros.
        /// </summary>
        public static bool ParseVersionString(string versionString, out ushort major, out ushort minor, out ushort patch, out string ident)
        {
            if (!string.IsNullOrEmpty(versionString))
            {
                string versionPart = string.Empty;
                // Do not include identifier in the parse, if present
                int identifierPos = versionString.IndexOf('-');
                if (identifierPos >= 0)
                {
                    versionPart = versionString.Substring(0, identifierPos);
                    ident = versionString.Substring(identifierPos + 1);
                }
                else
                {
                    versionPart = versionString;
                    ident = string.Empty;
                }

                string[] parts = versionPart.Split( new char[] { '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // A third part that is missing or not a number also lands in the catch. If the
                // first two parts fail to parse there as well, that exception reaches the caller.
                try
                {
                    major = ushort.Parse(parts[0]);
                    minor = ushort.Parse(parts[1]);
                    patch = ushort.Parse(parts[2]);
                }
                catch (Exception) // If string has only two parts, assume patch is missing. Legacy files can have the form "1.1.0.1344". If so, this code ignores 4th part
                {
                    major = ushort.Parse(parts[0]);
                    minor = ushort.Parse(parts[1]);
                    patch = (ushort)(0);
                }

                return true;
            }
            else
            {
                major = (ushort)(0);
                minor = (ushort)(0);
                patch = (ushort)(0);
                ident = string.Empty;

                return false;
            }
        }

        /// <summary>
        /// Application type and major are always compared; minor, patch and identifier only when
        /// checkMajorVersionOnly is false. Only this instance's lock is taken.
        /// </summary>
        public bool Equals(FirmwareVersion ver, bool checkMajorVersionOnly)
        {
            lock (m_atomicityLock)
            {
                if ((this.ApplicationTypeCode == ver.ApplicationTypeCode) &&
                    (this.Major == ver.Major) &&
                    (checkMajorVersionOnly || (this.Minor == ver.Minor)) && (checkMajorVersionOnly || (this.Patch == ver.Patch)))
                    return (checkMajorVersionOnly || (this.VersionIdentifier == ver.VersionIdentifier));
                else
                {
                    return false;
                }
            }
        }

        public override string ToString()
        {
            return this.VersionString;
        }

        /// <summary>
        /// Full comparison, identifier included; null or an object of another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is FirmwareVersion) && Equals((FirmwareVersion)obj, false);
        }

        /// <summary>
        /// Packs the numbers into one int with shifts and OR: Major 2, Minor 1, Patch 3 and
        /// application type 0 give 0x02010300. The identifier is left out, so versions that differ
        /// only in it share a hash, which is consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            lock (m_atomicityLock)
            {
                return (((int)Major) << 24) | (((int)Minor) << 16)
                            | (((int)Patch) << 8) | ((int)ApplicationTypeCode); ;
            }
        }

        /// <summary>
        /// A null argument sorts before this instance. An argument with a different application
        /// type, or of another type, throws ArgumentException instead of being ordered.
        /// </summary>
        public int CompareTo(Object obj)
        {
            lock (m_atomicityLock)
            {
                if (obj == null)
                {
                    return 1;
                }

                FirmwareVersion ver = obj as FirmwareVersion;

                if (ver != null)
                {
                    if (this.ApplicationTypeCode == ver.ApplicationTypeCode)
                    {
                        if( Major > ver.Major )
                            return 1;

                        if (Major < ver.Major)
                            return -1;

                        if (Minor > ver.Minor)
                            return 1;

                        if (Minor < ver.Minor)
                            return -1;

                        if (Patch > ver.Patch)
                            return 1;

                        if (Patch < ver.Patch)
                            return -1;

                        // The identifier is ignored here, as it is by the < and > operators.
                        return 0;
                    }
                    else
                    {
                        throw (new ArgumentException("ApplicationTypeCode mismatch"));
                    }
                }
                else
                {
                    throw (new ArgumentException("Object is not a FirmwareVersion"));
                }
            }
        }

        /// <summary>
        /// Application type is ignored and neither argument may be null. As in CompareTo, Patch is
        /// compared.
        /// </summary>
        public static bool operator <(FirmwareVersion left, FirmwareVersion right)
        {
            // Example: 2.1.3 < 2.2.0 is true because the majors are equal and minor 1 is less than
            // 2. For equal versions both < and > return false.
            if (left.Major < right.Major)
                return true;

            if (left.Major == right.Major)
            {
                if (left.Minor < right.Minor)
                    return true;

                if (left.Minor == right.Minor && left.Patch < right.Patch)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors &lt;, likewise ignoring the application type and the identifier.
        /// </summary>
        public static bool operator >(FirmwareVersion left, FirmwareVersion right)
        {
            if (left.Major > right.Major)
                return true;

            if (left.Major == right.Major)
            {
                if (left.Minor > right.Minor)
                    return true;

                if (left.Minor == right.Minor && left.Patch > right.Patch)
                    return true;
            }

            return false;
        }

        #endregion
    }
}
