// Layouts of the context sensitive PDOs per device kind. Each slot is { index, subindex, byte
// offset, byte length } within the 36 bytes of the PDO; the fixed receive parts carry the context
// selector byte.

namespace Dorrevia.Toolbox.BusinessLogic.ContextSelectors
{
    /// <summary>
    /// Fixed receive part of the modules (PSM, DAM, ACM, SAB): receive PDO id, context selector and
    /// control word 0x4040.
    /// </summary>
    public class ModuleRpdoFixedPart : ContextSelector
    {
        public ModuleRpdoFixedPart()
        {
            SelectorOffset = 1;
            Add(0x5040, 0, 0, 1);
            Add(0x4040, 0, 2, 2);
        }
    }

    /// <summary>
    /// Fixed transmit part of the modules: transmit PDO id, status word 0x4041, error code and
    /// warning code.
    /// </summary>
    public class ModuleTpdoFixedPart : ContextSelector
    {
        public ModuleTpdoFixedPart()
        {
            Add(0x5041, 0, 0, 1);
            Add(0x4041, 0, 2, 2);
            Add(0x503F, 0, 4, 2);
            Add(0x5FFE, 0, 6, 2);
        }
    }

    /// <summary>
    /// Variable receive parts shared by the modules: context 0 carries nothing more, context 1
    /// the device id assignment object 0x400B.
    /// </summary>
    internal static class ModuleRpdo
    {
        public static readonly ContextSelector Context_0x00 = ContextSelector.Create(0x00);
        public static readonly ContextSelector Context_0x01 = ContextSelector.Create(0x01,
            new[] { 0x400B, 1, 4, 1 },
            new[] { 0x400B, 2, 5, 1 },
            new[] { 0x400B, 3, 6, 1 });
    }

    namespace Psm
    {
        public class PsmRpdoFixedPart : ModuleRpdoFixedPart { }

        public class PsmTpdoFixedPart : ModuleTpdoFixedPart
        {
            public PsmTpdoFixedPart()
            {
                Add(0x2001, 0, 8, 4);
                Add(0x2013, 0, 12, 2);
            }
        }

        internal static class Rpdo
        {
            public static ContextSelector Context_0x00 { get { return ModuleRpdo.Context_0x00; } }
            public static ContextSelector Context_0x01 { get { return ModuleRpdo.Context_0x01; } }
        }
    }

    namespace Dam
    {
        public class DamRpdoFixedPart : ModuleRpdoFixedPart { }

        public class DamTpdoFixedPart : ModuleTpdoFixedPart { }

        internal static class Rpdo
        {
            public static ContextSelector Context_0x00 { get { return ModuleRpdo.Context_0x00; } }
            public static ContextSelector Context_0x01 { get { return ModuleRpdo.Context_0x01; } }
        }
    }

    namespace Acm
    {
        public class AcmRpdoFixedPart : ModuleRpdoFixedPart { }

        public class AcmTpdoFixedPart : ModuleTpdoFixedPart { }

        internal static class Rpdo
        {
            public static ContextSelector Context_0x00 { get { return ModuleRpdo.Context_0x00; } }
            public static ContextSelector Context_0x01 { get { return ModuleRpdo.Context_0x01; } }
        }
    }

    namespace Sab
    {
        public class SabRpdoFixedPart : ModuleRpdoFixedPart { }

        public class SabTpdoFixedPart : ModuleTpdoFixedPart { }
    }

    namespace Isd510
    {
        /// <summary>
        /// Fixed receive part of the drive: control word 0x6040, context selector and mode of
        /// operation 0x6060.
        /// </summary>
        public class Isd510RpdoFixedPart : ContextSelector
        {
            public Isd510RpdoFixedPart()
            {
                SelectorOffset = 2;
                Add(0x6040, 0, 0, 2);
                Add(0x6060, 0, 3, 1);
            }
        }

        /// <summary>
        /// Fixed transmit part of the drive: status word, mode display, actual position,
        /// velocity and torque, error code.
        /// </summary>
        public class Isd510TpdoFixedPart : ContextSelector
        {
            public Isd510TpdoFixedPart()
            {
                Add(0x6041, 0, 0, 2);
                Add(0x6061, 0, 2, 1);
                Add(0x6064, 0, 4, 4);
                Add(0x606C, 0, 8, 4);
                Add(0x6077, 0, 12, 2);
                Add(0x603F, 0, 14, 2);
            }
        }

        /// <summary>
        /// Variable receive parts of the drive: 0x00 profile position, 0x01 profile velocity,
        /// 0x02 torque, 0x04 homing, 0x0B CAM (command 0x3840/1-4, profile selection and the guide
        /// values, as CamControl sends them), 0x0C curve.
        /// </summary>
        internal static class Rpdo
        {
            public static readonly ContextSelector Context_0x00 = ContextSelector.Create(0x00,
                new[] { 0x607A, 0, 4, 4 },
                new[] { 0x6081, 0, 8, 4 },
                new[] { 0x6083, 0, 12, 4 },
                new[] { 0x6084, 0, 16, 4 },
                new[] { 0x60F2, 0, 20, 2 });
            public static readonly ContextSelector Context_0x01 = ContextSelector.Create(0x01,
                new[] { 0x60FF, 0, 4, 4 },
                new[] { 0x6083, 0, 8, 4 },
                new[] { 0x6084, 0, 12, 4 });
            public static readonly ContextSelector Context_0x02 = ContextSelector.Create(0x02,
                new[] { 0x6071, 0, 4, 2 },
                new[] { 0x6087, 0, 8, 4 });
            public static readonly ContextSelector Context_0x04 = ContextSelector.Create(0x04,
                new[] { 0x6098, 0, 4, 1 },
                new[] { 0x6099, 1, 8, 4 },
                new[] { 0x6099, 2, 12, 4 },
                new[] { 0x609A, 0, 16, 4 });
            public static readonly ContextSelector Context_0xB = ContextSelector.Create(0x0B,
                new[] { 0x3840, 1, 4, 2 },
                new[] { 0x3840, 2, 6, 2 },
                new[] { 0x3840, 3, 8, 2 },
                new[] { 0x3840, 4, 10, 2 },
                new[] { 0x3808, 0, 12, 2 },
                new[] { 0x3802, 0, 16, 4 },
                new[] { 0x3804, 0, 20, 4 });
            public static readonly ContextSelector Context_0xC = ContextSelector.Create(0x0C,
                new[] { 0x3800, 0, 4, 8 });
        }
    }
}
