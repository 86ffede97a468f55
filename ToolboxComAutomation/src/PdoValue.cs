/*
 * Carries an untyped Value with a 16-bit MappedObjectIndex and an 8-bit MappedObjectSubindex, and
 * is hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorrevia.Toolbox.ComAutomation
{
    [ComVisible(false)]
    public class PdoValue
    {
        public UInt16 MappedObjectIndex { get; set; }
        public byte MappedObjectSubindex { get; set; }
        public object Value { get; set; }
    }
}
