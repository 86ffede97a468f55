/*
 * Edits a labeling cam curve made of blocks on a rotor-angle chart by mirroring it into a second,
 * internal curve that the base CurveWindow draws, hit-tests and selects. The constructor wraps the
 * labeling curve's advanced profile data in that internal curve and rebuilds every block into it.
 * Each rebuild converts the block with the current movement type and links it to its nearest
 * neighbours on the 0 to 360 guide axis. Mouse, keyboard and context-menu handlers turn input into
 * block creation, selection, marquee zoom and block moves, checking block parameter updates and
 * overlaps as they go. Moves snapshot block parameters first, record them as one compound history
 * entry, and undo that entry again when the move is rejected.
 */
using System.Collections.Generic;
using System.Linq;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using System.Drawing;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using System;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using System.ComponentModel;
using static Dorrevia.Toolbox.CurveEditor2.StaticManagement;
using Point = System.Windows.Point;
using GuideNode = Dorrevia.Toolbox.CurveEditor2.Elements.GuideNode;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Keeps two curves: labelingCurve owns the blocks and their names, while the inherited curve
    /// field holds the adapted curve whose nodes and segments are drawn, hit-tested and selected.
    /// Block lookups go through the former; node, segment and exit ID allocation goes through the
    /// latter.
    /// </summary>
    public sealed class LabelingCurveWindow : CurveWindow
    {
        /// <summary>
        /// Source of block membership; every neighbour search, hit test, overlap check and
        /// free-value test iterates its BlockValues.
        /// </summary>
        private Elements.Curve labelingCurve;
        /// <summary>
        /// Set by Chart_MouseMove from the overlap check while dragging and read on mouse-up to
        /// choose between keeping the move and undoing it; it starts true, so a drag that never ran
        /// the check is kept.
        /// </summary>
        private bool validOperation = true;
        /// <summary>
        /// Result of the last TryUpdateBlocks in RelocateElements; the overlap check in
        /// Chart_MouseMove and the overlap undo after the move-selection dialog only run while it
        /// is true.
        /// </summary>
        private bool draggingAllowed;
        /// <summary>
        /// Names of guide nodes and segments taken out of the selection by
        /// RemoveBlockFromSelection; RestoreSelectedElements re-adds them, and callers clear the
        /// list afterwards.
        /// </summary>
        private List<string> blockSelectedElements = new List<string>();
        /// <summary>
        /// Block parameters captured by StartDragging, keyed by block name; UpdateHistory reads
        /// them as the state before the move, so every block selected at history time needs an
        /// entry here.
        /// </summary>
        private SortedList<string, BlockParameters> originalBlockParameters;
        private ToolStripButton blockPosTypeToolStripButton;
        private IContainer components;

        /// <summary>
        /// Reads the movement type stored on the labeling profile. The setter rebuilds every block
        /// through UpdateCurve because BuildBlockData passes this type to the block converter;
        /// without the rebuild, existing blocks would keep data converted for the old type.
        /// </summary>
        private enumBlockMovementType Type
        {
            get => (labelingCurve.CurveData.Curve as LabelingCamProfile).Type;
            set
            {
                (labelingCurve.CurveData.Curve as LabelingCamProfile).Type = value;
                UpdateCurve();
            }
        }

        /// <summary>
        /// Assigning an action also applies its UI state. None resets the cursor, the precursor
        /// node, the in-progress segment series, the creation mode, the constant acceleration, the
        /// marquee and the zoom button, then repaints. Block creation modes only switch to a cross
        /// cursor. Marquee zoom and the node and segment creation modes also check the zoom button.
        /// </summary>
        public override enumCurrentCurveWindowAction CurrentAction
        {
            get { return currentAction; }
            set
            {
                currentAction = value;
                switch (currentAction)
                {
                    case enumCurrentCurveWindowAction.None:
                        {
                            Cursor = Cursors.Default;
                            SelectedPrecNode = null;
                            segmentInCreationDataSeries.Clear();
                            this.PxCreation = enumCreationMode.None;
                            this.constAcc = 0.0;
                            this.marqueeAction.Clear();
                            this.zoomMarqueeToolStripButton.Checked = false;
                            Invalidate();
                            break;
                        }

                    case enumCurrentCurveWindowAction.CreatingInitBlock:
                    case enumCurrentCurveWindowAction.CreatingStandstillBlock:
                    case enumCurrentCurveWindowAction.CreatingRelativePositioningBlock:
                    case enumCurrentCurveWindowAction.CreatingAbsolutePositioningBlock:
                    case enumCurrentCurveWindowAction.CreatingConstantSpeedBlock:
                    case enumCurrentCurveWindowAction.CreatingConstantGearBlock:
                    case enumCurrentCurveWindowAction.CreatingStaticAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingDynamicAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingMarkAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingPatternAlignmentBlock:
                        {
                            Cursor = Cursors.Cross;
                            break;
                        }

                    case enumCurrentCurveWindowAction.MarqueeZoom:
                    case enumCurrentCurveWindowAction.CreatingGuideNode:
                    case enumCurrentCurveWindowAction.CreatingTimeNode:
                    case enumCurrentCurveWindowAction.CreatingGuideSegment:
                    case enumCurrentCurveWindowAction.CreatingTimeSegment:
                        {
                            this.zoomMarqueeToolStripButton.Checked = true;
                            Cursor = Cursors.Cross;
                            break;
                        }
                }
            }
        }

        public override string CurveName
        {
            get { return labelingCurve.Name; }
        }

        /// <summary>
        /// Reported from labelingCurve, not from the adapted curve the chart shows.
        /// </summary>
        public override Isd510CamProfileType CurveType => labelingCurve.ProfileType;

        /// <summary>
        /// Initialize must come before UpdateCurve, since BuildBlockData removes and re-adds blocks
        /// on the inherited curve field and allocates node and segment IDs from its profile.
        /// originalBlockParameters is only created afterwards, which works because UpdateCurve
        /// never reads it.
        /// </summary>
        public LabelingCurveWindow(CurveEditor2 editor, Elements.Curve curve)
        {
            labelingCurve = curve;
            Elements.Curve adaptedCurve = new Elements.Curve(editor);
            adaptedCurve.CurveData = (labelingCurve.CurveData as Isd510LabelingCamSpecificData).AdvancedProfileSpecificData;
            adaptedCurve.CurveData.RelatedCurve = adaptedCurve;
            adaptedCurve.Name = labelingCurve.Name;
            Initialize(editor, adaptedCurve);
            UpdateCurve();
            originalBlockParameters = new SortedList<string, BlockParameters>();
        }

        /// <summary>
        /// Reads the speed from the adapted curve, not from labelingCurve.
        /// </summary>
        public double GetEncoderSpeed()
        {
            return this.curve.EncoderSpeedRpm;
        }

        /// <summary>
        /// Picks, among the other blocks, the one whose start lies nearest after this block's end,
        /// measured forward around the 360 wrap. When GuideValueDiff(start, end) is negative, the
        /// start is counted one turn later: an end of 350 and a start of 10 give 10 + 360 − 350 =
        /// 20. Ties keep the first block found, because the test is strict. Blocks are told apart
        /// by Name, and with an empty collection the result is null.
        /// </summary>
        internal Elements.Block GetSucceedingBlock(Elements.Block block)
        {
            Elements.Block succBlock = null;
            double curBlockDiff = double.MaxValue;
            double distance;
            double startValue;
            double blockEnd = block.EndGuideValue;
            // A lone block becomes its own neighbour, closing the cycle on itself.
            if (this.labelingCurve.BlockCount == 1)
            {
                return block;
            }
            foreach (Elements.Block checkSuccBlock in this.labelingCurve.BlockValues)
            {
                if (checkSuccBlock.Name != block.Name)
                {
                    startValue = checkSuccBlock.StartGuideValue.Value;
                    distance = (Helper.GuideValueDiff(startValue, blockEnd) >= 0.0) ? Math.Abs(startValue - blockEnd) : ((startValue + 360.0) - blockEnd);
                    if (distance < curBlockDiff)
                    {
                        curBlockDiff = distance;
                        succBlock = checkSuccBlock;
                    }
                }
            }
            return succBlock;
        }

        /// <summary>
        /// Mirror of GetSucceedingBlock: finds the block whose end lies nearest before this block's
        /// start. A turn is added to the start when GuideValueDiff(start, end) is negative, so a
        /// start of 5 and a neighbour ending at 355 are 5 + 360 − 355 = 10 apart.
        /// </summary>
        internal Elements.Block GetPrecedingBlock(Elements.Block block)
        {
            Elements.Block precBlock = null;
            double curBlockDiff = double.MaxValue;
            double distance;
            double endValue;
            double blockStart = block.StartGuideValue.Value;
            if (this.labelingCurve.BlockCount == 1)
            {
                return block;
            }
            foreach (Elements.Block checkPrecBlock in this.labelingCurve.BlockValues)
            {
                if (checkPrecBlock.Name != block.Name)
                {
                    endValue = checkPrecBlock.EndGuideValue;
                    distance = (Helper.GuideValueDiff(blockStart, endValue) >= 0.0) ? Math.Abs(blockStart - endValue) : ((blockStart + 360.0) - endValue);
                    if (distance < curBlockDiff)
                    {
                        curBlockDiff = distance;
                        precBlock = checkPrecBlock;
                    }
                }
            }
            return precBlock;
        }

        /// <summary>
        /// Returns the start of the first block in BlockComparer order; with no blocks it returns
        /// 361, a value above the 0 to 360 range that IsFreeGuideValue accepts.
        /// </summary>
        internal double getFirstBlockPosition()
        {
            if (this.labelingCurve.BlockCount == 0)
            {
                return 361.0;
            }
            return this.SortedBlockList()[0].StartGuideValue.Value;
        }

        /// <summary>
        /// Sorts a copy, so the order of labelingCurve's own collection is left as it is.
        /// </summary>
        private List<Elements.Block> SortedBlockList()
        {
            List<Elements.Block> sortedBlockList = this.labelingCurve.BlockValues.ToList<Elements.Block>();
            sortedBlockList.Sort(new BlockComparer());
            return sortedBlockList;
        }

        /// <summary>
        /// Rebuilds every block into the adapted curve and relinks it, in collection order, so a
        /// block linked early can be relinked later as the neighbour of another block.
        /// </summary>
        public void UpdateCurve()
        {
            foreach (Elements.Block block in this.labelingCurve.BlockValues)
            {
                this.AddBlock(block);
            }
        }

        /// <summary>
        /// Regenerates a block's drawable data. Its elements are taken off the adapted curve before
        /// any IDs are requested. The builder for its block type then gets as many free node and
        /// segment IDs as it asks for, with segments starting from Global.MinSegmentID, plus a free
        /// exit ID. It converts the toolbox block with the current movement type, and the result is
        /// added back to the curve.
        /// </summary>
        private void BuildBlockData(Elements.Block block)
        {
            block.Remove(curve);
            BlockBuilder blockBuilder = BlockBuilder.getInstance(block.ToolboxBlock.BlockType);
            ushort[] freeNodeIds = GetFreeNodeIds(blockBuilder.GetNeededNumberOfNodeIds());
            ushort[] freeSegmentIds = GetFreeSegmentIds(blockBuilder.GetNeededNumberOfSegmentIds(), Global.MinSegmentID);
            blockBuilder.setParameters(freeNodeIds, freeSegmentIds, curve.GetFreeExitId());

            AdvancedCamProfile profile = blockBuilder.Convert(block.ToolboxBlock, Type);
            block.BlockData = new Isd510AdvancedCamSpecificData(block.Editor, curve, profile);
            block.Add(curve);
        }

        /// <summary>
        /// The block must already be in labelingCurve: with no blocks at all, the neighbour lookups
        /// return null and the back-links below throw. The back-links also make each neighbour
        /// point at this block, so a block placed between two others takes over their link to each
        /// other.
        /// </summary>
        public void AddBlock(Elements.Block block)
        {
            BuildBlockData(block);
            block.PrecedingBlock = GetPrecedingBlock(block);
            block.SucceedingBlock = GetSucceedingBlock(block);
            block.PrecedingBlock.SucceedingBlock = block;
            block.SucceedingBlock.PrecedingBlock = block;
        }

        /// <summary>
        /// Each block is taken off the adapted curve and out of labelingCurve, with a memento
        /// recorded inside one compound history entry, so a single undo covers the whole deletion.
        /// The remaining blocks are relinked only after all removals, since links computed midway
        /// could point at a block that is still about to go.
        /// </summary>
        public void RemoveBlocks(List<Elements.Block> blockList)
        {
            StaticManagement.GetManager(this.editor).history.BeginCompoundDo();
            foreach (Elements.Block block in blockList)
            {
                block.Remove(curve);
                labelingCurve.RemoveBlock(block.Name);
                StaticManagement.GetManager(this.editor).history.Do(new RemoveBlockMemento(this.editor, block.RelatedCurve.Name, block));
            }
            StaticManagement.GetManager(this.editor).history.EndCompoundDo();
            foreach (Elements.Block block in labelingCurve.BlockValues)
            {
                block.PrecedingBlock = GetPrecedingBlock(block);
                block.SucceedingBlock = GetSucceedingBlock(block);
            }
            // After a deletion the selection target moves to the project's first curve, or to null
            // when the project holds no curves.
            if (StaticManagement.GetManager(this.editor).project.CurveContainer.Count != 0)
            {
                StaticManagement.GetManager(this.editor).ToBeSelected = StaticManagement.GetManager(this.editor).project.CurveContainer.Values[0];
            }
            else
            {
                StaticManagement.GetManager(this.editor).ToBeSelected = null;
            }
            StaticManagement.GetManager(this.editor).TreeViewNeedsUpdate = true;
        }

        /// <summary>
        /// Snapshots the parameters of every block that owns a selected element, so UpdateHistory
        /// can record the state before the move; the list is cleared first so that blocks from an
        /// earlier drag don't linger.
        /// </summary>
        internal override void StartDragging(System.Drawing.Point chartLocation)
        {
            base.StartDragging(chartLocation);
            originalBlockParameters.Clear();
            foreach (Elements.Block block in SelectedBlocks())
            {
                originalBlockParameters.Add(block.Name, block.GetParameters());
            }
        }

        /// <summary>
        /// Left release handles one of three cases. A marquee with no points is seeded with two
        /// equal points. A release at the press location is a click that selects by hit test.
        /// Otherwise, a running drag is applied, recorded, and then kept or undone.
        /// </summary>
        protected override void Chart_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                panning = false;
                // Converts the pixel location to chart coordinates; X is the guide value, as
                // GetHitBlock compares it with block starts and ends.
                Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
                if (marqueeAction.PointList.Count == 0)
                {
                    marqueeAction.AddPoint(scrPt);
                    marqueeAction.AddPoint(scrPt);
                }
                else
                {
                    // With a marquee present, the second corner moves to the release point.
                    // Elements inside the new rectangle are selected, and those inside only the
                    // previous rectangle are passed one by one to OnElementSelected again.
                    Point oldP2 = marqueeAction.PointList[1];
                    marqueeAction.PointList[1] = scrPt;
                    Point p1 = marqueeAction.PointList[0];
                    Point p2 = marqueeAction.PointList[1];
                    RectangleF rect2D = new RectangleF((float)Math.Min(p1.X, p2.X),
                                                       (float)Math.Min(p1.Y, p2.Y),
                                                       (float)Math.Abs(p1.X - p2.X),
                                                       (float)Math.Abs(p1.Y - p2.Y));

                    List<Element> HitElements = Helper.GetHitElements(this.curve, this.chart_RotorAngle.C2DataCollection.DataSeries, rect2D);
                    // The same rectangle is reused for the previous second corner, so elements the
                    // marquee no longer covers can be found.
                    rect2D.X = (float)Math.Min(p1.X, oldP2.X);
                    rect2D.Y = (float)Math.Min(p1.Y, oldP2.Y);
                    rect2D.Width = (float)Math.Abs(p1.X - oldP2.X);
                    rect2D.Height = (float)Math.Abs(p1.Y - oldP2.Y);
                    List<Element> toUnHit = Helper.GetHitElements(this.curve, this.chart_RotorAngle.C2DataCollection.DataSeries, rect2D);

                    this.OnElementSelected(HitElements, ModifierKeys);
                    foreach (Element elem in toUnHit)
                    {
                        if (!HitElements.Contains(elem))
                        {
                            this.OnElementSelected(elem, ModifierKeys);
                        }
                    }

                    marqueeAction.Clear();
                }
                // chart_mouseDownLocation is only stored when doDragging was false at press time,
                // so equality here means press and release at the same pixel.
                if (chart_mouseDownLocation == e.Location)
                {
                    List<Element> hitElement;
                    hitElement = Helper.GetHitElements(this.curve, this.chart_RotorAngle.C2DataCollection.DataSeries, scrPt, this.MagnetRadiusX, this.MagnetRadiusY);
                    doDragging = false;
                    // With no element under the point, a block whose interval holds the X value is
                    // used instead.
                    if (hitElement.Count == 0)
                    {
                        Elements.Block hitBlock = GetHitBlock(scrPt);
                        if (hitBlock != null)
                        {
                            hitElement.Add(hitBlock);
                        }
                        if (hitElement.Count == 0)
                        {
                            // Only an exact Ctrl modifier keeps the selection; Ctrl together with
                            // Shift clears it as well.
                            if (ModifierKeys != Keys.Control)
                            {
                                this.Selection.Clear();
                            }
                        }
                        else
                        {
                            this.OnElementSelected(hitElement[0], ModifierKeys);
                        }
                    }
                    else
                    {
                        this.OnElementSelected(hitElement[0], ModifierKeys);
                    }
                }
                else if (doDragging)
                {
                    // Deltas are in chart units from draggingStart_chart. Shift zeroes the
                    // horizontal delta and Alt the vertical one, and only a single exact modifier
                    // counts.
                    double draggedX = scrPt.X - draggingStart_chart.X;
                    double draggedY = scrPt.Y - draggingStart_chart.Y;
                    if (ModifierKeys == Keys.Shift)
                    {
                        draggedX = 0;
                    }
                    if (ModifierKeys == Keys.Alt)
                    {
                        draggedY = 0;
                    }
                    // RelocateElements passes the vertical delta on only under Alt, and Alt has
                    // zeroed it here, so a mouse drag moves blocks horizontally only.
                    RelocateElements(draggedX, draggedY, scrPt);

                    // History is recorded before the validity check, so an overlapping move is
                    // rolled back through the same undo path as any other entry.
                    UpdateHistory();
                    if (!validOperation)
                    {
                        UndoLastBlockAction();
                    }
                    else
                    {
                        // Positions changed, so every block's neighbours are recomputed, not just
                        // those of the moved blocks.
                        foreach (Elements.Block block in labelingCurve.BlockValues)
                        {
                            block.PrecedingBlock = GetPrecedingBlock(block);
                            block.SucceedingBlock = GetSucceedingBlock(block);
                        }
                    }
                    this.doDragging = false;
                    this.MdiParent.Invalidate(true);
                }
            }
            // Reassigning the current action reapplies its cursor and, for None, clears the
            // marquee and the creation state; this runs for every mouse button.
            CurrentAction = CurrentAction;
        }

        /// <summary>
        /// A left click in a block creation mode adds a block of the matching type at the clicked
        /// chart point and returns to None, but only while the cursor is a cross. Chart_MouseMove
        /// shows the No cursor over guide values outside 0 to 360 or inside a block. A click there
        /// is ignored, and the mode stays active.
        /// </summary>
        protected override void Chart_RotorAngle_MouseClick(object sender, MouseEventArgs e)
        {
            Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
            if (e.Button == MouseButtons.Left)
            {
                switch (CurrentAction)
                {
                    case enumCurrentCurveWindowAction.None:
                    case enumCurrentCurveWindowAction.CreatingGuideNode:
                    case enumCurrentCurveWindowAction.CreatingTimeNode:
                    case enumCurrentCurveWindowAction.CreatingGuideSegment:
                    case enumCurrentCurveWindowAction.CreatingTimeSegment:
                    {
                            break;
                    }
                    case enumCurrentCurveWindowAction.CreatingInitBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.InitBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                    break;
                    case enumCurrentCurveWindowAction.CreatingStandstillBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.StandstillBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingRelativePositioningBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.RelativePositioningBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingAbsolutePositioningBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.AbsolutePositioningBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingConstantSpeedBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.ConstantSpeedBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingConstantGearBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.ConstantGearBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingStaticAlignmentBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.StaticAlignmentBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingDynamicAlignmentBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.DynamicAlignmentBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingMarkAlignmentBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.MarkAlignmentBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.CreatingPatternAlignmentBlock:
                        if (Cursor == Cursors.Cross)
                        {
                            this.editor.AddLabelingBlock(enumBlockType.PatternAlignmentBlock, scrPt);
                            this.CurrentAction = enumCurrentCurveWindowAction.None;
                        }
                        break;
                    case enumCurrentCurveWindowAction.MarqueeZoom:
                    {
                        // The first click seeds both marquee corners. A later click at a different
                        // chart point zooms to the spanned rectangle and ends the mode, while a
                        // click on the first corner again leaves the zoom pending.
                        if (marqueeAction.PointList.Count == 0)
                        {
                            marqueeAction.AddPoint(scrPt);
                            marqueeAction.AddPoint(scrPt);
                        }
                        else
                        {
                            Point p1 = marqueeAction.PointList[0];
                            Point p2 = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
                            if (p1 != p2)
                            {
                                this.SetValueRange(Math.Min(p1.X, p2.X), Math.Max(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.Y, p2.Y));
                                marqueeAction.Clear();
                                this.CurrentAction = enumCurrentCurveWindowAction.None;
                            }
                        }
                        break;
                    }
                }
            }
            if (e.Button == MouseButtons.Right)
            {
                // The menu is rebuilt on every right click, but only the None mode fills it; Show
                // is called in every mode.
                this.contextMenuStrip1.Items.Clear();
                switch (CurrentAction)
                {
                    case enumCurrentCurveWindowAction.None:
                    {
                        this.BuildUpCommonContextMenu(new List<Element>());
                        break;
                    }
                    case enumCurrentCurveWindowAction.CreatingGuideNode:
                    case enumCurrentCurveWindowAction.CreatingTimeNode:
                    case enumCurrentCurveWindowAction.CreatingGuideSegment:
                    case enumCurrentCurveWindowAction.CreatingTimeSegment:
                    case enumCurrentCurveWindowAction.CreatingInitBlock:
                    case enumCurrentCurveWindowAction.CreatingStandstillBlock:
                    case enumCurrentCurveWindowAction.CreatingRelativePositioningBlock:
                    case enumCurrentCurveWindowAction.CreatingAbsolutePositioningBlock:
                    case enumCurrentCurveWindowAction.CreatingConstantSpeedBlock:
                    case enumCurrentCurveWindowAction.CreatingConstantGearBlock:
                    case enumCurrentCurveWindowAction.CreatingStaticAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingDynamicAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingMarkAlignmentBlock:
                    case enumCurrentCurveWindowAction.CreatingPatternAlignmentBlock:
                    case enumCurrentCurveWindowAction.MarqueeZoom:
                    {
                        break;
                    }
                }
                this.contextMenuStrip1.Show(this, PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// Returns the first block in collection order whose open interval holds the X value. The
        /// ends are excluded, so a point exactly on a boundary hits no block, and a null start
        /// never matches. A block whose end is not above its start contains no point here.
        /// </summary>
        private Elements.Block GetHitBlock(Point pt)
        {
            foreach (Elements.Block block in labelingCurve.BlockValues)
            {
                if (pt.X > block.StartGuideValue && pt.X < block.EndGuideValue)
                {
                    return block;
                }
            }
            return null;
        }

        /// <summary>
        /// After the base handler, a left press on the rotor chart in None mode, with something
        /// already selected and no drag running, starts a drag only when it lands strictly inside a
        /// block.
        /// </summary>
        protected override void Chart_MouseDown(object sender, MouseEventArgs e)
        {
            base.Chart_MouseDown(sender, e);
            if (e.Button == MouseButtons.Left && ((Chart2D)sender) == this.chart_RotorAngle && CurrentAction == enumCurrentCurveWindowAction.None && !doDragging)
            {
                if (Selection.SelectedElementsCount > 0)
                {
                    marqueeAction.PointList.Clear();
                    Point scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
                    if (GetHitBlock(scrPt) != null)
                    {
                        StartDragging(e.Location);
                    }
                }
            }
            chart_lastMouseLocation = e.Location;
            // The press location is updated only while doDragging is false at this point;
            // Chart_MouseUp compares against it to tell a click from a drag.
            if (!doDragging)
            {
                chart_mouseDownLocation = e.Location;
            }
        }

        protected override void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            // X is converted only for the rotor chart; for other senders scrPt stays at the
            // origin, so the creation-mode cursor test below checks guide value 0.
            Point scrPt = new Point();
            if (sender==chart_RotorAngle)
            {
                scrPt = chart_RotorAngle.Point2DBack(e.Location, chart_RotorAngle.C2XAxis, chart_RotorAngle.C2YAxis);
            }
            base.Chart_MouseMove(sender, e);

            // Overlap is checked only while the last relocation succeeded. The verdict goes to
            // validOperation for mouse-up and to the cursor as feedback. The list overload of
            // CheckOverlaps returns true when no block overlaps.
            if (doDragging && draggingAllowed)
            {
                if (!CheckOverlaps(SelectedBlocks()))
                {
                    Cursor = Cursors.No;
                    validOperation = false;
                }
                else
                {
                    Cursor = Cursors.Hand;
                    validOperation = true;
                }
            }

            // In any block creation mode the cursor marks whether a block could be placed here,
            // and Chart_RotorAngle_MouseClick reads the cursor back to decide.
            if (CurrentAction == enumCurrentCurveWindowAction.CreatingInitBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingStandstillBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingRelativePositioningBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingAbsolutePositioningBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingConstantSpeedBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingConstantGearBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingStaticAlignmentBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingDynamicAlignmentBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingMarkAlignmentBlock ||
                    CurrentAction == enumCurrentCurveWindowAction.CreatingPatternAlignmentBlock)
            {
                if (!IsFreeGuideValue(scrPt.X))
                {
                    Cursor = Cursors.No;
                }
                else
                {
                    Cursor = Cursors.Cross;
                }
            }
        }

        /// <summary>
        /// Applies moved element positions to each block's parameters and stops at the first block
        /// that rejects them, so later blocks are left unprocessed. FreezeDelta is set to whether
        /// all of the block's guide nodes and segments are selected. Selected guide elements of
        /// constant gear blocks are taken out of the selection first, and callers must restore them
        /// with RestoreSelectedElements.
        /// </summary>
        private bool TryUpdateBlocks(List<Elements.Block> blockList)
        {
            foreach (Elements.Block block in blockList)
            {
                block.FreezeDelta = IsWholeBlockSelected(block);
                if (block.BlockType == enumBlockType.ConstantGearBlock)
                {
                    this.RemoveBlockFromSelection(block);
                }
                if (!block.TryUpdateParameters())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when every guide node and guide segment of the block appears in the selection,
        /// matched by name. Time nodes and time segments are not checked, and a block with no guide
        /// elements counts as whole.
        /// </summary>
        private bool IsWholeBlockSelected(Elements.Block blk)
        {
            bool contained = false;
            foreach (GuideNode node in blk.GuideNodes.Values)
            {
                contained = false;
                foreach (Element element in this.Selection.SelectedElements)
                {
                    if (element.Name == node.Name)
                    {
                        contained = true;
                        break;
                    }
                }
                if (!contained)
                {
                    return false;
                }
            }
            foreach (GuideSegment segment in blk.GuideSegments.Values)
            {
                contained = false;
                foreach (Element element in this.Selection.SelectedElements)
                {
                    if (element.Name == segment.Name)
                    {
                        contained = true;
                        break;
                    }
                }
                if (!contained)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the first block whose guide or time nodes or segments contain an element with this
        /// name, and returns null when no block owns it.
        /// </summary>
        private Elements.Block GetOwningBlock(Element elem)
        {
            foreach (Elements.Block block in this.labelingCurve.BlockValues)
            {
                if (block.ContainsGuideNode(elem.Name) || block.ContainsTimeNode(elem.Name) || block.ContainsGuideSegment(elem.Name) || block.ContainsTimeSegment(elem.Name))
                {
                    return block;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the owners of the selected elements, each only once, in order of first
        /// appearance. Elements without an owner are skipped, so an empty selection gives an empty
        /// list.
        /// </summary>
        private List<Elements.Block> SelectedBlocks()
        {
            List<Elements.Block> blockList = new List<Elements.Block>();
            foreach (Element elem in this.Selection.SelectedElements)
            {
                Elements.Block block = GetOwningBlock(elem);
                if (block != null && !blockList.Contains(block))
                {
                    blockList.Add(block);
                }
            }
            return blockList;
        }

        /// <summary>
        /// Returns true when this block overlaps any other block, which is the opposite sense of
        /// the list overload below; blocks are told apart by Name.
        /// </summary>
        internal bool CheckOverlaps(Elements.Block block)
        {
            foreach (Elements.Block checkBlock in labelingCurve.BlockValues)
            {
                if (checkBlock.Name != block.Name && block.OverlapsWith(checkBlock))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when none of the given blocks overlaps another block, and false at the
        /// first overlap found; an empty list gives true.
        /// </summary>
        private bool CheckOverlaps(List<Elements.Block> blockList)
        {
            foreach (Elements.Block block in blockList)
            {
                foreach (Elements.Block checkBlock in labelingCurve.BlockValues)
                {
                    if (checkBlock.Name != block.Name && block.OverlapsWith(checkBlock))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the selected elements and then derives the block parameters again. A mouse X
        /// outside the axis bounds returns before anything moves and leaves draggingAllowed as it
        /// was. When a block rejects the move, UpdateData is called on each edited block, and
        /// draggingAllowed turns off the overlap checks. The selection taken out by TryUpdateBlocks
        /// is put back in both outcomes.
        /// </summary>
        protected override void RelocateElements(double draggedX, double draggedY, Point mousePt)
        {
            double markerMoveY = 0.0;
            if (ModifierKeys == Keys.Alt)
            {
                markerMoveY = draggedY;

            }
            if ((mousePt.X > chart_RotorAngle.C2XAxis.UpperBound) ||
                (mousePt.X < chart_RotorAngle.C2XAxis.LowerBound))
            {
                return;
            }
            base.RelocateElements(draggedX, markerMoveY, mousePt);
            List<Elements.Block> EditedBlocks = SelectedBlocks();
            if (!TryUpdateBlocks(EditedBlocks))
            {
                Cursor = Cursors.No;
                draggingAllowed = false;
                foreach (Elements.Block block in EditedBlocks)
                {
                    block.UpdateData();
                }
            }
            else
            {
                Cursor = Cursors.Hand;
                draggingAllowed = true;
            }
            RestoreSelectedElements();
            blockSelectedElements.Clear();
        }

        /// <summary>
        /// Re-adds stashed names by searching the adapted curve's guide nodes first and then its
        /// guide segments; a name found in neither is dropped.
        /// </summary>
        private void RestoreSelectedElements()
        {
            foreach (string elementName in blockSelectedElements)
            {
                bool found = false;
                foreach (GuideNode node in this.curve.GuideNodeValues)
                {
                    if (node.Name == elementName)
                    {
                        this.Selection.Add(node);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    foreach (GuideSegment gs in this.curve.GuideSegmentValues)
                    {
                        if (gs.Name == elementName)
                        {
                            this.Selection.Add(gs);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only elements that were selected are stashed, so RestoreSelectedElements brings back
        /// exactly this block's earlier selection.
        /// </summary>
        private void RemoveBlockFromSelection(Elements.Block block)
        {
            foreach (Node n in block.GuideNodes.Values)
            {
                if (Selection.Contains(n))
                {
                    blockSelectedElements.Add(n.Name);
                    this.Selection.Remove(n);
                }
            }
            foreach (Segment s in block.GuideSegments.Values)
            {
                if (Selection.Contains(s))
                {
                    blockSelectedElements.Add(s.Name);
                    this.Selection.Remove(s);
                }
            }
        }

        /// <summary>
        /// Delete removes every block that owns any selected element, even when only one node of it
        /// is selected, and the key does not reach the base handler; other keys go to the base.
        /// </summary>
        protected override void Chart_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                this.RemoveBlocks(SelectedBlocks());
                this.Selection.Clear();
                this.MdiParent.Invalidate(true);
                return;
            }
            base.Chart_PreviewKeyDown(sender, e);
        }

        /// <summary>
        /// A value is free when it lies within 0 to 360 inclusive and outside every block, block
        /// ends included. Here the ends count as inside, while GetHitBlock leaves them out: with a
        /// block from 90 to 180, the value 180 is not free, yet GetHitBlock finds no block at 180.
        /// </summary>
        private bool IsFreeGuideValue(double guideValue)
        {
            if (guideValue < 0.0 || guideValue > 360.0)
            {
                return false;
            }

            foreach (Elements.Block block in this.labelingCurve.BlockValues)
            {
                if (block.StartGuideValue.Value <= guideValue && guideValue <= block.EndGuideValue)
                {
                    return false;
                }
            }
            return true;
        }

        public ushort GetFreeNodeId()
        {
            return curve.GetFreeNodeId();
        }

        /// <summary>
        /// Node and segment ID queries go to the AdvancedCamProfile behind the adapted curve, the
        /// same profile BuildBlockData allocates from.
        /// </summary>
        public bool IsFreeNodeId(ushort nodeId)
        {
            return !(curve.CurveData.Curve as AdvancedCamProfile).ContainsNodeId(nodeId);
        }

        public ushort[] GetFreeNodeIds(ushort num)
        {
            return (curve.CurveData.Curve as AdvancedCamProfile).GetFreeNodeIds(num);
        }

        public ushort GetFreeSegmentId()
        {
            return GetFreeSegmentId(Global.MinSegmentID);
        }

        /// <summary>
        /// Requests a single free ID starting from startValue and returns that one element.
        /// </summary>
        public ushort GetFreeSegmentId(ushort startValue)
        {
            return GetFreeSegmentIds(1, startValue)[0];
        }

        /// <summary>
        /// IDs below Global.MinSegmentID are never free, which matches the lower bound that
        /// BuildBlockData's allocation starts from.
        /// </summary>
        public bool IsFreeSegmentId(ushort segmentId)
        {
            if (segmentId < Global.MinSegmentID)
            {
                return false;
            }
            return !(curve.CurveData.Curve as AdvancedCamProfile).ContainsSegmentId(segmentId);
        }

        public ushort[] GetFreeSegmentIds(ushort num, ushort startValue)
        {
            return (curve.CurveData.Curve as AdvancedCamProfile).GetFreeSegmentIds(num, startValue);
        }

        /// <summary>
        /// The ten block creation entries are always offered. Moving a selection needs more than
        /// one selected element. Linking also needs every block touched by the selection to be
        /// wholly selected. Removing gaps needs at least one block.
        /// </summary>
        protected override void  BuildUpCommonContextMenu(List<Element> hit)
        {
            this.contextMenuStrip1.Items.Add("Create InitBlock", Properties.Resources.GuideNode.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddInitBlock));
            this.contextMenuStrip1.Items.Add("Create StandstillBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddStandstillBlock));
            this.contextMenuStrip1.Items.Add("Create RelativePositioningBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddRelativePositioningBlock));
            this.contextMenuStrip1.Items.Add("Create AbsolutePositioningBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddAbsolutePositioningBlock));
            this.contextMenuStrip1.Items.Add("Create ConstantSpeedBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddConstantSpeedBlock));
            this.contextMenuStrip1.Items.Add("Create ConstantGearBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddConstantGearBlock));
            this.contextMenuStrip1.Items.Add("Create StaticAlignmentBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddStaticAlignmentBlock));
            this.contextMenuStrip1.Items.Add("Create DynamicAlignmentBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddDynamicAlignmentBlock));
            this.contextMenuStrip1.Items.Add("Create MarkAlignmentBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddMarkAlignmentBlock));
            this.contextMenuStrip1.Items.Add("Create PatternAlignmentBlock", Properties.Resources.stock_draw_line_with_circle_arrow.ToBitmap(), new EventHandler(this.ContextMenuStrip1_AddPatternAlignmentBlock));

            if (Selection.SelectedElementsCount > 1)
            {
                this.contextMenuStrip1.Items.Add("-");
                this.contextMenuStrip1.Items.Add("Move selection", Properties.Resources.stock_node_move.ToBitmap(), new EventHandler(this.ContextMenuStrip1_MoveSelection));
                if (WholeBlocksSelected())
                {
                    this.contextMenuStrip1.Items.Add("-");
                    this.contextMenuStrip1.Items.Add("Link to preceding block", Properties.Resources.stock_node_move.ToBitmap(), new EventHandler(this.ContextMenuStrip1_LinkToPrecedingBlock));
                }
            }
            if (labelingCurve.BlockCount > 0)
            {
                this.contextMenuStrip1.Items.Add("-");
                this.contextMenuStrip1.Items.Add("Remove gaps between blocks", Properties.Resources.stock_node_move.ToBitmap(), new EventHandler(this.ContextMenuStrip1_RemoveGapsBetweenBlocks));
            }
        }

        /// <summary>
        /// Selects everything and then links each block to its predecessor, which closes the gaps
        /// across the whole curve.
        /// </summary>
        private void ContextMenuStrip1_RemoveGapsBetweenBlocks(object sender, EventArgs e)
        {
            this.SelectAll();
            ContextMenuStrip1_LinkToPrecedingBlock(this, null);
        }

        /// <summary>
        /// True when each block owning a selected element is wholly selected, and also true when no
        /// such block exists.
        /// </summary>
        private bool WholeBlocksSelected()
        {
            foreach (Elements.Block block in this.SelectedBlocks())
            {
                if (!IsWholeBlockSelected(block))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses the drag type for a segment from its owning block's type. Standstill and
        /// constant speed segments get both, constant gear segments get none, and static alignment
        /// segments get end; other types use the base choice. Existing entries are overwritten. The
        /// segment must belong to a block, or the switch on a null owner throws.
        /// </summary>
        protected override void SelectDragType(Segment seg, Point mousePt, double radiusX, double radiusY)
        {
            switch (GetOwningBlock(seg).BlockType)
            {
                case enumBlockType.StandstillBlock:
                    if (m_dragType.ContainsKey(seg))
                    {
                        m_dragType[seg] = AdvancedCamDragType.both;
                        return;
                    }
                    m_dragType.Add(seg, AdvancedCamDragType.both);
                    return;

                case enumBlockType.ConstantGearBlock:
                    if (m_dragType.ContainsKey(seg))
                    {
                        m_dragType[seg] = AdvancedCamDragType.none;
                        return;
                    }
                    m_dragType.Add(seg, AdvancedCamDragType.none);
                    return;

                case enumBlockType.StaticAlignmentBlock:
                    if (m_dragType.ContainsKey(seg))
                    {
                        m_dragType[seg] = AdvancedCamDragType.end;
                        return;
                    }
                    m_dragType.Add(seg, AdvancedCamDragType.end);
                    return;

                case enumBlockType.ConstantSpeedBlock:
                    if (m_dragType.ContainsKey(seg))
                    {
                        m_dragType[seg] = AdvancedCamDragType.both;
                        return;
                    }
                    m_dragType.Add(seg, AdvancedCamDragType.both);
                    return;

                default:
                    base.SelectDragType(seg, mousePt, radiusX, radiusY);
                    return;
            }
        }

        /// <summary>
        /// After the base node move, block parameters are derived again and the stashed selection
        /// is restored. If a block rejected the move, or blocks now overlap, the newest history
        /// entry is undone and its redo is dropped.
        /// </summary>
        protected override void ContextMenuStrip1_MoveNode(object sender, EventArgs e)
        {
            base.ContextMenuStrip1_MoveNode(sender, e);
            bool updated = TryUpdateBlocks(SelectedBlocks());
            RestoreSelectedElements();
            blockSelectedElements.Clear();
            if (!updated || !CheckOverlaps(SelectedBlocks()))
            {
                UndoLastBlockAction();
            }
        }

        /// <summary>
        /// Applies dialog deltas as a move without the mouse. StartDragging snapshots the
        /// parameters, and doDragging is reset so that later mouse events don't treat this as a
        /// running drag.
        /// </summary>
        protected override void ContextMenuStrip1_MoveSelection(object sender, EventArgs e)
        {
            MoveSelection dialog = new MoveSelection();
            dialog.UseDeltaX = true;
            dialog.UseDeltaY = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                StartDragging(new System.Drawing.Point());
                doDragging = false;
                // The mouse point is clamped into the axis so that the bounds check in
                // RelocateElements passes. With bounds −10 and 370, X becomes max(0, −10) = 0;
                // with a lower bound of 20, X is 20. DeltaY only takes effect when Alt is held
                // while RelocateElements runs.
                RelocateElements(dialog.DeltaX, dialog.DeltaY, new Point(Math.Min(Math.Max(0.0, chart_RotorAngle.C2XAxis.LowerBound), chart_RotorAngle.C2XAxis.UpperBound), 0.0));
                UpdateHistory();
                // The overlap check and its undo only run when TryUpdateBlocks accepted the move.
                if (draggingAllowed && !CheckOverlaps(SelectedBlocks()))
                {
                    UndoLastBlockAction();
                }
            }
            this.MdiParent.Invalidate(true);
        }

        /// <summary>
        /// Groups one relocation memento per selected block, each given the parameters
        /// StartDragging captured, into one compound entry, so a single undo restores every moved
        /// block. A selected block missing from the snapshot makes the SortedList lookup throw, so
        /// the selection's blocks must match those at drag start.
        /// </summary>
        private void UpdateHistory()
        {
            GetManager(this.editor).history.BeginCompoundDo();
            foreach (Elements.Block block in SelectedBlocks())
            {
                GetManager(this.editor).history.Do(new RelocateBlockMemento(this.editor, block, originalBlockParameters[block.Name]));
            }
            GetManager(this.editor).history.EndCompoundDo();
        }

        /// <summary>
        /// Records each selected block's current parameters as one compound history entry. Each
        /// block's start then moves onto its predecessor's end when GuideValueDiff of that end and
        /// the start is negative. Blocks go in BlockComparer order, so a selected predecessor is
        /// handled before its successor. Neighbour links are not recomputed here, and
        /// PrecedingBlock must already be set.
        /// </summary>
        private void ContextMenuStrip1_LinkToPrecedingBlock(object sender, EventArgs e)
        {
            GetManager(this.editor).history.BeginCompoundDo();
            List<Elements.Block> blockList = SelectedBlocks();
            blockList.Sort(new BlockComparer());
            foreach (Elements.Block block in blockList)
            {
                GetManager(this.editor).history.Do(new RelocateBlockMemento(this.editor, block, block.GetParameters()));
            }
            GetManager(this.editor).history.EndCompoundDo();
            foreach (Elements.Block block in blockList)
            {
                if (Helper.GuideValueDiff(block.PrecedingBlock.EndGuideValue, block.StartGuideValue.Value) < 0.0)
                {
                    block.StartGuideValue = block.PrecedingBlock.EndGuideValue;
                }
            }
            GetManager(this.editor).TreeViewNeedsUpdate = true;
            this.Invalidate();
        }

        /// <summary>
        /// Undoes the newest history entry and drops its redo, so the rejected action cannot be
        /// redone, then repaints the whole MDI parent.
        /// </summary>
        private void UndoLastBlockAction()
        {
            GetManager(this.editor).history.Undo();
            GetManager(this.editor).history.PopRedo();
            this.MdiParent.Invalidate(true);
        }

        /// <summary>
        /// Each of these handlers only switches the creation mode; the block itself is placed by
        /// the next left click on a free guide value.
        /// </summary>
        private void ContextMenuStrip1_AddPatternAlignmentBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingPatternAlignmentBlock;
        }

        private void ContextMenuStrip1_AddMarkAlignmentBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingMarkAlignmentBlock;
        }

        private void ContextMenuStrip1_AddDynamicAlignmentBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingDynamicAlignmentBlock;
        }

        private void ContextMenuStrip1_AddStaticAlignmentBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingStaticAlignmentBlock;
        }

        private void ContextMenuStrip1_AddConstantGearBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingConstantGearBlock;
        }

        private void ContextMenuStrip1_AddConstantSpeedBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingConstantSpeedBlock;
        }

        private void ContextMenuStrip1_AddAbsolutePositioningBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingAbsolutePositioningBlock;
        }

        private void ContextMenuStrip1_AddRelativePositioningBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingRelativePositioningBlock;
        }

        private void ContextMenuStrip1_AddStandstillBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingStandstillBlock;
        }

        private void ContextMenuStrip1_AddInitBlock(object sender, EventArgs e)
        {
            CurrentAction = enumCurrentCurveWindowAction.CreatingInitBlock;
        }

        /// <summary>
        /// Widens a selection to the element's block. A guide node is selected on its own, while
        /// any other element, or a block itself, brings in all of the block's guide and time nodes
        /// and segments. The block is passed through the base selection and removed right after,
        /// and the list overload then handles the elements. The element must belong to a block, or
        /// block is null.
        /// </summary>
        public override void OnElementSelected(Element elem, Keys modifier)
        {
            Elements.Block block;
            if(!(elem is Elements.Block))
            {
                block = GetOwningBlock(elem);

            }
            else
            {
                block = elem as Elements.Block;
            }
            List<Element> elems = new List<Element>();
            if (!(elem is GuideNode))
            {
                elems.AddRange(block.GuideNodes.Values);
                elems.AddRange(block.GuideSegments.Values);
                elems.AddRange(block.TimeNodes.Values);
                elems.AddRange(block.TimeSegments.Values);
            }
            else
            {
                elems.Add(elem);
            }
            
            base.OnElementSelected(block, modifier);
            this.Selection.Remove(block);

            this.OnElementSelected(elems, modifier);
        }

        /// <summary>
        /// Extends the base designer layout. The movement type button is inserted right after the
        /// encoder speed track bar and wired to the toggle handler, and the Load handler is
        /// attached; layout is suspended around these changes so the tool strip lays out once.
        /// </summary>
        private void InitializeComponent()
        {
            base.InitializeComponent();
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LabelingCurveWindow));
            this.blockPosTypeToolStripButton = new ToolStripButton();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            //
            // toolStrip1
            //
            toolStrip1.Items.Insert(toolStrip1.Items.IndexOf(this.encoderSpeedToolStripTrackBar) + 1, this.blockPosTypeToolStripButton);
            // 
            // blockPosTypeToolStripButton
            //
            this.blockPosTypeToolStripButton.DisplayStyle = ((ToolStripItemDisplayStyle)(ToolStripItemDisplayStyle.Text));
            this.blockPosTypeToolStripButton.ImageTransparentColor = Color.Magenta;
            this.blockPosTypeToolStripButton.Name = "blockPosTypeToolStripButton";
            this.blockPosTypeToolStripButton.Size = new Size(23, 27);
            this.blockPosTypeToolStripButton.ToolTipText = "Absolute/Relative positioning";
            this.blockPosTypeToolStripButton.Click += new EventHandler(this.blockPosTypeToolStripButton_Click);
            //
            // LabelingCurveWindow
            //
            this.Name = "LabelingCurveWindow";
            this.Load += new System.EventHandler(this.LabelingCurveWindow_Load);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Flips between Absolute and Relative; assigning Type rebuilds all blocks through
        /// UpdateCurve. The text set here names the new type, but on the next idle pass the Load
        /// handler rewrites it to the type that a click would switch to.
        /// </summary>
        private void blockPosTypeToolStripButton_Click(object sender, EventArgs e)
        {
            Type = (Type == enumBlockMovementType.Absolute ? enumBlockMovementType.Relative : enumBlockMovementType.Absolute);
            blockPosTypeToolStripButton.Text = Enum.GetName(typeof(enumBlockMovementType), Type);
        }

        /// <summary>
        /// Keeps the button in step with the blocks on each application idle pass. With no blocks
        /// it shows Abs/Rel and is disabled; otherwise it names the opposite of the current type.
        /// Minimized windows are skipped.
        /// </summary>
        private void LabelingCurveWindow_Load(object sender, EventArgs e)
        {
            EventHandler idleHandler = (o, a) =>
            {
                if (this.WindowState != FormWindowState.Minimized)
                {
                    if (labelingCurve.BlockCount == 0)
                    {
                        this.blockPosTypeToolStripButton.Text = "Abs/Rel";
                        blockPosTypeToolStripButton.Enabled = false;
                    }
                    else
                    {
                        this.blockPosTypeToolStripButton.Text = (this.Type == enumBlockMovementType.Relative ? Enum.GetName(typeof(enumBlockMovementType), enumBlockMovementType.Absolute) : Enum.GetName(typeof(enumBlockMovementType), enumBlockMovementType.Relative));
                        blockPosTypeToolStripButton.Enabled = true;
                    }
                }
            };
            Application.Idle += idleHandler;
            // Application.Idle is a static event, so the handler is detached on close; otherwise
            // it would keep referencing and calling into the closed window.
            this.FormClosed += (o, fe) =>
            {
                Application.Idle -= idleHandler;
            };
        }

        /// <summary>
        /// Returns the adapted curve that the chart edits, not labelingCurve.
        /// </summary>
        public Elements.Curve getCurve()
        {
            return this.curve;
        }

        /// <summary>
        /// Passes the chosen display unit on to every block after the base update. The enum's
        /// runtime type selects which unit property is set, and Enum.Parse converts the value by
        /// name. Values of other enum types leave the blocks unchanged, and with no blocks only the
        /// base update happens.
        /// </summary>
        protected override void SetCurrentUnit(Enum value)
        {
            base.SetCurrentUnit(value);
            foreach (Elements.Block block in labelingCurve.BlockValues)
            {
                if (value.GetType() == typeof(PositionDisplay))
                {
                    block.PositionUnit = (PositionDisplay)Enum.Parse(typeof(PositionDisplay), value.ToString());
                }
                else if (value.GetType() == typeof(VelocityDisplay))
                {
                    block.VelocityUnit = (VelocityDisplay)Enum.Parse(typeof(VelocityDisplay), value.ToString());
                }
                else if (value.GetType() == typeof(AccelerationDisplay))
                {
                    block.AccelerationUnit = (AccelerationDisplay)Enum.Parse(typeof(AccelerationDisplay), value.ToString());
                }
                else if (value.GetType() == typeof(JerkDisplay))
                {
                    block.JerkUnit = (JerkDisplay)Enum.Parse(typeof(JerkDisplay), value.ToString());
                }
            }
        }
    }
}
