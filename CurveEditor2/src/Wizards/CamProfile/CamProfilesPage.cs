/*
 * A wizard page that edits a curve's name, profile ID and CAM profile type. Load fills the
 * controls from the curve only the first time the page is shown. PageValid checks only the name.
 * Run writes the type, then the trimmed name and the ID back to the curve.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    /// <summary>
    /// First page of the CAM profile wizard: name, profile ID and body type (basic or advanced)
    /// of the new profile. Run gives the curve that type, which replaces its data with an empty
    /// profile of the type.
    /// </summary>
    internal class CamProfilesPage : UserControl, IWizardPage
    {
        private readonly Curve m_Curve;
        private readonly TextBox tB_Name;
        private readonly ComboBox cB_Type;
        private readonly NumericUpDown nu_ProfileId;
        private string m_ValidationMessage = string.Empty;

        public CamProfilesPage(Curve curve)
        {
            m_Curve = curve;
            Size = new Size(357, 200);
            tB_Name = new TextBox { Location = new Point(170, 10), Size = new Size(170, 20) };
            cB_Type = new ComboBox { Location = new Point(170, 38), Size = new Size(170, 20), DropDownStyle = ComboBoxStyle.DropDownList };
            // The maximum is uint.MaxValue and the minimum is the default 0, so the (uint) cast in
            // Run always fits.
            nu_ProfileId = new NumericUpDown { Location = new Point(170, 66), Size = new Size(170, 20), Maximum = uint.MaxValue };
            Controls.Add(new Label { Text = "Name", Location = new Point(10, 14), Size = new Size(150, 20) });
            Controls.Add(new Label { Text = "Profile type", Location = new Point(10, 42), Size = new Size(150, 20) });
            Controls.Add(new Label { Text = "Profile ID", Location = new Point(10, 70), Size = new Size(150, 20) });
            Controls.Add(tB_Name);
            Controls.Add(cB_Type);
            Controls.Add(nu_ProfileId);
        }

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get
            {
                // Trimming first means a name made only of spaces is rejected like an empty one.
                if (string.IsNullOrEmpty(tB_Name.Text.Trim()))
                {
                    m_ValidationMessage = "Please, enter a name.";
                    return false;
                }
                // The name must not contain the string that Global.TreeViewPathSeparator holds.
                // The check runs on the untrimmed text, which gives the same result, since
                // trimming removes only outer whitespace.
                if (tB_Name.Text.Contains(Global.TreeViewPathSeparator))
                {
                    m_ValidationMessage = string.Format("The name must not contain '{0}'.", Global.TreeViewPathSeparator);
                    return false;
                }
                return true;
            }
        }

        string IWizardPage.ValidationMessage
        {
            get { return m_ValidationMessage; }
        }

        string IWizardPage.Title
        {
            get { return "CAM Profile"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // Filling the controls once keeps the user's edits when Load runs again after Back.
            if (cB_Type.Items.Count == 0)
            {
                cB_Type.Items.AddRange(new object[] { Isd510CamProfileType.Basic, Isd510CamProfileType.Advanced });
                // Any profile type other than Basic is shown as Advanced.
                cB_Type.SelectedItem = m_Curve.ProfileType == Isd510CamProfileType.Basic ? Isd510CamProfileType.Basic : Isd510CamProfileType.Advanced;
                tB_Name.Text = m_Curve.Name;
                nu_ProfileId.Value = m_Curve.ProfileId;
            }
        }

        bool IWizardPage.Run()
        {
            // Basic maps to Isd510BasicCamProfile; every other selection maps to
            // Isd510AdvancedCamProfile.
            m_Curve.CurveType = (Isd510CamProfileType)cB_Type.SelectedItem == Isd510CamProfileType.Basic
                ? IsdCurveType.Isd510BasicCamProfile : IsdCurveType.Isd510AdvancedCamProfile;
            // The name is stored trimmed, so " Cam1 " becomes "Cam1", the same text PageValid
            // checked.
            m_Curve.Name = tB_Name.Text.Trim();
            m_Curve.ProfileId = (uint)nu_ProfileId.Value;
            return true;
        }

        void IWizardPage.Save()
        {
        }
    }
}
