using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.ScopePrototype
{
	/// <summary>
	/// Provides the extensions related to the scope toolbox subtool. Namely: <br />
	/// - Command to show and hide the main scope subtool window. <br />
	/// - Command to show and hide the main multi-scope subtool window. <br />
	/// </summary>
	public class ExtensionFactory : IExtensionFactory
	{
		#region Properties

		/// <summary>
		/// Single shared instance, exposed through Instance.
		/// </summary>
		private static readonly ExtensionFactory instance = new ExtensionFactory();

		public static IExtensionFactory Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// The type for scope subtool.
		/// </summary>
		internal FormExtensionType ScopeExtensionType
		{
			get
			{
				// ScopeExtensionType and MultiDeviceScopeExtensionType depend on the array order
				// of scopeExtensionTypes. Keep entry 0 as Scope and entry 1 as MultiDeviceScope.
				return scopeExtensionTypes[0];
			}
		}

		/// <summary>
		/// The type for multi device scope subtool.
		/// </summary>
		internal FormExtensionType MultiDeviceScopeExtensionType
		{
			get
			{
				return scopeExtensionTypes[1];
			}
		}


		#region Implements IExtensionFactory
	
		public IEnumerable<FormExtensionType> ExtensionTypes
		{
			get
			{
				return scopeExtensionTypes;
			}
		}

		public IEnumerable<ICustomArgsLoader> CustomArgumentsLoaders
		{
			get
			{
				yield return ScopeIsdTrcLoader.Instance;
			}
		}

		#endregion


		/// <summary>
		/// Scope allows up to 16 windows, while Multi-Device Scope allows only one.
		/// </summary>
		private static readonly FormExtensionType[] scopeExtensionTypes = new FormExtensionType[]
		{	
			new FormExtensionType(typeof(ScopePrototypeSubtool), enumExtensionClass.trace, "Scope", "Scope",
				16, true, true, (enumDeviceType[])Enum.GetValues(typeof(enumDeviceType)), new ushort[0]),
			
			new FormExtensionType(typeof(Dorrevia.Toolbox.MultiDeviceScope.MultiDeviceScope), enumExtensionClass.trace, "Multi-Device Scope", "Multi-Device Scope",
				1, true, true, (enumDeviceType[])Enum.GetValues(typeof(enumDeviceType)), new ushort[0])

		};


		/// <summary>
		/// Creates a instance of the subtool and initializes it with the help system. <br />
		/// Instance must be disposed by the caller.
		/// </summary>
		/// <exception cref="FileNotFoundException">The exception that is thrown when an attempt to access a file that does not exist on disk fails. (Thrown when not all pre-requisites are installed)</exception>
		/// <exception cref="TypeInitializationException">The exception that is thrown as a wrapper around the exception thrown by the class initializer</exception>
		public ExtensionForm CreateInstance(FormExtensionType extensionType, Device device)
		{
			ExtensionForm extensionForm = null;

			// Types are matched by RuntimeType. Any other extension type returns null without
			// creating a form.
			if (extensionType.RuntimeType == scopeExtensionTypes[0].RuntimeType ||
				extensionType.RuntimeType == scopeExtensionTypes[1].RuntimeType)
			{
				try
				{
					if (extensionType.RuntimeType == scopeExtensionTypes[0].RuntimeType)
					{
						extensionForm = new ScopePrototypeSubtool();
					}
					else
					{
						extensionForm = new Dorrevia.Toolbox.MultiDeviceScope.MultiDeviceScope();
					}
				}
                catch (Exception exception)
                {
                    // Only missing-component errors are reported and turned into a null result.
                    // All other exceptions are rethrown to the caller.
                    if (exception is FileNotFoundException || exception is TypeInitializationException)
                    {
                        String messageFormat = "The subtool {0} could not be loaded. Please make sure that all needed components are installed on the system.";
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, messageFormat, new object[] { extensionType.Name });
                        messageFormat = "The following components are needed by the Scope subtool: \"Microsoft Chart Controls for .NET Framework 3.5\", \"Microsoft Report Viewer 2008 SP1\".";
                        StandardOutput.WriteLine(OutputType.Warning, LoggingLevel.HighLevel, messageFormat, new object[] { extensionType.Name });

                        extensionForm = null;
                    }
                    else
                        throw;
                }

			}
			
			if (extensionForm != null)
			{
				// initializes the extension and provides the help functionality
				extensionForm.SetDevice(device);
				extensionForm.InitializeHelp();
			}

			return extensionForm;
		}

		#endregion

	}

}
