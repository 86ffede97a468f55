/*
 * Base for dockable subtool forms. It sets the form icon and subscribes to the application's
 * UI-thread exception event, so an unhandled error shows a message and closes the form; it
 * unsubscribes when the form closes. A device is attached at most once through SetDevice, which
 * then calls the OnSetDevice hook. Help setup and state saving rely on members that subclasses
 * must override, otherwise they throw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.ToolboxHelp;
using Dorrevia.Toolbox.BusinessLogic;
using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox
{
    public class ExtensionForm : DockContent
    {
        protected ExtensionForm()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtensionForm));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));

            // The handler is kept in a local so that the same delegate instance can be removed
            // when the form closes.
            ThreadExceptionEventHandler exceptionHandler = new ThreadExceptionEventHandler(this.Application_ThreadException);
            Application.ThreadException += exceptionHandler;

            this.FormClosed += (sender, e) =>
            {
                Application.ThreadException -= exceptionHandler;
            };
            
            InitializeComponent();
        }
        
        public Device Device { get; protected set; }
        
        internal SubtoolHelpProvider HelpProvider { get; set; }

        protected virtual string HelpKeyword
        {
            get
            {
                throw new NotImplementedException("This property has to be overridden in the implemented extension form.");
            }
        }

        protected virtual string HelpNamespace
        {
            get
            {
                throw new NotImplementedException("This property has to be overridden in the implemented extension form.");
            }
        }
        
        protected virtual void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            throw new NotImplementedException("This method has to be overridden in the implemented extension form.");
        }

        void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;

            MethodBase site = ex.TargetSite;
            string message = string.Format("The subtool {0} will be closed due to an unexpected error.\n\n\n Error information: An exception occured when calling {1}:\n\n{2}\n\nStack trace:{3}.", this.Text, site.Name, ex.Message, ex.StackTrace);

            string caption = string.Format("Error in subtool {0}", this.Text);
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // MessageBox.Show blocks until the user confirms, so the form closes only after the
            // error has been shown.
            this.Close();
        }

        #region Windows Form Designer generated code

        void InitializeComponent()
        {
            this.SuspendLayout();

            this.ClientSize = new System.Drawing.Size(592, 20);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "ExtensionForm";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.Float;
            this.Text = "If you see this text, then an extension has not been loaded properly";
            this.ResumeLayout(false);
        }
        #endregion

        public void InitializeHelp()
        {
            // Any exception in the steps below, such as a help member that was not overridden or a
            // HelpProvider still null after this call, is swallowed and skips the remaining steps.
            SubtoolHelpProvider.GetHelpProvider(this);
            
            try
            {
                this.HelpProvider.HelpNamespace = this.HelpNamespace;
                this.HelpProvider.SetHelpKeyword(this, this.HelpKeyword);
                // Help for this form opens on the index at its keyword when the user asks for help
                // on it.
                this.HelpProvider.SetHelpNavigator(this, HelpNavigator.Index);
                this.HelpProvider.SetShowHelp(this, true);

                this.ConfigureHelpProvider(this.HelpProvider);
            }
            catch { }
        }
        
        #region Device management

        public bool SetDevice(Device device)
        {
            // Only the first non-null device is kept; later calls return false and skip
            // OnSetDevice. Passing null leaves Device unset, so a later call can still attach one.
            if (this.Device == null)
            {
                this.Device = device;
                this.OnSetDevice();
                return true;
            }

            return false;
        }

        protected virtual void OnSetDevice()
        {
        }

        #endregion
        
        #region Serializing state

        public virtual InternalExtensionState CaptureInternalState()
        {
            throw new NotImplementedException("This method has to be overridden in the implemented extension form");
        }

        /// <summary>
        /// Does nothing unless overridden, so a form without saved state can ignore what is passed.
        /// </summary>
        public virtual void LoadInternalState(InternalExtensionState state)
        {
        }

        /// <summary>
        /// Override to denote the full type string for the internal state
        /// </summary>
        /// <returns></returns>
        public virtual string InternalStateType()
        {
            throw new NotImplementedException("This method has to be overridden in the implemented extension form.");
        }

        /// <summary>
        /// Override to denote the type used to open this subtool form
        /// </summary>
        /// <returns></returns>
        public virtual string FormExtensionType()
        {
            // The assembly-qualified name includes the assembly, so the form type can be resolved
            // again by name.
            return this.GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// A form's state is written as a string by DumpState and restored by Parse, so the two
        /// must agree on the format.
        /// </summary>
        public abstract class InternalExtensionState
        {
            public abstract void Parse(string dump);

            public abstract string DumpState();
        }

        public class EmptyExtensionState : InternalExtensionState
        {
            /// <summary>
            /// One shared instance is enough because it holds no data: it ignores any input and
            /// dumps an empty string.
            /// </summary>
            public static readonly EmptyExtensionState Instance = new EmptyExtensionState();

            public override void Parse(string dump)
            {
            }

            public override string DumpState()
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
