/*
 * Main window of the CAM editor and the front end for its commands. The menus and tool strip call
 * the public methods. These do their work through the editor's StaticManagement object, which
 * holds the project, the undo history, the element to select and the tree refresh flag, and they
 * report to the output pane. Model changes are recorded in the history unless it is replaying;
 * afterwards the tree flag is set and the chart windows are redrawn. Chart windows are matched to
 * curves by name, one per curve, and CurrentCurve decides which curve a command acts on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideNode;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment;
using Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The CAM editor: an MDI window holding one chart window per curve of its project, the
    /// project tree with the property grid on the left and the output pane below. Its commands
    /// create, open, save, import, print, check and transfer CAM profiles and undo or redo edits.
    /// </summary>
    public partial class CurveEditor2 : ExtensionForm
    {
        /// <summary>
        /// The same CAM filter serves both the open and the save dialog.
        /// </summary>
        private const string CAM_FILTER = "CAM profile (*.cam)|*.cam";
        private const string CAMPROJ_FILTER = "CAM project (*.camproj)|*.camproj";

        private MenuStrip menuStrip;
        private ToolStrip toolStrip;
        private PropertyWindow m_PropertyWindow;
        private Splitter splitterLeft;
        private Splitter splitterBottom;

        /// <summary>
        /// The output pane messages of the editor are written to.
        /// </summary>
        internal EditorOutputWindow outputWin;

        public CurveEditor2()
        {
            InitializeComponent();
        }

        #region Help

        protected override string HelpKeyword
        {
            get { return "CAM Editor"; }
        }

        protected override string HelpNamespace
        {
            get { return Path.Combine(MainForm.ApplicationFolder, "Help\\CurveEditor2.chm"); }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            // The provider receives the same path that HelpNamespace builds from the application
            // folder.
            provider.HelpNamespace = HelpNamespace;
        }

        #endregion Help

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the menus, tool strip and side and bottom panes in code. The Drive menu gets
        /// Sanity check here and its transfer items from AddDriveCommands. WinForms docks the last
        /// added control first, so the menu takes the top edge, then the tool strip, then the
        /// output pane and its splitter at the bottom, then the property window and its splitter at
        /// the left. Reordering these Adds changes the layout. The property window is a Form, so
        /// TopLevel must be false for it to sit inside this one.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.toolStrip = new ToolStrip();
            this.m_PropertyWindow = new PropertyWindow();
            this.outputWin = new EditorOutputWindow();
            this.splitterLeft = new Splitter();
            this.splitterBottom = new Splitter();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&New CAM profile...", null, (s, e) => NewProfile());
            fileMenu.DropDownItems.Add("&Open CAM profile...", null, (s, e) => OpenCamWithDialog());
            fileMenu.DropDownItems.Add("Open CAM &project...", null, (s, e) => OpenCamProjectWithDialog());
            fileMenu.DropDownItems.Add("&Save CAM profile...", null, (s, e) => SaveCamWithDialog());
            fileMenu.DropDownItems.Add("Save CAM pro&ject...", null, (s, e) => SaveCamProjectWithDialog());
            ToolStripMenuItem importMenu = new ToolStripMenuItem("&Import");
            importMenu.DropDownItems.Add("&Nolte file...", null, (s, e) => ImportNolteWithDialog());
            importMenu.DropDownItems.Add("&Grid points...", null, (s, e) => ImportGridPointsWithDialog());
            fileMenu.DropDownItems.Add(importMenu);
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("&Print...", null, (s, e) => Print());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("&Close", null, (s, e) => Close());
            ToolStripMenuItem editMenu = new ToolStripMenuItem("&Edit");
            editMenu.DropDownItems.Add("&Undo", null, (s, e) => Undo());
            editMenu.DropDownItems.Add("&Redo", null, (s, e) => Redo());
            editMenu.DropDownItems.Add("&Delete", null, (s, e) => DeleteSelection());
            editMenu.DropDownItems.Add(new ToolStripSeparator());
            editMenu.DropDownItems.Add("Add &guide node...", null, (s, e) => ShowWizard(new AddCamGuideNodeWiz(this)));
            editMenu.DropDownItems.Add("Add guide &segment...", null, (s, e) => ShowWizard(new AddCamGuideSegmentWiz(this)));
            editMenu.DropDownItems.Add("Add &event segment...", null, (s, e) => ShowWizard(new AddCamEventSegmentWiz(this)));
            ToolStripMenuItem driveMenu = new ToolStripMenuItem("&Drive");
            driveMenu.DropDownItems.Add("&Sanity check", null, (s, e) => SanityCheckSelectedCurve());
            AddDriveCommands(driveMenu);
            this.menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, editMenu, driveMenu });
            this.menuStrip.Name = "menuStrip";
            // 
            // toolStrip
            // 
            this.toolStrip.Items.Add("New", null, (s, e) => NewProfile());
            this.toolStrip.Items.Add("Open", null, (s, e) => OpenCamWithDialog());
            this.toolStrip.Items.Add("Save", null, (s, e) => SaveCamWithDialog());
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.toolStrip.Items.Add("Undo", null, (s, e) => Undo());
            this.toolStrip.Items.Add("Redo", null, (s, e) => Redo());
            this.toolStrip.Items.Add(new ToolStripSeparator());
            this.toolStrip.Items.Add("Check", null, (s, e) => SanityCheckSelectedCurve());
            this.toolStrip.Name = "toolStrip";
            // 
            // m_PropertyWindow
            // 
            this.m_PropertyWindow.TopLevel = false;
            this.m_PropertyWindow.FormBorderStyle = FormBorderStyle.None;
            this.m_PropertyWindow.Dock = DockStyle.Left;
            this.m_PropertyWindow.Width = 280;
            // 
            // outputWin
            // 
            this.outputWin.Dock = DockStyle.Bottom;
            this.outputWin.Height = 110;
            // 
            // splitters
            // 
            this.splitterLeft.Dock = DockStyle.Left;
            this.splitterBottom.Dock = DockStyle.Bottom;
            // 
            // CurveEditor2
            // 
            this.ClientSize = new Size(1000, 700);
            this.IsMdiContainer = true;
            this.Controls.Add(this.splitterLeft);
            this.Controls.Add(this.m_PropertyWindow);
            this.Controls.Add(this.splitterBottom);
            this.Controls.Add(this.outputWin);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "CurveEditor2";
            this.Text = "CAM Editor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Creates the editor's project for the device and connects the project tree.
        /// </summary>
        protected override void OnSetDevice()
        {
            Text = "CAM Editor - " + Device.NameString;
            // Called for its effect: the manager, and with it the project, exists before the
            // property window is initialized and before any command reads Manager.
            StaticManagement.GetManager(this);
            m_PropertyWindow.Initialize(this);
            // Picks made in the project tree reach the chart windows through this handler.
            m_PropertyWindow.ElementSelected += PropertyWindow_ElementSelected;
            m_PropertyWindow.Show();
        }

        /// <summary>
        /// An element picked in the project tree is selected in the chart window of its curve.
        /// </summary>
        private void PropertyWindow_ElementSelected(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if the event arrives with any other args type.
            ElementSelectionEventArgs args = (ElementSelectionEventArgs)e;
            Curve curve = args.Elem is Curve ? (Curve)args.Elem : args.Elem.RelatedCurve;
            // An element whose curve is null or no longer in the project's curve container is
            // ignored rather than given a window.
            if (curve == null || !Manager.project.CurveContainer.ContainsValue(curve))
            {
                return;
            }
            CurveWindow window = OpenCurveWindow(curve);
            if (args.Elem is Curve)
            {
                // The curve itself has no drawn part to select.
                window.Selection.Clear();
                window.UpdateCurve();
                return;
            }
            // Any other element is selected in its curve's window, using the modifier passed with
            // the tree pick.
            window.OnElementSelected(args.Elem, args.Modifier);
        }

        private StaticManagement Manager
        {
            // Looked up on each use rather than cached in a field.
            get { return StaticManagement.GetManager(this); }
        }

        /// <summary>
        /// The curve of the active chart window, or the only curve of the project.
        /// </summary>
        public Curve CurrentCurve
        {
            get
            {
                CurveWindow window = ActiveMdiChild as CurveWindow;
                // The active window counts only if its curve name is still a key of the project's
                // curve container.
                if (window != null && Manager.project.CurveContainer.ContainsKey(window.CurveName))
                {
                    return Manager.project.CurveContainer[window.CurveName];
                }
                // Otherwise a project with exactly one curve yields that curve. With none or
                // several (for example three curves and no active chart window) the result is
                // null, and commands such as Save or Check do nothing.
                return Manager.project.CurveContainer.Count == 1 ? Manager.project.CurveContainer.Values[0] : null;
            }
        }

        #region Windows

        /// <summary>
        /// Shows the chart window of curve, opening one when it has none.
        /// </summary>
        public CurveWindow OpenCurveWindow(Curve curve)
        {
            CurveWindow window = FindCurveWindow(curve);
            if (window == null)
            {
                // Labeling profiles get a LabelingCurveWindow, which handles blocks; every other
                // profile type gets a plain CurveWindow.
                window = curve.ProfileType == Isd510CamProfileType.Labeling ? new LabelingCurveWindow(this, curve) : new CurveWindow(this, curve);
                window.MdiParent = this;
                window.Show();
                // A new window draws its curve at once rather than waiting for the next
                // RefreshViews.
                window.UpdateCurve();
            }
            // An existing window is only activated, so opening the same curve again does not
            // create a second window.
            window.Activate();
            return window;
        }

        /// <summary>
        /// Closes the chart window of curve, if one is open.
        /// </summary>
        public void CloseCurveWindow(Curve curve)
        {
            CurveWindow window = FindCurveWindow(curve);
            if (window != null)
            {
                window.Close();
            }
        }

        private CurveWindow FindCurveWindow(Curve curve)
        {
            // Windows are matched by curve name, and the first match wins.
            return MdiChildren.OfType<CurveWindow>().FirstOrDefault(w => w.CurveName == curve.Name);
        }

        /// <summary>
        /// Brings the output pane into view.
        /// </summary>
        public void ShowOutputWindow()
        {
            outputWin.Visible = true;
            outputWin.BringToFront();
        }

        /// <summary>
        /// Redraws the tree, the property grid and every chart window after the model changed.
        /// </summary>
        public void RefreshViews()
        {
            // Each open chart window redraws from the model; the property window and this form are
            // then invalidated together with their child controls.
            foreach (CurveWindow window in MdiChildren.OfType<CurveWindow>())
            {
                window.UpdateCurve();
            }
            m_PropertyWindow.Invalidate(true);
            Invalidate(true);
        }

        private DialogResult ShowWizard(Form wizard)
        {
            // The wizard is disposed after it closes, and the views are refreshed whether it was
            // accepted or cancelled.
            using (wizard)
            {
                DialogResult result = wizard.ShowDialog(this);
                RefreshViews();
                return result;
            }
        }

        #endregion Windows

        #region Profiles and projects

        /// <summary>
        /// Runs the new-profile wizard; the new curve is opened in a chart window.
        /// </summary>
        public Curve NewProfile()
        {
            using (AddCamProfileWiz wizard = new AddCamProfileWiz(this))
            {
                // Cancelling returns null without opening a window.
                if (wizard.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
            }
            // The new curve is found through Manager.ToBeSelected; if that holds anything other
            // than a Curve, the method returns null and opens no window.
            Curve curve = Manager.ToBeSelected as Curve;
            if (curve != null)
            {
                OpenCurveWindow(curve);
            }
            return curve;
        }

        /// <summary>
        /// Reads a .cam file into a new curve of the project; the problems the parser reports are
        /// written to the output pane. Returns null if the file holds no profile.
        /// </summary>
        public Curve ImportCam(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Any load error, such as a missing file or malformed XML, is reported and the
                // import stops with null.
                doc.Load(fileName);
            }
            catch (Exception ex)
            {
                outputWin.OutputText = string.Format("\nERROR: {0} could not be read: {1}\n", fileName, ex.Message);
                ShowOutputWindow();
                return null;
            }

            ReadOnlyCollection<string> messages;
            CamProfile profile = CamProfile.Parse(doc, false, out messages);
            // The parser's messages are written one per line before its result is checked, so they
            // appear even when no profile was produced.
            foreach (string message in messages)
            {
                outputWin.OutputText = message + "\n";
            }
            if (profile == null)
            {
                outputWin.OutputText = string.Format("\nERROR: {0} holds no valid CAM profile.\n", fileName);
                ShowOutputWindow();
                return null;
            }
            if (string.IsNullOrEmpty(profile.Name))
            {
                // An unnamed profile takes the file name without its extension, for example "Cut1"
                // for Cut1.cam.
                profile.Name = Path.GetFileNameWithoutExtension(fileName);
            }
            // The profile is tied to the file it was read from.
            profile.Filename = fileName;
            return AddProfile(profile);
        }

        /// <summary>
        /// Wraps profile in a new curve of the project, records the step and opens its window.
        /// </summary>
        private Curve AddProfile(CamProfile profile)
        {
            Curve curve = new Curve(this, profile);
            // Recorded only when the history is not replaying, so a replay that adds a curve does
            // not add a step of its own.
            if (!Manager.history.InUndoRedo)
            {
                Manager.history.Do(new AddCurveMemento(this, curve));
            }
            Manager.TreeViewNeedsUpdate = true;
            Manager.ToBeSelected = curve;
            OpenCurveWindow(curve);
            return curve;
        }

        /// <summary>
        /// Writes curve's profile to a .cam file.
        /// </summary>
        public void SaveCam(Curve curve, string fileName)
        {
            // The cast throws InvalidCastException if the curve's profile is not a CamProfile.
            CamProfile profile = (CamProfile)curve.IsdCurve;
            XmlDocument doc = profile.Serialize();
            doc.Save(fileName);
            // Filename changes only after a successful save; if Save throws, the profile keeps its
            // previous file name.
            profile.Filename = fileName;
            outputWin.OutputText = string.Format("{0} saved to {1}.\n", curve.Name, fileName);
        }

        /// <summary>
        /// Adds the curves of a .camproj file to the project and opens them.
        /// </summary>
        public void ImportCamProject(string fileName)
        {
            // The count taken before loading gives the number reported at the end: 2 curves before
            // and 5 after reports "3 curves read".
            int before = Manager.project.CurveContainer.Count;
            IList<string> errors = Manager.project.Load(fileName);
            foreach (string error in errors)
            {
                outputWin.OutputText = "ERROR: " + error + "\n";
            }
            // The pane is brought into view only when at least one error was reported.
            if (errors.Count != 0)
            {
                ShowOutputWindow();
            }
            // Every curve in the project gets a window, including curves that were there before;
            // ToList iterates over a copy of the container's values.
            foreach (Curve curve in Manager.project.CurveContainer.Values.ToList())
            {
                OpenCurveWindow(curve);
            }
            Manager.TreeViewNeedsUpdate = true;
            outputWin.OutputText = string.Format("{0} curves read from {1}.\n", Manager.project.CurveContainer.Count - before, fileName);
        }

        public void SaveCamProject(string fileName)
        {
            Manager.project.Save(fileName);
            outputWin.OutputText = string.Format("Project saved to {0}.\n", fileName);
        }

        #endregion Profiles and projects

        #region Imports

        /// <summary>
        /// Reads a Nolte table (master position, slave position, velocity, acceleration per line)
        /// into a new curve. On a malformed file nothing is added and false is returned with the
        /// parser's message.
        /// </summary>
        public bool ImportNolte(string fileName, out string errorMessage)
        {
            // The curve is built outside the project and added only after the parser accepts the
            // file, so a rejected file never reaches the project through this method.
            Curve curve = new Curve(this);
            curve.Name = Path.GetFileNameWithoutExtension(fileName);
            if (!Import.Nolte(this, fileName, curve, out errorMessage))
            {
                // The parser may fail without a message; a generic one is supplied so the caller
                // and the pane always get text.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = string.Format("{0} is not a valid Nolte file.", fileName);
                }
                outputWin.OutputText = "ERROR: " + errorMessage + "\n";
                ShowOutputWindow();
                return false;
            }
            curve.Add(Manager.project);
            if (!Manager.history.InUndoRedo)
            {
                Manager.history.Do(new AddCurveMemento(this, curve));
            }
            Manager.TreeViewNeedsUpdate = true;
            OpenCurveWindow(curve);
            return true;
        }

        /// <summary>
        /// Shows the points of a grid point file in the active chart window; a warning of a
        /// successful import is written to the output pane.
        /// </summary>
        public bool ImportGridPoints(string fileName, out string errorMessage)
        {
            DataSeries gridPoints = new DataSeries();
            // gridPoints is passed by ref, so the importer may replace the series; errorMessage
            // may be set even when the import succeeds.
            bool imported = Import.GridPoints(fileName, ref gridPoints, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                // A message that comes with a successful import is shown as a warning; one that
                // comes with a failed import is shown as an error.
                outputWin.OutputText = (imported ? "WARNING: " : "ERROR: ") + errorMessage + "\n";
                ShowOutputWindow();
            }
            if (!imported)
            {
                return false;
            }
            // The points are shown only in the active chart window. With no chart window active
            // they are read and not shown, and true is still returned.
            CurveWindow window = ActiveMdiChild as CurveWindow;
            if (window != null)
            {
                window.GridPoints = gridPoints;
            }
            return true;
        }

        #endregion Imports

        #region Undo and redo

        public void Undo()
        {
            // The history restores the model; the tree flag and a full redraw then bring the views
            // in line with it.
            Manager.history.Undo();
            Manager.TreeViewNeedsUpdate = true;
            RefreshViews();
        }

        public void Redo()
        {
            Manager.history.Redo();
            Manager.TreeViewNeedsUpdate = true;
            RefreshViews();
        }

        /// <summary>
        /// Removes the elements selected in the active chart window as one undo step; segments
        /// go first, so removing a node does not meet them again.
        /// </summary>
        public void DeleteSelection()
        {
            CurveWindow window = ActiveMdiChild as CurveWindow;
            if (window == null || window.Selection.SelectedElementsCount == 0)
            {
                return;
            }
            LabelingCurveWindow labelingWindow = window as LabelingCurveWindow;
            if (labelingWindow != null)
            {
                // In a labeling window the blocks the selected parts belong to are removed.
                List<string> names = window.Selection.SelectedElements.Select(el => el.Name).ToList();
                // A block is removed if it contains a guide node, guide segment, time node or time
                // segment whose name matches any selected element.
                labelingWindow.RemoveBlocks(CurrentCurve.BlockValues.Where(b => names.Any(n => b.ContainsGuideNode(n)
                    || b.ContainsGuideSegment(n) || b.ContainsTimeNode(n) || b.ContainsTimeSegment(n))).ToList());
                window.Selection.Clear();
                RefreshViews();
                return;
            }
            // Segments sort before nodes (0 before 1), and OrderBy keeps the selection order
            // within each group.
            List<Element> elements = window.Selection.SelectedElements.OrderBy(el => el is Elements.Node ? 1 : 0).ToList();
            // The selection is cleared first, so it holds no element that is about to be removed.
            window.Selection.Clear();
            // All removals form one compound step, so a single Undo brings back the whole
            // selection.
            Manager.history.BeginCompoundDo();
            try
            {
                foreach (Element element in elements)
                {
                    // An earlier removal in this loop may already have taken this element out; it
                    // is looked up by name in its curve and skipped if it is gone.
                    bool stillThere = element is Elements.Node
                        ? element.RelatedCurve.ContainsGuideNode(element.Name) || element.RelatedCurve.ContainsTimeNode(element.Name)
                        : element.RelatedCurve.ContainsGuideSegment(element.Name) || element.RelatedCurve.ContainsTimeSegment(element.Name);
                    if (stillThere)
                    {
                        Command.DeleteElement(this, element, true);
                    }
                }
            }
            finally
            {
                // Placed in finally so the compound step is closed even if a removal throws,
                // keeping Begin and End paired.
                Manager.history.EndCompoundDo();
            }
            RefreshViews();
        }

        #endregion Undo and redo

        #region Drive

        /// <summary>
        /// Adds the commands that talk to the drive (CurveEditor2.Drive.cs).
        /// </summary>
        partial void AddDriveCommands(ToolStripMenuItem driveMenu);

        /// <summary>
        /// Checks curve's profile with the drive's rules and the editor's own; the entries go to
        /// the output pane. True when no error was found.
        /// </summary>
        public bool PerformSanityCheck(Curve curve, out List<SanityCheckEntry> entries)
        {
            ReadOnlyCollection<SanityCheckEntry> profileEntries;
            ReadOnlyCollection<SanityCheckEntry> curveEntries;
            // The drive's rules check the CamProfile and the editor's rules check the curve; ok
            // ends up false if either check fails.
            bool ok = BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck.SanityCheck.PerformSanityCheck(
                (CamProfile)curve.IsdCurve, true, out profileEntries);
            // The &= operator evaluates its right side even when ok is already false, so the
            // editor's entries are always produced.
            ok &= Dorrevia.Toolbox.CurveEditor2.SanityCheck.SanityCheck.PerformSanityCheck(curve, true, out curveEntries);
            entries = new List<SanityCheckEntry>();
            // Either check may return no entry collection; a null collection is skipped.
            if (profileEntries != null)
            {
                entries.AddRange(profileEntries);
            }
            if (curveEntries != null)
            {
                entries.AddRange(curveEntries);
            }
            // The drive-rule entries are listed before the editor's, followed by a one-line
            // verdict, and the pane is shown whatever the outcome.
            foreach (SanityCheckEntry entry in entries)
            {
                outputWin.OutputText = entry.ToString() + "\n";
            }
            outputWin.OutputText = string.Format("Sanity check of {0}: {1}.\n", curve.Name, ok ? "passed" : "failed");
            ShowOutputWindow();
            return ok;
        }

        #endregion Drive

        #region Labeling

        /// <summary>
        /// Adds a block of type, with its default parameters, at the guide value of pos to the
        /// labeling curve being edited.
        /// </summary>
        public void AddLabelingBlock(enumBlockType type, System.Windows.Point pos)
        {
            Curve curve = CurrentCurve;
            // Only a labeling curve takes blocks; for any other curve, or none, the call does
            // nothing.
            if (curve == null || curve.ProfileType != Isd510CamProfileType.Labeling)
            {
                return;
            }
            // The block gets its id from the curve; GetFreeBlockName then turns the name the
            // constructor gave it into one the curve does not use yet.
            Block block = new Block(this, curve, type, string.Empty, curve.GetOrCreateBlockId());
            // The block starts at pos.X as clamped by the curve's ClampPositionX.
            block.StartGuideValue = curve.ClampPositionX(pos.X);
            block.Name = curve.GetFreeBlockName(block.Name);
            curve.AddBlock(block.Name, block);
            // An open labeling window of the curve receives the block directly; without one, the
            // block is stored only in the curve.
            LabelingCurveWindow window = FindCurveWindow(curve) as LabelingCurveWindow;
            if (window != null)
            {
                window.AddBlock(block);
            }
            Manager.history.Do(new AddBlockMemento(this, curve.Name, block));
            Manager.TreeViewNeedsUpdate = true;
            RefreshViews();
        }

        #endregion Labeling

        #region Print

        /// <summary>
        /// Prints the chart of every open curve window, one per page.
        /// </summary>
        public void Print()
        {
            // One chart image is taken per open chart window; with none open, nothing is printed.
            List<Image> images = MdiChildren.OfType<CurveWindow>().Select(w => w.GetChartImage()).ToList();
            if (images.Count == 0)
            {
                return;
            }
            // The print document and the dialog are disposed whether the user prints or cancels.
            using (ImagePrintDocument document = new ImagePrintDocument(images))
            using (PrintDialog dialog = new PrintDialog())
            {
                dialog.Document = document;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }

        #endregion Print

        #region Dialog front ends

        private void OpenCamWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = CAM_FILTER })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ImportCam(dialog.FileName);
                }
            }
        }

        private void OpenCamProjectWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = CAMPROJ_FILTER })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ImportCamProject(dialog.FileName);
                }
            }
        }

        private void SaveCamWithDialog()
        {
            Curve curve = CurrentCurve;
            if (curve == null)
            {
                return;
            }
            // The save dialog proposes the curve's name with a .cam extension.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = CAM_FILTER, FileName = curve.Name + ".cam" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SaveCam(curve, dialog.FileName);
                }
            }
        }

        private void SaveCamProjectWithDialog()
        {
            // The project dialog starts from the project's current file name.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = CAMPROJ_FILTER, FileName = Manager.project.FileName })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SaveCamProject(dialog.FileName);
                }
            }
        }

        private void ImportNolteWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Nolte file (*.txt;*.dat)|*.txt;*.dat|All files (*.*)|*.*" })
            {
                string error;
                // A failed table import is also shown in a message box; the pane already holds the
                // same text.
                if (dialog.ShowDialog(this) == DialogResult.OK && !ImportNolte(dialog.FileName, out error))
                {
                    MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ImportGridPointsWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Grid points (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                string error;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    bool imported = ImportGridPoints(dialog.FileName, out error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        // The icon follows the result: a warning when the points were imported
                        // despite a message, an error otherwise.
                        MessageBox.Show(this, error, Text, MessageBoxButtons.OK, imported ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void SanityCheckSelectedCurve()
        {
            Curve curve = CurrentCurve;
            List<SanityCheckEntry> entries;
            if (curve != null)
            {
                // The entries are not used here; PerformSanityCheck has already written them to
                // the pane.
                PerformSanityCheck(curve, out entries);
            }
        }

        #endregion Dialog front ends
    }

    /// <summary>
    /// The editor's output pane: a read-only text box; assigning OutputText appends to it.
    /// </summary>
    internal class EditorOutputWindow : UserControl
    {
        private readonly TextBox m_text = new TextBox();

        public EditorOutputWindow()
        {
            // The box is multi-line, read-only and scrolls vertically, so text is only added
            // through OutputText.
            m_text.Multiline = true;
            m_text.ReadOnly = true;
            m_text.ScrollBars = ScrollBars.Vertical;
            m_text.Dock = DockStyle.Fill;
            Controls.Add(m_text);
        }

        /// <summary>
        /// Reads the whole text; assigning appends the value (line breaks as \n).
        /// </summary>
        public string OutputText
        {
            get { return m_text.Text; }
            // Line breaks are normalized: each \r\n first becomes \n, so it is not converted
            // twice, and then every \n becomes Environment.NewLine. For example, "a\r\nb\n"
            // appends a and b, each followed by one NewLine. A null value appends nothing.
            set { m_text.AppendText((value ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine)); }
        }
    }
}
