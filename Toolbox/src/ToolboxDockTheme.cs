using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Dorrevia.Toolbox
{
    /// <summary>
    /// The plainest DockPanel theme: system colours, a caption with the window's text, one tab
    /// per window and plain square dock indicators. DockPanelSuite ships no concrete theme, and a
    /// DockPanel refuses to show windows until its Theme has every factory set.
    /// </summary>
    internal class ToolboxDockTheme : ThemeBase
    {
        /// <summary>
        /// One height shared by the pane caption, the tab strip and the square close button.
        /// </summary>
        private const int STRIP_HEIGHT = 20;

        public ToolboxDockTheme()
        {
            Skin = new DockPanelSkin();
            Extender.AutoHideStripFactory = new AutoHideStripFactory();
            Extender.AutoHideWindowFactory = new AutoHideWindowFactory();
            Extender.DockIndicatorFactory = new DockIndicatorFactory();
            Extender.DockOutlineFactory = new DockOutlineFactory();
            Extender.DockPaneCaptionFactory = new DockPaneCaptionFactory();
            Extender.DockPaneSplitterControlFactory = new DockPaneSplitterControlFactory();
            Extender.DockPaneStripFactory = new DockPaneStripFactory();
            Extender.DockWindowFactory = new DockWindowFactory();
            Extender.PaneIndicatorFactory = new PaneIndicatorFactory();
            Extender.PanelIndicatorFactory = new PanelIndicatorFactory();
            Extender.WindowSplitterControlFactory = new WindowSplitterControlFactory();
        }

        #region Factories

        private class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new PlainAutoHideStrip(panel);
            }
        }

        private class AutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel)
            {
                return new DockPanel.AutoHideWindowControl(panel);
            }
        }

        private class DockIndicatorFactory : DockPanelExtender.IDockIndicatorFactory
        {
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler)
            {
                return new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);
            }
        }

        private class DockOutlineFactory : DockPanelExtender.IDockOutlineFactory
        {
            public DockOutlineBase CreateDockOutline()
            {
                return new PlainDockOutline();
            }
        }

        private class DockPaneCaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
            {
                return new PlainDockPaneCaption(pane);
            }
        }

        private class DockPaneSplitterControlFactory : DockPanelExtender.IDockPaneSplitterControlFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
            {
                // The library's base splitter is used as is.
                return new DockPane.SplitterControlBase(pane);
            }
        }

        private class DockPaneStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new PlainDockPaneStrip(pane);
            }
        }

        private class DockWindowFactory : DockPanelExtender.IDockWindowFactory
        {
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState)
            {
                return new PlainDockWindow(dockPanel, dockState);
            }
        }

        private class PaneIndicatorFactory : DockPanelExtender.IPaneIndicatorFactory
        {
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme)
            {
                return new PlainPaneIndicator();
            }
        }

        private class PanelIndicatorFactory : DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme)
            {
                return new PlainPanelIndicator(style);
            }
        }

        private class WindowSplitterControlFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host)
            {
                return new SplitterBase();
            }
        }

        #endregion

        #region Controls

        private class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel dockPanel, DockState dockState)
                : base(dockPanel, dockState)
            {
            }
        }

        /// <summary>
        /// This theme offers no auto-hide tabs; the strip would span the whole dock panel, so it is
        /// kept at zero size to keep it from covering the docked windows.
        /// </summary>
        private class PlainAutoHideStrip : AutoHideStripBase
        {
            public PlainAutoHideStrip(DockPanel panel)
                : base(panel)
            {
            }

            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                // Width and height are forced to 0 whatever size the dock panel lays out for the
                // strip.
                base.SetBoundsCore(x, y, 0, 0, specified);
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return Rectangle.Empty;
            }

            protected override IDockContent HitTest(Point point)
            {
                return null;
            }

            protected override int MeasureHeight()
            {
                return 0;
            }
        }

        private class PlainDockOutline : DockOutlineBase
        {
            /// <summary>
            /// No outline is drawn while a window is dragged; only the indicators are shown.
            /// </summary>
            protected override void OnShow()
            {
            }

            protected override void OnClose()
            {
            }
        }

        /// <summary>
        /// A caption bar showing the active window's text, with a close button at its right end.
        /// </summary>
        private class PlainDockPaneCaption : DockPaneCaptionBase
        {
            public PlainDockPaneCaption(DockPane pane)
                : base(pane)
            {
            }

            protected override int MeasureHeight()
            {
                return STRIP_HEIGHT;
            }

            private Rectangle CloseButtonBounds
            {
                // A square of STRIP_HEIGHT at the right end: at a caption width of 200 it covers x
                // 180 to 199.
                get { return new Rectangle(ClientSize.Width - STRIP_HEIGHT, 0, STRIP_HEIGHT, STRIP_HEIGHT); }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                // The window closes only when the left button is released inside the close square.
                if (e.Button == MouseButtons.Left && CloseButtonBounds.Contains(e.Location))
                    { DockPane.CloseActiveContent(); }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // The whole caption is filled first so that the close mark and the text are drawn
                // over it.
                e.Graphics.FillRectangle(DockPane.IsActivated ? SystemBrushes.ActiveCaption : SystemBrushes.InactiveCaption, ClientRectangle);
                TextRenderer.DrawText(e.Graphics, "x", Font, CloseButtonBounds,
                    DockPane.IsActivated ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                if (DockPane.CaptionText != null)
                {
                    // The text keeps 2 px at the left and stops where the close square begins: at
                    // a width of 200 it spans x 2 to 179. Longer text ends in an ellipsis.
                    TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, new Rectangle(2, 0, ClientSize.Width - STRIP_HEIGHT - 2, ClientSize.Height),
                        DockPane.IsActivated ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }

            protected override void OnRefreshChanges()
            {
                // The caption repaints on any pane change so that its text and active colour stay
                // current.
                Invalidate();
            }
        }

        /// <summary>
        /// One tab per window, as wide as its text; a click on a tab activates that window.
        /// </summary>
        private class PlainDockPaneStrip : DockPaneStripBase
        {
            public PlainDockPaneStrip(DockPane pane)
                : base(pane)
            {
            }

            protected override int MeasureHeight()
            {
                return STRIP_HEIGHT;
            }

            /// <summary>
            /// There is no scrolling; tabs beyond the right edge of the strip stay clipped.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content)
            {
            }

            protected override int HitTest(Point point)
            {
                // The result is the index into Tabs, or -1 when the point lies on no tab.
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (GetTabBounds(Tabs[i]).Contains(point))
                        { return i; }
                }
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                // The outline is needed in screen coordinates, while tab bounds are in strip
                // coordinates.
                path.AddRectangle(RectangleToScreen(GetTabBounds(Tabs[index])));
                return path;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                // Each tab's x is the sum of the widths of the tabs before it: text widths of 50
                // and 70 give tabs of 62 and 82, with the second starting at x 62.
                int x = 0;
                foreach (Tab t in Tabs)
                {
                    // A null TabText is measured as empty, which gives a tab 12 px wide.
                    int width = TextRenderer.MeasureText(t.Content.DockHandler.TabText ?? string.Empty, Font).Width + 12;
                    if (t == tab)
                        { return new Rectangle(x, 0, width, STRIP_HEIGHT); }
                    x += width;
                }
                // A tab that is not in Tabs gets an empty rectangle.
                return Rectangle.Empty;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
                foreach (Tab tab in Tabs)
                {
                    Rectangle bounds = GetTabBounds(tab);
                    bool active = tab.Content == DockPane.ActiveContent;
                    e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, bounds);
                    // One pixel less in width and height keeps the right and bottom edges inside
                    // the tab's bounds.
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, SystemColors.ControlText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }
        }

        /// <summary>
        /// A square of five fields (left, top, right, bottom, middle) shown over a pane while a
        /// window is dragged.
        /// </summary>
        private class PlainPaneIndicator : Control, DockPanel.IPaneIndicator
        {
            private const int FIELD = 24;

            public PlainPaneIndicator()
            {
                // A 3 × 3 grid of 24 px fields, 72 px square; only the middle cross of five fields
                // is active.
                Size = new Size(3 * FIELD, 3 * FIELD);
                BackColor = SystemColors.ControlDark;
            }

            public DockStyle Status { get; set; }

            public GraphicsPath DisplayingGraphicsPath
            {
                get
                {
                    GraphicsPath path = new GraphicsPath();
                    path.AddRectangle(new Rectangle(0, 0, Width, Height));
                    return path;
                }
            }

            public DockStyle HitTest(Point pt)
            {
                Point p = PointToClient(pt);
                // Integer division maps a point to its field, e.g. (30, 50) gives column 1, row 2,
                // which is Bottom. Division truncates toward zero, so a point at x -10 also gives
                // column 0; the bounds check below must stay.
                int col = p.X / FIELD;
                int row = p.Y / FIELD;
                if (!ClientRectangle.Contains(p))
                    { return DockStyle.None; }
                if (row == 1 && col == 0) { return DockStyle.Left; }
                if (row == 1 && col == 2) { return DockStyle.Right; }
                if (row == 0 && col == 1) { return DockStyle.Top; }
                if (row == 2 && col == 1) { return DockStyle.Bottom; }
                if (row == 1 && col == 1) { return DockStyle.Fill; }
                // The four corner fields dock nowhere.
                return DockStyle.None;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // The cells are listed as (column, row), in the same places that HitTest answers,
                // each drawn inset by 2 px.
                foreach (Point cell in new[] { new Point(0, 1), new Point(2, 1), new Point(1, 0), new Point(1, 2), new Point(1, 1) })
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, cell.X * FIELD + 2, cell.Y * FIELD + 2, FIELD - 4, FIELD - 4);
                }
            }
        }

        /// <summary>
        /// A square at one edge of the dock panel; dropping on it docks the window at that edge.
        /// </summary>
        private class PlainPanelIndicator : Control, DockPanel.IPanelIndicator
        {
            private readonly DockStyle m_dockStyle;

            public PlainPanelIndicator(DockStyle dockStyle)
            {
                m_dockStyle = dockStyle;
                Size = new Size(24, 24);
                BackColor = SystemColors.Highlight;
            }

            public DockStyle Status { get; set; }

            public DockStyle HitTest(Point pt)
            {
                // Anywhere on the square counts as its edge.
                return ClientRectangle.Contains(PointToClient(pt)) ? m_dockStyle : DockStyle.None;
            }
        }

        #endregion
    }
}
