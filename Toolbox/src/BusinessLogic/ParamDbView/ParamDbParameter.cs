using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.ParamDbView
{
    /// <summary>
    /// Parameter object in parameter database
    /// </summary>
    public class ParamDbParameter
    {
        /// <summary>
        /// Number assigned to the parameter
        /// </summary>
        public ParameterNumber ParameterNumber { get; private set; }

        /// <summary>
        /// Mapped Object dictionary multiplexer
        /// </summary>
        public ODMultiplexer MappedMux { get; private set; }

        /// <summary>
        /// Filled by code in the same assembly, while outside callers see only the read-only view.
        /// </summary>
        internal List<string> ChoiceListNamesList { get; private set; }

        /// <summary>
        /// Display names for all available options for current parameter
        /// </summary>
        public IEnumerable<string> ChoiceListNames
        {
            get
            {
                // The wrapper is read-only, but it reflects later changes to the list.
                return ChoiceListNamesList.AsReadOnly();
            }
        }

        internal ParamDbParameter(ParameterNumber paramNr, ODMultiplexer mappedMux)
        {
            ParameterNumber = paramNr;
            MappedMux = mappedMux;
            ChoiceListNamesList = new List<string>();
        }

        /// <summary>
        /// Returns a printable representation of the object
        /// </summary>
        public override string ToString()
        {
            // Throws if MappedMux or ParameterNumber is null, since ToString is called on both.
            return ParameterNumber.ToString() + " - " + MappedMux.ToString();
        }
    }
}
