using System;

namespace Dorrevia.Toolbox.Util
{
    public static class GenericsHelper
    {
        /// <summary>
        /// Size in bytes of one value of the given type as the runtime holds it: 1 for bool and
        /// byte, 2 for char and 16-bit numbers, 4 for 32-bit numbers and float, 8 for 64-bit numbers
        /// and double. An array gives the size of one element, an enum that of its underlying type.
        /// </summary>
        public static int GetManagedSize(Type type)
        {
            if (type.IsArray)
            {
                type = type.GetElementType();
            }
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                    return 1;
                case TypeCode.Char:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    return 2;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Single:
                    return 4;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Double:
                    return 8;
                default:
                    throw new ArgumentException("Type " + type.Name + " has no fixed managed size.", "type");
            }
        }
    }
}
