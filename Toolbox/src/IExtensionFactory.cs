/*
 * Contracts for a factory that lists extension types and argument loaders and creates an
 * ExtensionForm for a given type and Device, plus loaders that declare and process their supported
 * arguments.
 */
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox
{
    public interface ICustomArgsLoader
    {
        string Name { get; }
        bool IsNewFileLoader { get; }
        bool IsOpenFileLoader { get; }
        IEnumerable<string> SupportedArgs { get; }
        bool SupportsArgument(string argument);
        bool ProcessArgument(string argument);
    }

    public interface IExtensionFactory
    {
        IEnumerable<FormExtensionType> ExtensionTypes { get; }
        IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders { get; }
        
        ExtensionForm CreateInstance(FormExtensionType extensionType, Device device);
    }
}
